using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR.ARFoundation;

/// <summary>
/// While the AR content is being placed, gathers feature points (the device's point cloud, or rays
/// into the scene without one), sweeps the probe toward them and places the content cube at the
/// most prominent distance. Placed content is anchored to the AR session.
/// </summary>
public class ARPlacement : MonoBehaviour
{
    public ARToggle Toggle;
    public ARSessionAnchor SessionAnchor;
    public ARPointCloudManager PointCloudManager;
    public Camera TrackedCamera;
    public GameObject Probe;
    public GameObject ContentCube;

    public int FeaturePointCountMin = 30;
    public int FakeFeaturePointRays = 100;
    public float MaxSize = 1.0f;
    public float ScaleBoost = 1.0f;
    public float SmoothDistSpan = 0.1f;

    private DistHist m_distHist = new DistHist();
    private ARPlacementHelper m_helper;
    private List<Vector3> m_cloudPoints = new List<Vector3>();
    private bool m_hasCloud;

    public bool IsPlacing { get { return Toggle && Toggle.IsPlacingARContent; } }
    public int FeaturePointCount { get; private set; }
    public bool HasWeakTracking { get { return FeaturePointCount > 0 && FeaturePointCount < FeaturePointCountMin; } }
    public bool HasStrongTracking { get { return FeaturePointCount >= FeaturePointCountMin; } }

    void OnEnable()
    {
        m_hasCloud = false;
        if ( PointCloudManager )
        {
            PointCloudManager.pointCloudUpdated += PointCloudUpdated;
        }
    }

    /// <summary>
    /// Placing ends by deactivating this object; content placed by then is anchored.
    /// </summary>
    void OnDisable()
    {
        if ( PointCloudManager )
        {
            PointCloudManager.pointCloudUpdated -= PointCloudUpdated;
        }
        if ( Toggle && Toggle.IsARContentPlaced && SessionAnchor )
        {
            SessionAnchor.PlaceAnchor( ContentCube.transform );
        }
    }

    void PointCloudUpdated( ARPointCloudUpdatedEventArgs args )
    {
        args.pointCloud.GetPoints( m_cloudPoints, Space.World );
        m_hasCloud = true;
    }

    void Update()
    {
        if ( !IsPlacing )
        {
            return;
        }
        if ( m_helper == null )
        {
            m_helper = new ARPlacementHelper( TrackedCamera );
        }

        Vector3[] points = m_hasCloud ? m_cloudPoints.ToArray() : m_helper.RaycastFakeFeaturePoints( m_distHist.DistMax, FakeFeaturePointRays );
        FeaturePointCount = points.Length;

        m_helper.PlaceCubeProbe( Probe, MaxSize );
        m_helper.SweepProbeTowardsFeaturePoints( Probe, points, m_distHist, SmoothDistSpan );

        float dist = m_distHist.ChooseFirstMostProminentDist();
        if ( HasStrongTracking && !float.IsInfinity( dist ) )
        {
            m_helper.PlaceCube( ContentCube, m_helper.CalculatePivot( dist ), MaxSize, ScaleBoost );
        }
    }
}
