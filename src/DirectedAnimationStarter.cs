/*
 * Runs a timed sequence of animator triggers and events once StartSequence is called: FixedUpdate
 * advances a timer and fires each entry once when the timer passes its Time. Re-enabling resets
 * the entries and the timer unless the last entry has already fired.
 */
using System.Collections.Generic;
using UnityEngine;

public class DirectedAnimationStarter : MonoBehaviour
{
	[System.Serializable]
	public class AnimatorSequenceStarterSettings
	{
		public Animator Anim;
		public string AnimTrigger = "Start";
		public float Time = 0;
		public bool Triggered = false;
		public UnityEngine.Events.UnityEvent AdditionalEvent;
	}

	public List<AnimatorSequenceStarterSettings> AnimSequence;

	public float m_timer = 0;
	public bool m_directionStarted = false;

	private void OnEnable()
	{
		// Assumes AnimSequence has at least one entry.
		if (AnimSequence[AnimSequence.Count - 1].Triggered)
			return;
		else
		{
			foreach (var anims in AnimSequence)
			{
				anims.Triggered = false;
			}

			m_timer = 0;
		}

		
	}

	void FixedUpdate()
	{
		if (m_directionStarted)
		{

			m_timer += Time.deltaTime;
			foreach (var anims in AnimSequence)
			{
				if (anims.Triggered == false && m_timer > anims.Time)
				{
					if (anims.Anim)
					{
						anims.Anim.SetTrigger(anims.AnimTrigger);
					}
					anims.Triggered = true;

					anims.AdditionalEvent.Invoke();
				}
			}
		}

	}

	public void StartSequence()
	{
		m_directionStarted = true;
	}
}
