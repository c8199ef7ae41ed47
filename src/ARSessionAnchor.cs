/*
 * Tracks AR session availability and a single world anchor. Update polls ARSubsystemManager each
 * frame: it caches the camera and reference-point subsystems once the session starts, latches
 * whether tracking was ever reached, refreshes the anchor pose and mirrors it onto m_anchorTarget.
 * PlaceAnchor adds a reference point only after Update has cached the subsystems; before that it
 * just stores the pose and logs a warning. Status folds the system and tracking states into
 * TrackingStatus, and the camera getters fall back to defaults until the subsystems exist.
 */
using UnityEngine;
using UnityEngine.XR.ARFoundation;

public class ARSessionAnchor : MonoBehaviour
{

    private bool m_started;
    /// <summary>
    /// Refreshed every Update, so it reads false until the first frame; Supported also reports
    /// false whenever ForceNotSupported is set.
    /// </summary>
    private bool m_supported;

    public bool ForceNotSupported;

    private UnityEngine.Experimental.XR.XRCameraSubsystem m_cameraSubsystem;
    private UnityEngine.Experimental.XR.XRReferencePointSubsystem m_refSystem;

    /// <summary>
    /// UpdateAnchorPose and Update treat InvalidId as no anchor; only a successful
    /// TryAddReferencePoint sets it.
    /// </summary>
    UnityEngine.Experimental.XR.TrackableId m_anchorRefId;
    Pose m_anchorPoseWorld;

    public Transform m_anchorTarget;

    public bool Started
    {
        get { return m_started; }
    }

    public bool Supported
    {
        get { return m_supported && !ForceNotSupported; }
    }

    /// <summary>
    /// Set to true the first time the session reports Tracking and never cleared, so Status can
    /// tell a lost session from a first start.
    /// </summary>
    public bool m_hadTracking;

    void Awake()
    {
        Debug.Log("ARSession.Awake()");
        m_hadTracking = false;
    }

    public void PlaceAnchor(Transform placement)
    {
        // The pose is stored before the checks, so GetAnchorPose returns the requested pose even
        // when no reference point could be added.
        m_anchorPoseWorld = new Pose(placement.position, placement.rotation);

        if (m_cameraSubsystem == null)
        {
            Debug.LogWarning("[ARSession] Failed to place anchor, due to no camera subsystem.");
            return;
        }

        if (m_cameraSubsystem.Camera == null) // AR Extension
        {
            Debug.LogWarning("[ARSession] Failed to place anchor, due to no camera in camera subsystem.");
            return;
        }

        // The Unity camera GameObject is usually at the origin; the ARCameraBackground
        // moves with the device. The trackableId is generated in this "canonical" session
        // space, so we need to transform the Pose into the "canonical" space from the Unity
        // scene.
        Pose M_To_CW = m_cameraSubsystem.Camera.transform.InverseTransformPose(m_anchorPoseWorld); // AR Extension
        Pose CW_Anchor = m_anchorPoseWorld; // AR Extension

        // Each successful call replaces the tracked id, so only the latest anchor is followed.
        if (m_refSystem.TryAddReferencePoint(CW_Anchor.position, CW_Anchor.rotation, out m_anchorRefId))
        {
            Debug.Log("[ARSession] Anchor successfully placed.");
        }
    }

    /// <summary>
    /// A missing subsystem, an invalid id, an unknown reference point or a state other than
    /// Tracking leaves the previous pose in place, so the target keeps its last tracked position
    /// while tracking is lost.
    /// </summary>
    public void UpdateAnchorPose()
    {
        if (m_refSystem == null)
        {
            return;
        }

        if (m_anchorRefId == UnityEngine.Experimental.XR.TrackableId.InvalidId)
        {
            return;
        }

        UnityEngine.Experimental.XR.ReferencePoint refPoint;
        if (!m_refSystem.TryGetReferencePoint(m_anchorRefId, out refPoint))
        {
            return;
        }

        if (refPoint.TrackingState != UnityEngine.Experimental.XR.TrackingState.Tracking)
        {
            return;
        }

        Debug.Log("[ARSession] Anchor successfully updated.");

        // The pose is in "canonical space". We need to transform into M space.
        Pose CW_Anchor = refPoint.Pose;
        m_anchorPoseWorld = m_cameraSubsystem.Camera.transform.TransformPose(CW_Anchor); // AR Extension
        m_anchorPoseWorld = CW_Anchor;
    }

