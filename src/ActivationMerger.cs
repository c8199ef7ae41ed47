/*
 * Keeps one wanted active state for Target and applies it in LateUpdate only when it differs from
 * the target's activeSelf, so several SetActive calls within a frame collapse to the last one.
 * ActivationProxy passes its calls here when Target carries this component.
 */
using UnityEngine;

public class ActivationMerger : MonoBehaviour
{
    public GameObject Target;
    /// <summary>
    /// Stays true until SetActive is first called; while true, OnEnable adopts the target's current
    /// activeSelf instead of forcing it on.
    /// </summary>
    private bool m_undefined = true;
    private bool m_desiredState;

    void Awake()
    {
    }

    public void OnEnable()
    {
        m_desiredState = true;

        if ((Target != null) && (m_undefined))
        {
            m_desiredState = Target.activeSelf;
        }
    }

    public void OnDisable()
    {
        m_desiredState = false;
    }

    public void SetActive(bool state)
    {
        m_desiredState = state;
        m_undefined = false;
    }

    private void SetDesiredState()
    {
        if (Target == null)
        {
            Debug.Log("Target of " + name + " is null. Failed to " + (m_desiredState ? "activate!" : "deactivate!"));
            return;
        }
        if (Target.activeSelf != m_desiredState)
        {
            Target.SetActive(m_desiredState);
        }
    }

    private void LateUpdate()
    {
        SetDesiredState();
    }
}
