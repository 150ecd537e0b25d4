/*
 * Helpers and tests that drive the main menu through the host by calling its handlers and pressing
 * keys, then read the printed get lines. Menu builds save folders whose products.txt is seeded
 * before the host starts, so a test begins with chosen gold, balls and flags. Run and RunIn hand
 * the commands to HostRun.RunScene; Run names no scene. Several tests run the host twice on the
 * same folder, so what the first run writes is what the second run reads.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>Runs through the main menu as a player's taps reach it, and reads what the host prints.</summary>
public static class Menu
{
    /// <summary>Runs the host; a command that threw (a line "! ...") fails the test too.</summary>
    public static string Run(string save, params string[] commands) { return RunIn(save, null, commands); }

    /// <summary>
    /// Run is RunIn with a null scene; both return the host's output as one string.
    /// </summary>
    public static string RunIn(string save, string scene, params string[] commands) { return HostRun.RunScene(save, scene, commands); }

    /// <summary>A save whose products.txt holds these tags (JSON members).</summary>
    public static string Save(string tags)
    {
        string dir = HostRun.NewSave();
        // The tags are written inside braces exactly as given, so callers pass comma-separated
        // members without braces. An empty string gives {}.
        File.WriteAllText(Path.Combine(dir, "products.txt"), "{" + tags + "}");
        return dir;
    }

    /// <summary>A save with the patch note read and today's reward taken, so no box opens at start.</summary>
    public static string Quiet(int money, int balls, string more = "")
    {
        // The current time, in DateTime.ToBinary form, marks today's reward as taken. more is
        // appended straight after currentBalls, so it must begin with a comma, as ShopTests passes
        // it.
        return Save("\"patchNoteRead1.0\":true,\"lastDailyReward\":" + DateTime.Now.ToBinary() + ",\"currentMoney\":" + money + ",\"currentBalls\":" + balls + more);
    }

    /// <summary>Every value printed by `get KEY`, in order.</summary>
    public static string[] Got(string output, string key)
    {
        // Only lines that begin with the key followed by " = " count, so a key that is merely a
        // prefix of a longer printed key is not picked up. The \r of a CRLF line is removed first,
        // and the value is everything after the 3-character separator.
        return output.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith(key + " = ")).Select(l => l.Substring(key.Length + 3)).ToArray();
    }
}

public class MainMenuTests
{
    [Fact]
    public void SoundOffIsSavedMutesTheListenerAndSurvivesARestart()
    {
        string save = Menu.Quiet(50, 0);
        // The options are opened before toggling. pressOptions reads True right after
        // OnCloseOptions and False half a second later.
        string o = Menu.Run(save, "wait 1", "call MainMenuManager.OnSettingsButtonPressed", "call MainMenuManager.OnToggleSoundOff",
            "get AudioListener.volume", "get MainMenuManager.soundOn.sprite", "get MainMenuManager.soundOff.sprite",
            "call MainMenuManager.OnCloseOptions", "get MainMenuManager.pressOptions", "wait 0.5", "get MainMenuManager.pressOptions");
        Assert.Equal(new[] { "0" }, Menu.Got(o, "AudioListener.volume"));
        Assert.Contains("soundOn.sprite = soundOn_Off", o);
        Assert.Contains("soundOff.sprite = soundOff_On", o);
        Assert.Equal(new[] { "True", "False" }, Menu.Got(o, "MainMenuManager.pressOptions"));

        // Same save, new host: the listener starts muted, and the sprite still shows sound off
        // until OnToggleSoundOn.
        o = Menu.Run(save, "wait 1", "get AudioListener.volume", "get MainMenuManager.soundOn.sprite",
            "call MainMenuManager.OnToggleSoundOn", "get AudioListener.volume");
        Assert.Equal(new[] { "0", "1" }, Menu.Got(o, "AudioListener.volume"));
        Assert.Contains("soundOn.sprite = soundOn_Off", o);
    }

    [Fact]
    public void TheFlagCyclesTheLanguagesAndTheChoiceSurvivesARestart()
    {
        string save = Menu.Quiet(50, 0);
        // One press of the flag switches the menu from the French it starts in to English, as the
        // printed MENU lines confirm.
        string o = Menu.Run(save, "wait 1", "call MainMenuManager.OnSettingsButtonPressed", "call MainMenuManager.OnChangeFlag",
            "get MainMenuManager.flagImage.sprite", "show");
        Assert.Contains("flagImage.sprite = flag_en", o);
        Assert.Contains("MENU-PLAY: Play", o);
        Assert.Contains("MENU-ERASE: Erase progress", o);

        // The restart opens in English, and a second press brings back the French flag.
        o = Menu.Run(save, "wait 1", "get MainMenuManager.flagImage.sprite", "show", "call MainMenuManager.OnChangeFlag", "get MainMenuManager.flagImage.sprite");
        Assert.Contains("MENU-PLAY: Play", o);
        Assert.Equal(new[] { "flag_en (Sprite)", "flag_fr (Sprite)" }, Menu.Got(o, "MainMenuManager.flagImage.sprite"));
    }

    [Fact]
    public void ErasingProgressionClearsStarsUnlocksAndIntroButKeepsTheCurrencies()
    {
        // Together, CheatSave and SaveEndlessResults 100 10 take the save to 21 stars, 100 balls
        // and 60 gold. LoadPlayerData and RefreshCurrentPlayerData make the menu read that data
        // before the erase is tried.
        string o = Menu.Run(Menu.Quiet(50, 0), "wait 1", "call PlayerDataManager.SaveIntroSeen true", "call PlayerDataManager.CheatSave",
            "call PlayerDataManager.SaveEndlessResults 100 10", "call PlayerDataManager.LoadPlayerData", "call MainMenuManager.RefreshCurrentPlayerData",
            "call MainMenuManager.OnSettingsButtonPressed",
            // Cancelled: nothing is erased.
            "call MainMenuManager.OnPressOnEraseProgression", "call MainMenuManager.OnCloseConfirmBox", "wait 0.5",
            "get PlayerDataManager.playerData.currentNbStars",
            "call MainMenuManager.OnPressOnEraseProgression", "get MainMenuManager.confirmBoxDisplayed", "call MainMenuManager.OnConfirmDialogBox",
            "wait 0.5", "get MainMenuManager.confirmBoxDisplayed", "get PlayerDataManager.playerData.currentNbStars",
            "get PlayerDataManager.playerData.districts.0.lastLevelUnlockedId", "get PlayerDataManager.playerData.IntroSeen",
            "get PlayerDataManager.playerData.currentBalls", "get PlayerDataManager.playerData.currentMoney", "get MainMenuManager.starsText.text");
        // 21 is read after the cancelled erase, showing the cancel kept the stars; 0 is read after
        // the confirmed erase.
        Assert.Equal(new[] { "21", "0" }, Menu.Got(o, "PlayerDataManager.playerData.currentNbStars"));
        Assert.Contains("starsText.text = 0", o);
        Assert.Equal(new[] { "True", "False" }, Menu.Got(o, "MainMenuManager.confirmBoxDisplayed"));
        Assert.Contains("lastLevelUnlockedId = -1", o);
        Assert.Contains("IntroSeen = False", o);
        // The currencies keep what SaveEndlessResults gave: 0 + 100 balls and 50 + 10 gold.
        Assert.Contains("currentBalls = 100", o);
        Assert.Contains("currentMoney = 60", o);
    }

    [Fact]
    public void CreditsOpenAndCloseBackToTheOptions()
    {
        // Closing the credits returns to the options window, not to the main menu.
        string o = Menu.Run(Menu.Quiet(0, 0), "wait 1", "call MainMenuManager.OnSettingsButtonPressed", "call MainMenuManager.OnPressOnCredits",
            "get MainMenuManager.creditsGameObject.activeSelf", "call MainMenuManager.OnCloseCredits",
            "get MainMenuManager.creditsGameObject.activeSelf", "get MainMenuAndroid.currenMenuWindowType");
        Assert.Equal(new[] { "True", "False" }, Menu.Got(o, "MainMenuManager.creditsGameObject.activeSelf"));
        Assert.Contains("currenMenuWindowType = OPTIONS_MAIN", o);
    }

    [Fact]
    public void TheDailyRewardIsCreditedOnceADay()
    {
        string save = HostRun.NewSave();
        // A new save first shows the patch note; the reward waits for it to close.
        string o = Menu.Run(save, "wait 1", "get MainMenuManager.dailyRewardPanelDisplayed", "call MainMenuManager.OnNextPatchNote_Pressed",
            "wait 1", "get MainMenuManager.dailyRewardPanelDisplayed", "get MainMenuManager.currentReward.moneyType",
            "get MainMenuManager.currentReward.value", "call MainMenuManager.OnGetReward_pressed", "get MainMenuManager.getRewardButton.interactable",
            "get PlayerDataManager.playerData.currentBalls", "get PlayerDataManager.playerData.currentMoney", "wait 6",
            "get MainMenuManager.dailyRewardPanelDisplayed");
        // The reward panel is hidden while the patch note is up, shown once the note is closed,
        // and hidden again after the 6 s wait that follows taking the reward.
        Assert.Equal(new[] { "False", "True", "False" }, Menu.Got(o, "MainMenuManager.dailyRewardPanelDisplayed"));
        Assert.Contains("getRewardButton.interactable = False", o);
        int value = int.Parse(Menu.Got(o, "MainMenuManager.currentReward.value")[0]);
        bool gold = Menu.Got(o, "MainMenuManager.currentReward.moneyType")[0] == "GOLD";
        // The reward's kind and value are read from the output rather than fixed. A GOLD reward
        // adds to the new save's 50 gold, and any other kind adds to its 0 balls.
        Assert.Equal(gold ? 0 : value, int.Parse(Menu.Got(o, "PlayerDataManager.playerData.currentBalls")[0]));
        Assert.Equal(gold ? 50 + value : 50, int.Parse(Menu.Got(o, "PlayerDataManager.playerData.currentMoney")[0]));
        Assert.Contains("lastDailyReward", File.ReadAllText(Path.Combine(save, "products.txt")));

        // Second run on the same save: the patch note was read and lastDailyReward is today, so
        // neither box opens and the gold is unchanged.
        o = Menu.Run(save, "wait 2", "get MainMenuManager.patchNoteDisplayed", "get MainMenuManager.dailyRewardPanelDisplayed", "get PlayerDataManager.playerData.currentMoney");
        Assert.Contains("patchNoteDisplayed = False", o);
        Assert.Contains("dailyRewardPanelDisplayed = False", o);
        Assert.Contains("currentMoney = " + (gold ? 50 + value : 50), o);
    }

    [Fact]
    public void ThePatchNoteRefundsARetiredCharacterOnceAndOnlyWhenConfirmed()
    {
        // Striker 0 (30 gold) is no longer in the squad; this save bought it.
        string save = Menu.Save("\"playerBought12\":true,\"currentMoney\":10,\"lastDailyReward\":" + DateTime.Now.ToBinary());
        // Closing the refund box with the single-confirm close declines the refund, and the gold
        // stays at 10.
        string o = Menu.Run(save, "wait 1", "call MainMenuManager.OnNextPatchNote_Pressed", "get MainMenuManager.singleConfirmBoxText_patchNote.text",
            "get MainMenuManager.patchNote_yesButton.activeSelf", "call MainMenuManager.OnCloseSingleConfirmBox_patchNote", "wait 1",
            "get MainMenuManager.patchNoteDisplayed", "get MainMenuManager.moneyText.text");
        Assert.Contains(" - Striker 0", o);
        Assert.Contains("patchNote_yesButton.activeSelf = True", o);
        Assert.Contains("patchNoteDisplayed = False", o);
        Assert.Contains("moneyText.text = 10", o);

        // Declined: the note is still unread, so it comes back; confirmed, it refunds and is read.
        o = Menu.Run(save, "wait 1", "get MainMenuManager.patchNoteDisplayed", "call MainMenuManager.OnNextPatchNote_Pressed",
            "call MainMenuManager.OnConfirmDialogBox_patchNote", "wait 1", "get MainMenuManager.moneyText.text");
        Assert.Contains("patchNoteDisplayed = True", o);
        // 10 plus the striker's 30 gold gives 40.
        Assert.Contains("moneyText.text = 40", o);

        // Third run: the note stays read and nothing is left to refund, so the 40 is not paid
        // again.
        o = Menu.Run(save, "wait 1", "get MainMenuManager.patchNoteDisplayed", "get MainMenuManager.playersToBeRefunded.Count", "get MainMenuManager.moneyText.text");
        Assert.Contains("patchNoteDisplayed = False", o);
        Assert.Contains("playersToBeRefunded.Count = 0", o);
        Assert.Contains("moneyText.text = 40", o);
    }

    [Fact]
    public void TheBackKeyClosesTheLastWindowThenAsksToQuit()
    {
        // Each Escape closes the top window: first the options, then the shop. On the bare menu,
        // Escape opens the quit box, and the next Escape closes it.
        string o = Menu.Run(Menu.Quiet(0, 0), "wait 1", "call MainMenuManager.OnSettingsButtonPressed", "key Escape", "wait 0.5",
            "get MainMenuManager.pressOptions", "call MainMenuManager.OnShopButtonPressed", "key Escape", "wait 0.5", "get MainMenuManager.pressShop",
            "key Escape", "get MainMenuAndroid.confirmBoxDisplayed", "key Escape", "wait 0.5", "get MainMenuAndroid.confirmBoxDisplayed",
            "get MainMenuAndroid.currenMenuWindowType", "key Escape", "call MainMenuAndroid.OnExitGame", "get MainMenuManager.pressShop");
        Assert.Contains("pressOptions = False", o);
        Assert.Equal(new[] { "True", "False" }, Menu.Got(o, "MainMenuAndroid.confirmBoxDisplayed"));
        // MAIN_MENU_BACK is the window type left once the quit box has been closed.
        Assert.Contains("currenMenuWindowType = MAIN_MENU_BACK", o);
        // Quitting ends the host: the last command is never read.
        Assert.Single(Menu.Got(o, "MainMenuManager.pressShop"));
    }
}
