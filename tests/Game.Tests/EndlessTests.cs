/*
 * Tests endless mode from the main menu. Each script first opens the endless panel through the
 * Play button and the endless mode choice, then clicks districts, today's run slots and the quick
 * character board. Each save is built by writing products, today's runs and best scores straight
 * into the save directory's text files, and the save is read back afterwards. Assertions read gets
 * through Menu.Got, or through V, which joins the first value of several keys. One test sets the
 * process-wide GAME_NO_VIDEO variable and clears it in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>Endless mode (issue 12), from the main menu's play button.</summary>
public class EndlessTests
{
    /// <summary>
    /// Short key prefixes: E is the endless panel, T its run slots by index, Q the quick selection
    /// board, P the player data. Go is the call that confirms the quick board's choice and starts
    /// the run.
    /// </summary>
    const string E = "EndlessModeGUIManager.", T = E + "endlessModeTries.", Q = "QuickPlayersSelectionManager.", P = "PlayerDataManager.playerData.",
        Chosen = "DataManager.chosen_CharacterData", Go = "call " + Q + "OnChoosePLayerComplete_QuickSelect", Tier = "LDChecker.nbSectionsInstantiated",
        Pattern = "LDChecker.lastObstaclePatternName", Record = "ScoreGUIManager.ladderHighScoreToBeat.text", Shown = Q + "quickSelect_displayed",
        Scroll = E + "scrollContent.gameObject.activeSelf";
    /// <summary>
    /// Prefixed to every script by Run. The waits let the main menu start before the panel is
    /// opened and let the panel open before the first command.
    /// </summary>
    static readonly string[] Open = { "wait 1", "call MainMenuManager.OnPlayButtonPressed", "call MainMenuManager.OnConfirmDialogBox_modeChoice_Endless", "wait 1" };

    // A save with that gold and products, and today's runs by those characters (scores 100, 110...; worlds 0, 1, 0...).
    static string Save(int gold, string more, params int[] played)
    {
        // The daily reset is set one minute back, so the countdown starts at about 23:59.
        string save = Menu.Quiet(gold, 0, more);
        // lastRunOccurencies is the last run's index: Save(50, "", 0, 3) writes 1, and no played
        // characters writes -1.
        string runs = "\"lastDailyRunReset\":" + DateTime.Now.AddMinutes(-1).ToBinary() + ",\"lastRunOccurencies\":" + (played.Length - 1);
        for (int i = 0; i < played.Length; i++)
            runs += $",\"lastRun{i}\":{i},\"lastRun{i}_score\":{100 + 10 * i},\"lastRun{i}_worldId\":{i % 2},\"lastRun{i}_characterId\":{played[i]}";
        File.WriteAllText(Path.Combine(save, "dailyRuns.txt"), "{" + runs + "}");
        return save;
    }
    /// <summary>
    /// Overwrites scores.txt with only world 0's best.
    /// </summary>
    static string Best(string save, int best) { File.WriteAllText(Path.Combine(save, "scores.txt"), "{\"bestScore0\":" + best + "}"); return save; }
    /// <summary>
    /// Spaces are stripped so the JSON can be matched as compact text such as "\"currentMoney\":7".
    /// </summary>
    static string Saved(string save, string name) { return File.ReadAllText(Path.Combine(save, name)).Replace(" ", ""); }
    // The endless panel opened, then those commands (strings or arrays of them).
    static string Run(string save, params object[] c) { return Menu.RunIn(save, "MainMenu", Open.Concat(c.SelectMany(x => x as string[] ?? new[] { (string)x })).ToArray()); }
    /// <summary>
    /// Builds several get commands at once. Run flattens string arrays, so G's result can be passed
    /// among single commands; anything other than a string or a string array would fail the cast in
    /// Run.
    /// </summary>
    static string[] G(params string[] keys) { return keys.Select(k => "get " + k).ToArray(); }
    static string[] Got(string o, string key) { return Menu.Got(o, key); }
    /// <summary>
    /// Keeps only the first value printed for each key, so a key read twice contributes its first
    /// read.
    /// </summary>
    static string V(string o, params string[] keys) { return string.Join(" ", keys.Select(k => Got(o, k)[0])); }

    [Fact]
    public void TodaysSeriesShowsEachPlayedRunAndAtZeroANewDayClearsIt()
    {
        // Six characters owned: six slots and the bonus one; Striker 1 and Midfielder 1 played today.
        string save = Save(50, ",\"playerBought1\":true,\"playerBought4\":true", 0, 3);
        string[] slots = { T + "1.runStatusText.text", T + "1.runLocationText.text", T + "1.playerStatus.sprite", T + "2.mButton.interactable",
            T + "3.mButton.interactable", T + "6.IsBonus", T + "6.videoBloc.activeSelf" }, cleared = { T + "0.runStatusText.enabled", T + "0.mButton.interactable", P + "dailyRuns.1.characterId" };
        // The second group of reads follows a reset date far in the past and 1.1 s of waiting,
        // which starts a new day. The last group sets the day's series to occurrence 4,
        // reinitialises the panel and runs slot 5.
        string o = Run(save, G(T + "Count", E + "remainingPlayersText.text", E + "timeLeftText.text"), G(slots),
            // The countdown reaches zero: a new day.
            "set " + P + "lastDailyRunReset 2000-01-01", "wait 1.1", G(T + "Count", E + "remainingPlayersText.text", "LocalNotifications.planned.Keys"), G(cleared),
            // The new day's series holds a run per character: the sixth one is saved too.
            "set " + P + "dailyEndlessRun_occurency 4", "call " + E + "Init true", "click District0", "click Run#5", Go, "get " + P + "dailyRuns.5.characterId");
        // Both before and after the new day, the slots are the six owned characters plus the bonus
        // one.
        Assert.Equal(new[] { "7", "7" }, Got(o, T + "Count"));
        Assert.Equal(new[] { "Essais restants : 2 / 7", "Essais restants : 0 / 7" }, Got(o, E + "remainingPlayersText.text"));
        // Slot 1 shows the second saved run: 110 m, world 1, character 3. Slots 2 and 3, not
        // played, are buttons, and slot 6 is the bonus slot with its video bloc.
        Assert.Equal("110 M Montmartre midfielder_1 (Sprite) True False True True", V(o, slots));
        // One minute after the reset, the countdown reads 23:5x.
        Assert.StartsWith("23:5", V(o, E + "timeLeftText.text"));
        // After the new day, slot 0's status text is off, its button is active, and the second
        // run's character is -1.
        Assert.Equal("False True -1", V(o, cleared));
        Assert.Contains("-1", V(o, "LocalNotifications.planned.Keys"));
        // The run from slot 5 is saved at index 5, with character 1 as the chosen one.
        Assert.Equal("1", V(o, P + "dailyRuns.5.characterId"));
        // The new day's save no longer holds the old second run.
        Assert.DoesNotContain("lastRun1_score", Saved(save, "dailyRuns.txt"));
    }

    [Fact]
    public void ACardShowsItsDistrictsBestScoreAndOnlyAnOpenOneSetsTheLadder()
    {
        string z = "DataManager.GetCurrentLadderZone.";
        string[] chosen = { z + "name", z + "ladderDistrictData.id", "DataManager.CurrentDistrictIndex_ForLadder", Scroll, E + "endlessDistricts.0.mAnimator.triggers" };
        // Best 321 is written for world 0. District 1 is clicked before District 0 to show that a
        // locked card does not set ladder mode.
        string o = Run(Best(Save(50, ""), 321), "show", "get " + E + "endlessDistricts.1.lockImage.enabled", "click District1", "get DataManager.LadderMode",
            "click District0", "get DataManager.LadderMode", G(chosen));
        // Printed by "show": each district card's best, and 0 for the district with no score.
        Assert.Contains("Best0: 321 m.\n  Best1: 0 m.", o);
        Assert.Equal("True", V(o, E + "endlessDistricts.1.lockImage.enabled"));
        Assert.Equal(new[] { "False", "True" }, Got(o, "DataManager.LadderMode"));
        // The ladder zone is Haussmann with district id 0 and index 0, the scroll content is
        // shown, and the card's animator triggers end with Selected.
        Assert.StartsWith("Haussmann 0 0 True [", V(o, chosen));
        Assert.EndsWith("Selected]", V(o, chosen));
    }

    [Fact]
    public void ASlotOpensTheQuickBoardWhereTodaysPlayersAreGreyedThenTheLadderRunLoads()
    {
        string save = Save(50, "", 0);
        string b = "PlayerSelectionManager.", icon = b + "playersGUI.0.statusIcon.sprite";
        // In order, the script clicks the played slot 0, then slot 1, steps back to a greyed
        // character and tries Go, then steps forward, picks the first choice, runs and waits 6 s
        // for the ladder scene.
        string o = Run(save, "click District0", "click Run#0", "get " + Shown, "click Run#1", G(Shown, Chosen), "call " + b + "OnPrevPressed", G(icon, Chosen),
            Go, "wait 1", "call " + b + "OnNextPressed", "click PlayerChoice0", "get " + Chosen, Go, "wait 6", "show", G(P + "dailyRuns.1.characterId", "LDChecker.currentZone.name"));
        // The played slot is no button; the next opens the board on the first character not played; a greyed one can't run.
        Assert.Equal(new[] { "False", "True" }, Got(o, Shown));
        // Slot 1 preselects Midfielder 1, the first character not played. Stepping back lands on
        // the played one, which is greyed, so no character is chosen.
        Assert.Equal(new[] { "Midfielder1 (CharacterData)", "null", "Midfielder1 (CharacterData)" }, Got(o, Chosen));
        Assert.Equal("endless_notAvailable_Sprite (Sprite)", V(o, icon));
        Assert.Contains("scene Runner-Ladder", o);
        Assert.Equal("3 Haussmann", V(o, P + "dailyRuns.1.characterId", "LDChecker.currentZone.name"));
        // The run is saved as index 1 after the existing run 0.
        Assert.Contains("\"lastRunOccurencies\":1", Saved(save, "dailyRuns.txt"));
    }

    [Fact]
    public void TheLastTryUnlocksTheBonusRunByVideoThenThereAreNoMoreRuns()
    {
        string save = Save(50, "", 0, 3, 6, 9);
        string[] k = { T + "4.IsBonus", T + "4.videoBloc.activeSelf", Chosen, P + "dailyEndless_bonusRunStatus", P + "dailyRuns.4.characterId" };
        // Four runs are saved, so slot 4 is the bonus slot. The first click plays the video, and
        // the second opens the board.
        string o = Run(save, "click District0", "get " + k[0], "click Run#4", G(Shown, k[1]), "click Run#4", "get " + Shown, "click PlayerChoice0", "get " + Chosen, Go, "wait 1", G(k[3], k[4]));
        // The video plays and unlocks the bonus slot; the bonus run takes a character already played.
        Assert.Contains("RewardedVideo: video played", o);
        Assert.Equal(new[] { "False", "True" }, Got(o, Shown));
        // After the bonus run, the status is 2 and the run saved at index 4 is character 0,
        // already played today.
        Assert.Equal("True False Striker1 (CharacterData) 2 0", V(o, k));

        // No board, and the back key closes that box.
        k = new[] { E + "remainingPlayersText.text", Q + "singleConfirmBoxText.text", Shown, Q + "singleConfirmBoxDisplayed" };
        // The same save now holds five runs. ChooseSlot is called directly because no slot opens
        // the board anymore.
        o = Run(save, "click District0", "call " + E + "ChooseSlot Run#4", "wait 0.5", G(k[0], k[1], k[2]), "key Escape", "wait 0.5", "get " + k[3]);
        Assert.Equal("Essais restants : 5 / 5 Plus de course pour aujourd'hui. False False", V(o, k));
    }

    [Fact]
    public void WithNoVideoTheBonusSlotOffersAnExtraRunForLadderGoldAndRefusesItWithoutEnough()
    {
        // No rewarded video to offer: the bonus slot shows its gold bloc and opens the gold box, confirmed as its button does.
        string[] blocs = { T + "4.goldBloc.activeSelf", T + "4.videoBloc.activeSelf", Q + "confirmBoxText_freeRun.text" };
        string[] state = { Q + "singleConfirmBoxText.text", P + "currentMoney", P + "dailyEndless_bonusRunStatus", Shown };
        // Shared script: open the bonus slot, read its blocs, confirm the gold box as its button
        // does, and read the result.
        string[] buy = new[] { "click District0", "click Run#4", "wait 0.5" }.Concat(G(blocs)).Concat(new[] { "call " + Q + "OnConfirmDialogBox_freeRun" }).Concat(G(state)).ToArray();
        // Set before the script so the game finds no rewarded video. The finally block clears it
        // even when an assertion fails.
        Environment.SetEnvironmentVariable("GAME_NO_VIDEO", "1");
        try
        {
            // With 3 gold, paying is refused, so money and status stay unchanged and no board
            // opens.
            string o = Run(Save(3, "", 0, 3, 6, 9), buy);
            Assert.Equal("True False Plus de vidéo disponible aujourd'hui.", V(o, blocs));
            Assert.Contains("aujourd'hui.\nPayer en or pour une course de plus ?", o);
            Assert.Equal("Pas assez d'or ! 3 0 False", V(o, state));

            string save = Save(12, "", 0, 3, 6, 9);
            o = Run(save, buy, "get MainMenuManager.moneyText.text", "call " + Q + "OnClose_QuickSelect", "wait 0.5", "click Run#4", "get " + Shown);
            // 12 gold minus the extra run's price leaves 7, so the price here is 5. The status
            // becomes 1, and the main menu shows 7 too.
            Assert.Equal("7 1 7", V(o, P + "currentMoney", P + "dailyEndless_bonusRunStatus", "MainMenuManager.moneyText.text"));
            // Bought, the bonus slot opens the board.
            Assert.Equal(new[] { "True", "True" }, Got(o, Shown));
            Assert.DoesNotContain("RewardedVideo", o);
            Assert.Contains("\"currentMoney\":7", Saved(save, "products.txt"));
            Assert.Contains("\"bonusRunStatus\":1", Saved(save, "dailyRuns.txt"));
        }
        finally { Environment.SetEnvironmentVariable("GAME_NO_VIDEO", null); }
    }

    // The ladder run from the first slot, its best score read from a world id unlike the district's (the best is the district's).
    static readonly string[] Ladder = { "click District0", "set DataManager.GetCurrentLadderZone.ladderWorldId 5", "click Run#0", Go, "wait 6",
        "get " + Record, "set DataManager.GetCurrentLevelData.bonusPopChance 0" };
    // Knocked out, then back to the menu: its endless panel on the district played, the run in its slot.
    static readonly string[] Back = { "MainMenuManager.endlessModeDisplayed", E + "selectedDistrictGUI.name", Scroll, T + "0.runStatusText.text" },
        End = new[] { "wait 12" }.Concat(G("AvatarController.IsDead", "DistanceManager.GetCurrentDistance", "ScoreManager.GetCurrentScore"))
        .Concat(new[] { "click MapButton", "wait 4", "show", "get " + P + "currentBalls" }).Concat(G(Back)).ToArray();

    /// <summary>
    /// Ladder reads the best while the zone carries world id 5, and End lets the runner die,
    /// returns through the map button and reads the panel state.
    /// </summary>
    [Fact]
    public void TheLadderRunPicksPatternsByTierSavesTheRunAndABetterBestAndGoesBackToTheSeries()
    {
        // A best of 40 for world 0, low enough for a run to beat.
        string save = Best(Save(50, ""), 40);
        // God mode keeps the runner alive while the tier and pattern are sampled 40 times at 0.5 s
        // intervals. Quantities 2 and 5 set where the easy and medium tiers end.
        string o = Run(save, Ladder, "set DataManager.LadderModeData.easyLaneQuantity 2", "set DataManager.LadderModeData.mediumLaneQuantity 5",
            "set DataManager.GodModeOn true", "key Return", Enumerable.Repeat(new[] { "wait 0.5", "get " + Tier, "get " + Pattern }, 40).SelectMany(c => c).ToArray(),
            "get " + Record, "set DataManager.GodModeOn false", End);
        // The first read is at the start of the run; the second comes after the 40 samples.
        Assert.Equal(new[] { "Record : 40 m (encore 40 m)", "Nouveau record !" }, Got(o, Record));
        // Sections 1 and 2 easy, 3 to 5 medium, then hard.
        string[] tiers = { "Dodge_01 Jump_01 Slide_01", "DodgeJump_01 DodgeSlide_01", "DodgeJumpSlide_01 Works_01" };
        // Each sample maps the section count to a tier: 1 and 2 give 0, 3 to 5 give 1, and 6 or
        // more give 2. For example, 4 with DodgeSlide_01 checks against the medium list. Samples
        // with no pattern yet are dropped.
        var seen = Got(o, Tier).Select(int.Parse).Zip(Got(o, Pattern), (n, p) => (n: n <= 2 ? 0 : n <= 5 ? 1 : 2, p)).Where(s => s.p != "").ToArray();
        foreach (var (n, p) in seen) Assert.Contains(p, tiers[n].Split(' '));
        // Every tier must have been seen at least once during the 20 sampled seconds.
        Assert.Equal(3, seen.Select(s => s.n).Distinct().Count());

        Assert.Equal("True", V(o, "AvatarController.IsDead"));
        // The distance is truncated to whole metres, as it is saved and submitted.
        int d = (int)float.Parse(V(o, "DistanceManager.GetCurrentDistance"), System.Globalization.CultureInfo.InvariantCulture);
        // The score goes to world 0, the district's world, and not to the world id 5 set during
        // the run.
        Assert.Contains("PlayGameServices: score " + d + " submitted to world0", o);
        Assert.Contains("\"bestScore0\":" + d, Saved(save, "scores.txt"));
        // The run's score is what the player's ball count ends at.
        Assert.Equal(V(o, "ScoreManager.GetCurrentScore"), V(o, P + "currentBalls"));
        // Back in the menu, the endless panel is open on District 0 with its scroll shown, and
        // slot 0 shows the distance.
        Assert.Equal("True District0 True " + d + " M", V(o, Back));
        Assert.Contains("Best0: " + d + " m.", o);

        // A run below the best is saved in today's series only.
        o = Run(save = Best(Save(50, ""), 100000), Ladder, "key Return", End);
        // Against a best of 100000, the record line stays the same until death.
        Assert.Equal("Record : 100000 m (encore 100000 m) True", V(o, Record, "AvatarController.IsDead"));
        Assert.DoesNotContain("submitted", o);
        Assert.Contains("\"bestScore0\":100000", Saved(save, "scores.txt"));
        Assert.Contains("Best0: 100000 m.", o);
        // The run still fills slot 0 with a positive distance.
        Assert.Matches("^True District0 True [1-9][0-9]* M$", V(o, Back));
    }

    [Fact]
    public void CancellingClosesTheEndlessPanel()
    {
        string m = "MainMenuManager.", panel = m + "endlessMenuPanel.anchoredPosition";
        string[] closed = { Scroll, E + "endlessTitle.activeSelf", E + "runStatusCanvasGroup.alpha", m + "mainMenuPanel.anchoredPosition", "MainMenuAndroid.currenMenuWindowType" };
        // The panel's anchored position is read before and 1.2 s after the cancel call.
        string o = Run(Save(50, ""), "click District0", "get " + panel, "call " + m + "OnCancelEndlessMode", "wait 1.2", "get " + panel, G(closed));
        // Cancelling slides the endless panel 1000 units to the side.
        Assert.Equal(new[] { "(0.0, 0.0)", "(1000.0, 0.0)" }, Got(o, panel));
        // Cancelling also hides the scroll and title, fades the status group to 0, brings the main
        // panel back to (0, 0) and sets MAIN_MENU_BACK.
        Assert.Equal("False False 0 (0.0, 0.0) MAIN_MENU_BACK", V(o, closed));
    }
}
