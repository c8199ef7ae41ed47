using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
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
}
