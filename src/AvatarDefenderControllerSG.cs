/*
 * Runs the slide-tackle phase: Update starts the DoSlide coroutine by name while slide input is
 * held, the avatar is alive and no slide is running. DoSlide shrinks the capsule collider, holds
 * the slide for a minimum time and then for as long as input is held or an obstacle trigger is
 * set, and then hands off to StopSlide, which restores the running collider. The slideStatus flags
 * tie these coroutines to CheckDeathCirconstances, where a hit during a slide scores a tackle
 * instead of killing. Update reads inputManager, which is only assigned in StartGamePlay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AvatarDefenderControllerSG : SpecialGamePlay
{
	private InputManager inputManager;
	private DataManager dataManager;
	private GameObject currentSliddingTrigger;
	/// <summary>
	/// Shared by DoSlide, StopSlide, Update and CheckDeathCirconstances: sliding gates new slides
	/// and deaths, and isSlidingThroughObstacle keeps a slide going.
	/// </summary>
	private SlideStatus slideStatus = new SlideStatus();
	private float SlideMinimumDuration;
	
	private bool _isActivated = false;
	private Transform mTransform;
	private AudioSource slideAudioSource;

	void Awake() {
        mTransform = transform;
		scoreManager = ScoreManager.GetInstance();
	}
	
	public override void StartGamePlay() {
		inputManager = InputManager.GetInstance();
		dataManager = DataManager.GetInstance ();
		
		slideAudioSource = gameObject.AddComponent<AudioSource> ();
		// A spatialBlend of 0 makes the source play as 2D sound, with no distance falloff.
		slideAudioSource.spatialBlend = 0.0f; 
		
        slideAudioSource.playOnAwake = false;
        slideAudioSource.loop = false;
        
		_isActivated = true;
		
		SlideMinimumDuration = dataManager.runnerData.SlideMinimumDuration;
	}
	
	IEnumerator DoSlide() {
		slideAudioSource.clip = slideSounds[Random.Range(0, slideSounds.Length)];
		slideAudioSource.Play();
		
		slideStatus.sliding = true;
       
        // The collider takes the character's slide height and center, so the avatar fits under
        // obstacles until StopSlide restores it.
        capsuleCollider.height = CurrentCharacter.gabarit.slideColliderHeight;
        capsuleCollider.center = new Vector3(capsuleCollider.center.x, CurrentCharacter.gabarit.slideYCenter, capsuleCollider.center.z);

        avatarController.ChangeAnimStateTrigger ("Slide-Start");
		// The fixed 0.25 s plus SlideMinimumDuration is the shortest slide; with a minimum of 0.5
		// the slide lasts at least 0.75 s.
		yield return new WaitForSeconds(.25f);
		yield return new WaitForSeconds(SlideMinimumDuration);
		// Checked once per frame, so the slide ends on the first frame with neither an obstacle
		// trigger set nor slide input held.
		while ((slideStatus.isSlidingThroughObstacle || inputManager.SlidesDown)){
			yield return new WaitForEndOfFrame();
		}	
		StartCoroutine("StopSlide");
	}
	
	/// <summary>
	/// StopCoroutine by name only stops coroutines started by name, so Update and DoSlide start
	/// them by name.
	/// </summary>
	public void StopSlides () {
		slideAudioSource.Stop ();
		slideStatus.sliding = false;
		StopCoroutine ("DoSlide");
		StopCoroutine ("StopSlide");
	}
	
	IEnumerator StopSlide() {
		// Cleared at once, so Update can start a new slide during the end animation.
		slideStatus.sliding = false;

		avatarController.ChangeAnimStateTrigger ("Slide-End");
		yield return new WaitForSeconds(.25f);
		// If a new slide started during the 0.25 s wait, the collider stays at slide size.
		if (!(slideStatus.sliding)){
			slideStatus.isSlidingThroughObstacle = false;
			capsuleCollider.height = CurrentCharacter.gabarit.runColliderHeight;
			capsuleCollider.center = new Vector3(capsuleCollider.center.x, CurrentCharacter.gabarit.runColliderYCenter, capsuleCollider.center.z);
		}
	}
	
	public bool CanSlide () {
		return (inputManager.SlidesDown && !(slideStatus.sliding));
	}
	
	public bool IsSliding () {
		return slideStatus.sliding;
	}
	
	public void SetCurrentSliddingTrigger (GameObject trigger) {
		currentSliddingTrigger = trigger;
		// A non-null trigger sets the obstacle flag that keeps DoSlide's loop running.
		slideStatus.isSlidingThroughObstacle = trigger != null;
	}
	
	public void SetCurrentSliddingTriggerToNull() {
		SetCurrentSliddingTrigger(null);
	}
	
	public override bool CheckDeathCirconstances (string tagName, GameObject obj){
		if (tagName.Equals("EscapeTrigger")) {
			return false;
		}
		
		// While sliding, any hit except an escape trigger counts as a tackle: the counter goes up,
		// 1 point is added and the hit object gets TriggerAnim; death is returned only when not
		// sliding.
		if ((slideStatus.sliding) && (!tagName.Equals("EscapeTrigger"))) {
			avatarController.updateScore(++avatarController.taclesCount);
			slideAudioSource.PlayOneShot(good);
			scoreManager.AddScore(1);
			scoreGuiManager.AddScore(1, mTransform.parent);
			objectivesManager.OnScoreUpdate();
			obj.SendMessage("TriggerAnim");
		}
		
		return (!(slideStatus.sliding));
	}
	
	void Update() {
		if (!avatarController.IsDead && inputManager.SlidesDown && !slideStatus.sliding) {
			StartCoroutine("DoSlide");
		}
	}

}
