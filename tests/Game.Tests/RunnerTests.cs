using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The run (issue 8): a story level started from the main menu, played in the Runner scene.</summary>
public class RunnerTests
{
    // The level set as the Map sets it, the Runner scene loaded, the banner shown.
    static string[] Level(string level, string district, params string[] more)
    {
        // The tricks zone (issue 10's own tests) is taken off the track: it holds the runner for its whole timer.
        // The tutorial's zone has no third straight lane.
        return new[] { "wait 2", "call DataManager.SetNewLevelToRun @Data/Levels/" + level + " @Data/Districts/" + district,
            level == "District0-0" ? "# no tricks zone" : Zone + "straightLanes.2.laneName Straight_01",
            "call LevelLoader.LoadScene Runner", "wait 5" }.Concat(more).ToArray();
    }

    static string Run(params string[] commands) { return HostRun.RunScene(HostRun.NewSave(), "MainMenu", commands); }

    // God mode (the inspector's test flag) and no bonus on the track (a special gameplay one waits for a tap).
    const string God = "set DataManager.GodModeOn true", NoBonus = "set DataManager.GetCurrentLevelData.bonusPopChance 0";
    const string Lane = "RunnerController.Spline.name", Pos = "RunnerController.transform.position", Dead = "AvatarController.IsDead",
        Dist = "DistanceManager.GetCurrentDistance", Score = "ScoreManager.GetCurrentScore", Scale = "Time.timeScale",
        Slide = "AvatarSlides.IsSliding", Height = "AvatarJumps.capsuleCollider.height", Stop = "AvatarController.MoveStop",
        Over = "GameOverGUIManager.gameOverPanel.activeSelf", Bonus = "AvatarBonusManager.PicksUpBonus @Data/PowerUps/";

    // The values printed by `get KEY`, in order.
    static string[] Got(string output, string key)
    {
        return Regex.Matches(output, "^" + Regex.Escape(key) + " = (.*)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value.Trim()).ToArray();
    }
    static string One(string output, string key) { return Got(output, key)[0]; }
    static float Num(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }
    static float[] Vec(string s) { return s.Trim('(', ')').Split(',').Select(Num).ToArray(); }

    [Fact]
    public void LoadingBuildsTheFirstLanesThenTheBannerShowsTheObjectives()
    {
        string o = Run("wait 2", "call DataManager.SetNewLevelToRun @Data/Levels/District0-1 @Data/Districts/District0",
            "call LevelLoader.LoadScene Runner", "wait 1", "get LevelLoader.IsLoading", "get RunnerController.initDone",
            "wait 2.8", "get LevelLoader.IsLoading", "get LevelLoader.mCamera.gameObject.activeSelf", "get RunnerController.Spline.transform.parent.name",
            "key Return", "get RunnerController.startRun", "wait 1.2", "show",
            "key Return", "get RunnerController.startRun");
        Assert.Equal(new[] { "True", "False", "False" }, Got(o, "LevelLoader.IsLoading").Concat(Got(o, "RunnerController.initDone")).ToArray());
        Assert.Equal("False", One(o, "LevelLoader.mCamera.gameObject.activeSelf"));
        Assert.Equal("FirstLane", One(o, "RunnerController.Spline.transform.parent.name"));
        // Return is refused until the objectives banner is over.
        Assert.Equal(new[] { "False", "True" }, Got(o, "RunnerController.startRun"));
        Assert.Contains("blocMidObjectiveText: Ramasse 50 ballons", o);
        Assert.Contains("ToReach2: 200", o);
    }

    [Fact]
    public void StartingRunsAlongTheSplineAndEachCheckpointSpawnsTheNextSection()
    {
        string o = Run(Level("District0-1", "District0", God, NoBonus, "key Return", "wait 2",
            "get " + Dist, "get " + Score, "wait 1.9",
            "get LDChecker.oldSplineLDData.laneData.laneType", "get LDChecker.currentSplineLDData.laneData.laneType",
            "get LDChecker.currentGlobalLaneRotation", "get RunnerController.transform.forward", "wait 31", "get " + Dist,
            "get RunnerController.Speed"));
        Assert.InRange(Num(One(o, Dist)), 35, 45);
        Assert.True(Num(One(o, Score)) >= 3);
        // After the first lane comes a curve (never a straight), then a straight.
        Assert.Contains(One(o, "LDChecker.oldSplineLDData.laneData.laneType"), new[] { "LEFT_CURVE", "RIGHT_CURVE", "T_CURVE" });
        Assert.Equal("STRAIGHT", One(o, "LDChecker.currentSplineLDData.laneData.laneType"));
        int turn = int.Parse(One(o, "LDChecker.currentGlobalLaneRotation"));
        Assert.Contains(turn, new[] { -90, 90 });
        Assert.Equal(turn / 90f, Vec(One(o, "RunnerController.transform.forward"))[0], 1);
        Assert.InRange(Num(Got(o, Dist)[1]), 650, 760);
        Assert.Equal("20", One(o, "RunnerController.Speed"));
    }

    [Fact]
    public void ATCurveTurnsTheWayOfTheBranchTheRunnerIsOn()
    {
        // Four runs; the first curve is random: in a T's stem a swipe right takes the right branch.
        var attempt = new[] { "key Return", "wait 3.1", "get LDChecker.currentSplineLDData.laneData.laneType", "swipe right",
            "get " + Lane, "wait 2", "get LDChecker.currentGlobalLaneRotation", "call LevelLoader.LoadScene Runner", "wait 5" };
        string o = Run(Level("District0-1", "District0", Enumerable.Repeat(attempt, 4).SelectMany(a => a).Prepend(NoBonus).Prepend(God).ToArray()));
        string[] types = Got(o, "LDChecker.currentSplineLDData.laneData.laneType"), turns = Got(o, "LDChecker.currentGlobalLaneRotation");
        string[] lanes = Got(o, Lane);
        Assert.Equal(4, turns.Length);
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(types[i] == "LEFT_CURVE" ? "-90" : "90", turns[i]);
            if (types[i] == "T_CURVE") Assert.Equal("BR", lanes[i]);
        }
    }

