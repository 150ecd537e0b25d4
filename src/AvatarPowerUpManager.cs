/*
 * Runs one timed power-up at a time for the avatar. PicksUp stops whatever is active, stores the
 * new BonusData and applies its effect by type. It then records the start time, distance and
 * score, shows the visual effects and polls CheckPowerUp every 0.15 seconds through
 * InvokeRepeating. Each poll reports progress to objective listeners and, when a duration is set,
 * stops the power-up once that much time has passed. StopPowerUp undoes the effect by type, adds
 * the elapsed time, distance or score to totals kept across pickups, clears the current power-up
 * and cancels the poll. New pickups are ignored while AvatarRunBonusManager's fast-forward flag is
 * set or during the two-second fast-forward wind-down.
 */
using UnityEngine;
using System;
using System.Collections;

public class AvatarPowerUpManager : MonoBehaviour {
	public delegate void TimeUpdate(float value);
	public delegate void DistanceUpdate(float value);
	public delegate void ScoreUpdate(float value);
	
	/// <summary>
	/// Listeners get totals for the whole run, not just the current pickup: each value is the saved
	/// previous total plus the progress since the latest start.
	/// </summary>
	public event TimeUpdate OnShieldTimeUpdate;
	public event DistanceUpdate OnInvulnerabilityDistanceUpdate;
	public event DistanceUpdate OnSlowDownDistanceUpdate;
	public event ScoreUpdate OnGloveBallsUpdate;
	
	/// <summary>
	/// Set in Awake to the instance that woke last; GetInstance returns null until this Awake has
	/// run.
	/// </summary>
	public static AvatarPowerUpManager instance;
	
	public AvatarController avatarController;
	
	/// <summary>
	/// Divides time scale and multiplies lane-switch speeds during slow time; with 4,
	/// Time.timeScale becomes 0.25 and both lane speeds become four times their saved values.
	/// </summary>
	public float speedFactor = 4;
	
	private BonusData currentPowerUp;
	
	public BonusGUIManager bonusGUIManager;
	
	public GameObject slowTimeFx;
	
	public GameObject shieldFx;
	
	public GameObject magnetFx;
	public GameObject fastForwardFX;
	public GameObject superStartFX;
	public GameObject superStartFX_Half;
	public GameObject magnetFxPrefab;
	/// <summary>
	/// Child names looked up with FindChild under the current avatar model in Awake; a magnet
	/// effect copy is parented to each bone found.
	/// </summary>
	public string [] boneNames;
	private GameObject [] magnetFXS;
	
	public float magnetRadius = 5;
	public float magnetSpeed = 2;
	
	private DataManager dataManager;
	private PlayerDataManager playerDataManager;
	private TimeManager timeManager;
	private ScoreManager scoreManager;
	private DistanceManager distanceManager;
	
	public Material invincibleMaterial;
	public Material invincibleMaterial_FF;
	public Material invincibleMaterial_SS;
	

	private PowerUpData [] powerUps;
	
	private Transform mTransform;
	
	/// <summary>
	/// startTime, startDistance and startScore are taken on each non-gold-ball pickup; the
	/// previous* fields add each finished power-up's share, so objective totals keep growing across
	/// pickups.
	/// </summary>
	private float startTime = 0;
	private float previousShieldTime = 0;
	
	private float previousInvulnerabilityDistance = 0;
	private float previousSlowdownDistance = 0;
	private float previousMagnetScore = 0;
	
	private float startDistance = 0;
	private float startScore = 0;
	
	/// <summary>
	/// Lane-switch speeds saved before slow time multiplies them; StopMidFielderPowerUp writes them
	/// back.
	/// </summary>
	private float switchLaneSpeed = 0;
	private float switchLaneSpeedInAir = 0;
	
	/// <summary>
	/// Seconds the current power-up lasts, from GetDuration. A gold-ball pickup does not update it,
	/// so the GUI then receives the last power-up's value.
	/// </summary>
	private float duration;
	
	private Collider [] hitColliders;
	
