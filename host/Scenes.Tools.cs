// The scenes that scene 0 never loads, which the editor plays when they are open: the test
// launcher, the movie player and the unbiased-time screen.
using UnityEngine;

public static partial class Scenes
{
    static void TestLauncher()
    {
        New("TestLauncher", typeof(TestLauncher));
        Join();
    }

    static void VideoVisualizer()
    {
        VideoVisualizer player = Add<VideoVisualizer>("VideoVisualizer");
        player.standAloneComponent = true;
        player.videoNamesToPlay = new[] { "intro.mp4", "credits.mp4" };
        player.videoDurations = new[] { 10f, 20f };
        player.sceneToLoad = "MainMenu";
        Join();
    }

    static void UnbiasedTimeTest()
    {
        New("UnbiasedTimeTest", typeof(UnbiasedTimeTest));
        Join();
    }
}
