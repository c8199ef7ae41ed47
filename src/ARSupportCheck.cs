/*
 * Shows the Denied object at startup when AR is unsupported, and hides it otherwise.
 */
using UnityEngine;
using UnityEngine.XR.ARFoundation;

public class ARSupportCheck : MonoBehaviour
{
    public GameObject Denied;

    void Start()
    {
        if (!IsSupportingAR())
        {
            Denied.SetActive(true);
            return;
        }

        Denied.SetActive(false);
    }

    private bool IsSupportingAR()
    {
        // Only Unsupported counts as lacking support.
        return ARSubsystemManager.systemState != ARSystemState.Unsupported;
    }
}
