/*
 * Entering shows a swipe or text tutorial through the shared TutoGUIManager; a coroutine then
 * records the expected direction, sets the avatar's MoveStop and enables skipping. While skipping
 * is enabled, Update waits for matching input, performs the move (slide, jump or lane switch
 * through runner flags), hides the tutorial and resets Time.timeScale to 1. Leaving hides the
 * tutorial and cancels the pending coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutoTrigger : MonoBehaviour
{
	private TutoGUIManager tutoGUIManager;
	private AvatarController avatarController;
	private InputManager inputManager;
	public TutoType type;
	public SwipeDirection swipeDirection;
	public string textToDisplay;

	// Use this for initialization
	void Start()
	{
		tutoGUIManager = TutoGUIManager.GetInstance();
		avatarController = AvatarController.GetInstance();
		inputManager = InputManager.GetInstance();
	}

	// Update is called once per frame
	void Update()
	{
		// CanSkipTuto and CurrentTutoDirection sit on the shared manager, so every TutoTrigger
		// polls the same state.
		if (tutoGUIManager.CanSkipTuto)
		{
			bool hasPlayerReactToTuto = false;
			switch (tutoGUIManager.CurrentTutoDirection)
			{
				case SwipeDirection.NONE:
					hasPlayerReactToTuto = Input.anyKey;
					break;
				case SwipeDirection.DOWN:
					hasPlayerReactToTuto = inputManager.SlidesDown;
					if (hasPlayerReactToTuto)
					{
						avatarController.Slides();
					}
					break;
				case SwipeDirection.LEFT:
					// The sign of HorizontalRawDir picks the side, and the raw value is handed to
					// the runner as the lane switch direction.
					hasPlayerReactToTuto = inputManager.HorizontalInputs && inputManager.HorizontalRawDir < 0;
					if (hasPlayerReactToTuto)
					{
						avatarController.runnerController.tutoSwitchLane = true;
						avatarController.runnerController.tutoSwitchLaneValue = inputManager.HorizontalRawDir;
					}
					break;
				case SwipeDirection.RIGHT:
					hasPlayerReactToTuto = inputManager.HorizontalInputs && inputManager.HorizontalRawDir > 0;
					if (hasPlayerReactToTuto)
					{
						avatarController.runnerController.tutoSwitchLane = true;
						avatarController.runnerController.tutoSwitchLaneValue = inputManager.HorizontalRawDir;
					}
					break;
				case SwipeDirection.UP:
					hasPlayerReactToTuto = inputManager.SlidesUp;
					if (hasPlayerReactToTuto)
					{
						avatarController.Jump();
					}
					break;
				default:
					break;
			}
			if (hasPlayerReactToTuto)
			{
				tutoGUIManager.StopDisplayTuto();
				Time.timeScale = 1;
			}
		}
	}

	/// <summary>
	/// Takes no collider, so any object entering fires it, with no tag check.
	/// </summary>
	void OnTriggerEnter()
	{
		tutoGUIManager.StopDisplayWithoutDelay();

		if (type == TutoType.SWIPE)
		{
			tutoGUIManager.DisplaySwipe(swipeDirection);
			StartCoroutine(SetMoveStop(true));
		}
		else if (type == TutoType.TEXT)
		{
			tutoGUIManager.DisplayText(textToDisplay);
			StartCoroutine(SetMoveStop(true));
		}
	}

	void OnTriggerExit()
	{
		tutoGUIManager.StopDisplayTuto();
		avatarController.MoveStop = true;
		// Cancels a pending SetMoveStop so it cannot enable skipping after the player has left.
		StopAllCoroutines();
	}

	IEnumerator SetMoveStop(bool moveStop)
	{
		// Waiting 0 seconds still defers to a later frame, so skipping cannot be enabled in the
		// frame the tutorial appears.
		yield return new WaitForSeconds(0);
		if (type == TutoType.SWIPE)
		{
			tutoGUIManager.CurrentTutoDirection = swipeDirection;
		}
		else
		{
			tutoGUIManager.CurrentTutoDirection = SwipeDirection.NONE;
		}
		avatarController.MoveStop = moveStop;
		tutoGUIManager.CanSkipTuto = true;
	}
}
