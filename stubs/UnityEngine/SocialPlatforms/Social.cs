// Stand-in for the Unity engine: UnityEngine.Social and UnityEngine.SocialPlatforms. The local platform signs the
// user in at once, as this machine's user; a score or achievement report succeeds for a signed-in user (nothing keeps
// it) and the leaderboard/achievement screens are only announced.
using System;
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

        public ILocalUser localUser => m_LocalUser;

        public void ReportScore(long score, string board, Action<bool> callback) => Report(board, callback);

        public void ReportProgress(string achievementID, double progress, Action<bool> callback) => Report(achievementID, callback);

        private void Report(string id, Action<bool> callback)
        {
            var success = m_LocalUser.authenticated && !string.IsNullOrEmpty(id);
            Engine.Later(() => callback?.Invoke(success));
        }

        public void ShowAchievementsUI() => Console.Out.WriteLine("Social: achievements screen");

        public void ShowLeaderboardUI() => Console.Out.WriteLine("Social: leaderboard screen");
    }
}
