using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

/// <summary>
/// The special gameplay phases (issue 11) in the Runner scene, played by a player who watches the
/// field: each command waits for the host's answer, so a swipe can follow what is on screen.
/// </summary>
public class SpecialGamePlayTests
{
    sealed class Live : IDisposable
    {
        readonly Process p;
        readonly StringBuilder log = new StringBuilder();

        // The level set as the Map sets it (setup is what the inspector changes first), the run started.
        public Live(params string[] setup)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\" MainMenu")
                { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = AppContext.BaseDirectory, UseShellExecute = false };
            start.Environment["GAME_SAVE_DIR"] = HostRun.NewSave();
            p = Process.Start(start);
            // The tricks zone (issue 10) is taken off the track, as the run's tests do.
            Do("wait 2", "call DataManager.SetNewLevelToRun @Data/Levels/District0-1 @Data/Districts/District0",
                "set DataManager.GetCurrentLevelData.zoneData.straightLanes.2.laneName Straight_01");
            Do(setup);
            Do("call LevelLoader.LoadScene Runner", "wait 5", "set DataManager.GetCurrentLevelData.bonusPopChance 0", "key Return", "wait 1");
        }

        public void Do(params string[] commands) { foreach (string c in commands) p.StandardInput.WriteLine(c); }

        public string Get(string key)
        {
            Do("get " + key);
            for (string line; (line = p.StandardOutput.ReadLine()) != null;)
            {
                log.AppendLine(line);
                Assert.DoesNotContain("Exception:", line);
                Assert.False(line.StartsWith("! "), line);
                if (line.StartsWith(key + " = ")) return line.Substring(key.Length + 3);
            }
            throw new EndOfStreamException(log.ToString());
        }

        public float[] Vec(string key) { return Get(key).Trim('(', ')').Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray(); }
        public float Num(string key) { return float.Parse(Get(key), CultureInfo.InvariantCulture); }

        /// <summary>Plays on a tenth of a second at a time until the condition holds (at most 15 s).</summary>
        public void Until(Func<bool> ok)
        {
            for (int i = 0; i < 150; i++, Do("wait 0.1")) if (ok()) return;
            Assert.Fail("never happened");
        }

        // Seconds since the phase started.
        public float Elapsed() { return Num("TimeManager.GetCurrentTime") - Num("AvatarSpecialGamePlayManager.startTime"); }

        public void Dispose() { p.StandardInput.Close(); p.StandardOutput.ReadToEnd(); p.WaitForExit(); }
    }

    const string On = "AvatarControllerSG.Activated", Hud = "SpecialGamePlayObjectivesHud.scoreText.text", Speed = "RunnerController.Speed",
        Lane = "AvatarControllerSG.transform.localPosition", Done = "AvatarObjectivesManager.SendObjectivesResult";

    // A level objective of that kind, one to reach, as the inspector would set it on the level.
    static string[] Objective(string asset)
    {
        return new[] { "set DataManager.GetCurrentLevelData.objectives.0.assetRef @Data/Objectives/" + asset, "set DataManager.GetCurrentLevelData.objectives.0.value 1" };
    }

    [Fact]
    public void AShootBonusStartsTheStrikerPhaseWhereShotsAtTargetsScoreGoalsThenTheRunResumes()
    {
        using (Live h = new Live(Objective("Goals").Prepend("set DataManager.GodModeOn true").ToArray()))
        {
            h.Do("call AvatarBonusManager.PicksUpBonus @Data/SpecialGamePlays/Shoot", "wait 0.2");
            Assert.Equal("True", h.Get(On));
            Assert.Equal("False", h.Get("ScoreGUIManager.mainCam.enabled"));
            Assert.Equal("Skybox_Stadium (Material)", h.Get("RenderSettings.skybox"));
            Assert.Equal(1010, h.Vec("AvatarControllerSG.transform.position")[1]);
            Assert.Equal("15", h.Get("FieldManager.targets.Count"));
            Assert.Equal("0 / 3", h.Get(Hud));
            float balls = h.Num("ScoreManager.GetCurrentScore");
            // To the first target's lane, where a shot before the target misses and one inside it
            // scores once the ball is in.
            float x = h.Vec("FieldManager.targets.First.Value.localPosition")[0];
            h.Do(x > 0 ? "swipe right" : x < 0 ? "swipe left" : "wait 0.1", "swipe up");
            Assert.EndsWith("Reprise-Fail]", h.Get("AvatarControllerSG.animPool.triggers"));
            h.Until(() => h.Get("AvatarStrikerControllerSG.currentTarget") != "null" && h.Get("AvatarStrikerControllerSG.isStricking") == "False");
            h.Do("swipe up", "wait 3");
            Assert.Equal("1", h.Get("AvatarControllerSG.goalsCount"));
            Assert.Equal("1 / 3", h.Get(Hud));
            Assert.Equal("1", h.Get(Done));
            Assert.True(h.Num("ScoreManager.GetCurrentScore") >= balls + 3);
            // A shot at the very end leaves the next phase free to shoot and move.
            h.Until(() => h.Elapsed() > 9.3f);
            h.Do("swipe up");
            h.Until(() => h.Get(On) == "False");
            h.Do("wait 0.1");
            Assert.Equal("0", h.Get(Speed));
            Assert.Equal("True", h.Get("ScoreGUIManager.mainCam.enabled"));
            Assert.Equal("Skybox_City (Material)", h.Get("RenderSettings.skybox"));
            Assert.Equal("False", h.Get("SpecialGamePlayObjectivesHud.hudBloc.activeSelf"));
            h.Do("key Return", "wait 0.5");
            Assert.Equal("20", h.Get(Speed));
            h.Do("key T", "wait 0.2", "swipe right", "swipe up", "wait 0.3");
            // The new phase ("Shoot") takes the shot: a miss, or a goal where a target stands in that lane.
            Assert.Matches(@"Shoot, Reprise(-Fail)?\]$", h.Get("AvatarControllerSG.animPool.triggers"));
            Assert.Equal(2.5f, h.Vec(Lane)[0]);
        }
    }

    [Fact]
    public void TheDefenderTacklesTheDummiesBySlidingUpToThePhaseObjectiveAndItsGoldBall()
    {
        using (Live h = new Live(Objective("Tackles")))
        {
            h.Do("key A", "wait 0.2");
            Assert.Equal("25", h.Get("FieldManager.dummies.Count"));
            // How far round the field (degrees) the nearest dummy not yet met is; its body stands 67 degrees from its root.
            Func<float> next = () =>
            {
                float field = h.Vec("FieldManager.transform.eulerAngles")[0], best = 999;
                string node = "FieldManager.dummies.First";
                for (int k = 0; k < 4; k++, node += ".Next")
                {
                    float a = (h.Vec(node + ".Value.localEulerAngles")[0] + field + 67) % 360;
                    if (a > 180) a -= 360;
                    if (a > 2.8f) best = Math.Min(best, a);
                }
                return best;
            };
            for (int n = 0; n < 4; n++)
            {
                h.Until(() => next() < 4.5f);
                h.Do("swipe down");
                Assert.Equal("0.8", h.Get("AvatarDefenderControllerSG.capsuleCollider.height"));
                h.Do("wait 0.5");
                Assert.Equal((n + 1).ToString(), h.Get("AvatarControllerSG.taclesCount"));
            }
            Assert.Equal("4/4", h.Get(Hud));
            Assert.Equal("1", h.Get("ScoreManager.GetCurrentGoldenBallsScore"));
            Assert.Equal("1", h.Get(Done));
        }
    }

    [Fact]
    public void TheMidfielderDribblesPastADummyOnItsOpenSideAndOneMetInTheMiddleEndsThePhase()
    {
        using (Live h = new Live(Objective("Dribbles")))
        {
            h.Do("key E", "wait 0.2");
            string side = h.Vec("FieldManager.dummies.First.Value.localScale")[0] > 0 ? "right" : "left";
            // Two swipes the same way: the field has three lanes.
            h.Do("swipe " + side, "wait 0.3", "swipe " + side, "wait 0.3");
            Assert.Equal(side == "right" ? 2.5f : -2.5f, h.Vec(Lane)[0]);
            h.Until(() => h.Get("AvatarControllerSG.dribblesCount") == "1");
            Assert.Equal("1 / 4", h.Get(Hud));
            Assert.Equal("1", h.Get(Done));
            // Back in the middle lane, the next dummy ends the phase before its time; the runner waits for a tap.
            h.Do("swipe " + (side == "right" ? "left" : "right"));
            h.Until(() => h.Get(On) == "False");
            h.Do("wait 0.1");
            Assert.True(h.Elapsed() < 8);
            Assert.Equal("True", h.Get("AvatarControllerSG.IsDead"));
            Assert.Equal("-1", h.Get("BonusGUIManager.startTime"));
            Assert.Equal("True", h.Get("AvatarController.AwaitingEffectNeeded"));
            h.Do("key Return", "wait 0.5");
            Assert.Equal("20", h.Get(Speed));
        }
    }

    [Fact]
    public void TheGoalkeeperSavesByDivingToTheLitTargetAndDoesSoAgainInTheNextPhase()
    {
        string[] dives = { "drag 540 960 300 300", "drag 540 960 -300 300", "drag 540 960 -300 -300", "drag 540 960 300 -300", "swipe up" };
        using (Live h = new Live(Objective("Saves")))
        {
            int lit = -1;
            Func<bool> aim = () => (lit = int.Parse(h.Get("AvatarGoalKeeperControllerSG.currentTargetIndex"))) >= 0;
            h.Do("key Y", "wait 0.2");
            Assert.Equal("False", h.Get("FieldManager.rotationStarted"));
            h.Until(aim);
            h.Do(dives[lit], "wait 3");
            Assert.Equal("1", h.Get("AvatarControllerSG.goalsStoppedCount"));
            Assert.Equal("1 / 2", h.Get(Hud));
            Assert.Equal("1", h.Get(Done));
            // The keeper keeps his spot; a dive away from the lit target (here at the very end) saves nothing.
            Assert.Equal(0, h.Vec(Lane)[0]);
            h.Until(() => h.Elapsed() > 9.3f);
            aim();
            h.Do(dives[lit == 4 ? 0 : 4]);
            Assert.Equal("FAILED", h.Get("AvatarGoalKeeperControllerSG.movementType"));
            h.Until(() => h.Get(On) == "False");
            Assert.Equal("1", h.Get("AvatarControllerSG.goalsStoppedCount"));
            h.Do("key Return", "wait 1", "key Y", "wait 0.2");
            h.Until(aim);
            h.Do(dives[lit], "wait 3");
            Assert.Equal("2", h.Get("AvatarControllerSG.goalsStoppedCount"));
        }
    }
}
