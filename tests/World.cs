using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh game process for each test, with scenes built the way a scene file would.</summary>
static class World
{
    public static string Start(string dataDir = null)
    {
        dataDir ??= Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        EngineHost.LogToConsole = false;
        EngineHost.Reset(dataDir);
        GameScenes.Register();
        return dataDir;
    }

    /// <summary>Loads a scene made by build, as the only scene, and runs its first frame.</summary>
    public static void Load(Action build, string name = "Test")
    {
        EngineHost.RegisterScene(name, build);
        SceneManager.LoadScene(name);
        EngineHost.Frame();
    }

    public static T Add<T>(string name, Action<T> set = null, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        var c = go.AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    public static void Seconds(float seconds) => EngineHost.Frame(Mathf.CeilToInt(seconds / EngineHost.FrameTime));

    /// <summary>A camera two units in front of the origin, and the scene's pointer handler on a full-screen image.</summary>
    public static ScenePointerHandler PointerScene()
    {
        var camera = Build.Camera("Camera");
        camera.transform.position = new Vector3(0, 0, -2);
        Build.Go("EventSystem").Add<EventSystem>();
        var frames = Build.Go("Frames").Add<ContentFrameManager>();
        frames.TargetFrame = Build.Frame("TargetFrame", null);
        var pointer = Build.Ui<Image>("Pointer", Build.Canvas("Canvas"), Vector2.zero, Vector2.zero).gameObject.Add<ScenePointerHandler>();
        pointer.ContentFrameManager = frames;
        pointer.OrbitParams.ContentFrame = pointer.OrbitParams.CameraLookObject = frames.TargetFrame;
        frames.ScenePointerHandler = pointer;
        frames.m_curRoom = Build.Go("Room").Add<Room>(r => r.ContentFrame = Build.Frame("RoomFrame", r.transform));
        return pointer;
    }

    /// <summary>Shows the room, as the level does once its scenes are loaded.</summary>
    public static void Enter()
    {
        var frames = UnityEngine.Object.FindObjectOfType<ContentFrameManager>();
        frames.SetContentVisibility(true);
        frames.NavigateToRoom(frames.m_curRoom);
    }

    public static readonly Vector2 Center = new Vector2(640, 360);

    public static void Tap(Vector3 world) => PlayThrough.Tap(UnityEngine.Camera.main.WorldToScreenPoint(world));
}
