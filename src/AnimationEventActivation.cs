/*
 * An animation event that calls DoEvent raises the UnityEvent set in the inspector.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimationEventActivation : MonoBehaviour
{
	public UnityEvent EventOnAnimationEvent;

	public void DoEvent()
	{
		EventOnAnimationEvent.Invoke();
	}
}
