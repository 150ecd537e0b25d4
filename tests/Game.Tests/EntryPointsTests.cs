/*
 * Drives the game host through its entry scenes, a boot with pause and resume, and the pacing of
 * interstitial ads, then checks what the host prints. Each test starts from a fresh save folder
 * made by HostRun.NewSave and runs a scene with scripted commands. It then matches the printed
 * lines, so no test reads another test's files.
 */
using Xunit;

public class EntryPointsTests
{
    [Fact]
    public void TheTestLauncherStartsTheEasyAndMediumRuns()
    {
        string easy = HostRun.RunScene(HostRun.NewSave(), "TestLauncher", "wait 1", "click \"Level EASY\"", "wait 4",
            "get Application.loadedLevelName", "key Return", "wait 3", "show");
        Assert.Contains("Application.loadedLevelName = Runner-TestEasy", easy);
        // The distance must be a whole number of at least 1 with no leading zero, so a run that
        // never moved fails.
        Assert.Matches("distanceText: [1-9][0-9]* M", easy);
        string medium = HostRun.RunScene(HostRun.NewSave(), "TestLauncher", "wait 1", "click \"Level MEDIUM\"", "wait 4",
            "get Application.loadedLevelName", "get LDChecker.currentZone.name");
        Assert.Contains("Application.loadedLevelName = Runner-Test-Medium", medium);
        Assert.Contains("LDChecker.currentZone.name = Montmartre", medium);
    }

    [Fact]
    public void ADirectStartOfATestRunRunsAndTheRunnerSceneIsNoDirectStart()
    {
        Assert.Matches("distanceText: [1-9][0-9]* M", HostRun.RunScene(HostRun.NewSave(), "Runner-TestEasy", "wait 4", "key Return", "wait 3", "show"));
        // The plain Runner scene, loaded with nothing chosen, only prints its refusal.
        Assert.Contains("Runner needs a level and a character chosen first", HostRun.RunScene(HostRun.NewSave(), "Runner", "show"));
    }

    [Fact]
    public void TheMoviePlayerPlaysEachMovieThenLoadsItsScene()
    {
        string output = HostRun.RunScene(HostRun.NewSave(), "VideoVisualizer", "wait 1", "get Application.loadedLevelName");
        // Both movies must play, and in this order. IndexOf returns -1 for a line that never
        // printed, which the first half of the check catches.
        int intro = output.IndexOf("PlayFullScreenMovie intro.mp4"), credits = output.IndexOf("PlayFullScreenMovie credits.mp4");
        Assert.True(intro >= 0 && credits > intro, output);
        Assert.Contains("Application.loadedLevelName = MainMenu", output);
    }

    [Fact]
    public void TheUnbiasedTimeScreenShowsBothClocks()
    {
        string output = HostRun.RunScene(HostRun.NewSave(), "UnbiasedTimeTest", "wait 1", "show");
        Assert.Contains("text: UnbiasedTime : ", output);
        Assert.Contains("text3: SystemTime : ", output);
        // text2 holds one of the two verdicts, whichever one the two clocks give.
        Assert.Matches("text2: (Tricheur !|Le joueur ne triche pas)", output);
    }

    [Fact]
    public void PauseEndsTheTimedEventAndResumeRestartsItAndPreloads()
    {
        // The boot's app-open request is answered on a later frame, once DataManager listens: both placements are preloaded.
        string output = HostRun.Run(HostRun.NewSave(), "wait 1", "get Playhaven.preloaded", "pause true", "get FlurryAnalytics.timedEvents",
            "pause false", "get FlurryAnalytics.timedEvents", "get Playhaven.preloaded");
        Assert.Matches(@"Playhaven.preloaded = \[\w+_menu, \w+_moregames\]", output);
        // Pausing empties the timed events and resuming starts APPLICATION_START again. The second
        // pair of placements shows that resuming preloads both of them once more.
        Assert.Contains("FlurryAnalytics.timedEvents = []", output);
        Assert.Contains("FlurryAnalytics.timedEvents = [APPLICATION_START]", output);
        Assert.Matches(@"Playhaven.preloaded = \[\w+_menu, \w+_moregames, \w+_menu, \w+_moregames\]", output);
    }
}

public class AdsTests
{
    [Fact]
    public void AnInterstitialComesEveryThirdRunUnlessThePremiumPackIsOwned()
    {
        string[] runs = { "wait 2", "call SocialManager.NewRun", "call SocialManager.NewRun", "call SocialManager.NewRun", "call SocialManager.NewRun" };
        string free = HostRun.Run(HostRun.NewSave(), runs);
        // Four runs after the boot give exactly one interstitial, the one at the third run.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(free, "InterstitialAd: ad shown"));
        string premium = HostRun.NewSave();
        // Owning shop product 18 is written straight into the save before the host reads it.
        System.IO.File.WriteAllText(System.IO.Path.Combine(premium, "products.txt"), "{\"shopProductLevel18\":0}");
        Assert.DoesNotContain("InterstitialAd", HostRun.Run(premium, runs));
    }
}
