/*
 * Checks, when asked, that each listed provider's signal value has reached its required value. It
 * then plays the solved or unsolved sound and fires the true or false event. It keeps no solved
 * state, so each call reports afresh, and PlaySolvedClip gates both sounds.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

public class SignalCondition : SignalSourceBase
{
	public bool PlaySolvedClip = true;
	public bool RemoveChildInteractionsOnComplete;

	public UnityEvent m_TrueEvent;
	public UnityEvent m_FalseEvent;

	[System.Serializable]
	public class Source 
	{
		public GameObject Provider;
		public float CurrentValue;
		public float RequiredValue = 1.0f;
	}

	public List<Source> m_sources;

	/// <summary>
	/// A null provider, a missing signal, NaN or a value under RequiredValue makes the result
	/// false; e.g. RequiredValue 1 with a value of 0.8 fails, while 1.0 passes.
	/// </summary>
	public void CheckCondition () 
	{
		bool isTrue = true;
		foreach (Source source in m_sources) 
		{
			if (source.Provider == null)
			{
				isTrue = false;
				continue;
			}

			// add components marked as source happens to not implement class
			SignalSource src = (SignalSource)source.Provider;
			if (src == null)
			{
				src = source.Provider.GetComponent<PowerFinish>().m_SignalSource;
			}

			if (src == null)
			{
				isTrue = false;
				continue;
			}

			source.CurrentValue = src.Value;

			if(source.CurrentValue < source.RequiredValue || float.IsNaN(source.CurrentValue))
			{
				isTrue = false;
				continue;
			}
		}

		if (isTrue)
		{
			// play our completion sound if it has one 
			// at the same time of the combo completion
			if (PlaySolvedClip && GlobalSounds.Instance)
			{	
				GlobalSounds.Instance.PlaySolved ();
			}

			if (ZoomOutOnSignal)
			{
				ZoomOut ();
			}

			m_TrueEvent.Invoke();
		} 
		else 
		{
			if (PlaySolvedClip && GlobalSounds.Instance)
			{
				GlobalSounds.Instance.PlayUnsolved ();
			}
			m_FalseEvent.Invoke();
		}
	}
}