	public AudioSource mAudioSource;
	public AudioClip fxAudioClip;
	public AudioClip looseShieldFx;
	
	public AvatarRunBonusManager avatarBonusRunManager;
	private MusicController musicController;
	private MusicController ambianceController;
	
	public AchievementManager achievementManager;

    /// <summary>
    /// Cleared for the two seconds of WaitAndDisableFF, so no pickup is accepted while fast-forward
    /// winds down.
    /// </summary>
    private bool canTakeAnotherPWU = true;

	public BonusData CurrentPowerUp
	{
		get {return currentPowerUp;}
	}
	
	public static AvatarPowerUpManager GetInstance()
	{
		return instance;
	}

	// Use this for initialization
	private void Awake () {
		instance = this;
		
		dataManager = DataManager.GetInstance();
		musicController = dataManager.musicController;
		ambianceController = dataManager.ambianceController;
		
		powerUps = dataManager.powerUps;
		
		mTransform = transform;
		
		// search for all the necessary bones for the magnet FX
		GameObject curModel = avatarController.GetCurrentAvatarObject();
		if(curModel != null) {
			// Sized to boneNames; slots for bones not found stay null, and EnablePowerUpFx
			// skips them (and the whole array when there was no model).
			magnetFXS = new GameObject[boneNames.Length];
			for(int i = 0; i < boneNames.Length; i ++) {
				Transform curBone = curModel.transform.FindChild(boneNames[i]);
				if(curBone != null) {
					GameObject boneFX = GameObject.Instantiate(magnetFxPrefab);
					if(boneFX != null) {
						// Passing false keeps the prefab's local position, rotation and scale
						// relative to the bone instead of its world pose.
						boneFX.transform.SetParent(curBone, false);
						// Hidden until a magnet power-up enables it.
						boneFX.SetActive(false);
						magnetFXS[i] = boneFX;
					}
				}
			}
		}
		
	}
	
	private void Start()
	{
		timeManager = TimeManager.GetInstance();
		
		scoreManager = ScoreManager.GetInstance();
		
		distanceManager = DistanceManager.GetInstance();
		
		playerDataManager = PlayerDataManager.GetInstance();
	}
	
	/// <summary>
	/// Callers must set currentPowerUp before enabling and call this before clearing it when
	/// disabling. The one-shot sound plays on both enable and disable.
	/// </summary>
	private void EnablePowerUpFx(bool enable)
	{
		if (CurrentPowerUp == null)
		{
			return;
		}

        mAudioSource.PlayOneShot(fxAudioClip);
			
		switch (CurrentPowerUp.type)
		{
			case BonusType.TIME_SLOW:
				slowTimeFx.SetActive(enable);
			break;
			
			case BonusType.INVULNERABILITY:
			case BonusType.FAST_FORWARD:
			case BonusType.SUPER_START:
			
				// With neither flag set the type is FAST_FORWARD.
				bool isInvulnerability = (CurrentPowerUp.type == BonusType.INVULNERABILITY);
				bool isSuperStart = (CurrentPowerUp.type == BonusType.SUPER_START);
				
				// An invulnerability pickup asks the run bonus manager to close a running
				// fast-forward run bonus display.
				if (enable && isInvulnerability)
					avatarBonusRunManager.StopFastForward();
				
				if (enable && !isInvulnerability && !isSuperStart) {
					fastForwardFX.SetActive(true);
				} else if (enable && !isInvulnerability && isSuperStart) {
					superStartFX.SetActive(true);
				} else if (!enable) {
					fastForwardFX.SetActive(false);
					superStartFX.SetActive(false);
				}
				
				if (enable) {
					if (isInvulnerability) {
						avatarController.ChangeAvatarAppearance(invincibleMaterial, invincibleMaterial);
					} else if (isSuperStart) {
						avatarController.ChangeAvatarAppearance(invincibleMaterial_SS, invincibleMaterial_SS);
					} else {
						avatarController.ChangeAvatarAppearance(invincibleMaterial_FF, invincibleMaterial_FF);
					}
				} else {
					avatarController.ResetAvatarAppearance();
				}
				break;
			
			case BonusType.SHIELD:
				shieldFx.SetActive(enable);
			break;
			
			case BonusType.MAGNET:
				magnetFx.SetActive(enable);
				for(int i = 0; magnetFXS != null && i < magnetFXS.Length; i ++) 
					if(magnetFXS[i] != null) magnetFXS[i].SetActive(enable);
			break;
		}
	}
	
