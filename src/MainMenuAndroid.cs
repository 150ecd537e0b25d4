/*
 * Handles the Android back key (Escape) for menu screens. Other scripts record which window is
 * open through AddNewMenuEvent. While that state is not NONE, Update watches for Escape, and
 * TryToProcessEscapeButton closes the recorded window through the matching manager. It often then
 * records the parent state: MAIN_MENU_BACK, BUS_BACK or MAP_BACK. From MAIN_MENU_BACK, Escape
 * opens a quit confirm box animated with LeanTween, and closing that box fades it out and restores
 * MAIN_MENU_BACK.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuAndroid : MonoBehaviour
{
	public MainMenuManager mainMenuManager;
	public BusGUIManager busGUIManager;
	public PlayerSelectionManager playerGUI;

	/// <summary>
	/// Last window reported by AddNewMenuEvent or set after an Escape press; Update ignores Escape
	/// while this is NONE.
	/// </summary>
	private MenuWindowType currenMenuWindowType;

	private DataManager dataManager;
	private LevelLoader levelLoader;
	private LocalizationManager localizationManager;

	public QuickPlayersSelectionManager quickSelectManager;

	//confirm box
	private bool confirmBoxDisplayed;

	/// <summary>
	/// Quit confirm box parts: the background rect fades between the alpha of the two colors, the
	/// image is enabled only while the box is shown, and the box object scales between zero and
	/// one.
	/// </summary>
	public RectTransform confirmBoxBlackBGRect;
	public Image confirmBoxBlackBGImage;
	public GameObject confirmBoxGameObject;
	public Color plainColorForBlackBg;
	public Color transparentColorForBlackBg;

	private void Awake()
	{
		// Cached once so escape handling can load scenes without further lookups.
		dataManager = DataManager.GetInstance();
		levelLoader = dataManager.GetLevelLoader();
		localizationManager = dataManager.getLocalizationManager();
	}

	private void Update()
	{
		if (currenMenuWindowType != MenuWindowType.NONE)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				TryToProcessEscapeButton();
			}
		}
	}

	/// <summary>
	/// Overwrites rather than stacks, so only the latest window is remembered and the next Escape
	/// handles just that one.
	/// </summary>
	public void AddNewMenuEvent(MenuWindowType newType)
	{
		currenMenuWindowType = newType;
	}

	private void TryToProcessEscapeButton()
	{
		// Cases that assign a new state move one level up, e.g. SHOP becomes MAIN_MENU_BACK, so a
		// second Escape reaches the quit box; cases that assign nothing leave the state unchanged
		// here.
		switch (currenMenuWindowType)
		{
			//MAIN MENU
			case MenuWindowType.REWARD:
				//close the daily reward
				mainMenuManager.OnCloseDailyRewardPanel();
				//update last window
				currenMenuWindowType = MenuWindowType.MAIN_MENU_BACK;
				break;

			case MenuWindowType.OPTIONS_MAIN:
				mainMenuManager.OnCloseOptions();
				currenMenuWindowType = MenuWindowType.MAIN_MENU_BACK;
				break;

			case MenuWindowType.OPTIONS_CREDITS:
				mainMenuManager.OnCloseCredits();
				break;

			case MenuWindowType.OPTIONS_CONFIRM_ERASE:
				mainMenuManager.OnCloseConfirmBox();
				break;

			case MenuWindowType.SHOP:
				mainMenuManager.OnCloseShop();
				currenMenuWindowType = MenuWindowType.MAIN_MENU_BACK;
				break;

			case MenuWindowType.SHOP_CONFIRM_CLOSE:
				mainMenuManager.OnCloseSingleConfirmBox();
				break;

			case MenuWindowType.SHOP_CONFIRM_BUY:
				mainMenuManager.OnCloseConfirmBox();
				break;
			case MenuWindowType.SHOP_CONFIRM_BUY_UPGRADE:
				mainMenuManager.OnCloseConfirmBox();
				break;

			//BUS
			case MenuWindowType.BUS_SHOP:
				busGUIManager.OnCloseShopPanel();
				currenMenuWindowType = MenuWindowType.BUS_BACK;
				break;

			case MenuWindowType.BUS_SHOP_CONFIRM_BUY:
				busGUIManager.OnCloseConfirmBox();
				currenMenuWindowType = MenuWindowType.BUS_BACK;
				break;

			case MenuWindowType.BUS_SHOP_CONFIRM_CLOSE:
				busGUIManager.OnCloseSingleConfirmBox();
				currenMenuWindowType = MenuWindowType.BUS_BACK;
				break;

			case MenuWindowType.BUS_DETAILS:
				busGUIManager.OnClosePlayerBoard();
				currenMenuWindowType = MenuWindowType.BUS_BACK;
				break;

			// Leaving the bus screen reloads the main menu scene; NONE stops Update from reacting
			// until a window is reported again.
			case MenuWindowType.BUS_BACK:
				levelLoader.LoadScene("MainMenu");
				currenMenuWindowType = MenuWindowType.NONE;
				break;

			//MAP
			case MenuWindowType.MAP_SHOP:
				playerGUI.OnCloseShopPanel();
				currenMenuWindowType = MenuWindowType.MAP_BACK;
				break;

			case MenuWindowType.MAP_PRE_RUN:
				playerGUI.mapManager.OnCloseConfirmBox();
				currenMenuWindowType = MenuWindowType.MAP_BACK;
				break;

			case MenuWindowType.MAP_CHOOSE_PLAYER:
				playerGUI.OnClosePlayerBoard();
				break;

			case MenuWindowType.MAP_SHOP_CONFIRM_CLOSE:
				playerGUI.OnCloseSingleConfirmBox();
				break;

			case MenuWindowType.MAP_SHOP_CONFIRM_BUY:
				playerGUI.OnCloseConfirmBox();
				break;

			case MenuWindowType.MAP_BACK:
				levelLoader.LoadScene("MainMenu");
				currenMenuWindowType = MenuWindowType.NONE;
				break;

			// Main menu with nothing open: Escape asks before quitting instead of quitting at
			// once.
			case MenuWindowType.MAIN_MENU_BACK:
				TryToExitApp();
				break;

			// Escape while the quit box is shown dismisses it through the same path as its cancel
			// action.
			case MenuWindowType.MAIN_QUIT_APP:
				OnCloseConfirmBox();
				break;

			case MenuWindowType.MAIN_MENU_POTENTIAL_ITEM_BUY:
				mainMenuManager.OnCloseSingleConfirmBox_potentialItem();
				break;

			case MenuWindowType.MAIN_MENU_CHOICE_MODE:
				mainMenuManager.OnCloseSingleConfirmBox_modeChoice();
				break;

			case MenuWindowType.MAIN_MENU_ENDLESS_MODE:
				mainMenuManager.OnCancelEndlessMode();
				break;

			//VS
			case MenuWindowType.QUICK_PLAYER_SELECT:
				quickSelectManager.OnClose_QuickSelect();
				break;

			case MenuWindowType.QUICK_SELECT_CONFIRM_BOX:
				quickSelectManager.OnCloseConfirmBox_freeRun();
				break;

			case MenuWindowType.QUICK_SELECT_CONFIRM_SINGLE_BOX:
				quickSelectManager.OnCloseSingleConfirmBox();
				break;

			default:
				break;
		}
	}

	// v1.13 BACK BUTTON ON ANDROID
	//try to quit the main menu and go back
	//open a confirm box
	private void ConfirmBoxDisplay()
	{
		// Guard so repeated Escape presses while the box is open do not restart the opening
		// tweens.
		if (confirmBoxDisplayed)
		{
			return;
		}

		//display confirm box
		AddNewMenuEvent(MenuWindowType.MAIN_QUIT_APP);
		confirmBoxBlackBGImage.enabled = true;
		confirmBoxDisplayed = true;

		//display confirm box
		LeanTween.alpha(confirmBoxBlackBGRect, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
		LeanTween.scale(confirmBoxGameObject, new Vector3(1f, 1f, 1f), 0.3f).setFrom(Vector3.zero);
	}

	public void OnCloseConfirmBox()
	{
		// Reverse tweens; cleanup waits for the 0.2 s fade's completion callback, so the guard
		// stays set until then.
		LeanTween.alpha(confirmBoxBlackBGRect, transparentColorForBlackBg.a, 0.2f).setFromColor(plainColorForBlackBg).setOnComplete(OnCompleteFadeFromBlack_confirmBox);
		LeanTween.scale(confirmBoxGameObject, Vector3.zero, 0.3f).setFrom(new Vector3(1f, 1f, 1f));
	}

	private void OnCompleteFadeFromBlack_confirmBox()
	{
		// Hides the background, clears the guard so the box can reopen, and returns the state to
		// MAIN_MENU_BACK.
		confirmBoxBlackBGImage.enabled = false;
		confirmBoxDisplayed = false;
		AddNewMenuEvent(MenuWindowType.MAIN_MENU_BACK);
	}

	private void TryToExitApp()
	{
		ConfirmBoxDisplay();
	}

	public void OnExitGame()
	{
		// Application.Quit has no effect when running inside the Unity editor.
		Application.Quit();
	}
}
