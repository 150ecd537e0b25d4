/*
 * Runs one run bonus at a time alongside the power-up system. A bonus comes from a weighted random
 * pick on each new kilometre or from ActivateNewRunBonus by type. ActivateCurrentBonus interrupts
 * any timed bonus still running and starts the ProcessCurrentBonus coroutine. That coroutine waits
 * the delay, plays the GUI intro, applies the effect, waits the duration, reverts the effect and
 * closes the GUI. IsHavingBonus is checked again after each wait, so a cancel, a death or a
 * replacement ends the sequence early. Fast-forward bonuses go to AvatarPowerUpManager, which also
 * reads and writes IsFastForwardOrSuperStart.
 */
using UnityEngine;
using System.Collections;

public class AvatarRunBonusManager : MonoBehaviour
{
	private DataManager dataManager;

	private bool IsLadderOn;
	
	private ScoreManager scoreManager;
	public ScoreGUIManager scoreGUIManager;
	
	public BonusRunGUIManager runBonusGUIManager;
	
	private bool mIsHavingBonus;
	public bool IsHavingBonus
	{
		get {return mIsHavingBonus;}
		set {mIsHavingBonus = value;}
	}
	
	private bool mIsImmuneToJudge;
	public bool IsImmuneToJudge
	{
		get {return mIsImmuneToJudge;}
		set {mIsImmuneToJudge = value;}
	}
	
	/// <summary>
	/// While set, OnPlayerDies leaves the running bonus alone; StopContinue clears it.
	/// </summary>
	private bool mHasContinue;
	public bool HasContinue
	{
		get {return mHasContinue;}
		set {mHasContinue = value;}
	}
	
	/// <summary>
	/// AvatarPowerUpManager.PicksUp reads this flag and ignores pickups while it is set.
	/// </summary>
	private bool mIsFastForwardOrSuperStart;
	public bool IsFastForwardOrSuperStart
	{
		get {return mIsFastForwardOrSuperStart;}
		set {mIsFastForwardOrSuperStart = value;}
	}
	
	private RunBonusData currentRunBonus;
	
	private RunBonusData [] runBonuses;
	
	private static AvatarRunBonusManager instance;
	
	private AvatarPowerUpManager powerUpManager;
	
	private RunBonusStruct runBonusStruct;
	private RunCurrentBonusData runCurrentBonusDataStruct;
	
	private void Awake()
	{
		dataManager = DataManager.GetInstance();
		runnerController = RunnerController.GetInstance();
		powerUpManager = AvatarPowerUpManager.GetInstance();
		runBonuses = dataManager.runBonuses;
		instance = this;
		
		IsLadderOn = dataManager.LadderMode;
		
		runBonusStruct = new RunBonusStruct();
		runCurrentBonusDataStruct = new RunCurrentBonusData();
	}
	private RunnerController runnerController;
	private PlayerDataManager playerDataManager;
	private void Start()
	{
		scoreManager = ScoreManager.GetInstance();
		
		playerDataManager = dataManager.getPlayerDataManager();
	}
	
	public static AvatarRunBonusManager GetInstance()
	{
		return instance;
	}
	
	private bool bonusToComeCanceled;
	/// <summary>
	/// Only sets a flag; Update tears the bonus down on its next frame, and ActivateNewRunBonus
	/// clears the flag again.
	/// </summary>
	public void CancelBonus(bool canceled) {
		bonusToComeCanceled = canceled;
	}
	
	/// <summary>
	/// rand runs from 0 to 100 and drop chances accumulate until the sum reaches it. With chances
	/// 30, 50 and 20 and rand 65, the sums are 30 then 80, so the second bonus is picked. If all
	/// chances add up to less than rand, no bonus starts.
	/// </summary>
	public void OnNewKilometerReached()
	{
		int rand = (int)(Random.value * 100);
		RunBonusData bonusToActivate = null;
		float sum = 0;
		for (int i = 0; i < runBonuses.Length; i++)
		{
			sum += runBonuses[i].dropChance; 
			if (sum >= rand)
			{
				bonusToActivate = runBonuses[i];
				break;
			}
		}

		if (bonusToActivate != null)
		{
			// Kilometre bonuses start with no delay and are marked random.
			ActivateCurrentBonus(bonusToActivate, 0, true);
		}
	}

    /// <summary>
    /// Key X triggers a kilometre pick. On a flagged cancel, clearing IsHavingBonus first keeps
    /// this teardown from running again on the next frames.
    /// </summary>
    private void Update() {
        if (Input.GetKeyUp(KeyCode.X)) {
            OnNewKilometerReached();
        }
        if (bonusToComeCanceled && IsHavingBonus) {
            IsHavingBonus = false;
            StopCoroutine("ProcessCurrentBonus");
            runBonusGUIManager.StopCoroutine("SetNewRunBonus");
            EnableBonus(false);
            StartCoroutine(StopGUI());
        }
    }
	
	public void ActivateNewRunBonus(float delay, RunBonusType type, bool isRandom)
	{		
		RunBonusData newBonusToActivate = dataManager.GetRunBonusData(type);
		bonusToComeCanceled = false;
		if (newBonusToActivate != null)
		{
			ActivateCurrentBonus(newBonusToActivate, delay, isRandom);
		}
	}
	
