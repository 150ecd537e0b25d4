/*
 * Tracks a level's ordered objectives one step at a time. Init resolves the singleton managers and
 * sets up the HUD, then each step subscribes OnCurrentObjectiveUpdate to the one event that
 * matches the current objective's type. Each event value replaces currentValue and is shown on the
 * HUD. Once it reaches the step's target, the handler unsubscribes from that event and advances to
 * the next step. After the last step the level checker is told that all objectives are done; in
 * ladder mode no tracking starts and the HUD switches to its ladder layout.
 */
using UnityEngine;

public class AvatarObjectivesManager : MonoBehaviour {

	private DataManager dataManager;
    private AvatarPowerUpManager avatarPowerUpManager;
    private DistanceManager distanceManager;
    private TimeManager timeManager;
    private ScoreManager scoreManager;
    public AvatarControllerSG avatarControllerSG;
    private AvatarBonusManager avatarBonusManager;
    private AvatarController avatarController;
    private TricksManager tricksManager;

	private LevelData currentLevelData;
    
	public ScoreGUIManager scoreHud;
    public ObjectivesHud hud;
    /// <summary>
    /// Index of the objective being tracked, -1 before the first step starts. After every objective
    /// passes it equals objectives.Length, which is why it also counts completed steps.
    /// </summary>
    private int currentStep=-1;
    private float currentValue;

    public LDChecker ldChecker;

	private bool IsLadderOn;
	
	void Awake()
	{
		
	}
	
	void Start() 
	{
	}

    /// <summary>
    /// Init must run before any updates arrive, because it fills every manager field and starts
    /// step 0; Awake and Start do nothing. The HUD setup reads objectives[0], so the level data
    /// needs at least one objective here.
    /// </summary>
    public void Init()
    {
        dataManager = DataManager.GetInstance();
		IsLadderOn = dataManager.LadderMode;
        currentLevelData = dataManager.GetCurrentLevelData();
        avatarPowerUpManager = AvatarPowerUpManager.GetInstance();
        distanceManager = DistanceManager.GetInstance();
        timeManager = TimeManager.GetInstance();
        scoreManager = ScoreManager.GetInstance();
        avatarBonusManager = AvatarBonusManager.GetInstance();
        avatarController = AvatarController.GetInstance();
        tricksManager = TricksManager.GetInstance();
        avatarControllerSG = AvatarControllerSG.GetInstance();

		if (!IsLadderOn)
		{
			if(currentLevelData == null)
			{
				//charge les levelData pour le jeu
				currentLevelData = dataManager.levelDataForTest;
				dataManager.SetNewLevelToRun(dataManager.levelDataForTest, dataManager.districtDataForTest);
			}
			
			if(currentLevelData != null)
			{
				hud.SetHudParameters(0, currentLevelData.objectives[0].value, currentLevelData.objectives);
				RecordCurrentObjectivePerformance();
			}
		}
		else
		{
			hud.DisableHudForLadderMode(dataManager.LadderModeData);
		}
    }

    //retourne le nombre de step que le joueur a reussi;
    public int SendObjectivesResult()
    {
        // Example with three objectives: while step 1 is being tracked this returns 1, and after
        // all three pass it returns 3. In ladder mode the step never moves from -1.
        return currentStep;
    }

