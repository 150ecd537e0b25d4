/*
 * Fills the map's balls, money and stars counters from the player's data. It makes the free-balls
 * video buttons usable only when a video is available. Both button handlers load the MainMenu
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapGUIManager : MonoBehaviour 
{
	public Text ballsText;
	public Text moneyText;
	public Text starsText;

	DataManager dataManager;
	SocialManager socialManager;
	PlayerDataManager playerDataManager;
	LevelLoader levelLoader;

	public Button[] freeBallsVideoButton;

	void Awake()
	{
		dataManager = DataManager.GetInstance();
		levelLoader = LevelLoader.GetInstance();
		playerDataManager = dataManager.getPlayerDataManager();
		socialManager = dataManager.GetSocialManager();
	}

	// Use this for initialization
	void Start () 
	{
		Refresh();
	}

	public void Refresh()
	{
		ballsText.text = "" + playerDataManager.playerData.currentBalls;
		moneyText.text = "" + playerDataManager.playerData.currentMoney;
		starsText.text = "" + playerDataManager.playerData.currentNbStars;

		for (int i = 0; i < freeBallsVideoButton.Length; i++)
		{
			freeBallsVideoButton[i].interactable = socialManager.IsVideoAvailable();
		}

		// The second button is also hidden outright when no video is available, so the array needs
		// at least two entries.
		freeBallsVideoButton[1].gameObject.SetActive(socialManager.IsVideoAvailable());
	}

    public void OnBuyGoldenBallsPressed()
    {
        // Setting ExternTabPanel on DataManager before loading MainMenu is the only difference
        // from the home button.
        dataManager.ExternTabPanel = 4;
        levelLoader.LoadScene("MainMenu");
    }

    public void OnPressHomeButton()
	{
		levelLoader.LoadScene("MainMenu");
	}
}
