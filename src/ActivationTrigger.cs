/*
 * Relays this component's enable and disable callbacks to inspector-assigned UnityEvents, skipping
 * either event while it is unassigned.
 */
using UnityEngine;
using UnityEngine.Events;

public class ActivationTrigger : MonoBehaviour
{
    public UnityEvent OnEnableEvent;
    public UnityEvent OnDisableEvent;
    
    void OnEnable()
    {
        if(OnEnableEvent != null)
        {
            OnEnableEvent.Invoke();
        }
    }

    void OnDisable()
    {
        if(OnDisableEvent != null)
        {
            OnDisableEvent.Invoke();
        }
    }
}