    /// <summary>
    /// Advances to the next objective and subscribes to its source. The guard stops once no step is
    /// left. When the previous step was the last one (Length == currentStep + 1, e.g. 3 objectives
    /// with currentStep 2), it bumps currentStep to 3 and reports completion. Later calls find
    /// Length &lt; currentStep + 1, so completion is reported once.
    /// </summary>
    private void RecordCurrentObjectivePerformance()
    {
		if(IsLadderOn)
		{
			return;
		}

        if (currentLevelData == null || currentLevelData.objectives == null || currentLevelData.objectives.Length == 0 || currentLevelData.objectives.Length <= currentStep + 1)
        {
			if(currentLevelData.objectives.Length == currentStep + 1)
			{
				currentStep ++;
				ldChecker.OnPlayerAchievedAllObjectives();
			}
            return;
        }

        

        currentStep++;
        // Each case subscribes only when its source manager was found; DISTANCE, BALLS and TIME
        // also need the objectives HUD. An unlisted type subscribes nothing, so that step cannot
        // complete.
        switch (currentLevelData.objectives[currentStep].assetRef.type)
        {
            case ObjectiveType.DISTANCE:
                if (distanceManager != null && hud != null) distanceManager.OnDistanceUpdate += OnCurrentObjectiveUpdate;
                break;
            case ObjectiveType.BALLS:
                if (scoreManager != null && hud != null) scoreManager.OnScoreUpdate += OnCurrentObjectiveUpdate;
                break;
            case ObjectiveType.TIME:
                if (timeManager != null && hud != null) timeManager.OnTimeUpdate += OnCurrentObjectiveUpdate;
                break;
            case ObjectiveType.SHIELD_TIME:
				if (avatarPowerUpManager != null) avatarPowerUpManager.OnShieldTimeUpdate += OnCurrentObjectiveUpdate;
                break;
            case ObjectiveType.INVULNERABILITY_DISTANCE:
                if (avatarPowerUpManager != null) avatarPowerUpManager.OnInvulnerabilityDistanceUpdate += OnCurrentObjectiveUpdate;
                break;
            case ObjectiveType.SLOW_DOWN_DISTANCE:
                if (avatarPowerUpManager != null) avatarPowerUpManager.OnSlowDownDistanceUpdate += OnCurrentObjectiveUpdate;
                break;
            case ObjectiveType.GLOVE_BALLS:
                if (avatarPowerUpManager != null) avatarPowerUpManager.OnGloveBallsUpdate += OnCurrentObjectiveUpdate;
                break;
            case ObjectiveType.GOALS:
                if (avatarControllerSG != null) avatarControllerSG.OnGoalUpdate += OnCurrentObjectiveUpdate;
                break;
            case ObjectiveType.TACLES:
                if (avatarControllerSG != null) avatarControllerSG.OnTacleUpdate += OnCurrentObjectiveUpdate;
                break;
            case ObjectiveType.DRIBBLES:
                if (avatarControllerSG != null) avatarControllerSG.OnDribbleUpdate += OnCurrentObjectiveUpdate;
                break;
            case ObjectiveType.GOAL_KEEPER:
                if (avatarControllerSG != null) avatarControllerSG.OnGoalStopUpdate += OnCurrentObjectiveUpdate;
                break;
            case ObjectiveType.GET_POWER_UPS:
                if (avatarBonusManager != null) avatarBonusManager.OnBonusUpdate += OnCurrentObjectiveUpdate;
                break;
            case ObjectiveType.GET_SPECIAL_GAMEPLAYS:
                if (avatarBonusManager != null) avatarBonusManager.OnSpecialGamePlaysUpdate += OnCurrentObjectiveUpdate;
                break;
            case ObjectiveType.DESTROY_OBSTACLES:
                if (avatarController != null) avatarController.OnFaultObstacleUpdate += OnCurrentObjectiveUpdate;
                break;
            case ObjectiveType.TRICKS:
                if (tricksManager != null) tricksManager.OnTricksUpdate += OnCurrentObjectiveUpdate;
                break;
				
			default:
				break;
        }
    }

    public void ResetTime()
    {
        // Resets the time manager's updates only when a score HUD is assigned.
        if(scoreHud != null)
            timeManager.ResetOnTimeUpdate();
    }

