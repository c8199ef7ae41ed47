/*
 * Plays through level 1 with PlayThrough: launch, start the level, walk between rooms through
 * portals, then zoom into the fuse box and back out. At a portal tap the fade target goes straight
 * to opaque, the rooms swap behind it, and then the fade clears. No exception may be logged during
 * the round trip.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class NavigationTests
{
    [Fact]
    public void PortalsMoveBetweenRoomsAndZoomsGoInAndOut()
    {
        PlayThrough.Launch(World.Start());
        PlayThrough.StartLevel();
        var frames = PlayThrough.Find<ContentFrameManager>();
        var room1 = PlayThrough.Find<Room>();
        Resources.FindObjectsOfTypeAll<Portal>().First(p => p.name == "ToRoom1").Nova = null;
        // The camera starts at a fixed local point (0, 0.5, -1.1) in room 1's content frame.
        Assert.Equal(room1.ContentFrame.transform.TransformPoint(new Vector3(0, .5f, -1.1f)), Camera.main.transform.position);

        PlayThrough.TapObject("ToRoom2");
        var fade = PlayThrough.Find<LevelStateManager>().Fade;
        Assert.Equal(1, fade.DesiredAlphaValue);
        Assert.True(EngineHost.RunUntil(() => frames.m_curRoom.name == "Room2", 60));
        Assert.False(room1.gameObject.activeSelf);
        Assert.True(EngineHost.RunUntil(() => fade.IsClear, 90));
        PlayThrough.TakePortal("ToRoom1", "Room1");
        Assert.DoesNotContain(EngineHost.Log, line => line.type == LogType.Exception);

        var zoom = GameObject.Find("FuseBoxZoom").GetComponent<Zoom>();
        PlayThrough.TapObject("FuseBoxZoom");
        // While zoomed in, the Zoom component is disabled. ZoomOut enables it and its frame again,
        // and 2 s later the target frame is back at room 1.
        Assert.True(zoom.IsZoomedIn);
        Assert.False(zoom.enabled);
        PlayThrough.TapButton("ZoomOut");
        Assert.False(frames.IsZoomed);
        Assert.True(zoom.enabled && zoom.ContentFrame.activeSelf);
        PlayThrough.Wait(2);
        Assert.True(Vector3.Distance(frames.TargetFrame.transform.position, room1.ContentFrame.transform.position) < 0.01f);
    }
}
