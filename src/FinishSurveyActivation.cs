/*
 * Forwards to UIFinish's survey finish when that singleton exists.
 */
using UnityEngine;

public class FinishSurveyActivation : MonoBehaviour {
	public void StartSurvey()
	{
		if(UIFinish.Instance)
		UIFinish.Instance.LevelFinishWithSurvey();
	}
}