	private void ActivateCurrentBonus(RunBonusData newBonusToActivate, float delay, bool isRandom)
	{
		bool previousBonusExisted = false;
		// Only a bonus with a positive duration is interrupted; otherwise the new sequence starts
		// without closing the previous GUI first.
		if (IsHavingBonus && currentRunBonus != null && currentRunBonus.duration > 0)
		{
			StopCoroutine("ProcessCurrentBonus");
			runBonusGUIManager.StopCoroutine("SetNewRunBonus");
			EnableBonus(false);
			previousBonusExisted = true;
		}
		
		runCurrentBonusDataStruct.delay = delay;
		runCurrentBonusDataStruct.newBonus = newBonusToActivate;
		runCurrentBonusDataStruct.isRandom = isRandom;
		runCurrentBonusDataStruct.stopBeforeLaunchingNew = previousBonusExisted;
		
		// Started by name so StopCoroutine("ProcessCurrentBonus") can stop it.
		StartCoroutine("ProcessCurrentBonus", runCurrentBonusDataStruct);
	}
	
	private IEnumerator StopGUI ()
	{
		IsHavingBonus = false;
		
		yield return runBonusGUIManager.StartCoroutine("StopCurrentRunBonus");
		
		currentRunBonus = null;
	}
	
	private IEnumerator ProcessCurrentBonus(RunCurrentBonusData runStruct)
	{	
		if (runStruct.stopBeforeLaunchingNew)
		{
			yield return StartCoroutine(StopGUI());
		}
		
		currentRunBonus = runStruct.newBonus;
		
		IsHavingBonus = true;
		
		yield return new WaitForSeconds(runStruct.delay);
		
		// A cancel, death or replacement during the delay clears IsHavingBonus, which ends the
		// sequence here before any effect is applied.
		if (!IsHavingBonus)
		{
			yield break;
		}
		runBonusStruct.isRandom = runStruct.isRandom;
		runBonusStruct.runBonusData = currentRunBonus;
		yield return runBonusGUIManager.StartCoroutine("SetNewRunBonus", runBonusStruct);
		
		if (!IsHavingBonus)
		{
			yield break;
		}
		
		EnableBonus(true);
		
		// A null bonus waits zero seconds.
		yield return new WaitForSeconds(currentRunBonus != null ? currentRunBonus.duration : 0f);
		
		if (!IsHavingBonus)
		{
			yield break;
		}
		
		EnableBonus(false);
		IsHavingBonus = false;
		
		yield return StartCoroutine(StopGUI ());
	}
	
	/// <summary>
	/// With a continue active, the death is ignored here. Otherwise all of this component's
	/// coroutines stop, the effect is reverted and the GUI closes.
	/// </summary>
	public void OnPlayerDies()
	{
		if (HasContinue)
		{
			return;
		}
			
		StopAllCoroutines();
		
		EnableBonus(false);
		
		StartCoroutine(StopGUI ());
	}
	
	/// <summary>
	/// Ball multiply switches the factor between 2 and 1. Ball pack and golden ball act only on
	/// enable, so disabling them does nothing. Judge immunity and continue follow the flag.
	/// </summary>
	private void EnableBonus(bool enable)
	{
		if (currentRunBonus == null)
		{
			return;
		}	
	
		switch(currentRunBonus.bonusType)
		{
			case RunBonusType.BALL_MULTIPLY:	
				if (enable)
				{
					scoreManager.SetBallMultiplyBonusFactor(2);
				}
				else
				{
					scoreManager.SetBallMultiplyBonusFactor(1);
				}
			break;
			
			case RunBonusType.BALLS_PACK:
				if (enable) {
					scoreManager.AddScore(currentRunBonus.qty);
					
					scoreGUIManager.AddScore(currentRunBonus.qty, transform);
				}
			break;
			
			case RunBonusType.GOLDEN_BALL:
				if (enable) {
					scoreManager.AddGoldBall(transform.position);
				}
			break;
			
			case RunBonusType.ARBITRE:
				IsImmuneToJudge = enable;
			break;
			
			case RunBonusType.CONTINUE:
				HasContinue = enable;
			break;
			
			case RunBonusType.FAST_FORWARD:
				if (enable) {
					powerUpManager.OnGetFastForward();
				} else {
					powerUpManager.StopFF();
				}
			break;
		}
	}
	
	/// <summary>
	/// StopGUI clears IsHavingBonus, so ProcessCurrentBonus ends at its next check without calling
	/// EnableBonus(false).
	/// </summary>
	public void StopFastForward() {
		if (IsHavingBonus && currentRunBonus != null && currentRunBonus.bonusType == RunBonusType.FAST_FORWARD) {
			StartCoroutine(StopGUI());
		}
	}
	
	/// <summary>
	/// Clears an active continue and closes its GUI; does nothing otherwise.
	/// </summary>
	public void StopContinue() {
		if (HasContinue) {
			HasContinue = false;
			StartCoroutine(StopGUI());
		}
	}
	
	private bool superStartActivated = false;
	/**
	 * Active une SS classique, enlève 1 SS au joueur
	 */
	public GameObject superStartButton;
	public ObjectivesHud objectivesHud;
	public ShopItemData shopItem_superStart;
	/// <summary>
	/// superStartActivated limits this to once per instance. It hides the button, flags the runner,
	/// shows the half effect and consumes one super start.
	/// </summary>
	public void OnActivate_SuperStart() {
		if (superStartActivated) { return; }
		
		superStartActivated = true;
		objectivesHud.HideSuperStartButton();
		
		runnerController.IsOnSuperStart = true;
		powerUpManager.EnableHalfSuperStartEffect(true);
		playerDataManager.ConsumeSuperStart();
		objectivesHud.RefreshNbSuperStarts();
	}
}
