using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR.ARFoundation;

public class MaterialShowcaseRotationScript : MonoBehaviour
{
	public Vector3 localRotationVelocityEuler = Vector3.zero;

	private void Update()
	{
		// Degrees per second about local axes: (0, 90, 0) gives a quarter turn each second.
		transform.localRotation *= Quaternion.Euler(localRotationVelocityEuler * Time.deltaTime);
	}
}

public class AnalyticsParams : MonoBehaviour
{
	public enum Prio
	{
		Exclude = 0,
		IncludeOnce = 1,
		IncludeAlways = 2,
	}
	public Prio prio = Prio.IncludeOnce;
	public string EventID = "";
	private int m_sendCount;

	private void Awake()
	{
		m_sendCount = 0;
	}

	public static AnalyticsParams GetParams(GameObject go)
	{
		if (go == null)
		{
			return null;
		}
		return go.GetComponent<AnalyticsParams>();
	}

	public static string GetEventID(GameObject go, string defaultEventID)
	{
		AnalyticsParams analyticsParams = GetParams(go);
		if (analyticsParams != null && !string.IsNullOrEmpty(analyticsParams.EventID))
		{
			return analyticsParams.EventID;
		}
		return defaultEventID;
	}

	public static void SignalSent(GameObject go)
	{
		AnalyticsParams analyticsParams = GetParams(go);
		if (analyticsParams != null)
		{
			analyticsParams.m_sendCount++;
		}
	}

	public static bool ShouldInclude(GameObject go)
	{
		AnalyticsParams analyticsParams = GetParams(go);
		if (analyticsParams == null)
		{
			return false;
		}
		if (analyticsParams.prio == Prio.Exclude)
		{
			return false;
		}
		if (analyticsParams.prio == Prio.IncludeAlways)
		{
			return true;
		}
		// IncludeOnce reports only while the send count is still zero, so a button with it is
		// reported on its first click only, until its component is recreated.
		return analyticsParams.prio == Prio.IncludeOnce && analyticsParams.m_sendCount == 0;
	}
}

public class AndroidBackButton : MonoBehaviour
{
	[Header("Reference needed in MainScene")]
	public SimpleSceneLoad SceneLoad;

	private void Update()
	{
		if (Application.platform != RuntimePlatform.Android || !Input.GetKeyDown(KeyCode.Escape))
		{
			return;
		}
		// The first loaded scene in load order that matches decides, so if both are loaded the
		// earlier one wins.
		for (int index = 0; index < SceneManager.sceneCount; index++)
		{
			Scene scene = SceneManager.GetSceneAt(index);
			if (scene.name == "MainMenu" && scene.isLoaded)
			{
				Application.Quit();
				return;
			}
			if (scene.name == "MainScene" && scene.isLoaded)
			{
				SceneLoad.LoadMainMenu();
				return;
			}
		}
	}
}

public class AngleActivation : MonoBehaviour
{
	public List<GameObject> ActivationObjects;
	public List<GameObject> RequiredActiveObjects;
	public Transform FromObject;
	public Transform Target;
	public float AngleCheck = 60f;
	public bool Active;

	private void Update()
	{
		// While any required object is inactive, all activation objects are forced off and Active
		// keeps its last value.
		foreach (GameObject required in RequiredActiveObjects)
		{
			if (!required.activeSelf)
			{
				foreach (GameObject activation in ActivationObjects)
				{
					if (activation.activeSelf)
					{
						activation.SetActive(false);
					}
				}
				return;
			}
		}
		Vector3 forward = FromObject.forward;
		Vector3 toTarget = (Target.position - FromObject.transform.position).normalized;
		// If FromObject sits on Target, the normalized direction is zero and the angle is NaN; NaN
		// is never below AngleCheck, so the objects turn off.
		float angle = Mathf.Acos(Vector3.Dot(forward, toTarget) / (forward.magnitude * toTarget.magnitude)) * Mathf.Rad2Deg;
		Active = angle < AngleCheck;
		foreach (GameObject activation in ActivationObjects)
		{
			if (activation.activeSelf != Active)
			{
				activation.SetActive(Active);
			}
		}
	}
}

public class AnimationByDistance : MonoBehaviour
{
	public float Dist;
	public Animator Anim;
	public Transform DistanceFrom;

