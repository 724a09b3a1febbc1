// Stand-in for the Unity engine: UnityEngine.Analytics. Nothing is sent anywhere: custom events are accepted, the
// privacy page cannot be fetched (no service here) and the user is not opted out.
using System;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        InvalidData,
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName) =>
            string.IsNullOrEmpty(customEventName) ? AnalyticsResult.InvalidData : AnalyticsResult.Ok;
    }

    public static class DataPrivacy
    {
        /// <summary>There is no privacy service here: the failure callback gets the reason.</summary>
        public static void FetchPrivacyUrl(Action<string> success, Action<string> failure = null) =>
            failure?.Invoke("The data privacy service is not reachable from this machine.");

        /// <summary>Nothing was ever sent, so the user is not opted out.</summary>
        public static void FetchOptOutStatus(Action<bool> optOutAction = null) => optOutAction?.Invoke(false);
    }
}
