/*
 * Turns EasyTouch swipe events into one-frame input flags that other code polls through the
 * singleton returned by GetInstance. While a swipe is in progress, its direction sets the up, down
 * and horizontal flags. When a swipe ends, its angle picks one of five direction flags. Each flag
 * is set by a coroutine, kept for one frame and then cleared, so readers must poll every frame to
 * catch it; Init must run first to create the host object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InputManager : MonoBehaviour {
	private static GameObject instance;
	private static InputManager inputManagerInstance;

	
	/// <summary>
	/// Horizontal swipe direction: -1 for left, 1 for right, 0 otherwise.
	/// </summary>
	private float horizontalRawDir; 
	private bool horizontalInputs;
	private bool slidesUp;
	private bool slidesDown;
	private bool switches;
	private bool swipeTop;
	private bool swipeRightTop;
	private bool swipeRightBot;
	private bool swipeLeftBot;
	private bool swipeLeftTop;

	private KeyMapping[] authorizedKeys;

	public bool SwipeTop { 
		get 
		{ 
			return swipeTop;
		} }
	public bool SwipeRightTop { 
		get 
		{ 
			return swipeRightTop;
		} }
	public bool SwipeRightBot { 
		get 
		{ 
			return swipeRightBot;
		} }
	public bool SwipeLeftBot { 
		get 
		{ 
			return swipeLeftBot;
		} }
	public bool SwipeLeftTop { 
		get 
		{ 
			return swipeLeftTop;
		} }



	/// <summary>
	/// Reuses an object named ~InputManager if one exists, otherwise creates one, then adds this
	/// component and keeps the object across scene loads. GetInstance returns null until this runs.
	/// </summary>
	public static void Init (){
		instance = GameObject.Find ("~InputManager");
		if(instance == null){
			instance = new GameObject();
		}
		instance.name = "~InputManager";
		
		inputManagerInstance = instance.AddComponent<InputManager>();
		DontDestroyOnLoad(instance);
	}

	public void SetOnlyAuthorizedKey (KeyMapping[] keys){
		this.authorizedKeys = keys;
	}

	#region SWIPE EVENTS
	void OnEnable(){
		EasyTouch.On_SwipeStart += On_SwipeStart;
		EasyTouch.On_Swipe += On_Swipe;
		EasyTouch.On_SwipeEnd +=On_SwipeEnd;
	}

	void OnDisable(){
		UnsubscribeEvent();
	}

	void OnDestroy(){
		UnsubscribeEvent();
	}

	/// <summary>
	/// Removing a handler that is not subscribed does nothing for C# events, so calling this from
	/// both OnDisable and OnDestroy is harmless.
	/// </summary>
	void UnsubscribeEvent (){
		EasyTouch.On_SwipeStart -= On_SwipeStart;
		EasyTouch.On_Swipe -= On_Swipe;
		EasyTouch.On_SwipeEnd -=On_SwipeEnd;
	}

	void On_SwipeStart(Gesture gesture){
	}

	void On_Swipe(Gesture gesture){
		StartCoroutine ("SetMobileInputsAtTheEndOfFrame", gesture);
	}

	void On_SwipeEnd(Gesture gesture){
		StartCoroutine ("SetMobileInputs_EndingEvents", gesture);
	}

	/// <summary>
	/// Maps the end angle in degrees to a flag: for example 45 sets swipeRightTop and 90 sets
	/// swipeTop. After yield return 0 the coroutine resumes on the next frame and clears all five
	/// flags.
	/// </summary>
	IEnumerator SetMobileInputs_EndingEvents (Gesture gesture){
		float angle = gesture.GetSwipeOrDragAngle();
		if (angle >= 20 && angle < 70) {
			this.swipeRightTop = true;
		} else if (angle >= 70 && angle < 110) {
			this.swipeTop = true; 
		} else if (angle > 110 && angle < 160) {
			this.swipeLeftTop = true;
		} else if((angle >= -200 && angle < -90) || (angle <= 180 && angle >= 160)) {
			this.swipeLeftBot = true;
		}else if(angle >= -90 && angle < 20) {
			this.swipeRightBot = true;
		}

		yield return 0;
		
		this.swipeTop = false;
		this.swipeRightTop = false;
		this.swipeRightBot = false;
		this.swipeLeftBot = false;
		this.swipeLeftTop = false;
	}


	/// <summary>
	/// Same one-frame pattern as the ending handler: for example a Left swipe gives
	/// HorizontalRawDir -1 and HorizontalInputs true until the next frame.
	/// </summary>
	IEnumerator SetMobileInputsAtTheEndOfFrame (Gesture gesture){
		this.slidesUp = gesture.swipe == EasyTouch.SwipeType.Up;
		this.slidesDown = gesture.swipe == EasyTouch.SwipeType.Down;

		if (gesture.swipe == EasyTouch.SwipeType.Left){
			horizontalRawDir = -1f;
			this.horizontalInputs = true;
		}
		else if (gesture.swipe == EasyTouch.SwipeType.Right){
			horizontalRawDir = 1f;
			this.horizontalInputs = true;
		}
		else{
			horizontalRawDir = 0f;
			this.horizontalInputs = false;
		}

		yield return 0;
		
		this.slidesUp = false;
		this.slidesDown = false;
		this.horizontalInputs = false;
		horizontalRawDir = 0f;
	}
	#endregion
	
	public static InputManager GetInstance (){
		return inputManagerInstance;
	}

	void Update (){

	}
	
	#region SETTERS AND GETTERS
	
	public bool HorizontalInputs {
		get { return this.horizontalInputs; }
	}
	
	public float HorizontalRawDir {
		get { return this.horizontalRawDir; }
	}
	
	public bool SlidesUp {
		get { return this.slidesUp; }
	}
	
	public bool SlidesDown {
		get { return this.slidesDown; }
	}
	
	public bool Switches {
		get { return this.switches; }
	}
	#endregion
}
