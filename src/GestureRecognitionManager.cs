using UnityEngine;
using System.Collections;

/// <summary>
/// Runs one timed drawing challenge: records strokes on the touch pad and checks the drawing after
/// a short pause once the finger lifts.
/// </summary>
public class GestureRecognitionManager : MonoBehaviour {

	#region variables

	private GREngine _grEngine;
	private float _countdownTimeLeft;
	private bool _isActivated;

	private bool _checksGesture = true;

	public Camera guiCamera;
	public TouchPad touchPad;
	public Transform drawTransform;
	public ParticleEmitter emitter;
	
	public QteResult gestureResults;
	public Vector3 particlesOffset;
	public float autoCheckGestureCountdown;
	private bool isPaused;
	#endregion
	
	#region properties
	
	public bool IsActivated {
		get { return _isActivated; }
	}

	public bool ChecksGesture
	{
		get{return _checksGesture;}
	}

	#endregion
	
	#region singleton-pattern
	
	private static GestureRecognitionManager instance;
	
	public static GestureRecognitionManager GetInstance()
	{
		return instance;
	}
	
	#endregion
	
	void Awake ()
	{
		instance = this;
		// The orthographic size sets the scale of the gesture drawing area.
		guiCamera.orthographicSize = 240; // qui change la taille du gestionnaire de gestes
	}
	
	#region methods
	
	public GREngine Load(string gestureDataText)
	{
		GREngine engine  = new GREngine();
		engine.LoadLibraryFromString( gestureDataText );
		return engine;
	}
	
	public void Init( GREngine grEngine )
	{
		_grEngine = grEngine;
	}
	
	/// <summary>
	/// Call once per frame; returns the matched gesture name on the frame the countdown ends,
	/// otherwise an empty string.
	/// </summary>
	public string ProcessGestureDetection()
	{
		if( !_isActivated )
		{
			return string.Empty;
		}
		
		// A countdown of 0 means idle; TouchDown sets it to 0 so no check runs while a stroke is
		// being drawn.
		if( _countdownTimeLeft > 0.0f  )
		{
			_countdownTimeLeft -= Time.deltaTime;
			// Clamped to 0 so the check runs only once per countdown.
			if (_countdownTimeLeft <= 0.0f)
			{
				_countdownTimeLeft = 0.0f;
				return CheckGesture();
			}
		}
		return string.Empty;
	}
	public void ClearParticles (){
		this._grEngine.ResetEngine();
		this.emitter.ClearParticles();
	}
	/// <summary>
	/// Handles touch pad events: begins, moves and ends the current stroke.
	/// </summary>
	public void TouchPadDelegate(TouchPad.TOUCH_EVENT touchEvent, Vector3 touchPosition,Vector3 _touchPositionOnScreen)
	{
		switch( touchEvent )
		{
		//Left mouse button/touch down
			case TouchPad.TOUCH_EVENT.TouchDown:
				// While paused a new stroke cannot begin, but moves and lifts still reach the
				// engine.
				if( !isPaused )
				{
			_grEngine.BeginStroke( _touchPositionOnScreen.x, _touchPositionOnScreen.y );
			drawTransform.position = touchPosition + particlesOffset;
			emitter.emit = true;
			this._countdownTimeLeft = 0.0f;
				}
			break;
			//Left mouse button/touch move
			case TouchPad.TOUCH_EVENT.TouchMove:
			_grEngine.MoveStroke( _touchPositionOnScreen.x, _touchPositionOnScreen.y );
			this.drawTransform.position = touchPosition + particlesOffset;
			break;
			//Left mouse button/touch up
			case TouchPad.TOUCH_EVENT.TouchUp:
			_grEngine.EndStroke();
			emitter.emit = false;
			// Lifting the finger starts the wait before checking, so a sign can be drawn in
			// several strokes.
			_countdownTimeLeft = autoCheckGestureCountdown;
			break;
		}
	}
	
	/// <summary>
	/// Check the gesture and clear matching process
	/// </summary>
	/// <returns>
	/// Returns name if gesture was found, otherwise returns "" if no matching gestures
	/// </returns>
	private string CheckGesture()
	{
		GREGesture matchingGesture = _grEngine.MatchCurrentStrokesToGesture();
		if(  matchingGesture != null )
		{
			return matchingGesture.Name;
		}
		else //No gesture was matched, clear engine
		{
		_grEngine.ResetEngine();
			emitter.emit = false;
			emitter.ClearParticles();
		return string.Empty;
		}
	}
	
	void Start ()
	{
	}
	
	/// <summary>
	/// Init must be called first; TouchPadDelegate dereferences the engine.
	/// </summary>
	public void Activate(float duration)
	{
		this.touchPad.enabled = true;
		touchPad.SetTouchPadDelegate(TouchPadDelegate);
		this._countdownTimeLeft = 0.0f;
		this._isActivated = true;
		this._checksGesture = true;
		// Started by name so Deactivate can stop it before a later challenge begins.
		StartCoroutine("WaitQteDuration", duration);
	}
	
	public void Deactivate()
	{
		StopCoroutine("WaitQteDuration");
		this.touchPad.enabled = false;
		this._isActivated = false;
		emitter.emit = false;
		emitter.ClearParticles();
	}

	public void Pause (){
		isPaused = true;
	}

	public void UnPause (){
		isPaused = false;
	}

	/// <summary>
	/// When the time is up the manager deactivates itself, which QteManager reads as a failure.
	/// </summary>
	IEnumerator WaitQteDuration(float duration){
		yield return new WaitForSeconds(duration);
		this._isActivated = false;
		this._checksGesture = false;
		
	}
	#endregion
}
