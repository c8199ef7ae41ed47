// Stand-in for the AR device and AR Foundation 1.x (UnityEngine.XR.ARFoundation,
// UnityEngine.Experimental.XR). This machine has no AR device: the system state is Unsupported and
// no subsystem exists, unless a test's own call to ARDevice.Connect sets a device state, tracking
// and feature points. Reference points keep the pose they were given; the pose helpers do real math.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Experimental.XR;

namespace UnityEngine
{
    public struct Pose
    {
        public Vector3 position;
        public Quaternion rotation;
        public Pose(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }
        public static Pose identity => new Pose(Vector3.zero, Quaternion.identity);
        public Vector3 forward => rotation * Vector3.forward;
    }
}

namespace UnityEngine.Experimental.XR
{
    public enum TrackingState { Unknown, Tracking, Unavailable }

    public struct TrackableId
    {
        readonly ulong m_id;
        internal TrackableId(ulong id) { m_id = id; }
        public static TrackableId InvalidId => default;
        public static bool operator ==(TrackableId a, TrackableId b) => a.m_id == b.m_id;
        public static bool operator !=(TrackableId a, TrackableId b) => a.m_id != b.m_id;
        public override bool Equals(object o) => o is TrackableId t && t == this;
        public override int GetHashCode() => m_id.GetHashCode();
    }

    public struct ReferencePoint
    {
        public TrackableId Id { get; internal set; }
        public TrackingState TrackingState { get; internal set; }
        public Pose Pose { get; internal set; }
    }

    public class XRSessionSubsystem
    {
        public TrackingState TrackingState { get; internal set; }
    }

    public class XRCameraSubsystem
    {
        /// <summary>The scene camera that follows the device (the project's extension of the subsystem).</summary>
        public Camera Camera { get; internal set; }
        public bool TryGetProjectionMatrix(ref Matrix4x4 projectionMatrix)
        {
            if (Camera == null) return false;
            projectionMatrix = Camera.projectionMatrix;
            return true;
        }
    }

    public class XRReferencePointSubsystem
    {
        readonly Dictionary<TrackableId, ReferencePoint> m_points = new Dictionary<TrackableId, ReferencePoint>();
        ulong m_next;
        /// <summary>
        /// This always succeeds and reports Tracking at once with exactly the pose given, whereas
        /// on a device the provider may fail or refine the pose later.
        /// </summary>
        public bool TryAddReferencePoint(Vector3 position, Quaternion rotation, out TrackableId referencePointId)
        {
            referencePointId = new TrackableId(++m_next);
            m_points[referencePointId] = new ReferencePoint { Id = referencePointId, Pose = new Pose(position, rotation), TrackingState = TrackingState.Tracking };
            return true;
        }
        public bool TryGetReferencePoint(TrackableId id, out ReferencePoint referencePoint) => m_points.TryGetValue(id, out referencePoint);
    }
}

namespace UnityEngine.XR.ARFoundation
{
    public enum ARSystemState { None, Unsupported, CheckingAvailability, NeedsInstall, Installing, Ready, SessionInitializing, SessionTracking }

    public static class ARSubsystemManager
    {
        public static ARSystemState systemState { get; internal set; } = ARSystemState.Unsupported;
        public static XRSessionSubsystem sessionSubsystem { get; internal set; }
        public static XRCameraSubsystem cameraSubsystem { get; internal set; }
        public static XRReferencePointSubsystem referencePointSubsystem { get; internal set; }
    }

    /// <summary>Test side: stands in for a device with AR. Nothing in the game calls it.</summary>
    public static class ARDevice
    {
        internal static Vector3[] s_points = new Vector3[0];
        public static void Connect(ARSystemState state, TrackingState tracking, Camera camera, params Vector3[] featurePoints)
        {
            ARSubsystemManager.systemState = state;
            ARSubsystemManager.sessionSubsystem = new XRSessionSubsystem { TrackingState = tracking };
            ARSubsystemManager.cameraSubsystem = new XRCameraSubsystem { Camera = camera };
            ARSubsystemManager.referencePointSubsystem ??= new XRReferencePointSubsystem();
            s_points = featurePoints;
        }
        public static void Disconnect()
        {
            ARSubsystemManager.systemState = ARSystemState.Unsupported;
            ARSubsystemManager.sessionSubsystem = null;
            ARSubsystemManager.cameraSubsystem = null;
            ARSubsystemManager.referencePointSubsystem = null;
            s_points = new Vector3[0];
        }
    }

    /// <summary>
    /// This ARSession does nothing, whereas AR Foundation's component starts and stops the AR
    /// session with its enabled state.
    /// </summary>
    public class ARSession : MonoBehaviour { }

    public class ARPointCloud : MonoBehaviour
    {
        /// <summary>
        /// The space argument is ignored here, so World and Self return the same points, whereas AR
        /// Foundation converts the points between session space and world space.
        /// </summary>
        public void GetPoints(List<Vector3> points, Space space = Space.World)
        {
            points.Clear();
            points.AddRange(ARDevice.s_points);
        }
    }

    public struct ARPointCloudUpdatedEventArgs
    {
        public ARPointCloud pointCloud { get; internal set; }
    }

    /// <summary>Raises pointCloudUpdated each frame while the device tracks and sees feature points.</summary>
    public class ARPointCloudManager : MonoBehaviour
    {
        public event Action<ARPointCloudUpdatedEventArgs> pointCloudUpdated;
        ARPointCloud m_cloud;
        void Update()
        {
            if (ARSubsystemManager.systemState != ARSystemState.SessionTracking || ARDevice.s_points.Length == 0) return;
            if (m_cloud == null) m_cloud = gameObject.AddComponent<ARPointCloud>();
            pointCloudUpdated?.Invoke(new ARPointCloudUpdatedEventArgs { pointCloud = m_cloud });
        }
    }

    public static class TransformExtensions
    {
        public static Pose TransformPose(this Transform t, Pose pose) => new Pose(t.TransformPoint(pose.position), t.rotation * pose.rotation);
        public static Pose InverseTransformPose(this Transform t, Pose pose) => new Pose(t.InverseTransformPoint(pose.position), Quaternion.Inverse(t.rotation) * pose.rotation);
        public static void TransformPointList(this Transform t, List<Vector3> points)
        {
            for (int i = 0; i < points.Count; i++) points[i] = t.TransformPoint(points[i]);
        }
    }
}
