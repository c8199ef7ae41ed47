/*
 * Sends Unity Analytics events. Awake hooks a click listener onto every Button found at that
 * moment. ButtonClickEvent then builds a path from the button's ObjectStateManager and passes it
 * through CustomEvent. CustomEvent counts the send in AnalyticsParams, applies any EventID
 * override and adds the app version. Nothing is sent in the editor. SendBuiltInEvent maps an enum
 * to the matching AnalyticsEvent call. Play time is summed each frame and sent on destroy and on
 * quit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class AnalyticsService : MonoBehaviour
{
	public enum BuiltInEvent
	{
		FirstInteraction = 0,
		ScreenVisit = 1,
		LevelStart = 2,
		LevelQuit = 3,
		LevelComplete = 4,
		TutorialStart = 5,
		TutorialStep = 6,
		TutorialSkip = 7,
		TutorialComplete = 8,
		AdStart = 9,
		AdSkip = 10,
		AdComplete = 11,
		AchievementStep = 12,
		AchievementUnlocked = 13,
		SocialShare = 14,
		CutsceneStart = 15,
		CutsceneSkip = 16,
	}
	private float secondsElapsed;
	public Button[] AllButtons;
	public ObjectStateManager[] AllStateManagers;
	public string CurrentStateHierarchy;
	public static int CustomEventCount;

	public void SendBuiltInEvent(BuiltInEvent e, string tag)
	{
		Dictionary<string, object> eventData = new Dictionary<string, object>();
		// Every built-in event carries the app version.
		eventData.Add("version", Application.version);
		string adNetwork = null;
		switch (e)
		{
			case BuiltInEvent.FirstInteraction:
				AnalyticsEvent.FirstInteraction(tag, eventData);
				break;
			case BuiltInEvent.ScreenVisit:
				AnalyticsEvent.ScreenVisit(tag, eventData);
				break;
			case BuiltInEvent.LevelStart:
				AnalyticsEvent.LevelStart(tag, eventData);
				break;
			case BuiltInEvent.LevelQuit:
				AnalyticsEvent.LevelQuit(tag, eventData);
				break;
			case BuiltInEvent.LevelComplete:
				AnalyticsEvent.LevelComplete(tag, eventData);
				break;
			case BuiltInEvent.TutorialStart:
				AnalyticsEvent.TutorialStart(tag, eventData);
				break;
			case BuiltInEvent.TutorialStep:
				// Tutorial and achievement steps are always sent as step 0, and ads with no
				// network and not rewarded.
				AnalyticsEvent.TutorialStep(0, tag, eventData);
				break;
			case BuiltInEvent.TutorialSkip:
				AnalyticsEvent.TutorialSkip(tag, eventData);
				break;
			case BuiltInEvent.TutorialComplete:
				AnalyticsEvent.TutorialComplete(tag, eventData);
				break;
			case BuiltInEvent.AdStart:
				AnalyticsEvent.AdStart(false, adNetwork, tag, eventData);
				break;
			case BuiltInEvent.AdSkip:
				AnalyticsEvent.AdSkip(false, adNetwork, tag, eventData);
				break;
			case BuiltInEvent.AdComplete:
				AnalyticsEvent.AdComplete(false, adNetwork, tag, eventData);
				break;
			case BuiltInEvent.AchievementStep:
				AnalyticsEvent.AchievementStep(0, tag, eventData);
				break;
			case BuiltInEvent.AchievementUnlocked:
				AnalyticsEvent.AchievementUnlocked(tag, eventData);
				break;
			case BuiltInEvent.SocialShare:
				AnalyticsEvent.SocialShare(tag, "", "", "", eventData);
				break;
			case BuiltInEvent.CutsceneStart:
				AnalyticsEvent.CutsceneStart(tag, eventData);
				break;
			case BuiltInEvent.CutsceneSkip:
				AnalyticsEvent.CutsceneSkip(tag, eventData);
				break;
		}
	}

	public static bool EnableInThisBuild
	{
		get { return !Application.isEditor; }
	}

	private void Awake()
	{
		CustomEventCount = 0;
		// FindObjectsOfTypeAll also returns inactive buttons, but only those existing at Awake get
		// a listener.
		AllButtons = Resources.FindObjectsOfTypeAll<Button>();
		foreach (Button button in AllButtons)
		{
			// Each listener reports its own button.
			Button clicked = button;
			clicked.onClick.AddListener(() => ButtonClickEvent(clicked));
		}
	}

	public static void CustomEvent(string name, Dictionary<string, object> customParams)
	{
		if (!EnableInThisBuild)
		{
			return;
		}
		// This adds to the caller's dictionary, and Dictionary.Add throws if "version" is already
		// there.
		customParams.Add("version", Application.version);
		AnalyticsEvent.Custom(name, customParams);
		CustomEventCount++;
		Debug.Log("[Analytics][" + CustomEventCount + "] " + name);
	}

	public static void CustomEvent(GameObject go, string name, Dictionary<string, object> customParams)
	{
		// The send is counted before the editor check, so an IncludeOnce button stops being
		// included after its first click even where nothing is sent.
		AnalyticsParams.SignalSent(go);
		name = AnalyticsParams.GetEventID(go, name);
		CustomEvent(name, customParams);
	}

	public void CustomEvent(string name)
	{
		if (EnableInThisBuild)
		{
			CustomEvent(name, new Dictionary<string, object>());
		}
	}

	public void ButtonClickEvent(Button clickedButton)
	{
		// Buttons without AnalyticsParams are never reported.
		if (!AnalyticsParams.ShouldInclude(clickedButton.gameObject))
		{
			return;
		}
		GameObject buttonObject = clickedButton.gameObject;
		ObjectStateManager stateManager = buttonObject.GetComponentInParent<ObjectStateManager>();
		// If BuildStatePath gives "A.B" and the button is "Back", StatePath is "A.B." and
		// ButtonPath "A.B.Back"; with no state manager both are the bare name and duration 0.
		string statePath = stateManager ? stateManager.BuildStatePath() + "." : "";
		float stateDuration = stateManager ? stateManager.CurStateElapsedTime : 0f;
		string buttonPath = statePath + buttonObject.name;
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("ButtonName", buttonObject.name);
		parameters.Add("ButtonPath", buttonPath);
		parameters.Add("StatePath", statePath);
		parameters.Add("StateDuration", stateDuration);
		// The event name is the button's EventID if set, otherwise the button path.
		CustomEvent(clickedButton.gameObject, buttonPath, parameters);
	}

	private void Update()
	{
		// Time.deltaTime follows timeScale, so paused time is not counted.
		secondsElapsed += Time.deltaTime;
	}

	private void OnDestroy()
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("seconds_played", secondsElapsed);
		// Sent through AnalyticsEvent directly, not CustomEvent, so it gets no version entry and
		// is not counted.
		AnalyticsEvent.Custom("Suspend", parameters);
	}

	private void OnApplicationQuit()
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("seconds_played", secondsElapsed);
		AnalyticsEvent.Custom("Quit", parameters);
	}
}
