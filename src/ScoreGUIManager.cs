/*
 * Drives the in-run HUD: score, gold, distance, timer, the ladder high-score countdown, kilometer
 * banners and the pause panel. Awake takes the score, distance and time singletons and sets
 * placeholder texts, and Start takes the avatar and bonus managers. Other code pushes changes in
 * through UpdateScore, AddScore, UpdateGold and UpdateDistance. ResumeRun starts a repeating timer
 * refresh that PauseRun and OnPlayerDies cancel. Pickups spawn a pooled effect at the player's
 * screen position, tween it to the ball icon and return it to the pool.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using PathologicalGames;

public class ScoreGUIManager : MonoBehaviour
{
	private TimeManager timeManager;
	private DistanceManager distanceManager;
	private ScoreManager scoreManager;
	public Camera mainCam;
	public Camera specialGamePlayCam;
	
	public RectTransform canvasRectT;
	
	public Text scoreText;
	public Text distanceText;
	public Text distanceStepText;
	
	public Text timerText;
	private string currentTimeElapsed;
	
	public Text objectiveStepText;
	
	public Image ballImage;
	
	private int currentScore;
	private int currentDistance;
	
	private bool newMessage=true;
	/// <summary>
	/// Distance in meters that triggers the next kilometer banner; starts at 1000 and grows by 1000
	/// each time it is reached.
	/// </summary>
	private int currentStepToReach=1000;
	
	public Image distanceStepBlockImage;
	public Image objectiveStepBlockImage;
	
	public SpawnPool ballsPool;
	
	public Text messageForAvatar;
	public Color colorMessageForBallsBonus;
	private Camera refCam;
	
	public AudioSource mAudioSource;
	public AudioClip getBallAudioClip;
	public AudioClip newDistanceAudioClip;
	public AudioClip newGoalAudioClip;
	
	private AvatarControllerSG avatarControllerSG;
	private AvatarController avatarController;
	private AvatarRunBonusManager bonusRunManager;
	
	public Text ladderHighScoreToBeat;
	
	private GameCenterLocalManager gameCenter;
	
	private LocalizationManager localizationManager;
	
	private string bestScoreLocale;
	private int bestScore;
	
	private DataManager dataManager;
	
	private float pauseTime;
	
	private int newMessageQty;
	
	/// <summary>
	/// Latches once the ladder best is passed, so the record message is written only once and the
	/// countdown stops changing.
	/// </summary>
	private bool reachedNewRecord;
	
	public GameObject rouletteBloc_follow;
	public RectTransform rouletteBloc_floating;
	public Image floatingRunBonus_Image;
	
	public GameObject pausePanel;
	public GameObject blackBG;
	
	private bool isOnPause;
	
	public bool IsOnPause{get{return isOnPause;}}
	
	/// <summary>
	/// Time.timeScale as it was when pausing, restored on resume rather than assuming 1.
	/// </summary>
	private float restoreTimeScaleValue;
	
	private	LTDescr distanceStepTween;
	private	LTDescr objectiveStepTween;
	
	/// <summary>
	/// Count of kilometer banners shown; the banner text is built from it, not from the distance.
	/// </summary>
	private int nbKilometers;
	
	public Text goldScoreText;
	
	void Awake()
	{
		gameCenter = GameCenterLocalManager.GetInstance();
		dataManager = DataManager.GetInstance();
		
		timeManager=TimeManager.GetInstance();
		distanceManager=DistanceManager.GetInstance();
		scoreManager=ScoreManager.GetInstance();
		
		distanceText.text="- M";
		// A zero position and zero gold make these calls only set text, so no sound or effect
		// plays at startup.
		UpdateScore(Vector3.zero);
		UpdateGold(0,Vector3.zero);
		
		timerText.text="-- : --";
		
		refCam=Camera.main;
	}
	
	void Start()
	{
		localizationManager = dataManager.getLocalizationManager();
		avatarControllerSG = AvatarControllerSG.GetInstance();
		avatarController = AvatarController.GetInstance();
		bonusRunManager = AvatarRunBonusManager.GetInstance();
		
		if(dataManager.LadderMode)
		{
			gameCenter = GameCenterLocalManager.GetInstance();
			bestScoreLocale = localizationManager.GetText("[HIGH-SCORE-TO-BEAT]");
			bestScore = gameCenter.GetBestScoreForWorld(dataManager.GetCurrentLadderZone().ladderDistrictData.id);
			// Both placeholders start at the full best score; UpdateDistance later puts the
			// remaining distance into %Y%.
			ladderHighScoreToBeat.text = bestScoreLocale.Replace("%X%",string.Empty+bestScore).Replace("%Y%",string.Empty+bestScore);
		}
	}
	
	public void ResumeRun()
	{
		// Refreshes the timer text twice a second; PauseRun and OnPlayerDies cancel this same call
		// by its name.
		InvokeRepeating("UpdateTime",0.0f,0.5f);
	}
	
	public void PauseRun()
	{
		pauseTime = timeManager.GetCurrentTime();
		CancelInvoke("UpdateTime");
	}
	
	public void OnPlayerDies()
	{
		CancelInvoke("UpdateTime");
	}
	
	void UpdateTime()
	{
		// Negative times leave the previous text, or the placeholder, in place.
		if(timeManager.GetCurrentTime()>=0.0f)
		{
			currentTimeElapsed=StaticMath.formatTime(timeManager.GetCurrentTime());
			timerText.text=string.Empty+currentTimeElapsed;
		}
	}
	
	public void UpdateScore(Vector3 playerPosition)
	{
		currentScore=scoreManager.GetCurrentScore();
		scoreText.text=string.Empty+currentScore;
		
		// Vector3.zero means no pickup, so only the text updates; a pickup exactly at the world
		// origin would likewise play nothing.
		if(playerPosition!=Vector3.zero)
		{
			mAudioSource.PlayOneShot(getBallAudioClip);
			StartCoroutine(SpawnNewFX(playerPosition,false));
		}
	}
	
	public void AddScore(int scoreToAdd,Transform playerTransform)
	{
		// Both run side by side: the score counts up point by point while the message flag stays
		// lowered for 0.35 s.
		StartCoroutine(AddMultipleScoreInARow(scoreToAdd,playerTransform));
		StartCoroutine(WaitForMessageCooldown(scoreToAdd));
	}
	
	IEnumerator AddMultipleScoreInARow(int scoreToAdd,Transform playerTransform)
	{
		// One point per step, 0.15 s apart: for scoreToAdd 3 the score rises at 0, 0.15 and 0.3 s.
		// UpdateScore refreshes currentScore, so each step builds on the last, and the player's
		// position is re-read each time.
		for(int i=0; i<scoreToAdd;i++)
		{
			scoreManager.UpdateScore(currentScore+1);
			UpdateScore(playerTransform.position);
			yield return new WaitForSeconds(.15f);
		}
	}
	
	
	IEnumerator WaitForMessageCooldown(int scoreToAdd)
	{
		newMessage=false;
		
		yield return new WaitForSeconds(.35f);
		
		newMessage=true;
	}
	
	IEnumerator SpawnNewFX(Vector3 playerPosition, bool goldenBall)
	{
		Vector2 screenPoint;
		
		// Projects through whichever camera is enabled, so the effect starts over the player on
		// screen.
		if(mainCam.enabled)
			screenPoint=mainCam.WorldToScreenPoint(playerPosition);
		else
			screenPoint=specialGamePlayCam.WorldToScreenPoint(playerPosition);
		
		Transform fx= !goldenBall ? ballsPool.Spawn("[FX]-BallCatch-2D") : ballsPool.Spawn("[FX]-BallCatchGold-2D");
		
		if(fx!=null)
		{
			fx.transform.localScale = new Vector3(1,1,1);
			RectTransform trans = fx.GetComponent<RectTransform>();
			trans.position=screenPoint;
			
			// Gold effects travel slower (0.75 s against 0.35 s); the wait matches the tween, so
			// the object returns to the pool as it reaches the ball icon.
			float duration = !goldenBall ? 0.35f : 0.75f;
			
			LeanTween.move(fx.gameObject,ballImage.transform.position,duration).setEase(LeanTweenType.easeInSine);	
			
			yield return new WaitForSeconds(duration);
			
			ballsPool.Despawn(fx);
		}
	}
	
	public void UpdateDistance()
	{
		currentDistance=(int)distanceManager.GetCurrentDistance();
		
		if(dataManager.LadderMode && !reachedNewRecord)
		{
			// Example: best 1200 at distance 500 shows 700 left; at 1201 the difference is
			// negative and the record message replaces the countdown.
			if(bestScore - currentDistance >= 0)
			{
				ladderHighScoreToBeat.text = bestScoreLocale.Replace("%X%",string.Empty+bestScore).Replace("%Y%",string.Empty+(bestScore - currentDistance));
			}
			else
			if(!reachedNewRecord)
			{
				reachedNewRecord = true;
				
				ladderHighScoreToBeat.text = localizationManager.GetText("[NEW-RECORD]");
			}
		}
		
		distanceText.text=currentDistance+" M";
		// One milestone per call: once it fires, the threshold moves from 1000 to 2000, so a jump
		// past several kilometers fires one banner per call.
		if(currentDistance>=currentStepToReach)
		{
			StartCoroutine("DisplayNewDistanceStep");
			currentStepToReach+=1000;
			
			bonusRunManager.OnNewKilometerReached();
		}
	}
	
	IEnumerator DisplayNewDistanceStep()
	{	
		rouletteBloc_follow.SetActive(true);
		
		nbKilometers++;
		
		distanceStepText.text=nbKilometers+" Km !";
		
		// Slides the banner to a fixed position, holds it 3 s, then slides it to a second fixed
		// position.
		distanceStepTween=LeanTween.move(distanceStepBlockImage.rectTransform ,new Vector3(345.73f,-371.5f,0.0f),0.5f);
		distanceStepTween.setEase(LeanTweenType.easeOutBounce);
		mAudioSource.PlayOneShot(newDistanceAudioClip);
		
		yield return new WaitForSeconds(3.0f);
		
		distanceStepTween=LeanTween.move(distanceStepBlockImage.rectTransform ,new Vector3(556.4f,-371.5f,0.0f),0.5f);
		
		// After the banner, the roulette block that follows is swapped for the floating one, whose
		// icon OnResultRoulette sets.
		rouletteBloc_follow.SetActive(false);
		
		rouletteBloc_floating.gameObject.SetActive(true);

	}
	
	public void OnResultRoulette(RunBonusData data)
	{
		floatingRunBonus_Image.sprite = data.icon;
	}
	
	IEnumerator DisplayNewObjectiveStep()
	{		
		objectiveStepText.text="New Goal !";
		
		objectiveStepTween=LeanTween.move(objectiveStepBlockImage.rectTransform ,new Vector3(423.95f,-312.4f,0.0f),0.5f);
		objectiveStepTween.setEase(LeanTweenType.easeOutBounce);
		mAudioSource.PlayOneShot(newGoalAudioClip);
		
		yield return new WaitForSeconds(3.0f);
		
		objectiveStepTween=LeanTween.move(objectiveStepBlockImage.rectTransform ,new Vector3(629.9f,-312.4f,0.0f),0.5f);
	}
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(!IsOnPause)
				OnPauseButton_Pressed();
			else
				OnResumeButton_Pressed();
		}
	}
	
	public void OnPauseButton_Pressed()
	{
		// Refused while already paused or while the special gameplay avatar is mid-load either way
		// (activated but not loaded, or loaded and loading back).
		if(isOnPause || (avatarControllerSG!=null && (avatarControllerSG.Activated &&  !avatarControllerSG.IsLoadingComplete || !avatarControllerSG.Activated && avatarControllerSG.IsLoadingComplete && avatarControllerSG.LoadingBack)))
			return;
		
		avatarController.awaitingTouchGUI.StopEffect();
		
		// Stored before zeroing, so resume restores a slowed value such as 0.5 instead of 1.
		restoreTimeScaleValue = Time.timeScale;
		isOnPause=true;
		
		Time.timeScale = 0.0f;
		
		blackBG.SetActive(true);
		pausePanel.SetActive(true);
	}

	public void OnResumeButton_Pressed()
	{
		// Refused when not paused or while the special gameplay avatar is still loading.
		if(!isOnPause || (avatarControllerSG!=null && avatarControllerSG.Activated &&  !avatarControllerSG.IsLoadingComplete))
			return;
		if(avatarController.AwaitingEffectNeeded)
			avatarController.awaitingTouchGUI.StartEffect();
		
		Time.timeScale = restoreTimeScaleValue;
		
		pausePanel.SetActive(false);
		blackBG.SetActive(false);
		
		// isOnPause clears only at the end of this frame, so code reading IsOnPause later in the
		// same frame still sees the pause.
		StartCoroutine("WaitTillNextFrame");
	}
	
	private IEnumerator WaitTillNextFrame()
	{
		yield return new WaitForEndOfFrame();
		
		isOnPause=false;
	}
	
	public void UpdateGold(int gold, Vector3 playerPosition)
	{
		goldScoreText.text=string.Empty+gold;
		
		// gold is the total shown; the effect plays only above zero, which keeps the Awake call
		// with 0 silent.
		if(gold>0)
		{
			StartCoroutine(SpawnNewFX(playerPosition,true));
		}
	}
}
