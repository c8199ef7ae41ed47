using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Fires the event of every slot whose key equals the incoming value exactly; duplicate keys all
/// fire.
/// </summary>
public class SignalToEvent : MonoBehaviour, ISignalTarget 
{
	[System.Serializable]
	public struct Slot 
	{
		public float KeyValue;
		public UnityEvent Event;
	}
	public UnityEvent StartEvent;
	public List<Slot> Slots;

	// Use this for initialization
	void Start () 
	{
		StartEvent.Invoke ();
	}

	public void SignalValue (ISignalSource source)
	{
		// if its a match for a key, invoke this slots event
		foreach (Slot slot in Slots)
		{
			if (source.Value == slot.KeyValue && slot.Event != null)
			{
				slot.Event.Invoke();
			}
		}
	}
}
