// Stand-in for Prime31's Flurry analytics plugin: analytics are not rebuilt; nothing is sent, and
// the timed events running now are kept by name.
using System.Collections.Generic;

namespace Prime31
{
    public static class FlurryAnalytics
    {
        public static readonly HashSet<string> timedEvents = new HashSet<string>();
        public static void startSession(string apiKey, bool enableCrashReporting) { }
        public static void logEvent(string eventName) { }
        public static void logEvent(string eventName, bool isTimed) { if (isTimed) timedEvents.Add(eventName); }
        public static void endTimedEvent(string eventName) { timedEvents.Remove(eventName); }
    }
}
