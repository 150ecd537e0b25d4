/*
 * Moves a runner along Curvy splines each frame and turns player input into lane switches, jumps
 * and slides. Awake caches the manager singletons and starts WaitForDataLoading, which sets
 * initDone once data, resources and the spline are ready; until then Update returns at once. A run
 * starts when Return is pressed or OnClickOnStart is called while the HUD allows it. From then on,
 * Update advances TF by Speed * deltaTime and adds the spline's movement to the transform. Lane
 * switches and spline hand-overs replace Spline and TF through raycasts, and the remaining gap to
 * the spline point is closed gradually.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[ExecuteInEditMode]
public class RunnerController : MonoBehaviour
{
	#region variables
	/// <summary>
	/// Metres per second along the spline, fed to MoveBy as Speed * Time.deltaTime; zeroed when no
	/// following spline exists and restored from oldSpeed or RetryOldSpeed at the next start.
	/// </summary>
	public float Speed = 8;
	/// <summary>
	/// Units per second by which an airborne runner is pulled toward the spline point; at 6 and 60
	/// fps that is 0.1 per frame.
	/// </summary>
	public float Gravity = 6;
	/// <summary>
	/// Fraction of the remaining ground offset removed per second, so a lane change eases out
	/// instead of moving at constant speed.
	/// </summary>
	public float SwitchLaneSpeed = 2;
	public float SwitchLaneSpeedInAir = 2;
	
	/// <summary>
	/// Ray length for sideways lane checks; the DOWN length is used to find the next spline when
	/// the current one ends.
	/// </summary>
	private const int MAX_RAYCAST_DISTANCE_SIDES = 3;
	private const int MAX_RAYCAST_DISTANCE_DOWN = 15;
	private const int MAX_RAYCAST_DISTANCE_FORWARD = 4;
	public Transform avatarTransform;
	public ScoreGUIManager scoreManager;
	private DistanceManager distanceManager;
	private TimeManager timeManager;
	public RunnerSmoothFollow cameraRun;
	public CurvySpline Spline;
	/// <summary>
	/// Normalised position on Spline, 0 at its start and 1 at its end; it is reset whenever Spline
	/// is replaced.
	/// </summary>
	public float TF;
	public bool SetOrientation;
	private float currentDistanceInMeters;
	/// <summary>
	/// Whole metres along the current spline; only positive steps are reported, so after a
	/// hand-over from 40 to a new spline's 2, nothing is sent and counting resumes from 2.
	/// </summary>
	private int roundedCurrentVal;
	private int lastRoundedCurrentVal;
	
	public AvatarController avatarController;
	public LayerMask layerMask;
	public LDChecker ldChecker;
	
	private InputManager inputManager;
	private DataManager dataManager;
	private Transform mTransform;
	private bool initDone;	
	private bool firstTry = true;
	
	/// <summary>
	/// Spline point from the previous frame; only the difference to this frame's point is added to
	/// the transform, so jump and lane offsets survive.
	/// </summary>
	public Vector3 mLastPosOnSpline;
	/// <summary>
	/// Gates all spline movement in Update; set when the first start is accepted.
	/// </summary>
	public bool waitToStartComplete;
	/// <summary>
	/// Cleared by OnRunnerResume, so the start input must be given again before input is read or
	/// the start sequence reruns.
	/// </summary>
	public bool startRun;

	#region goundedvariables
	/// <summary>
	/// False for 0.5 s after FallFromObstacle fires, so the Land trigger is sent at most once in
	/// that window.
	/// </summary>
	private bool canFallFromObstacle = true;
	/// <summary>
	/// Raises every raycast origin 0.75 units above the transform.
	/// </summary>
	private Vector3 rayCastVerticalOffset;
	public int obstacleLayer;
	#endregion goundedvariables
	private LevelLoader levelLoader;
	public AvatarObjectivesManager objectivesManager;
	public CameraShake cameraShake;
	private Vector3 newPosOnSpline;
	/// <summary>
	/// Set in Awake; GetInstance returns null before that and the last awakened controller
	/// afterwards.
	/// </summary>
	private static RunnerController instance;
	
	// switch lane sound variables
	public AudioSource actionAudioSource;
	public AudioClip[] switchLaneSounds;
	public AudioClip switchImpossible;

	public ScoreGUIManager scoreGuiManager;

    public bool tutoSwitchLane = false;
    public float tutoSwitchLaneValue = 0f;
	
	/// <summary>
	/// Set only by WaitForStartSwitch, 0.15 s after a start; player lane input is ignored until
	/// then.
	/// </summary>
	private bool canSwitchDirAtStart = false;
	public AvatarPowerUpManager powerUpManager;
	public AchievementManager achievementManager;
	public BonusData superStartBonus;
	#endregion

	public static RunnerController GetInstance()
	{
		return instance;
	}

	public bool StopUpdate = false;
	
	/// <summary>
	/// UI start request, handled in Update just like Return and cleared when the run starts.
	/// </summary>
	bool clickedOnStart = false;
	IEnumerator WaitForStartSwitch()
	{
		yield return new WaitForSeconds(0.15f);
		canSwitchDirAtStart = true;
	}
    void Awake()
    {
        rayCastVerticalOffset = new Vector3(0, 0.75f, 0);
        instance = this;
        // Layer index used to tell obstacle hits from spline hits in
        // RaycastForFollowUpSplineSimple.
        obstacleLayer = LayerMask.NameToLayer("Obstacle");
        inputManager = InputManager.GetInstance();
        dataManager = DataManager.GetInstance();
        distanceManager = DistanceManager.GetInstance();
        timeManager = TimeManager.GetInstance();
        mTransform = transform;

        if (dataManager != null)
        {
            levelLoader = dataManager.GetLevelLoader();
        }

        Reload();
    }
    /// <summary>
    /// Starts the readiness wait by name; initDone is not cleared here, so Update keeps running if
    /// it was already set.
    /// </summary>
    public void Reload()
    {
        StartCoroutine("WaitForDataLoading");
    }
	/// <summary>
	/// Polls once per frame, in order: DataManager exists, its data is initialised, LDChecker has
	/// loaded resources, Spline is assigned and initialised. It then initialises objectives and
	/// sets initDone.
	/// </summary>
	IEnumerator WaitForDataLoading()
	{
        while (dataManager == null)
            yield return 0;

        while (!dataManager.initDataDone)
            yield return 0;

        while (ldChecker.IsLoadingResources)
            yield return 0;

        while ((Spline == null) || (Spline != null && !Spline.IsInitialized))
            yield return 0;

        objectivesManager.Init();
        initDone = true;
    }

	/// <summary>
	/// Checked when a run starts; the bonus is then applied once and the flag cleared.
	/// </summary>
	public bool IsOnSuperStart{get;set;}
	public void ReactivateStarter()
	{
		panelStart.enabled = true;
	}

	/// <summary>
	/// Ignored while the HUD does not yet allow running; otherwise stored for the next Update to
	/// act on.
	/// </summary>
	public void OnClickOnStart(bool clicked)
	{
		if(!objectivesManager.hud.CanRunAfterObjectivesDisplayed())
			return;

		clickedOnStart = clicked;
	}

    public Image panelStart;
	/// <summary>
	/// Turns off the half super start effect, waits 0.1 s, then grants superStartBonus through the
	/// power-up manager.
	/// </summary>
	IEnumerator WaitAndEnableSuperStart()
	{
		powerUpManager.EnableHalfSuperStartEffect(false);
		yield return new WaitForSeconds(0.1f);
		
		powerUpManager.PicksUp(superStartBonus);
	}

    /// <summary>
    /// Spline point at TF after the last movement or lane switch, returned by
    /// GetCurrentLanePosition.
    /// </summary>
    private Vector3 currentLanePosition;
    /// <summary>
    /// Saved by OnRunnerPause and restored at the next start when nonzero.
    /// </summary>
    public float oldSpeed = 0f;
    /// <summary>
    /// Set by OnRunnerResume; at the next start it stops the awaiting effect and starts post-retry
    /// invincibility.
    /// </summary>
    private bool backFromGS = false;
	// Update is called once per frame
    void Update()
    {
        if (!initDone || avatarController.IsRunnerInPause || StopUpdate)
            return;

        // TF 0.25 on a 200 m spline gives 50 m.
        currentDistanceInMeters = TF * Spline.Length;
		
		roundedCurrentVal = Mathf.RoundToInt(currentDistanceInMeters);
		if (distanceManager != null && roundedCurrentVal > lastRoundedCurrentVal)
		{
			distanceManager.UpdateDistance(roundedCurrentVal - lastRoundedCurrentVal);
            if (scoreManager != null)
			    scoreManager.UpdateDistance();
		}
		lastRoundedCurrentVal = roundedCurrentVal;

        // Since && binds tighter than ||, pattern testing starts a run regardless of HUD and pause
        // state.
        if(!levelLoader.IsLoading())
        if (ldChecker.testCurrentPatterns || objectivesManager.hud.CanRunAfterObjectivesDisplayed() && !scoreGuiManager.IsOnPause
        )
        {
            if (Input.GetKeyDown(KeyCode.Return) || clickedOnStart)
            {
                if (!startRun)
                {
					panelStart.enabled = false;
                    clickedOnStart = false;
					
					if(IsOnSuperStart){
						StartCoroutine("WaitAndEnableSuperStart");
						IsOnSuperStart = false;
					}

					// firstTry makes these achievements count once per controller instance; player
					// types and world ids outside the listed cases add none.
					if (achievementManager != null && firstTry)
					{
						firstTry = false;
						achievementManager.UpdateAchievement(AchievementType.ACH_RUN_START,1, false, true);
						switch (dataManager.chosen_CharacterData.playerType)
						{
						
						case PlayerType.ATTACK:
							achievementManager.UpdateAchievement(AchievementType.ACH_RUN_STRICKER,1, false, true);
							break;
						case PlayerType.DEFENSE:
							achievementManager.UpdateAchievement(AchievementType.ACH_RUN_DEFENDER,1, false, true);
							break;
						case PlayerType.MIDDLE:
							achievementManager.UpdateAchievement(AchievementType.ACH_RUN_MIDDLE,1, false, true);
							break;
						case PlayerType.GOAL_KEEPER:
							achievementManager.UpdateAchievement(AchievementType.ACH_RUN_KEEPER,1, false, true);
							break;
						}
						
						// Ladder mode reads the world id from the ladder zone; otherwise it comes
						// from the current level's zone.
						switch ((dataManager.LadderMode ? dataManager.GetCurrentLadderZone() : dataManager.GetCurrentLevelData().zoneData).ladderWorldId)
						{
							
						case 0:
							achievementManager.UpdateAchievement(AchievementType.ACH_RUN_DISTRICT_1,1, false, true);
							break;
						case 1:
							achievementManager.UpdateAchievement(AchievementType.ACH_RUN_DISTRICT_2,1, false, true);
							break;
						case 2:
							achievementManager.UpdateAchievement(AchievementType.ACH_RUN_DISTRICT_3,1, false, true);
							break;
						case 3:
							achievementManager.UpdateAchievement(AchievementType.ACH_RUN_DISTRICT_4,1, false, true);
							break;
						}
					}
					
					if (oldSpeed != 0f)
                        Speed = oldSpeed;

                    // to allow lanes swithcing at the right time
                    StartCoroutine(WaitForStartSwitch());

                    ldChecker.DeactivateMovingObjects(false);
					
					if (scoreGuiManager != null)
                        scoreGuiManager.ResumeRun();
                    timeManager.ResumeRun();
					

					// Placed after the oldSpeed restore, so after a retry RetryOldSpeed wins.
					if(avatarController.WaitForRetry) {
						avatarController.AwaitingEffectNeeded = false;
						avatarController.awaitingTouchGUI.StopEffect();
						avatarController.StartCoroutine("SetInvincibleAfterRetry");
						Speed = avatarController.RetryOldSpeed;
					}

					if(backFromGS) {
						avatarController.AwaitingEffectNeeded = false;
						avatarController.awaitingTouchGUI.StopEffect();
						backFromGS = false;
						avatarController.StartCoroutine("SetInvincibleAfterRetry");
					}
                    if (cameraRun != null)
                        cameraRun.OnRunnerResume();
					waitToStartComplete = true;

                    // update kpi time record
                    if (timeManager.GetStartTime() < 0)
                        timeManager.OnPlayerStartsRun();

                    if (objectivesManager != null && objectivesManager.hud != null)
                        objectivesManager.hud.OnStartRun();

					avatarController.ChangeAnimStateTrigger("run");
					startRun = true;
                }
            }
        }

        // While dead, the death offset moves the runner and the spline block below is skipped.
        if (avatarController.IsDead)
            mTransform.Translate(avatarController.GetDeathOffset(),Space.World);
				
        if (waitToStartComplete && Spline && Spline.IsInitialized && !avatarController.IsDead)
        {
            // Outside Play mode the transform is only snapped to the spline point at TF, with no
            // movement or input.
            if (! Application.isPlaying)
            {
                if (Spline.Interpolate(TF) != mTransform.position)
                    mTransform.position = Spline.Interpolate(TF);
                return;
            }


            // MoveBy takes direction by reference; PingPong clamping makes it negative when the
            // spline's end is reached.
            int direction = 1;
            // Records the spline before any lane switch this frame, for the hand-over test below.
            CurvySpline splineMovedOn = Spline;


            // Move along the Spline render path
            newPosOnSpline = Spline.MoveBy(ref TF, ref direction, Speed * Time.deltaTime, CurvyClamping.PingPong);
            // Orient the transform to the spline path
            Vector3 currentTangent = Spline.GetTangent(TF);

            // Adds only the spline's movement this frame, keeping any existing offset from the
            // spline point.
            mTransform.position += newPosOnSpline - mLastPosOnSpline;

            currentLanePosition = Spline.Interpolate(TF);

            if (startRun)
            {
                // HorizontalRawDir is read every eligible frame.
                if (avatarController.CanSwitchLane() && canSwitchDirAtStart)
                {
                        SwitchLane(inputManager.HorizontalRawDir);
                }
                // SwitchLane clears tutoSwitchLane, so the tutorial switch happens once.
                if (tutoSwitchLane)
                    SwitchLane(tutoSwitchLaneValue);

                if (avatarController.CanJump())
                    avatarController.Jump();

                // Land-faster takes priority over sliding when both are allowed.
                if (avatarController.CanSlide() && !avatarController.CanLandFaster())
                    avatarController.Slides();

                if (avatarController.CanLandFaster())
                    avatarController.LandFaster();

                mTransform.forward = currentTangent;

                if (SetOrientation)
                    avatarTransform.rotation = Spline.GetOrientationFast(TF);
            }

            // PingPong clamping flips direction at the spline's end, so a direction other than 1
            // means this spline has run out and the runner must hand over to the next one, unless
            // a lane switch in this frame has already put it on another spline.
            if (direction != 1 && Spline == splineMovedOn)
            {
                float followingSplineTF;
                CurvySpline checkForFollowingSplineResult = null;
                // Casts 15 units straight down from 0.75 above the runner; obstacle hits are not
                // rejected here.
                RayCastObstacleResult rayCastResultFollow = RaycastForFollowUpSplineSimple(Vector3.down, out checkForFollowingSplineResult, out followingSplineTF, MAX_RAYCAST_DISTANCE_DOWN, false,true);
                if (rayCastResultFollow == RayCastObstacleResult.NONE)
                {
                    Spline = checkForFollowingSplineResult;
                    TF = followingSplineTF;
                }

                if (checkForFollowingSplineResult == null)
                    checkForFollowingSplineResult = ldChecker.GetFollowingSpline(Spline);

                // Whether found by raycast or by LDChecker, TF is taken from the point nearest the
                // runner; this replaces the hit-point TF set above.
                if (checkForFollowingSplineResult != null)
                {
                    Spline = checkForFollowingSplineResult;
                    TF = checkForFollowingSplineResult.GetNearestPointTF(mTransform.position);
                    newPosOnSpline = Spline.Interpolate(TF);
					// A vertical gap above 0.1 to the new spline puts the runner in the air.
					avatarController.SetInAir(Mathf.Abs((newPosOnSpline-mTransform.position).y) > 0.1f);
                }
                else
                {
                    Speed = 0;
                }
            }

            Vector3 offset = mTransform.position - newPosOnSpline;
            if (!avatarController.IsJumping())
            {
                // The 0.03 squared threshold is about 0.17 units; below it the runner counts as on
                // the spline.
                if (offset.sqrMagnitude > 0.03f)
                {  
                    if (avatarController.IsInTheAir())
                    {
                        if (avatarController.CanFall())
                            avatarController.Fall();

                        if (offset.sqrMagnitude > 0.02f)
                        {
                            mTransform.position = mTransform.position - (offset.normalized * Gravity * Time.deltaTime);

                            if (!avatarController.IsFalling())
                            {
                                // if off someting, nhgiher than ground
                                if (mTransform.position.y - mLastPosOnSpline.y >= 0.4f)
                                {
                                    StartCoroutine("FallFromObstacle");
                                }

                            }
                        }
                    }
                    else
                    {
                        avatarController.IsSwitchingLane = true;
                        // At SwitchLaneSpeed 2 and 60 fps, each frame removes about 3.3% of the
                        // remaining offset.
                        mTransform.position -= (offset * SwitchLaneSpeed * Time.deltaTime);
                    }
                }
                else
                {
                    // Within the threshold the lane change is done, and any landing or in-air
                    // state is resolved.
                    avatarController.IsSwitchingLane = false;
                    if (avatarController.CanLand())
                    {
                        avatarController.Land();
                    }

                    if (avatarController.IsInTheAir())
                    {
                        avatarController.SetInAir(false);
                    }
                }

            }
            else
            {
                // jump
                mTransform.Translate(avatarController.GetJumpOffset(), Space.World);
                mLastPosOnSpline = mTransform.position;
            }

            // Stored for next frame's movement delta.
            mLastPosOnSpline = newPosOnSpline;
        }

    }

    /// <summary>
    /// Only the sign of directionToSwitch matters, since the ray direction is scaled by
    /// distanceCheck. On NONE, TrySwitchLane has already moved Spline and TF to the neighbouring
    /// lane and Update eases the transform across. On OBSTACLE, blocked feedback plays only when
    /// grounded and not sliding. REACH_EDGE does nothing.
    /// </summary>
    public void SwitchLane(float directionToSwitch)
    {
        tutoSwitchLane = false;

        RayCastObstacleResult switchResult = TrySwitchLane(directionToSwitch * mTransform.right);

        if (switchResult == RayCastObstacleResult.NONE)
        {
            if (!avatarController.IsSliding() && !avatarController.IsInTheAir())
                avatarController.ChangeAnimStateTrigger(directionToSwitch > 0 ? "R-switch" : "L-switch");

            currentLanePosition = Spline.Interpolate(TF);
            // Keeps this frame's offset computation in Update based on the new lane's point.
            newPosOnSpline = currentLanePosition;

            actionAudioSource.PlayOneShot(switchLaneSounds[Random.Range(0,switchLaneSounds.Length)]);
        }
        else if (switchResult == RayCastObstacleResult.OBSTACLE)
        {
            if (!avatarController.IsInTheAir() && !avatarController.IsSliding())
            {
                avatarController.ChangeAnimStateTrigger(directionToSwitch > 0 ? "R-switch_impossible" : "L-switch_impossible");
                actionAudioSource.PlayOneShot(switchImpossible);

                if (cameraShake != null)
                    cameraShake.OnSmallShake();
            }
        }
    }

    /// <summary>
    /// One Land trigger per 0.5 s; calls made during the wait exit at once.
    /// </summary>
    IEnumerator FallFromObstacle()
    {
        if (canFallFromObstacle)
        {
            canFallFromObstacle = false;
            avatarController.ChangeAnimStateTrigger("Land");

            yield return new WaitForSeconds(0.5f);

            canFallFromObstacle = true;
        }
    }
	
    /// <summary>
    /// Commits the new spline and TF only on NONE and returns the result for SwitchLane's feedback.
    /// </summary>
    private RayCastObstacleResult TrySwitchLane(Vector3 dir)
    {
        CurvySpline checkForFollowingSplineResult;
        float followingSplineTF;
        RayCastObstacleResult rayCastResultFollow = RaycastForFollowUpSplineSimple(dir, out checkForFollowingSplineResult, out followingSplineTF, MAX_RAYCAST_DISTANCE_SIDES, true, false);

        if (rayCastResultFollow == RayCastObstacleResult.NONE)
        {
            Spline = checkForFollowingSplineResult;
            TF = followingSplineTF;
        }

        return rayCastResultFollow;
    }
	
    public Vector3 GetCurrentLanePosition()
    {
        return currentLanePosition;
    }

    public Vector3 GetCurrentSplinePosition()
    {
        return Spline.Interpolate(TF);
    }

    public Quaternion GetCurrentSplineRotation()
    {
        return Spline.GetOrientationFast(TF);
    }

    /// <summary>
    /// Casts from 0.75 above the transform along dir, up to distanceCheck, against layerMask. With
    /// checkForObstacles, an obstacle-layer first hit gives OBSTACLE. A hit carrying a CurvySpline
    /// gives NONE with that spline and the TF nearest the hit point. applyVerticalOffset does not
    /// change the origin; it only decides whether an obstacle-layer hit may still be taken as a
    /// spline.
    /// </summary>
    private RayCastObstacleResult RaycastForFollowUpSplineSimple(Vector3 dir, out CurvySpline newSpline, out float newTF, float distanceCheck, bool checkForObstacles, bool applyVerticalOffset)
    {
        newSpline = null;
        newTF = 0;
        Ray r = new Ray(mTransform.position + rayCastVerticalOffset, dir * distanceCheck);
        RaycastHit hit;

        if (!applyVerticalOffset)
        {
            if (Physics.Raycast(r, out hit, distanceCheck, layerMask))
            {
                if (checkForObstacles && hit.collider.gameObject.layer == obstacleLayer)
                {
                    return RayCastObstacleResult.OBSTACLE;
                }

                if (hit.collider.gameObject.layer != obstacleLayer)
                {
                    newSpline = hit.collider.transform.GetComponent<CurvySpline>();
                    if (newSpline)
                    {
                        newTF = newSpline.GetNearestPointTF(hit.point);
                        return RayCastObstacleResult.NONE;
                    }
                }
            }
        }
        else
        {
            if (Physics.Raycast(r, out hit, distanceCheck, layerMask))
            {
                if (checkForObstacles && hit.collider.gameObject.layer == obstacleLayer)
                {
                    return RayCastObstacleResult.OBSTACLE;
                }

                newSpline = hit.collider.transform.GetComponent<CurvySpline>();

                if (newSpline)
                {
                    newTF = newSpline.GetNearestPointTF(hit.point);
                    return RayCastObstacleResult.NONE;
                }
            }
        }

        // Returned when nothing is hit or the hit object has no CurvySpline; newSpline stays null
        // and newTF 0.
        return RayCastObstacleResult.REACH_EDGE;
    }

    /// <summary>
    /// Zeroes Speed after saving it in oldSpeed; the next start restores it.
    /// </summary>
    private void OnRunnerPause()
    {
        ldChecker.DeactivateMovingObjects(true);
        oldSpeed = Speed;
        Speed = 0f;
    }

    /// <summary>
    /// Makes the next start input rerun the start sequence, including the post-retry invincibility.
    /// </summary>
    private void OnRunnerResume()
    {
        backFromGS = true;
        startRun = false;
    }
}
