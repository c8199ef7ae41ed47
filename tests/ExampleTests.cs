/*
 * Plays the first run of the level through to its finish screen, then checks the saved progress
 * keys and the music order. It then plays a second run from the same save and expects the fuse to
 * be already sitting in its slot.
 */
using UnityEngine;
using Xunit;

public class ExampleTests
{
    [Fact]
    public void PlayThroughReachesTheFinishScreenAndTheSaveComesBack()
    {
        string save = World.Start();
        PlayThrough.FirstRun(save);

        Assert.True(GameObject.Find("LevelFinished").activeInHierarchy);
        Assert.Equal(1, PlayerPrefs.GetInt("level-1"));
        Assert.Equal(1, PlayerPrefs.GetInt("level-1-power"));
        Assert.Equal(2, PlayerPrefs.GetInt("level-1-fuse"));
        Assert.Equal(1, PlayerPrefs.GetInt("level-1-krystal"));
        var log = EngineHost.Log.ConvertAll(l => l.message);
        int menu = log.IndexOf("MenuMusic started audio"), stop = log.IndexOf("MenuMusic stopped audio sequence");
        // IndexOf returns -1 for a missing line, so the check 0 <= menu also requires that the
        // menu music started.
        Assert.True(0 <= menu && menu < stop && stop < log.IndexOf("GameplayMusic started audio"));

        PlayThrough.SecondRun(save);
        Assert.Equal("FuseSlot", PlayThrough.Find<ItemSceneSlot>().name);
        Assert.Equal(1f, PlayThrough.Find<ItemSceneSlot>().Value);
    }
}
