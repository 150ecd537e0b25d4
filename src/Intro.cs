/*
 * Plays the intro: it starts the ambiance sound, scrolls image_BD toward a fixed position, then
 * fades a black overlay in and loads the Map scene. The scroll tween finishing and the Escape key
 * both lead to OnComplete, which runs the fade-and-load sequence once.
 */
using UnityEngine;
using UnityEngine.UI;

public class Intro : MonoBehaviour {
	
	public RawImage image_BD;
	public int nbThumbs = 4;
	
	public float moveDuration;
	public LeanTweenType easeType;
	
	public Image blackBG;
	
	private int currentThumbIndex = 0;
	
	private LTDescr moveTween;
	
	private DataManager dataManager;
	private PlayerDataManager playerDataManager;
	
	private LevelLoader levelLoader;
	
	private bool hasCompleted = false;
	
	private MusicController ambianceController;
	
	void Awake()
	{
		dataManager = DataManager.GetInstance();
		levelLoader = dataManager.GetLevelLoader();
	}

	// Use this for initialization
	void Start () {
		playerDataManager = dataManager.getPlayerDataManager();
		ambianceController = dataManager.ambianceController;
		ambianceController.playSound("CITY", true);
		
		moveTween = LeanTween.move(image_BD.rectTransform, new Vector3(0, 2430, 0), moveDuration).setEase(easeType).setOnComplete(OnComplete);
	}
	
	public void OnComplete()
	{
		// Escape and the tween callback can both arrive, so this guard keeps the fade, the save
		// and the scene load from running twice.
		if(hasCompleted)
			return;
		hasCompleted = true;
		// When Escape skips the intro, this stops the scroll so the image stays still under the
		// fade.
		moveTween.cancel();
		blackBG.enabled = true;
		LeanTween.alpha(blackBG.rectTransform, 1f, 1f).setOnComplete(GoToMap);
	}
	
	private void GoToMap()
	{
		ambianceController.stopSound();
		playerDataManager.SaveIntroSeen(true);
		levelLoader.LoadScene ("Map");
	}
	
	bool canMoveToNextThumb = true;
	private void MoveToNextThumb()
	{
		canMoveToNextThumb = false;
		
		currentThumbIndex++;
		if(moveTween != null)
		{
			moveTween.cancel();
		}
		// The offset uses integer arithmetic: with nbThumbs 4 and currentThumbIndex 1 it is
		// 2048*1/4 = 512.
		moveTween = LeanTween.moveLocalX(image_BD.gameObject,  image_BD.rectTransform.anchoredPosition.y - (2048*currentThumbIndex/nbThumbs), moveDuration).setEase(easeType).setOnComplete(OnComplete);

	}
		// Update is called once per frame
	void Update () {
		
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnComplete();
		}
	}
}
