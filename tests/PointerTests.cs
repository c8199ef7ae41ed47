using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Build;

public class PointerTests
{
    [Fact]
    public void J7_APressReachesTheInteractableAndADragOnNothingTurnsTheCamera()
    {
        World.Start();
        InteractableTap tap = null;
        int down = 0, up = 0;
        World.Load(() =>
        {
            World.PointerScene();
            tap = Tappable<InteractableTap>("Lever", null, Vector3.zero, 0.5f);
            tap.OnPointerDownEvent.AddPersistentListener(() => down++);
            tap.OnPointerUpEvent.AddPersistentListener(() => up++);
        });
        World.Enter();
        EngineHost.PointerDown(World.Center);
        EngineHost.Frame();
        Assert.Equal((1, 0), (down, up));
        EngineHost.PointerUp(World.Center);
        Assert.Equal((1, 1), (down, up));

        Quaternion before = UnityEngine.Camera.main.transform.rotation;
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
        World.Tap(hint.transform.position);
        Assert.Equal("First", UIHint.Instance.HintText.text);
        World.Tap(hint.transform.position);
        Assert.Equal("Second", UIHint.Instance.HintText.text);
        World.Tap(hint.transform.position);
        Assert.Equal("First", UIHint.Instance.HintText.text);
        World.Tap(breakable.transform.position);
        Assert.Equal(1, broke);
        Assert.True(breakable.EffectOnBreak.isPlaying);
        Assert.False(breakable.GetComponent<Collider>().enabled);
        World.Seconds(5.2f);
        Assert.False(breakable);
    }
}
