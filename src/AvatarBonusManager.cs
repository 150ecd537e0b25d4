/*
 * Decides whether a track section shows a bonus and which one, and applies a bonus the avatar
 * picks up. GetNextBonusData is called repeatedly with a section's root transform; entering a new
 * section makes one roll, and each section yields at most one bonus. PicksUpBonus raises the
 * pick-up events, then hands the bonus to the power-up manager or to the special gameplay manager
 * according to its type.
 */
using UnityEngine;
using System;

public class AvatarBonusManager : MonoBehaviour {
	
	private static AvatarBonusManager instance;
	
	private DataManager dataManager;
	private LevelData currentLevelData;
	private PowerUpData[] powerUps;
	private SpecialGamePlayData[] specialGamePlays;

	private AvatarPowerUpManager avatarPowerUpManager;
	private AvatarSpecialGamePlayManager avatarSpecialGamePlayManager;

	private AvatarRunBonusManager avatarRunBonusManager;

	private int nbOfPickedBonus;
	private int nbOfPickedSG;

	// delegate & event
	public delegate void BonusUpdate(float value);
	public event BonusUpdate OnBonusUpdate;
	public event BonusUpdate OnSpecialGamePlaysUpdate;

	/// <summary>
	/// Index into the level's bonusOrder. It is not reset per section, so the order carries on from
	/// one section to the next and wraps back to 0 at the end.
	/// </summary>
	private int currentBonusIndex = -1;
	private Transform rootSection;
	private bool generateBonusesForCurrentSection;
	private bool uniqueBonusGenerated;
	public int nbBonusesMax = 3;
	private int currentIndex;
	private float currentWeight;
	private float randomValue;
	private Vector3 rootSectionPosition;

	public static AvatarBonusManager GetInstance() {
		return instance;
	}
	
	private void Awake () {
		instance = this;
		dataManager = DataManager.GetInstance();
		avatarPowerUpManager = AvatarPowerUpManager.GetInstance();
		avatarRunBonusManager = GetComponent<AvatarRunBonusManager>();
		
		powerUps = dataManager.powerUps;
		specialGamePlays = dataManager.specialGamePlays;

		currentLevelData = dataManager.GetCurrentLevelData();
	}

	// Use this for initialization
	private void Start () {
		if(avatarPowerUpManager == null){
			avatarPowerUpManager = AvatarPowerUpManager.GetInstance();
		}
		avatarSpecialGamePlayManager = AvatarSpecialGamePlayManager.GetInstance();
	}

	/// <summary>
	/// Gets the next bonus data.
	/// </summary>
	/// <returns>The next bonus data.</returns>
	public BonusData GetNextBonusData(Transform _rootSection){
		// The same transform at a new position also counts as a new section, so a section object
		// that is reused further along starts a fresh roll.
		if(!_rootSection.Equals(rootSection) || (rootSection != null && _rootSection.Equals(rootSection) && _rootSection.position != rootSectionPosition)){
			// NEW SECTION ENTERED
			rootSection = _rootSection;
			rootSectionPosition = rootSection.position;
			generateBonusesForCurrentSection = false;
			uniqueBonusGenerated = false;
			currentWeight = 1f / nbBonusesMax;

			// bonusPopChance is a percentage: 25 gives the section a one-in-four chance of any
			// bonus. randomValue is drawn once here and sets both the kind of bonus and when it
			// appears.
			if(dataManager.GetCurrentLevelData() != null && UnityEngine.Random.value < dataManager.GetCurrentLevelData().bonusPopChance / 100f){
				generateBonusesForCurrentSection = true;
				randomValue = UnityEngine.Random.value;
			}else{
				generateBonusesForCurrentSection = false;
			}
		}		

		if(!generateBonusesForCurrentSection || uniqueBonusGenerated){
			return null;
		}

		// A draw below 0.5 returns the generic bonus on the section's first call.
		if(randomValue < 0.5f){
			uniqueBonusGenerated = true;
			return dataManager.genericBonusData;
		}

		if(generateBonusesForCurrentSection){
			// With randomValue 0.8 and nbBonusesMax 3, the weight is 0.33, then 0.67, then 1.33,
			// so the bonus comes on the third call.
			if(currentWeight >= randomValue){
				// spawns at least one bonus per section
				uniqueBonusGenerated = true;
			}else{
				// if has not spawned yet encrease probability to spawn
				currentWeight += currentWeight;

				// do not spawn
				return null;
			}
		}

		if(currentBonusIndex + 1 >= currentLevelData.bonusOrder.Length){
			currentBonusIndex = 0;
		}else{
			currentBonusIndex++;
		}
		
		return currentLevelData.bonusOrder[currentBonusIndex];
	}

	public void PicksUpBonus(BonusData bonus){
		// Outside fast-forward and super start, the running power-up ends before the new bonus is
		// applied.
		if(!avatarRunBonusManager.IsFastForwardOrSuperStart){
			avatarPowerUpManager.StopPowerUp();
		}
		
		// The counter only advances while the event has a listener, because the increment sits
		// inside the guarded call.
		if(OnBonusUpdate != null)		
			OnBonusUpdate(++nbOfPickedBonus);

		if (isPowerUp (bonus)) {
			avatarPowerUpManager.PicksUp( bonus);
		}else if(isGoldBall(bonus)){
			avatarPowerUpManager.AddGoldBall(transform.position);
		}else{
			if(OnSpecialGamePlaysUpdate != null)
				OnSpecialGamePlaysUpdate(++nbOfPickedSG);

			avatarSpecialGamePlayManager.PicksUp( bonus);
		}
	}

	private bool isPowerUp(BonusData bonus){
		return bonus.type == BonusType.INVULNERABILITY || bonus.type == BonusType.MAGNET || bonus.type == BonusType.SHIELD || bonus.type == BonusType.TIME_SLOW;
	}

	private bool isGoldBall(BonusData bonus){
		return bonus.type == BonusType.GOLD_BALL;
	}

	
}
