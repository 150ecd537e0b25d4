using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The run (issue 8): a story level started from the main menu, played in the Runner scene.</summary>
public class RunnerTests
{
    /// <summary>The level set as the Map sets it, the Runner scene loaded, the banner shown.</summary>
    static string[] Level(string level, string district, params string[] more)
    {
        return new[] { "wait 2", "call DataManager.SetNewLevelToRun @Data/Levels/" + level + " @Data/Districts/" + district,
            "call LevelLoader.LoadScene Runner", "wait 5" }.Concat(more).ToArray();
    }

    static string Run(params string[] commands) { return HostRun.RunScene(HostRun.NewSave(), "MainMenu", commands); }

    /// <summary>God mode (the inspector's test flag) and no bonuses on the track, for long runs.</summary>
    const string God = "set DataManager.GodModeOn true", NoBonus = "set DataManager.GetCurrentLevelData.bonusPopChance 0";

    /// <summary>The values printed by `get KEY`, in order.</summary>
    static string[] Got(string output, string key)
    {
        return Regex.Matches(output, "^" + Regex.Escape(key) + " = (.*)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value.Trim()).ToArray();
    }
    static float Num(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }
    static float[] Vec(string s) { return s.Trim('(', ')').Split(',').Select(Num).ToArray(); }

    [Fact]
    public void LoadingBuildsTheFirstLanesThenTheBannerShowsTheObjectives()
    {
        string o = Run("wait 2", "call DataManager.SetNewLevelToRun @Data/Levels/District0-1 @Data/Districts/District0",
            "call LevelLoader.LoadScene Runner", "wait 1", "get LevelLoader.IsLoading", "get RunnerController.initDone",
            "wait 2.8", "get LevelLoader.IsLoading", "get LevelLoader.mCamera.gameObject.activeSelf", "get RunnerController.Spline.transform.parent.name",
            "get LDChecker.currentSplineLDData.laneData.laneType", "key Return", "get RunnerController.startRun", "wait 1.2", "show",
            "key Return", "get RunnerController.startRun");
        Assert.Equal(new[] { "True", "False", "False" }, Got(o, "LevelLoader.IsLoading").Concat(Got(o, "RunnerController.initDone")).ToArray());
        Assert.Equal("False", Got(o, "LevelLoader.mCamera.gameObject.activeSelf")[0]);
        Assert.Equal("FirstLane", Got(o, "RunnerController.Spline.transform.parent.name")[0]);
        Assert.NotEqual("STRAIGHT", Got(o, "LDChecker.currentSplineLDData.laneData.laneType")[0]);
        // Return is refused until the objectives banner is over.
        Assert.Equal(new[] { "False", "True" }, Got(o, "RunnerController.startRun"));
        Assert.Contains("blocMidObjectiveText: Ramasse 50 ballons", o);
        Assert.Contains("ToReach2: 200", o);
    }

    [Fact]
    public void StartingRunsAlongTheSplineAndEachCheckpointSpawnsTheNextSection()
    {
        string o = Run(Level("District0-1", "District0", God, NoBonus, "key Return", "wait 2",
            "get DistanceManager.GetCurrentDistance", "get ScoreManager.GetCurrentScore", "wait 1.9",
            "get LDChecker.oldSplineLDData.laneData.laneType", "get LDChecker.currentSplineLDData.laneData.laneType",
            "get LDChecker.currentGlobalLaneRotation", "get RunnerController.transform.forward", "wait 31", "get DistanceManager.GetCurrentDistance",
            "get RunnerController.Speed", "show"));
        Assert.InRange(Num(Got(o, "DistanceManager.GetCurrentDistance")[0]), 35, 45);
        Assert.True(Num(Got(o, "ScoreManager.GetCurrentScore")[0]) >= 3);
        // After the first lane comes a curve (never a straight), then a straight.
        Assert.Contains(Got(o, "LDChecker.oldSplineLDData.laneData.laneType")[0], new[] { "LEFT_CURVE", "RIGHT_CURVE", "T_CURVE" });
        Assert.Equal("STRAIGHT", Got(o, "LDChecker.currentSplineLDData.laneData.laneType")[0]);
        int turn = int.Parse(Got(o, "LDChecker.currentGlobalLaneRotation")[0]);
        Assert.Contains(turn, new[] { -90, 90 });
        Assert.Equal(turn / 90f, Vec(Got(o, "RunnerController.transform.forward")[0])[0], 1);
        Assert.InRange(Num(Got(o, "DistanceManager.GetCurrentDistance")[1]), 650, 760);
        Assert.Equal("20", Got(o, "RunnerController.Speed")[0]);
    }

    [Fact]
    public void ATCurveTurnsTheWayOfTheBranchTheRunnerIsOn()
    {
        // Four runs; the first curve is random: in a T's stem a swipe right takes the right branch.
        var attempt = new[] { "key Return", "wait 3.1", "get LDChecker.currentSplineLDData.laneData.laneType", "swipe right",
            "get RunnerController.Spline.name", "wait 2", "get LDChecker.currentGlobalLaneRotation", "call LevelLoader.LoadScene Runner", "wait 5" };
        string o = Run(Level("District0-1", "District0", Enumerable.Repeat(attempt, 4).SelectMany(a => a).Prepend(NoBonus).Prepend(God).ToArray()));
        string[] types = Got(o, "LDChecker.currentSplineLDData.laneData.laneType"), turns = Got(o, "LDChecker.currentGlobalLaneRotation");
        string[] lanes = Got(o, "RunnerController.Spline.name");
        Assert.Equal(4, turns.Length);
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(types[i] == "LEFT_CURVE" ? "-90" : "90", turns[i]);
            if (types[i] == "T_CURVE") Assert.Equal("BR", lanes[i]);
        }
    }

