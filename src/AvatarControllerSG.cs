using UnityEngine;
using System.Collections;

/// <summary>
/// Singleton avatar of the special gameplay phases (tackle, dribble, shoot, goalkeeper) on the
/// rotating field. AvatarSpecialGamePlayManager pauses the runner and calls
/// LoadSpecialGamePlaySequence; the phase's SpecialGamePlay component then runs until
/// StopSpecialGamePlay, which hands the game back to the runner. Loading puts the character's
/// model on the field's player spot and switches to the field's camera and the phase's ambiance;
/// the way back restores the runner's camera and the zone's ambiance.
/// Activated is true from the load to the stop. IsLoadingComplete turns true once the phase has
/// started and false again once the way back is over; LoadingBack is true during the way back.
/// The four SpecialGamePlay components stay disabled outside their phase, because their Update
/// needs StartGamePlay to have run.
/// </summary>
public class AvatarControllerSG : MonoBehaviour {

	public delegate void SpecialGamePlayUpdate(float value);
	public event SpecialGamePlayUpdate OnGoalUpdate;
	public event SpecialGamePlayUpdate OnTacleUpdate;
	public event SpecialGamePlayUpdate OnDribbleUpdate;
	public event SpecialGamePlayUpdate OnGoalStopUpdate;

	private static AvatarControllerSG instance;

	public FieldManager fieldManager;
	public SpecialGamePlayObjectivesManager objectivesManager;

	public AvatarDefenderControllerSG defenderGamePlay;
	public AvatarMiddleControllerSG middleGamePlay;
	public AvatarStrikerControllerSG strikerGamePlay;
	public AvatarGoalKeeperControllerSG goalKeeperGamePlay;

	public Animator animPool;
	private Animator animPoolBall;

	public Camera mainCamera;
	public Camera specialGamePlayCamera;
	public LayerMask obstacleLayer;

	public ParticleSystem redConfetti;
	public ParticleSystem greenConfetti;
	public ParticleSystem globalConfetti;

	/// <summary>
	/// The field has three lanes, this far apart, side to side on the avatar's local x.
	/// </summary>
	public float laneWidth = 2.5f;
	public float switchLaneSpeed = 10f;
	/// <summary>
	/// Seconds after a lane change before the next lane change, or a strike, is allowed.
	/// </summary>
	public float changeLaneCooldown = 0.2f;

	/// <summary>
	/// Counts for the whole run, passed to the matching event by updateScore.
	/// </summary>
	public int goalsCount;
	public int taclesCount;
	public int dribblesCount;
	public int goalsStoppedCount;

	private Transform mTransform;
	private InputManager inputManager;
	private SpecialGamePlayData currentData;
	private SpecialGamePlay currentGamePlay;
	private CharacterData currentCharacter;
	private GameObject currentAvatarObject;

	private bool activated;
	private bool isLoadingComplete;
	private bool loadingBack;
	private bool mDead;

	private int currentLane;
	private float laneOriginX;
	private float lastLaneChangeTime = float.NegativeInfinity;

	public static AvatarControllerSG GetInstance()
	{
		return instance;
	}

	public bool Activated
	{
		get { return activated; }
	}

	public bool IsLoadingComplete
	{
		get { return isLoadingComplete; }
	}

	public bool LoadingBack
	{
		get { return loadingBack; }
	}

	public bool IsDead
	{
		set { mDead = value; }
		get { return mDead; }
	}

