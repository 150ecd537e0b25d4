/*
 * Runs the striker phase. CheckDeathCirconstances stores a Target trigger as currentTarget, and
 * ExitFromTrigger clears it. Slide-up input, when the avatar is alive, not striking and off
 * lane-change cooldown, calls ProcessStrike. With no target it plays a miss with red confetti;
 * with a target it plays the shot, pauses the field and adds 3 points after 1.6 s.
 * WaitForEndOfStrike blocks strikes and lane changes while it runs. StopGamePlay cancels the named
 * coroutines and restores normal time.
 */
using System;
using UnityEngine;
using System.Collections;

public class AvatarStrikerControllerSG : SpecialGamePlay
{
	private const string ESCAPE_TRIGGER_TAG = "EscapeTrigger";
	private const string TARGET_TRIGGER_TAG = "Target";

	private InputManager inputManager;
	private DataManager dataManager;
	
	private bool _isActivated = false;
	private Transform mTransform;
	private AudioSource strikerAudioSource;
	private bool isStricking;
	private GameObject currentTarget;
	private bool isStopped = false;
	
	void Awake() {
		mTransform = transform;
		
		strikerAudioSource = gameObject.AddComponent<AudioSource> ();			
        strikerAudioSource.playOnAwake = false;
        strikerAudioSource.loop = false;
		strikerAudioSource.spatialBlend = 0.0f; 
	}
	
	public override void StartGamePlay() {
		inputManager = InputManager.GetInstance();
		dataManager = DataManager.GetInstance ();
		// The score manager is fetched here rather than in Awake, so AddScore depends on
		// StartGamePlay having run.
		scoreManager = ScoreManager.GetInstance();
		_isActivated = true;
		isStopped = false;
	}
	
	public override void StopGamePlay() {
		isStopped = true;
		
		// Only coroutines started by name stop here; AddScore is started by reference and still
		// runs.
		StopCoroutine("WaitAndGoalSound");
		StopCoroutine("WaitAnndShootSound");
		StopCoroutine("WaitForEndOfStrike");
		isStricking = false;
		Time.timeScale = 1;		
	}
	
	public override bool CheckDeathCirconstances (string tagName, GameObject obj) {
		if (!_isActivated){
			return false;
		}
		
		if (tagName.Equals(ESCAPE_TRIGGER_TAG)) {
			return false;
		}

		if(tagName.Equals(TARGET_TRIGGER_TAG)) {
			SetOnTarget(obj);
			return false;
		}
		
		return true;
	}
	
	private void SetOnTarget(GameObject gameObject) {
		currentTarget = gameObject;
	}
	
	public override void ExitFromTrigger(GameObject obj) {
		// The target is cleared only when its own trigger is left, so leaving an older trigger
		// doesn't drop a newer target.
		if (currentTarget != null && currentTarget.Equals(obj)) {
			currentTarget = null;
		}
	}
	
	public override bool CheckChangeLaneCondition() {
		// Lanes stay locked while a strike runs.
		return !isStricking;
	}

	private void ProcessStrike() {
		if(currentTarget == null) {
			strikerAudioSource.PlayOneShot(bad);
			avatarController.ChangeAnimStateTrigger("Reprise-Fail");
			StopCoroutine("WaitForEndOfStrike");
			StartCoroutine("WaitForEndOfStrike");
			avatarController.ChangeAnimStateTriggerOnBall("Reprise-Fail");
			avatarController.PlaySpecialGamePlayFx(SpecialGamePlayFxType.RED_CONFETTI);
		} else {
			strikerAudioSource.PlayOneShot(good);
			StartCoroutine("WaitAndGoalSound");
			StartCoroutine("WaitAnndShootSound");
			avatarController.ChangeAnimStateTrigger("Reprise");
			// The field runs this coroutine, so its pause isn't tied to this component's
			// coroutines.
			fieldManager.StartCoroutine("StopFieldForStrikerAWhile");
			StopCoroutine("WaitForEndOfStrike");
			StartCoroutine("WaitForEndOfStrike");
			avatarController.ChangeAnimStateTriggerOnBall("Reprise");
			StartCoroutine(AddScore());
		}
	}
	
	private IEnumerator AddScore(){
		yield return new WaitForSeconds(1.6f);
		scoreManager.AddScore(3);
		scoreGuiManager.AddScore(3, fieldManager.goalCagePos);
		avatarController.PlaySpecialGamePlayFx(SpecialGamePlayFxType.GREEN_CONFETTI);
		avatarController.updateScore(++avatarController.goalsCount);
		objectivesManager.OnScoreUpdate();
	}

	private IEnumerator WaitAndGoalSound(){
		yield return new WaitForSeconds(1);
		strikerAudioSource.PlayOneShot (goal);
	}

	private IEnumerator WaitAnndShootSound(){
		yield return new WaitForSeconds(.3f);
		strikerAudioSource.PlayOneShot (shoot);
	}
	
	void Update() {
		if(isStopped) return;
		if (!avatarController.IsDead && inputManager.SlidesUp && !isStricking && avatarController.CanChangeLaneCD ()) {
			ProcessStrike();	
		}
	}
	
	private IEnumerator WaitForEndOfStrike() {
		isStricking = true;
		yield return new WaitForSeconds(.8f);
		Time.timeScale = 0.3f;
		yield return new WaitForSeconds(.25f);
		Time.timeScale = 1;
		// In all, 0.8 + 0.25 + 0.575 = 1.625 scaled seconds, with the middle 0.25 at scale 0.3.
		yield return new WaitForSeconds(.57500005f);
		isStricking = false;
	}
}
