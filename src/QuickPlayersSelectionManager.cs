/*
 * Shows the quick character-select popup and decides whether the player may open it. In ladder
 * mode, entry is gated by how many daily runs were played compared with the number of owned
 * characters. When the last allowed run is reached from the main menu, the player must watch a
 * video or pay for an extra run first. A valid choice loads either the ladder runner or the story
 * runner. Three overlay boxes, quick select, paid free run and single message, share one pattern:
 * enable a black background, fade it and scale the box in, register a window type with the Android
 * menu listener, then reverse this on close and disable the background when the fade ends.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class QuickPlayersSelectionManager : MonoBehaviour
{
	// Managers
	private DataManager dataManager;
	private PlayerDataManager playerDataManager;
	private LocalizationManager localizationManager;
	private LevelLoader levelLoader;
	private InputManager inputController;
	
	// Menu
	public MainMenuAndroid androidMenuListener;
	
	// Localization
	public LocaleTextGUI[] localeTexts;
	public Color plainColorForBlackBg; // for fade on tab
	public Color transparentColorForBlackBg; // for fade on tab
	
	// Socials
	private SocialManager socialManager;
	
	// available characters
	private List<CharacterData> characters = new List<CharacterData>();
	/// <summary>
	/// Owned characters collected by RefreshCharacters; entries are only ever added, and its count
	/// sets the daily run limits.
	/// </summary>
	private List<CharacterPlayerData> playerCharacters = new List<CharacterPlayerData>();
	public PlayerSelectChoiceGUI[] playersGUI;
	
	public bool IsFromMainMenu = true;
	public bool AppearsOnLadderScene;

	public PlayerSelectionManager selectionManager;
	private CharacterCollectionManager collectionManager;
    private bool IsBonus = false;
	
	void Awake()
	{
		dataManager = DataManager.GetInstance();
		levelLoader = dataManager.GetLevelLoader();
		localizationManager = dataManager.getLocalizationManager();
		socialManager = dataManager.GetSocialManager(); 
	}

    public void SetIsBonus(bool _isBonus)
    {
        IsBonus = _isBonus;
    }
	
	void Start()
	{
		collectionManager = CharacterCollectionManager.GetInstance();
		for (int i = 0; i < localeTexts.Length; i++)
		{
			localeTexts[i].text.text = localizationManager.GetText(localeTexts[i].locale_key);
		}

		playerDataManager = dataManager.getPlayerDataManager();
		
		RefreshCharacters();
	}
	
	private void RefreshCharacters()
	{
		// Takes the collection manager's list itself. Each owned character is added once, as the
		// Contains check skips those already present.
		characters = collectionManager.characterGlobalCollection;
		for (int i = 0; i < characters.Count; i++)
		{
			if (characters[i].playerCharacterData.possessed && !playerCharacters.Contains(characters[i].playerCharacterData))
			{
				playerCharacters.Add(characters[i].playerCharacterData);
			}
		}

		selectionManager.RefreshPlayers(false);
	}
	
	public void DisplayQuickCharacterSelect(bool handlesHurtPlayers)
	{
		RefreshCharacters();
		if(dataManager.LadderMode)
		{
            if(IsBonus)
            {
                // check bonus run status
                if(playerDataManager.playerData.dailyEndless_bonusRunStatus == (int)RunRequirementState.DISPLAY)
                {
                    DisplayPopUp_QuickSelect();
                    return;
                }
            }

			// Example with 4 owned characters: occurrences 0 to 2 open the selector. Occurrence 3
			// from the main menu needs a watched video, an available video, or payment. Occurrence
			// 3 reached elsewhere, or any higher count, shows the single message box.
			if (playerDataManager.playerData.dailyEndlessRun_occurency < playerCharacters.Count - 1)
			{
			    DisplayPopUp_QuickSelect();
			} 
			else if (playerDataManager.playerData.dailyEndlessRun_occurency == playerCharacters.Count - 1 && IsFromMainMenu)
			{
				if (videoWatched)
				{
					DisplayPopUp_QuickSelect();
				}
				else if (socialManager.IsVideoAvailable())
				{
					// When the video completes, VideoForFreeRunComplete sets videoWatched and
					// notifies the main menu; the selector is shown on the next call of this
					// method.
					socialManager.LoadVideoForFreeRun();
				}
				else 
				{
					DisplayPopUp_freeRun(true);
				}
			}
			else 
			{
				DisplaySingleConfirmBox(false);
			}
		}
		else // basic mode
		{
			selectionManager.OnTabsUpdate(true);
		   	DisplayPopUp_QuickSelect(); 
		}
	}

	private bool videoWatched = false;
	public void VideoForFreeRunComplete()
	{
		// Needs mainMenu assigned in the inspector, as it is called without a null check.
		videoWatched = true;
		mainMenu.OnVideoOrTryBought();
	}
	
	#region Quick selection panel
	public GameObject quickSelect_GameObject;
	public RectTransform quickSelect_BlackBGRect;
	public Image quickSelect_BlackBGImage;
	private bool quickSelect_displayed = false;
	
	/// <summary>
	/// Once set it stays true for this component's lifetime, so only the first valid choice starts
	/// a run.
	/// </summary>
	private bool playerChosen = false; // manage the fact that the player can tap on the choosen charcater multiple times 
	
	public void OnChoosePLayerComplete_QuickSelect()
	{
		if (playerChosen)
			return;
		
		// The argument passed is the inverse of the selection manager's endless flag.
		if (selectionManager.IsChoiceCorrect (!selectionManager.EndlessMode))
		{
			playerChosen = true;
			if (selectionManager.CheckAtStart)
			{
                if(IsBonus)
                {
                    // A bonus run is consumed before the daily run is recorded and the ladder
                    // runner scene is loaded.
                    playerDataManager.PlayBonusRun();
                }

				// start the run
				playerDataManager.LoadNewDailyRun(dataManager.GetCurrentLadderZone().ladderDistrictData.id, selectionManager.GetCurrentChosenCharacter());
				levelLoader.LoadScene("Runner-Ladder");
			}
			else 
			{
				// Story mode keeps the chosen character on the data manager, then loads the normal
				// runner.
				dataManager.usedCharacterForStory = selectionManager.GetCurrentChosenCharacter();
				levelLoader.LoadScene("Runner");
			}
		} 
	}

	private void DisplayPopUp_QuickSelect()
	{
        for (int i = 0; i < playersGUI.Length; i++)
        {
            playersGUI[i].SetBonus(IsBonus);
        }

		// The background is enabled before its fade in; it is disabled only in the fade-out
		// completion callback, so it stays visible during the fade out.
		quickSelect_BlackBGImage.enabled = true;

		quickSelect_displayed = true;
		LeanTween.alpha(quickSelect_BlackBGRect, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
		LeanTween.scale(quickSelect_GameObject, new Vector3(1f, 1f, 1f), 0.3f).setFrom(Vector3.zero);
		
		if (androidMenuListener != null)
		{
			androidMenuListener.AddNewMenuEvent(MenuWindowType.QUICK_PLAYER_SELECT);
		}
	}

	public void OnClose_QuickSelect()
	{
		LeanTween.alpha(quickSelect_BlackBGRect, transparentColorForBlackBg.a, 0.2f).setFromColor(plainColorForBlackBg).setOnComplete(OnCompleteFadeFromBlack_QuickSelect);
		LeanTween.scale(quickSelect_GameObject, Vector3.zero, 0.3f).setFrom(new Vector3(1f, 1f, 1f));
		
		if (androidMenuListener != null)
		{
			androidMenuListener.AddNewMenuEvent(MenuWindowType.MAIN_MENU_ENDLESS_MODE);
		}
	}
	
	private void OnCompleteFadeFromBlack_QuickSelect()
	{
		quickSelect_BlackBGImage.enabled = false;
		quickSelect_displayed = false;
	}
	
	#endregion 

	#region Free run confirm box
	public GameObject confirmBoxGameObject_freeRun;
	public RectTransform confirmBoxBlackBGRect__freeRun;
	public Image confirmBoxBlackBGImage_freeRun;
	public Text confirmBoxText_freeRun;
	public MainMenuManager mainMenu;
	
	private bool confirmBoxDisplayed_freeRun = false;
	
	public void OnConfirmDialogBox_freeRun()
	{
		// The free-run box closes first, so a shortage of gold replaces it with the single message
		// box instead of stacking the two.
		OnCloseConfirmBox_freeRun();

		if(playerDataManager.playerData.currentMoney < dataManager.LadderModeData.priceForNewRun)
		{
			DisplaySingleConfirmBox(true);
			return;
		}

		// Reached only when current money covers the ladder price for a new run; the main menu's
		// player data is refreshed so the new balance shows.
		playerDataManager.BuyNewRun();

		if(mainMenu != null)
		{
			mainMenu.RefreshCurrentPlayerData();
		}
		DisplayPopUp_QuickSelect();
	}
	
	private void DisplayPopUp_freeRun(bool noMoreVideos)
	{
		string message = string.Empty;
		if (noMoreVideos) 
		{
			message = localizationManager.GetText("[QUICK-SELECT-NO-MORE-VIDEOS]");
		}
		// Without the no-videos line, the message still starts with a newline before the payment
		// text.
		message = message + "\n" + localizationManager.GetText("[QUICK-SELECT-PAY-FOR-FREE-RUN]");
		confirmBoxText_freeRun.text = message;
		
		confirmBoxBlackBGImage_freeRun.enabled = true;
		confirmBoxDisplayed_freeRun = true;
		LeanTween.alpha(confirmBoxBlackBGRect__freeRun, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
		LeanTween.scale(confirmBoxGameObject_freeRun, new Vector3(1f, 1f, 1f), 0.3f).setFrom(Vector3.zero);
		
		if (androidMenuListener)
		{
			androidMenuListener.AddNewMenuEvent(MenuWindowType.QUICK_SELECT_CONFIRM_BOX);
		}
	}
	
	public void OnCloseConfirmBox_freeRun()
	{
		LeanTween.alpha(confirmBoxBlackBGRect__freeRun, transparentColorForBlackBg.a, 0.2f).setFromColor(plainColorForBlackBg).setOnComplete(OnCompleteFadeFromBlack_freeRun);
		LeanTween.scale(confirmBoxGameObject_freeRun, Vector3.zero, 0.3f).setFrom(new Vector3(1f, 1f, 1f));
		
		if (androidMenuListener)
		{
			androidMenuListener.AddNewMenuEvent(MenuWindowType.MAIN_MENU_ENDLESS_MODE);
		}
	}
	
	private void OnCompleteFadeFromBlack_freeRun()
	{
		confirmBoxBlackBGImage_freeRun.enabled = false;
		confirmBoxDisplayed_freeRun = false;
	}
	
	#endregion
	
	#region Free run no more try confirm box
	public GameObject singleConfirmBoxGameObject;
	public RectTransform singleConfirmBoxBlackBGRect;
	public Image singleConfirmBoxBlackBGImage;
	public Text singleConfirmBoxText;
	
	private bool singleConfirmBoxDisplayed = false;

    void DisplaySingleConfirmBox(bool notEnoughGold)
    {
        if(notEnoughGold)
        {
            singleConfirmBoxText.text = localizationManager.GetText("[CONFIRM-SINGLE-NOT-ENOUGH-GOLD]");
        }
        else if(playerDataManager.playerData.dailyEndlessRun_occurency == playerCharacters.Count - 1)
        {
            singleConfirmBoxText.text = localizationManager.GetText("[CONFIRM-SINGLE-BONUS-RUN-LEFT]");
        }
        else
        {
            singleConfirmBoxText.text = localizationManager.GetText("[CONFIRM-SINGLE-NO-MORE-RUNS]");
        }
        singleConfirmBoxBlackBGImage.enabled = true;
        singleConfirmBoxDisplayed = true;
        LeanTween.alpha(singleConfirmBoxBlackBGRect, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
        LeanTween.scale(singleConfirmBoxGameObject, new Vector3(1f, 1f, 1f), 0.3f).setFrom(Vector3.zero);

        if (androidMenuListener != null)
        {
            androidMenuListener.AddNewMenuEvent(MenuWindowType.QUICK_SELECT_CONFIRM_SINGLE_BOX);
        }
    }

	public void OnCloseSingleConfirmBox()
	{
		LeanTween.alpha(singleConfirmBoxBlackBGRect, transparentColorForBlackBg.a, 0.2f).setFromColor(plainColorForBlackBg).setOnComplete(OnCompleteFadeFromBlack_singleConfirmBox);
		LeanTween.scale(singleConfirmBoxGameObject, Vector3.zero, 0.3f).setFrom(new Vector3(1f, 1f, 1f));
		
		if (androidMenuListener != null)
		{
			androidMenuListener.AddNewMenuEvent(MenuWindowType.MAIN_MENU_ENDLESS_MODE);
		}
	}

	private void OnCompleteFadeFromBlack_singleConfirmBox()
	{
		singleConfirmBoxBlackBGImage.enabled = false;
		singleConfirmBoxDisplayed = false;

		// On the ladder scene, closing this box restores normal time scale, marks a return to the
		// ladder and loads the main menu.
		if (AppearsOnLadderScene)
		{
			Time.timeScale = 1;
			dataManager.SetBackToLadder(true);
			levelLoader.LoadScene("MainMenu");
		}
	}
	#endregion
}