	/// <summary>
	/// Runs after the frame's Update calls; while a magnet is current, balls are pulled once per
	/// frame.
	/// </summary>
	private void LateUpdate()
	{
		TestPowerUps();
		
		if (CurrentPowerUp != null && CurrentPowerUp.type == BonusType.MAGNET)
		{
			ProcessGoalKeeperPowerUp();
		}
	}
	
	/// <summary>
	/// Example: 3 s of shield from earlier pickups, current one started at clock 10, now 12:
	/// listeners get 3 + 12 − 10 = 5.
	/// </summary>
	private void UpdatePowerUpObjectives()
	{
		if (currentPowerUp.type == BonusType.SHIELD && OnShieldTimeUpdate != null)
			OnShieldTimeUpdate(previousShieldTime + GetTime() - startTime);
		
		if (currentPowerUp.type == BonusType.INVULNERABILITY && OnInvulnerabilityDistanceUpdate != null)
			OnInvulnerabilityDistanceUpdate(previousInvulnerabilityDistance + GetDistance() - startDistance);
	
		if (currentPowerUp.type == BonusType.TIME_SLOW && OnSlowDownDistanceUpdate != null)
			OnSlowDownDistanceUpdate(previousSlowdownDistance + GetDistance() - startDistance);
		
		if (currentPowerUp.type == BonusType.MAGNET && OnGloveBallsUpdate != null)
			OnGloveBallsUpdate(previousMagnetScore + GetScore() - startScore);
	}
	
	/// <summary>
	/// PicksUp must run before the flag is set, because PicksUp returns at once while the flag is
	/// set.
	/// </summary>
	public void OnGetFastForward() {
		PicksUp(powerUps[4]);
		avatarBonusRunManager.IsFastForwardOrSuperStart = true;
	}


	/// <summary>
	/// Keys M, Z, I, S and F pick up powerUps entries 0 to 4 through the same PicksUp checks.
	/// </summary>
	private void TestPowerUps()
	{
		if (Input.GetKeyDown(KeyCode.M) )
		{
			PicksUp(powerUps[0]);
		}
	
		if (Input.GetKeyDown(KeyCode.Z))
		{
			PicksUp(powerUps[1]);
		
		}
	
		if (Input.GetKeyDown(KeyCode.I))
		{
			PicksUp(powerUps[2]);
		}
		
		if (Input.GetKeyDown(KeyCode.S))
		{	
			PicksUp(powerUps[3]);
		}
		
		if (Input.GetKeyDown(KeyCode.F))
		{
			PicksUp(powerUps[4]);
		}
	}
	
	public void AddGoldBall(Vector3 playerPosition)
	{
		scoreManager.AddGoldBall(playerPosition);
	}
	
	/// <summary>
	/// Returns without effect while fast-forward or super start is flagged, or during the
	/// fast-forward wind-down.
	/// </summary>
	public void PicksUp(BonusData powerUp)
	{
		if (avatarBonusRunManager.IsFastForwardOrSuperStart || !canTakeAnotherPWU) {
			return;
		}
		
		// A gold ball does not replace the running power-up; any other type ends it first, so only
		// one power-up is active.
		if (powerUp.type != BonusType.GOLD_BALL)
		{
			StopPowerUp();
		}
		
		// Four types count one power-up achievement step each; fast-forward, super start and gold
		// ball do not count.
		if (achievementManager != null) {
			switch (powerUp.type) {
			case BonusType.MAGNET:
			case BonusType.TIME_SLOW:
			case BonusType.INVULNERABILITY:
			case BonusType.SHIELD:
				achievementManager.UpdateAchievement(AchievementType.ACH_POWER_UP, 1, false, true);
				break;
			}
		}
		
		if (powerUp.type != BonusType.GOLD_BALL)
		{
			currentPowerUp = powerUp;
			
			// currentPowerUp must be assigned first because the start step, GetDuration and
			// EnablePowerUpFx all read it.
			StartPowerUpByType();
			
			StartTime();
			
			startDistance = GetDistance();
			startScore = GetScore();
			
			duration = GetDuration();
			
			EnablePowerUpFx(true);
			
			InvokeRepeating("CheckPowerUp", 0, 0.15f);
		}
			
		// The GUI gets every pickup, gold balls included.
		bonusGUIManager.SetNewBonus(powerUp, mTransform.position, duration);
	}
	
