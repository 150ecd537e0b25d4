using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The tricks zone (issue 10): entering it, drawing tricks for combos, the balls multiplier, the tutorial, the pack and the tricks time.</summary>
public class TricksTests
{
    // The shapes of Data/Tricks/Gestures.txt, in screen points.
    const string Jongle = "draw 540,1200 540,700", Crochet = "draw 300,960 800,960", Genou = "draw 300,1200 550,700 800,1200",
        Tete = "draw 800,960 726,1137 540,1210 354,1137 280,960 354,783 540,710 726,783 800,960",
        Bicyclette = "draw 300,1200 425,700 550,1200 675,700 800,1200";
    const string Lanes = "set DataManager.GetCurrentLevelData.zoneData.straightLanes.", Trick = "TricksManager.currentTrick",
        Total = "TricksManager.totalScore", Active = "TricksManager.IsActivated", Score = "ScoreManager.GetCurrentScore",
        Speed = "RunnerController.Speed", Tuto = "TutoTricksGUIManager.tutoGUI.activeSelf", Dist = "DistanceManager.GetCurrentDistance",
        Screen = "TricksScreenManager.mRenderer.sharedMaterial", Sign = "QteManager.IsActivated";

    // A District0-1 run from the main menu whose first straight is the tricks zone: the two other straights bear its name
    // (and no obstacles) until it is spawned (3.6 s after the start at the latest) and get theirs back before its checkpoint
    // spawns the next section (4.1 s at the earliest). 7.8 s after the start the avatar has stopped in it and the first trick is shown.
    static string[] Zone(string[] before, params string[] more)
    {
        return before.Concat(new[] { "wait 2", "call DataManager.SetNewLevelToRun @Data/Levels/District0-1 @Data/Districts/District0",
            "call LevelLoader.LoadScene Runner", "wait 5", "set DataManager.GodModeOn true", "set DataManager.GetCurrentLevelData.bonusPopChance 0",
            Lanes + "0.laneName TricksZone_01", Lanes + "1.laneName TricksZone_01", Lanes + "0.obstaclePatterns null", Lanes + "1.obstaclePatterns null",
            "key Return", "wait 3.8",
            Lanes + "0.laneName Straight_01", Lanes + "1.laneName Straight_02", "wait 4" }).Concat(more).ToArray();
    }
    static readonly string[] None = new string[0];
    // A drawing, then the 0.5 s the recognizer waits for another stroke.
    static string[] Draw(params string[] shapes) { return shapes.SelectMany(s => new[] { s, "wait 0.6" }).ToArray(); }
    static string Run(string save, string[] commands) { return Menu.RunIn(save, "MainMenu", commands); }
    // The same zone in District0-3, whose objectives are three bonuses.
    static string[] Celebration(IEnumerable<string> more) { return Zone(None, more.ToArray()).Select(c => c.Replace("District0-1", "District0-3")).ToArray(); }