    [Fact]
    public void KeptInTheLeftLaneTheRunGoesOnPastEachLeftCurvesEnd()
    {
        // At LeftCurve_02's end the avatar in the left lane could enter the curve's checker a second time: the
        // track was then built a section too far and the run stopped at the end of the next one. Every curve is
        // made a left one (the T and right curves' slots too); four runs of a minute.
        var run = new[] { "call LevelLoader.LoadScene Runner", "wait 5", "key Return", "wait 0.3", "swipe left", "wait 60",
            "get RunnerController.Speed", "get " + Dist };
        string o = Run(Track("District0-1", Curves("LeftCurve_01", "rightCurveLanes.0").Concat(Curves("LeftCurve_02", "rightCurveLanes.1", "tCurveLanes.0")).ToArray())
            .Concat(Enumerable.Repeat(run, 4).SelectMany(r => r)).ToArray());
        Assert.DoesNotContain("0", Got(o, "RunnerController.Speed"));
        Assert.All(Got(o, Dist), d => Assert.True(Num(d) > 1100, d));
    }

    // The level set as the Map sets it, in god mode, with no bonus and no tricks zone, then those settings (before its run loads).
    static string[] Track(string level, params string[] settings)
    {
        return new[] { "wait 2", "call DataManager.SetNewLevelToRun @Data/Levels/" + level + " @Data/Districts/" + level.Substring(0, 9), God, NoBonus,
            Zone + "straightLanes.2.laneName Straight_01" }.Concat(settings).ToArray();
    }
    const string Zone = "set DataManager.GetCurrentLevelData.zoneData.";
    // The zone's curve slots of those names made that curve.
    static string[] Curves(string curve, params string[] slots) { return slots.Select(c => Zone + c + ".laneName " + curve).ToArray(); }

    // Per try, a new run of that track, then at that time and that many frames the swipe, its lane, and 6 s later the speed
    // (0: the run stopped for good).
    static string AtTheFirstCurve(string[] track, float at, string swipe, params int[] frames)
    {
        return Run(track.Concat(frames.SelectMany(f => new[] { "call LevelLoader.LoadScene Runner", "wait 5", "key Return",
            "wait " + (at + f / 30f).ToString(System.Globalization.CultureInfo.InvariantCulture), "swipe " + swipe, "get " + Lane, "wait 6", "get RunnerController.Speed" }))
            .ToArray());
    }
    // Haussmann's curves all LeftCurve_01: the first one, after the first lane, ends 17 frames after 3 s of run.
    static readonly string[] HaussmannCurves = Track("District0-1", Curves("LeftCurve_01", "leftCurveLanes.1", "rightCurveLanes.0", "rightCurveLanes.1", "tCurveLanes.0"));

