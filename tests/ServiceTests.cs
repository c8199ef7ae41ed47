/*
 * Drives finish portals, two purchase paths, the rating request, the reminder notification and
 * analytics reporting, each through a scene built in code. Store answers, rating requests,
 * notification requests and sent events live in static state on the service classes, so tests
 * reset or clear that state before acting and read it back afterwards.
 */
using System.Linq;
using Kochava;
using SA.CrossPlatform.InApp;
using SA.CrossPlatform.Notifications;
using SA.CrossPlatform.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static Build;

public class ServiceTests
{
    [Fact]
    public void FinishPortalsShowTheirScreenAndTheLevelIsSavedCompleted()
    {
        World.Start();
        UIFinish finish = null;
        Portal level = null, survey = null, game = null;
        World.Load(() =>
        {
            World.PointerScene();
            GameScenes.Saver();
            finish = World.Add<UIFinish>("Finish", f =>
            {
                f.LevelFinishPanel = Go("Level");
                f.LevelFinishSurveyPanel = Go("Survey");
                f.GameFinishPanel = Go("Game");
            });
            // All three panels start hidden, so each activeSelf check shows which tap opened which
            // panel.
            foreach (Transform panel in new[] { finish.LevelFinishPanel, finish.LevelFinishSurveyPanel, finish.GameFinishPanel }.Select(p => p.transform)) panel.gameObject.SetActive(false);
            var room = Object.FindObjectOfType<Room>().transform;
            // The portals sit half a unit apart along x, so each tap targets one portal's own
            // position.
            level = Tappable<Portal>("LevelPortal", room, new Vector3(-0.5f, 0, 0), 0.2f);
            level.FinishPortal = true;
            level.LevelToFinish = Resources.Load<Level>("Levels/Level1");
            survey = Tappable<Portal>("SurveyPortal", room, Vector3.zero, 0.2f);
            survey.FinishPortal = survey.SurveyPortal = true;
            survey.LevelToFinish = Resources.Load<Level>("Levels/Level2");
            game = Tappable<Portal>("GamePortal", room, new Vector3(0.5f, 0, 0), 0.2f);
            game.FinishGame = true;
        });
        World.Enter();
        World.Tap(level.transform.position);
        Assert.True(finish.LevelFinishPanel.activeSelf);
        Assert.True(Resources.Load<Level>("Levels/Level1").Completed);
        World.Tap(survey.transform.position);
        Assert.True(finish.LevelFinishSurveyPanel.activeSelf);
        // The survey portal shows its own panel but, unlike the plain finish portal, does not mark
        // its level completed.
        Assert.False(Resources.Load<Level>("Levels/Level2").Completed);
        Assert.False(finish.GameFinishPanel.activeSelf);
        World.Tap(game.transform.position);
        Assert.True(finish.GameFinishPanel.activeSelf);
        // The survey panel is hidden first, so the final check proves StartSurvey is what showed
        // it.
        finish.LevelFinishSurveyPanel.SetActive(false);
        new GameObject("Survey").AddComponent<FinishSurveyActivation>().StartSurvey();
        Assert.True(finish.LevelFinishSurveyPanel.activeSelf);
    }

    [Fact]
    public void AnUnpaidPurchaseLeavesTheChaptersLockedAndAPaidOneUnlocksThem()
    {
        World.Start();
        Purchaser purchaser = null;
        World.Load(() =>
        {
            GameScenes.Saver();
            purchaser = World.Add<Purchaser>("Store", p =>
            {
                p.LoadingObject = Go("Loading");
                p.PurchaseAllChaptersText = Go("Price").Add<Text>();
            });
        });
        var level2 = Resources.Load<Level>("Levels/Level2");
        // The price text is already filled in once the scene has loaded.
        Assert.Equal("$2.99", purchaser.PurchaseAllChaptersText.text);
        // With no paid answer set, the purchase unlocks nothing and the loading object ends
        // hidden.
        purchaser.BuyNonConsumableAllChapters();
        Assert.False(purchaser.LoadingObject.activeSelf);
        Assert.False(GameSaver.Instance.AllChaptersHasBeenBought);
        Assert.False(level2.Bought);

        Store.AnswerPaid(true);
        purchaser.BuyNonConsumableAllChapters();
        Assert.Equal(1, PlayerPrefs.GetInt("buy_all_chapters"));
        Assert.True(level2.Bought);
    }

