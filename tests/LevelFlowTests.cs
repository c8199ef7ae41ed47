/*
 * Follows the level lifecycle through scene loading: starting a level, going back with the Android
 * back key, resetting the save and quitting. Loaded checks a scene by name through SceneManager.
 * The tests use EngineHost's platform, key and quit flags to drive and observe the input side.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelFlowTests
{
    static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;

    [Fact]
    public void StartingALevelPlaysTheComicLoadsItsScenesShowsTheStartRoomAndUnloadsTheMenu()
    {
        PlayThrough.Launch(World.Start());
        var music = PlayThrough.Find<GlobalMusic>();
        PlayThrough.StartLevel();

        Assert.False(Loaded("MainMenu"));
        Assert.True(Loaded("MainScene") && Loaded("Level1_Rooms"));
        Assert.Contains("Comic", music.ComicMusic.AudioClipList.ConvertAll(c => c.Audio.name));
        var navigator = PlayThrough.Find<LevelNavigator>();
        Assert.Equal(2, navigator.Rooms.Count);
        Assert.Equal("Room1", navigator.CurrentRoom.name);
        // GameObject.Find only returns active objects, so this checks that Room2 is not active.
        Assert.False(GameObject.Find("Room2"));
        Assert.Equal("Levels/Level1", "Levels/" + PlayThrough.Find<LevelStateManager>().m_selectedLevel.name);
        Assert.True(PlayThrough.Find<LevelStateManager>().Fade.IsClear);
    }

    [Fact]
    public void BackKeyInALevelReturnsToTheMenuAndInTheMenuQuits()
    {
        PlayThrough.Launch(World.Start());
        PlayThrough.StartLevel();
        // The back key components are added here with the platform set to Android. Holding Escape
        // should return to the menu within 100 frames without requesting quit.
        EngineHost.Platform = RuntimePlatform.Android;
        var load = new GameObject("Back").AddComponent<SimpleSceneLoad>();
        load.LoadFade = PlayThrough.Find<LevelStateManager>().Fade;
        load.gameObject.AddComponent<AndroidBackButton>().SceneLoad = load;

        EngineHost.Key(KeyCode.Escape, true);
        Assert.True(EngineHost.RunUntil(() => Loaded("MainMenu") && !Loaded("MainScene"), 100));
        EngineHost.Key(KeyCode.Escape, false);
        Assert.False(EngineHost.QuitRequested);

        // Back in the menu, a back button without a scene loader is added, along with an
        // AndroidBack on a button. One Escape press is expected to click that button once and
        // request quit.
        new GameObject("Back").AddComponent<AndroidBackButton>();
        var close = new GameObject("Close").AddComponent<UnityEngine.UI.Button>();
        int closed = 0;
        close.onClick.AddPersistentListener(() => closed++);
        close.gameObject.AddComponent<AndroidBack>();
        EngineHost.Frame();
        EngineHost.Key(KeyCode.Escape, true);
        EngineHost.Frame();
        Assert.True(EngineHost.QuitRequested);
        Assert.Equal(1, closed);
    }

    [Fact]
    public void ResetWipesTheSaveAndReloadsTheMenu()
    {
        PlayThrough.Launch(World.Start());
        GameSaver.SaveID("level-1");
        GameSaver.SaveIDUsed("level-1-fuse");
        var reseter = new GameObject("Reset").AddComponent<GameReseter>();
        // Reset is expected to clear both the ID key and the used key, mark the Level asset as not
        // completed, destroy the reseter and load the main menu.
        reseter.ResetGame();
        EngineHost.Frame(2);
        Assert.Equal(0, PlayerPrefs.GetInt("level-1"));
        Assert.Equal(0, PlayerPrefs.GetInt("level-1-fuse"));
        Assert.False(Resources.Load<Level>("Levels/Level1").Completed);
        Assert.False(reseter);
        Assert.True(Loaded("MainMenu"));
    }

    [Fact]
    public void QuitButtonEndsTheGame()
    {
        World.Start();
        new GameObject("Quit").AddComponent<QuitGame>().Quit();
        Assert.True(EngineHost.QuitRequested);
    }
}
