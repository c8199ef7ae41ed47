/*
 * Outputs 1 when a collider enters; with Once it then deactivates itself, otherwise exit resets it
 * to 0.
 */
using UnityEngine;


public class SignalFromTrigger : SignalSourceBase 
{
	public bool Once = true;

	void OnTriggerEnter(Collider other) {
		Value = 1.0f;
		if(Once)
        {
            this.gameObject.SetActive(false);
        }
	}
	void OnTriggerExit(Collider other) {
		if(! Once)
        {
            Value = 0.0f;
        }
	}
}