    public Pose GetAnchorPose()
    {
        return m_anchorPoseWorld;
    }

    void Update()
    {
        m_supported = ARSubsystemManager.systemState != ARSystemState.Unsupported;
        // Subsystems are captured once, on the first frame the session is initializing or
        // tracking; m_started is never reset.
        if (!m_started && (ARSubsystemManager.systemState == ARSystemState.SessionInitializing || ARSubsystemManager.systemState == ARSystemState.SessionTracking))
        {
            m_cameraSubsystem = ARSubsystemManager.cameraSubsystem;
            m_refSystem = ARSubsystemManager.referencePointSubsystem;
            m_started = true;
        }

        if (ARSubsystemManager.systemState == ARSystemState.SessionTracking && ARSubsystemManager.sessionSubsystem.TrackingState == UnityEngine.Experimental.XR.TrackingState.Tracking)
        {
            m_hadTracking = true;
        }

        // Updating first means the target receives this frame's pose.
        UpdateAnchorPose();

        // Without a target the anchor is still tracked and can be read through GetAnchorPose.
        if (m_anchorTarget != null)
        {
            if (m_anchorRefId != UnityEngine.Experimental.XR.TrackableId.InvalidId)
            {
                m_anchorTarget.position = m_anchorPoseWorld.position;
                m_anchorTarget.rotation = m_anchorPoseWorld.rotation;
                m_anchorTarget.gameObject.SetActive(true);
            }
            else
            {
                m_anchorTarget.gameObject.SetActive(false);
            }
        }
    }



    public enum TrackingStatus
    {
        Undefined,
        NotAvailable,
        Initializing,
        ExcessiveMotion,
        InsufficientFeatures,
        Normal

    };

    public TrackingStatus Status
    {
        get
        {
            // Checked in order: SessionInitializing after tracking was once seen reports
            // InsufficientFeatures rather than Initializing. A SessionTracking state matching none
            // of the three tracking checks, and any system state not listed, fall through to
            // Undefined.
            ARSystemState systemState = ARSubsystemManager.systemState;
            if (systemState == ARSystemState.None)
                return TrackingStatus.Undefined;

            if (systemState == ARSystemState.Unsupported || systemState == ARSystemState.NeedsInstall)
                return TrackingStatus.NotAvailable;

            if (systemState == ARSystemState.Installing)
                return TrackingStatus.Initializing;

            if (systemState == ARSystemState.CheckingAvailability || systemState == ARSystemState.Ready || systemState == ARSystemState.SessionInitializing)
            {
                if (m_hadTracking)
                {
                    return TrackingStatus.InsufficientFeatures; // Indicate that tracking was already initialized before
                }
                else
                {
                    return TrackingStatus.Initializing;
                }
            }

            if (systemState == ARSystemState.SessionTracking)
            {
                UnityEngine.Experimental.XR.TrackingState trackingState = ARSubsystemManager.sessionSubsystem.TrackingState;

                if (trackingState == UnityEngine.Experimental.XR.TrackingState.Unknown)
                    return TrackingStatus.Undefined;

                if (trackingState == UnityEngine.Experimental.XR.TrackingState.Tracking)
                    return TrackingStatus.Normal;

                if (trackingState == UnityEngine.Experimental.XR.TrackingState.Unavailable)
                    return TrackingStatus.InsufficientFeatures;
            }


            return TrackingStatus.Undefined;
        }
    }


    public Matrix4x4 GetCameraProjection()
    {
        // Stays default-constructed, with every element zero, while no camera subsystem is cached.
        Matrix4x4 cameraProj = new Matrix4x4();

        if (m_cameraSubsystem != null)
            m_cameraSubsystem.TryGetProjectionMatrix(ref cameraProj);

        return cameraProj;
    }

    public Quaternion GetCameraRotation()
    {
        // Until Update caches the subsystem, these return identity and Vector3.zero.
        if (m_cameraSubsystem != null)
            return m_cameraSubsystem.Camera.transform.rotation;

        return Quaternion.identity;
    }

    public Vector3 GetCameraPosition()
    {
        if (m_cameraSubsystem != null)
            return m_cameraSubsystem.Camera.transform.position;

        return Vector3.zero;
    }
}