    [Fact]
    public void SwipesChangeLaneJumpAndSlide()
    {
        string o = Run(Level("District0-1", "District0", God, NoBonus, "key Return", "wait 0.3",
            "swipe left", "get RunnerController.Spline.name", "swipe left", "get RunnerController.Spline.name",
            "swipe right", "swipe right", "get RunnerController.Spline.name", "swipe left", "get RunnerController.Spline.name",
            // the parked car in the right lane blocks the move
            "wait 0.6", "swipe right", "get RunnerController.Spline.name", "get AvatarController.animPool.triggers",
            "swipe up", "get RunnerController.transform.position", "wait 0.8", "get RunnerController.transform.position",
            // a swipe down in the air lands at once into a slide, a second one makes the slide longer than its 1.25 s
            "swipe up", "wait 0.1", "swipe down", "get AvatarJumps.capsuleCollider.height", "wait 0.3", "get RunnerController.transform.position",
            "swipe down", "wait 0.9", "get AvatarSlides.IsSliding", "wait 0.6", "get AvatarSlides.IsSliding", "get AvatarJumps.capsuleCollider.height"));
        Assert.Equal(new[] { "L", "L", "R", "C", "C" }, Got(o, "RunnerController.Spline.name"));
        Assert.EndsWith("R-switch_impossible]", Got(o, "AvatarController.animPool.triggers")[0]);
        float[] y = Got(o, "RunnerController.transform.position").Select(p => Vec(p)[1]).ToArray();
        Assert.True(y[0] > 1 && y[1] < 0.3f && y[2] < 0.5f, string.Join(" ", y));
        Assert.Equal(new[] { "0.8", "1.8" }, Got(o, "AvatarJumps.capsuleCollider.height"));
        Assert.Equal(new[] { "True", "False" }, Got(o, "AvatarSlides.IsSliding"));
    }

    [Fact]
    public void BallsAndBonusesArePickedUp()
    {
        string o = Run(Level("District0-1", "District0", God, "key Return", "wait 2.5", "get ScoreManager.GetCurrentScore",
            "get ScoreGUIManager.ballsPool.prefabPools.0.despawned.Count",
            "call AvatarBonusManager.PicksUpBonus @Data/PowerUps/Shield", "get AvatarController.isShielded", "wait 0.6", "show",
            "call AvatarBonusManager.PicksUpBonus @Data/PowerUps/TimeSlow", "get Time.timeScale",
            "get RunnerController.SwitchLaneSpeed", "wait 1", "get AvatarController.isShielded", "get Time.timeScale", "wait 32", "get Time.timeScale", "get RunnerController.SwitchLaneSpeed",
            "call AvatarBonusManager.PicksUpBonus @Data/PowerUps/GoldenBall", "get ScoreManager.GetCurrentGoldenBallsScore",
            "get AvatarPowerUpManager.CurrentPowerUp"));
        Assert.True(int.Parse(Got(o, "ScoreManager.GetCurrentScore")[0]) >= 4);
        Assert.NotEqual("0", Got(o, "ScoreGUIManager.ballsPool.prefabPools.0.despawned.Count")[0]);
        Assert.Contains("goldScoreText: 0", o);
        // The shield lasts its 8 s (no skill level bought); the next pick-up replaces it.
        Assert.Contains("bonusTimerText: 00:08", o);
        Assert.Equal(new[] { "True", "False" }, Got(o, "AvatarController.isShielded"));
        // Slow time: a quarter speed for 8 s of game time (32 s of frames here), lanes switched four times faster.
        Assert.Equal(new[] { "0.25", "0.25", "1" }, Got(o, "Time.timeScale"));
        Assert.Equal(new[] { "60", "15" }, Got(o, "RunnerController.SwitchLaneSpeed"));
        Assert.Equal("1", Got(o, "ScoreManager.GetCurrentGoldenBallsScore")[0]);
        Assert.Equal("null", Got(o, "AvatarPowerUpManager.CurrentPowerUp")[0]);
    }

