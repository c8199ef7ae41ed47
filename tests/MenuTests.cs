/*
 * Tests of the menu flow, each built as a small scene inside World.Load: the splash fade into the
 * main menu, a trailer that plays once and is recorded in the save, level buttons gated by a
 * prerequisite and by a purchase, and a scroll view that moves to the next level. Each test calls
 * World.Start, builds its objects with the Build helpers, and then advances time with
 * EngineHost.Frame, RunUntil or World.Seconds before it asserts. A false RunUntil result means the
 * condition did not hold within the given limit.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using static Build;

public class MenuTests
{
    /// <summary>
    /// Builds a LevelEnabler for the level asset of the same name under Levels/. The button, lock
    /// animator, buy-button animator and scene loader are separate objects, so tests can read each
    /// one's triggers and colour. after is the prerequisite level, and null means there is none.
    /// </summary>
    static LevelEnabler Enabler(string level, Level after = null) => World.Add<LevelEnabler>(level, e =>
    {
        e.LevelToLoad = Resources.Load<Level>("Levels/" + level);
        e.UnlocksAfterLevel = after;
        e.LevelButton = Go("Button").Add<Image>().gameObject.Add<Button>();
        e.Anim = Go("Lock").Add<Animator>();
        e.BuyButtonAnim = Go("Buy").Add<Animator>();
        e.SceneLoad = Go("Load").Add<SimpleSceneLoad>();
    });

    [Fact]
    public void SplashStartsBlackFadesClearThenBlackAndLoadsTheMenu()
    {
        World.Start();
        SceneManager.LoadScene("Splash");
        // Two frames let the splash start before the fade is read, and the test expects the fade
        // to be black at that point.
        EngineHost.Frame(2);
        var fade = Object.FindObjectOfType<RoomLoadFade>();
        Assert.True(fade.IsBlack);
        // The fade must clear and then go black again while the active scene is still Splash. The
        // main menu must then become active within a short limit after the second black.
        Assert.True(EngineHost.RunUntil(() => fade.IsClear, 100));
        Assert.Equal("Splash", SceneManager.GetActiveScene().name);
        Assert.True(EngineHost.RunUntil(() => fade.IsBlack, 150));
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 5));
    }

    /// <summary>
    /// Builds a trailer with a 2-second clip and two fades on one canvas, sharing the scene's
    /// saver. OnFinish is wired to SaveTrailerWatch, so finishing or skipping writes the
    /// TrailerWatch value that the tests read back from GameSaver.Instance.
    /// </summary>
    static TrailerController Trailer()
    {
        var saver = GameScenes.Saver();
        var music = World.Add<GlobalMusic>("GlobalMusic", m => m.MenuMusic = Sounds("Menu", null, "Menu"));
        Transform canvas = Canvas("Canvas");
        var trailer = World.Add<TrailerController>("Trailer", t =>
        {
            t.Saver = saver;
            t.Video = Go("Video").Add<VideoPlayer>(v => v.clip = new VideoClip { length = 2 });
            t.MainMenuFade = Fade(canvas);
            t.TrailerFade = Fade(canvas);
        });
        var watch = trailer.gameObject.Add<SaveTrailerWatch>();
        trailer.OnFinish.AddPersistentListener(watch.SaveWatch);
        return trailer;
    }

    [Fact]
    public void TrailerPlaysOnceToItsEndAndIsSavedAsWatched()
    {
        // The string from the first start is kept, so the second half can start again from it with
        // the watch flag already stored.
        string save = World.Start();
        TrailerController trailer = null;
        World.Load(() => trailer = Trailer());
        Assert.True(trailer.Video.isPlaying);
        // A limit of 150 covers the 2-second clip. When the trailer ends, its own object becomes
        // inactive and the video stops.
        Assert.True(EngineHost.RunUntil(() => !trailer.gameObject.activeSelf, 150));
        Assert.False(trailer.Video.isPlaying);
        Assert.Equal(1, GameSaver.Instance.TrailerWatch);

        // On the second run with the same save, the trailer must stay hidden and the menu fade
        // must be clear after one frame, instead of the trailer playing again.
        World.Start(save);
        World.Load(() => trailer = Trailer());
        EngineHost.Frame();
        Assert.False(trailer.gameObject.activeSelf);
        Assert.True(trailer.MainMenuFade.IsClear);
    }

    [Fact]
    public void TrailerSkipHandsOverToTheMenuBeforeTheEnd()
    {
        World.Start();
        TrailerController trailer = null;
        World.Load(() => trailer = Trailer());
        // A skip must hand over within 40, well before the clip would end, and it still counts as
        // watched.
        trailer.Skip();
        Assert.True(EngineHost.RunUntil(() => !trailer.gameObject.activeSelf, 40));
        Assert.Equal(1, GameSaver.Instance.TrailerWatch);
    }

    [Fact]
    public void LevelsUnlockWhenFreeOrBoughtAndOpenAfterTheirPrerequisite()
    {
        World.Start();
        LevelEnabler first = null, second = null;
        GameObject buy = null;
        Text found = null;
        World.Load(() =>
        {
            GameScenes.Saver();
            first = Enabler("Level1");
            // second unlocks after first, so with nothing saved its button starts grey.
            second = Enabler("Level2", first.LevelToLoad);
            buy = World.Add<BuyButtonActiveCondition>("BuyAll").gameObject;
            // The display tracks level 1 collectables and is expected to show "0/1" at load.
            World.Add<CollectableDisplay>("Display", d =>
            {
                d.Data = Resources.Load<CollectableData>("Items/CollectableData");
                d.LevelToTrack = first.LevelToLoad;
                d.DataKrystalText = found = Go("Found").Add<Text>();
                d.RelicText = Go("Relics").Add<Text>();
            });
        });
        // Level 1 has no prerequisite, so its lock object is hidden at load.
        Assert.False(first.Anim.gameObject.activeSelf);
        Assert.Equal("0/1", found.text);
        Assert.Equal(Color.grey, second.LevelButton.GetComponent<Image>().color);

        // Tapping a locked level does not load it. It plays Locked on the lock animator and Start
        // on the buy-button animator.
        second.TryStartLoad();
        Assert.Equal("Locked", second.Anim.triggered.Last());
        Assert.Equal("Start", second.BuyButtonAnim.triggered.Last());

        // Completing level 1 turns the button white straight away, with no frame in between. The
        // level still refuses to load: a second tap plays Locked a second time, because the
        // chapters are not bought.
        GameSaver.SaveID(first.LevelToLoad.ID);
        Assert.Equal(Color.white, second.LevelButton.GetComponent<Image>().color);
        second.TryStartLoad();
        Assert.Equal(2, second.Anim.triggered.Count(t => t == "Locked"));

        // Saving the purchase ID triggers Unlock at once, but the buy-all button is only hidden
        // after a frame.
        GameSaver.SaveID(GameSaver.Instance.ChaptersBoughtSave);
        Assert.Equal("Unlock", second.Anim.triggered.Last());
        EngineHost.Frame();
        Assert.False(buy.activeSelf);
    }

    [Fact]
    public void ScrollRectTargetsTheLevelAfterTheLastCompleted()
    {
        World.Start();
        // Marks level 1 as completed before load, so the scroll target should be the level after
        // it.
        PlayerPrefs.SetInt("level-1", 1);
        ScrollRectTarget scroll = null;
        World.Load(() =>
        {
            var saver = GameScenes.Saver();
            var rect = Go("Scroll").Add<ScrollRect>();
            rect.content = Go("Content", rect.transform).AddComponent<RectTransform>();
            Go("Level1", rect.content).AddComponent<RectTransform>();
            // Level2 sits 300 to the right inside the content.
            Go("Level2", rect.content, new Vector3(300, 0, 0)).AddComponent<RectTransform>();
            scroll = rect.gameObject.Add<ScrollRectTarget>(s => s.Saver = saver);
        });
        Assert.Equal("Level2", scroll.Target.name);
        // After 1.5 seconds the content has moved left toward Level2, so its anchored x is below
        // -10.
        World.Seconds(1.5f);
        Assert.True(scroll.GetComponent<ScrollRect>().content.anchoredPosition.x < -10);
    }
}
