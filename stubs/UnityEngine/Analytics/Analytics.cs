// Stand-in for the Unity engine: UnityEngine.Analytics. Nothing is sent anywhere: custom events are accepted, the
// privacy page's address is the setting DOTRIKE_PRIVACY_URL (a page on this machine when unset) and the user is not
// opted out.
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
        /// <summary>The privacy page's address goes to the success callback.</summary>
        public static void FetchPrivacyUrl(Action<string> success, Action<string> failure = null) =>
            success(Environment.GetEnvironmentVariable("DOTRIKE_PRIVACY_URL") ?? "http://localhost/privacy");

        /// <summary>Nothing was ever sent, so the user is not opted out.</summary>
        public static void FetchOptOutStatus(Action<bool> optOutAction = null) => optOutAction?.Invoke(false);
    }
}
