/*
 * Passes this object's enable and disable on to Target, each gated by Enable and Disable. If
 * Target has an ActivationMerger, the state goes to it and is applied in its LateUpdate; otherwise
 * Target is switched directly.
 */
using UnityEngine;

public class ActivationProxy : MonoBehaviour
{
    void set(bool state)
    {
        if (Target == null)
        {
            Debug.Log("Target of " + name + " is null. Failed to " + (state ? "activate!" : "deactivate!"));
            return;
        }

        var m = Target.GetComponent<ActivationMerger>();
        if (m != null)
        {
            m.SetActive(state);
        }
        else
        {
            Target.SetActive(state);
        }
    }

    void OnEnable()
    {
        if (Enable) set(true);
    }

    void OnDisable()
    {
        if (Disable) set(false);
    }

    public GameObject Target;
    public bool Enable = true;
    public bool Disable = true;
}