    [Fact]
    public void ALaneSwitchInTheFrameACurveEndsOntoTheNextStraightGoesOn()
    {
        // The swipe lands from just before the curve's end (no lane there to switch to) to just after it; in the frame the curve's
        // lane ends the switch puts the avatar on the next straight's lane, and there is then nothing left to hand over.
        string o = AtTheFirstCurve(HaussmannCurves, 3, "left", 11, 12, 13, 14, 15, 16, 17);
        Assert.Equal(new[] { "C", "L" }, Got(o, Lane).Distinct());
        Assert.All(Got(o, "RunnerController.Speed"), s => Assert.Equal("20", s));
    }

    [Fact]
    public void AJumpOverAStraightsCheckerStillBuildsTheNextSection()
    {
        // Jumps whose top is over the checker 10 m into the straight after the curve.
        string o = AtTheFirstCurve(HaussmannCurves, 3, "up", 17, 20, 23);
        Assert.All(Got(o, "RunnerController.Speed"), s => Assert.Equal("20", s));
    }

    [Fact]
    public void ALaneSwitchAtACurvesStartDoesNotTakeTheRunnerOutOfItsCheckerAndBackIn()
    {
        // At 30.5 m/s, a switch to the outer lane as Montmartre's right curve starts leaves the avatar ahead of its lane point: on
        // the curve's last frame it passed the far side of a checker that reached past the lanes' ends, and the step back at the
        // end took it in again, so the track was built a section too far.
        string o = AtTheFirstCurve(Track("District1-1", Curves("RightCurve_01", "leftCurveLanes.0", "tCurveLanes.0").Append("set DataManager.runnerData.Speed 30.5").ToArray()),
            60 / 30.5f - 4 / 30f, "left", 1, 2);
        Assert.Equal(new[] { "L", "L" }, Got(o, Lane));
        Assert.All(Got(o, "RunnerController.Speed"), s => Assert.Equal("30.5", s));
    }

    [Fact]
    public void SwipesChangeLaneJumpAndSlide()
    {
        string o = Run(Level("District0-1", "District0", God, NoBonus, "key Return", "wait 0.3",
            "swipe left", "get " + Lane, "swipe left", "get " + Lane,
            "swipe right", "swipe right", "get " + Lane, "swipe left", "get " + Lane,
            // the parked car in the right lane blocks the move
            "wait 0.6", "swipe right", "get " + Lane, "get AvatarController.animPool.triggers",
            "swipe up", "get " + Pos, "wait 0.8", "get " + Pos,
            // a swipe down in the air lands at once into a slide, a second one makes the slide longer than its 1.25 s
            "swipe up", "wait 0.1", "swipe down", "get " + Height, "wait 0.3", "get " + Pos,
            "swipe down", "wait 0.9", "get " + Slide, "wait 0.6", "get " + Slide, "get " + Height));
        Assert.Equal(new[] { "L", "L", "R", "C", "C" }, Got(o, Lane));
        Assert.EndsWith("R-switch_impossible]", One(o, "AvatarController.animPool.triggers"));
        float[] y = Got(o, Pos).Select(p => Vec(p)[1]).ToArray();
        Assert.True(y[0] > 1 && y[1] < 0.3f && y[2] < 0.5f, string.Join(" ", y));
        Assert.Equal(new[] { "0.8", "1.8" }, Got(o, Height));
        Assert.Equal(new[] { "True", "False" }, Got(o, Slide));
    }

    [Fact]
    public void BallsAndBonusesArePickedUp()
    {
        // The shield skill bought up to its third level (+60 %).
        string save = HostRun.NewSave();
        File.WriteAllText(Path.Combine(save, "products.txt"), "{\"shopProductLevel7\":2}");
        string o = HostRun.RunScene(save, "MainMenu", Level("District0-1", "District0", God, NoBonus, "key Return", "wait 2.5", "get " + Score,
            "get ScoreGUIManager.ballsPool.prefabPools.0.despawned.Count",
            "call " + Bonus + "Shield", "get AvatarController.isShielded", "wait 0.6", "show",
            "call " + Bonus + "TimeSlow", "get " + Scale, "get RunnerController.SwitchLaneSpeed", "wait 1", "get AvatarController.isShielded",
            "get " + Scale, "wait 32", "get " + Scale, "get RunnerController.SwitchLaneSpeed",
            "call " + Bonus + "GoldenBall", "get ScoreManager.GetCurrentGoldenBallsScore",
            "get AvatarPowerUpManager.CurrentPowerUp"));
        Assert.True(int.Parse(One(o, Score)) >= 4);
        Assert.NotEqual("0", One(o, "ScoreGUIManager.ballsPool.prefabPools.0.despawned.Count"));
        // The shield lasts 8 s + 60 %; the next pick-up replaces it.
        Assert.Contains("bonusTimerText: 00:13", o);
        Assert.Equal(new[] { "True", "False" }, Got(o, "AvatarController.isShielded"));
        // Slow time: a quarter speed for 8 s of game time (32 s of frames here), lanes switched four times faster.
        Assert.Equal(new[] { "0.25", "0.25", "1" }, Got(o, Scale));
        Assert.Equal(new[] { "60", "15" }, Got(o, "RunnerController.SwitchLaneSpeed"));
        Assert.Equal("1", One(o, "ScoreManager.GetCurrentGoldenBallsScore"));
        Assert.Equal("null", One(o, "AvatarPowerUpManager.CurrentPowerUp"));
    }

