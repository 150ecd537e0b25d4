/*
 * Describes a playable character asset and, in CharacterPlayerData, its per-player state, mainly
 * the hurt cooldown. Hurt stores the base cooldown in the player data, then marks the character
 * unplayable from the given time. GetRemainingHurtTime shortens that cooldown by the summed
 * percentages of owned time items and makes the character playable again once it runs out.
 * CharacterPlayerData needs SetPlayerDataManager whenever SetBonusList gives it bonuses, because
 * the reduction looks up item levels through it.
 */
using UnityEngine;
using System;

public class CharacterData : ScriptableObject {

	public int id;

    public int index;

    public int busIndex;
	
	public int number;

    public string editorName;

    public string firstname;

    public string lastname;

    /// <summary>
    /// Base hurt cooldown in seconds, 3600 by default, before any time item reduction.
    /// </summary>
    public float cooldownDuration = 3600;

    public string spriteName;

    public string nationalityName;

    public PlayerType playerType;   

	[Space(12)]
	public AvatarGabarit gabarit;

    public string headObjectName;   // name of the object on the head

    public string playerMaterialName;	// the name of the unique material

    [Space(12)]
	public QteData uniqueQTE;

	public TrickData uniqueTrick;

    public float ballsPrice;

	public float goldPrice;

    [Space(12)]
    public float timeBonusSG;

    public float timeBonusTricks;

    [Space(20)]
    public CharacterPlayerData playerCharacterData;
	
	public string GetFullName()
	{
	    return firstname + " " + lastname;
	}

    /// <summary>
    /// The duration is set first, so the cooldown applies even to player data that was restored
    /// without one.
    /// </summary>
    public void Hurt(DateTime now)
    {
        playerCharacterData.SetHurtCoolDown(cooldownDuration);
        playerCharacterData.Hurt(now);
    }

    /// <summary>
    /// Returns the reduced total cooldown, not the remaining time; for example, 3600 with 25% owned
    /// gives 2700.
    /// </summary>
    public float GetCoolDownDuration()
    {
        return (float) playerCharacterData.GetCooldownDurationWithBonus(TimeSpan.FromSeconds(cooldownDuration)).TotalSeconds;
    }

    public void StopHurt()
    {
        playerCharacterData.StopHurt();
    }
}


[Serializable]
public class CharacterPlayerData
{
    public bool possessed;

    public bool playable = true;

    public float currentWeightForSelection = CharacterCollectionManager.DEFAULT_WEIGHT;

    /// <summary>
    /// Unity does not serialize these private fields. hurtDate is restored through
    /// SetHurtDateFromBinary, and hurtDuration stays zero until SetHurtCoolDown is called.
    /// </summary>
    private DateTime hurtDate;
    private TimeSpan hurtDuration;

    private PlayerDataManager playerDataManager;
    private ShopTimeItemData[] cooldownTimeBonuses;

    public void SetPlayerDataManager(PlayerDataManager playerDataManager)
    {
        this.playerDataManager = playerDataManager;
    }

    public void SetBonusList(ShopTimeItemData[] timeBonuses)
    {
        this.cooldownTimeBonuses = timeBonuses;
    }

    public void SetHurtCoolDown(float seconds)
    {
        this.hurtDuration = TimeSpan.FromSeconds(seconds);
    }
    public DateTime GetHurtDate()
    {
        return hurtDate;
    }

    /// <summary>
    /// Expects a value produced by DateTime.ToBinary, which also keeps the date's kind.
    /// </summary>
    public void SetHurtDateFromBinary(long binaryDate)
    {
        hurtDate = DateTime.FromBinary(binaryDate);
    }

    public void Hurt(DateTime now)
    {
        playable = false;
        hurtDate = now;
    }

    /// <summary>
    /// Example: hurtDuration is 3600 s and a 25% reduction gives 2700 s, so 1000 s elapsed leaves
    /// 1700 s. If now is at or before hurtDate, hurtDate moves to now, but the non-positive elapsed
    /// value already computed is still used. Remaining then exceeds the full cooldown and is capped
    /// to it in the else branch. Reaching zero also calls StopHurt.
    /// </summary>
    public TimeSpan GetRemainingHurtTime(DateTime now)
    {
        TimeSpan elapsed = now.Subtract(hurtDate);
        if (elapsed.CompareTo(TimeSpan.Zero) <= 0)
        {
            hurtDate = now;
        }

        TimeSpan timeWithCooldown = GetCooldownDurationWithBonus(hurtDuration);
        TimeSpan remaining = timeWithCooldown.Subtract(elapsed);
        if (remaining.CompareTo(TimeSpan.Zero) <= 0)
        {
            StopHurt();
            return TimeSpan.Zero;
        }
        else if (remaining.CompareTo(timeWithCooldown) > 0)
        {
            remaining = timeWithCooldown;
        }

        return remaining;
    }

    /// <summary>
    /// Adds the percentage of every bonus the player holds at level 0 or above, then removes that
    /// share of the duration; for example, 10% and 15% on 3600 s give 2700 s. Reductions above 100%
    /// give a negative duration, which GetRemainingHurtTime treats as finished.
    /// </summary>
    public TimeSpan GetCooldownDurationWithBonus(TimeSpan duration)
    {
        float timeReducePercentage = 0;
        if (cooldownTimeBonuses != null)
        {
            foreach (ShopTimeItemData timeBonus in cooldownTimeBonuses)
            {
                int level = playerDataManager.GetPlayerShopItemLevel(timeBonus.id);
                if (level > -1)
                {
                    timeReducePercentage += timeBonus.percentageValue;
                }
            }
        }

        float reduceTime = (float)duration.TotalSeconds * timeReducePercentage / 100f;
        TimeSpan actualDuration = TimeSpan.FromSeconds(duration.TotalSeconds - reduceTime);

        return actualDuration;
    }

    /// <summary>
    /// Returns false at once for a playable character. Otherwise it may set playable back to true
    /// as a side effect, when the cooldown has run out.
    /// </summary>
    public bool CheckIfHurt(DateTime now)
    {
        if (!playable)
        {
            return CheckIfStillHurt(now);
        }

        return false;
    }

    private bool CheckIfStillHurt(DateTime now)
    {
        if (GetRemainingHurtTime(now).CompareTo(TimeSpan.Zero) <= 0)
        {
            StopHurt();
            return false;
        }

        return true;
    }

    public void StopHurt()
    {
        playable = true;
    }

}