    [Fact]
    public void TheCrossPlatformStoreShowsThePriceAndSavesOnlyAPaidPurchase()
    {
        World.Start();
        // The store starts in failing mode, so the first purchase ends with a Failed transaction
        // and saves nothing.
        UM_InAppService.ResetForTest(false);
        InAppPurchaseController store = null;
        World.Load(() =>
        {
            GameScenes.Saver();
            store = World.Add<InAppPurchaseController>("Store", s =>
            {
                s.ConnectionErrorText = Go("Error").Add<Text>();
                s.AllChaptersCurrencyDisplayText = Go("Price").Add<TextMeshProUGUI>();
            });
        });
        Assert.Equal("2.99 USD", store.AllChaptersCurrencyDisplayText.text);
        store.BuyAllChapters();
        Assert.Equal(UM_TransactionState.Failed, UM_InAppService.Client.Finished.Last().State);
        Assert.False(GameSaver.Instance.AllChaptersHasBeenBought);

        UM_InAppService.ResetForTest(true);
        Tracker.Sent.Clear();
        // After switching to paying mode, the test reconnects before buying and expects exactly
        // one purchase event to be tracked.
        store.ConnectToServer();
        store.BuyAllChapters();
        Assert.True(GameSaver.Instance.AllChaptersHasBeenBought);
        Assert.Equal(EventType.Purchase, Tracker.Sent.Single().type);
        // Puts the store back in failing mode so later tests start from the same setting as this
        // one.
        UM_InAppService.ResetForTest(false);
    }

    [Fact]
    public void AReviewIsAskedOnceAfterTheSecondAndOnceAfterTheFourthLevel()
    {
        string save = World.Start();
        UM_ReviewController.RequestCount = 0;
        // Loads a menu with a saver and a RateCondition, then lets 0.2 seconds pass so it can
        // decide whether to ask.
        void Menu()
        {
            World.Load(() => { GameScenes.Saver(); World.Add<RateCondition>("Rate"); });
            World.Seconds(0.2f);
        }
        PlayerPrefs.SetInt("level-1", 1);
        Menu();
        Assert.Equal(0, UM_ReviewController.RequestCount);
        PlayerPrefs.SetInt("level-2", 1);
        Menu();
        // With only level 1 done there is no request; completing level 2 brings the first one.
        Assert.Equal(1, UM_ReviewController.RequestCount);
        // A restart from the same save does not ask again, so the first request is remembered.
        World.Start(save);
        Menu();
        Assert.Equal(1, UM_ReviewController.RequestCount);
        PlayerPrefs.SetInt("level-4", 1);
        Menu();
        // Two menus after level 4 add only one request, for a total of two.
        Menu();
        Assert.Equal(2, UM_ReviewController.RequestCount);
    }

    [Fact]
    public void AReminderIsScheduledUntilTheAppIsOpenedFromIt()
    {
        World.Start();
        UM_NotificationCenter.Client = new UM_NotificationsClient();
        World.Load(() => World.Add<NotificationControl>("Notifications"));
        var request = UM_NotificationCenter.Client.Requests.Single();
        // 2 * 24 * 3600 = 172800 seconds, a two-day trigger that fires once.
        Assert.Equal(2 * 24 * 3600, request.Trigger.Interval);
        Assert.False(request.Trigger.Repeating);

        // After one load with the reminder marked as opened and one with nothing opened, exactly
        // one request is still scheduled.
        UM_NotificationCenter.Client.LastOpenedNotification = request;
        World.Load(() => World.Add<NotificationControl>("Notifications"));
        UM_NotificationCenter.Client.LastOpenedNotification = null;
        World.Load(() => World.Add<NotificationControl>("Notifications"));
        Assert.Single(UM_NotificationCenter.Client.Requests);
    }

    [Fact]
    public void ButtonClicksAndRoomEntriesAreReportedWithTheirParameters()
    {
        World.Start();
        AnalyticsEvent.Sent.Clear();
        Button play = null, other = null;
        World.Load(() =>
        {
            World.PointerScene();
            var menu = World.Add<ObjectStateManager>("Menu");
            menu.StartState = Go("Title", menu.transform);
            play = Go("Play", menu.StartState.transform).Add<Image>().gameObject.Add<Button>();
            // The play button reports under its EventID and sits under the menu's start state,
            // which gives the path checked below.
            play.gameObject.Add<AnalyticsParams>(p => p.EventID = "PlayPressed");
            other = Go("Other").Add<Image>().gameObject.Add<Button>();
            // With IncludeAlways, the other button, which has no EventID, is reported on every
            // click under its object name, while the play button is reported only for its first
            // click.
            other.gameObject.Add<AnalyticsParams>(p => p.prio = AnalyticsParams.Prio.IncludeAlways);
            World.Add<AnalyticsService>("Analytics");
        });
        play.onClick.Invoke();
        play.onClick.Invoke();
        other.onClick.Invoke();
        other.onClick.Invoke();
        // Only click events carry ButtonName, which separates them from the other events that were
        // sent.
        var clicks = AnalyticsEvent.Sent.Where(e => e.data.ContainsKey("ButtonName")).ToList();
        Assert.Equal(new[] { "PlayPressed", "Other", "Other" }, clicks.Select(e => e.name));
        // The path joins Title and Play with a dot and leaves out the Menu root.
        Assert.Equal("Title.Play", clicks[0].data["ButtonPath"]);
        Assert.Equal("1.0", clicks[0].data["version"]);

        // Entering the room sends Room.Enter, tagged with the room's name.
        World.Enter();
        var enter = AnalyticsEvent.Sent.Last();
        Assert.Equal("Room.Enter", enter.name);
        Assert.Equal("Room", enter.data["RoomName"]);
    }
}
