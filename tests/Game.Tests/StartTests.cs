/*
 * Starts the game host on a newly made save and checks the text it prints: the first boot lands on
 * the main menu with the starting counters and French labels, and a second start on the same save
 * reads back the daily reset value the first one stored.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void BootsIntoTheMainMenuWithAFreshSaveInFrench()
    {
        string output = HostRun.Run(HostRun.NewSave(), "wait 5", "show");
        Assert.Contains("scene MainMenu", output);
        Assert.Contains("ballsText: 0", output);
        Assert.Contains("moneyText: 50", output);
        Assert.Contains("starsText: 0", output);
        Assert.Contains("MENU-PLAY: Jouer", output);
    }

    [Fact]
    public void ASecondStartReadsBackWhatTheFirstSaved()
    {
        string save = HostRun.NewSave();
        string first = HostRun.Run(save, "wait 2", "get PlayerDataManager.playerData.lastDailyRunReset");
        string second = HostRun.Run(save, "wait 2", "get PlayerDataManager.playerData.lastDailyRunReset");
        // Keeps each output from the field label onward so that earlier log text cannot differ; if
        // the label were absent, IndexOf returns -1 and Substring throws, failing the test.
        string Line(string o) => o.Substring(o.IndexOf("lastDailyRunReset = "));
        Assert.Equal(Line(first), Line(second));
    }
}
