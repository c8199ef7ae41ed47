// Stand-in for the engine's analytics (UnityEngine.Analytics): events sent are kept in a list a test
// can read, with their parameters. No network.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class AnalyticsEvent
    {
        public static readonly List<(string name, IDictionary<string, object> data)> Sent = new List<(string, IDictionary<string, object>)>();
        static AnalyticsResult Send(string name, string tag, IDictionary<string, object> data)
        {
            var copy = new Dictionary<string, object>(data ?? new Dictionary<string, object>());
            if (tag != null) copy["tag"] = tag;
            Sent.Add((name, copy));
            // Every call returns Ok here, whereas the engine's analytics can also return results
            // such as AnalyticsDisabled or NotInitialized.
            return AnalyticsResult.Ok;
        }
        public static AnalyticsResult Custom(string name, IDictionary<string, object> data = null) => Send(name, null, data);
        public static AnalyticsResult FirstInteraction(string actionId = null, IDictionary<string, object> data = null) => Send("first_interaction", actionId, data);
        public static AnalyticsResult ScreenVisit(string screenName, IDictionary<string, object> data = null) => Send("screen_visit", screenName, data);
        public static AnalyticsResult LevelStart(string levelName, IDictionary<string, object> data = null) => Send("level_start", levelName, data);
        public static AnalyticsResult LevelQuit(string levelName, IDictionary<string, object> data = null) => Send("level_quit", levelName, data);
        public static AnalyticsResult LevelComplete(string levelName, IDictionary<string, object> data = null) => Send("level_complete", levelName, data);
        public static AnalyticsResult TutorialStart(string tutorialId = null, IDictionary<string, object> data = null) => Send("tutorial_start", tutorialId, data);
        /// <summary>
        /// stepIndex is dropped here; only the tutorial id, stored under "tag", and the data are
        /// recorded, whereas the engine also sends the step.
        /// </summary>
        public static AnalyticsResult TutorialStep(int stepIndex, string tutorialId = null, IDictionary<string, object> data = null) => Send("tutorial_step", tutorialId, data);
        public static AnalyticsResult TutorialSkip(string tutorialId = null, IDictionary<string, object> data = null) => Send("tutorial_skip", tutorialId, data);
        public static AnalyticsResult TutorialComplete(string tutorialId = null, IDictionary<string, object> data = null) => Send("tutorial_complete", tutorialId, data);
        /// <summary>
        /// rewarded and network are dropped in all three ad events; only placementId is kept,
        /// stored under "tag".
        /// </summary>
        public static AnalyticsResult AdStart(bool rewarded, string network = null, string placementId = null, IDictionary<string, object> data = null) => Send("ad_start", placementId, data);
        public static AnalyticsResult AdSkip(bool rewarded, string network = null, string placementId = null, IDictionary<string, object> data = null) => Send("ad_skip", placementId, data);
        public static AnalyticsResult AdComplete(bool rewarded, string network = null, string placementId = null, IDictionary<string, object> data = null) => Send("ad_complete", placementId, data);
        public static AnalyticsResult AchievementStep(int stepIndex, string achievementId, IDictionary<string, object> data = null) => Send("achievement_step", achievementId, data);
        public static AnalyticsResult AchievementUnlocked(string achievementId, IDictionary<string, object> data = null) => Send("achievement_unlocked", achievementId, data);
        /// <summary>
        /// Only shareType is kept here; socialNetwork and both ids are dropped.
        /// </summary>
        public static AnalyticsResult SocialShare(string shareType, string socialNetwork, string senderId = null, string recipientId = null, IDictionary<string, object> data = null) => Send("social_share", shareType, data);
        public static AnalyticsResult CutsceneStart(string name, IDictionary<string, object> data = null) => Send("cutscene_start", name, data);
        public static AnalyticsResult CutsceneSkip(string name, IDictionary<string, object> data = null) => Send("cutscene_skip", name, data);
    }
}

namespace UnityEngine.ParticleSystemJobs
{
    /// <summary>Named by a script's using directive only.</summary>
    public struct ParticleSystemJobData { }
}
