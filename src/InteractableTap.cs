/*
 * On each pointer down and up, it runs the base handling and then plays GenericSound's sequence
 * and invokes the matching UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class InteractableTap : Interactable
{

    public UnityEvent OnPointerDownEvent;
    public UnityEvent OnPointerUpEvent;

    public override void OnPointerDown(PointerEventData eventData, RaycastHit hit)
    {
        base.OnPointerDown(eventData, hit);

        // The same null test gates the sound, so with no event assigned nothing plays.
        if (OnPointerDownEvent != null)
        {
            GenericSound.PlaySequence();
            OnPointerDownEvent.Invoke();
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);

        if (OnPointerUpEvent != null)
        {
            GenericSound.PlaySequence();
            OnPointerUpEvent.Invoke();
        }
    }

}
