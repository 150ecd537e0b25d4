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

    /// <summary>A test run: the Runner scene on a level of that district, with an owned character, as the test scene chose them.</summary>
    static System.Action RunnerTest(int district, int level)
    {
        return () =>
        {
            DataManager data = DataManager.GetInstance();
            data.SetNewLevelToRun(data.districts[district].levels[level], data.districts[district]);
            if (data.chosen_CharacterData == null)
                data.chosen_CharacterData = CharacterCollectionManager.GetInstance().characterGlobalCollection.Find(c => c.playerCharacterData.possessed);
            Runner();
        };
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
