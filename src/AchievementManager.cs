/*
 * Tracks achievement progress during one run. At Start it picks, for each achievement asset, the
 * first threshold in array order that is not yet unlocked and stores it in runAchievements, keyed
 * by type. It then subscribes to the distance, score, gold and obstacle events, but only for types
 * it stored. Each event goes to UpdateAchievement, which unlocks the achievement when its
 * threshold is reached, then moves to the next threshold or saves and drops the type.
 * SaveAchievements_OnRunComplete saves whatever entries remain.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class AchievementManager : MonoBehaviour
{
    private DataManager dataManager;

    private PlayerDataManager playerDataManager;

    private AchievementData[] achievements;

    private AvatarController avatarController;
    private DistanceManager distanceManager;
    private ScoreManager scoreManager;

    /// <summary>
    /// Holds one entry per achievement type still in progress this run; an entry is removed once
    /// its last threshold has been passed.
    /// </summary>
    private Dictionary<AchievementType, AchievementInstanceData> runAchievements = new Dictionary<AchievementType, AchievementInstanceData>();

    /// <summary>
    /// Only the singletons are fetched here; playerDataManager is fetched in Start, and
    /// GatherRunAchievement depends on it.
    /// </summary>
    void Awake()
    {
        dataManager = DataManager.GetInstance();
        this.achievements = dataManager.achievements;

        this.distanceManager = DistanceManager.GetInstance();
        this.scoreManager = ScoreManager.GetInstance();
        this.avatarController = AvatarController.GetInstance();
    }

    /// <summary>
    /// All four handlers are removed even if Start added only some of them; removing a delegate
    /// that was never added leaves the event unchanged.
    /// </summary>
    void OnDisable()
    {
        this.distanceManager.OnDistanceUpdate -= OnDistanceUpdate;
        this.scoreManager.OnScoreUpdate -= OnScoreUpdate;
        this.scoreManager.OnGoldUpdate -= OnGoldUpdate;
        this.avatarController.OnFaultObstacleUpdate -= OnFaultObstacleUpdate;
    }

    void Start()
    {
        this.playerDataManager = dataManager.getPlayerDataManager();

        // This call must fill runAchievements before the subscriptions below, because each
        // subscription is made only when its type has an entry. A type whose thresholds are all
        // unlocked gets no handler.
        GatherRunAchievement();

        if (runAchievements.ContainsKey(AchievementType.ACH_DISTANCE))
        {
            this.distanceManager.OnDistanceUpdate += OnDistanceUpdate;
        }

        if (runAchievements.ContainsKey(AchievementType.ACH_BALLS))
        {
            this.scoreManager.OnScoreUpdate += OnScoreUpdate;
        }
        if (runAchievements.ContainsKey(AchievementType.ACH_GOLDEN_BALLS))
        {
            this.scoreManager.OnGoldUpdate += OnGoldUpdate;
        }
        if (runAchievements.ContainsKey(AchievementType.ACH_DESTROY_OBJECTS))
        {
            this.avatarController.OnFaultObstacleUpdate += OnFaultObstacleUpdate;
        }

    }

    /// <summary>
    /// Event values are cast to int, which drops any fraction. incrementValue is false, so
    /// runOffset is overwritten with the run total rather than summed. saveNow is false, so saving
    /// waits for the run end or the last threshold. The same applies to the three handlers below.
    /// </summary>
    void OnDistanceUpdate(float value)
    {
        UpdateAchievement(AchievementType.ACH_DISTANCE, (int)value, false, false);
    }

    void OnScoreUpdate(float value)
    {
        UpdateAchievement(AchievementType.ACH_BALLS, (int)value, false, false);
    }

    void OnGoldUpdate(float value)
    {
        UpdateAchievement(AchievementType.ACH_GOLDEN_BALLS, (int)value, false, false);
    }

    void OnFaultObstacleUpdate(float value)
    {
        UpdateAchievement(AchievementType.ACH_DESTROY_OBJECTS, (int)value, false, false);
    }

    /// <summary>
    /// For each asset, the loop walks the values in array order, takes the first one not yet
    /// unlocked and breaks, so each type gives at most one entry. currentValue comes from the
    /// player's saved value for that type. Dictionary.Add throws ArgumentException if two assets
    /// share a type and both have a pending threshold.
    /// </summary>
    void GatherRunAchievement()
    {
        for (int i = 0; i < achievements.Length; ++i)
        {
            for (int j = 0; j < achievements[i].values.Length; ++j)
            {
                if (!IsAchievementAlreadyUnlocked(achievements[i].type, achievements[i].values[j]))
                {
                    string gameCenterIdentifier = string.Empty;
                    // When the android identifier array is shorter than values, the identifier
                    // stays empty.
                    if (j < achievements[i].gameCenterIds_android.Length)
                    {
                        gameCenterIdentifier = achievements[i].gameCenterIds_android[j];
                    }

                    runAchievements.Add(achievements[i].type, new AchievementInstanceData(achievements[i].type, achievements[i].values[j], playerDataManager.GetPlayerAchievement(achievements[i].type).value, gameCenterIdentifier));
                    break;
                }
            }
        }
    }

    public bool IsAchievementAlreadyUnlocked(AchievementType type, int value)
    {
        return playerDataManager.IsAchievementAlreadyUnlocked(type, value);
    }

    /// <summary>
    /// Example: currentValue 300, nextValue 500, values {100, 500, 1000}. A distance event of 250
    /// sets runOffset to 250; 300 + 250 = 550 ≥ 500, so the 500 achievement unlocks and nextValue
    /// becomes 1000. Later events replace runOffset, and 1000 is reached once the run total hits
    /// 700. With incrementValue true, offsetValue is added to runOffset instead.
    /// </summary>
    public void UpdateAchievement(AchievementType type, int offsetValue, bool saveNow, bool incrementValue)
    {
        if (runAchievements.ContainsKey(type))
        {
            if (incrementValue)
            {
                runAchievements[type].runOffset += offsetValue;
            }
            else
            {
                runAchievements[type].runOffset = offsetValue;
            }
            //save achievement when valeur_achievement_run + valeur_deja_enregistrée >= valeur de la récompense
            if (runAchievements[type].currentValue + runAchievements[type].runOffset >= runAchievements[type].nextValue)
            {
                // save Achievement
                if (saveNow)
                {
                    // The instance is saved with its current nextValue and runOffset, before
                    // nextValue is advanced below.
                    playerDataManager.SaveSingleAchievement(runAchievements[type]);
                }

                // unlock achievement on GameCenter
                PlayGameServices.unlockAchievement(runAchievements[type].gameCenterIdentifier, true);

                // If no asset is found for the type, the entry keeps its threshold, so every later
                // update at or above that threshold unlocks it again.
                AchievementData data = dataManager.GetAchievement(type);
                if (data != null)
                {
                    bool valueAchFound = false;
					for (int i = 0; i < data.values.Length; ++i)
                    {
                        // The loop takes the first value larger than the current threshold in
                        // array order. With ascending values this is the next step, so one update
                        // advances at most one threshold, even when the total already passes
                        // several.
                        if (data.values[i] > runAchievements[type].nextValue)
                        {
                            valueAchFound = true;

							//remplacer la valeur déja enregistrée par la nouvelle valeur et l'id
							runAchievements[type].nextValue = data.values[i];
							string gameCenterIdentifier = string.Empty;
							if (i < data.gameCenterIds_android.Length)
							{
								gameCenterIdentifier = data.gameCenterIds_android[i];
							}
							runAchievements[type].gameCenterIdentifier = gameCenterIdentifier;
							break;
                        }
                    }
                    // runOffset stays, so the next threshold counts on from the progress reached.
                    // No larger threshold left: the type is saved, dropped, and further updates
                    // are ignored.
                    if (!valueAchFound)
                    {
                        //supprimer l'achievement
                        playerDataManager.SaveSingleAchievement(runAchievements[type]);
                        // Because the entry is removed, this type is also left out of
                        // SaveAchievements_OnRunComplete; it was saved just above.
                        runAchievements.Remove(type);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Saves the pending entries as a new list copied from the dictionary values. Types removed
    /// earlier were already saved when their last threshold passed.
    /// </summary>
    public void SaveAchievements_OnRunComplete()
    {
        playerDataManager.SaveNewAchievements(new List<AchievementInstanceData>(runAchievements.Values));
    }
}
