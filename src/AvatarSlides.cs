/*
 * Drives the avatar's slide. DoSlide shrinks the capsule collider to the character's slide shape
 * and plays a random sound and animation triggers. It keeps sliding for the minimum duration plus
 * any extensions, and while a slide trigger is set. StopSlide then restores the run shape.
 * SlideStatus holds the shared state: IsSliding reads it and SetCurrentSliddingTrigger sets it.
 */
using UnityEngine;
using System.Collections;

public class SlideStatus
{
	public bool sliding;
	public bool isSlidingThroughObstacle;
}

public class AvatarSlides : MonoBehaviour
{
	public AvatarController avatarController;
	
	public CharacterData CurrentCharacter;
	
	private InputManager inputManager;
	
	private DataManager dataManager;
	
	private SlideStatus slideStatus = new SlideStatus();
	
	private GameObject currentSliddingTrigger;
	
	public CapsuleCollider capsuleCollider;
	
	public AudioSource mAudioSource;
	public AudioClip [] slideSounds;	
	
	private float SlideMinimumDuration;
	
	private float CurrentSlideMinimumDuration;
	
	/// <summary>
	/// canAddDuration limits extensions to one per SlideMinimumDuration; waitLoop is true from the
	/// loop animation until StopSlide.
	/// </summary>
	private bool canAddDuration = true;
	private bool waitLoop = false;
	private bool isWaitingForMultipleSlides = false;

	private void Awake()
	{
		dataManager = DataManager.GetInstance();
		
		Reload();
	}
	
	private void Start()
	{
		inputManager = InputManager.GetInstance();
	}
	
	public void Reload()
	{
		StartCoroutine("WaitForDataLoading");
	}
	
	/// <summary>
	/// Checks once per frame until DataManager finishes loading; until then both durations stay 0.
	/// </summary>
	private IEnumerator WaitForDataLoading()
	{
		while (!dataManager.initDataDone)
		{
			yield return 0;
		}
		
		SlideMinimumDuration = dataManager.runnerData.SlideMinimumDuration;
		CurrentSlideMinimumDuration = SlideMinimumDuration;
	}
	
	private IEnumerator DoSlide()
	{
		slideStatus.sliding = true;
		
		mAudioSource.clip = slideSounds[Random.Range(0, slideSounds.Length)];
		mAudioSource.Play();
		
		capsuleCollider.height = CurrentCharacter.gabarit.slideColliderHeight;
		capsuleCollider.center = new Vector3(capsuleCollider.center.x, CurrentCharacter.gabarit.slideYCenter, capsuleCollider.center.z);
		
		avatarController.ChangeAnimStateTrigger("Slide-Start");
		
		yield return new WaitForSeconds(0.25f);	
		waitLoop = true;
		
		avatarController.ChangeAnimStateTrigger("Slide-Loop");

		// After this fixed wait, a second wait of CurrentSlideMinimumDuration follows, and Update
		// can lengthen it. With a 0.5 s minimum and one extension, the slide lasts 0.25 + 0.5 +
		// 1.0 s before the obstacle check.
		yield return new WaitForSeconds(SlideMinimumDuration);

		float slideTime = Time.time;
		while (Time.time - slideTime < CurrentSlideMinimumDuration)
		{
			yield return new WaitForEndOfFrame();
		}
		
		// The run collider is not restored while a slide trigger is set.
		while(slideStatus.isSlidingThroughObstacle)
		{
			yield return new WaitForEndOfFrame();
		}
		
		StartCoroutine("StopSlide");
	}
	
	/// <summary>
	/// Cancels both coroutines but leaves the collider and animation as they are.
	/// </summary>
	public void StopSlides()
	{
		mAudioSource.Stop();
		
		StopCoroutine("DoSlide");
		StopCoroutine("StopSlide");
		
		slideStatus.sliding = false;
	}
	
	private IEnumerator StopSlide()
	{	
		waitLoop = false;
		
		slideStatus.sliding = false;
		
		avatarController.ChangeAnimStateTrigger("Slide-End");
		
		// Drops any extensions so the next slide starts from the base minimum.
		CurrentSlideMinimumDuration = SlideMinimumDuration;
		
		yield return new WaitForSeconds(0.25f);
		
		// Skips restoring the run collider if a new slide began during the 0.25 s end animation.
		if(!slideStatus.sliding)
		{
			slideStatus.isSlidingThroughObstacle = false;
			
			capsuleCollider.height = CurrentCharacter.gabarit.runColliderHeight;
			capsuleCollider.center = new Vector3(capsuleCollider.center.x, CurrentCharacter.gabarit.runColliderYCenter, capsuleCollider.center.z);
		}
	}
	
	public bool CanSlide()
	{
		return inputManager.SlidesDown && !slideStatus.sliding;
	}
	
	public bool IsSliding()
	{
		return slideStatus.sliding;
	}
	
	public void SetCurrentSliddingTrigger(GameObject trigger)
	{
		currentSliddingTrigger = trigger;
		
		slideStatus.isSlidingThroughObstacle = (trigger != null);
	}
	
	public void SetCurrentSliddingTriggerToNull()
	{
		SetCurrentSliddingTrigger(null);
	}
	
	/// <summary>
	/// While the loop animation plays and slide input is held, this adds one more minimum duration,
	/// at most once per SlideMinimumDuration.
	/// </summary>
	void Update() {
		if (waitLoop && canAddDuration && inputManager.SlidesDown && slideStatus.sliding) {
			StartCoroutine(WaitForAddDurationCooldown());
			CurrentSlideMinimumDuration += SlideMinimumDuration;
		}
	}
	
	IEnumerator WaitForAddDurationCooldown() {
		canAddDuration = false;
		yield return new WaitForSeconds(SlideMinimumDuration);
		canAddDuration = true;
	}
}
