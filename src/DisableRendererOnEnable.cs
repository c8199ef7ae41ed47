/*
 * Switches off this object's Renderer every time the component is enabled.
 */
using UnityEngine;

public class DisableRendererOnEnable : MonoBehaviour
{
    void OnEnable()
    {
        GetComponent<Renderer>().enabled = false;
    }
}
