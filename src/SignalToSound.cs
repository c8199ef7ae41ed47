/*
 * Plays the attached AudioSource when the signal rises from below 0.5 to above 0.5.
 */
using UnityEngine;


public class SignalToSound : MonoBehaviour, ISignalTarget 
{
	// Use this for initialization
	void OnEnable () 
	{
		// Starting at infinity means the first signal after enabling only records a value and
		// never plays.
		m_prevValue = float.PositiveInfinity;	
	}
	
	float m_prevValue = float.PositiveInfinity;
	
	
	
	public void SignalValue(ISignalSource source)
	{
		Debug.Log("SignalToSound: " + this.gameObject.name + " = " + source.Value);
        
		if (m_prevValue < 0.5f && source.Value >  0.5f)
		{
			
			AudioSource sound = GetComponent<AudioSource>();
			if (sound != null)
			{
				sound.Play();
			}
		}
            m_prevValue = source.Value;

		
	}
}