    static string[] Got(string output, string key)
    {
        return Regex.Matches(output, "^" + Regex.Escape(key) + " = (.*)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value.Trim()).ToArray();
    }
    static string One(string output, string key) { return Got(output, key)[0]; }
    static int[] Ints(string output, string key) { return Got(output, key).Select(int.Parse).ToArray(); }

    [Fact]
    public void EnteringTheZoneStopsTheRunAndShowsTheTrickToDrawWithItsTimer()
    {
        string o = Run(HostRun.NewSave(), Zone(None, "get AvatarController.MoveStop", "get " + Speed, "get " + Active, "get " + Trick,
            "get TricksManager.panels", "get TricksManager.screens", "get TricksManager.screenTimers", "get AvatarController.animPool.triggers",
            "get " + Dist, "wait 0.5", "get " + Dist, "show"));
        Assert.Equal("True", One(o, "AvatarController.MoveStop"));
        Assert.Equal("0", One(o, Speed));
        Assert.Equal("True", One(o, Active));
        // The first trick of the first zone is the tutorial's: the second bottom one, a stroke down.
        Assert.Equal("Jongle (TrickData)", One(o, Trick));
        // The zone's panel, screen and timer registered themselves when the section was spawned.
        Assert.Equal("[TricksPanel (GameObject)]", One(o, "TricksManager.panels"));
        Assert.Equal("[TricksScreen (GameObject)]", One(o, "TricksManager.screens"));
        Assert.Equal("[TricksTimer (GameObject)]", One(o, "TricksManager.screenTimers"));
        Assert.EndsWith("TricksModeOn]", One(o, "AvatarController.animPool.triggers"));
        Assert.Equal(Got(o, Dist)[0], Got(o, Dist)[1]);
        Assert.Contains("QTETimerText: 00:19", o);
        Assert.Contains("TricksTimer: 00:19", o);
    }

    [Fact]
    public void TheShownTrickScoresTheComboAWrongShapeNothingAndTheTimerEndResumesTheRun()
    {
        string o = Run(HostRun.NewSave(), Zone(None, new[] { "get " + Score }.Concat(Draw(Crochet)).Concat(new[] { "get " + Total, "get " + Trick })
            .Concat(Draw(Jongle)).Concat(new[] { "get " + Total, "get " + Screen, "show", "wait 1", "get " + Tuto, "get " + Trick, "get " + Screen })
            .Concat(Draw(Genou)).Concat(new[] { "get " + Total, "wait 16", "get " + Active, "get " + Score, "wait 3.5", "get " + Speed, "get " + Dist,
            "get QteGUIManager.floatingImage.transform.localScale", "wait 1", "get " + Dist }).ToArray()));
        Assert.Equal(new[] { 0, 5, 15 }, Ints(o, Total));
        Assert.Equal(new[] { "Jongle (TrickData)", "Genou (TrickData)" }, Got(o, Trick));
        // The check, then the screen's own material again while the next trick is shown.
        Assert.Equal(new[] { "tricks_check (Material)", "(Material)" }, Got(o, Screen));
        Assert.Contains("nameToDisplay: Jongle !", o);
        Assert.Contains("scoreText: x5", o);
        // The first success ends the tutorial.
        Assert.Equal("False", One(o, Tuto));
        Assert.Equal("False", One(o, Active));
        int[] score = Ints(o, Score);
        Assert.Equal(score[0] + 15, score[1]);
        Assert.Equal("20", One(o, Speed));
        Assert.True(int.Parse(Got(o, Dist)[1]) > int.Parse(Got(o, Dist)[0]) + 10);
        // The timer's pulsing image shrank away with it.
        Assert.Equal("(0.0, 0.0, 0.0)", One(o, "QteGUIManager.floatingImage.transform.localScale"));
    }

    [Fact]
    public void FourTricksInAZoneGiveTheBallMultiplyBonus()
    {
        // After the knee (middle) comes the head (top) or a bottom trick: of the three drawn one counts, the next two
        // fall in the result's pause.
        string o = Run(HostRun.NewSave(), Zone(None, Draw(Jongle).Concat(new[] { "get " + Total, "wait 1.5" }).Concat(Draw(Genou))
            .Concat(new[] { "get " + Total, "wait 1.5" }).Concat(Draw(Tete, Crochet, Jongle)).Concat(new[] { "get " + Total, "wait 1.5" }).Concat(Draw(Genou))
            .Concat(new[] { "get " + Total, "get " + Score, "get ScoreManager.multiplyFactor", "wait 9.4", "get " + Score,
            "get ScoreManager.multiplyFactor", "wait 6", "get ScoreManager.multiplyFactor" }).ToArray()));
        Assert.Equal(new[] { 5, 15, 30, 50 }, Ints(o, Total));
        int[] score = Ints(o, Score);
        Assert.Equal(score[0] + 50, score[1]);
        Assert.Equal(new[] { "1", "1", "2" }, Got(o, "ScoreManager.multiplyFactor"));
    }

    [Fact]
    public void TheTutorialShowsInTheFirstZoneOnly()
    {
        string save = HostRun.NewSave();
        string o = Run(save, Zone(None, "get " + Tuto, "get TutoTricksGUIManager.arrow.activeSelf", "wait 21.5", "get " + Tuto));
        // Shown until the zone ends (here without a success), then saved as met.
        Assert.Equal(new[] { "True", "False" }, Got(o, Tuto));
        Assert.Equal("True", One(o, "TutoTricksGUIManager.arrow.activeSelf"));
        Assert.Contains("\"hasMetTricksZone\": true", File.ReadAllText(Path.Combine(save, "products.txt")));
        o = Run(save, Zone(None, "get " + Active, "get " + Tuto, "get " + Trick));
        Assert.Equal("True", One(o, Active));
        Assert.Equal("False", One(o, Tuto));
        Assert.Contains(One(o, Trick), new[] { "Crochet (TrickData)", "Jongle (TrickData)" });
    }

    [Fact]
    public void TheShopsPackAddsItsTricksAndTheTricksTimeAndTheCharacterLengthenTheZone()
    {
        string save = Menu.Quiet(100, 0);
        // Bought with gold in the shop (the confirm box applies a coin purchase only with the inspector's ShopForTest).
        string o = Run(save, Zone(new[] { "wait 1", "set DataManager.ShopForTest true", "call MainMenuManager.OnShopButtonPressed",
            "call MainMenuManager.OnBuyItem_3_Pressed", "call MainMenuManager.OnConfirmDialogBox", "wait 0.5", "call MainMenuManager.OnPressTab_4",
            "call MainMenuManager.OnBuyPack_Divers_Pressed 0", "call MainMenuManager.OnConfirmDialogBox", "wait 0.5",
            "get DataManager.getPlayerDataManager.playerData.currentMoney", "set DataManager.chosen_CharacterData @Data/Characters/Striker3" },
            "get TricksManager.totalBotTricks", "get TricksManager.totalMidTricks", "get TricksManager.totalTopTricks",
            "get TricksManager.durationWithBonuses", "wait 0.5", "show"));
        Assert.Equal("20", One(o, "DataManager.getPlayerDataManager.playerData.currentMoney"));
        Assert.Equal("[Crochet (TrickData), Jongle (TrickData), Roulette (TrickData)]", One(o, "TricksManager.totalBotTricks"));
        Assert.Equal("[Genou (TrickData), Talon (TrickData)]", One(o, "TricksManager.totalMidTricks"));
        Assert.Equal("[Tete (TrickData), Epaule (TrickData)]", One(o, "TricksManager.totalTopTricks"));
        // 20 s + 20 % (tricks time) + 20 % of that (the character's bonus).
        Assert.Equal("28.8", One(o, "TricksManager.durationWithBonuses"));
        Assert.Contains("QTETimerText: 00:28", o);
    }

    [Fact]
    public void TheUniqueTrickComesAfterAHeadTrickLateInTheZoneDoublesTheTotalAndEndsTheZone()
    {
        // Striker 1's unique trick is the bicycle kick; it is due from 60 % of the zone's 20 s, after a top trick.
        string o = Run(HostRun.NewSave(), Zone(None, Draw(Jongle).Concat(new[] { "wait 10.4" }).Concat(Draw(Genou)).Concat(new[] { "wait 1", "get " + Trick })
            .Concat(Draw(Tete)).Concat(new[] { "wait 1", "get " + Trick }).Concat(Draw(Genou)).Concat(new[] { "get " + Total }).Concat(Draw(Bicyclette))
            .Concat(new[] { "get " + Total, "get " + Score, "wait 1", "get " + Active, "wait 1", "get " + Active, "get " + Score }).ToArray()));
        Assert.Equal(new[] { "Tete (TrickData)", "Bicyclette (TrickData)" }, Got(o, Trick));
        // (5 + 10 + 15 + 20) × 2; the V of the knee does not pass for the bicycle kick's W.
        Assert.Equal(new[] { 30, 100 }, Ints(o, Total));
        Assert.Equal(new[] { "True", "False" }, Got(o, Active));
        int[] score = Ints(o, Score);
        Assert.Equal(score[0] + 100, score[1]);
    }

    [Fact]
    public void TheCelebrationAfterATricksZoneRunsItsWholeTimeAndChecksTheGestures()
    {
        // District0-3's three bonuses, picked up in the zone, bring the last lane: its 30 s sign shows 15 to 17 s after the zone began.
        string[] end = { "set QteManager.duration 30", "call AvatarBonusManager.PicksUpBonus @Data/PowerUps/Shield",
            "call AvatarBonusManager.PicksUpBonus @Data/PowerUps/Magnet", "call AvatarBonusManager.PicksUpBonus @Data/PowerUps/Shield" };
        // The unique trick, due at once, ends the zone in 8 s: the zone's 20 s timer does not cut the sign short.
        string o = Run(HostRun.NewSave(), Celebration(end.Prepend("set TricksManager.percentOfTimeForSpecialTrick 0").Concat(new[] { Jongle, Genou, Tete }
            .SelectMany(s => Draw(s).Append("wait 1.5"))).Concat(Draw(Bicyclette)).Concat(new[] { "get " + Total, "wait 14", "get " + Sign, "wait 4", "get " + Sign })));
        Assert.Equal(new[] { 100 }, Ints(o, Total));
        Assert.Equal(new[] { "True", "True" }, Got(o, Sign));
        // After a zone that ran out of time, the sign's drawing is checked.
        o = Run(HostRun.NewSave(), Celebration(end.Concat(new[] { "wait 33", "get " + Sign, "get GestureRecognitionManager.ChecksGesture" })));
        Assert.Equal(new[] { "True", "True" }, Got(o, Sign).Concat(Got(o, "GestureRecognitionManager.ChecksGesture")).ToArray());
    }
}
