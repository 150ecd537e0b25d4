/*
 * Drives the avatar's vertical jump and fall motion as time-based coroutines that write curve
 * values into a shared JumpStatus. The FallOffset, DeathOffset and JumpOffset properties turn
 * those values into per-frame vertical displacements scaled by Gravity or JumpForce. Tuning values
 * and curves are copied from the data manager once its data is ready, so jumps rely on Reload
 * having finished. DoJump, Fall and FallToDeath set and clear the in-air, falling, apex and
 * cycle-complete flags. The Can... predicates read those flags, along with input and the avatar
 * controller, to decide which move may start next, while the collider swaps between the jump and
 * run sizes from the character's gabarit.
 */
using UnityEngine;
using System.Collections;

public class AvatarJumps : MonoBehaviour
{
	public JumpStatus jumpStatus = new JumpStatus();
	public AvatarController avatarController;
	public CharacterData CurrentCharacter;
	public CapsuleCollider capsuleCollider;

	private InputManager inputManager;
	private DataManager dataManager;

	/// <summary>
	/// mFallOffset backs both FallOffset and JumpOffset; each getter rewrites all three components
	/// before returning a copy.
	/// </summary>
	private Vector3 mFallOffset;
	private Vector3 mDeathOffset;
	private Vector3 mJumpOffset;

	private float JumpTime;
	private float FallTime;
	private float Gravity;
	private float JumpForce;

	private AnimationCurve JumpCurve;
	private AnimationCurve FallCurve;

	private Transform mTransform;

	private bool isDead;

	void Awake()
	{ 
		mTransform = transform;
		inputManager = InputManager.GetInstance();
		dataManager = DataManager.GetInstance();
		Reload();
	}

	void Start()
	{
	}

	/// <summary>
	/// Starts the polling coroutine by name. Until it finishes, the times, forces and curves keep
	/// their previous values, which are zero and null on first load.
	/// </summary>
	public void Reload() {
		StartCoroutine("WaitForDataLoading");
	}

	/// <summary>
	/// Yields one frame at a time while initDataDone is false, then copies all runner tuning at
	/// once.
	/// </summary>
	IEnumerator WaitForDataLoading() {
		while(!dataManager.initDataDone) {
		    yield return 0;
		}
		JumpTime = dataManager.runnerData.JumpTime;
		FallTime = dataManager.runnerData.FallTime;
		Gravity = dataManager.runnerData.Gravity;
		JumpForce = dataManager.runnerData.JumpForce;
		JumpCurve = dataManager.runnerData.JumpCurves;
		FallCurve = dataManager.runnerData.FallCurve;
	}

	/// <summary>
	/// isDead is set before FallToDeath starts because the coroutine reads it at the end: when it
	/// is set, the avatar snaps to the spline height instead of playing the landing animation.
	/// </summary>
	public void Dies()
	{
		isDead = true;
		StartCoroutine("FallToDeath");
	}

    public void Retries() 
    {
        isDead = false;
    }

	/// <summary>
	/// The collider returns to run size only when the controller does not report sliding, so slide
	/// collider settings are kept. Clearing the deltas and flags lets CanJump pass again on the
	/// next check.
	/// </summary>
	public void CancelJump(bool andSlides)
	{
		if(andSlides)
		{
			avatarController.ChangeAnimStateTrigger("Slide-Start");		    	
		}
		
		if(!avatarController.IsSliding())
		{
			capsuleCollider.height = CurrentCharacter.gabarit.runColliderHeight;
			capsuleCollider.center = new Vector3(capsuleCollider.center.x, CurrentCharacter.gabarit.runColliderYCenter, capsuleCollider.center.z);	
		}
		
		jumpStatus.jumpCycleComplete = true;
		jumpStatus.mJumpDelta = 0f;
		jumpStatus.isFalling = false;
		SetInAir(false);
		jumpStatus.mFallDelta = 0f;
		mFallOffset.y = 0;
	}
	
	public void Land()
	{
		if(!avatarController.IsSliding())
		{
			capsuleCollider.height = CurrentCharacter.gabarit.runColliderHeight;
			capsuleCollider.center = new Vector3(capsuleCollider.center.x, CurrentCharacter.gabarit.runColliderYCenter, capsuleCollider.center.z);
		}
		jumpStatus.jumpCycleComplete = true;
	}

	/// <summary>
	/// Each frame f = elapsed / JumpTime runs from 0 toward 1; with JumpTime 0.5, a frame 0.25 s in
	/// samples JumpCurve at 0.5. After the loop mJumpDelta returns to 0 and Jumping turns false,
	/// but jumpCycleComplete stays false until Land or CancelJump sets it.
	/// </summary>
	public IEnumerator DoJump()
	{
		jumpStatus.jumpReachedApex = false;
		jumpStatus.jumpCycleComplete = false;
		capsuleCollider.height = CurrentCharacter.gabarit.jumpColliderHeight;
		capsuleCollider.center = new Vector3(capsuleCollider.center.x, CurrentCharacter.gabarit.jumpColliderYCenter, capsuleCollider.center.z);		
		
		SetInAir(true);
		
		if(!isDead)
		{
			avatarController.ChangeAnimStateTrigger("Jump-Start");
		}

        float tend = Time.time + JumpTime;
        float startTime = Time.time;

		while(Time.time <= tend) {
			float f = (Time.time - startTime)/JumpTime;
			jumpStatus.mJumpDelta = JumpCurve.Evaluate(f);
			yield return new WaitForEndOfFrame();
		}
		jumpStatus.jumpReachedApex = true;
		jumpStatus.mJumpDelta = 0f;
	}
	
