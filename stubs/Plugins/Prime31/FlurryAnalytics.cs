// Stand-in for Prime31's Flurry analytics plugin: analytics are not rebuilt, so the calls record
// nothing and send nothing.
namespace Prime31
{
    public static class FlurryAnalytics
    {
        public static void startSession(string apiKey, bool enableCrashReporting) { }
        public static void logEvent(string eventName) { }
        public static void logEvent(string eventName, bool isTimed) { }
        public static void endTimedEvent(string eventName) { }
    }
}