	/// <summary>
	/// Fast-forward and super start use the base duration. Other types add a percentage from the
	/// player's shop level: base 10 s, level 2 and values[2] = 50 give 10 + 10·50/100 = 15 s. A
	/// level of -1 adds nothing.
	/// </summary>
	private float GetDuration()
	{
		if (currentPowerUp.type == BonusType.FAST_FORWARD || currentPowerUp.type == BonusType.SUPER_START) {
			return currentPowerUp.duration;
		}
		ShopSkillData data = (ShopSkillData)playerDataManager.GetShopItemData(currentPowerUp.id);
		int level = playerDataManager.GetPlayerShopItemLevel(currentPowerUp.id);
		
		float durationBonus = 0;
		if (level > -1)
		{
			durationBonus = currentPowerUp.duration * data.values[level] / 100;
		}
		return currentPowerUp.duration + durationBonus;
	}
    /// <summary>
    /// A duration of zero or less never expires by time; such a power-up ends only when StopPowerUp
    /// is called elsewhere, such as a shield hit through ProcessPowerUp.
    /// </summary>
    private void CheckPowerUp()
	{
		if(CurrentPowerUp != null)
		{
			UpdatePowerUpObjectives();
			if(duration > 0)
			{
				CheckTime();
			}
		}
	}
	
	private void StartPowerUpByType()
	{
		switch(CurrentPowerUp.type)
		{
			case BonusType.SHIELD:
				StartDefenderPowerUp();
			break;
			
			case BonusType.INVULNERABILITY:
				StartStrikerPowerUp();
			break;
			
			case BonusType.MAGNET:
				StartGoalKeeperPowerUp();
			break;
			
			case BonusType.TIME_SLOW:
				StartMidFielderPowerUp();
			break;
			
			case BonusType.FAST_FORWARD:
			case BonusType.SUPER_START: 
				StartFastForward();
			break;
			default:
				Debug.Log("The bonus" + CurrentPowerUp.type + " is not a known PowerUp");
			break;
		}
	}
	
	/// <summary>
	/// Shield and invulnerability start the same way. Only ProcessPowerUp ends a shield on a hit.
	/// </summary>
	private void StartDefenderPowerUp()
	{
		avatarController.isShielded = true;
	}
	
	private void StartStrikerPowerUp()
	{
		avatarController.isShielded = true;
	}
	
	private void StartFastForward()
	{
		avatarController.isShielded = true;
		avatarController.SetFastForwardSpeed(true);
	}
	
	/// <summary>
	/// A magnet needs no start step; LateUpdate pulls balls while it is current.
	/// </summary>
	private void StartGoalKeeperPowerUp()
	{	
	}
	
	/// <summary>
	/// With speedFactor 4, timeScale and music and ambiance pitch become 0.25, and lane speeds are
	/// multiplied by 4 after the originals are saved.
	/// </summary>
	private void StartMidFielderPowerUp()
	{
		Time.timeScale = 1 / speedFactor;
		musicController.GetComponent<AudioSource>().pitch = Time.timeScale;
		ambianceController.GetComponent<AudioSource>().pitch = Time.timeScale;
		
		switchLaneSpeed = avatarController.runnerController.SwitchLaneSpeed;
		switchLaneSpeedInAir = avatarController.runnerController.SwitchLaneSpeedInAir;
		
		avatarController.runnerController.SwitchLaneSpeed = switchLaneSpeed * speedFactor;
		avatarController.runnerController.SwitchLaneSpeedInAir = switchLaneSpeedInAir * speedFactor;
	}
	