    [Fact]
    public void AnObstacleStopsTheRunHurtsThePlayerAndShowsTheGameOver()
    {
        string save = HostRun.NewSave();
        string o = HostRun.RunScene(save, "MainMenu", Level("District0-1", "District0", "key Return", "wait 10",
            "get AvatarController.IsDead", "get RunnerController.Speed", "get DataManager.chosen_CharacterData.playerCharacterData.playable",
            "get LocalNotifications.planned.Keys", "get GameOverGUIManager.gameOverPanel.activeSelf"));
        Assert.Equal("True", Got(o, "AvatarController.IsDead")[0]);
        Assert.Equal("0", Got(o, "RunnerController.Speed")[0]);
        Assert.Equal("False", Got(o, "DataManager.chosen_CharacterData.playerCharacterData.playable")[0]);
        Assert.Contains("0", Got(o, "LocalNotifications.planned.Keys")[0].Trim('[', ']').Split(", "));
        Assert.Equal("True", Got(o, "GameOverGUIManager.gameOverPanel.activeSelf")[0]);
        string saved = System.IO.File.ReadAllText(System.IO.Directory.GetFiles(save, "products.txt", System.IO.SearchOption.AllDirectories)[0]);
        Assert.Contains("\"player0Hurt\": true", saved);
        Assert.Contains("player0HurtDate", saved);
    }

    [Fact]
    public void TheSecondRefereeCardSendsThePlayerOffAndAShieldPassesObstacles()
    {
        string o = Run(Level("District0-1", "District0", "key Return", "wait 0.5",
            "call AvatarController.SetRunningFault Untagged", "call AvatarController.SetRunningFault Untagged", "get ArbitreTrigger.carton.sprite",
            "get AvatarController.MoveStop", "wait 1.1", "call AvatarController.SetRunningFault Untagged", "get ArbitreTrigger.carton.sprite",
            "get AvatarController.MoveStop", "wait 2", "get AvatarController.IsDead", "get RunnerController.Speed",
            "call LevelLoader.LoadScene Runner", "wait 5", "key Return", "wait 1",
            "call AvatarBonusManager.PicksUpBonus @Data/PowerUps/Invulnerability", "wait 7", "get AvatarController.IsDead",
            "get DistanceManager.GetCurrentDistance"));
        // A card in the cooldown second does not count.
        Assert.Equal(new[] { "carton_jaune (Sprite)", "carton_rouge (Sprite)" }, Got(o, "ArbitreTrigger.carton.sprite"));
        Assert.Equal(new[] { "False", "True" }, Got(o, "AvatarController.MoveStop"));
        Assert.Equal(new[] { "True", "False" }, Got(o, "AvatarController.IsDead"));
        Assert.Equal("0", Got(o, "RunnerController.Speed")[0]);
        Assert.True(Num(Got(o, "DistanceManager.GetCurrentDistance")[0]) > 150);
    }

    [Fact]
    public void RunBonusesRollEachKilometreAndASuperStartSpendsOne()
    {
        string o = Run(Level("District0-1", "District0", "get DataManager.getPlayerDataManager.playerData.nbSuperStarts",
            "call AvatarRunBonusManager.OnActivate_SuperStart", "call AvatarRunBonusManager.OnActivate_SuperStart",
            "get DataManager.getPlayerDataManager.playerData.nbSuperStarts", God, NoBonus, "key Return", "wait 1.5",
            "get AvatarPowerUpManager.CurrentPowerUp", "get RunnerController.Speed",
            "call AvatarRunBonusManager.ActivateNewRunBonus 0 BALLS_PACK true", "get ScoreManager.GetCurrentScore", "wait 3.5", "show",
            "wait 9", "get ScoreManager.GetCurrentScore", "wait 35", "show", "get AvatarRunBonusManager.IsHavingBonus"));
        Assert.Equal(new[] { "1", "0" }, Got(o, "DataManager.getPlayerDataManager.playerData.nbSuperStarts"));
        Assert.Equal("SuperStart (PowerUpData)", Got(o, "AvatarPowerUpManager.CurrentPowerUp")[0]);
        Assert.True(Num(Got(o, "RunnerController.Speed")[0]) > 25);
        int[] score = Got(o, "ScoreManager.GetCurrentScore").Select(int.Parse).ToArray();
        Assert.True(score[1] >= score[0] + 50, string.Join(" ", score));
        Assert.Contains("resultBonus: Paquet de ballons !", o);
        Assert.Contains("distanceStepText: 1 Km !", o);
        Assert.Equal("True", Got(o, "AvatarRunBonusManager.IsHavingBonus")[0]);
    }

