using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The player's part: runs frames and feeds the taps and drags a player would give, from the splash
/// through the first level. Each wait fails with a message after a frame limit.
/// </summary>
public static class PlayThrough
{
    public static int FrameLimit = 3000;

    static void Until(Func<bool> done, string what)
    {
        if (!EngineHost.RunUntil(done, FrameLimit)) throw new TimeoutException("Gave up waiting for " + what);
    }

    public static void Wait(float seconds) => EngineHost.Frame(Mathf.CeilToInt(seconds / EngineHost.FrameTime));

    public static void Tap(Vector2 screen)
    {
        EngineHost.PointerDown(screen);
        EngineHost.Frame();
        EngineHost.PointerUp(screen);
        EngineHost.Frame();
    }

    static Vector2 OnScreen(string name) => Camera.main.WorldToScreenPoint(GameObject.Find(name).transform.position);
    public static void TapButton(string name) => Tap(((RectTransform)GameObject.Find(name).transform).screenRect.center);
    public static void TapObject(string name) => Tap(OnScreen(name));
    static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;
    static bool FadeClear() => UnityEngine.Object.FindObjectOfType<RoomLoadFade>().IsClear;
    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>A new game process on the save in dataDir, showing the splash.</summary>
    public static void Launch(string dataDir)
    {
        EngineHost.Reset(dataDir);
        GameScenes.Register();
        SceneManager.LoadScene("Splash");
        Until(() => Loaded("MainMenu") && Find<LevelEnabler>(), "the menu");
        Wait(0.5f);
    }

    /// <summary>Starts level 1 from the menu and skips its comic.</summary>
    public static void StartLevel()
    {
        TapButton("Level1");
        Until(() => GameObject.Find("Skip"), "the comic");
        Wait(3f);
        TapButton("Skip");
        Wait(0.7f);
        TapButton("Skip");
        Until(() => !Loaded("MainMenu") && Find<LevelNavigator>()?.CurrentRoom && FadeClear(), "the level");
        Wait(0.5f);
    }

    /// <summary>A press, a drag in ten steps, one a frame, and a release.</summary>
    public static void Drag(Vector2 from, Vector2 to)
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

    public static void DrawPowerPath()
    {
        Drag(OnScreen("Node"), OnScreen("Finish"));
        Until(() => Find<SignalCombo2>().IsSolved, "the power to reach the finish");
    }

    public static void TakePortal(string portal, string room)
    {
        TapObject(portal);
        Until(() => Find<LevelNavigator>().CurrentRoom.name == room && FadeClear(), room);
        Wait(0.5f);
    }

    /// <summary>The first run: the whole of level 1 up to the finish screen.</summary>
    public static void FirstRun(string dataDir)
    {
        Launch(dataDir);
        StartLevel();
        DrawPowerPath();
        TakePortal("ToRoom2", "Room2");
        TapObject("Fuse");
        TapObject("Krystal");
        Wait(1f);
        TakePortal("ToRoom1", "Room1");
        TapObject("FuseBoxZoom");
        Until(() => GameObject.Find("UseItem"), "the use button");
        TapButton("UseItem");
        TapButton("ZoomOut");
        TapObject("FinishPortal");
        Until(() => GameObject.Find("LevelFinished"), "the finish screen");
    }

    /// <summary>The second run, on the first run's save: the menu shows level 1 completed, and in the
    /// level the power puzzle and the fuse come back solved and used.</summary>
    public static void SecondRun(string dataDir)
    {
        Launch(dataDir);
        if (!Resources.Load<Level>("Levels/Level1").Completed) throw new Exception("Level 1 is not shown completed");
        StartLevel();
        Until(() => Find<PowerFinish>().Finished && Find<SignalCombo2>().Value == 1 && Find<ItemSceneSlot>().AttachedItem, "the saved puzzle and fuse");
    }
}
