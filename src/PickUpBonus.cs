/*
 * Turns a pooled pickup into whichever bonus the AvatarBonusManager hands out next. On each spawn,
 * OnSpawned enables the collider and calls SetBonus. SetBonus switches every effect off, asks for
 * the next bonus, swaps generic power-up and gold ball entries for the data DataManager supplies,
 * and lights the matching effects. PicksUp later hands that same currentBonusData to the manager
 * and hides the shared effects, so the bonus shown is the one granted.
 */
using UnityEngine;
public class PickUpBonus : MonoBehaviour
{

    AvatarBonusManager avatarBonusManager;        // mobile Optim = We use to not find everytime the singleton

    public GameObject mObject;

    /// <summary>
    /// Holds the bonus chosen by the last SetBonus call; for generic power-ups and gold balls it is
    /// replaced by DataManager's data, and PicksUp passes it on as it is.
    /// </summary>
    BonusData currentBonusData;

    DataManager dataManager; // mobile Optim = We use to not find everytime the singleton

    public Collider mCollider;

    /* FXS */
    public GameObject powerUpFx;

    [Space(12f)]
    public GameObject shieldFx;
    public GameObject timeFx;
    public GameObject invincibleFx;
    public GameObject magnetFx;

    [Space(12f)]
    public GameObject specialGameplayFx;
    [Space(12f)]
    public GameObject SG_Attack;
    public GameObject SG_Defender;
    public GameObject SG_Goal;
    public GameObject SG_Middle;

    private Transform mTransform;

    public GameObject GoldenBall;
    public GameObject GoldenBallFX;



    void Awake()
    {
        mTransform = transform;
    }


    void Start()
    {
        // Cached once here; OnSpawned fetches them again if either is still null, so SetBonus can
        // use them when a spawn comes first.
        avatarBonusManager = AvatarBonusManager.GetInstance();
        dataManager = DataManager.GetInstance();

    }

    /// <summary>
    /// Pooled instances keep their previous bonus's objects, so every one, the two shared effects
    /// included, is switched off first.
    /// </summary>
    void ResetEverything()
    {
        powerUpFx.SetActive(false);
        specialGameplayFx.SetActive(false);

        shieldFx.SetActive(false);
        invincibleFx.SetActive(false);
        magnetFx.SetActive(false);
        timeFx.SetActive(false);

        GoldenBallFX.SetActive(false);

        SG_Goal.SetActive(false);
        SG_Attack.SetActive(false);
        SG_Defender.SetActive(false);
        SG_Middle.SetActive(false);

        GoldenBall.SetActive(false);
    }

    void SetBonus()
    {
        ResetEverything();
        if (avatarBonusManager != null && mTransform != null)
        {
            // Keyed by the root transform of this pickup's hierarchy; a null result leaves the
            // pickup with no collider and no effects.
            currentBonusData = avatarBonusManager.GetNextBonusData(transform.root);

            if (currentBonusData != null)
            {
                if (currentBonusData.type == BonusType.POWER_UP_GENERIC)
                {
                    // The generic entry only marks a power-up slot; the concrete type, resolved
                    // per player, is what SetPowerUpFx switches on.
                    currentBonusData = dataManager.GetPowerUpDataForCurrentPlayer();
                    SetPowerUpFx();
                    mCollider.enabled = true;
                }
                else if (currentBonusData.type == BonusType.GOLD_BALL)
                {
                    currentBonusData = dataManager.GetGoldenBallPowerUpData();
                    SetPowerUpFx();
                    mCollider.enabled = true;
                }
                else
                {
                    SetSpecialGameplayFx();
                    mCollider.enabled = true;
                }
            }
            else
            {
                // With no bonus, the collider goes off so the empty pickup cannot be collected,
                // and both shared effects stay hidden.
                mCollider.enabled = false;
                powerUpFx.SetActive(false);
                specialGameplayFx.SetActive(false);
            }

        }
    }

    void SetPowerUpFx()
    {

        // The gold ball shows its own ball and effect instead of the shared power-up effect.
        if (currentBonusData.type != BonusType.GOLD_BALL)
        {
            powerUpFx.SetActive(true);
        }

        // Types without a case show only the shared power-up effect.
        switch (currentBonusData.type)
        {
            case BonusType.SHIELD:
                shieldFx.SetActive(true);
                break;

            case BonusType.INVULNERABILITY:
                invincibleFx.SetActive(true);
                break;

            case BonusType.MAGNET:
                magnetFx.SetActive(true);
                break;

            case BonusType.TIME_SLOW:
                timeFx.SetActive(true);
                break;

            case BonusType.GOLD_BALL:
                GoldenBall.SetActive(true);
                GoldenBallFX.SetActive(true);
                break;

            default:
                break;

        }
    }

    void SetSpecialGameplayFx()
    {

        // Shows the shared special-gameplay effect plus one phase marker; types without a case
        // show only the shared effect.
        specialGameplayFx.SetActive(true);

        switch (currentBonusData.type)
        {
            case BonusType.GOAL_KEEPER_PHASE:
                SG_Goal.SetActive(true);
                break;

            case BonusType.SHOOT_PHASE:
                SG_Attack.SetActive(true);
                break;
            case BonusType.TACLE_PHASE:
                SG_Defender.SetActive(true);
                break;

            case BonusType.DRIBBLE_PHASE:
                SG_Middle.SetActive(true);
                break;
            default:
                break;

        }
    }
    void PicksUp()
    {
        if (avatarBonusManager != null)
        {
            // The collider goes off before the bonus is granted, so this pickup stops registering
            // contacts.
            mCollider.enabled = false;
            avatarBonusManager.PicksUpBonus(currentBonusData);
            powerUpFx.SetActive(false);

            GoldenBall.SetActive(false);
            GoldenBallFX.SetActive(false);
            specialGameplayFx.SetActive(false);
        }
    }


    void OnSpawned()
    {
        if (avatarBonusManager == null)
        {
            avatarBonusManager = AvatarBonusManager.GetInstance();
        }

        if (dataManager == null)
        {
            dataManager = DataManager.GetInstance();
        }
        // Enabled before SetBonus, which turns it off again when no bonus is handed out.
        mCollider.enabled = true;
        SetBonus();
    }


}
