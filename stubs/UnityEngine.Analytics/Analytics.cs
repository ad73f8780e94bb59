// Plain stand-in for the Unity engine's analytics service (UnityEngine.Analytics), not the service: it sends
// nothing anywhere; it records and logs each event it is given and answers as the service's own checks would.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        public const int MaxParameters = 10;
        static readonly List<KeyValuePair<string, Dictionary<string, object>>> events = new List<KeyValuePair<string, Dictionary<string, object>>>();

        /// <summary>The events recorded so far, in the order sent: name and parameters.</summary>
        public static IReadOnlyList<KeyValuePair<string, Dictionary<string, object>>> sentEvents => events;
        public static string userId { get; private set; } = "";
        public static bool enabled { get; set; } = true;

        public static AnalyticsResult SetUserId(string id)
        {
            userId = id ?? "";
            Debug.Log("[Analytics] user " + userId);
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (!enabled) return AnalyticsResult.AnalyticsDisabled;
            if (string.IsNullOrEmpty(customEventName)) return AnalyticsResult.InvalidData;
            if (eventData != null && eventData.Count > MaxParameters) return AnalyticsResult.TooManyItems;
            var data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
            events.Add(new KeyValuePair<string, Dictionary<string, object>>(customEventName, data));
            Debug.Log("[Analytics] " + customEventName + (data.Count == 0 ? "" : " " + string.Join(", ", data.Select(p => p.Key + "=" + p.Value))));
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult FlushEvents()
        {
            Debug.Log("[Analytics] flush (" + events.Count + " events recorded)");
            return AnalyticsResult.Ok;
        }
    }
}