	/// <summary>
	/// The target height is the last spline position recorded by the runner controller. This loop
	/// does not move the transform; it waits for it to sink to that height, feeding mFallDelta =
	/// startPos - Lerp(current, target, deltaTime). Example: start 5, current 5, target 1 and
	/// deltaTime 0.02 give Lerp 4.92 and a delta of 0.08.
	/// </summary>
	public IEnumerator FallToDeath()
	{
		jumpStatus.mJumpDelta = 0f;
		jumpStatus.isFalling = true;
		jumpStatus.jumpReachedApex = true;
		jumpStatus.jumpCycleComplete = false;
		
		SetInAir(true);

        float yWhereShouldAvatarBe = avatarController.runnerController.mLastPosOnSpline.y;
        float startPos = mTransform.position.y;
		while(mTransform.position.y > yWhereShouldAvatarBe) {
			jumpStatus.mFallDelta = startPos - Mathf.Lerp(mTransform.position.y, yWhereShouldAvatarBe, Time.deltaTime);
            yield return 0;
        }
        jumpStatus.mFallDelta = 0f;
        
		if(!isDead)
		{
			avatarController.ChangeAnimStateTrigger("Land");
	   	}
		else
		{
			mFallOffset.y = 0;
			mTransform.position = new Vector3(mTransform.position.x, yWhereShouldAvatarBe, mTransform.position.z);
		}
		
		jumpStatus.jumpReachedApex = false;
		jumpStatus.mFallDelta = 0f;
		SetInAir(false);
		jumpStatus.isFalling = false;
	}

	/// <summary>
	/// Uses the same flag setup as FallToDeath but runs on a timer: FallCurve is sampled over
	/// FallTime seconds, and FallOffset scales each sample by deltaTime and Gravity.
	/// </summary>
	public IEnumerator Fall()
	{
		jumpStatus.mJumpDelta = 0f;
		jumpStatus.isFalling = true;
		jumpStatus.jumpReachedApex = true;
		jumpStatus.jumpCycleComplete = false;
		
		SetInAir(true);

        float tend = Time.time + FallTime;
        float startTime = Time.time;

		while(Time.time <= tend) {
			float f = (Time.time - startTime)/FallTime;
			jumpStatus.mFallDelta = FallCurve.Evaluate(f);	
			yield return new WaitForEndOfFrame();
		}
        
        
		if(!isDead)
		{
			avatarController.ChangeAnimStateTrigger("Land");
		}
		else
		{
			mFallOffset.y = 0;
		}
		
		jumpStatus.jumpReachedApex = false;
		jumpStatus.mFallDelta = 0f;
		SetInAir(false);
		jumpStatus.isFalling = false;
	}

	/// <summary>
	/// Needs a completed cycle and no fall in progress.
	/// </summary>
	public bool CanJump()
	{
		return !jumpStatus.Jumping && inputManager.SlidesUp && jumpStatus.jumpCycleComplete && !avatarController.IsDead && !jumpStatus.isFalling && !avatarController.MoveStop;
	}
	
	/// <summary>
	/// Drops the fall check and instead requires an unfinished cycle, so a new jump may start after
	/// the curve ends but before Land runs.
	/// </summary>
	public bool CanJumpRightAfter()
	{
		return !jumpStatus.Jumping && inputManager.SlidesUp && !jumpStatus.jumpCycleComplete && !avatarController.IsDead && !avatarController.MoveStop;
	}

	public bool IsJumping()
	{
		return jumpStatus.Jumping;
	}
	
	public bool IsInTheAir()
	{
		return jumpStatus.mInAir;
	}
	
	public bool IsFalling()
	{
		return jumpStatus.mInAir && jumpStatus.isFalling;
	}

	public bool CanFall()
	{
		return !jumpStatus.isFalling && !jumpStatus.jumpCycleComplete && !avatarController.IsDead && !avatarController.MoveStop;		
	}
	
	public bool CanLand()
	{
		return !jumpStatus.jumpCycleComplete && !avatarController.IsDead && !avatarController.MoveStop;	
	}
	
	public void SetInAir(bool inAir)
	{
		jumpStatus.mInAir = inAir;
	}
	
	public Vector3 FallOffset {
		get {
			mFallOffset.x = 0.0f;
			// Example: mFallDelta 2, deltaTime 0.02 and Gravity 10 give y = -0.4 for this frame.
			mFallOffset.y = -jumpStatus.mFallDelta * Time.deltaTime * Gravity;
			mFallOffset.z = 0.0f;				
			return mFallOffset;
		}
		set {
			mFallOffset = value;	
		}
	}
	
	public Vector3 DeathOffset {
		get {
			mDeathOffset.x = 0.0f;
			mDeathOffset.y = -jumpStatus.mFallDelta * Time.deltaTime * Gravity;
			mDeathOffset.z = 0.0f;				
			return mDeathOffset;
		}
		set {
			mDeathOffset = value;	
		}
	}
	
	public Vector3 JumpOffset {
		get {
			mFallOffset.x = 0.0f;
			mFallOffset.y = jumpStatus.mJumpDelta * Time.deltaTime * JumpForce;
			mFallOffset.z = 0.0f;				
			return mFallOffset;
		}
		set {
			mFallOffset = value;	
		}
	}	
}

public class JumpStatus
{
	public float mJumpDelta;
	public float mFallDelta;
	public bool mInAir;
	public bool jumpReachedApex;
	public bool isFalling;
	/// <summary>
	/// Starts true so the very first jump can pass CanJump.
	/// </summary>
	public bool jumpCycleComplete = true;
	/// <summary>
	/// True only while the jump curve value is positive, so a curve that reaches zero or less
	/// mid-jump reads as not jumping.
	/// </summary>
	public bool Jumping {
		get { return mJumpDelta > 0.0f; }
	}
}
