/*
 * Pointer tests on the minimal scene from World.PointerScene, entered with World.Enter before
 * input is injected through EngineHost. They check that a press on an interactable fires its down
 * and up events while a drag that misses it turns the camera. They also cover two-touch pinching
 * of the orbit distance, the height offset during a held press, the tap reactions of ambient, hint
 * and breakable objects, and the right-mouse orbit of the dev camera.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Build;

public class PointerTests
{
    [Fact]
    public void APressReachesTheInteractableAndADragOnNothingTurnsTheCamera()
    {
        World.Start();
        InteractableTap tap = null;
        int down = 0, up = 0;
        World.Load(() =>
        {
            World.PointerScene();
            tap = Tappable<InteractableTap>("Lever", null, Vector3.zero, 0.5f);
            tap.gameObject.Add<GenericSounds>().AddClip(Clip("Click"));
            tap.OnPointerDownEvent.AddPersistentListener(() => down++);
            tap.OnPointerUpEvent.AddPersistentListener(() => up++);
        });
        World.Enter();
        EngineHost.PointerDown(World.Center);
        // The press fires the down event and starts the click sound after a frame. The up event
        // waits for the release.
        EngineHost.Frame();
        Assert.Equal((1, 0), (down, up));
        Assert.True(tap.GenericSound.m_sequenceIsActive);
        EngineHost.PointerUp(World.Center);
        Assert.Equal((1, 1), (down, up));

        Quaternion before = UnityEngine.Camera.main.transform.rotation;
        // A drag across empty screen area turns the camera by more than 1° and leaves both
        // counters unchanged.
        PlayThrough.Drag(new Vector2(100, 100), new Vector2(400, 100));
        Assert.True(Quaternion.Angle(before, UnityEngine.Camera.main.transform.rotation) > 1);
        Assert.Equal((1, 1), (down, up));
    }

    [Fact]
    public void APressThatBecomesADragTurnsTheCameraInsteadOfTapping()
    {
        World.Start();
        Zoom zoom = null;
        World.Load(() =>
        {
            World.PointerScene();
            zoom = Tappable<Zoom>("Zoom", null, Vector3.zero, 0.5f);
            zoom.ContentFrame = Frame("ZoomFrame", zoom.transform);
        });
        World.Enter();
        Quaternion before = UnityEngine.Camera.main.transform.rotation;
        // A drag that starts on the zoom target turns the camera and does not zoom. A plain press,
        // a frame and a release at the same point do zoom.
        PlayThrough.Drag(World.Center, World.Center + new Vector2(500, 0));
        Assert.False(zoom.IsZoomedIn);
        Assert.True(Quaternion.Angle(before, UnityEngine.Camera.main.transform.rotation) > 1);

        EngineHost.PointerDown(World.Center);
        EngineHost.Frame();
        EngineHost.PointerUp(World.Center);
        Assert.True(zoom.IsZoomedIn);
    }

    [Fact]
    public void TwoTouchesPinchAndANewRoomResetsThePinch()
    {
        World.Start();
        ScenePointerHandler pointer = null;
        World.Load(() => pointer = World.PointerScene());
        World.Enter();
        // The two fingers start 280 px apart. The touches then move them to 400 and 880 (480
        // apart, deltas of ±100), and this spread must make m_PinchDist negative.
        EngineHost.PointerDown(new Vector2(500, 360), 0);
        EngineHost.PointerDown(new Vector2(780, 360), 1);
        EngineHost.Touches(
            new Touch { fingerId = 0, position = new Vector2(400, 360), deltaPosition = new Vector2(-100, 0) },
            new Touch { fingerId = 1, position = new Vector2(880, 360), deltaPosition = new Vector2(100, 0) });
        EngineHost.PointerDrag(new Vector2(400, 360), 0);
        Assert.True(pointer.OrbitParams.m_PinchDist < 0);
        EngineHost.Frame();
        // After a frame, the orbit distance equals the room distance plus the pinch distance, to 3
        // decimals.
        Assert.Equal(pointer.OrbitParams.m_RoomDist + pointer.OrbitParams.m_PinchDist, pointer.OrbitParams.m_Dist, 3);

        // Navigating to the current room is enough to reset the pinch to 0.
        pointer.ContentFrameManager.NavigateToRoom(pointer.ContentFrameManager.m_curRoom);
        Assert.Equal(0, pointer.OrbitParams.m_PinchDist);
    }

    [Fact]
    public void AHeldDragKeepsTheCameraAtItsHeightOffsetAboveTheOrbit()
    {
        World.Start();
        ScenePointerHandler pointer = null;
        World.Load(() => pointer = World.PointerScene());
        World.Enter();
        // The press is held for 3 s so the camera settles. Raising m_HeightOffset by 0.2 must then
        // lift the camera by exactly 0.2 after another 3 s.
        EngineHost.PointerDown(new Vector2(100, 100));
        World.Seconds(3);
        float low = UnityEngine.Camera.main.transform.position.y;
        pointer.OrbitParams.m_HeightOffset += 0.2f;
        World.Seconds(3);
        Assert.Equal(low + 0.2f, UnityEngine.Camera.main.transform.position.y, 3);
    }

    [Fact]
    public void PressesPlayAmbientAnimationsShowHintsAndBreakObjects()
    {
        World.Start();
        InteractableAmbient ambient = null;
        InteractableHint hint = null;
        Breakable breakable = null;
        int broke = 0;
        World.Load(() =>
        {
            World.PointerScene();
            var hints = Go("UIHint").Add<UIHint>();
            hints.HintText = Ui<Text>("HintText", Canvas("HintCanvas"), new Vector2(0, -300), new Vector2(600, 80));
            hints.HintObject = hints.HintText.gameObject;
            ambient = Tappable<InteractableAmbient>("Plant", null, new Vector3(-0.6f, 0, 0), 0.3f);
            ambient.AmbientAnimations.Add(new InteractableAmbient.AmbientAnimationSettings { AmbientAnimator = ambient.gameObject.Add<Animator>(), Trigger = "Sway" });
            hint = Tappable<InteractableHint>("Note", null, Vector3.zero, 0.3f);
            hint.Hints.AddRange(new[] { "First", "Second" });
            breakable = Tappable<Breakable>("Vase", null, new Vector3(0.6f, 0, 0), 0.3f);
            breakable.gameObject.Add<MeshRenderer>();
            breakable.EffectOnBreak = Go("Dust", breakable.transform).Add<ParticleSystem>(p => p.main.playOnAwake = false);
            breakable.OnBreak.AddPersistentListener(() => broke++);
        });
        World.Enter();
        World.Tap(ambient.transform.position);
        Assert.Contains("Sway", ambient.AmbientAnimations[0].AmbientAnimator.triggered);
        // Repeated taps cycle through the hints in order and wrap: First, Second, First.
        World.Tap(hint.transform.position);
        Assert.Equal("First", UIHint.Instance.HintText.text);
        World.Tap(hint.transform.position);
        Assert.Equal("Second", UIHint.Instance.HintText.text);
        World.Tap(hint.transform.position);
        Assert.Equal("First", UIHint.Instance.HintText.text);
        // A break fires OnBreak once, plays the effect and disables the collider. After 5.2 s the
        // object has been destroyed, and Unity's bool conversion of a destroyed object is false.
        World.Tap(breakable.transform.position);
        Assert.Equal(1, broke);
        Assert.True(breakable.EffectOnBreak.isPlaying);
        Assert.False(breakable.GetComponent<Collider>().enabled);
        World.Seconds(5.2f);
        Assert.False(breakable);
    }

    [Fact]
    public void TheRightMouseButtonOrbitsTheDevCameraAroundItsFrame()
    {
        World.Start();
        MouseCamControl orbit = null;
        // The dev camera orbits Frame at the origin at distance 2, so it starts at (0,0,-2).
        World.Load(() => orbit = Camera("DevCamera").gameObject.Add<MouseCamControl>(m => { m.ContentFrame = Go("Frame"); m.m_dist = 2; }));
        Assert.True(Vector3.Distance(new Vector3(0, 0, -2), orbit.transform.position) < 1e-4f);
        // Holding button 1 and moving 90 px right orbits 90°: the camera ends at (-2,0,0), facing
        // +x.
        EngineHost.Mouse(new Vector2(100, 100), 1, true);
        EngineHost.Frame();
        EngineHost.Mouse(new Vector2(190, 100), 1, true);
        EngineHost.Frame();
        Assert.True(Vector3.Distance(new Vector3(-2, 0, 0), orbit.transform.position) < 1e-3f);
        Assert.True(Vector3.Distance(Vector3.right, orbit.transform.forward) < 1e-3f);
        // Moving with the button released must leave the yaw at 90.
        EngineHost.Mouse(new Vector2(190, 100), 1, false);
        EngineHost.Frame();
        EngineHost.Mouse(new Vector2(400, 100), 1, false);
        EngineHost.Frame();
        Assert.Equal(90, orbit.m_angles.x, 3);

        // With no ContentFrame, an object at (0,1.5,0) is expected to get a pitch of 90 and a
        // distance of 1.5, its height above the origin.
        World.Load(() => orbit = Go("Loose", null, new Vector3(0, 1.5f, 0)).Add<MouseCamControl>());
        Assert.Equal(90, orbit.m_angles.y, 3);
        Assert.Equal(1.5f, orbit.m_dist, 3);
    }
}
