// Stand-in for the Unity engine: UnityEngine.Analytics. Nothing is sent anywhere: custom events are recorded
// (AnalyticsStandIn.Events), the privacy page cannot be fetched (no service here) and the user is not opted out.
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled,
        TooManyItems,
        SizeLimitReached,
        TooManyRequests,
        InvalidData,
        UnsupportedPlatform,
    }

    /// <summary>The stand-in's record of the events sent.</summary>
    public static class AnalyticsStandIn
    {
        internal static readonly List<string> s_Events = new List<string>();

        static AnalyticsStandIn()
        {
            Engine.Resetting += s_Events.Clear;
        }

        public static IReadOnlyList<string> Events => s_Events;
    }

    public static class Analytics
    {
        public static bool enabled { get; set; } = true;

        public static AnalyticsResult CustomEvent(string customEventName)
        {
            if (string.IsNullOrEmpty(customEventName))
            {
                return AnalyticsResult.InvalidData;
            }
            if (!enabled)
            {
                return AnalyticsResult.AnalyticsDisabled;
            }
            AnalyticsStandIn.s_Events.Add(customEventName);
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) => CustomEvent(customEventName);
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