    [Fact]
    public void AnObstacleStopsTheRunHurtsThePlayerAndShowsTheGameOver()
    {
        string save = HostRun.NewSave();
        string o = HostRun.RunScene(save, "MainMenu", Level("District0-1", "District0", NoBonus, "key Return", "wait 40",
            "get " + Dead, "get RunnerController.Speed", "get DataManager.chosen_CharacterData.playerCharacterData.playable",
            "get LocalNotifications.planned.Keys", "get " + Over));
        Assert.Equal("True", One(o, Dead));
        Assert.Equal("0", One(o, "RunnerController.Speed"));
        Assert.Equal("False", One(o, "DataManager.chosen_CharacterData.playerCharacterData.playable"));
        Assert.Contains("0", One(o, "LocalNotifications.planned.Keys").Trim('[', ']').Split(", "));
        Assert.Equal("True", One(o, Over));
        string saved = File.ReadAllText(Directory.GetFiles(save, "products.txt", SearchOption.AllDirectories)[0]);
        Assert.Contains("\"player0Hurt\": true", saved);
        Assert.Contains("player0HurtDate", saved);
    }

    [Fact]
    public void TheSecondRefereeCardSendsThePlayerOffAShieldPassesObstaclesAndAContinueComesBackAndJumps()
    {
        string o = Run(Level("District0-1", "District0", NoBonus, "key Return", "wait 0.5",
            "call AvatarController.SetRunningFault Untagged", "call AvatarController.SetRunningFault Untagged", "get ArbitreTrigger.carton.sprite",
            "get " + Stop, "wait 1.1", "call AvatarController.SetRunningFault Untagged", "get ArbitreTrigger.carton.sprite",
            "get " + Stop, "wait 2", "get " + Dead, "get RunnerController.Speed",
            "call LevelLoader.LoadScene Runner", "wait 5", "key Return", "call AvatarRunBonusManager.ActivateNewRunBonus 0 CONTINUE false",
            "wait 1", "call " + Bonus + "Invulnerability", "wait 7", "get " + Dead, "get " + Dist,
            // a hit with a continue in hand: back on the track after 4.5 s, waiting for a tap
            "call AvatarController.StopsRunningAndMeetObstacle ObstacleFallForward", "get " + Dead, "wait 5", "get " + Dead,
            "get AvatarController.AwaitingEffectNeeded", "key Return", "wait 0.5", "get RunnerController.Speed", "swipe up", "get " + Pos));
        // A card in the cooldown second does not count.
        Assert.Equal(new[] { "carton_jaune (Sprite)", "carton_rouge (Sprite)" }, Got(o, "ArbitreTrigger.carton.sprite"));
        Assert.Equal(new[] { "False", "True" }, Got(o, Stop));
        Assert.Equal(new[] { "True", "False", "True", "False" }, Got(o, Dead));
        Assert.Equal(new[] { "0", "20" }, Got(o, "RunnerController.Speed"));
        Assert.True(Num(One(o, Dist)) > 150);
        Assert.Equal("True", One(o, "AvatarController.AwaitingEffectNeeded"));
        // The hit on flat ground (already at the spline's height) left no fall running that would refuse the jump.
        Assert.True(Vec(One(o, Pos))[1] > 1, One(o, Pos));
    }

