/*
 * Moves a bus along an ordered array of checkpoints and turns a camera between left, center and
 * right views in response to EasyTouch swipes. A swipe-end event sets input flags that last one
 * frame. Update reads them and, once the matching 0.2-second cooldown is over, steps the
 * checkpoint index or changes the rotation state, then starts a LeanTween and a cooldown
 * coroutine. Moves also fade checkpoints behind the bus and notify the GUI manager. SelectSlot
 * jumps straight to a given checkpoint and view.
 */
using UnityEngine;
using System.Collections;

public class BusMovementManager : MonoBehaviour {

	private Transform mTransform;
	public Transform mCamera;

	public BusGUIManager busGUIManager;
	public BusCheckpointData[] checkpoints;
	private BusCheckpointData currentCheckpoint;
	private int currentIndexPosition;

	public LeanTweenType movePosLeanTweenType = LeanTweenType.easeInOutSine;
	public LeanTweenType rotationLeanTweenType = LeanTweenType.easeInOutSine;
	public float moveDuration = 1.0f;
	public float rotationDuration = 1.0f;
	private bool movementCooldownOver = true;
	private bool rotationCooldownOver = true;

	private BusMovementType currentMovementType;

	private BusRotationType currentRotationType;

	private LTDescr moveTween;
	private LTDescr rotationTween;

	public UnityEngine.Vector3 leftEulerAngles;
	public UnityEngine.Vector3 rightEulerAngles;
	public UnityEngine.Vector3 centerEulerAngles;

	public UnityEngine.AudioSource mAudioSource;
	public UnityEngine.AudioClip swipeAudioClip;
	private bool canPlaySwipeSound = true;

	private float horizontalRawDir;
	private bool horizontalInputs;
	private bool slidesUp;
	private bool slidesDown;

	/// <summary>
	/// ResetBus reads checkpoints[0] here, so the array must hold at least one entry before Awake
	/// runs.
	/// </summary>
	void Awake () 
	{
		mTransform = this.transform;
		ResetBus();
	}

	void Start () 
	{
	}

	/// <summary>
	/// Limits the swipe sound to one play per second; calls made while the flag is down end at once
	/// without playing.
	/// </summary>
	IEnumerator PlaySwipeSound()
	{
		if (!canPlaySwipeSound)
			yield break;
		canPlaySwipeSound = false;
		mAudioSource.PlayOneShot(swipeAudioClip);
		yield return new WaitForSeconds(1f);
		canPlaySwipeSound = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Down swipes advance to the next checkpoint and up swipes go back; both are ignored while
		// the movement cooldown is running.
		if (movementCooldownOver)
		{
			if (slidesDown)
			{
				NewMovement(BusMovementType.FRONT);
				StartCoroutine(PlaySwipeSound());
			}
			else if (slidesUp)
			{
				NewMovement(BusMovementType.BACK);
				StartCoroutine(PlaySwipeSound());
			}
		}

		if (rotationCooldownOver)
		{
			// A left swipe stores -1 and so turns the camera RIGHT, while a right swipe stores +1
			// and turns it LEFT.
			if (horizontalInputs && horizontalRawDir < 0f)
			{
				RotateTo(BusRotationType.RIGHT);
				StartCoroutine(PlaySwipeSound());
			}
			else if (horizontalInputs && horizontalRawDir > 0f)
			{
				RotateTo(BusRotationType.LEFT);
				StartCoroutine(PlaySwipeSound());
			}
		}
	}


	/// <summary>
	/// Sets the input flags from the swipe direction, then clears them all after yielding one
	/// frame, so Update sees each swipe for a single frame only.
	/// </summary>
	IEnumerator SetMobileInputsAtTheEndOfFrame(Gesture gesture)
	{
		slidesUp = gesture.swipe == EasyTouch.SwipeType.Up;
		slidesDown = gesture.swipe == EasyTouch.SwipeType.Down;

		if (gesture.swipe == EasyTouch.SwipeType.Left)
		{
			horizontalRawDir = -1f;
			horizontalInputs = true;
		}
		else if (gesture.swipe == EasyTouch.SwipeType.Right)
		{
			horizontalRawDir = 1f;
			horizontalInputs = true;
		}
		else
		{
			horizontalRawDir = 0f;
			horizontalInputs = false;
		}

		yield return 0;
		slidesUp = false;
		slidesDown = false;
		horizontalInputs = false;
		horizontalRawDir = 0f;
	}