	/// <summary>
	/// Only a shield reacts: the loss sound plays and the shield ends. Other power-ups are left
	/// running.
	/// </summary>
	public void ProcessPowerUp()
	{
		if (CurrentPowerUp != null && CurrentPowerUp.type == BonusType.SHIELD)
		{
			mAudioSource.PlayOneShot(looseShieldFx);
			ProcessDefenderPowerUp();
		}
	}
	
	private void ProcessDefenderPowerUp()
	{
		StopPowerUp();
	}
	
	/// <summary>
	/// Moves each collider tagged SoccerBall within magnetRadius toward the avatar by runner speed
	/// × deltaTime × magnetSpeed per frame; MoveTowards stops at the target without overshooting
	/// it.
	/// </summary>
	private void ProcessGoalKeeperPowerUp()
	{
		Vector3 pos = mTransform.position;
		
		hitColliders = Physics.OverlapSphere(pos, magnetRadius);
		
		for (int i = 0; i < hitColliders.Length; i++)
		{
			if (hitColliders[i].tag.Equals("SoccerBall"))
			{
				Vector3 ballPos = hitColliders[i].gameObject.transform.position;
				
				if (avatarController.IsJumping())
				{
					// pos keeps this raised height for the rest of the loop, so it is set once per
					// frame while jumping.
					pos.y = mTransform.position.y + avatarController.avatarJumps.CurrentCharacter.gabarit.jumpColliderHeight;
				}
				
				hitColliders[i].gameObject.transform.position = 
						Vector3.MoveTowards(ballPos, pos, 
					    avatarController.runnerController.Speed * Time.deltaTime * magnetSpeed);
			}
		}
	}
	
	/// <summary>
	/// Stops the power-up while the flag is still set, then clears the flag.
	/// </summary>
	public void StopFF() {
		StopPowerUp();
		avatarBonusRunManager.IsFastForwardOrSuperStart = false;
	}
	
	/// <summary>
	/// With nothing active, this only stops the GUI bonus and cancels polling.
	/// </summary>
	public void StopPowerUp()
	{
		if (bonusGUIManager != null)
		{
			bonusGUIManager.StopCurrentBonus();
		}
		
		if (CurrentPowerUp != null)
		{
			switch(CurrentPowerUp.type)
			{
				case BonusType.SHIELD:
					StopDefenderPowerUp();
					EnablePowerUpFx(false);
				break;
				
				case BonusType.INVULNERABILITY:
					StopStrikerPowerUp();
					EnablePowerUpFx(false);
				break;
				
				case BonusType.MAGNET:
					StopGoalKeeperPowerUp();
					EnablePowerUpFx(false);
				break;
				
				case BonusType.TIME_SLOW:
					StopMidFielderPowerUp();
					EnablePowerUpFx(false);
				break;
				
				// These types skip EnablePowerUpFx here; WaitAndDisableFF hides their effects and
				// resets the avatar after two seconds.
				case BonusType.FAST_FORWARD:
				case BonusType.SUPER_START:
					StopFastForwardPowerUp();
				break;
			default:
				Debug.Log("The bonus is not a known PowerUp");
			break;
			}
			// Cleared after the switch because the stop helpers and EnablePowerUpFx read the
			// current type.
			currentPowerUp = null;
		}
			
		CancelInvoke("CheckPowerUp");
	}
	
	/// <summary>
	/// Adds this shield's elapsed clock time to the running total.
	/// </summary>
	private void StopDefenderPowerUp()
	{
		previousShieldTime += GetTime() - startTime;
		
		StartCoroutine(StopShield());
	}
	
