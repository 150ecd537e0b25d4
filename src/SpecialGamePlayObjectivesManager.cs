/*
 * Counts objective points for the current special game-play phase and shows them on the HUD.
 * ResetCurrentState must run first to store the data and zero the count. Each OnScoreUpdate then
 * adds one point until the goal is met, which awards one gold ball and freezes the count.
 */
using UnityEngine;


public class SpecialGamePlayObjectivesManager : MonoBehaviour {

    public SpecialGamePlayObjectivesHud hud;
    private SpecialGamePlayData currentGPData;
    private bool reachedObjective;

    private int CurrentObjectiveScore;

    private ScoreManager scoreManager;

    private void Awake()
    {
        scoreManager = ScoreManager.GetInstance();
    }

    public void OnStop()
    {
        hud.OnDeactivate();
    }

    public void ResetCurrentState(SpecialGamePlayData data)
    {
        CurrentObjectiveScore = 0;
        reachedObjective = false;
        currentGPData = data;
        hud.OnActivate(currentGPData);

        hud.OnScoreUpdate(CurrentObjectiveScore);
    }

    public void OnScoreUpdate()
    {
        if (reachedObjective)
            return;

        CurrentObjectiveScore += 1;
        hud.OnScoreUpdate(CurrentObjectiveScore);

        // With objectiveToReach 3, the third call completes the objective, and later calls are
        // ignored until the next reset.
        if (CurrentObjectiveScore >= currentGPData.objectiveToReach)
        {
            reachedObjective = true;
            hud.OnObjectiveComplete();
            scoreManager.AddGoldBall(this.transform.position);
        }
    }



}
