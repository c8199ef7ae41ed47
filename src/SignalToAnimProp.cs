/*
 * Collects the latest value from each sending GameObject and drives one Animator float: 1 once the
 * expected number of senders have reported and all sent exactly 1, otherwise 0.
 */
using UnityEngine;
using System.Collections.Generic;


// can pass in a value to a controller on the signaled object
public class SignalToAnimProp : MonoBehaviour, ISignalTarget 
{
	public string ControllerPropertyName = "SignalValue";
	public Animator Animator;
	public int NumberOfSignalsNeeded = 1;

	[System.Serializable]
	public class SignalSourcesSettings 
	{
		public GameObject SourceObj;
		public float Value;
	}

	public List<SignalSourcesSettings> SignalSources = new List<SignalSourcesSettings>();

	void OnEnable()
	{
		SetProperty();
		SignalSources = new List<SignalSourcesSettings>();
	}

	public void SignalValue(ISignalSource source)
	{
		bool foundInList = false;
		foreach (SignalSourcesSettings sig in SignalSources)
		{
			// Entries are keyed by the sender's GameObject, so a repeat sender updates its value
			// rather than adding a row.
			if (sig.SourceObj == source.SourceObject)
			{
				foundInList = true;
				sig.Value = source.Value;
			}
		}

		if (!foundInList)
		{
			SignalSourcesSettings newSig = new SignalSourcesSettings();
			newSig.SourceObj = source.SourceObject;
			newSig.Value = source.Value;
			SignalSources.Add(newSig);
		}

		SetProperty();
	}

	void SetProperty ()
	{
		// While the count differs from NumberOfSignalsNeeded nothing is written; e.g. with 2
		// needed and values 1 and 0.5, the property becomes 0.
		if (ControllerPropertyName != null && ControllerPropertyName != "" && SignalSources.Count == NumberOfSignalsNeeded)
		{
			foreach (var sig in SignalSources)
			{
				if (sig.Value != 1.0f)
				{
					Animator.SetFloat(ControllerPropertyName, 0.0f);
					return;
				}
			}

			Animator.SetFloat(ControllerPropertyName, 1.0f);
		}
	}
}
