// Stand-in for the Unity engine: UnityEngine.Social and UnityEngine.SocialPlatforms. The local platform signs the
// user in at once, as this machine's user; a score or achievement report succeeds for a signed-in user and is kept
// while the program runs; the leaderboard/achievement screens list what is kept.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform s_Active;

        static Social()
        {
            Engine.Resetting += () => s_Active = null;
        }

        public static ISocialPlatform Active
        {
            get => s_Active ?? (s_Active = new Local());
            set => s_Active = value;
        }

        public static ILocalUser localUser => Active.localUser;

        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) =>
            Active.ReportProgress(achievementID, progress, callback);

        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();

        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }

        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool, string> callback);

        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void ReportScore(long score, string board, Action<bool> callback);

        void ReportProgress(string achievementID, double progress, Action<bool> callback);

        void ShowAchievementsUI();

        void ShowLeaderboardUI();
    }

    /// <summary>The user of this machine; signing in succeeds at once (the callback comes in the next frame).</summary>
    public class LocalUser : ILocalUser
    {
        private bool m_Authenticated;

        public string userName => Environment.UserName;

        public string id => "local:" + Environment.UserName;

        public bool authenticated => m_Authenticated;

        public void Authenticate(Action<bool, string> callback)
        {
            m_Authenticated = true;
            Engine.Later(() => callback?.Invoke(true, null));
        }
    }

    /// <summary>The local platform: a report needs a signed-in user.</summary>
    public class Local : ISocialPlatform
    {
        private readonly LocalUser m_LocalUser = new LocalUser();
        private readonly List<string> m_Scores = new List<string>();
        private readonly List<string> m_Achievements = new List<string>();

        public ILocalUser localUser => m_LocalUser;

        public void ReportScore(long score, string board, Action<bool> callback) => Report(m_Scores, board, board + " " + score, callback);

        public void ReportProgress(string achievementID, double progress, Action<bool> callback) =>
            Report(m_Achievements, achievementID, achievementID + " " + progress + "%", callback);

        private void Report(List<string> kept, string id, string entry, Action<bool> callback)
        {
            var success = m_LocalUser.authenticated && !string.IsNullOrEmpty(id);
            if (success)
            {
                kept.Add(entry);
            }
            Engine.Later(() => callback?.Invoke(success));
        }

        public void ShowAchievementsUI() => Console.Out.WriteLine(string.Join("\n  ", m_Achievements.Prepend("Social: achievements screen")));

        public void ShowLeaderboardUI() => Console.Out.WriteLine(string.Join("\n  ", m_Scores.Prepend("Social: leaderboard screen")));
    }
}
