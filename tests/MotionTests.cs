/*
 * Tests of small movement, rendering and platform components, each built in a World.Load scene and
 * checked after simulated time. Near compares vectors within a tolerance and prints both values on
 * failure, because motion stepped per frame rarely lands on exact floats. A theory runs the
 * platform test for Linux, iPhone and Android, together with the expected active state of each
 * switched object. HelperTests checks the mesh a spline extrudes and a particle size driven by
 * motion.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;
using static Build;

public class MotionTests
{
    /// <summary>
    /// Compares the distance between the vectors, not each axis, so an error in any direction
    /// counts against the default 0.01.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) =>
        Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");

    [Fact]
    public void ObjectsMoveSpinFollowAndFaceAsSet()
    {
        World.Start();
        SimplePosition door = null;
        SimpleRotation wheel = null;
        FollowTarget follower = null, idle = null;
        LookAtTarget looker = null;
        Transform target = null, spot = null;
        RotateTowardsReference turret = null;
        World.Load(() =>
        {
            // The door is not automated but returns to its start position. The test expects it at
            // the 1-unit offset by 0.6 s (speed 10), and back at zero one second later, matching
            // ReturnTime 1.
            door = World.Add<SimplePosition>("Door", p => { p.LocalPositionMoveOffset = new Vector3(0, 1, 0); p.Automated = false; p.MoveSpeedTo = 10; p.AutomatedStartPosReturn = true; p.ReturnTime = 1; });
            // Target is the wheel's own transform, so it spins itself about Y at speed 2.
            wheel = World.Add<SimpleRotation>("Wheel", r => { r.SelectedRotationSpeed = 2; r.SelectedSpinAxis = SimpleRotation.SpinAxis.Y; r.CanRotate = true; r.Target = r.transform; });
            target = Go("Target", null, new Vector3(3, 0, 0)).transform;
            follower = World.Add<FollowTarget>("Follower", f => f.Target = target);
            idle = World.Add<FollowTarget>("Idle");
            Camera("Camera").transform.position = new Vector3(0, 5, 0);
            looker = World.Add<LookAtTarget>("Looker", l => l.Target = target);
            spot = Go("Spot", null, new Vector3(0, 0, -4)).transform;
            // The turret starts facing +z and must turn toward Spot at (0,0,-4), which is 180°. At
            // 90 per second that takes about 2 s, and the turret checks come more than 4 s after
            // load.
            turret = World.Add<RotateTowardsReference>("Turret", t => { t.Target = t.transform; t.CurrentRotTransform = spot; t.RotationSpeed = 90; t.RemoveTransformObjectWhenThere = true; });
            turret.SpinAudio = Sounds("Spin", turret.transform, "Spin");
            turret.TurnOffOnRotationObjects.Add(Go("Sight", turret.transform));
        });
        door.MoveToOffset();
        World.Seconds(0.6f);
        Near(new Vector3(0, 1, 0), door.transform.localPosition);
        World.Seconds(1);
        Near(Vector3.zero, door.transform.localPosition);

        World.Seconds(1);
        // By this point 2.6 s have passed since load, so the wheel must be more than 10° from its
        // start rotation.
        Assert.True(Quaternion.Angle(Quaternion.identity, wheel.transform.rotation) > 10);
        // The follower sits on the target at (3,0,0). The follower built without a target keeps
        // Target null instead of picking one.
        Near(target.position, follower.transform.position);
        Assert.Null(idle.Target);
        // The looker is at the origin and the target at (3,0,0), so its forward must be +x.
        Near(Vector3.right, looker.transform.forward);
        World.Seconds(1.5f);
        Near(Vector3.back, turret.transform.forward);
        // Once the turret has arrived, CurrentRotTransform is cleared, the spin sound sequence is
        // no longer active and the listed Sight object is active.
        Assert.Null(turret.CurrentRotTransform);
        Assert.False(turret.SpinAudio.m_sequenceIsActive);
        Assert.True(turret.TurnOffOnRotationObjects[0].activeSelf);
    }

    [Fact]
    public void FollowingTheMainCameraReplacesAMissingTarget()
    {
        World.Start();
        FollowTarget follower = null;
        World.Load(() =>
        {
            Camera("Camera").transform.position = new Vector3(1, 2, 3);
            // trackMainCamera with no Target set: one frame later the follower sits at the
            // camera's position (1,2,3).
            follower = World.Add<FollowTarget>("Follower", f => f.trackMainCamera = true);
        });
        EngineHost.Frame();
        Near(new Vector3(1, 2, 3), follower.transform.position);
    }

    [Fact]
    public void OffsetsTeleportsMoversAndFacingHelpersPlaceObjects()
    {
        World.Start();
        GameObject offset = null, teleported = null, anchor = null, mover = null, facing = null, showcase = null;
        Animator distance = null;
        World.Load(() =>
        {
            offset = Go("Offset", null, new Vector3(1, 0, 0));
            // The (0,2,0) offset is applied on top of the (1,0,0) start, which gives (1,2,0).
            offset.Add<StartPositionOffset>(o => o.Offset = new Vector3(0, 2, 0));
            anchor = Go("Anchor", null, new Vector3(5, 5, 5));
            teleported = Go("Teleported");
            // With Attach set, the object is both moved onto the anchor and parented to it.
            teleported.Add<TeleportOnStart>(t => { t.TeleportTo = anchor.transform; t.Attach = true; });
            mover = Go("Mover");
            // The mover moves 0.01 per step. The check after one second allows the range 0.4 to
            // 0.6 instead of an exact value.
            mover.Add<LocationMover>(m => m.PositionMove = new Vector3(0.01f, 0, 0));
            var camera = Camera("Camera");
            camera.transform.position = new Vector3(0, 0, -10);
            facing = Go("Sign");
            // The camera is at (0,0,-10) and the sign at the origin, so the sign's forward is
            // expected to be -z, toward the camera.
            facing.Add<LookAtCamera>();
            showcase = Go("Showcase");
            // At 90° per second about Y, the showcase should have turned about 90° after one
            // second, checked within 85 to 95.
            showcase.Add<MaterialShowcaseRotationScript>(m => m.localRotationVelocityEuler = new Vector3(0, 90, 0));
            distance = Go("Distance", null, new Vector3(0, 3, 0)).Add<Animator>();
            // The expected Dist is the distance from (0,3,0) to the offset object's shifted
            // position (1,2,0): √2 ≈ 1.414, compared to 3 decimals.
            distance.gameObject.Add<AnimationByDistance>(a => { a.Anim = distance; a.DistanceFrom = offset.transform; });
        });
        Near(new Vector3(1, 2, 0), offset.transform.position);
        Near(anchor.transform.position, teleported.transform.position);
        Assert.Same(anchor.transform, teleported.transform.parent);
        World.Seconds(1);
        Assert.InRange(mover.transform.position.x, 0.4f, 0.6f);
        Near(Vector3.back, facing.transform.forward);
        Assert.InRange(Quaternion.Angle(Quaternion.identity, showcase.transform.rotation), 85, 95);
        Assert.Equal(Vector3.Distance(new Vector3(0, 3, 0), new Vector3(1, 2, 0)), distance.GetFloat("Dist"), 3);
    }

    [Fact]
    public void MaterialsAndShaderGlobalsChangeAsSet()
    {
        World.Start();
        MaterialSwitcher switcher = null;
        MainAtlasColorChanger atlas = null;
        FrameClip clip = null;
        PerObjectColor perObject = null;
        var after = new Material((Shader)null) { name = "After" };
        World.Load(() =>
        {
            var rend = Go("Machine").Add<MeshRenderer>();
            // Slot 0, named M_Main_Atlast, is where the emissive colour is read. Slot 1 is the
            // material the switcher replaces.
            rend.sharedMaterials = new[] { new Material((Shader)null) { name = "M_Main_Atlast" }, new Material((Shader)null) { name = "Glass" } };
            switcher = rend.gameObject.Add<MaterialSwitcher>(m => { m.MaterialRend = rend; m.MaterialIndex = 1; m.AfterMat = after; });
            atlas = rend.gameObject.Add<MainAtlasColorChanger>(a => { a.Renderers.Add(rend); a.ActiveColor = Color.green; a.DeactiveColor = Color.red; });
            Go("Gradient", null, new Vector3(0, 2, 0)).Add<SceneGradient>();
            clip = Go("Clip").Add<FrameClip>();
            var painted = Go("Painted").Add<MeshRenderer>();
            // Blue is set on the painted renderer's own material before PerObjectColor is added.
            // The test then expects that colour in the renderer's property block.
            painted.sharedMaterial.SetColor("_Color", Color.blue);
            perObject = painted.gameObject.Add<PerObjectColor>(p => p.m_sharedMaterial = new Material((Shader)null) { name = "Shared" });
            // There is only one candidate material, so the random pick can only be After.
            Go("RandomMat").Add<RandomMaterial>(r => { r.targetRenderer = r.gameObject.Add<MeshRenderer>(); r.materials = new[] { after }; });
            Camera("Camera").gameObject.Add<CameraSortMode>();
        });
        // The atlas material starts with the deactive colour red, and SetActiveColor(0) turns
        // renderer 0's emissive colour green.
        Assert.Equal(Color.red, atlas.Renderers[0].materials[0].GetColor("_EmissiveColor"));
        atlas.SetActiveColor(0);
        Assert.Equal(Color.green, atlas.Renderers[0].materials[0].GetColor("_EmissiveColor"));
        // DoSwitch puts AfterMat at index 1, which is checked by reference.
        switcher.DoSwitch();
        Assert.Same(after, switcher.MaterialRend.materials[1]);
        // The gradient object at (0,2,0) publishes its position as a global vector with w = 0.
        Assert.Equal(new Vector4(0, 2, 0, 0), Shader.GetGlobalVector("_SceneGradient_Origin"));
        // The _FrameClipEnabled global is checked one frame after each call: 1 after Enable, 0
        // after Disable.
        clip.Enable();
        EngineHost.Frame();
        Assert.Equal(1, Shader.GetGlobalInt("_FrameClipEnabled"));
        clip.Disable();
        EngineHost.Frame();
        Assert.Equal(0, Shader.GetGlobalInt("_FrameClipEnabled"));
        var block = new MaterialPropertyBlock();
        perObject.GetComponent<MeshRenderer>().GetPropertyBlock(block);
        Assert.Equal(Color.blue, block.GetColor("_Color"));
        Assert.Same(after, GameObject.Find("RandomMat").GetComponent<MeshRenderer>().sharedMaterial);
        // CameraSortMode turns off distance sorting of opaque objects on the main camera.
        Assert.Equal(OpaqueSortMode.NoDistanceSort, UnityEngine.Camera.main.opaqueSortMode);
    }

    [Theory]
    [InlineData(RuntimePlatform.LinuxPlayer, false, true, false)]
    [InlineData(RuntimePlatform.IPhonePlayer, true, false, true)]
    [InlineData(RuntimePlatform.Android, false, false, true)]
    public void PlatformSwitchesShowOrHideTheirObjects(RuntimePlatform platform, bool ios, bool desktop, bool mobileOnly)
    {
        World.Start();
        // The platform is set before World.Load, so it is already in place when the components are
        // created.
        EngineHost.Platform = platform;
        GameObject iosObject = null, desktopObject = null, mobileObject = null, hidden = null, noRenderer = null;
        World.Load(() =>
        {
            World.Add<IOSEnabler>("IOS", e => e.ObjectToAffect = iosObject = Go("IOSOnly"));
            World.Add<EditorEnabler>("Editor", e => { e.ObjectToEnable = desktopObject = Go("DesktopOnly"); e.EnableOnPCAndMac = true; e.EnableOnMobile = false; });
            World.Add<WindowsDisabler>("Mobile", e => e.ObjectToAffect = mobileObject = Go("MobileOnly"));
            hidden = Go("Hidden");
            hidden.Add<DisableOnAwake>();
            noRenderer = Go("Frame");
            noRenderer.Add<MeshRenderer>();
            noRenderer.Add<DisableRendererOnEnable>();
            Go("DebugOnly").Add<DisableInRelease>();
        });
        Assert.Equal((ios, desktop, mobileOnly), (iosObject.activeSelf, desktopObject.activeSelf, mobileObject.activeSelf));
        // DisableOnAwake hides its own object. DisableRendererOnEnable turns off the renderer but
        // leaves the object active.
        Assert.False(hidden.activeSelf);
        Assert.False(noRenderer.GetComponent<MeshRenderer>().enabled);
        // GameObject.Find returns only active objects, so this asserts that DisableInRelease left
        // DebugOnly active in this run.
        Assert.True(GameObject.Find("DebugOnly"));
    }
}

public class HelperTests
{
    [Fact]
    public void ASplineMeshExtrudesARingPerPointAndParticlesGrowWithSpeed()
    {
        World.Start();
        SplineMesh spline = null;
        ParticleSizeBasedOnAngularVelocity particles = null;
        World.Load(() =>
        {
            spline = Build.Go("Cable").Add<SplineMesh>(s => { s.m_sideCount = 3; s.m_points.AddRange(new[] { Vector3.zero, Vector3.up }); });
            particles = Build.Go("Sparks").Add<ParticleSizeBasedOnAngularVelocity>(p => { p.MinSize = 0.05f; p.MaxSize = 0.5f; });
        });
        // Init alone leaves the filter without a mesh.
        spline.Init();
        Assert.Null(spline.GetComponent<MeshFilter>().sharedMesh);
        // Generates the mesh from one path of two points. The test expects 12 vertices and 36
        // triangle indices, written as multiples of the side count 3 and of 18.
        spline.GenerateMesh(new[] { new System.Collections.Generic.List<Vector3> { Vector3.zero, new Vector3(0, 0.5f, 0) } });
        Mesh mesh = spline.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(3 * 4, mesh.vertices.Length);
        Assert.Equal(2 * 18, mesh.triangles.Length);

        // A jump of 10 units in one frame sets the start size to MaxSize 0.5. The next frame has
        // no movement and drops it to MinSize 0.05, so the size follows the latest frame only.
        particles.transform.position = new Vector3(10, 0, 0);
        EngineHost.Frame();
        Assert.Equal(0.5f, particles.GetComponent<ParticleSystem>().main.startSize.constant);
        EngineHost.Frame();
        Assert.Equal(0.05f, particles.GetComponent<ParticleSystem>().main.startSize.constant);
    }
}
