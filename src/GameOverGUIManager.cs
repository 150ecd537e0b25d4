using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// End of run screen in the runner. AvatarController opens it after the celebration QTE or after
/// the player is sent off or crashes for good; DataManager calls showConfirmFacebookPopUp once a
/// Facebook login asked from this screen has succeeded.
/// </summary>
public class GameOverGUIManager : MonoBehaviour {

	public GameObject gameOverPanel;
	public GameObject confirmFacebookPopUp;

	public Text titleText;
	public Text scoreText;
	public Text goldenBallsText;
	public Text distanceText;
	public Text retryText;
	public Image[] stars;
	public Image perfect;
	public Sprite unlockedStarSprite;
	public Sprite lockedStarSprite;
	public Sprite unlockedPerfectSprite;
	public Sprite lockedPerfectSprite;
	public Button retryButton;
	public GameObject nextButton;

	public AvatarObjectivesManager objectivesManager;
	public AchievementManager achievementManager;

	private DataManager dataManager;
	private PlayerDataManager playerDataManager;

	private bool celebrationSucceeded;
	private bool playerDied;

	// Balls and golden balls already saved: after a retry the same run ends here again.
	private int savedBalls;
	private int savedGoldenBalls;

	void Start()
	{
		dataManager = DataManager.GetInstance();
		playerDataManager = dataManager.getPlayerDataManager();
	}

	/// <summary>
	/// Saves what the run earned, then shows it: a story level counts as cleared (stars, perfect)
	/// only when the player was not knocked out; a ladder run is saved as today's try, its score
	/// being the distance.
	/// </summary>
	public void DisplayGameOver(bool _celebrationSucceeded, bool _playerDied)
	{
		celebrationSucceeded = _celebrationSucceeded;
		playerDied = _playerDied;

		ScoreManager scoreManager = ScoreManager.GetInstance();
		int balls = scoreManager.GetCurrentScore() - savedBalls;
		int goldenBalls = scoreManager.GetCurrentGoldenBallsScore() - savedGoldenBalls;
		savedBalls += balls;
		savedGoldenBalls += goldenBalls;
		int distance = (int)DistanceManager.GetInstance().GetCurrentDistance();
		int nbStars = playerDied ? 0 : objectivesManager.SendObjectivesResult();

		if (dataManager.LadderMode)
		{
			playerDataManager.SaveNewDailyRun(dataManager.GetCurrentLadderZone().ladderDistrictData.id, distance, dataManager.chosen_CharacterData.id);
			playerDataManager.SaveEndlessResults(balls, goldenBalls);
		}
		else
			playerDataManager.SaveLevelCleared(nbStars, celebrationSucceeded, balls, goldenBalls);
		achievementManager.SaveAchievements_OnRunComplete();

		LocalizationManager localizationManager = dataManager.getLocalizationManager();
		titleText.text = localizationManager.GetText(playerDied ? "[GAME-OVER-KO]" : "[GAME-OVER-CLEARED]");
		scoreText.text = "" + savedBalls;
		goldenBallsText.text = "" + savedGoldenBalls;
		distanceText.text = distance + " M";
		for (int i = 0; i < stars.Length; i++)
			stars[i].sprite = i < nbStars ? unlockedStarSprite : lockedStarSprite;
		perfect.sprite = celebrationSucceeded ? unlockedPerfectSprite : lockedPerfectSprite;

		int price = dataManager.runnerData.InitialRetryPrice;
		retryText.text = localizationManager.GetText("[GAME-OVER-RETRY]").Replace("%X%", "" + price);
		retryButton.interactable = playerDataManager.HasEnoughCredits(MoneyType.GOLD, price);
		nextButton.SetActive(!playerDied && !dataManager.LadderMode);

		gameOverPanel.SetActive(true);
	}

	/// <summary>
	/// Bought at the runner's retry price: a knocked out run continues from where it stopped, a
	/// cleared level restarts from the Map's confirm box.
	/// </summary>
	public void OnRetryButton()
	{
		int price = dataManager.runnerData.InitialRetryPrice;
		if (!playerDataManager.HasEnoughCredits(MoneyType.GOLD, price))
			return;

		playerDataManager.BuyRetry(price);
		if (playerDied)
		{
			gameOverPanel.SetActive(false);
			AvatarController.GetInstance().RetryFromPosition();
		}
		else
			GoToMap(NewRunType.RETRY);
	}

	/// <summary>
	/// The Map opens the confirm box of the level after this one.
	/// </summary>
	public void OnNextButton()
	{
		GoToMap(NewRunType.NEXT);
	}

	public void OnMapButton()
	{
		GoToMap(NewRunType.NONE);
	}

	/// <summary>
	/// A ladder run goes back to the main menu's endless mode instead of the Map.
	/// </summary>
	private void GoToMap(NewRunType newRunType)
	{
		if (dataManager.LadderMode)
		{
			dataManager.SetBackToLadder(true);
			dataManager.LoadScene("MainMenu");
			return;
		}
		dataManager.SetNewRun(newRunType);
		dataManager.LoadScene("Map");
	}

	public void OnShareButton()
	{
		dataManager.GetSocialManager().Share();
	}

	public void OnFacebookButton()
	{
		dataManager.LoginOnFacebook(this);
	}

	public void showConfirmFacebookPopUp()
	{
		if (confirmFacebookPopUp != null)
			confirmFacebookPopUp.SetActive(true);
	}

	public void OnCloseConfirmFacebookPopUp()
	{
		confirmFacebookPopUp.SetActive(false);
	}
}