    /// <summary>
    /// newValue is a running total, not an increment, so it replaces currentValue. Reaching the
    /// target, for example 500 against 500, completes the step: the HUD is notified and, when
    /// present, the score HUD shows the new step.
    /// </summary>
    private void OnCurrentObjectiveUpdate(float newValue)
    {
        currentValue = newValue;
        hud.UpdateValue(currentValue);
        if(currentValue >= currentLevelData.objectives[currentStep].value)
        {
            hud.NewStepReached();
            if(scoreHud != null)
                scoreHud.StartCoroutine("DisplayNewObjectiveStep");
			// Unsubscribing inside the handler is allowed: the delegate being invoked is an
			// immutable snapshot, so the removal and any new subscription to the same event take
			// effect only from the next raise. For DISTANCE, BALLS and TIME the step advances only
			// when scoreHud is assigned; the other types check their own source manager instead.
			switch (currentLevelData.objectives[currentStep].assetRef.type)
			{
			    case ObjectiveType.DISTANCE:
			        if (scoreHud != null)
			        {
			            distanceManager.OnDistanceUpdate -= OnCurrentObjectiveUpdate;      
                        RecordCurrentObjectivePerformance();  
			        }
			        break;
			    case ObjectiveType.BALLS:
			        if (scoreHud != null)
			        {
			            scoreManager.OnScoreUpdate -= OnCurrentObjectiveUpdate;
                        RecordCurrentObjectivePerformance();
			        }
			        break;
			    case ObjectiveType.TIME:
			        if (scoreHud != null)
			        {
			            timeManager.OnTimeUpdate -= OnCurrentObjectiveUpdate;
                        RecordCurrentObjectivePerformance();
                    }
			        break;
			    case ObjectiveType.SHIELD_TIME:
			        if (avatarPowerUpManager != null)
			        {
			            avatarPowerUpManager.OnShieldTimeUpdate -= OnCurrentObjectiveUpdate;
                        RecordCurrentObjectivePerformance();
			        }
			        break;
			    case ObjectiveType.INVULNERABILITY_DISTANCE:
			        if (avatarPowerUpManager != null)
			        {
			            avatarPowerUpManager.OnInvulnerabilityDistanceUpdate -= OnCurrentObjectiveUpdate;
                        RecordCurrentObjectivePerformance();
			        }
			        break;
			    case ObjectiveType.SLOW_DOWN_DISTANCE:
			        if (avatarPowerUpManager != null)
			        {
			            avatarPowerUpManager.OnSlowDownDistanceUpdate -= OnCurrentObjectiveUpdate;
                        RecordCurrentObjectivePerformance();
			        }
			        break;
			    case ObjectiveType.GLOVE_BALLS:
			        if (avatarPowerUpManager != null)
			        {
			            avatarPowerUpManager.OnGloveBallsUpdate -= OnCurrentObjectiveUpdate;
                        RecordCurrentObjectivePerformance();
			        }
			        break;
			    case ObjectiveType.GOALS:
			        if (avatarControllerSG != null)
			        {
			            avatarControllerSG.OnGoalUpdate -= OnCurrentObjectiveUpdate;
                        RecordCurrentObjectivePerformance();
			        }
			        break;
			    case ObjectiveType.TACLES:
			        if (avatarControllerSG != null)
			        {
			            avatarControllerSG.OnTacleUpdate -= OnCurrentObjectiveUpdate;
                        RecordCurrentObjectivePerformance();
			        }
			        break;
			    case ObjectiveType.DRIBBLES:
			        if (avatarControllerSG != null)
			        {
			            avatarControllerSG.OnDribbleUpdate -= OnCurrentObjectiveUpdate;
                        RecordCurrentObjectivePerformance();
			        }
			        break;
			    case ObjectiveType.GOAL_KEEPER:
			        if (avatarControllerSG != null)
			        {
			            avatarControllerSG.OnGoalStopUpdate -= OnCurrentObjectiveUpdate;
                        RecordCurrentObjectivePerformance();
			        }
			        break;
			    case ObjectiveType.GET_POWER_UPS:
			        if (avatarBonusManager != null)
			        {
			            avatarBonusManager.OnBonusUpdate -= OnCurrentObjectiveUpdate;
                        RecordCurrentObjectivePerformance();
			        }
			        break;
			    case ObjectiveType.GET_SPECIAL_GAMEPLAYS:
			        if (avatarBonusManager != null)
			        {
			            avatarBonusManager.OnSpecialGamePlaysUpdate -= OnCurrentObjectiveUpdate;
                        RecordCurrentObjectivePerformance();
			        }
			        break;
			    case ObjectiveType.DESTROY_OBSTACLES:
			        if (avatarController != null)
			        {
			            avatarController.OnFaultObstacleUpdate -= OnCurrentObjectiveUpdate;
                        RecordCurrentObjectivePerformance();
			        }
			        break;
			    case ObjectiveType.TRICKS:
			        if (tricksManager != null)
			        {
			            tricksManager.OnTricksUpdate -= OnCurrentObjectiveUpdate;
                        RecordCurrentObjectivePerformance();
			        }
			        break;
			    default:
			        break;
			}
        }
    }
}
