// Stand-in for Prime31's Google Play Game Services plugin: sign-in, leaderboards and achievements
// are not rebuilt. The player is signed out until authenticate signs in at once; the screens, the
// achievement unlocks and the leaderboard scores only log that they were asked for.
using UnityEngine;

namespace Prime31
{
    public static class PlayGameServices
    {
        static bool signedIn;
        public static bool isSignedIn() { return signedIn; }
        public static void authenticate() { signedIn = true; Debug.Log("PlayGameServices: signed in"); }
        public static void showLeaderboards() { Debug.Log("PlayGameServices: leaderboards shown"); }
        public static void showAchievements() { Debug.Log("PlayGameServices: achievements shown"); }
        public static void unlockAchievement(string achievementId, bool showsCompletionNotification) { Debug.Log("PlayGameServices: achievement unlocked " + achievementId); }
        public static void submitScore(string leaderboardId, long score) { Debug.Log("PlayGameServices: score " + score + " submitted to " + leaderboardId); }
    }
}
