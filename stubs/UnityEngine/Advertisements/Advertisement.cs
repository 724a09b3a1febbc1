// Stand-in for Unity Ads (UnityEngine.Advertisements). The ad service does not run on this platform: it reports
// itself unsupported and never ready, and a show request reports Failed.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished,
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported => false;

        public static void Initialize(string gameId, bool testMode)
        {
        }

        public static bool IsReady() => false;

        public static void Show(string placementId, ShowOptions showOptions)
        {
            showOptions?.resultCallback?.Invoke(ShowResult.Failed);
        }
    }
}
