/*
 * Shows tutorial prompts during the run. DisplayText and DisplaySwipe set time to slowScale and
 * show either a localized message or an animated hand-and-arrow swipe hint. StopDisplayTuto and
 * StopDisplayWithoutDelay hide the text and restore normal time; the first does so after about one
 * real second. Waits are multiplied by Time.timeScale because WaitForSeconds counts scaled time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TutoGUIManager : MonoBehaviour
{
	public GameObject tutoGUI;
	public GameObject textBackground;
	public Text textToDisplay;
	public GameObject arrow;
	public GameObject hand;
	public RectTransform startingPosition;
	public RectTransform finalPosition;

	private bool displayTuto = false;
	private static TutoGUIManager instance;
	
	private Quaternion originalRotation;
	private Quaternion originalHandRotation;
	private LocalizationManager localizationManager;
	private DataManager dataManager;
	private RunnerController runnerController;
	private bool canSkipTuto = false;
	/// <summary>
	/// At 0.01, gameplay runs a hundred times slower while a prompt is shown.
	/// </summary>
	private float slowScale = 0.01f;
	
	private SwipeDirection currentTutoDirection = SwipeDirection.NONE;
	
	public bool CanSkipTuto
	{
		get{ return canSkipTuto; }
		set{ canSkipTuto = value; }
	}
	
	public SwipeDirection CurrentTutoDirection
	{
		get{ return currentTutoDirection;}
		set{ currentTutoDirection = value; }
	}

	public static TutoGUIManager GetInstance ()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
		originalRotation = arrow.transform.rotation;
		originalHandRotation = hand.transform.rotation;	
	}
	
	void Start()
	{
		dataManager = DataManager.GetInstance();
		localizationManager = dataManager.getLocalizationManager();
		runnerController = RunnerController.GetInstance();
	}
	
	public void StopDisplayWithoutDelay()
	{
		CanSkipTuto = false;
		// A new prompt follows: the delayed stop of the previous one must not hide it.
		StopCoroutine("ProcessStopDisplayingWithDelay");
		ProcessStopDisplaying();
	}
	
	public void StopDisplayTuto()
	{
		CanSkipTuto = false;
		// The coroutine is started by name so that StopCoroutine with the same name in
		// StopDisplayWithoutDelay can cancel it.
		StartCoroutine("ProcessStopDisplayingWithDelay");
	}
	
	IEnumerator ProcessStopDisplayingWithDelay()
	{
		// With timeScale at 0.01, this waits 0.01 game seconds, which take about one real second.
		yield return new WaitForSeconds(1f*Time.timeScale);
		ProcessStopDisplaying ();
	}
	
	void ProcessStopDisplaying()
	{
		// Once the prompt is hidden, further stop calls do nothing, so timeScale is reset once per
		// prompt.
		if(displayTuto)
		{
			displayTuto = false;
			textBackground.gameObject.SetActive(false);
			textToDisplay.text = " ";
			Time.timeScale = 1f;
		}
	}
	
	public void DisplayText(string text)
	{
		displayTuto = true;
		Time.timeScale = slowScale;
		tutoGUI.SetActive(true);
		textBackground.SetActive (true);
		textToDisplay.text = localizationManager.GetText(text);
	}
	
	public void DisplaySwipe(SwipeDirection direction)
	{
		// Restoring the stored rotations first stops repeated calls from stacking rotations; the
		// arrow and hand then turn by opposite angles about Z.
		arrow.transform.rotation = originalRotation;
		hand.transform.rotation = originalHandRotation;
		switch(direction)
		{
		case SwipeDirection.UP:
			//do nothing
			break;
		case SwipeDirection.DOWN:
			arrow.transform.Rotate(new Vector3(0, 0, 180));
			hand.transform.Rotate(new Vector3(0, 0, -180));
			break;
		case SwipeDirection.LEFT:
			arrow.transform.Rotate(new Vector3(0, 0, 90));
			hand.transform.Rotate(new Vector3(0, 0, -90));
			break;
		case SwipeDirection.RIGHT:
			arrow.transform.Rotate(new Vector3(0, 0, -90));
			hand.transform.Rotate(new Vector3(0, 0, 90));
			break;
		default:
			break;
		}
		// ProcessSwipe hides the hint on its own but leaves time slowed, so a stop call is still
		// needed to restore timeScale.
		displayTuto = true;
		StartCoroutine(ProcessSwipe());
	}
	
	IEnumerator ProcessSwipe()
	{
		Time.timeScale = slowScale;
		tutoGUI.SetActive(true);
		arrow.SetActive(true);
		// The hand starts from the start marker each time, then glides to the final marker with an
		// ease-out.
		hand.transform.position = startingPosition.transform.position;
		
		yield return new WaitForSeconds(1.5f*Time.timeScale);
		LeanTween.move(hand, finalPosition.transform.position, 1f*Time.timeScale).setEase(LeanTweenType.easeOutExpo);
		
		yield return new WaitForSeconds(1f*Time.timeScale);
		
		// Scaled like the waits above, so it lasts about 0.5 real seconds.
		yield return new WaitForSeconds(0.5f*Time.timeScale);
		arrow.SetActive (false);
		tutoGUI.SetActive (false);
		yield return null;
	}
}