    [Fact]
    public void RunBonusesRollEachKilometreAndASuperStartSpendsOne()
    {
        string o = Run(Level("District0-1", "District0", "get DataManager.getPlayerDataManager.playerData.nbSuperStarts",
            "call AvatarRunBonusManager.OnActivate_SuperStart", "call AvatarRunBonusManager.OnActivate_SuperStart",
            "get DataManager.getPlayerDataManager.playerData.nbSuperStarts", God, NoBonus, "key Return", "wait 1.5",
            "get AvatarPowerUpManager.CurrentPowerUp", "get RunnerController.Speed",
            "call AvatarRunBonusManager.ActivateNewRunBonus 0 BALLS_PACK true", "get " + Score, "wait 3.5", "show",
            "wait 9", "get " + Score, "wait 35", "show"));
        Assert.Equal(new[] { "1", "0" }, Got(o, "DataManager.getPlayerDataManager.playerData.nbSuperStarts"));
        Assert.Equal("SuperStart (PowerUpData)", One(o, "AvatarPowerUpManager.CurrentPowerUp"));
        Assert.True(Num(One(o, "RunnerController.Speed")) > 25);
        int[] score = Got(o, Score).Select(int.Parse).ToArray();
        Assert.True(score[1] >= score[0] + 50, string.Join(" ", score));
        Assert.Contains("resultBonus: Paquet de ballons !", o);
        Assert.Contains("distanceStepText: 1 Km !", o);
    }

    [Fact]
    public void ObjectivesAdvanceAndTheLastOneBringsTheLastLane()
    {
        string o = Run(Level("District0-3", "District0", God, NoBonus, "key Return", "wait 1",
            "call " + Bonus + "Shield", "get AvatarObjectivesManager.SendObjectivesResult", "wait 0.5", "show",
            "call " + Bonus + "Magnet", "call " + Bonus + "Shield",
            "get AvatarObjectivesManager.SendObjectivesResult", "get LDChecker.ReachedEndOfLevel", "wait 12",
            "get RunnerController.Spline.transform.parent.name", "get " + Stop, "wait 14",
            "get " + Over));
        Assert.Equal(new[] { "1", "3" }, Got(o, "AvatarObjectivesManager.SendObjectivesResult"));
        Assert.Contains("objectiveStepText: New Goal !", o);
        Assert.Equal("True", One(o, "LDChecker.ReachedEndOfLevel"));
        Assert.Equal("LastLane", One(o, "RunnerController.Spline.transform.parent.name"));
        Assert.Equal("True", One(o, Stop));
        Assert.Equal("True", One(o, Over));
        Assert.Contains("PlayGameServices: achievement unlocked ach_run_start_1", o);
        Assert.Contains("PlayGameServices: achievement unlocked ach_run_district_1_1", o);
    }

    [Fact]
    public void PauseStopsTimeTweensAndWaitsUntilResumed()
    {
        string o = Run(Level("District0-1", "District0", "key Return", "wait 0.5", "swipe down", "key Escape",
            "get " + Scale, "get " + Pos, "get ScoreGUIManager.pausePanel.activeSelf", "wait 3",
            "get " + Pos, "get " + Slide, "key Escape", "get " + Scale, "wait 1.5",
            "get " + Slide, "call " + Bonus + "TimeSlow",
            "call ScoreGUIManager.OnPauseButton_Pressed", "call ScoreGUIManager.OnResumeButton_Pressed", "get " + Scale));
        Assert.Equal(new[] { "0", "1", "0.25" }, Got(o, Scale));
        string[] at = Got(o, Pos);
        Assert.Equal(at[0], at[1]);
        Assert.Equal("True", One(o, "ScoreGUIManager.pausePanel.activeSelf"));
        Assert.Equal(new[] { "True", "False" }, Got(o, Slide));
    }

    [Fact]
    public void TheTutorialWaitsForEachPromptedSwipe()
    {
        // Swiped late enough that the LEFT prompt's delayed stop would land just as the RIGHT one shows.
        string o = Run(Level("District0-0", "District0", "key Return", "wait 2.4", "get " + Stop, "get " + Scale,
            "get TutoGUIManager.CurrentTutoDirection", "swipe right", "get " + Scale, "get " + Lane,
            "swipe left", "get " + Scale, "wait 2", "get " + Lane, "swipe right", "wait 1",
            "get " + Lane, "swipe up", "wait 1.5", "swipe down", "wait 1.7", "get TutoGUIManager.CurrentTutoDirection",
            "show", "key Return", "wait 1", "get " + Stop, "get " + Scale, "get " + Dead));
        Assert.Equal(new[] { "True", "False" }, Got(o, Stop));
        // A swipe the wrong way leaves the game slowed on the prompt.
        Assert.Equal(new[] { "0.01", "0.01", "1", "1" }, Got(o, Scale));
        Assert.Equal(new[] { "C", "L", "C" }, Got(o, Lane));
        Assert.Equal(new[] { "LEFT", "NONE" }, Got(o, "TutoGUIManager.CurrentTutoDirection"));
        Assert.Contains("textToDisplay: Bravo ! A toi d'esquiver, sauter et glisser.", o);
        Assert.Equal("False", One(o, Dead));
    }