	private void Update()
	{
		Dist = Vector3.Distance(transform.position, DistanceFrom.position);
		// The Animator must define a float parameter named "Dist".
		Anim.SetFloat("Dist", Dist);
	}
}

public class AnimationEventActivation : MonoBehaviour
{
	public UnityEvent EventOnAnimationEvent;

	public void DoEvent()
	{
		EventOnAnimationEvent.Invoke();
	}
}

[ExecuteInEditMode]
public class ARFeatureMeter : MonoBehaviour
{
	public ARPlacement m_placement;
	public Slider m_bar;
	public Image m_barHead;
	public Image m_barTail;
	public Gradient m_barColorGradient;
	private float m_smoothFrac;

	private void OnEnable()
	{
		m_smoothFrac = 0f;
	}

	private void Update()
	{
		if (m_placement && m_placement.IsPlacing)
		{
			// Float division: 30 of 60 points gives 0.5, and more points than the minimum exceed
			// 1. A zero minimum gives infinity or NaN, not an exception.
			float frac = (float)m_placement.FeaturePointCount / m_placement.FeaturePointCountMin;
			// Smoothing factor: at 60 fps about a sixth of the remaining gap closes per frame; a
			// frame of 0.1 s or longer jumps straight to the target.
			m_smoothFrac = Mathf.Lerp(m_smoothFrac, frac, Time.deltaTime / 0.1f);
			m_bar.value = m_smoothFrac;
		}
		// Colours follow the bar even when not placing, and in edit mode too because of
		// ExecuteInEditMode.
		m_barHead.color = m_barColorGradient.Evaluate(m_bar.value);
		m_barTail.color = m_barColorGradient.Evaluate(m_bar.value);
	}
}

public class ARPuzzle : MonoBehaviour
{
	private ARToggle m_arToggle;

	public void StartARPuzzle()
	{
		if (TheARToggle)
		{
			TheARToggle.PrepareAR();
		}
	}

	public ARToggle TheARToggle
	{
		get
		{
			if (!m_arToggle)
			{
				// Searched once and cached; a destroyed toggle tests false, so a later call
				// searches again.
				m_arToggle = FindObjectOfType<ARToggle>();
			}
			return m_arToggle;
		}
	}
}

public class ARToggle : MonoBehaviour
{
	public enum States
	{
		Disabled = 0,
		Enabled_Preparing = 1,
		Enabled_Placing = 2,
		Enabled_Placed = 3,
		Enabled_Leaving = 4,
		Disabled_FallbackSolution = 5,
		Disabled_Placed = 6,
	}
	public ARSession m_ARFSession;
	public Camera MainCamera;
	public States m_state;

	public bool HasPlacedAREver
	{
		// Stored in PlayerPrefs, so the flag survives restarts.
		get { return PlayerPrefs.GetInt("HasPlacedAREver", 0) != 0; }
		set { PlayerPrefs.SetInt("HasPlacedAREver", value ? 1 : 0); }
	}

	public States State
	{
		get { return m_state; }
		set
		{
			m_state = value;
			Debug.Log("ARToggle state set to " + m_state);
		}
	}

	private void AssertNotState(States expectedState, string function)
	{
		if (State == expectedState)
		{
			Debug.Log("Unexpected call to " + function + " while in state " + State);
		}
	}

	private void AssertState(States expectedState, string function)
	{
		if (State != expectedState)
		{
			Debug.Log("Unexpected call to " + function + " while in state " + State);
		}
	}

	private void OnEnable()
	{
		State = States.Disabled;
	}

	private void Update()
	{
		// The session runs only in Placing, Placed and Leaving; Preparing and both fallback states
		// keep it off.
		m_ARFSession.enabled = IsAREnabled;
		// Only Disabled restores the skybox; the fallback states keep whatever clear flags were
		// last set.
		if (State == States.Disabled && MainCamera.clearFlags != CameraClearFlags.Skybox)
		{
			MainCamera.clearFlags = CameraClearFlags.Skybox;
		}
	}

	public bool CanEnableAR
	{
		get
		{
			if (ARSubsystemManager.systemState == ARSystemState.Unsupported)
			{
				Debug.Log("AR not supported!");
				return false;
			}
			Debug.Log("AR supported!");
			return true;
		}
	}

	public void PrepareAR()
	{
		State = States.Enabled_Preparing;
	}

