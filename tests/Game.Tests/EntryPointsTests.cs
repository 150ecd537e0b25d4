using Xunit;

public class EntryPointsTests
{
    [Fact]
    public void TheMoviePlayerPlaysEachMovieThenLoadsItsScene()
    {
        string output = HostRun.RunScene(HostRun.NewSave(), "VideoVisualizer", "wait 1", "get Application.loadedLevelName");
        Assert.True(output.IndexOf("PlayFullScreenMovie intro.mp4") < output.IndexOf("PlayFullScreenMovie credits.mp4"));
        Assert.Contains("Application.loadedLevelName = MainMenu", output);
    }

    [Fact]
    public void TheUnbiasedTimeScreenShowsBothClocks()
    {
        string output = HostRun.RunScene(HostRun.NewSave(), "UnbiasedTimeTest", "wait 1", "show");
        Assert.Contains("text: UnbiasedTime : ", output);
        Assert.Contains("text3: SystemTime : ", output);
        Assert.Matches("text2: (Tricheur !|Le joueur ne triche pas)", output);
    }

    [Fact]
    public void PauseEndsTheTimedEventAndResumeRestartsItAndPreloads()
    {
        string output = HostRun.Run(HostRun.NewSave(), "wait 1", "pause true", "get FlurryAnalytics.timedEvents",
            "get Playhaven.preloaded", "pause false", "get FlurryAnalytics.timedEvents", "get Playhaven.preloaded");
        Assert.Contains("FlurryAnalytics.timedEvents = []", output);
        Assert.Contains("Playhaven.preloaded = []", output);
        Assert.Contains("FlurryAnalytics.timedEvents = [APPLICATION_START]", output);
        Assert.Matches(@"Playhaven.preloaded = \[\w+_menu, \w+_moregames\]", output);
    }
}
