/*
 * Deactivates its own GameObject as soon as it awakes, and logs its name.
 */
using UnityEngine;

public class DisableOnAwake : MonoBehaviour
{
    void Awake ()
    {
        Debug.Log(name + " disabled.");
        gameObject.SetActive(false);
    }
}
