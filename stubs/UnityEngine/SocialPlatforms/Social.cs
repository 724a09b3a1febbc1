// Stand-in for the Unity engine: UnityEngine.Social and UnityEngine.SocialPlatforms. The local platform signs the
// user in at once, as this machine's user; scores and achievement progress are recorded (the best score per
// leaderboard, the highest progress per achievement) and the leaderboard/achievement screens are only announced.
using System;
using System.Collections.Generic;
using System.Threading;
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
    public enum UserState
    {
        Online,
        OnlineAndAway,
        OnlineAndBusy,
        Offline,
        Playing,
    }

    public interface IUserProfile
    {
        string userName { get; }

        string id { get; }

        bool isFriend { get; }

        UserState state { get; }

        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);

        void Authenticate(Action<bool, string> callback);

        IUserProfile[] friends { get; }

        bool authenticated { get; }

        bool underage { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void ReportScore(long score, string board, Action<bool> callback);

        void ReportProgress(string achievementID, double progress, Action<bool> callback);

        void ShowAchievementsUI();

        void ShowLeaderboardUI();

        void Authenticate(ILocalUser user, Action<bool> callback);

        void Authenticate(ILocalUser user, Action<bool, string> callback);

        bool GetLoading(ILeaderboard board);
    }

    public interface ILeaderboard
    {
        string id { get; set; }

        bool loading { get; }
    }

    /// <summary>The user of this machine; signing in succeeds at once (the callback comes in the next frame).</summary>
    public class LocalUser : ILocalUser
    {
        private bool m_Authenticated;

        public string userName => Environment.UserName;

        public string id => "local:" + Environment.UserName;

        public bool isFriend => false;

        public UserState state => UserState.Online;

        public Texture2D image => null;

        public IUserProfile[] friends => new IUserProfile[0];

        public bool authenticated => m_Authenticated;

        public bool underage => false;

        public void Authenticate(Action<bool> callback) => Authenticate((ok, _) => callback?.Invoke(ok));

        public void Authenticate(Action<bool, string> callback)
        {
            m_Authenticated = true;
            Local.Later(() => callback?.Invoke(true, null));
        }

        internal void SignOut() => m_Authenticated = false;
    }

    /// <summary>The local platform: records what is reported; a report needs a signed-in user.</summary>
    public class Local : ISocialPlatform
    {
        private readonly LocalUser m_LocalUser = new LocalUser();
        private readonly Dictionary<string, long> m_Scores = new Dictionary<string, long>();
        private readonly Dictionary<string, double> m_Progress = new Dictionary<string, double>();

        public ILocalUser localUser => m_LocalUser;

        /// <summary>The best score reported per leaderboard.</summary>
        public IReadOnlyDictionary<string, long> ReportedScores => m_Scores;

        /// <summary>The highest progress reported per achievement (100 = unlocked).</summary>
        public IReadOnlyDictionary<string, double> ReportedProgress => m_Progress;

        internal static void Later(Action action)
        {
            var context = SynchronizationContext.Current;
            if (context == null)
            {
                action();
            }
            else
            {
                context.Post(_ => action(), null);
            }
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!m_LocalUser.authenticated || string.IsNullOrEmpty(board))
            {
                Later(() => callback?.Invoke(false));
                return;
            }
            if (!m_Scores.TryGetValue(board, out var best) || score > best)
            {
                m_Scores[board] = score;
            }
            Later(() => callback?.Invoke(true));
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!m_LocalUser.authenticated || string.IsNullOrEmpty(achievementID))
            {
                Later(() => callback?.Invoke(false));
                return;
            }
            if (!m_Progress.TryGetValue(achievementID, out var old) || progress > old)
            {
                m_Progress[achievementID] = progress;
            }
            Later(() => callback?.Invoke(true));
        }

        public void ShowAchievementsUI() => Console.Out.WriteLine("Social: achievements screen");

        public void ShowLeaderboardUI() => Console.Out.WriteLine("Social: leaderboard screen");

        public void Authenticate(ILocalUser user, Action<bool> callback) => user.Authenticate(callback);

        public void Authenticate(ILocalUser user, Action<bool, string> callback) => user.Authenticate(callback);

        public bool GetLoading(ILeaderboard board) => false;

        internal void SignOut() => m_LocalUser.SignOut();
    }
}
