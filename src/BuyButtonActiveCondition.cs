/*
 * Hides its own object once all chapters are bought; Update no longer runs after that, so it will
 * not reappear by itself.
 */
using UnityEngine;

public class BuyButtonActiveCondition : MonoBehaviour
{
    private void Update()
    {
        gameObject.SetActive(!GameSaver.Instance.AllChaptersHasBeenBought);
    }
}