    [Fact]
    public void ObjectivesAdvanceAndTheLastOneBringsTheLastLane()
    {
        string o = Run(Level("District0-3", "District0", God, NoBonus, "key Return", "wait 1",
            "call AvatarBonusManager.PicksUpBonus @Data/PowerUps/Shield", "get AvatarObjectivesManager.SendObjectivesResult", "wait 0.5", "show",
            "call AvatarBonusManager.PicksUpBonus @Data/PowerUps/Magnet", "call AvatarBonusManager.PicksUpBonus @Data/PowerUps/Shield",
            "get AvatarObjectivesManager.SendObjectivesResult", "get LDChecker.ReachedEndOfLevel", "wait 12",
            "get RunnerController.Spline.transform.parent.name", "get AvatarController.MoveStop", "wait 14",
            "get GameOverGUIManager.gameOverPanel.activeSelf"));
        Assert.Equal(new[] { "1", "3" }, Got(o, "AvatarObjectivesManager.SendObjectivesResult"));
        Assert.Contains("objectiveStepText: New Goal !", o);
        Assert.Equal("True", Got(o, "LDChecker.ReachedEndOfLevel")[0]);
        Assert.Equal("LastLane", Got(o, "RunnerController.Spline.transform.parent.name")[0]);
        Assert.Equal("True", Got(o, "AvatarController.MoveStop")[0]);
        Assert.Equal("True", Got(o, "GameOverGUIManager.gameOverPanel.activeSelf")[0]);
        Assert.Contains("PlayGameServices: achievement unlocked ach_run_start_1", o);
        Assert.Contains("PlayGameServices: achievement unlocked ach_run_district_1_1", o);
    }

    [Fact]
    public void PauseStopsTimeTweensAndWaitsUntilResumed()
    {
        string o = Run(Level("District0-1", "District0", "key Return", "wait 0.5", "swipe down", "key Escape",
            "get Time.timeScale", "get RunnerController.transform.position", "get ScoreGUIManager.pausePanel.activeSelf", "wait 3",
            "get RunnerController.transform.position", "get AvatarSlides.IsSliding", "key Escape", "get Time.timeScale", "wait 1.5",
            "get AvatarSlides.IsSliding", "call AvatarBonusManager.PicksUpBonus @Data/PowerUps/TimeSlow",
            "call ScoreGUIManager.OnPauseButton_Pressed", "call ScoreGUIManager.OnResumeButton_Pressed", "get Time.timeScale"));
        Assert.Equal(new[] { "0", "1", "0.25" }, Got(o, "Time.timeScale"));
        string[] at = Got(o, "RunnerController.transform.position");
        Assert.Equal(at[0], at[1]);
        Assert.Equal("True", Got(o, "ScoreGUIManager.pausePanel.activeSelf")[0]);
        Assert.Equal(new[] { "True", "False" }, Got(o, "AvatarSlides.IsSliding"));
    }

    [Fact]
    public void TheTutorialWaitsForEachPromptedSwipe()
    {
        string o = Run(Level("District0-0", "District0", "key Return", "wait 1.2", "get AvatarController.MoveStop", "get Time.timeScale",
            "get TutoGUIManager.CurrentTutoDirection", "swipe right", "get Time.timeScale", "get RunnerController.Spline.name",
            "swipe left", "get Time.timeScale", "wait 2", "get RunnerController.Spline.name", "swipe right", "wait 1",
            "get RunnerController.Spline.name", "swipe up", "wait 1.5", "swipe down", "wait 1.7", "get TutoGUIManager.CurrentTutoDirection",
            "show", "key Return", "wait 1", "get AvatarController.MoveStop", "get Time.timeScale", "get AvatarController.IsDead"));
        Assert.Equal(new[] { "True", "False" }, Got(o, "AvatarController.MoveStop"));
        // A swipe the wrong way leaves the game slowed on the prompt.
        Assert.Equal(new[] { "0.01", "0.01", "1", "1" }, Got(o, "Time.timeScale"));
        Assert.Equal(new[] { "C", "L", "C" }, Got(o, "RunnerController.Spline.name"));
        Assert.Equal(new[] { "LEFT", "NONE" }, Got(o, "TutoGUIManager.CurrentTutoDirection"));
        Assert.Contains("textToDisplay: Bravo ! A toi d'esquiver, sauter et glisser.", o);
        Assert.Equal("False", Got(o, "AvatarController.IsDead")[0]);
    }
}