	void On_SwipeStart(Gesture gesture)
	{
	}

	void On_Swipe(Gesture gesture)
	{
	}

	void On_SwipeEnd(Gesture gesture)
	{
		StartCoroutine("SetMobileInputsAtTheEndOfFrame", gesture);
	}

	void OnEnable()
	{
		// These handlers hook static EasyTouch events, so they are removed on both disable and
		// destroy; removing a handler that is already gone does nothing.
		EasyTouch.On_SwipeStart += On_SwipeStart;
		EasyTouch.On_Swipe += On_Swipe;
		EasyTouch.On_SwipeEnd += On_SwipeEnd;
	}

	void OnDisable()
	{
		UnsubscribeEvent();
	}
	
	void OnDestroy()
	{
		UnsubscribeEvent();
	}
	
	void UnsubscribeEvent()
	{
		EasyTouch.On_SwipeStart -= On_SwipeStart;
		EasyTouch.On_Swipe -= On_Swipe;
		EasyTouch.On_SwipeEnd -= On_SwipeEnd;
	}

	/// <summary>
	/// BACK stops at index 0 and FRONT at checkpoints.Length - 1. For example, with three
	/// checkpoints at index 2, FRONT changes nothing and the GUI is not notified.
	/// </summary>
	private void NewMovement(BusMovementType newType)
	{
		currentMovementType = newType;

		switch (currentMovementType)
		{
		case BusMovementType.BACK:
			if (currentIndexPosition - 1 >= 0)
			{
				currentIndexPosition--;
				
				MoveToNextPosition();
				
				busGUIManager.OnChangePointOfView();
			}
			break;
		case BusMovementType.FRONT:
			if (currentIndexPosition + 1 < checkpoints.Length)
			{
				currentIndexPosition++;
				
				MoveToNextPosition();
				busGUIManager.OnChangePointOfView();
			}
			break;
		}
	}

	/// <summary>
	/// Works as a three-state toggle: from NONE a swipe goes to the requested side, from the
	/// opposite side it returns to NONE, and a swipe toward the current side does nothing. For
	/// example, RIGHT then LEFT ends centered.
	/// </summary>
	private void RotateTo(BusRotationType inputRotation)
	{
		switch (inputRotation)
		{
		case BusRotationType.LEFT:
			if (currentRotationType != BusRotationType.LEFT)
			{
				if (currentRotationType == BusRotationType.NONE)
				{
					currentRotationType = inputRotation;
					RotateCamera();
					busGUIManager.OnChangePointOfView();
				}
				else if (currentRotationType == BusRotationType.RIGHT)
				{
					currentRotationType = BusRotationType.NONE;
					RotateCamera();
					busGUIManager.OnChangePointOfView();
				}
			}
			break;
		case BusRotationType.RIGHT:
			if (currentRotationType != BusRotationType.RIGHT)
			{
				if (currentRotationType == BusRotationType.NONE)
				{
					currentRotationType = inputRotation;
					RotateCamera();
					busGUIManager.OnChangePointOfView();
				}
				else if (currentRotationType == BusRotationType.LEFT)
				{
					currentRotationType = BusRotationType.NONE;
					RotateCamera();
					busGUIManager.OnChangePointOfView();
				}
			}
			break;
		}
	}

	private void ChooseNewRotation()
	{
	}

	private void RotateCamera()
	{
		UnityEngine.Vector3 newRotation;
		if (currentRotationType == BusRotationType.LEFT)
		{
			newRotation = leftEulerAngles;
		}
		else if (currentRotationType == BusRotationType.RIGHT)
		{
			newRotation = rightEulerAngles;
		}
		else
		{
			newRotation = centerEulerAngles;
		}

		// Cancelling the running rotation and starting from the camera's current angles lets a new
		// swipe redirect the turn smoothly mid-tween.
		if (rotationTween != null) LeanTween.cancel(mCamera.gameObject, rotationTween.uniqueId );

		rotationTween = LeanTween.rotateLocal(mCamera.gameObject, newRotation, rotationDuration).setFrom(mCamera.localEulerAngles).setEase(rotationLeanTweenType);

		StartCoroutine(WaitForRotationCooldown());
	}

