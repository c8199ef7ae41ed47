/*
 * Draws an on-screen button that sets DevForceFinish on the referenced PowerFinish when pressed.
 */
using UnityEngine;

public class GUIButtonCheat : MonoBehaviour 
{

	public PowerFinish FinishReference;
	
	void OnGUI() 
	{
		if(GUI.Button(new Rect(10, 10, 150, 100), "Finish " + FinishReference.name))
		{
			FinishReference.DevForceFinish = true;
		}
	}
	
}
