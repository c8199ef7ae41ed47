using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Build;

public class PointerTests
{
    /// <summary>A camera two units in front of the origin, and the scene's pointer handler on a full-screen image.</summary>
    static ScenePointerHandler Scene()
    {
        var camera = Camera("Camera");
        camera.transform.position = new Vector3(0, 0, -2);
        Go("EventSystem").Add<EventSystem>();
        var frames = Go("Frames").Add<ContentFrameManager>();
        frames.TargetFrame = Frame("TargetFrame", null);
        var pointer = Ui<Image>("Pointer", Canvas("Canvas"), Vector2.zero, Vector2.zero).gameObject.Add<ScenePointerHandler>();
        pointer.ContentFrameManager = frames;
        pointer.OrbitParams.ContentFrame = pointer.OrbitParams.CameraLookObject = frames.TargetFrame;
        frames.ScenePointerHandler = pointer;
        frames.m_curRoom = Go("Room").Add<Room>(r => r.ContentFrame = Frame("RoomFrame", r.transform));
        return pointer;
    }

    /// <summary>Shows the room, as the level does once its scenes are loaded.</summary>
    static void Enter()
    {
        var frames = Object.FindObjectOfType<ContentFrameManager>();
        frames.SetContentVisibility(true);
        frames.NavigateToRoom(frames.m_curRoom);
    }

    static readonly Vector2 Center = new Vector2(640, 360);

    static void Drag(Vector2 from, Vector2 to)
    {
        EngineHost.PointerDown(from);
        EngineHost.Frame();
        for (int i = 1; i <= 10; i++)
        {
            EngineHost.PointerDrag(Vector2.Lerp(from, to, i / 10f));
            EngineHost.Frame();
        }
        EngineHost.PointerUp(to);
        EngineHost.Frame();
    }

    [Fact]
    public void J7_APressReachesTheInteractableAndADragOnNothingTurnsTheCamera()
    {
        World.Start();
        InteractableTap tap = null;
        int down = 0, up = 0;
        World.Load(() =>
        {
            Scene();
            tap = Tappable<InteractableTap>("Lever", null, Vector3.zero, 0.5f);
            tap.OnPointerDownEvent.AddPersistentListener(() => down++);
            tap.OnPointerUpEvent.AddPersistentListener(() => up++);
        });
        Enter();
        EngineHost.PointerDown(Center);
        EngineHost.Frame();
        Assert.Equal((1, 0), (down, up));
        EngineHost.PointerUp(Center);
        Assert.Equal((1, 1), (down, up));

        Quaternion before = UnityEngine.Camera.main.transform.rotation;
        Drag(new Vector2(100, 100), new Vector2(400, 100));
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
            Scene();
            zoom = Tappable<Zoom>("Zoom", null, Vector3.zero, 0.5f);
            zoom.ContentFrame = Frame("ZoomFrame", zoom.transform);
        });
        Enter();
        Quaternion before = UnityEngine.Camera.main.transform.rotation;
        Drag(Center, Center + new Vector2(500, 0));
        Assert.False(zoom.IsZoomedIn);
        Assert.True(Quaternion.Angle(before, UnityEngine.Camera.main.transform.rotation) > 1);

        EngineHost.PointerDown(Center);
        EngineHost.Frame();
        EngineHost.PointerUp(Center);
        Assert.True(zoom.IsZoomedIn);
    }

    [Fact]
    public void TwoTouchesPinchAndANewRoomResetsThePinch()
    {
        World.Start();
        ScenePointerHandler pointer = null;
        World.Load(() => pointer = Scene());
        Enter();
        EngineHost.PointerDown(new Vector2(500, 360), 0);
        EngineHost.PointerDown(new Vector2(780, 360), 1);
        EngineHost.Touches(
            new Touch { fingerId = 0, position = new Vector2(400, 360), deltaPosition = new Vector2(-100, 0) },
            new Touch { fingerId = 1, position = new Vector2(880, 360), deltaPosition = new Vector2(100, 0) });
        EngineHost.PointerDrag(new Vector2(400, 360), 0);
        Assert.True(pointer.OrbitParams.m_PinchDist < 0);
        EngineHost.Frame();
        Assert.Equal(pointer.OrbitParams.m_RoomDist + pointer.OrbitParams.m_PinchDist, pointer.OrbitParams.m_Dist, 3);

        pointer.ContentFrameManager.NavigateToRoom(pointer.ContentFrameManager.m_curRoom);
        Assert.Equal(0, pointer.OrbitParams.m_PinchDist);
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
            Scene();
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
        Enter();
        void Tap(Vector3 world)
        {
            Vector2 p = UnityEngine.Camera.main.WorldToScreenPoint(world);
            EngineHost.PointerDown(p);
            EngineHost.Frame();
            EngineHost.PointerUp(p);
            EngineHost.Frame();
        }
        Tap(ambient.transform.position);
        Assert.Contains("Sway", ambient.AmbientAnimations[0].AmbientAnimator.triggered);
        Tap(hint.transform.position);
        Assert.Equal("First", UIHint.Instance.HintText.text);
        Tap(hint.transform.position);
        Assert.Equal("Second", UIHint.Instance.HintText.text);
        Tap(hint.transform.position);
        Assert.Equal("First", UIHint.Instance.HintText.text);
        Tap(breakable.transform.position);
        Assert.Equal(1, broke);
        Assert.True(breakable.EffectOnBreak.isPlaying);
        Assert.False(breakable.GetComponent<Collider>().enabled);
        World.Seconds(5.2f);
        Assert.False(breakable);
    }
}
