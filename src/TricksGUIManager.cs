/*
 * Shows trick feedback: a localized trick name that pops in with a tilt and goes back after two
 * seconds, and a multiplier box that bounces on each update. When the trick display stops, the box
 * flies to the score HUD's ball icon. StartDisplayScore puts the box back, since the stop
 * animation leaves it moved and shrunk.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TricksGUIManager : MonoBehaviour
{
	public RectTransform tricksGUI;
	public ScoreGUIManager scoreGUIManager;
	public Text nameToDisplay;
	
	public RectTransform textInitialPosition;
	public RectTransform textFinalPosition;
	
	private DataManager dataManager;
	private LocalizationManager localizationManager;
	
	public Text scoreText;
	public GameObject scoreBox;
	public RectTransform scoreInitialPosition;
	
	void Start () 
	{
		dataManager = DataManager.GetInstance();
		localizationManager = dataManager.getLocalizationManager();
		
		// Starts at 0.1 scale so DisplayName can grow it to full size.
		nameToDisplay.rectTransform.localScale=new Vector3(0.1f,0.1f,0.1f);
		
		scoreText.enabled=false;
	}
	
	public void DisplayName(TrickData trick)
	{
		nameToDisplay.gameObject.SetActive(true);
		nameToDisplay.text=localizationManager.GetText(trick.nameToDisplay);
		// Moves, scales and tilts by 8 degrees at once; ResetNameToDisplay undoes all three after
		// 2 s and hides the name 0.5 s later.
		LeanTween.move(nameToDisplay.gameObject,textFinalPosition.transform.position,0.5f).setEase(LeanTweenType.easeOutExpo);
		LeanTween.scale(nameToDisplay.rectTransform,new Vector3(1.0f,1.0f,1.0f),0.25f);
		LeanTween.rotate(nameToDisplay.rectTransform,8.0f,0.25f);
		
		StartCoroutine(ResetNameToDisplay());
	}
	
	IEnumerator ResetNameToDisplay()
	{
		yield return new WaitForSeconds(2.0f);
		
		LeanTween.rotate(nameToDisplay.rectTransform,-8.0f,0.5f);
		LeanTween.move(nameToDisplay.gameObject,textInitialPosition.transform.position,0.5f).setEase(LeanTweenType.easeOutExpo);
		LeanTween.scale(nameToDisplay.rectTransform,new Vector3(0.1f,0.1f,0.1f),0.25f);
		
		yield return new WaitForSeconds(0.5f);
		nameToDisplay.gameObject.SetActive(false);
	}
	
	public void AddScore(float score)
	{
		scoreText.enabled=true;
		
		// A score of 1.5 shows as "x1.5".
		scoreText.text= "x" +score.ToString();

		StartCoroutine(ScoreBounce());
	}
	
	IEnumerator ScoreBounce()
	{
		// Each bounce starts from scale 1, grows to 1.3 over 0.25 s and returns to 1.
		scoreBox.transform.localScale= new Vector3(1.0f,1.0f,1.0f);
		
		scoreBox.transform.localScale= new Vector3(1.0f,1.0f,1.0f);

		
		LeanTween.scale(scoreBox.GetComponent<RectTransform>(),new Vector3(1.3f,1.3f,1.3f),0.25f);
		
		yield return new WaitForSeconds(0.25f);
		
		LeanTween.scale(scoreBox.GetComponent<RectTransform>(),new Vector3(1.0f,1.0f,1.0f),0.25f);
		
		yield return 0;
	}
	
	public void StartDisplayScore()
	{		
		// Undoes the move to the ball icon and the 0.5 shrink left by ProcessStopDisplayScore.
		scoreBox.transform.position=scoreInitialPosition.position;
		scoreBox.transform.localScale=new Vector3(1.0f,1.0f,1.0f);
		
		scoreBox.SetActive(true);
	}
	
	public void StopDisplayScore()
	{
		StartCoroutine(ProcessStopDisplayScore());
	}
	
	IEnumerator ProcessStopDisplayScore()
	{
		// The text is blanked first; after 0.25 s the box flies to the ball icon while halving its
		// scale, and it is hidden once there.
		scoreText.text=" ";
		
		yield return new WaitForSeconds(0.25f);
		
		LeanTween.move(scoreBox,scoreGUIManager.ballImage.transform.position,0.25f).setEase(LeanTweenType.easeInSine);	
		LeanTween.scale(scoreBox.GetComponent<RectTransform>(),new Vector3(0.5f,0.5f,0.5f),0.25f);
		
		yield return new WaitForSeconds(0.25f);
		
		scoreBox.SetActive(false);
	}
}
