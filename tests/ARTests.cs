/*
 * Exercises the AR flow end to end. Build wires a toggle, placement, session anchor, level UI,
 * feature meter, point-cloud display, support check and tracking UI into one scene, and returns
 * their references in a Scene record. The first test runs that scene with no device and expects
 * the non-AR fallback. It then runs it again with a connected device whose feature points let
 * placement find a surface and anchor the content there. The second test connects a device with
 * only two points and expects weak tracking and no placement. In both tests the device is
 * connected inside World.Load, before EnableAR is called.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Experimental.XR;
using UnityEngine.UI;
using UnityEngine.XR.ARFoundation;
using Xunit;
using static Build;

public class ARTests
{
    /// <summary>
    /// Holds references into one built scene, so that assertions can reach every component Build
    /// wired together.
    /// </summary>
    class Scene
    {
        public ARToggle Toggle;
        public LevelUIManager UI;
        public ARPlacement Placement;
        public ARSessionAnchor Anchor;
        public ARTrackingUI Tracking;
        public GameObject Denied;
        public ARFeatureMeter Meter;
        public FeaturePoints Points;
    }

    /// <summary>
    /// The placement shares the toggle, the anchor and the main camera. The UI, the meter and the
    /// point display all read from the placement, and the tracking UI watches the anchor. The
    /// content cube starts at y = 100, so a test can tell whether placement ever moved it.
    /// </summary>
    static Scene Build()
    {
        var s = new Scene();
        ScenePointerHandler pointer = World.PointerScene();
        var camera = UnityEngine.Camera.main;
        camera.transform.position = Vector3.zero;
        s.Toggle = World.Add<ARToggle>("ARToggle", t => { t.MainCamera = camera; t.m_ARFSession = Go("ARSession").Add<ARSession>(); });
        s.Anchor = World.Add<ARSessionAnchor>("Anchor", a => a.m_anchorTarget = Go("Content").transform);
        s.Placement = World.Add<ARPlacement>("Placement", p =>
        {
            p.Toggle = s.Toggle;
            p.SessionAnchor = s.Anchor;
            p.PointCloudManager = Go("PointCloud").Add<ARPointCloudManager>();
            p.TrackedCamera = camera;
            p.Probe = Go("Probe");
            p.Probe.layer = 8;
            p.Probe.Add<BoxCollider>();
            p.ContentCube = Go("Cube", null, new Vector3(0, 100, 0));
        });
        s.UI = World.Add<LevelUIManager>("LevelUI", u =>
        {
            u.m_ARPrepareUI = Go("Prepare");
            u.m_NonARFallback = Go("Fallback");
            u.m_ARLeavingUI = Go("Leaving");
            u.m_ARPlayingUI = Go("Playing");
            u.m_PlacementTrackingWeakUI = Go("Weak");
            u.m_PlacementTrackingStrongUI = Go("Strong");
            u.m_ZoomOutButton = Go("ZoomOut");
            u.m_ContentFrameManager = pointer.ContentFrameManager;
            u.m_ARPlacement = s.Placement;
            u.m_ARToggle = s.Toggle;
        });
        s.Meter = World.Add<ARFeatureMeter>("Meter", m =>
        {
            m.m_placement = s.Placement;
            // A maximum of 2 keeps the first test's expected reading of 40/30, about 1.33, inside
            // the bar's range.
            m.m_bar = Go("Bar").Add<Slider>(b => b.maxValue = 2);
            m.m_barHead = Go("Head").Add<Image>();
            m.m_barTail = Go("Tail").Add<Image>();
        });
        s.Points = World.Add<FeaturePoints>("Points", p =>
        {
            p.FeaturePointManager = s.Placement.PointCloudManager;
            p.pointCloudParticlePrefab = Resources.Load<ParticleSystem>("Effects/PointCloud");
            p.m_CreateParticles = true;
            // Only 10 particles are expected to show, even when 40 points are tracked.
            p.maxPointsToShow = 10;
        });
        s.Denied = Go("Denied");
        World.Add<ARSupportCheck>("SupportCheck", c => c.Denied = s.Denied);
        s.Tracking = World.Add<ARTrackingUI>("TrackingUI", t =>
        {
            t.Session = s.Anchor;
            t.StatusText = Go("Status").Add<Text>();
            t.Feedback_NotAvailable = Go("NotAvailable");
            t.Feedback_Initializing = Go("Initializing");
            t.Feedback_ExcessiveMotion = Go("Motion");
            t.Feedback_InsufficentFeatures = Go("Features");
            t.Feedback_Normal = Go("Normal");
        });
        return s;
    }

    [Fact]
    public void WithoutADeviceTheFallbackShowsAndWithOnePlacingCountsPointsThenAnchors()
    {
        World.Start();
        Scene s = null;
        World.Load(() => s = Build());
        World.Add<ARPuzzle>("Puzzle").StartARPuzzle();
        EngineHost.Frame();
        // Before AR is enabled the prepare UI is up. With no device connected, enabling AR is
        // expected to fall back to the non-AR solution, hide placement and show the denied object.
        Assert.True(s.UI.m_ARPrepareUI.activeSelf);
        s.Toggle.EnableAR();
        EngineHost.Frame();
        Assert.Equal(ARToggle.States.Disabled_FallbackSolution, s.Toggle.State);
        Assert.True(s.UI.m_NonARFallback.activeSelf);
        Assert.False(s.Placement.gameObject.activeSelf);
        Assert.True(s.Denied.activeSelf);

        World.Start();
        // Feature points on a surface 1.5 units ahead along the downward cast, a little above it.
        Vector3 cast = new Vector3(0, -0.1f, 1).normalized;
        // With cast ≈ (0, -0.0995, 0.995), cast × 1.5 ≈ (0, -0.149, 1.49). Adding the offsets
        // gives 40 points in a row from x = -0.2 to 0.19, at y ≈ 0.151 and z ≈ 1.49, which is why
        // the placed cube is expected within z 0.5 to 3 and y -1 to 1.
        var points = Enumerable.Range(0, 40).Select(i => cast * 1.5f + new Vector3(i * 0.01f - 0.2f, 0.3f, 0)).ToArray();
        World.Load(() =>
        {
            s = Build();
            // The device is connected inside the load step, so the support check sees it when the
            // scene starts and Denied is expected to stay hidden.
            ARDevice.Connect(ARSystemState.SessionTracking, TrackingState.Tracking, UnityEngine.Camera.main, points);
        });
        Assert.False(s.Denied.activeSelf);
        s.Toggle.EnableAR();
        EngineHost.Frame(3);
        Assert.Equal(CameraClearFlags.Depth, s.Toggle.MainCamera.clearFlags);
        // Three frames after enabling, the camera clears to depth only, placement is active and
        // all 40 points are counted, which is reported as strong tracking.
        Assert.True(s.Placement.IsPlacing);
        Assert.Equal(40, s.Placement.FeaturePointCount);
        Assert.True(s.UI.m_PlacementTrackingStrongUI.activeSelf);
        Assert.False(s.UI.m_PlacementTrackingWeakUI.activeSelf);
        World.Seconds(1);
        // Precision 1 compares the values after rounding to one decimal place, so the bar must
        // read about 1.3.
        Assert.Equal(40f / 30f, s.Meter.m_bar.value, 1);
        var cloud = Object.FindObjectsOfType<ParticleSystem>().Single(p => p.name.StartsWith("PointCloud"));
        // Forty points are tracked, but maxPointsToShow caps the particles at 10.
        Assert.Equal(10, cloud.particleCount);
        Vector3 placed = s.Placement.ContentCube.transform.position;
        Assert.InRange(placed.z, 0.5f, 3f);
        Assert.InRange(placed.y, -1f, 1f);

        // Placing hides the placement object and shows the playing UI. It also moves the anchor
        // target exactly to where the cube was previewed, with tracking reported as normal.
        s.Toggle.PlaceARContent();
        EngineHost.Frame(2);
        Assert.False(s.Placement.gameObject.activeSelf);
        Assert.True(s.UI.m_ARPlayingUI.activeSelf);
        Assert.True(s.Anchor.Started && s.Anchor.Supported);
        Assert.Equal(placed, s.Anchor.m_anchorTarget.position);
        Assert.True(s.Anchor.m_anchorTarget.gameObject.activeSelf);
        Assert.Equal(ARSessionAnchor.TrackingStatus.Normal, s.Anchor.Status);
        Assert.True(s.Tracking.Feedback_Normal.activeSelf);
        Assert.False(s.Tracking.Feedback_Initializing.activeSelf);
    }

    [Fact]
    public void FewFeaturePointsGiveWeakTrackingAndNoPlacement()
    {
        World.Start();
        Scene s = null;
        World.Load(() =>
        {
            s = Build();
            // Two points are expected to count as weak tracking. The cube staying at its starting
            // y of 100 shows that no surface was found.
            ARDevice.Connect(ARSystemState.SessionTracking, TrackingState.Tracking, UnityEngine.Camera.main, new Vector3(0, -1, 2), new Vector3(0.1f, -1, 2));
        });
        s.Toggle.EnableAR();
        EngineHost.Frame(3);
        Assert.Equal(2, s.Placement.FeaturePointCount);
        Assert.True(s.UI.m_PlacementTrackingWeakUI.activeSelf);
        Assert.False(s.UI.m_PlacementTrackingStrongUI.activeSelf);
        Assert.Equal(100, s.Placement.ContentCube.transform.position.y);
    }
}
