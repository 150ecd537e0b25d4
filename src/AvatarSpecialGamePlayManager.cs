/*
 * Starts and times special gameplay phases. PicksUp maps a bonus type to one of four data assets.
 * StartGamePlay then pauses the runner, loads the phase, computes its duration and polls CheckTime
 * once a second until the elapsed time passes that duration. OnResumeRunnerGame broadcasts the
 * resume, cancels polling and re-arms the A, E, T and Y keys, which can start a phase directly.
 */
using UnityEngine;

public class AvatarSpecialGamePlayManager : MonoBehaviour {
    public AvatarControllerSG avatarControllerSG;
    public SpecialGamePlayData data1;
    public SpecialGamePlayData data2;
    public SpecialGamePlayData data3;
    public SpecialGamePlayData data4;

    public BonusGUIManager bonusGUIManager;
    public AvatarRunBonusManager runBonusManager;
    public AvatarPowerUpManager powerUpManager;

	private Transform mTransform;
	private float currentSpecialGamePlayDataDuration;
	private TimeManager timeManager;
	private AvatarPowerUpManager avatarPowerUpManager;
	private static AvatarSpecialGamePlayManager instance;

	private PlayerDataManager playerDataManager;

	private AvatarController avatarController;
	private AvatarRunBonusManager avatarRunBonusManager;

	/// <summary>
	/// Lets only one key-triggered phase start until OnResumeRunnerGame sets it back to true.
	/// </summary>
	private bool forTest = true;
	private float startTime = -1;

	public static AvatarSpecialGamePlayManager GetInstance(){
		return instance;
	}
	
	private void Awake(){
		instance = this;
		mTransform = transform;
		
		avatarController = GetComponent<AvatarController> ();
		avatarRunBonusManager = GetComponent<AvatarRunBonusManager>();
    }
	
	private void Start(){
		timeManager = TimeManager.GetInstance ();
		avatarPowerUpManager = AvatarPowerUpManager.GetInstance ();
		playerDataManager = PlayerDataManager.GetInstance ();
	}
	
	private void CheckTime () {
		// startTime stays -1 until the first phase starts, so the check does nothing before then.
		if (startTime >= 0 && timeManager.GetCurrentTime () - startTime > currentSpecialGamePlayDataDuration) {
			avatarControllerSG.StopSpecialGamePlay (true);
			CancelInvoke ("CheckTime");
		}
	}

    private void Update() {
		if(forTest && Input.GetKeyUp(KeyCode.A)) {
			forTest = false;
			// The asset is passed as a bonus, so its type field, not the key, picks the phase in
			// PicksUp.
			PicksUp(data1);
		}
		
		if(forTest && Input.GetKeyUp(KeyCode.E)) {
			forTest = false;
			PicksUp(data2);
		}
		
		if(forTest && Input.GetKeyUp(KeyCode.T)) {
			forTest = false;
			PicksUp(data3);
		}
		
		if(forTest && Input.GetKeyUp(KeyCode.Y)) {
			forTest = false;
			PicksUp(data4);
		}
	}
	
	public void StopCurrentBonus () {
		bonusGUIManager.StopCurrentBonus ();
	}
	
	public void OnResumeRunnerGame(){
		forTest = true;
		BroadcastMessage ("OnRunnerResume", SendMessageOptions.DontRequireReceiver);
		CancelInvoke ("CheckTime");
	}

	public void PicksUp(BonusData bonus) {
        // Pickups are ignored during fast-forward or super start.
        if (avatarRunBonusManager.IsFastForwardOrSuperStart) {
			return;
		}
		
		switch (bonus.type) {
		case BonusType.DRIBBLE_PHASE:
			StartGamePlay(data2);
			break;
		case BonusType.GOAL_KEEPER_PHASE:
			StartGamePlay(data4);
			break;
		case BonusType.SHOOT_PHASE:
			StartGamePlay(data3);
			break;
        case BonusType.TACLE_PHASE:
			StartGamePlay(data1);
			break;
		default:
			Debug.Log("The bonus" + bonus.type.ToString() + " is not a known Special Gameplay phase");
			break;
		}
	}
	
	private void StartGamePlay(SpecialGamePlayData data) {
        powerUpManager.StopPowerUp (); 
		runBonusManager.CancelBonus(true);
		BroadcastMessage ("OnRunnerPause", SendMessageOptions.DontRequireReceiver);
        avatarControllerSG.LoadSpecialGamePlaySequence(data);
		CalculateRealDuration (data);
		startTime = timeManager.GetCurrentTime();
		// The first check runs at once and then once a second, so a phase may run up to about a
		// second past its duration.
		InvokeRepeating("CheckTime", 0f, 1f);
		bonusGUIManager.SetNewBonus(data, mTransform.position, currentSpecialGamePlayDataDuration);
	}
	
	private float CalculateBaseDuration (SpecialGamePlayData data) {
		ShopSkillData shopSkill = (ShopSkillData) playerDataManager.GetShopItemData(data.id);
		int level = playerDataManager.GetPlayerShopItemLevel (data.id);
		float bonus = 0;
		if (level > -1) {
			// A level of -1 gives no bonus; otherwise the level's value is a percentage, e.g.
			// duration 10 at 20 % gives 12.
			bonus = (data.duration * shopSkill.values [level]) / 100f;
		}
		
		return (data.duration + bonus);
	}
	
	private void CalculateRealDuration(SpecialGamePlayData data) {
		float baseDur = CalculateBaseDuration (data);
		// The character's timeBonusSG is another percentage on top: 12 with 50 gives 18.
		currentSpecialGamePlayDataDuration = baseDur + ((baseDur * avatarControllerSG.GetCharacter().timeBonusSG) / 100f);
	}
}
