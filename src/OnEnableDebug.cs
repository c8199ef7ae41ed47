/*
 * Writes a console line naming this GameObject each time the component is enabled or disabled.
 */
using UnityEngine;

public class OnEnableDebug : MonoBehaviour
{
    void OnEnable() {
        Debug.Log("[OnEnableDebug]" + gameObject.name + " was enabled");
    }

    void OnDisable() {
        Debug.Log("[OnEnableDebug]" + gameObject.name + " was disabled");
    }
}