	public void EnableAR()
	{
		if (!CanEnableAR)
		{
			Debug.Log("Can't enable AR!");
			State = States.Disabled_FallbackSolution;
			return;
		}
		MainCamera.clearFlags = CameraClearFlags.Depth;
		State = States.Enabled_Placing;
	}

	public void EnableFallbackSolution()
	{
		State = States.Disabled_Placed;
	}

	public void PrepareLeaveAR()
	{
		State = States.Enabled_Leaving;
	}

	public void DisableAR()
	{
		// Only logs; the skybox is restored either way.
		AssertNotState(States.Disabled, "DisableAR");
		MainCamera.clearFlags = CameraClearFlags.Skybox;
		if (State != States.Disabled)
		{
			State = States.Disabled;
		}
	}

	public void RepositionAR()
	{
		AssertState(States.Enabled_Placed, "RepositionAR");
		State = States.Enabled_Placing;
	}

	public void PlaceARContent()
	{
		AssertState(States.Enabled_Placing, "PlaceARContent");
		State = States.Enabled_Placed;
		HasPlacedAREver = true;
	}

	public bool IsAREnabled
	{
		get { return State == States.Enabled_Placing || State == States.Enabled_Placed || State == States.Enabled_Leaving; }
	}

	public bool IsPlacingARContent
	{
		get { return State == States.Enabled_Placing; }
	}

	public bool IsARContentPlaced
	{
		get { return State == States.Enabled_Placed || State == States.Enabled_Leaving; }
	}
}

public class AudioMute : MonoBehaviour
{
	public Slider SlideToRead;
	public float MasterVolumeValue;

	private void Start()
	{
		if (SlideToRead)
		{
			MasterVolumeValue = AudioListener.volume;
			SlideToRead.value = MasterVolumeValue;
		}
	}

	public void SetSlideValue()
	{
		MasterVolumeValue = SlideToRead.value;
	}

	private void Update()
	{
		if (SlideToRead)
		{
			// Rewritten every frame while a slider is set, overriding volume changes made
			// elsewhere.
			AudioListener.volume = MasterVolumeValue;
		}
	}
}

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
				// The step index is always 0.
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
		// a listener; buttons created later are never reported.
		AllButtons = Resources.FindObjectsOfTypeAll<Button>();
		foreach (Button button in AllButtons)
		{
			// Each listener captures its own button, so a click reports the button that was
			// clicked.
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
		// This writes into the caller's dictionary; if it already holds a "version" key, Add
		// throws ArgumentException and nothing is sent.
		customParams.Add("version", Application.version);
		AnalyticsEvent.Custom(name, customParams);
		CustomEventCount++;
		Debug.Log("[Analytics][" + CustomEventCount + "] " + name);
	}

	public static void CustomEvent(GameObject go, string name, Dictionary<string, object> customParams)
	{
		// The count rises before the editor check in CustomEvent, so in the editor an IncludeOnce
		// button also stops qualifying after one click even though nothing was sent.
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
		if (!AnalyticsParams.ShouldInclude(clickedButton.gameObject))
		{
			return;
		}
		GameObject buttonObject = clickedButton.gameObject;
		ObjectStateManager stateManager = buttonObject.GetComponentInParent<ObjectStateManager>();
		// The trailing dot joins the state path to the button name: a state path "Menu" and a
		// button "Play" give "Menu.Play", and with no state manager the path is just "Play".
		string statePath = stateManager ? stateManager.BuildStatePath() + "." : "";
		float stateDuration = stateManager ? stateManager.CurStateElapsedTime : 0f;
		string buttonPath = statePath + buttonObject.name;
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("ButtonName", buttonObject.name);
		parameters.Add("ButtonPath", buttonPath);
		parameters.Add("StatePath", statePath);
		parameters.Add("StateDuration", stateDuration);
		CustomEvent(clickedButton.gameObject, buttonPath, parameters);
	}

	private void Update()
	{
		// Scaled time, so play time stops counting while timeScale is zero.
		secondsElapsed += Time.deltaTime;
	}

	/// <summary>
	/// Sent even in the editor; on quit this and the Quit event can both fire with the same time.
	/// </summary>
	private void OnDestroy()
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("seconds_played", secondsElapsed);
		AnalyticsEvent.Custom("Suspend", parameters);
	}

	private void OnApplicationQuit()
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("seconds_played", secondsElapsed);
		AnalyticsEvent.Custom("Quit", parameters);
	}
}