	void Awake()
	{
		instance = this;
		mTransform = transform;

		SetGamePlayEnabled(defenderGamePlay, false);
		SetGamePlayEnabled(middleGamePlay, false);
		SetGamePlayEnabled(strikerGamePlay, false);
		SetGamePlayEnabled(goalKeeperGamePlay, false);
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	/// <summary>
	/// The special gameplay character: the one chosen for it when set, else the runner's
	/// character.
	/// </summary>
	public CharacterData GetCharacter()
	{
		if (currentCharacter == null)
		{
			DataManager dataManager = DataManager.GetInstance();
			if (dataManager != null)
				currentCharacter = dataManager.chosenSG_CharacterData != null ? dataManager.chosenSG_CharacterData : dataManager.chosen_CharacterData;
		}
		return currentCharacter;
	}

	//===========================================================
	// PHASE
	//===========================================================

	/// <summary>
	/// Starts the phase of data.type. A type with no gameplay component is ignored.
	/// </summary>
	public void LoadSpecialGamePlaySequence(SpecialGamePlayData data)
	{
		if (data == null)
			return;

		SpecialGamePlay gamePlay = GetGamePlay(data.type);
		if (gamePlay == null)
		{
			Debug.Log("No special gameplay for " + data.type);
			return;
		}

		// A phase still running is closed first, without handing back to the runner.
		StopCoroutine("LoadBackSequence");
		if (currentGamePlay != null)
			CloseCurrentGamePlay();

		currentData = data;
		currentGamePlay = gamePlay;
		currentCharacter = null;
		GetCharacter();

		activated = true;
		isLoadingComplete = false;
		loadingBack = false;
		IsDead = false;

		StopCoroutine("LoadSequence");
		StartCoroutine("LoadSequence");
	}

	/// <summary>
	/// Ends the running phase and hands back to the runner. timeOver is true when the phase's
	/// time has run out; otherwise (a failure) the bonus timer shown by the runner's GUI is
	/// stopped as well.
	/// </summary>
	public void StopSpecialGamePlay(bool timeOver)
	{
		if (!activated)
			return;

		activated = false;
		loadingBack = true;
		StopCoroutine("LoadSequence");
		StartCoroutine("LoadBackSequence", timeOver);
	}

	private IEnumerator LoadSequence()
	{
		// One frame for the view to switch to the field.
		yield return null;

		if (inputManager == null)
			inputManager = InputManager.GetInstance();

		LoadAvatar();
		SetAmbiance(currentData.ambiance);
		mainCamera.enabled = false;
		specialGamePlayCamera.enabled = true;

		if (animPool != null)
		{
			if (currentData.animController != null)
				animPool.runtimeAnimatorController = currentData.animController;
			if (!string.IsNullOrEmpty(currentData.triggerAnimName))
				animPool.SetTrigger(currentData.triggerAnimName);
		}
		if (animPoolBall != null)
		{
			if (currentData.ballAnimController != null)
				animPoolBall.runtimeAnimatorController = currentData.ballAnimController;
			// A ball inside the player follows its lanes and dives; otherwise it stays on the field's spot.
			animPoolBall.transform.SetParent(currentData.ballInsidePlayer ? mTransform : mTransform.parent, false);
			animPoolBall.gameObject.SetActive(currentData.hasBall);
		}

		currentGamePlay.CurrentCharacter = currentCharacter;
		if (currentGamePlay.avatarController == null)
			currentGamePlay.avatarController = this;

		if (objectivesManager != null)
			objectivesManager.ResetCurrentState(currentData);
		// Back in the middle lane, unmirrored, before the field places the player.
		mTransform.localPosition = Vector3.zero;
		mTransform.localScale = Vector3.one;
		if (fieldManager != null)
			fieldManager.StartRotation(currentData, currentGamePlay);

		// The field has just placed the avatar: that position is the middle lane.
		currentLane = 0;
		laneOriginX = mTransform.localPosition.x;
		lastLaneChangeTime = float.NegativeInfinity;

		Transform cam = specialGamePlayCamera.transform;
		cam.position = mTransform.position - mTransform.forward * currentData.cameraFollowDistance + Vector3.up * currentData.cameraFollowHeight;
		cam.LookAt(mTransform);

		currentGamePlay.StartGamePlay();
		SetGamePlayEnabled(currentGamePlay, true);

		isLoadingComplete = true;
	}

	private IEnumerator LoadBackSequence(bool timeOver)
	{
		CloseCurrentGamePlay();

		// One frame for the view to switch back to the runner.
		yield return null;

		specialGamePlayCamera.enabled = false;
		mainCamera.enabled = true;
		DataManager dataManager = DataManager.GetInstance();
		ZoneData zone = dataManager.LadderMode ? dataManager.GetCurrentLadderZone() : dataManager.GetCurrentLevelData().zoneData;
		SetAmbiance(zone.ambiance);

		isLoadingComplete = false;
		loadingBack = false;

		AvatarSpecialGamePlayManager specialGamePlayManager = AvatarSpecialGamePlayManager.GetInstance();
		if (specialGamePlayManager != null)
		{
			if (!timeOver)
				specialGamePlayManager.StopCurrentBonus();
			specialGamePlayManager.OnResumeRunnerGame();
		}
	}

	private void CloseCurrentGamePlay()
	{
		if (currentGamePlay != null)
		{
			currentGamePlay.StopGamePlay();
			SetGamePlayEnabled(currentGamePlay, false);
		}
		if (fieldManager != null)
			fieldManager.StopRotation();
		if (objectivesManager != null)
			objectivesManager.OnStop();
		currentGamePlay = null;
	}

	/// <summary>
	/// Puts the character's gabarit under this object, as AvatarController does for the runner:
	/// its animator, a trigger capsule with a kinematic body and the AvatarCollidesSG that reports
	/// the field's obstacles; the ball goes beside it. Done again only for another character.
	/// </summary>
	private void LoadAvatar()
	{
		if (currentAvatarObject != null && currentAvatarObject.name == currentCharacter.editorName)
			return;
		if (currentAvatarObject != null)
			Destroy(currentAvatarObject);

		GameObject avatar = Instantiate(Resources.Load<GameObject>("DynamicData/Players/Gabarits/" + currentCharacter.gabarit.prefabName));
		avatar.name = currentCharacter.editorName;
		avatar.transform.parent = mTransform;
		avatar.transform.localPosition = Vector3.zero;
		avatar.tag = "Player";
		avatar.layer = LayerMask.NameToLayer("Player");

		animPool = avatar.GetComponent<Animator>();
		animPool.applyRootMotion = false;

		CapsuleCollider collider = avatar.AddComponent<CapsuleCollider>();
		collider.center = new Vector3(0, currentCharacter.gabarit.runColliderYCenter, 0);
		collider.radius = 0.2f;
		collider.height = currentCharacter.gabarit.runColliderHeight;
		collider.isTrigger = true;

		Rigidbody rigidbody = avatar.AddComponent<Rigidbody>();
		rigidbody.isKinematic = true;
		rigidbody.useGravity = false;

		AvatarCollidesSG avatarCollides = avatar.AddComponent<AvatarCollidesSG>();
		avatarCollides.avatarController = this;
		avatarCollides.obstacleLayerMask = obstacleLayer;

		defenderGamePlay.capsuleCollider = middleGamePlay.capsuleCollider = strikerGamePlay.capsuleCollider = goalKeeperGamePlay.capsuleCollider = collider;

		if (animPoolBall == null)
		{
			GameObject ball = Instantiate(Resources.Load<GameObject>("DynamicData/Players/Gabarits/Ball"));
			ball.transform.parent = mTransform;
			ball.transform.localPosition = Vector3.zero;
			animPoolBall = ball.GetComponent<Animator>();
		}

		currentAvatarObject = avatar;
	}

	private void SetAmbiance(AmbianceIdentityData ambiance)
	{
		if (ambiance == null)
			return;
		RenderSettings.skybox = Resources.Load<Material>("Skyboxes/" + ambiance.skyboxMaterialName);
		RenderSettings.fog = ambiance.fogActivated;
		RenderSettings.fogMode = ambiance.fogMode;
		RenderSettings.fogColor = ambiance.fogColor;
		RenderSettings.fogDensity = ambiance.fogDensity;
		RenderSettings.fogStartDistance = ambiance.fogStart;
		RenderSettings.fogEndDistance = ambiance.fogEnd;
		RenderSettings.ambientLight = ambiance.ambientLight;
	}

	private SpecialGamePlay GetGamePlay(BonusType type)
	{
		switch (type)
		{
		case BonusType.TACLE_PHASE:
			return defenderGamePlay;
		case BonusType.DRIBBLE_PHASE:
			return middleGamePlay;
		case BonusType.SHOOT_PHASE:
			return strikerGamePlay;
		case BonusType.GOAL_KEEPER_PHASE:
			return goalKeeperGamePlay;
		}
		return null;
	}

	private void SetGamePlayEnabled(SpecialGamePlay gamePlay, bool isEnabled)
	{
		if (gamePlay != null)
			gamePlay.enabled = isEnabled;
	}

	//===========================================================
	// COLLISIONS
	//===========================================================

	/// <summary>
	/// Called by AvatarCollidesSG for every obstacle entered. The phase's gameplay decides whether
	/// it is fatal; a fatal one ends the phase, unless god mode is on.
	/// </summary>
	public void StopsRunningAndMeetObstacle(string tagName, GameObject obj)
	{
		if (!activated || !isLoadingComplete || IsDead || currentGamePlay == null)
			return;

		if (!currentGamePlay.CheckDeathCirconstances(tagName, obj))
			return;

		DataManager dataManager = DataManager.GetInstance();
		if (dataManager != null && dataManager.GodModeOn)
			return;

		IsDead = true;
		StopSpecialGamePlay(false);
	}

	public void SetExitFromTrigger(GameObject obj)
	{
		if (activated && currentGamePlay != null)
			currentGamePlay.ExitFromTrigger(obj);
	}

	//===========================================================
	// SCORE
	//===========================================================

	/// <summary>
	/// Sends the new count to the event of the running phase: goals, tackles, dribbles or saves.
	/// </summary>
	public void updateScore(int value)
	{
		if (currentData == null)
			return;

		switch (currentData.type)
		{
		case BonusType.SHOOT_PHASE:
			if (OnGoalUpdate != null) OnGoalUpdate(value);
			break;
		case BonusType.TACLE_PHASE:
			if (OnTacleUpdate != null) OnTacleUpdate(value);
			break;
		case BonusType.DRIBBLE_PHASE:
			if (OnDribbleUpdate != null) OnDribbleUpdate(value);
			break;
		case BonusType.GOAL_KEEPER_PHASE:
			if (OnGoalStopUpdate != null) OnGoalStopUpdate(value);
			break;
		}
	}

	//===========================================================
	// ANIMATION AND FX
	//===========================================================

	public void ChangeAnimStateTrigger(string state)
	{
		if (animPool != null)
			animPool.SetTrigger(state);
	}

	public void ChangeAnimStateTriggerOnBall(string state)
	{
		if (animPoolBall != null)
			animPoolBall.SetTrigger(state);
	}

	/// <summary>
	/// Plays the ball state at once. side is 1 for the right-hand side and -1 for the left, which
	/// mirrors the ball on x like the goalkeeper's left dives.
	/// </summary>
	public void PlayAnimOverrideOnBall(string state, int side)
	{
		if (animPoolBall == null)
			return;

		Vector3 scale = animPoolBall.transform.localScale;
		scale.x = side < 0 ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
		animPoolBall.transform.localScale = scale;
		animPoolBall.Play(state);
	}

	public void PlaySpecialGamePlayFx(SpecialGamePlayFxType type)
	{
		ParticleSystem fx = null;
		switch (type)
		{
		case SpecialGamePlayFxType.RED_CONFETTI:
			fx = redConfetti;
			break;
		case SpecialGamePlayFxType.GREEN_CONFETTI:
			fx = greenConfetti;
			break;
		case SpecialGamePlayFxType.GLOBAL_CONFETTI:
			fx = globalConfetti;
			break;
		}
		if (fx != null)
			fx.Play();
	}

	//===========================================================
	// LANES
	//===========================================================

	/// <summary>
	/// False until changeLaneCooldown seconds have passed since the last lane change.
	/// </summary>
	public bool CanChangeLaneCD()
	{
		return Time.time - lastLaneChangeTime >= changeLaneCooldown;
	}

	/// <summary>
	/// While a phase runs, a horizontal swipe moves one lane that way when the phase's data and
	/// gameplay allow it; the avatar then slides to the lane.
	/// </summary>
	void Update()
	{
		if (!activated || !isLoadingComplete || IsDead || currentGamePlay == null)
			return;

		if (inputManager != null && inputManager.HorizontalInputs && currentData.canChangeLane
			&& CanChangeLaneCD() && currentGamePlay.CheckChangeLaneCondition())
		{
			int direction = inputManager.HorizontalRawDir > 0f ? 1 : (inputManager.HorizontalRawDir < 0f ? -1 : 0);
			int newLane = Mathf.Clamp(currentLane + direction, -1, 1);
			if (newLane != currentLane)
			{
				currentLane = newLane;
				lastLaneChangeTime = Time.time;
			}
		}

		Vector3 position = mTransform.localPosition;
		position.x = Mathf.MoveTowards(position.x, laneOriginX + currentLane * laneWidth, switchLaneSpeed * Time.deltaTime);
		mTransform.localPosition = position;
	}
}
