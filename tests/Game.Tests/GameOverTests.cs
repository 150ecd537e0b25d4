/*
 * Plays levels of District 0 through the host to check the end of a level. It covers the drawn
 * sign that closes a cleared level, the game over panel with its stars and perfect, the gold and
 * saved progression, the retry priced in gold, and the share and Facebook buttons. Level builds a
 * command list that picks a level, loads Runner and sets god mode and the bonus pop chance. Clear
 * and KnockedOut add the moves that end the level by clearing it or by hitting an obstacle. Got
 * and One read the values printed by get, and Saved reads a save file after the host ends.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The end of a level (issue 9): the celebration sign, the game over screen, stars and perfect, retry, next level, share.</summary>
public class GameOverTests
{
    /// <summary>
    /// These are command prefixes and keys shared by the tests. Bonus takes a power-up asset name
    /// appended to it. Cooldown is character 1's cooldown, which ShopTests reads as 3600 before any
    /// time item is bought.
    /// </summary>
    const string Bonus = "call AvatarBonusManager.PicksUpBonus @Data/PowerUps/", Player = "DataManager.getPlayerDataManager.playerData.",
        Panel = "GameOverGUIManager.gameOverPanel.activeSelf", Money = Player + "currentMoney", Box = "MapManager.confirmLevelBox.gameObject.activeSelf",
        Cooldown = "CharacterCollectionManager.characterGlobalCollection.1.GetCoolDownDuration";
    // A circle and a Z, in screen points.
    static readonly string Circle = "draw " + string.Join(" ", Enumerable.Range(0, 13).Select(i =>
        (int)(540 + 300 * System.Math.Cos(i * System.Math.PI / 6)) + "," + (int)(960 + 300 * System.Math.Sin(i * System.Math.PI / 6))));
    /// <summary>
    /// Four points make a top stroke, a diagonal and a bottom stroke; it is used where the drawn
    /// shape must not match the sign.
    /// </summary>
    const string Zed = "draw 300,1200 800,1200 300,700 800,700";

    // District0-3's objectives are three bonuses: picked up at once, the last lane comes next and the
    // sign shows about 6 s later.
    static string[] Level(string level, params string[] more)
    {
        // The extra commands run after this setup. God mode and the bonus pop chance are set only
        // after the five second wait that follows LoadScene, once Runner is up.
        return new[] { "wait 2", "call DataManager.SetNewLevelToRun @Data/Levels/" + level + " @Data/Districts/District0", "call LevelLoader.LoadScene Runner",
            "wait 5", "set DataManager.GodModeOn true", "set DataManager.GetCurrentLevelData.bonusPopChance 0" }.Concat(more).ToArray();
    }
    static string[] Clear(params string[] more)
    {
        // Return starts the run. The three PicksUpBonus calls, a Shield, a Magnet and a Shield
        // again, are made one after another.
        return Level("District0-3", new[] { "key Return", "wait 1", Bonus + "Shield", Bonus + "Magnet", Bonus + "Shield" }.Concat(more).ToArray());
    }
    // Knocked out by an obstacle after a short run.
    static string[] KnockedOut(params string[] more)
    {
        // God mode is turned back off so the obstacle call can knock the avatar out. The 3.5 s
        // wait leaves time for the game over panel before the extra commands run.
        return Level("District0-1", new[] { "set DataManager.GodModeOn false", "key Return", "wait 1.5",
            "call AvatarController.StopsRunningAndMeetObstacle ObstacleFallForward", "wait 3.5" }.Concat(more).ToArray());
    }

    static string[] Got(string output, string key)
    {
        // Multiline lets ^ and $ match each printed line. Since $ stops before \n, a trailing \r
        // stays in the group and Trim drops it. The key is escaped, so its dots match only dots.
        return Regex.Matches(output, "^" + Regex.Escape(key) + " = (.*)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value.Trim()).ToArray();
    }
    /// <summary>
    /// Throws when the key was never printed, which fails the test.
    /// </summary>
    static string One(string output, string key) { return Got(output, key)[0]; }
    /// <summary>
    /// Reads a file the host left in the save folder; a missing file throws.
    /// </summary>
    static string Saved(string save, string file) { return File.ReadAllText(Path.Combine(save, file)); }

    [Fact]
    public void TheSignDrawnClearsTheLevelWithAPerfectAndNextOpensTheNextLevelOnTheMap()
    {
        string save = HostRun.NewSave();
        // Setting the duration to 30 is done before the 8 s wait. The circle is drawn after that
        // wait, and the panel is read after a further 5 s.
        string o = HostRun.RunScene(save, "MainMenu", Clear("set QteManager.duration 30", "wait 8", "get QteManager.IsActivated", Circle, "wait 1",
            "get QteManager.IsMatchGesture", "get QteScreenManager.renderer.sharedMaterial", "wait 5", "get " + Panel, "show",
            "get GameOverGUIManager.stars.2.sprite", "get GameOverGUIManager.perfect.sprite", "get GameOverGUIManager.nextButton.activeSelf",
            "get " + Player + "currentNbStars", "get " + Money,
            "click NextButton", "wait 4", "get " + Box, "show", "call PlayerDataManager.HasAccessToLevel 0 1"));
        // The sign is up before the drawing, and the circle is matched after it.
        Assert.Equal(new[] { "True", "True" }, Got(o, "QteManager.IsActivated").Concat(Got(o, "QteManager.IsMatchGesture")).ToArray());
        Assert.Equal("check (Material)", One(o, "QteScreenManager.renderer.sharedMaterial"));
        Assert.Equal("True", One(o, Panel));
        Assert.Contains("GameOverTitle: Niveau terminé !", o);
        Assert.Equal("unlockedStarSprite (Sprite)", One(o, "GameOverGUIManager.stars.2.sprite"));
        Assert.Equal("unlockedPerfectSprite (Sprite)", One(o, "GameOverGUIManager.perfect.sprite"));
        Assert.Equal("True", One(o, "GameOverGUIManager.nextButton.activeSelf"));
        // Three stars counted once; the perfect's gold (5) paid.
        Assert.Equal("3", One(o, Player + "currentNbStars"));
        // This is the perfect's 5 on a new save's 50, the amount the failed sign leaves in the
        // next test.
        Assert.Equal("55", One(o, Money));
        string progression = Saved(save, "progression.txt");
        Assert.Contains("\"level0-3\": 3", progression);
        Assert.Contains("\"district0-lastLevelIdUnlocked\": 3", progression);
        Assert.Contains("\"level0-3-HasPerfect\": true", progression);
        // The perfect is also recorded in products.txt. The replay test seeds this same key and
        // then expects no second perfect gold.
        Assert.Contains("\"levelAlreadyWonPerfect0-3\": true", Saved(save, "products.txt"));
        // District 0's last level cleared: the Map opens the confirm box of district 1's first level.
        Assert.Equal("True", One(o, Box));
        Assert.Contains("confirmBoxLevelTitle: 2-1. Montmartre", o);
        Assert.Contains("PlayerDataManager.HasAccessToLevel -> True", o);
    }

    [Fact]
    public void WhileTheSignIsUpItsPanelsAnimatorPlaysTheSignsClip()
    {
        const string Clips = "QteAnimationManager.animPool.runtimeAnimatorController.clips";
        string o = HostRun.RunScene(HostRun.NewSave(), "MainMenu", Clear("set QteManager.duration 30", "wait 8", "get QteManager.IsActivated",
            "get QteManager.GetCurrentQTEData.signName", "get QteAnimationManager.animPool.gameObject.name", "get " + Clips));
        Assert.Equal("True", One(o, "QteManager.IsActivated"));
        Assert.Equal("qteGUI", One(o, "QteAnimationManager.animPool.gameObject.name"));
        Assert.Equal("[[Baby, " + One(o, "QteManager.GetCurrentQTEData.signName") + " (AnimationClip)]]", One(o, Clips));
    }

    [Fact]
    public void AWrongShapeIsNotMatchedAndTheTimeRunningOutFailsTheSignYetTheLevelSavesItsAchievementsAndKeepsTheCooldownItem()
    {
        // A cooldown item owned; the district's run achievement one run short of its last tier (10).
        string save = HostRun.NewSave();
        File.WriteAllText(Path.Combine(save, "products.txt"), "{\"shopProductLevel0\":0}");
        File.WriteAllText(Path.Combine(save, "ach.txt"), "{\"ach6\":9}");
        // Without duration 30 the sign is up by 6.5 s, and the Z is drawn while it is still
        // active.
        string o = HostRun.RunScene(save, "MainMenu", Clear("wait 6.5", Zed, "wait 1", "get QteManager.IsMatchGesture", "get QteManager.IsActivated",
            "wait 5", "get QteManager.IsActivated", "get QteScreenManager.renderer.sharedMaterial", "wait 5",
            "get " + Panel, "get GameOverGUIManager.perfect.sprite", "get " + Money, "get " + Cooldown));
        Assert.Equal("False", One(o, "QteManager.IsMatchGesture"));
        // The sign is still active right after the wrong shape, and no longer five seconds later,
        // once its time has run out.
        Assert.Equal(new[] { "True", "False" }, Got(o, "QteManager.IsActivated"));
        Assert.Equal("cross (Material)", One(o, "QteScreenManager.renderer.sharedMaterial"));
        // The failed sign's messages must all reach a handler, so no "has no receiver" report may
        // appear.
        Assert.DoesNotContain("has no receiver", o);
        Assert.Equal("True", One(o, Panel));
        Assert.Equal("lockedPerfectSprite (Sprite)", One(o, "GameOverGUIManager.perfect.sprite"));
        // A new save's 50 gold, with no perfect paid.
        Assert.Equal("50", One(o, Money));
        Assert.Contains("\"level0-3\": 3", Saved(save, "progression.txt"));
        Assert.DoesNotContain("HasPerfect", Saved(save, "progression.txt"));
        // The level's reload keeps the cooldown bonus; the run's achievements are saved, the dropped last tier too.
        Assert.Equal("2700", One(o, Cooldown));
        Assert.Contains("achievement unlocked ach_run_district_1_2", o);
        Assert.Contains("\"ach5\": 1", Saved(save, "ach.txt"));
        Assert.Contains("\"ach6\": 10", Saved(save, "ach.txt"));
    }

    [Fact]
    public void ReplayingAClearedLevelAddsNoStarsNorLowersThemNorPaysASecondPerfectGoldAndRetryReopensItsConfirmBox()
    {
        string save = HostRun.NewSave();
        // The level starts already cleared with 3 stars and a perfect, recorded both in
        // progression and in products.
        File.WriteAllText(Path.Combine(save, "progression.txt"), "{\"level0-3\":3,\"district0-lastLevelIdUnlocked\":3,\"level0-3-HasPerfect\":true}");
        File.WriteAllText(Path.Combine(save, "products.txt"), "{\"levelAlreadyWonPerfect0-3\":true}");
        string o = HostRun.RunScene(save, "MainMenu", Clear("set QteManager.duration 30", "wait 8", Circle, "wait 6",
            "get QteManager.IsMatchGesture", "get " + Player + "currentNbStars", "get " + Money, "get GameOverGUIManager.retryButton.interactable",
            "click RetryButton", "get " + Money, "wait 4", "get " + Box, "get DataManager.GetNewRunType", "show",
            "call PlayerDataManager.SaveLevelCleared 1 false", "get " + Player + "currentNbStars"));
        Assert.Equal("True", One(o, "QteManager.IsMatchGesture"));
        // A later clear with fewer stars keeps the level's best.
        Assert.Equal(new[] { "3", "3" }, Got(o, Player + "currentNbStars"));
        Assert.Contains("\"level0-3\": 3", Saved(save, "progression.txt"));
        // No perfect gold the second time; the retry costs RunnerData's price (5).
        Assert.Equal(new[] { "50", "45" }, Got(o, Money));
        Assert.Equal("True", One(o, "GameOverGUIManager.retryButton.interactable"));
        Assert.Equal("True", One(o, Box));
        // A retry from a cleared level goes back through the Map. The Map opens the same level's
        // confirm box, with the run type set to RETRY.
        Assert.Equal("RETRY", One(o, "DataManager.GetNewRunType"));
        // Level 0-3 shows as 1-4, just as district 1's first level shows as 2-1 in the first test.
        Assert.Contains("confirmBoxLevelTitle: 1-4. Haussmann", o);
    }

    [Fact]
    public void KnockedOutTheRetryContinuesTheRunAtItsPriceUntilTheGoldRunsOutThenTheMap()
    {
        string save = HostRun.NewSave();
        // 7 gold is enough for one retry at 5, not for a second.
        File.WriteAllText(Path.Combine(save, "products.txt"), "{\"currentMoney\":7}");
        string o = HostRun.RunScene(save, "MainMenu", KnockedOut("get " + Panel, "show", "get GameOverGUIManager.nextButton.activeSelf",
            "click RetryButton", "get " + Money, "get " + Panel, "wait 1", "key Return", "wait 1", "get AvatarController.IsDead", "get RunnerController.Speed",
            "call AvatarController.StopsRunningAndMeetObstacle ObstacleFallForward", "wait 3.5", "get GameOverGUIManager.retryButton.interactable",
            "click RetryButton", "call GameOverGUIManager.OnRetryButton", "get " + Money, "get " + Panel, "get AvatarController.IsDead",
            "get ScoreManager.GetCurrentScore", "click MapButton", "wait 4", "get " + Box, "get " + Player + "currentBalls"));
        // The panel is up at the knock-out, down after the paid retry, and up again after the
        // second knock-out.
        Assert.Equal(new[] { "True", "False", "True" }, Got(o, Panel));
        Assert.Contains("GameOverTitle: K.O. !", o);
        Assert.Contains("RetryText: Rejouer : 5 or", o);
        Assert.Equal("False", One(o, "GameOverGUIManager.nextButton.activeSelf"));
        Assert.Equal(new[] { "False", "True" }, Got(o, "AvatarController.IsDead"));
        // The continued run is moving again, at speed 20, before the second obstacle.
        Assert.Equal("20", One(o, "RunnerController.Speed"));
        // 7 gold pay one retry; with 2 left the button is off and the retry is refused.
        Assert.Equal(new[] { "2", "2" }, Got(o, Money));
        // The direct OnRetryButton call is tried as well as the disabled button, and neither one
        // spends the gold that is left.
        Assert.Equal("False", One(o, "GameOverGUIManager.retryButton.interactable"));
        // MapButton loads the Map, and no confirm box opens there after a lost level.
        Assert.Equal("False", One(o, Box));
        // The balls of both parts of the run are saved once.
        Assert.Equal(One(o, "ScoreManager.GetCurrentScore"), One(o, Player + "currentBalls"));
        Assert.Contains("\"currentBalls\": " + One(o, "ScoreManager.GetCurrentScore"), Saved(save, "products.txt"));
        // A knocked-out level writes no progression file at all.
        Assert.False(File.Exists(Path.Combine(save, "progression.txt")));
    }

    [Fact]
    public void ShareAndTheFacebookConfirmGoThroughTheirServicesAndComeBack()
    {
        // ShareButton sends the text through NativeShare. FacebookButton opens the confirm popup,
        // and its OK closes the popup while the game over panel stays up.
        string o = HostRun.RunScene(HostRun.NewSave(), "MainMenu", KnockedOut("click ShareButton", "get NativeShare.lastShared",
            "get GameOverGUIManager.confirmFacebookPopUp.activeSelf", "click FacebookButton", "get GameOverGUIManager.confirmFacebookPopUp.activeSelf",
            "show", "click FacebookOkButton", "get GameOverGUIManager.confirmFacebookPopUp.activeSelf", "get " + Panel));
        Assert.Contains("NativeShare: Je cours dans les rues", o);
        Assert.StartsWith("Je cours", One(o, "NativeShare.lastShared"));
        // The Facebook button logs in before the popup shows its connected message.
        Assert.Contains("Successfully logged in to Facebook", o);
        Assert.Contains("GAME-OVER-FACEBOOK-CONFIRM: Connecté à Facebook !", o);
        Assert.Equal(new[] { "False", "True", "False" }, Got(o, "GameOverGUIManager.confirmFacebookPopUp.activeSelf"));
        Assert.Equal("True", One(o, Panel));
    }
}
