using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Combines several signal providers into one 0/1 value; the value is 1 only while every source
/// meets its required value, and a solve is saved through the linked puzzle asset.
/// </summary>
public class SignalCombo2 : SignalSourceBase
{
	[Header("Link puzzle asset to track progress")]
	public Puzzle PuzzleAssetReference;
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
		public Animator Animation;
		public string AnimationTrigger;
	}	
	public List<Source> m_sources;
	public bool m_isSolved;

	public bool IsSolved
	{
		get
		{
			return m_isSolved;
		}

		set
		{
			Debug.Log (this.gameObject.name + " was set to solved: " + value);
			m_isSolved = value;
		}
	}

	public bool SolveableOnce = true;

	/// <summary>
	/// All sources are walked even after one fails, so CurrentValue is refreshed on every entry; an
	/// empty list counts as solved.
	/// </summary>
	bool Evaluate () 
	{
		bool isSolved = true;

		foreach (Source source in m_sources) 
		{
			if (source.Provider == null)
			{
				isSolved = false;
				continue;
			}

			// add components marked as source happens to not implement class
			SignalSource src = (SignalSource)source.Provider;
			if (src == null)
			{
				src = source.Provider.GetComponent<PowerFinish>() ? source.Provider.GetComponent<PowerFinish>().m_SignalSource : null;
			}

			if (src == null)
			{
				isSolved = false;
				continue;
			}

			source.CurrentValue = src.Value;

			// NaN compares false against RequiredValue, so it is tested separately to keep it from
			// counting as met.
			if(source.CurrentValue < source.RequiredValue || float.IsNaN(source.CurrentValue))
			{
				isSolved = false;
				continue;
			}
			if (source.Animation)
			{
				source.Animation.SetFloat(source.AnimationTrigger, source.CurrentValue);
			}

		}

		return isSolved;
	}

	/// <summary>
	/// Accepts a bool representing whether the input for this object is valid or not
	/// </summary>
	/// <param name="valid">If set to <c>true</c> valid.</param>
	void Refresh (bool valid) 
	{
		if (IsSolved && SolveableOnce)
		{
			return;
		}

		float oldValue = 0.0f;
		// means we are flagged because something didn't work
		// can save us checking for input
		if(!valid)
		{
			oldValue = m_SignalSource.m_DefaultValue;
			if(Value > 0.5f)
			{
				Debug.Log("m_TrueEvent: " + this.gameObject.name);
				m_TrueEvent.Invoke();	
			}
			else 
			{
				Debug.Log("m_FalseEvent: " + this.gameObject.name);
				m_FalseEvent.Invoke ();
			}
			return;	
		}

		// old value is previous value
		oldValue = Value;

		// update the value		
		Value = Evaluate () ? 1.0f : 0.0f;

		// if it was false and now its true
		if (oldValue < 0.5f && Value > 0.5f)
		{
			// If it has an asset assigned to it then save
			if (PuzzleAssetReference)
			{
				// must go here instead of SolveWithEvent
				// as we want the SignalCombo to still 
				// output both on load // off load!
				GameSaver.SaveID (PuzzleAssetReference.ID);
			}

			if (m_TrueEvent != null)
			{
				SolveWithEvent();
			}
		}
		//if it was true and now is false
		if (oldValue > 0.5f && Value < 0.5f)
		{
			if (m_FalseEvent != null)
			{
				// completely removed all state overrunning, means we can
				// pass and fail the combo as much as we want.
				m_FalseEvent.Invoke();
			}
		}
	}

	public void SolveWithEvent () 
	{
		IsSolved = true;
		Debug.Log ("m_TrueEvent: " + this.gameObject.name);
		m_TrueEvent.Invoke ();

		if (RemoveChildInteractionsOnComplete)
		{
			Interactable[] childInteractables = GetComponentsInChildren<Interactable> ();
			foreach (Interactable interactable in childInteractables)
			{
				interactable.enabled = false;
			}
		}

		// play our completion sound if it has one 
		if (PlaySolvedClip && GlobalSounds.Instance)
		{	
			Debug.Log("[SignalSourceBase] " + this.gameObject.name + " played solved sound");
			GlobalSounds.Instance.PlaySolved ();
		}

		// we only ever zoom out if we've got a signal that something should zoom out on
		if (ZoomOutOnSignal && !m_initialZoomOutComplete)
		{
			ZoomOut();
			m_initialZoomOutComplete = true;
		}
	}


	/// <summary>
	/// For an already saved puzzle, each provider is forced into its finished state and Value is
	/// set to 1 before Refresh(false) replays the true event, so a reload shows the solved state.
	/// </summary>
	void OnEnable () 
	{
		if(PuzzleAssetReference)
		{
			if(PuzzleAssetReference.Solved)
			{
				Debug.Log("TRYING TO SOLVE THE PUZZLES GODDAMNIT!");
				foreach(Source source in m_sources)
				{
					if (source.Provider == null)
					{
						continue;
					}
					// hack to get components working with this socketed up to it
					// basically if it is not already implementing the right interface
					// we give that interface now and tell it that it should dev finish
					// leaving it in this state on start
					if (source.Provider.GetComponent<PowerFinish>())
					{
						source.Provider.GetComponent<PowerFinish>().DevForceFinish = true;
					}
					else if (source.Provider.GetComponent<Fragment>())
					{
						source.Provider.GetComponent<Fragment>().SetCorrectState();
					}
					if (source.Provider.GetComponent<InteractablePhys>())
					{
						source.Provider.GetComponent<InteractablePhys>().DevForceConnect = true;
					}
					if (source.Provider.GetComponent<PatternDiscsPuzzle>())
					{
						source.Provider.GetComponent<PatternDiscsPuzzle>().DevForceFinish = true;
						source.Provider.GetComponent<PatternDiscsPuzzle>().CheckIfAllInLine();
					}
				}
				this.Value = 1.0f;
			}
		} 	
		else 
		{
			Debug.LogWarning ("SignalCombo: " + this.gameObject.name + " is missing its puzzle asset reference and cannot be saved");
		}

		Refresh(false);
	}
	/// <summary>
	/// Evaluated every frame; events fire only on a change, because the checks compare the old and
	/// new value.
	/// </summary>
	void Update () 
	{
		Refresh(true);	
	}


}
