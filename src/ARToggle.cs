/*
 * Tracks the AR mode as a state. Each Update enables the ARSession only in the placing, placed and
 * leaving states, and restores skybox clearing whenever the state is Disabled. EnableAR moves to
 * placing, or to the fallback state when AR is unsupported. PlaceARContent and RepositionAR switch
 * between placing and placed, and PrepareLeaveAR and DisableAR lead out. ARPlacement reads
 * IsPlacingARContent and IsARContentPlaced. Whether AR was ever placed is kept in PlayerPrefs, so
 * it outlasts the session.
 */
using UnityEngine;
using UnityEngine.XR.ARFoundation;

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
		// The default of 0 reads as never placed on a fresh install.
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

	/// <summary>
	/// Both assert helpers only log; the call that follows still changes the state.
	/// </summary>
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
		// Runs every frame, so the session follows whatever the state was set to.
		m_ARFSession.enabled = IsAREnabled;
		if (State == States.Disabled && MainCamera.clearFlags != CameraClearFlags.Skybox)
		{
			MainCamera.clearFlags = CameraClearFlags.Skybox;
		}
	}

	public bool CanEnableAR
	{
		get
		{
			// Only the Unsupported state refuses; any other system state, including one still
			// being checked, counts as supported.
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
		// Depth-only clearing stops the skybox from being drawn while AR is on; Update and
		// DisableAR put the skybox back.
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
		AssertNotState(States.Disabled, "DisableAR");
		MainCamera.clearFlags = CameraClearFlags.Skybox;
		// Leaves the state as it is when it is already Disabled, which avoids a second log line
		// from the setter.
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