	private void MoveToNextPosition()
	{
		// Checkpoints with a lower index than the new position get Fade(true); all others get
		// Fade(false).
		for (int i = 0; i < checkpoints.Length; i++)
		{
			checkpoints[i].Fade(i < currentIndexPosition);
		}

		currentCheckpoint = checkpoints[currentIndexPosition];

		// The 0.2 s cooldown is shorter than the default 1 s move, so a later swipe can arrive
		// mid-move. The old tween is then cancelled and the new one starts from the current
		// position.
		if (moveTween != null) LeanTween.cancel(mTransform.gameObject, moveTween.uniqueId );

		moveTween = LeanTween.move(mTransform.gameObject, currentCheckpoint.transform.position, moveDuration).setFrom(mTransform.position).setEase(movePosLeanTweenType);

		StartCoroutine(WaitForMovementCooldown());
	}

	/// <summary>
	/// If the checkpoint is not in the array, the index stays as it was and the bus moves to the
	/// current checkpoint.
	/// </summary>
	private void MoveToNextPosition(BusCheckpointData newCheckpoint)
	{
		for (int i = 0; i < checkpoints.Length; i++)
		{
			if (newCheckpoint == checkpoints[i])
			{
				currentIndexPosition = i;
				break;
			}
		}

		MoveToNextPosition();
	}

	private IEnumerator WaitForMovementCooldown()
	{
		movementCooldownOver = false;
		yield return new WaitForSeconds(.2f);
		movementCooldownOver = true;
	}

	private IEnumerator WaitForRotationCooldown()
	{
		rotationCooldownOver = false;
		yield return new WaitForSeconds(.2f);
		rotationCooldownOver = true;
	}

	private void ResetBus()
	{
		currentIndexPosition = 0;
		movementCooldownOver = true;
		currentCheckpoint = checkpoints[currentIndexPosition];
		MoveToNextPosition();
		RotateTo(BusRotationType.NONE);
	}

	/// <summary>
	/// Sets position and view directly, bypassing the index bounds checks and the three-state
	/// rotation rule; an unknown checkpoint leaves the index unchanged.
	/// </summary>
	private void RotateAndMoveToNext(BusRotationType rotateType, BusCheckpointData checkpoint)
	{
		for (int i = 0; i < checkpoints.Length; i++)
		{
			if (checkpoint == checkpoints[i])
			{
				currentIndexPosition = i;
				break;
			}
		}
		for (int i = 0; i < checkpoints.Length; i++)
		{
			checkpoints[i].Fade(i < currentIndexPosition);
		}

		currentCheckpoint = checkpoints[currentIndexPosition];
		
		LeanTween.move(mTransform.gameObject, currentCheckpoint.transform.position, moveDuration).setFrom(mTransform.position).setEase(movePosLeanTweenType);

		currentRotationType = rotateType;
		UnityEngine.Vector3 newRotation;
		if (currentRotationType == BusRotationType.LEFT)
		{
			newRotation = leftEulerAngles;
		}
		else if (currentRotationType == BusRotationType.RIGHT)
		{
			newRotation = rightEulerAngles;
		}
		else
		{
			newRotation = centerEulerAngles;
		}
		
		LeanTween.rotateLocal(mCamera.gameObject, newRotation, rotationDuration).setFrom(mCamera.localEulerAngles).setEase(rotationLeanTweenType);
		
		StartCoroutine(WaitForMovementCooldown());
		StartCoroutine(WaitForRotationCooldown());
	}

	/// <summary>
	/// Uses the rotation and checkpoint stored on the selector's bus slot.
	/// </summary>
	public void SelectSlot(CharacterSelector selector)
	{
		RotateAndMoveToNext(selector.busSlot.rotateType, selector.busSlot.checkpoint);
	}

	private IEnumerator WaitBeforeRotate()
	{
		yield return new WaitForSeconds(1f);
		RotateCamera();
	}
}
