/*
 * Sets up and drives the runner avatar for one level. Awake registers a static instance and starts
 * a coroutine that waits for DataManager to finish loading. That coroutine then applies the zone's
 * skybox, fog and light, builds the character from its prefab (animator, sound sync, trigger
 * capsule, collision and pickup components, a rebound head mesh and, outside ladder mode, a ball),
 * and pushes the speeds into runnerController. After that, other components call in: the movement
 * checks and actions mostly forward to avatarJumps and avatarSlides, gated by IsDead and MoveStop.
 * Faults, fatal obstacles, the end of the level and trick zones run as coroutines that slow the
 * runner and then hand off to continue, retry, celebration or game over.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AvatarController : MonoBehaviour 
{
	public delegate void ObstacleUpdate ( float value );
	/// <summary>
	/// Raised from SetRunningFault with the running count of fault obstacles that were hit without
	/// counting as a fault; nothing in this class resets that count.
	/// </summary>
	public event ObstacleUpdate OnFaultObstacleUpdate;
	
	/// <summary>
	/// StopsRunningAndMeetObstacle compares the obstacle tag against these to pick the hurt
	/// animation; any other tag, TAG_NORMAL_ANIM included, gives NORMAL. TAG_RED_CARD lets a fault
	/// count even while sliding.
	/// </summary>
	private const string TAG_FORWARD_ANIM = "ObstacleFallForward";
	private const string TAG_BACKWARD_ANIM = "ObstacleFallBackward";
	private const string TAG_NORMAL_ANIM = "ObstacleFallNormal";
	private const string TAG_RED_CARD = "RedCard";

	/// <summary>
	/// Assigned in Awake without checking for an existing value, so the most recently awakened
	/// controller is the one returned.
	/// </summary>
	private static AvatarController instance;
	private InputManager inputManager;
	private DataManager dataManager;
	private PlayerDataManager playerDataManager;
	public AvatarPowerUpManager avatarPowerUpManager;
	public RuntimeAnimatorController animatorController;	// classic runner animator
	public Avatar avatarRef;
	public Animator animPool;
	public RunnerController runnerController;
	public AvatarJumps avatarJumps;
	public AvatarSlides avatarSlides;
	public ParticleSystem particles;

	private bool mDead;
	private bool mStopMove;							//for end of level
	private bool mSwitchingLane;
	/// <summary>
	/// Cleared by WaitBeforeNewFault for timeToWaitBeforeNextFault seconds after each fault, so
	/// further hits inside that window do not count.
	/// </summary>
	private bool canHaveFault = true;
	private float timeToWaitBeforeNextFault = 1.0f;
	/// <summary>
	/// Cached copies of the runner speeds that SetNewParams or the SetFastForwardSpeed tweens push
	/// to runnerController, which is what actually moves the avatar.
	/// </summary>
	private float Speed, SwitchLaneSpeed, SwitchLaneSpeedInAir;
	/// <summary>
	/// Ranges from 0 to 2; SetRunningFault stops incrementing at 2, and reaching 2 stops the run
	/// unless god mode is on.
	/// </summary>
	private int nbFault;

	//scripts for animation events
	public AvatarRunBonusManager runBonusManager;
	public CameraShake cameraShake;
	public RunnerSmoothFollow cameraRun;
	public ArbitreTrigger arbitre;
	public PhotoFlashTrigger  flashTrigger;

	//for gameover
	public GameOverGUIManager gameOverManager;
	public float decreaseSpeedDuration = 1.0f;
	public float decreaseSpeedDurationForEndOfLevel = 1.0f;
	public float increaseSpeedDurationForTricksZone = 1.0f;
	private CharacterData currentCharacter;

	//for collisions
	public LayerMask obstacleLayer, obstacleFaultLayer, photographLayer;

	//for score
	public ScoreGUIManager scoreGUIManager;
	public AvatarObjectivesManager objectivesManager;

	//for qteCelebration
	private QteManager qteManager; 
	private TricksManager tricksManager;
	public QteCelebrationResult celebrationResult;
	public CharacterShadow shadows;

	public bool isShielded;

	private int nbDestroyedObstacles = 0;

	//animation data
	private Renderer headMeshRenderer;
	private Renderer bodyMeshRenderer;
	private Renderer ballMeshRenderer;

	public Material ballMaterial;

	private TimeManager timeManager;
	
	public static AvatarController GetInstance()
	{
		return instance;
	}

	public void ResetNbFault(){ nbFault = 0; arbitre.ResetCartons(); }

	/// <summary>
	/// True at exactly two faults; the cap in SetRunningFault keeps the count from going past that
	/// value.
	/// </summary>
	public bool hasRed() { return (nbFault == 2); }
	private Material currentPlayerMaterial;
	private Material currentPlayerbodyMat;
	private GameObject currentAvatarObject;


	public CharacterData GetCharacter(){ return currentCharacter; }

	public GameObject GetCurrentAvatarObject(){ return currentAvatarObject; }

	public AudioClip footsStepLeft_audioClip;
	public AudioClip footsStepRight_audioClip;
	public AudioClip jump_audioClip;
	public AudioClip land_audioClip;
	public AudioClip juggle_audioClip;

	public AudioClip[] genericHurAudioClips;
	public AudioClip destroyObstacleAudioClip;

	public TutoGUIManager tutoGuiManager;

	private GameObject currentBall;
	private Animator animPoolBall;

	public RuntimeAnimatorController ballAnimController;

	public AudioSource actionAudioSource;
	public AudioClip whistle;

	public AwaitingTouchGUI awaitingTouchGUI;
	private bool IsLadderOn;

	private bool awaitingEffectNeeded = false;

	/// <summary>
	/// Set to true together with awaitingTouchGUI.StartEffect on retry and on resume; nothing in
	/// this class clears it.
	/// </summary>
	public bool AwaitingEffectNeeded
	{
		set { awaitingEffectNeeded = value; }
		get { return awaitingEffectNeeded; }
	}

	public AudioSource mAudioSource;

	/// <summary>
	/// The managers must be fetched before Reload because its coroutine reads dataManager at once.
	/// qteManager and tricksManager stay null in ladder mode. The ladder flag is cached here, but
	/// later code reads dataManager.LadderMode directly.
	/// </summary>
	private void Awake()
	{
		instance = this;

		inputManager = InputManager.GetInstance();
		dataManager = DataManager.GetInstance();
		timeManager = TimeManager.GetInstance ();

		IsLadderOn = dataManager.LadderMode;
		timeManager.ResetTime ();

		if(!dataManager.LadderMode)
		{
			qteManager = QteManager.GetInstance();
			tricksManager = TricksManager.GetInstance();
		}

		Reload();
	}

	private void Start ()
	{
		// Runs after every Awake, and the result overwrites any value assigned in the inspector.
		avatarPowerUpManager = AvatarPowerUpManager.GetInstance ();
	}

	private void OnDestroy ()
	{
		objectivesManager.ResetTime ();
	}

	public void Reload()
	{
		// Started by name, which makes it stoppable by name through StopCoroutine.
		StartCoroutine("WaitForDataLoading");
	}

	IEnumerator WaitForDataLoading()
	{
		// Polls once per frame until the data manager reports its data are ready; nothing below
		// runs before that.
		while(!dataManager.initDataDone)
			yield return 0;

		ZoneData currentZone = null;
		
		if(!IsLadderOn)
		{
			if(dataManager.GetCurrentLevelData() != null)
				currentZone = dataManager.GetCurrentLevelData().zoneData;
		}
		else
			currentZone = dataManager.GetCurrentLadderZone();
		
		// Without a zone, or without ambiance data, the render settings are left as they were.
		if(currentZone != null)
		{
			if(currentZone.ambiance != null)
			{
				// If no material exists under this name, Resources.Load returns null and the
				// skybox is cleared.
				Material skybox = Resources.Load<Material>("Skyboxes/" + currentZone.ambiance.skyboxMaterialName);
				RenderSettings.skybox = skybox;
				RenderSettings.fog = currentZone.ambiance.fogActivated;
				RenderSettings.fogColor = currentZone.ambiance.fogColor;
				RenderSettings.fogDensity = currentZone.ambiance.fogDensity;
				RenderSettings.fogEndDistance = currentZone.ambiance.fogEnd;
				RenderSettings.fogStartDistance = currentZone.ambiance.fogStart;
				RenderSettings.ambientLight = currentZone.ambiance.ambientLight;
			}
		}

		// An avatar is built only when a character is chosen, it has a gabarit and
		// instantiateCharacterForTest is true. Otherwise animPool keeps its inspector value, which
		// the RunStart trigger below still uses.
		if(dataManager.chosen_CharacterData != null)
		{
			currentCharacter		= dataManager.chosen_CharacterData;
			currentPlayerMaterial 	= Resources.Load("DynamicData/Players/Players/Characters/Materials/"+ currentCharacter.playerMaterialName) as Material;
			currentPlayerbodyMat 	= currentCharacter.gabarit != null ? Resources.Load("DynamicData/Players/Players/Shared/"+ currentCharacter.gabarit.bodyMaterialName) as Material : null;

			avatarJumps.CurrentCharacter = currentCharacter;
			avatarSlides.CurrentCharacter = currentCharacter;

			if(currentCharacter.gabarit != null)
			{
				if(dataManager.instantiateCharacterForTest == true)
				{
					GameObject prefab = Resources.Load<GameObject>("DynamicData/Players/Gabarits/"+ currentCharacter.gabarit.prefabName);
					if(prefab != null) {
						GameObject avatar = Instantiate(prefab);
						if(avatar != null) {
							avatar.name = currentCharacter.editorName;
							avatar.transform.parent = transform;
							avatar.transform.localPosition = Vector3.zero;

							// With root motion off, the clips do not move the transform;
							// runnerController receives this transform below and positions it.
							animPool = avatar.GetComponent<Animator>();
							animPool.applyRootMotion = false;
							animPool.runtimeAnimatorController = animatorController;

							// Footstep, jump, land and juggle clips are handed to a 2D,
							// non-looping source added to the avatar.
							AnimEventSoundSync syncMachine = avatar.AddComponent<AnimEventSoundSync>();
							syncMachine.mAudioSource = syncMachine.gameObject.AddComponent<AudioSource>();
							syncMachine.mAudioSource.spatialBlend = 0;
							syncMachine.mAudioSource.playOnAwake = false;
							syncMachine.mAudioSource.loop = false;

							syncMachine.footStepLeft_clip = footsStepLeft_audioClip;
							syncMachine.footStepRight_clip = footsStepRight_audioClip;
							syncMachine.jump_clip = jump_audioClip;
							syncMachine.land_clip = land_audioClip;
							syncMachine.juggle_clip = juggle_audioClip;

							avatar.tag = "Player";
							avatar.layer = LayerMask.NameToLayer("Player");

							// Trigger capsule along the Y axis (direction 1), with its centre 0.5
							// forward in Z; avatarJumps and avatarSlides receive the same collider
							// below.
							CapsuleCollider collider = avatar.AddComponent<CapsuleCollider>();
							collider.center = new Vector3(0, currentCharacter.gabarit.runColliderYCenter, 0.5f);
							collider.radius = 0.2f;
							collider.height = currentCharacter.gabarit.runColliderHeight;
							collider.direction = 1;
							collider.isTrigger = true;
							
							// Unity raises trigger events only when one of the two bodies has a
							// rigidbody; making it kinematic without gravity keeps physics from
							// moving the avatar.
							Rigidbody rigidbody = avatar.AddComponent<Rigidbody>();
							rigidbody.isKinematic = true;
							rigidbody.useGravity = false;

							AvatarCollides avatarCollides = avatar.AddComponent<AvatarCollides>();
							avatarCollides.avatarController = this;
							avatarCollides.obstacleLayerMask = obstacleLayer;
							avatarCollides.faultObstacleLayerMask = obstacleFaultLayer;
							avatarCollides.photographLayerMask = photographLayer;
							avatarCollides.mAudioSource = avatarCollides.gameObject.AddComponent<AudioSource>();
							avatarCollides.mAudioSource.spatialBlend = 0;
							avatarCollides.genericHurAudioClips = this.genericHurAudioClips;
							avatarCollides.destroyObstacleAudioClip = this.destroyObstacleAudioClip;

							AvatarPicksUp avatarPicksUp = avatar.AddComponent<AvatarPicksUp>();
							avatarPicksUp.particles = particles;
							avatarPicksUp.scoreGUIManger = scoreGUIManager;

							runnerController.avatarTransform = avatar.transform;
							avatarJumps.capsuleCollider = collider;
							avatarSlides.capsuleCollider = collider;


							// FOR QTE

							if(!dataManager.LadderMode)
							{
								GameObject prefabBall = Resources.Load<GameObject>("DynamicData/Players/Gabarits/Ball");
								if(prefabBall != null) {
									currentBall = Instantiate(prefabBall);
									currentBall.transform.parent = transform;
									currentBall.transform.localPosition = Vector3.zero;
									currentBall.GetComponentInChildren<SkinnedMeshRenderer>().material = ballMaterial;
									animPoolBall = currentBall.GetComponent<Animator>();
									animPoolBall.cullingMode = AnimatorCullingMode.AlwaysAnimate;
									animPoolBall.runtimeAnimatorController = ballAnimController;
								}

								// No ball mesh is looked up if the ball prefab failed to load.
								Transform ballMesh = currentBall != null ? currentBall.transform.FindChild(currentCharacter.gabarit.ballMeshName) : null;
								if(ballMesh != null)
								{
									ballMeshRenderer = ballMesh.GetComponent<Renderer>();
									ballMeshRenderer.material = ballMaterial;
									ballMeshRenderer.enabled = false;
								}

							}
							

							// The head prefab is instantiated only to read its skinned mesh.
							// ProcessBonedObject rebinds that mesh to this hierarchy's bones, and
							// the temporary instance is destroyed afterwards.
							GameObject playerHead = (GameObject) Instantiate(Resources.Load("DynamicData/Players/Players/Characters/Meshes/" + currentCharacter.headObjectName));
							
							if(playerHead)
							{
								SkinnedMeshRenderer smr = playerHead.GetComponentInChildren<SkinnedMeshRenderer>();
								if(smr != null)
								{
									ProcessBonedObject(smr);
									// newHeadMesh is the field that ProcessBonedObject has just
									// filled in.
									if(newHeadMesh != null)
									{
										newHeadMesh.layer = LayerMask.NameToLayer("Player");
										headMeshRenderer = newHeadMesh.GetComponent<Renderer>();
										headMeshRenderer.material = currentPlayerMaterial;
									}
								}

								Destroy(playerHead);
							}

							// The prefab's first child is removed immediately rather than at the
							// end of the frame, so it is already gone when FindChild and
							// SetLayerRecursive walk the hierarchy below.
							Transform oldHead = avatar.transform.GetChild(0);
							if(oldHead != null)
								DestroyImmediate(oldHead.gameObject);

							Transform bodyMesh = avatar.transform.FindChild(currentCharacter.gabarit.bodyMeshName);
							if(bodyMesh != null)
							{
								bodyMeshRenderer = bodyMesh.GetComponent<Renderer>();
							}
							ChangeAvatarAppearance(currentPlayerMaterial, currentPlayerbodyMat);
							if(!dataManager.LadderMode && celebrationResult != null)
							{
								celebrationResult.playerAnimator = animPool;
							}

							// Moves only objects still on Default to Player; children on any other
							// layer keep theirs.
							SetLayerRecursive(avatar.transform, LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Default"));

							currentAvatarObject = avatar;
						}
					}
				}
			}
		}

		// Runs after the avatar and ball exist, and only outside ladder mode, where both managers
		// were fetched in Awake.
		if(!dataManager.LadderMode)
		{
			tricksManager.Init();
			qteManager.Init();
		}

		playerDataManager = dataManager.getPlayerDataManager();

		ChangeAnimStateTrigger("RunStart");

		Speed = dataManager.runnerData.Speed;
		SwitchLaneSpeed = dataManager.runnerData.SwitchLaneSpeed;
		SwitchLaneSpeedInAir = dataManager.runnerData.SwitchLaneSpeedInAir;
		SetNewParams();
	}

	/// <summary>
	/// Written by ProcessBonedObject and read straight after the call that fills it.
	/// </summary>
	private GameObject newHeadMesh;

	/// <summary>
	/// Zeroes forward speed but restores the lane-switch speeds, then pushes all three to
	/// runnerController.
	/// </summary>
	public void ResetSpeed()
	{
		Speed = 0;
		SwitchLaneSpeed = dataManager.runnerData.SwitchLaneSpeed;
		SwitchLaneSpeedInAir = dataManager.runnerData.SwitchLaneSpeedInAir;
		SetNewParams();

	}
	
	/// <summary>
	/// Starts three 2-second tweens from the current cached values toward either the normal or the
	/// fast-forward targets. Each update writes both the cached field and runnerController, so
	/// GetCurrentSpeed follows the tween.
	/// </summary>
	public void SetFastForwardSpeed(bool fastForward)
	{
		if(!fastForward)
		{
			LeanTween.value(this.gameObject, Speed, dataManager.runnerData.Speed, 2.0f).setOnUpdate((float val) => 
			{
				Speed = val;
				runnerController.Speed = Speed;
			});
			
			LeanTween.value(this.gameObject, SwitchLaneSpeed, dataManager.runnerData.SwitchLaneSpeed, 2.0f).setOnUpdate((float val) => 
			{
				SwitchLaneSpeed = val;
				runnerController.SwitchLaneSpeed = SwitchLaneSpeed;
			});

			LeanTween.value(this.gameObject, SwitchLaneSpeedInAir, dataManager.runnerData.SwitchLaneSpeedInAir, 2.0f).setOnUpdate((float val) => 
			{
				SwitchLaneSpeedInAir = val;
				runnerController.SwitchLaneSpeedInAir = SwitchLaneSpeedInAir;
			});
		}
		else
		{
			LeanTween.value(this.gameObject, Speed, dataManager.runnerData.FastForwardSpeed, 2.0f).setOnUpdate((float val) => 
			{
				Speed = val;
				runnerController.Speed = Speed;
			});
			
			LeanTween.value(this.gameObject, SwitchLaneSpeed, dataManager.runnerData.FastForwardSwitchLaneSpeed, 2.0f).setOnUpdate((float val) => 
			{
				SwitchLaneSpeed = val;
				runnerController.SwitchLaneSpeed = SwitchLaneSpeed;
			});

			LeanTween.value(this.gameObject, SwitchLaneSpeedInAir, dataManager.runnerData.FastForwardSwitchLaneSpeed, 2.0f).setOnUpdate((float val) => 
			{
				SwitchLaneSpeedInAir = val;
				runnerController.SwitchLaneSpeedInAir = SwitchLaneSpeedInAir;
			});

		}
	}

	/// <summary>
	/// Builds a new skinned renderer under this controller and resolves each source bone by name
	/// within this hierarchy. A bone with no matching name leaves a null entry in the bone array.
	/// </summary>
	private void ProcessBonedObject(SkinnedMeshRenderer ThisRenderer)
	{
		newHeadMesh = new GameObject(ThisRenderer.gameObject.name);
		newHeadMesh.transform.parent = transform;
		
		var NewRendererObject = (SkinnedMeshRenderer)newHeadMesh.AddComponent(typeof(SkinnedMeshRenderer));
		NewRendererObject.quality = SkinQuality.Bone4; // 4 Bones per vertex is enough, surely ?
		
		Transform[] MyNewBones = new Transform[ThisRenderer.bones.Length];
		
		for(int i = 0; i < ThisRenderer.bones.Length; i++)
		{
			MyNewBones[i] = FindChildByName(ThisRenderer.bones[i].name, transform);
		}
		
		NewRendererObject.bones = MyNewBones;
		NewRendererObject.sharedMesh = ThisRenderer.sharedMesh;    
		NewRendererObject.materials = ThisRenderer.materials;
	}
	
	// this is all pretty straightforward. we just extract stuff from the old renderer, and stuff it into the new one.
	
	// recursive search to find the needed bone
	private Transform FindChildByName(string ThisName, Transform ThisGObj)
	{
		if (ThisGObj.name == ThisName)
		{
			return ThisGObj.transform;
		}
		
		foreach (Transform child in ThisGObj)
		{
			Transform found = FindChildByName(ThisName, child);
			if(found != null)
				return found;
		}

		return null;
	}

	public void ResetAvatarAppearance()
	{
		ChangeAvatarAppearance(currentPlayerMaterial, currentPlayerbodyMat);
	}

	/// <summary>
	/// A missing renderer is skipped, so calling this before the avatar is built does nothing.
	/// </summary>
	public void ChangeAvatarAppearance(Material headMaterial, Material bodyMaterial)
	{
		if(headMeshRenderer != null)
			headMeshRenderer.material = headMaterial;
		if(bodyMeshRenderer != null)
			bodyMeshRenderer.material = bodyMaterial;
	}

	public void EnableBallMesh(bool enabled)
	{
		ballMeshRenderer.enabled = enabled;
	}

	/// <summary>
	/// Example: with layer Player and whereLayer Default, a Default child becomes Player while a
	/// child on another layer, and that child's own Default children, are handled separately, each
	/// by its own layer.
	/// </summary>
	public static void SetLayerRecursive(Transform tr, int layer, int whereLayer)
	{
		GameObject go = tr.gameObject;
		if(go.layer == whereLayer)
			go.layer = layer;

		foreach (Transform ch in tr)
			SetLayerRecursive(ch, layer, whereLayer);
	}
	
	public void SetNewParams()
	{
		runnerController.Speed = Speed;
		runnerController.SwitchLaneSpeed = SwitchLaneSpeed;
		runnerController.SwitchLaneSpeedInAir = SwitchLaneSpeedInAir;
	}

	/// <summary>
	/// Reads the live value from runnerController, which the tweens and speed coroutines write
	/// directly, so it can differ from the cached Speed.
	/// </summary>
	public float GetCurrentSpeed()
	{
		return runnerController.Speed;
	}
	
	/// <summary>
	/// The plain methods drive the body animator animPool; the Ball variants drive animPoolBall,
	/// which is set only outside ladder mode when the ball prefab loads.
	/// </summary>
	public void ChangeAnimStateTrigger(string state)
	{
		animPool.SetTrigger(state);
	}
	
	public void ChangeAnimBallStateTrigger(string state)
	{
		animPoolBall.SetTrigger(state);
	}
	
	public void ResetAnimStateTrigger(string trigger)
	{
		animPool.ResetTrigger(trigger);
	}
	
	public void ResetAnimBallStateTrigger(string trigger)
	{
		animPoolBall.ResetTrigger(trigger);
	}
	
	public void ChangeAnimStateInt(string state, int value)
	{
		animPool.SetInteger(state, value);
	}
	
	public void ChangeBallAnimStateInt(string state, int value)
	{
		animPoolBall.SetInteger(state, value);
	}
	
	public void ChangeAnimStateBool(string state, bool value)
	{
		animPool.SetBool(state, value);
	}
	
	public void PlayAnimOverride(string state)
	{
		animPool.Play(state);
	}
	
	/// <summary>
	/// Starting this again while an earlier run is waiting leaves both running, and the earlier one
	/// sets canHaveFault back first.
	/// </summary>
	IEnumerator WaitBeforeNewFault()
	{
		canHaveFault = false;
		yield return new WaitForSeconds(timeToWaitBeforeNextFault);
		canHaveFault = true;
		yield break;
	}
	
	/// <summary>
	/// A Tuto tag plays the full fault feedback through FakeFault and starts the cooldown, but
	/// leaves nbFault unchanged. Example: on the first hit while running, nbFault goes 0→1 and the
	/// referee shows fault 1. A second hit more than timeToWaitBeforeNextFault seconds later makes
	/// it 2 and starts StopRunningAndTakesCarton unless god mode is on.
	/// </summary>
	public void SetRunningFault (string tagName)
	{ 
		if(tagName == "Tuto")
		{
			StartCoroutine(WaitBeforeNewFault());
			
			animPool.SetTrigger("Run-Fault");
			arbitre.FakeFault();
			cameraShake.OnSmallShake();
			return;
		}

		if(!IsDead && canHaveFault && !IsJumping() && !isShielded)
		{
			// While sliding, only a red-card obstacle gives a fault; other fault obstacles are
			// passed under. Faults stop counting once two are reached.
			if(nbFault < 2 && (!IsSliding() || tagName.Equals(TAG_RED_CARD)))
			{
				++nbFault;
				
				StartCoroutine(WaitBeforeNewFault());
				
				animPool.SetTrigger("Run-Fault");
				arbitre.Fault(nbFault);
				cameraShake.OnSmallShake();
				
				if(nbFault >= 2)
				{
					if(dataManager.GodModeOn) return;
					else
						StartCoroutine(StopRunningAndTakesCarton());
				}
				return;
			}
		}

		// Reached whenever a hit does not count as a fault: when dead, in cooldown, jumping,
		// shielded, sliding past a non-red obstacle, or already at two faults. The pre-increment
		// means the first notification carries 1.
		if(OnFaultObstacleUpdate != null) OnFaultObstacleUpdate(++nbDestroyedObstacles);

		mAudioSource.PlayOneShot(destroyObstacleAudioClip);
	}

	/// <summary>
	/// Clears the state that blocks movement and zeroes the fault count; the referee's cards are
	/// reset inside WaitABitForRestart.
	/// </summary>
	public void RetryFromPosition()
	{
		IsDead = false;
		MoveStop = false;
		nbFault = 0;

		AwaitingEffectNeeded = true;
		awaitingTouchGUI.StartEffect();

		StartCoroutine(WaitABitForRestart());
	}

	IEnumerator WaitABitForRestart()
	{
		// Shielded first, so hits during the restart delay do not count; the animator's hurt,
		// death and stop flags are cleared before RunStart fires.
		isShielded = true;
		animPool.SetInteger("HurtAnimType", 0);
		animPool.SetBool("IsDead", false);
		animPool.SetBool("Run-Fault-Stop", false);

		cameraRun.OnPlayerRunAgain();
		cameraRun.ResetHeightDamping();
		ChangeAnimStateTrigger("RunStart");
		arbitre.ResetCartons();

		WaitForRetry = true;

		// After half a second the shadow returns and the starter is reactivated with startRun
		// false.
		yield return new WaitForSeconds(0.5f);

		avatarJumps.Retries ();
		shadows.gameObject.SetActive(true);
		runnerController.startRun = false;
		runnerController.ReactivateStarter();
	}

	/// <summary>
	/// Set while a retry restart is pending; SetInvincibleAfterRetry clears it.
	/// </summary>
	public bool WaitForRetry;
	public float RetryOldSpeed;

	/// <summary>
	/// Shows the invincible material for 3 seconds. After that, the shield stays only if the active
	/// power-up is invulnerability, shield or fast-forward, and the normal appearance returns
	/// unless that power-up is invulnerability.
	/// </summary>
	IEnumerator SetInvincibleAfterRetry()
	{
		WaitForRetry = false;

		isShielded = true;
		ChangeAvatarAppearance(avatarPowerUpManager.invincibleMaterial, avatarPowerUpManager.invincibleMaterial);
		yield return new WaitForSeconds(3.0f);

		if(avatarPowerUpManager.CurrentPowerUp == null || (avatarPowerUpManager.CurrentPowerUp.type != BonusType.INVULNERABILITY && avatarPowerUpManager.CurrentPowerUp.type != BonusType.SHIELD
			&& avatarPowerUpManager.CurrentPowerUp.type != BonusType.FAST_FORWARD))
		{
			isShielded = false;
		}
		
		if(avatarPowerUpManager.CurrentPowerUp == null || avatarPowerUpManager.CurrentPowerUp.type != BonusType.INVULNERABILITY)
		{
			ResetAvatarAppearance();
		}
	}
	
	public void TriggerPhotoFlash()
	{
		if(!IsDead) flashTrigger.Trigger();
	}

	private bool _runnerInPause;

	public bool IsRunnerInPause
	{
		set { _runnerInPause = value; }
		get { return _runnerInPause; }
	}

	/// <summary>
	/// IsDead is set only at the end, after the slowdown. Until then MoveStop is true, so a fatal
	/// obstacle hit in that window takes the MoveStop branch of StopsRunningAndMeetObstacle. With
	/// decreaseSpeedDuration 1.0, the slowdown takes 1 s and the pause after it 0.25 s.
	/// </summary>
	IEnumerator StopRunningAndTakesCarton()
	{
		MoveStop = true;
		timeManager.PauseRun ();
		animPool.SetBool("Run-Fault-Stop", true);
		RetryOldSpeed = dataManager.runnerData.Speed;
		runnerController.ldChecker.DeactivateMovingObjects(true);
		LandAndWait(false);

		scoreGUIManager.OnPlayerDies();
		runBonusManager.OnPlayerDies();
		avatarSlides.StopAllCoroutines();
		avatarJumps.Dies();

		yield return StartCoroutine(DecreasePlayerSpeed(decreaseSpeedDuration));
		
		cameraRun.OnPlayerTakesCarton(false);
		yield return new WaitForSeconds (decreaseSpeedDuration * 0.25f);
		
		// A held continue skips the death and leads to RetryFromPosition; otherwise the player is
		// marked dead, hurt outside ladder mode, and the game-over screen follows after 3 seconds.
		if(runBonusManager.HasContinue)
			StartCoroutine("UseContinue");
		else
		{
			IsDead = true;
			if(!dataManager.LadderMode)
				HurtPlayer();

			StartCoroutine("TestRelaunchGameOnDead");
		}
	}

	/// <summary>
	/// Linear lerp from the speed at the start down to 0, driven by Time.time. Example: 12 over 1 s
	/// gives 9 at 0.25 s. The final assignment makes it exactly 0, because the last loop frame
	/// stops short of the end.
	/// </summary>
	IEnumerator DecreasePlayerSpeed(float duration)
	{
		float timer = Time.time;
		float speed = runnerController.Speed;
		
		while(Time.time - timer < duration)
		{
			runnerController.Speed = Mathf.Lerp(speed, 0.0f, (Time.time - timer)/duration);
			yield return 0;
		}
		
		runnerController.Speed = 0;
	}

	/// <summary>
	/// Lerps from 0 up to the configured run speed but does not assign the final value, so the last
	/// frame can stay slightly below it; StopTrickZone sets the exact speed later. It clears
	/// MoveStop only once the ramp ends.
	/// </summary>
	IEnumerator IncreasePlayerSpeed(float duration)
	{
		float timer = Time.time;
		float speed = dataManager.runnerData.Speed;
		
		while(Time.time - timer < duration)
		{
			runnerController.Speed = Mathf.Lerp(0, speed, (Time.time - timer)/duration);
			yield return 0;
		}

		MoveStop = false;
	}

	/// <summary>
	/// God mode returns before any effect. If movement is already stopped, the player dies on the
	/// spot with zero speed and no hurt animation or continue. The RetryOldSpeed source differs by
	/// branch: the configured speed here, the live speed in the normal death path.
	/// </summary>
	public void StopsRunningAndMeetObstacle (string tagName)
	{
		if(dataManager.GodModeOn) return;

		scoreGUIManager.OnPlayerDies();
		runBonusManager.OnPlayerDies();
		timeManager.PauseRun ();

		runnerController.ldChecker.DeactivateMovingObjects(true);				
		LandAndWait(false);

		if(MoveStop)
		{
			IsDead = true;
			RetryOldSpeed = dataManager.runnerData.Speed;
			runnerController.Speed = 0;
			
			cameraRun.OnPlayerDies(false);
			avatarSlides.StopAllCoroutines();
			avatarJumps.Dies();
			return;
		}

		if(!IsDead)
		{
			IsDead = true;

			if(avatarPowerUpManager != null)
				avatarPowerUpManager.StopPowerUp();

			RetryOldSpeed = runnerController.Speed;
			runnerController.Speed = 0;

			cameraShake.OnShake();
			shadows.gameObject.SetActive(false);
			cameraRun.OnPlayerDies(false);
			avatarSlides.StopAllCoroutines();
			avatarJumps.Dies();

			CollisionAnimationType collisionAnimType = CollisionAnimationType.NORMAL; 
			// FORWARD and BACKWARD come from the two tagged animations; everything else uses
			// NORMAL.
			switch (tagName) {

			case TAG_FORWARD_ANIM:
				collisionAnimType = CollisionAnimationType.FORWARD;
					break;
				case TAG_BACKWARD_ANIM:
					collisionAnimType = CollisionAnimationType.BACKWARD;
					break;
				default :
					collisionAnimType = CollisionAnimationType.NORMAL;
					break;
			}

			// Calls the camera's death handler a second time after 0.5 s, once the shake has run.
			StartCoroutine("WaitForEndOfShake");

			animPool.SetInteger("HurtAnimType", (int) collisionAnimType);
			animPool.SetBool("IsDead", true);

			if(runBonusManager.HasContinue)
				StartCoroutine("UseContinue");
			else
			{

				if(!dataManager.LadderMode)
				{
					// Outside ladder mode, the character is hurt when the objectives result is
					// below 1 or two faults were taken.
					if(objectivesManager.SendObjectivesResult() < 1 || hasRed())
					{
						HurtPlayer();
					}
					
				}
				StartCoroutine("TestRelaunchGameOnDead");
			}
		}
	}

	
	/// <summary>
	/// After 4 seconds the continue is consumed and the run restarts from the current position
	/// through RetryFromPosition.
	/// </summary>
	IEnumerator UseContinue()
	{
		yield return new WaitForSeconds (4.0f);
		runBonusManager.StopContinue();
		RetryFromPosition();
	}
	
	public void HurtPlayer()
	{
		// Stamps the hurt state with the time manager's unbiased time, then persists the character
		// through playerDataManager.
		currentCharacter.Hurt(timeManager.GetUnbiasedTime());

		playerDataManager.SavePlayerHurt(currentCharacter);
	}
	
	public void UnHurtPlayer()
	{
		currentCharacter.StopHurt();

		playerDataManager.SavePlayerPlayable(currentCharacter);
	}
	
	/// <summary>
	/// The obstacle argument is not used; passing an obstacle only lets the power-up manager
	/// process its current power-up.
	/// </summary>
	public void PassObstacle(GameObject obstacle)
	{
		avatarPowerUpManager.ProcessPowerUp();
	}

	IEnumerator WaitForEndOfShake()
	{
		yield return new WaitForSeconds(0.5f);
		cameraRun.OnPlayerDies (false);
	}
	
	/// <summary>
	/// Ignored once dead. MoveStop is set before the coroutine starts, so every Can check fails
	/// from this frame onward.
	/// </summary>
	public void StopsRunningAndEndOfLevel ()
	{
		if(!IsDead)
		{
			MoveStop = true;

			StartCoroutine(PlayEndOfLevel());
		}
	}

	/// <summary>
	/// The slowdown uses decreaseSpeedDurationForEndOfLevel, but the pause after it uses
	/// decreaseSpeedDuration. Level results are saved only after the celebration ends, and only
	/// outside ladder mode.
	/// </summary>
	IEnumerator PlayEndOfLevel()
	{
		avatarPowerUpManager.StopPowerUp();
		MoveStop = true;

		animPool.SetBool("ReachedEndOfLevel", true);
		avatarSlides.StopAllCoroutines();
		avatarJumps.Dies();
		LandAndWait (false);
		runBonusManager.OnPlayerDies();
		
		yield return new WaitForSeconds(0.6f);

		cameraRun.OnPlayerEndLevel (true);
		yield return StartCoroutine(DecreasePlayerSpeed(decreaseSpeedDurationForEndOfLevel));
		yield return new WaitForSeconds (decreaseSpeedDuration * 0.25f);

		runnerController.StopUpdate = true;
		IsDead = true;

		scoreGUIManager.OnPlayerDies();
		runBonusManager.OnPlayerDies();

		yield return StartCoroutine(CheckCelebration());

		if(!dataManager.LadderMode)
			playerDataManager.SaveLevelCleared(objectivesManager.SendObjectivesResult(), qteManager.IsMatchGesture);
	}
	
	/// <summary>
	/// Skipped while shielded by a fast-forward or super-start power-up; otherwise the score and
	/// the run timer pause while the zone plays.
	/// </summary>
	public void ActivateTrickZone()
	{
		if(isShielded && avatarPowerUpManager.CurrentPowerUp != null)
		{
			if(avatarPowerUpManager.CurrentPowerUp.type == BonusType.FAST_FORWARD || avatarPowerUpManager.CurrentPowerUp.type == BonusType.SUPER_START)
				return;
		}

		StartCoroutine(StartTrickZone());
		if(scoreGUIManager != null) scoreGUIManager.PauseRun ();
		timeManager.PauseRun ();
	}
	
	/// <summary>
	/// The ball mesh appears 0.6 s after the tricks triggers. Once speed reaches 0, the routine
	/// waits for CheckTricks, then polls until the tricks manager deactivates, pauses 0.5 s and
	/// hands off to StopTrickZone.
	/// </summary>
	IEnumerator StartTrickZone()
	{
		runnerController.ldChecker.DeactivateMovingObjects(true);
		avatarPowerUpManager.StopPowerUp();
		runBonusManager.CancelBonus(true);
		MoveStop = true;
		
		animPool.SetTrigger("TricksModeOn");
		animPoolBall.SetTrigger("TricksModeOn");
		animPool.SetBool("TricksMode", true);
		LandAndWait(false);

		yield return new WaitForSeconds(0.6f);
		EnableBallMesh(true);

		avatarSlides.StopAllCoroutines();
		avatarJumps.StopAllCoroutines();
		cameraRun.OnPlayerEnterTricksZone(true);
		yield return StartCoroutine(DecreasePlayerSpeed(decreaseSpeedDurationForEndOfLevel));
		yield return new WaitForSeconds (decreaseSpeedDuration * 0.25f);
		
		runnerController.Speed = 0;

		yield return StartCoroutine(CheckTricks());
		
		while(tricksManager.IsActivated)
			yield return 0;

		yield return new WaitForSeconds(0.5f);
		
		StartCoroutine(StopTrickZone());
	}
	
	IEnumerator StopTrickZone()
	{
		// Sequence: whistle, 0.5 s pause, stop the tricks animation, run trigger, hide the ball,
		// ramp speed up, then restore the camera and set the exact configured speed before
		// resuming score, time and bonuses.
		animPool.SetBool("TricksMode", false);

		StopCoroutine(StartTrickZone());
		
		actionAudioSource.PlayOneShot(whistle);

		
		yield return new WaitForSeconds(0.5f);

		tricksManager.StopTricksAnimation();

		ChangeAnimStateTrigger("runStopTricks");

		EnableBallMesh(false);

		yield return StartCoroutine(IncreasePlayerSpeed(increaseSpeedDurationForTricksZone));

		cameraRun.OnPlayerRunAgain();
		yield return new WaitForSeconds (decreaseSpeedDuration);
		cameraRun.ResetHeightDamping();
		
		runnerController.Speed = dataManager.runnerData.Speed;
		
		scoreGUIManager.ResumeRun();
		timeManager.ResumeRun ();
		runBonusManager.CancelBonus(false);
	}
	
	/// <summary>
	/// Polls each frame until the QTE deactivates, waits 4 s, then shows game over with the gesture
	/// result; the death path passes false and true instead.
	/// </summary>
	IEnumerator CheckCelebration()
	{
		qteManager.Activate();
		
		while(qteManager.IsActivated)
			yield return 0;

		yield return new WaitForSeconds(4.0f);
		
		gameOverManager.DisplayGameOver(qteManager.IsMatchGesture, false);
	}

	/// <summary>
	/// Waits until a gesture matches or gesture checking ends, then 4 more seconds before the trick
	/// zone continues.
	/// </summary>
	IEnumerator CheckTricks()
	{
		tricksManager.Activate();
		
		while(!tricksManager.IsMatchGesture && tricksManager.ChecksGesture)
			yield return 0;

		yield return new WaitForSeconds(4.0f);
	}
	
	IEnumerator TestRelaunchGameOnDead()
	{
		yield return new WaitForSeconds(3.0f);

		gameOverManager.DisplayGameOver(false, true);
	}

	public void Restart()
	{
		// Reloads the scene at build index 0.
		Application.LoadLevel(0);
	}
	
	public bool CanSwitchLane ()
	{
		// Lane switching also requires the input manager to allow horizontal input.
		return (!IsDead && inputManager.HorizontalInputs && !MoveStop);
	}
	
	public bool CanJump()
	{
		return (!IsDead && !MoveStop && avatarJumps.CanJump());
	}

	public bool CanJumpRightAfter()
	{
		return (!IsDead && !MoveStop && avatarJumps.CanJumpRightAfter());
	}

	public bool IsJumping()
	{
		return avatarJumps.IsJumping ();
	}
	public bool IsInTheAir()
	{
		return avatarJumps.IsInTheAir ();
	}

	public bool CanFall()
	{
		return (!IsDead && !MoveStop && avatarJumps.CanFall() );
	}
	
	public bool CanLand()
	{
		// Landing is refused while a slide is still possible, on top of the death and stop checks.
		return (!IsDead && !MoveStop && avatarJumps.CanLand() && !avatarSlides.CanSlide());
	}
	
	public Vector3 GetFallOffset()
	{
		return avatarJumps.FallOffset;
	}

	public Vector3 GetDeathOffset()
	{
		return avatarJumps.DeathOffset;
	}

	public Vector3 GetJumpOffset()
	{
		return avatarJumps.JumpOffset;
	}
	
	/// <summary>
	/// Lands without waiting, marks the pause, forwards the pause message to the camera by name and
	/// returns the animator to RunStart.
	/// </summary>
	void OnRunnerPause()
	{
		LandAndWait(true);
		IsRunnerInPause = true;
		avatarSlides.StopAllCoroutines();
		cameraRun.SendMessage("OnRunnerPause");
		ChangeAnimStateTrigger("RunStart");
	}

	/// <summary>
	/// Reactivates the starter and shows the awaiting-touch effect before clearing the pause flag.
	/// </summary>
	void OnRunnerResume()
	{
		AwaitingEffectNeeded = true;
		runnerController.ReactivateStarter();
		awaitingTouchGUI.StartEffect();
		IsRunnerInPause = false;
	}

	public void SetInAir(bool inAir)
	{
		avatarJumps.SetInAir(inAir);
	}

	public void Land ()
	{
		avatarJumps.Land();
	}

	/// <summary>
	/// StopCoroutine with a string only stops coroutines started with that same string, which is
	/// how Jump and Fall start DoJump and Fall. RunStart is triggered only when requested.
	/// </summary>
	public void LandAndWait (bool playRunStart)
	{
		avatarJumps.StopCoroutine("DoJump");
		avatarJumps.StopCoroutine("Fall");
		avatarSlides.StopSlides();
		avatarJumps.CancelJump(false);
		animPool.ResetTrigger("Slide-Start");
		
		if (playRunStart) ChangeAnimStateTrigger("RunStart");
	}
	
	/// <summary>
	/// Cuts the jump short through CancelJump(true) and goes straight into a slide.
	/// </summary>
	public void LandFaster ()
	{
		avatarJumps.StopCoroutine("DoJump");
		avatarJumps.StopCoroutine("Fall");
		avatarJumps.CancelJump(true);
		avatarSlides.StartCoroutine("DoSlide");
	}

	public void Fall()
	{
		avatarSlides.StopSlides();
		avatarJumps.StopCoroutine("DoJump");
		avatarJumps.StartCoroutine("Fall");
	}
	
	public bool IsFalling ()
	{
		return avatarJumps.IsFalling ();
	}

	public bool IsDead
	{
		set { mDead = value; }
		get { return mDead; }
	}

	public bool MoveStop
	{
		set { mStopMove = value; }
		get { return mStopMove; }
	}

	public bool IsSwitchingLane
	{
		set { mSwitchingLane = value; }
		get { return mSwitchingLane; }
	}

	public void Jump()
	{
		avatarSlides.StopSlides();
		// Started by name so that LandAndWait, LandFaster and Fall can stop it by name.
		avatarJumps.StartCoroutine("DoJump");
	}
	
	public bool IsSliding ()
	{
		return avatarSlides.IsSliding ();
	}
	
	public bool CanSlide()
	{
		// CanSlide requires being on the ground and CanLandFaster requires being in the air, so at
		// most one of them is true at a time.
		return (!IsDead && !MoveStop && avatarSlides.CanSlide() && !IsJumping() && !IsInTheAir());
	}
	
	public bool CanLandFaster()
	{
		return (!IsDead && !MoveStop && avatarSlides.CanSlide() && IsInTheAir());
	}
	
	public void Slides()
	{
		avatarSlides.StartCoroutine("DoSlide");
	}
	
}
