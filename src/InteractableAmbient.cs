/*
 * Plays its interaction sound and fires an animator trigger on each listed animator every time it
 * is pressed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class InteractableAmbient : Interactable
{
    [System.Serializable]
    public class AmbientAnimationSettings
    {
        public Animator AmbientAnimator;
        public string Trigger;
    }
    public List<AmbientAnimationSettings> AmbientAnimations;
	
    void Start ()
    {
        base.Start();
    }

    public override void OnPointerDown(PointerEventData eventData, RaycastHit hit)
    {
        base.OnPointerDown(eventData, hit);

        // GenericSound is only assigned in Start when UseSound is true.
        GenericSound.PlaySequence();
        foreach(AmbientAnimationSettings anim in AmbientAnimations)
        {
            anim.AmbientAnimator.SetTrigger(anim.Trigger);
        }
        
    }
}
