/*
 * On Android, pressing Escape, which Unity reports for the back button, invokes the onClick
 * handlers of this object's Button.
 */
using UnityEngine;
using UnityEngine.UI;

public class AndroidBack : MonoBehaviour
{
    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                GetComponent<Button>().onClick.Invoke();
            }
        }
    }
}
