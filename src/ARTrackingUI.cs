using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.ARFoundation;

// ARTrackingUI
//
// This is a typical script that sets up the visual UI for the ARTracking scene.
// This may change from scene to scene, as we need to customize the overlay UI to
// reflect the state of the current scene.
//
public class ARTrackingUI : MonoBehaviour {
    [Header("AR Session")]
    public ARSessionAnchor Session;

    [Header("UI")]
    public Text StatusText;
    public Image StatusIcon;

    public Text ContentCameraCoordsText;
    public Camera ContentCamera;

    public GameObject Feedback_NotAvailable;
    public GameObject Feedback_Initializing;
    public GameObject Feedback_ExcessiveMotion;
    public GameObject Feedback_InsufficentFeatures;
    public GameObject Feedback_Normal;

	public Color Color_Red = Color.red;
	public Color Color_Orange = new Color(1.0f, 0.5f, 0.0f, 1.0f);
	public Color Color_Yellow = Color.yellow;
	public Color Color_Green = Color.green;
	
    /// <summary>
    /// Shows the feedback object only while the session is in the given status.
    /// </summary>
    private void EnableFeedbackForStatus(GameObject feedback, ARSessionAnchor.TrackingStatus status) {
        SetActiveSafe(feedback, (Session.Status == status));
    }
	/// <summary>
	/// Icon colour by severity: red for no tracking, orange for degraded, yellow while
	/// initializing, green when normal. Any status not listed falls back to red.
	/// </summary>
	private Color StatusColor {
		get {
			switch (Session.Status) {
				case ARSessionAnchor.TrackingStatus.Undefined:
				case ARSessionAnchor.TrackingStatus.NotAvailable:
					return Color_Red;

				case ARSessionAnchor.TrackingStatus.ExcessiveMotion:
				case ARSessionAnchor.TrackingStatus.InsufficientFeatures:
					return Color_Orange;

				case ARSessionAnchor.TrackingStatus.Initializing:
					return Color_Yellow;

				case ARSessionAnchor.TrackingStatus.Normal:
					return Color_Green;
			}

			return Color_Red;
		}
	}



    private void Update() {
        // Without a session nothing updates, and the UI keeps its last state.
        if (!Session) { return; }

        if (StatusIcon) {
            // Update Status Icon Color
            StatusIcon.color = StatusColor;
        }

        if (StatusText) {
            // Print Status as Text
            // This is an annotation for us to help debug tracking issues;
            // normally, this is invisible to the user, but we may replace the main
            // icon to something that makes sense for the user
            StatusText.text = Session.Status.ToString();

            // With a session subsystem, the text becomes systemState+TrackingState=Status, showing
            // the raw inputs beside the derived status.
            if (ARSubsystemManager.sessionSubsystem != null) {
                StatusText.text = $"{ARSubsystemManager.systemState}+{ARSubsystemManager.sessionSubsystem.TrackingState}={Session.Status}";
            }
        }

        // Show Virtual cam placement
        if (ContentCamera && ContentCameraCoordsText) {
            // The "0.0" format shows each component to one decimal, so 1.23 shows as 1.2.
            ContentCameraCoordsText.text = ContentCamera.transform.position.ToString("0.0");
        }

        // Exactly one feedback object is active per status. Undefined matches none, so all are
        // hidden.
        if (Session.Supported) {
            // Update UI to reflect session state
            EnableFeedbackForStatus(Feedback_NotAvailable, ARSessionAnchor.TrackingStatus.NotAvailable);
            EnableFeedbackForStatus(Feedback_Initializing, ARSessionAnchor.TrackingStatus.Initializing);
            EnableFeedbackForStatus(Feedback_ExcessiveMotion, ARSessionAnchor.TrackingStatus.ExcessiveMotion);
            EnableFeedbackForStatus(Feedback_InsufficentFeatures, ARSessionAnchor.TrackingStatus.InsufficientFeatures);
            EnableFeedbackForStatus(Feedback_Normal, ARSessionAnchor.TrackingStatus.Normal);
        } else {
            // Device not compatible with ARKit or ARCore
            if (Application.platform == RuntimePlatform.IPhonePlayer && !Application.isEditor) {
                // On an iOS device without support, only the not-available feedback shows.
                SetActiveSafe(Feedback_NotAvailable, true);
                SetActiveSafe(Feedback_Initializing, false);
                SetActiveSafe(Feedback_ExcessiveMotion, false);
                SetActiveSafe(Feedback_InsufficentFeatures, false);
                SetActiveSafe(Feedback_Normal, false);
            } else {
                // Normal by default (including Android)
                SetActiveSafe(Feedback_NotAvailable, false);
                // Elsewhere, including the Editor and Android, only the normal feedback shows.
                SetActiveSafe(Feedback_Initializing, false);
                SetActiveSafe(Feedback_ExcessiveMotion, false);
                SetActiveSafe(Feedback_InsufficentFeatures, false);
                SetActiveSafe(Feedback_Normal, true);
            }
        }
    }

    /// <summary>
    /// Skips unassigned objects, so every feedback object is optional in the Inspector.
    /// </summary>
    private void SetActiveSafe(GameObject go, bool active) {
        if (!go) {
            return;
        }
        go.SetActive(active);
    }
}
