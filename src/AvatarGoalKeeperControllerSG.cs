/*
 * Runs the goalkeeper phase: Update turns one of five swipes per frame into a dive animation, a
 * mirrored or normal scale and a target index from 0 to 4, and CheckMovement compares that index
 * with currentTargetIndex. A match records SUCCEED, plays the matching hit animation on the ball
 * and adds 4 points after 1.5 s. A mismatch records FAILED, which FailedMovement reports.
 * WaitForEndOfStrike blocks further swipes for the dive's length and briefly slows time. After
 * StopGamePlay, the isStopped flag makes Update and the target and ball handlers do nothing until
 * StartGamePlay clears it.
 */
using System.Collections;
using UnityEngine;

public class AvatarGoalKeeperControllerSG : SpecialGamePlay
{
	private const string ESCAPE_TRIGGER_TAG = "EscapeTrigger";
	private const string TARGET_TRIGGER_TAG = "Target";

	/// <summary>
	/// -1 matches no swipe index, so every dive fails until NewTargetAppear sets a target.
	/// </summary>
	private int currentTargetIndex = -1;
	
	private InputManager inputManager;
	private DataManager dataManager;
	
	private bool _isActivated = false;
	private Transform mTransform;
	private FailedMovementType movementType;
	/// <summary>
	/// True while WaitForEndOfStrike runs; Update ignores swipes in that time.
	/// </summary>
	private bool isTryingToStopBall;
	private AudioSource goalKeeperAudioSource;
	private Transform currentTarget;
	private bool isStopped = false;
	
	void Awake() {
		mTransform = transform;
		scoreManager = ScoreManager.GetInstance();
		
		goalKeeperAudioSource = gameObject.AddComponent<AudioSource> ();
			
        goalKeeperAudioSource.playOnAwake = false;
        goalKeeperAudioSource.loop = false;
		goalKeeperAudioSource.spatialBlend = 0.0f; 
	}
	
	public override void StartGamePlay() {
		inputManager = InputManager.GetInstance();
		dataManager = DataManager.GetInstance ();
		
		_isActivated = true;
		isStopped = false;
	}
	
	public override void StopGamePlay() {
		isStopped = true;
		// The strike coroutine may be stopped during its slow-motion step, so the time scale is
		// set back to normal here.
		Time.timeScale = 1;
		StopCoroutine("WaitForEndOfStrike");
		isTryingToStopBall = false;
		fieldManager.StopCurrentGamePlay();
	}
	
	public override FailedMovementType FailedMovement () {
		return movementType;
	}
				
	public override bool CheckDeathCirconstances (string tagName, GameObject obj) {
		// Nothing kills the keeper in this phase, and the next override blocks lane changes.
		return false;
	}
	
	public override bool CheckChangeLaneCondition() {
		return false;
	}
	
	/// <summary>
	/// The index uses Update's numbering: 0 and 1 top, 2 and 3 bottom, 4 middle. The 1 or -1 passed
	/// along equals the x scale that Update sets for that index. Other indices play no animation.
	/// </summary>
	public void FailedBall(int index) { 
		if(isStopped) return;
		goalKeeperAudioSource.PlayOneShot(bad);
		// Both clips are fired at once and play over each other.
		goalKeeperAudioSource.PlayOneShot(goal);

        switch (index)
        {
            case 0:
                avatarController.PlayAnimOverrideOnBall("Goal-Top", 1);
                break;
            case 1:
                avatarController.PlayAnimOverrideOnBall("Goal-Top", -1);
                break;
            case 2:
                avatarController.PlayAnimOverrideOnBall("Goal-Bot", -1);
                break;
            case 3:
                avatarController.PlayAnimOverrideOnBall("Goal-Bot", 1);
                break;
            case 4:
                avatarController.PlayAnimOverrideOnBall("Goal-Mid", 1);
                break;
        }
	}

    public void SuccessStop(int index)
    {
		if(isStopped) return;
		goalKeeperAudioSource.PlayOneShot(good);

        switch (index)
        {
            case 0:
                avatarController.PlayAnimOverrideOnBall("Hit-Top", 1);
                break;
            case 1:
                avatarController.PlayAnimOverrideOnBall("Hit-Top", -1);
                break;
            case 2:
                avatarController.PlayAnimOverrideOnBall("Hit-Bot", -1);
                break;
            case 3:
                avatarController.PlayAnimOverrideOnBall("Hit-Bot", 1);
                break;
            case 4:
                avatarController.PlayAnimOverrideOnBall("Hit-Mid", 1);
                break;
        }
    }
	
