/*
 * Scene-transition overlay reached through a static instance. LoadScene stores the target name and
 * starts LoadLevel, which fades in a logo, a localized random hint and a white background, loads
 * the scene, and then fades them out. A registered LDChecker can keep the overlay up until its
 * resources finish loading.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LevelLoader : MonoBehaviour
{
	public Camera mCamera;
	public RectTransform mCanvasRect;
	public Image logo;
	public Image rotateLogo;
	public Image whiteBackground;
	public Text text;
	public Text supText;
	
	private static LevelLoader instance;
	private bool loading;
	private DataManager dataManager;
	private LocalizationManager localizationManager;
	public string[] randomTexts;
	private LDChecker currentLDChecker;
	
	
	private string nextSceneToLoad = "Runner-Test-Medium";
	
	void Awake()
	{
		instance = this;
		dataManager = DataManager.GetInstance();
		localizationManager = dataManager.getLocalizationManager();
		// Cameras with higher depth render later, so this camera draws on top of scene cameras
		// with lower depth.
		mCamera.depth = 100f;
	}
	
	void Start()
	{
	}
	
	public static LevelLoader GetInstance()
	{
		return instance;
	}
	
	public bool IsLoading()
	{
		return loading;
	}
	
	public void LoadScene(string newScene)
	{
		nextSceneToLoad = newScene;
		StartCoroutine(LoadLevel());
	}
	
	public void AddLoadingLdListener(LDChecker ldChecker)
	{
		currentLDChecker = ldChecker;
	}
	
	IEnumerator LoadLevel()
	{
		loading = true;
		
		mCamera.gameObject.SetActive(true);
		
		// With int arguments, Range excludes the maximum, so index runs from 0 to Length-1 and
		// randomTexts must hold at least one entry.
		int index = UnityEngine.Random.Range(0, randomTexts.Length);
		string chosenText = randomTexts[index];
		text.text = localizationManager.GetText(chosenText);
		
		LeanTween.alpha (logo.rectTransform, 1f, 1f);
		LeanTween.textAlpha (text.rectTransform, 1f, 1f);
		LeanTween.textAlpha (supText.rectTransform, 1f, 1f);
		LeanTween.alpha (rotateLogo.rectTransform, 1f, 1f);
		LeanTween.alpha (whiteBackground.rectTransform, 1f, 1f);
		
		yield return new WaitForSeconds(1f);
		// The one-second wait lets the fades above finish, so the overlay is opaque before the old
		// scene is replaced.
		yield return Application.LoadLevelAsync(nextSceneToLoad);
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		yield return new WaitForSeconds(1f);
		
		if(currentLDChecker != null)
		{
			// This is checked once per frame; loading stays true until the checker reports done
			// and the fade-out has ended.
			while(currentLDChecker.IsLoadingResources){
				yield return null;
			}
		}
		
		LeanTween.alpha (logo.rectTransform, 0f, 1f);
		LeanTween.textAlpha (text.rectTransform, 0f, 1f);
		LeanTween.textAlpha (supText.rectTransform, 0f, 1f);
		LeanTween.alpha (rotateLogo.rectTransform, 0f, 1f);
		LeanTween.alpha (whiteBackground.rectTransform, 0f, 1f);
		yield return new WaitForSeconds(1f);

		mCamera.gameObject.SetActive(false);
		loading = false;
	}
}