	/// <summary>
	/// After 0.1 s, drops the shield only if no new shield, invulnerability or fast-forward became
	/// current in the meantime.
	/// </summary>
	private IEnumerator StopShield()
	{
		yield return new WaitForSeconds(0.1f);
		
		if (currentPowerUp == null ||
			(currentPowerUp.type != BonusType.SHIELD && currentPowerUp.type != BonusType.INVULNERABILITY && currentPowerUp.type != BonusType.FAST_FORWARD)) {
			avatarController.isShielded = false;
		}
	}
	
	/// <summary>
	/// Clears isShielded at once, without the delay the shield uses.
	/// </summary>
	private void StopStrikerPowerUp()
	{
		previousInvulnerabilityDistance += GetDistance() - startDistance;
		
		avatarController.isShielded = false;
	}
	
	private void StopFastForwardPowerUp()
	{
		StartCoroutine("WaitAndDisableFF");
	}

    /// <summary>
    /// Speed drops at once, but isShielded stays true and pickups stay blocked for two seconds.
    /// After that the effects are hidden and the materials reset.
    /// </summary>
    private IEnumerator WaitAndDisableFF() {
        canTakeAnotherPWU = false;
		
		avatarController.SetFastForwardSpeed(false);
		
		yield return new WaitForSeconds(2);
		
		avatarController.isShielded = false;
        canTakeAnotherPWU = true;
			
		fastForwardFX.SetActive(false);
        superStartFX.SetActive(false);
			
		avatarController.ResetAvatarAppearance();
    }
	
	/// <summary>
	/// Snaps every ball still inside magnetRadius straight onto the avatar, raised when jumping, so
	/// balls partway through the pull land at once.
	/// </summary>
	private void StopGoalKeeperPowerUp()
	{
		previousMagnetScore += GetScore() - startScore;
		
		Vector3 pos = mTransform.position;
		
		hitColliders = Physics.OverlapSphere(pos, magnetRadius);
		
		for (int i = 0; i < hitColliders.Length; i++)
		{
			if (hitColliders[i].tag.Equals("SoccerBall"))
			{
				if (avatarController.IsJumping())
				{
					pos.y = mTransform.position.y + avatarController.avatarJumps.CurrentCharacter.gabarit.jumpColliderHeight;
				}
				
				hitColliders[i].gameObject.transform.position = 
						pos;
			}
		}
	}
	
	/// <summary>
	/// Restores normal time scale, pitch and lane speeds. If the avatar is alive, it starts the
	/// avatar's SetInvincibleAfterRetry coroutine by name.
	/// </summary>
	private void StopMidFielderPowerUp()
	{
		previousSlowdownDistance += GetDistance() - startDistance;
		
		// Resets to 1, not to whatever scale was set before slow time began.
		Time.timeScale = 1;
		
		musicController.GetComponent<AudioSource>().pitch = 1;
		ambianceController.GetComponent<AudioSource>().pitch = 1;
		
		avatarController.runnerController.SwitchLaneSpeed = switchLaneSpeed;
		avatarController.runnerController.SwitchLaneSpeedInAir = switchLaneSpeedInAir;
		
		if (!avatarController.IsDead)
		{
			avatarController.StartCoroutine("SetInvincibleAfterRetry");
		}
	}
	
	private void StartTime()
	{
		startTime = GetTime();
	}
		
	/// <summary>
	/// Uses TimeManager's clock; for example, started at 20 with duration 15, the first poll at or
	/// after 35 stops it.
	/// </summary>
	private void CheckTime()
	{	
		if (GetTime()  - startTime >= duration)
		{
			StopPowerUp();
		}
	}
	
	private float GetTime()
	{
		return timeManager.GetCurrentTime();
	}
	
	private float GetDistance()
	{
		return distanceManager.GetCurrentDistance();
	}
	
	private float GetScore()
	{
		return scoreManager.GetCurrentScore();
	}
	
	/**
	 * Activate or desactivate the half effect of the Super Start
	 * when Ladder Mode is activated !
	 */
	public void EnableHalfSuperStartEffect(bool enable) {
		superStartFX_Half.SetActive(enable);
	}
}
