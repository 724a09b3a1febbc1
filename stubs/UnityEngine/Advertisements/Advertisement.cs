// Stand-in for Unity Ads (UnityEngine.Advertisements). The ad service does not run on this platform: it reports
// itself unsupported and never ready; calls are recorded (AdvertisementStandIn.Calls), and a show request
// reports Failed.
using System;
using System.Collections.Generic;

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

        public string gamerSid { get; set; }
    }

    /// <summary>The stand-in's record of the calls made.</summary>
    public static class AdvertisementStandIn
    {
        internal static readonly List<string> s_Calls = new List<string>();

        static AdvertisementStandIn()
        {
            Engine.Resetting += s_Calls.Clear;
        }

        public static IReadOnlyList<string> Calls => s_Calls;
    }

    public static class Advertisement
    {
        public static bool isSupported => false;

        public static bool isInitialized { get; private set; }

        public static bool debugMode { get; set; }

        public static void Initialize(string gameId) => Initialize(gameId, false);

        public static void Initialize(string gameId, bool testMode)
        {
            AdvertisementStandIn.s_Calls.Add("Initialize " + gameId);
            isInitialized = false;
        }

        public static bool IsReady() => false;

        public static bool IsReady(string placementId) => false;

        public static void Show() => Show(null, null);

        public static void Show(string placementId) => Show(placementId, null);

        public static void Show(ShowOptions showOptions) => Show(null, showOptions);

        public static void Show(string placementId, ShowOptions showOptions)
        {
            AdvertisementStandIn.s_Calls.Add("Show " + (placementId ?? ""));
            showOptions?.resultCallback?.Invoke(ShowResult.Failed);
        }
    }
}