	private void ResetPlayerSuccess() {
		movementType = FailedMovementType.NONE;
	}
	
	private void NewTargetAppear(int index) {
		if(isStopped) return;
		currentTargetIndex = index;
	}
	
	private void SetCurrentTarget(Transform trans){
		if(isStopped) return;
		currentTarget = trans;
	}
	
	void Update() {
		if(isStopped) return;
		// Only the first matching swipe in this order is handled in a frame. Bottom dives last 3
		// s, top dives 3.083 s and the middle dive 1.708 s.
		if (!avatarController.IsDead && !isTryingToStopBall) {
			if (inputManager.SwipeLeftBot) {
				avatarController.ChangeAnimStateTrigger ("Bot-Right");
				StopCoroutine("WaitForEndOfStrike");
				StartCoroutine("WaitForEndOfStrike", 3f);
				// A scale x of -1 mirrors the avatar, so the left dives reuse the right-side
				// animations.
				mTransform.localScale = new Vector3(-1, 1, 1);
				CheckMovement(2);
			} else if (inputManager.SwipeLeftTop) {
				avatarController.ChangeAnimStateTrigger ("Top-Right");
				StopCoroutine("WaitForEndOfStrike");
				StartCoroutine("WaitForEndOfStrike", 3.083f);
				mTransform.localScale = new Vector3(-1, 1, 1);
				CheckMovement(1);
			} else if (inputManager.SwipeTop) {
				avatarController.ChangeAnimStateTrigger ("Mid");
				StopCoroutine("WaitForEndOfStrike");
				StartCoroutine("WaitForEndOfStrike", 1.708f);
				mTransform.localScale = new Vector3(1, 1, 1);
				CheckMovement(4);
			} else if (inputManager.SwipeRightBot) {
				avatarController.ChangeAnimStateTrigger ("Bot-Right");
				StopCoroutine("WaitForEndOfStrike");
				StartCoroutine("WaitForEndOfStrike", 3f);
				mTransform.localScale = new Vector3(1, 1, 1);
				CheckMovement(3);
			} else  if (inputManager.SwipeRightTop) {
				avatarController.ChangeAnimStateTrigger ("Top-Right");
				StopCoroutine("WaitForEndOfStrike");
				StartCoroutine("WaitForEndOfStrike", 3.083f);
				mTransform.localScale = new Vector3(1, 1, 1);
				CheckMovement(0);
			}
		}
	}
	
	private void CheckMovement (int movement) {
		// For example, target 3 with SwipeRightBot gives index 3 and a success; any other swipe is
		// a failure.
		if (movement == currentTargetIndex) {
			movementType = FailedMovementType.SUCCEED;
			SuccessStop(movement);
			StartCoroutine(AddScore());
		} else {
			movementType = FailedMovementType.FAILED;
		}
	}
	
	private IEnumerator AddScore(){
		yield return new WaitForSeconds(1.5f);
		avatarController.updateScore(++avatarController.goalsStoppedCount);
		scoreManager.AddScore(4);
		objectivesManager.OnScoreUpdate();
		// Falls back to the keeper's own transform when no target transform has been set.
		scoreGuiManager.AddScore(4, currentTarget != null ? currentTarget : mTransform);
	}
	
	/// <summary>
	/// WaitForSeconds counts scaled time, so the 0.4 s at scale 0.3 takes about 1.33 real seconds.
	/// The final wait subtracts the 0.75 s already spent: with a duration of 3, it waits 2.25 s,
	/// for 3 scaled seconds in all.
	/// </summary>
	private IEnumerator WaitForEndOfStrike(float duration) {
		isTryingToStopBall = true; 
		yield return new WaitForSeconds(.35f);
		Time.timeScale = 0.3f;
		goalKeeperAudioSource.PlayOneShot (goalKeeperStop);
		yield return new WaitForSeconds(.4f);
		Time.timeScale = 1;
		yield return new WaitForSeconds(duration-.75f);
		isTryingToStopBall = false; 
	}

}