    [Fact]
    public void TheSwipeHintShowsAboutThreeSecondsWhileTheGameWaitsSlowed()
    {
        // The hint plays once (3 s) while the game waits slowed for the swipe.
        string o = Run(Level("District0-0", "District0", "key Return", "wait 2.4", "get TutoGUIManager.tutoGUI.activeSelf", "wait 3",
            "get TutoGUIManager.tutoGUI.activeSelf", "get " + Scale));
        Assert.Equal(new[] { "True", "False" }, Got(o, "TutoGUIManager.tutoGUI.activeSelf"));
        Assert.Equal("0.01", One(o, Scale));
    }

    [Fact]
    public void ARandomRunBonusAfterAnotherFloatsItsOwnIcon()
    {
        // A second kilometre's bonus (X) replaces the first: the floating copy that its stop hid shows again, with the bonus's icon.
        string o = Run(Level("District0-1", "District0", God, NoBonus, "set DataManager.runBonuses.0.dropChance 100", "key Return", "wait 1",
            "key X", "wait 4", "key X", "wait 6", "get BonusRunGUIManager.bonusBg_floating.gameObject.activeSelf", "get BonusRunGUIManager.bonusIcon_floating.sprite"));
        Assert.Equal("True", One(o, "BonusRunGUIManager.bonusBg_floating.gameObject.activeSelf"));
        Assert.Equal("runbonus_ballmultiply (Sprite)", One(o, "BonusRunGUIManager.bonusIcon_floating.sprite"));
    }

    [Fact]
    public void AKilometreRollPastEveryDropChanceKeepsTheRunningBonus()
    {
        // No run bonus left to drop: the roll of the next kilometre picks none.
        string o = Run(Level("District0-1", "District0", Enumerable.Range(0, 6).Select(i => "set DataManager.runBonuses." + i + ".dropChance 0")
            .Concat(new[] { God, NoBonus, "key Return", "call AvatarRunBonusManager.ActivateNewRunBonus 0 BALL_MULTIPLY false", "wait 3",
                "call AvatarRunBonusManager.OnNewKilometerReached", "wait 5", "get ScoreManager.multiplyFactor" }).ToArray()));
        Assert.Equal("2", One(o, "ScoreManager.multiplyFactor"));
    }

    [Fact]
    public void AChosenCharacterWithoutGabaritStillLoadsTheRun()
    {
        string o = Run("wait 2", "call DataManager.SetNewLevelToRun @Data/Levels/District0-1 @Data/Districts/District0",
            "set DataManager.chosen_CharacterData.gabarit null", "call LevelLoader.LoadScene Runner", "wait 5", "get AvatarController.Speed");
        Assert.Equal("20", One(o, "AvatarController.Speed"));
    }

    [Fact]
    public void AnObjectiveReachedWithNoScoreHudStillAdvances()
    {
        string o = Run(Level("District0-3", "District0", God, NoBonus, "set AvatarObjectivesManager.scoreHud null", "key Return", "wait 1",
            "call " + Bonus + "Shield", "call " + Bonus + "Magnet", "get AvatarObjectivesManager.SendObjectivesResult"));
        Assert.Equal("2", One(o, "AvatarObjectivesManager.SendObjectivesResult"));
    }

    [Fact]
    public void AZoneOfOneStraightSectionWithOneObstaclePatternBuildsStraightAfterStraight()
    {
        // Haussmann's straights all Straight_01, their patterns all Dodge_01; four runs of 40 s, where a straight often follows one.
        var run = new[] { "call LevelLoader.LoadScene Runner", "wait 5", "key Return", "wait 40", "get RunnerController.Speed" };
        string o = Run(Track("District0-1", new[] { Zone + "straightLanes.1.laneName Straight_01" }
            .Concat(Enumerable.Range(1, 4).SelectMany(i => new[] { 0, 1 }.Select(l => Zone + "straightLanes." + l + ".obstaclePatterns." + i + ".patternName Dodge_01")))
            .Concat(Enumerable.Repeat(run, 4).SelectMany(r => r)).ToArray()));
        Assert.Equal(new[] { "20", "20", "20", "20" }, Got(o, "RunnerController.Speed"));
    }
}
