// Stand-in for Prime31's Google Play Game Services plugin: sign-in, leaderboards and achievements
// are not rebuilt. The player is never signed in and the calls do nothing.
namespace Prime31
{
    public static class PlayGameServices
    {
        public static bool isSignedIn() { return false; }
        public static void authenticate() { }
        public static void showLeaderboards() { }
        public static void showAchievements() { }
        public static void unlockAchievement(string achievementId, bool showsCompletionNotification) { }
    }
}
