/*
 * Runs the main menu scene: it caches the shared managers, shows the player's balls, money and
 * stars, and opens and closes every popup, shop panel and the endless-mode panel. Each popup shows
 * the same way: its black background image is enabled, a flag is set, the background alpha fades
 * in from transparent while the box scales up from zero, and a MenuWindowType is pushed to
 * androidMenuListener. Closing reverses the tweens, and a completion callback on the alpha tween
 * disables the image and clears the flag. Shop purchases go from a button handler through
 * CheckCurrencies and CheckForSingleItem, which choose a BuyResultType and open a confirm or
 * shortfall box; OnConfirmDialogBox then applies the purchase through OnProductBought. The fields
 * currentShopItem, nextShopItem and currentBuyingIsUpgrade carry one purchase across these calls.
 * At Start, the patch note, the daily reward and the "item you can afford" popup run as coroutines
 * that wait on each other's display flags.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

using Prime31;


/// <summary>
/// One instance is reached from elsewhere through GetInstance; the static reference is written in
/// Awake.
/// </summary>
public class MainMenuManager : MonoBehaviour {


	
	/// <summary>
	/// Returns null until an instance has run Awake; if several instances exist, the one whose
	/// Awake ran last is returned.
	/// </summary>
	public static MainMenuManager GetInstance() {
		return instance;
	}
	

	/// <summary>
	/// Tint applied to tabs_images and tabs_images_packs by SelectTab and SelectTab_Packs, the
	/// first for the chosen tab and the second for every other tab.
	/// </summary>
	public Color selectedTabColor;
	public Color unSelectedTabColor;

	/// <summary>
	/// Receives a MenuWindowType every time a window opens or closes, so it can track which window
	/// is on top.
	/// </summary>
	public MainMenuAndroid androidMenuListener;


	private DataManager dataManager;
	private PlayerDataManager playerDataManager;
	private LocalizationManager localizationManager;
	private LevelLoader levelLoader;
	private SocialManager socialManager;

	/// <summary>
	/// Handles real-money purchases and restores; SelectTab_Packs also asks it to initialise
	/// products when packs tab 1 is shown.
	/// </summary>
	public InAppManager inAppManager;




	public Text ballsText;
	public Text moneyText;
	public Text starsText;
	
	
	/// <summary>
	/// Each of the three groups (options, shop, packs) works the same way: the Image is enabled
	/// while the panel is open, the RectTransform's alpha is tweened and the GameObject is scaled
	/// between zero and one.
	/// </summary>
	public Image blackBg_image;
	public GameObject optionsPanel;
	public RectTransform blackBg_options;
	
	public Image blackBg_shop_image;
	public GameObject shopPanel;
	public RectTransform blackBg_shop_rect;
	
	public Image blackBg_shop_image_packs;
	public GameObject shopPanel_packs;
	public RectTransform blackBg_shop_rect_packs;

	/// <summary>
	/// Each entry pairs a Text with a locale_key; RefreshTexts rewrites them all from the current
	/// language.
	/// </summary>
	public LocaleTextGUI[] localeTexts;

	
	/// <summary>
	/// SoundGraphicalUpdate swaps these four sprites onto the two images so that exactly one of the
	/// two images shows its On sprite.
	/// </summary>
	public Image soundOff;
	public Image soundOn;
	public Sprite soundOff_On;
	public Sprite soundOff_Off;
	public Sprite soundOn_On;
	public Sprite soundOn_Off;
	/// <summary>
	/// Mirrors the saved sound setting; it is loaded in Start and written back by the two toggle
	/// handlers.
	/// </summary>
	private bool IsSoundOn;
	
	
	public Image flagImage;
	private LanguageInformation currentLanguage;
	
	/// <summary>
	/// Fades go from one colour to the alpha of the other, so only the alpha of each target colour
	/// decides the end state.
	/// </summary>
	public Color plainColorForBlackBg;
	public Color transparentColorForBlackBg;
	
	
	/// <summary>
	/// Guards against reopening a panel that is already open. pressPlay is set once and never reset
	/// by this class, so after a scene load starts, later story presses are ignored.
	/// </summary>
	private bool pressPlay;
	private bool pressOptions;
	private bool pressShop;
	private bool pressShop_Packs;


	
	
	/// <summary>
	/// ColorBlocks that SelectTab and SelectTab_Packs assign to the tab buttons: highlightColor for
	/// the chosen tab, normalColor for the others.
	/// </summary>
	[Space(6)]
	public ColorBlock normalColor;
	[Space(6)]
	public ColorBlock highlightColor;


	
	/// <summary>
	/// The three arrays are read together by index, so entry i of each belongs to the same tab;
	/// loops run to tabs_texts.Length, so the image and panel arrays must be at least that long.
	/// </summary>
	public Button[] tabs_texts;
	public Image[] tabs_images;
	public GameObject[] tabs_panels;

	public Button[] tabs_texts_packs;
	public Image[] tabs_images_packs;
	public GameObject[] tabs_panels_packs;


	/// <summary>
	/// Index of the tab shown in each shop; it is reapplied after a language change or a purchase
	/// so that the visible panel is rebuilt.
	/// </summary>
	private int currentSelectedTabIndex;
	private int currentSelectedTabIndex_packs;


	/// <summary>
	/// Button handlers index these arrays by button position, and ComputeNbItemsToBuy scans all of
	/// them except shopPacksData.
	/// </summary>
	public ShopTimeItemData[] shopItemsData;
	public ShopSkillData[] shopSkillsData;
	public ShopSkillData[] shopSpecialData;
	public ShopBallsPackData[] shopPacksData;
	public ShopPackData[] shopPacksData_divers;

	public Button shareButton;
	
	/// <summary>
	/// The daily reward panel is shown by DisplayDailyRewardPanel, animated by DisplayCurrentReward
	/// and closed by OnCloseDailyRewardPanel.
	/// </summary>
	public GameObject dailyRewardPanel;
	public RectTransform dailyRewardPanel_rect;
	public Image dailyRewardPanel_Image;
	private bool dailyRewardEnabled;

	public Image ballDailyReward;
	public Text rewardQtyTtext;
	public Image rewardIcon;

	public Sprite goldBallSprite;
	public Sprite ballSprite;
	
	public Color textFromColor;
	public Color textToColor;
	
	
	public Button getRewardButton;
	
	/// <summary>
	/// The ball image starts as closedBall and is switched to openedBall partway through
	/// DisplayCurrentReward.
	/// </summary>
	public Sprite closedBall;
	public Sprite openedBall;
	
	public Image glow;
	
	public ParticleSystem confettis;

	public Image potentialItemIcon;


	private TimeManager timeManager;

	private MusicController tracksController;






	/// <summary>
	/// Written in Awake and read by GetInstance.
	/// </summary>
	private static MainMenuManager instance;


	/// <summary>
	/// patchNoteDisplayed is true from the start of DisplayPatchNote until the patch-note fade
	/// completes; DisplayDailyRewardPanel and DisplayPopupBuyPotentialItem wait while it is true.
	/// </summary>
	private bool patchNoteDisplayed;
	private bool singleConfirmBoxDisplayed_patchNote;
	public RectTransform singleConfirmBoxBlackBGRect_patchNote;
	public Image singleConfirmBoxBlackBGImage_patchNote;
	public GameObject singleConfirmBoxGameObject_patchNote;
	public Text singleConfirmBoxText_patchNote;
	public GameObject patchNote_yesButton;
	public GameObject patchNote_noButton;
	public GameObject patchNote_nextButton;
	public Text version_text;
	public Text nextButton_text;
	public Image logoRefund;

	/// <summary>
	/// Blocks OnPlayButtonPressed from reopening the mode choice until its close fade completes.
	/// </summary>
	private bool choiceModeDisplayed;

	public GameObject panelSocialShit;

	private bool creditsDisplayed;
	public GameObject creditsGameObject;

	/// <summary>
	/// Each button's interactable state follows socialManager.IsVideoAvailable; element 1 is also
	/// hidden when no video is available, so the array needs at least two entries.
	/// </summary>
	public Button[] freeBallsVideoButton;

	public Button restorePremiumPack_Button;
	public Button buyPremiumPack_Button;
	public Button restoreAllStarsPack_Button;
	public Button buyAllStarsPack_Button;

	/// <summary>
	/// The same two-button box serves purchase confirmations, upgrade completions and the
	/// erase-progression question.
	/// </summary>
	private bool confirmBoxDisplayed;
	public RectTransform confirmBoxBlackBGRect;
	public Image confirmBoxBlackBGImage;
	public GameObject confirmBoxGameObject;
	public Text confirmBoxText;

	/// <summary>
	/// One-button box that tells the player they lack balls or gold.
	/// </summary>
	private bool singleConfirmBoxDisplayed;
	public RectTransform singleConfirmBoxBlackBGRect;
	public Image singleConfirmBoxBlackBGImage;
	public GameObject singleConfirmBoxGameObject;
	public Text singleConfirmBoxText;

	/// <summary>
	/// currentShopItem is the item under consideration between CheckCurrencies and
	/// OnConfirmDialogBox, and null means the box is asking about erasing progression. nextShopItem
	/// holds a chosen skill whose purchase waits behind finishing a running upgrade.
	/// currentResultType is kept for the close callback.
	/// </summary>
	private ShopItemData currentShopItem;
	private ShopItemData nextShopItem;
	private BuyResultType currentResultType;
	private bool currentBuyingIsUpgrade;

	/// <summary>
	/// Both values are captured when the panel opens. OnGetReward_pressed saves that opening time,
	/// not the moment the button is pressed.
	/// </summary>
	private RewardItemData currentReward;
	private DateTime currentDayWhenDailyRewardDisplayed;
	private bool dailyRewardPanelDisplayed;

	public AudioSource guiAudioSource;
	public AudioClip fanAudioClip;

	/// <summary>
	/// Lets OnCloseDailyRewardPanel act once; DisplayCurrentReward resets it to false when it
	/// starts.
	/// </summary>
	private bool alreadyClosed;

	/// <summary>
	/// Badge texts written by ComputeNbItemsToBuy: one per shop button and one per shop category.
	/// </summary>
	public Text nbShopItemsToBuy;
	public Text nbShopItems_Packs_ToBuy;
	public Text nbItemsToBuy;
	public Text nbSkillsToBuy;
	public Text nbSpecialToBuy;
	public Text nbPacksToBuy;

	public Image capsuleShopButton;
	public Image capsuleShop_Packs_Button;
	public Image capsuleShopItems;
	public Image capsuleSkillsItems;
	public Image capsuleSpecialItems;
	public Image capsulePacksItems;

	public Image shopButton;
	public Image shopButton_Packs;
	/// <summary>
	/// Captured from shopButton in Start and used to reset the scale of both shop buttons before or
	/// after their pulse tween.
	/// </summary>
	private Vector3 shopButtonInitialScale;

	/// <summary>
	/// Counts rebuilt from zero on every ComputeNbItemsToBuy call; globalNbShopItemsToBuy is the
	/// sum of the four category counts.
	/// </summary>
	private int globalNbShopItemsToBuy;
	private LTDescr shopButtonScaleTween;
	private LTDescr shopButtonScaleTween_Packs;
	private int nbItems;
	private int nbSkills;
	private int nbSpecial;
	private int nbPacks;

	/// <summary>
	/// Item picked at random by DisplayPopupBuyPotentialItem and bought through
	/// OnConfirmDialogBox_potentialItem.
	/// </summary>
	private ShopItemData selectedPotentialItem;
	private bool singleConfirmBoxDisplayed_potentialItem;
	public RectTransform singleConfirmBoxBlackBGRect_potentialItem;
	public Image singleConfirmBoxBlackBGImage_potentialItem;
	public GameObject singleConfirmBoxGameObject_potentialItem;
	public Text singleConfirmBoxText_potentialItem;

	private bool singleConfirmBoxDisplayed_modeChoice;
	public RectTransform singleConfirmBoxBlackBGRect_modeChoice;
	public Image singleConfirmBoxBlackBGImage_modeChoice;
	public GameObject singleConfirmBoxGameObject_modeChoice;
	public Text singleConfirmBoxText_modeChoice;
	/// <summary>
	/// Set by the mode-choice confirm handlers and cleared right after use.
	/// </summary>
	private bool Choice_Story;
	private bool Choice_Endless;

	public EndlessModeGUIManager endlessModeManager;
	private bool endlessModeDisplayed;
	public RectTransform mainMenuPanel;
	public RectTransform endlessMenuPanel;

	/// <summary>
	/// Replaced in Start by the list from GetPlayersToBeRefund; the patch-note code treats null and
	/// empty the same.
	/// </summary>
	private List<CharacterData> playersToBeRefunded = new List<CharacterData>();



	


	/// <summary>
	/// Registers the static instance and caches the managers in Awake, so Start, and other scripts
	/// that call GetInstance from their own Start, find them set.
	/// </summary>
	void Awake() {
		MainMenuManager.instance = this;



		this.dataManager = DataManager.GetInstance();
		this.timeManager = TimeManager.GetInstance();

		this.playerDataManager = dataManager.getPlayerDataManager();
		this.localizationManager = dataManager.getLocalizationManager();
		this.levelLoader = dataManager.GetLevelLoader();
		this.socialManager = dataManager.GetSocialManager();


		this.tracksController = dataManager.musicController;

		// Starts the "MENU" track as soon as the scene wakes.
		this.tracksController.playSound("MENU", true);
	}



	void Start() {

		// Fetched first, so the patch-note handlers see the refund list whenever the player
		// presses them.
		this.playersToBeRefunded = this.playerDataManager.GetPlayersToBeRefund();

		// Must be captured before RefreshCurrentPlayerData, because ComputeNbItemsToBuy resets the
		// shop buttons to this scale and starts a pulse from it.
		this.shopButtonInitialScale = this.shopButton.rectTransform.localScale;

		this.RefreshTexts();
		// This also runs ComputeNbItemsToBuy(false), so the badges are filled in without the
		// popup.
		this.RefreshCurrentPlayerData();
		

		this.IsSoundOn = this.playerDataManager.IsSoundOn();
		this.SoundGraphicalUpdate(this.IsSoundOn);
		
		this.currentLanguage = this.playerDataManager.getCurrentLang();
		this.FlagGraphicalUpdate();
		
		this.currentSelectedTabIndex = 0;
		this.SelectTab(this.currentSelectedTabIndex);


		// The packs shop starts on tab 1, which also triggers inAppManager.InitProducts through
		// SelectTab_Packs.
		this.currentSelectedTabIndex_packs = 1;
		this.SelectTab_Packs(this.currentSelectedTabIndex_packs);

		// A value other than -1 asks for the shop to open on that tab. OnShopButtonPressed selects
		// tab 0 first, so SelectTab runs afterwards to override it, and the value is reset to -1
		// so it is used only once.
		if( dataManager.ExternTabPanel != -1 ){
			OnShopButtonPressed();
			SelectTab( dataManager.ExternTabPanel );
			dataManager.ExternTabPanel = -1;

		}

		if (!socialManager.IsShareAvailable()) {
			shareButton.interactable = false;
		}


		// StartCoroutine runs DisplayPatchNote up to its first yield at once, so
		// patchNoteDisplayed is already true when DisplayDailyRewardPanel starts on the next call
		// and checks it.
		if (!playerDataManager.LastPatchNoteRead()) {
			StartCoroutine(this.DisplayPatchNote());
		}




		StartCoroutine(this.DisplayDailyRewardPanel());

		// Returning to the ladder skips the popup count and opens endless mode instead; the badges
		// were already computed by RefreshCurrentPlayerData.
		if( !dataManager.GoBackToLadder ){
			this.ComputeNbItemsToBuy(true);
		}else{
			// Started by name, unlike the other Start coroutines.
			StartCoroutine("WaitAndGoToEndless");
		}


	}
	
	
	/// <summary>
	/// Raises the flag first so the other startup popups wait, then shows the patch note after a
	/// short delay.
	/// </summary>
	private IEnumerator DisplayPatchNote() {
		patchNoteDisplayed = true;
		
		yield return new WaitForSeconds(0.25f);
		
		
		
		this.DisplayPopUpPatchNote();
	}


	/// <summary>
	/// On the first page, with no refund list or an empty one, the press closes the box and marks
	/// the patch note as read. Otherwise it turns the box into a second page listing the players
	/// with " - name" plus two line breaks each (two players give two such lines in place of %X%),
	/// shows the refund logo and swaps Next for the yes and no buttons. Only the empty-list branch
	/// calls SetPatchNoteRead.
	/// </summary>
	public void OnNextPatchNote_Pressed(){
		if( (playersToBeRefunded == null) || ((playersToBeRefunded != null)&&(playersToBeRefunded.Count == 0)) ){
			OnCloseSingleConfirmBox_patchNote();
			playerDataManager.SetPatchNoteRead();
		}else{
			logoRefund.gameObject.SetActive(true);
			string listplayers = string.Empty;
			for( int p=0; p<playersToBeRefunded.Count; p++ ){
				listplayers += " - " + playersToBeRefunded[p].GetFullName() + "\n\n";
			}
			singleConfirmBoxText_patchNote.text = localizationManager.GetText("[PATCH-NOTE-2]").Replace("%X%", "" + listplayers);
			this.patchNote_yesButton.SetActive( true );
			this.patchNote_noButton.SetActive( true );
			this.patchNote_nextButton.SetActive( false );
		}
	}

	
	/// <summary>
	/// Opens the first page with yes and no hidden. The Next label is changed to the retry-title
	/// text only when nothing is to be refunded; otherwise it keeps its label from the scene.
	/// </summary>
	public void DisplayPopUpPatchNote() {



		this.patchNote_yesButton.SetActive( false );
		this.patchNote_noButton.SetActive( false );

		if( (playersToBeRefunded == null) || ((playersToBeRefunded != null)&&(playersToBeRefunded.Count == 0)) ){
			nextButton_text.text = localizationManager.GetText("[CONFIRM-RETRY-TITLE]");
		}

		version_text.text = "Version " + dataManager.runnerData.version;
		
		this.singleConfirmBoxText_patchNote.text = localizationManager.GetText("[PATCH-NOTE-1]");
		this.singleConfirmBoxBlackBGImage_patchNote.enabled = true;
		singleConfirmBoxDisplayed_patchNote = true;
		LeanTween.alpha(this.singleConfirmBoxBlackBGRect_patchNote, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
		LeanTween.scale(this.singleConfirmBoxGameObject_patchNote, new Vector3(1f, 1f, 1f), 0.3f).setFrom(Vector3.zero);
		
		androidMenuListener.AddNewMenuEvent(MenuWindowType.MAIN_MENU_POTENTIAL_ITEM_BUY);
	}
	
	/// <summary>
	/// The alpha fade takes 0.2 s and the scale 0.3 s, so the completion callback clears the flags
	/// before the box has finished shrinking.
	/// </summary>
	public void OnCloseSingleConfirmBox_patchNote() {
		LeanTween.alpha(this.singleConfirmBoxBlackBGRect_patchNote, transparentColorForBlackBg.a, 0.2f).setFromColor(plainColorForBlackBg).setOnComplete(OnCompleteFadeFromBlack_patchNote);
		LeanTween.scale(this.singleConfirmBoxGameObject_patchNote, Vector3.zero, 0.3f).setFrom(new Vector3(1f, 1f, 1f));
		
		androidMenuListener.AddNewMenuEvent(MenuWindowType.MAIN_MENU_BACK);
	}
	
	private void OnCompleteFadeFromBlack_patchNote() {
		this.singleConfirmBoxBlackBGImage_patchNote.enabled = false;
		singleConfirmBoxDisplayed_patchNote = false;
		patchNoteDisplayed = false;
	}
	
	/// <summary>
	/// Closes the box, then refunds the listed players and redraws the counters so the refunded
	/// amounts show.
	/// </summary>
	public void OnConfirmDialogBox_patchNote() {
		OnCloseSingleConfirmBox_patchNote();

		playerDataManager.RefundPlayers();
		RefreshCurrentPlayerData();

	}








	/// <summary>
	/// Waits one frame so Start finishes, opens endless mode, initialises it and clears
	/// GoBackToLadder so this runs once. After 0.25 s it reselects the district saved for the
	/// ladder when that index is zero or more.
	/// </summary>
	private IEnumerator WaitAndGoToEndless(){

		yield return 0;
		OnPlayEndlessMode();
		endlessModeManager.Init(true);
		dataManager.GoBackToLadder = false;
		yield return new WaitForSeconds(0.25f);
		if( dataManager.CurrentDistrictIndex_ForLadder > -1 ){
			endlessModeManager.ChooseDistrictByIndex( dataManager.CurrentDistrictIndex_ForLadder );
		}

	}




	
	/// <summary>
	/// For players without premium, requests the interstitial content after 3 seconds; premium
	/// players get nothing.
	/// </summary>
	private IEnumerator ShowPH_Interstitial() {
		if (!playerDataManager.HasPremium()) {
			
			yield return new WaitForSeconds(3.0f);
			
			Playhaven.sendContentRequest("_android__sansoucis_menu", true, true, null);
		}
	}


	
	/// <summary>
	/// Writes the three counters, sets each video button's state from IsVideoAvailable (and hides
	/// element 1 when none is available), then recounts the shop badges without the popup.
	/// </summary>
	public void RefreshCurrentPlayerData() {
		this.ballsText.text = string.Empty + playerDataManager.playerData.currentBalls;
		this.moneyText.text = string.Empty + playerDataManager.playerData.currentMoney;
		this.starsText.text = string.Empty + playerDataManager.playerData.currentNbStars;

		for( int i=0; i<freeBallsVideoButton.Length; i++ ){
			this.freeBallsVideoButton[i].interactable = socialManager.IsVideoAvailable();
		}

		this.freeBallsVideoButton[1].gameObject.SetActive( socialManager.IsVideoAvailable() );


		this.ComputeNbItemsToBuy(false);
	}
	
	
	
	
	
	/// <summary>
	/// Looks up every localeTexts entry again; called at Start and after a language change.
	/// </summary>
	private void RefreshTexts() {
		for (int i = 0; i < this.localeTexts.Length; i++) {
			this.localeTexts[i].text.text = this.localizationManager.GetText(this.localeTexts[i].locale_key);
		}
	}






	
	
	/// <summary>
	/// Opens the mode choice; choiceModeDisplayed blocks a second press until the box's close fade
	/// completes.
	/// </summary>
	public void OnPlayButtonPressed() {
		
		if (choiceModeDisplayed) {
			return;
		}
		choiceModeDisplayed = true;
		
		DisplayPopUpModeChoice();


	}

	/// <summary>
	/// Clears the ladder state (district index -1, ladder off, no zone) before loading, then goes
	/// to "Map" if the intro was already seen and to "Intro" otherwise.
	/// </summary>
	public void OnPlayStoryMode() {
		
		if (pressPlay) {
			return;
		}
		
		dataManager.CurrentDistrictIndex_ForLadder = -1;
		dataManager.LadderMode = false;
		dataManager.SetLadderZone( null );
		
		pressPlay = true;

		if (this.playerDataManager.IsIntroSeen()) {
			this.levelLoader.LoadScene("Map"); 
		} else {
			this.levelLoader.LoadScene("Intro");
		}
	}
	



	/// <summary>
	/// Toggles the panel and starts sign-in if the player is not signed in yet.
	/// </summary>
	public void OnConnectToGameCenterButton_Pressed(){
		panelSocialShit.SetActive( !panelSocialShit.activeInHierarchy );

		if(!PlayGameServices.isSignedIn()) {
			PlayGameServices.authenticate();
		}
	}
	

	/// <summary>
	/// When not signed in, it only starts authentication and leaves the panel open, so the player
	/// must press again to see the leaderboards; the achievements handler below works the same way.
	/// </summary>
	public void OnLeaderboardsButtonPressed(){

		if(!PlayGameServices.isSignedIn()) {
			PlayGameServices.authenticate();
		}else{
		panelSocialShit.SetActive( false );
		PlayGameServices.showLeaderboards();
		}
	}


	public void OnAchievementsButtonPressed(){

		if(!PlayGameServices.isSignedIn()) {
			PlayGameServices.authenticate();

		}else{
		panelSocialShit.SetActive( false );
		PlayGameServices.showAchievements();
		}
	}	
	




	/// <summary>
	/// Loads the "Bus" scene straight away, with no popup or guard.
	/// </summary>
	public void OnTeamButtonPressed(){
		this.levelLoader.LoadScene("Bus");
	}



	/// <summary>
	/// OnShop_Packs_ButtonPressed returns early when the packs shop is already open, so tab 1 is
	/// selected again here in every case; then the endless panel is hidden if it is showing.
	/// </summary>
	public void OnBuyGoldenBallsPressed(){

		OnShop_Packs_ButtonPressed();
		SelectTab_Packs(1);

		if( endlessModeDisplayed ){
			OnCancelEndlessMode();
		}


	}





	
	/// <summary>
	/// Opens credits once until OnCloseCredits runs.
	/// </summary>
	public void OnPressOnCredits() {
		
		if (creditsDisplayed) {
			return;
		}
		
		androidMenuListener.AddNewMenuEvent(MenuWindowType.OPTIONS_CREDITS);

		creditsDisplayed = true;
		creditsGameObject.SetActive( true );
		
	}

	/// <summary>
	/// Reports OPTIONS_MAIN again only when the options panel is still open under the credits.
	/// </summary>
	public void OnCloseCredits() {
		creditsDisplayed = false;
		creditsGameObject.SetActive( false );
		
		if (this.pressOptions) {
			androidMenuListener.AddNewMenuEvent(MenuWindowType.OPTIONS_MAIN);
		}
	}
	
	private void OnCompleteClose_credits() {
		
	}	
	
	
	
	
	/// <summary>
	/// ConfirmBoxDisplay(string) sets currentShopItem to null, and that null is what makes
	/// OnConfirmDialogBox treat the answer as an erase.
	/// </summary>
	public void OnPressOnEraseProgression() {
		
		ConfirmBoxDisplay("[CONFIRM-PROGRESSION-ERASE]");
		
		androidMenuListener.AddNewMenuEvent(MenuWindowType.OPTIONS_CONFIRM_ERASE);
	}
	
	
	
	
	
	
	
	/// <summary>
	/// Opens options once; pressOptions stays true until the close fade completes.
	/// </summary>
	public void OnSettingsButtonPressed() {
		
		if (this.pressOptions) {
			return;
		}
		
		androidMenuListener.AddNewMenuEvent(MenuWindowType.OPTIONS_MAIN);
		
		this.pressOptions = true;
		
		LeanTween.alpha(this.blackBg_options, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
		LeanTween.scale(this.optionsPanel, new Vector3(1f, 1f, 1f), 0.3f).setFrom(Vector3.zero);
		
		this.blackBg_image.enabled = true;
	}


	/// <summary>
	/// true shows soundOn_On and soundOff_Off; false shows soundOn_Off and soundOff_On.
	/// </summary>
	private void SoundGraphicalUpdate(bool on) {
		if (on) {
			this.soundOn.sprite = soundOn_On;
			this.soundOff.sprite = soundOff_Off;
		} else {
			this.soundOn.sprite = soundOn_Off;
			this.soundOff.sprite = soundOff_On;
		}
	}
	
	private void FlagGraphicalUpdate() {
		this.flagImage.sprite = this.currentLanguage.flagTexture;
	}
	

	/// <summary>
	/// Moves to the language returned by OnChangeLanguage and redraws the flag and texts. Any open
	/// shop reselects its current tab so its panel gets "Activate" again and redraws in the new
	/// language.
	/// </summary>
	public void OnChangeFlag() {
		this.currentLanguage = this.playerDataManager.OnChangeLanguage();
		this.FlagGraphicalUpdate();
		
		this.RefreshTexts();

		if (this.pressShop) {
			SelectTab(currentSelectedTabIndex);
		}
		if (this.pressShop_Packs) {
			SelectTab_Packs(currentSelectedTabIndex_packs);
		}
		
		
	}

	/// <summary>
	/// Starts the fade-out; pressOptions stays true until OnCompleteFadeFromBlack_options runs.
	/// </summary>
	public void OnCloseOptions() {
		
		LeanTween.alpha(this.blackBg_options, transparentColorForBlackBg.a, 0.2f).setFromColor(plainColorForBlackBg).setOnComplete(OnCompleteFadeFromBlack_options);
		LeanTween.scale(this.optionsPanel, Vector3.zero, 0.3f).setFrom(new Vector3(1f, 1f, 1f));
		
	}
	
	private void OnCompleteFadeFromBlack_options() {
		this.blackBg_image.enabled = false;
		this.pressOptions = false;
	}
	
	
	
	/// <summary>
	/// Acts only when sound is off, so pressing On twice saves once; OnToggleSoundOff mirrors this
	/// for the off state.
	/// </summary>
	public void OnToggleSoundOn() {
		
		if (!this.IsSoundOn) {
			this.IsSoundOn = ! this.IsSoundOn;
			this.playerDataManager.saveSound(IsSoundOn);
			SoundGraphicalUpdate(this.IsSoundOn);
		}
		
	}
	
	public void OnToggleSoundOff() {
		
		if (this.IsSoundOn) {
			this.IsSoundOn = ! this.IsSoundOn;
			this.playerDataManager.saveSound(IsSoundOn);
			SoundGraphicalUpdate(this.IsSoundOn);
		}
		
	}









	/// <summary>
	/// Opening the shop always resets it to tab 0 and reports SHOP.
	/// </summary>
	public void OnShopButtonPressed() {
		
		if (this.pressShop) {
			return;
		}
		
		this.pressShop = true;
		
		LeanTween.alpha(this.blackBg_shop_rect, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
		LeanTween.scale(this.shopPanel, new Vector3(1f, 1f, 1f), 0.3f).setFrom(Vector3.zero);
		
		this.blackBg_shop_image.enabled = true;
		
		
		currentSelectedTabIndex = 0;
		this.SelectTab(currentSelectedTabIndex);
		
		androidMenuListener.AddNewMenuEvent(MenuWindowType.SHOP);
	}
	
	
	/// <summary>
	/// pressShop stays true until the fade completes, so the shop cannot be reopened during its
	/// fade-out.
	/// </summary>
	public void OnCloseShop() {
		
		LeanTween.alpha(this.blackBg_shop_rect, transparentColorForBlackBg.a, 0.2f).setFromColor(plainColorForBlackBg).setOnComplete(OnCompleteFadeFromBlack_shop);
		LeanTween.scale(this.shopPanel, Vector3.zero, 0.3f).setFrom(new Vector3(1f, 1f, 1f));
		
	}
	
	private void OnCompleteFadeFromBlack_shop() {
		this.blackBg_shop_image.enabled = false;
		this.pressShop = false;
	}


	
	/// <summary>
	/// Tabs 1 to 3 select shop tabs 0 to 2; tabs 4 and 5 select packs tabs 0 and 1.
	/// </summary>
	public void OnPressTab_1() {
		currentSelectedTabIndex = 0;
		this.SelectTab(currentSelectedTabIndex);
	}
	
	public void OnPressTab_2() {
		currentSelectedTabIndex = 1;
		this.SelectTab(currentSelectedTabIndex);
	}
	
	public void OnPressTab_3() {
		currentSelectedTabIndex = 2;
		this.SelectTab(currentSelectedTabIndex);
	}

	public void OnPressTab_4() {
		currentSelectedTabIndex_packs = 0;
		this.SelectTab_Packs(currentSelectedTabIndex_packs);
	}
	
	public void OnPressTab_5() {
		currentSelectedTabIndex_packs = 1;
		this.SelectTab_Packs(currentSelectedTabIndex_packs);
	}
	
	
	/// <summary>
	/// Every tab is redrawn: the one matching index is highlighted, activated and sent "Activate"
	/// (no receiver needed), and the others are dimmed and hidden. An index outside 0 to Length-1
	/// leaves every tab dimmed and every panel hidden. The video buttons are refreshed too.
	/// </summary>
	public void SelectTab(int index) {
		
		for (int i = 0; i < tabs_texts.Length; i++) {
			if (index == i) {
				tabs_texts[i].colors = highlightColor;
				tabs_images[i].color = selectedTabColor;
				tabs_panels[i].SetActive(true);
				tabs_panels[i].BroadcastMessage("Activate",SendMessageOptions.DontRequireReceiver);
			} else {
				tabs_texts[i].colors = normalColor;
				tabs_images[i].color = unSelectedTabColor;
				tabs_panels[i].SetActive(false);
			}
		}
		for( int i=0; i<freeBallsVideoButton.Length; i++ ){
			this.freeBallsVideoButton[i].interactable = socialManager.IsVideoAvailable();
		}
	}

	/// <summary>
	/// Works like SelectTab on the packs arrays; selecting packs tab 1 also calls
	/// inAppManager.InitProducts each time.
	/// </summary>
	public void SelectTab_Packs(int index) {
		
		for (int i = 0; i < tabs_texts_packs.Length; i++) {
			if (index == i) {
				tabs_texts_packs[i].colors = highlightColor;
				tabs_images_packs[i].color = selectedTabColor;
				tabs_panels_packs[i].SetActive(true);
				tabs_panels_packs[i].BroadcastMessage("Activate",SendMessageOptions.DontRequireReceiver);

				if( i == 1 ){
					inAppManager.InitProducts();
				}


			} else {
				tabs_texts_packs[i].colors = normalColor;
				tabs_images_packs[i].color = unSelectedTabColor;
				tabs_panels_packs[i].SetActive(false);
			}
		}
		for( int i=0; i<freeBallsVideoButton.Length; i++ ){
			this.freeBallsVideoButton[i].interactable = socialManager.IsVideoAvailable();
		}
	}
	








	
	/// <summary>
	/// Opens the packs shop on tab 1 and reports SHOP, the same window type used for the main shop.
	/// </summary>
	public void OnShop_Packs_ButtonPressed() {
		
		if (this.pressShop_Packs) {
			return;
		}
		
		this.pressShop_Packs = true;
		
		LeanTween.alpha(this.blackBg_shop_rect_packs, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
		LeanTween.scale(this.shopPanel_packs, new Vector3(1f, 1f, 1f), 0.3f).setFrom(Vector3.zero);
		
		this.blackBg_shop_image_packs.enabled = true;
		
		
		currentSelectedTabIndex_packs = 1;
		this.SelectTab_Packs(currentSelectedTabIndex_packs);
		
		androidMenuListener.AddNewMenuEvent(MenuWindowType.SHOP);
	}
	
	
	/// <summary>
	/// pressShop_Packs stays true until OnCompleteFadeFromBlack_shop_Packs runs.
	/// </summary>
	public void OnCloseShop_Packs() {
		
		LeanTween.alpha(this.blackBg_shop_rect_packs, transparentColorForBlackBg.a, 0.2f).setFromColor(plainColorForBlackBg).setOnComplete(OnCompleteFadeFromBlack_shop_Packs);
		LeanTween.scale(this.shopPanel_packs, Vector3.zero, 0.3f).setFrom(new Vector3(1f, 1f, 1f));
		
	}
	
	private void OnCompleteFadeFromBlack_shop_Packs() {
		this.blackBg_shop_image_packs.enabled = false;
		this.pressShop_Packs = false;
	}











	

	/// <summary>
	/// Buttons 1 to 7 map to shopItemsData indices 0 to 6; CheckCurrencies ignores an index past
	/// the end of the array.
	/// </summary>
	public void OnBuyItem_1_Pressed() {
		CheckCurrencies( 0, shopItemsData , false);
	}
	public void OnBuyItem_2_Pressed() {
		CheckCurrencies( 1, shopItemsData, false );
	}
	public void OnBuyItem_3_Pressed() {
		CheckCurrencies( 2, shopItemsData , false);
	}
	
	public void OnBuyItem_4_Pressed() {
		CheckCurrencies( 3, shopItemsData , false);
	}
	
	public void OnBuyItem_5_Pressed() {
		CheckCurrencies( 4, shopItemsData , false);
	}
	public void OnBuyItem_6_Pressed() {
		CheckCurrencies( 5, shopItemsData , false);
	}
	
	public void OnBuyItem_7_Pressed() {
		CheckCurrencies( 6, shopItemsData, false );
	}
	
	
	/// <summary>
	/// Skill buttons 1 to 4 map to shopSkillsData indices 0 to 3, as a normal purchase of the next
	/// level.
	/// </summary>
	public void OnUpgradeSkill_1_Pressed() {
		CheckCurrencies( 0, shopSkillsData , false);
	}
	public void OnUpgradeSkill_2_Pressed() {
		CheckCurrencies( 1, shopSkillsData , false);
	}
	public void OnUpgradeSkill_3_Pressed() {
		CheckCurrencies( 2, shopSkillsData , false);
	}
	public void OnUpgradeSkill_4_Pressed() {
		CheckCurrencies( 3, shopSkillsData , false);
	}
	/// <summary>
	/// Passing isUpgrade true prices the skill by the gold needed to finish its running upgrade
	/// instead of its next level.
	/// </summary>
	public void OnCompleteSkillUpgrade(int index) {
		CheckCurrencies( index, shopSkillsData , true);
	}
	



	/// <summary>
	/// Special buttons 1 to 4 map to shopSpecialData 0 to 3, and OnCompleteSpecialUpgrade finishes
	/// an upgrade as the skill version does.
	/// </summary>
	public void OnUpgradeSpecial_1_Pressed() {
		CheckCurrencies( 0, shopSpecialData , false);
	}
	public void OnUpgradeSpecial_2_Pressed() {
		CheckCurrencies( 1, shopSpecialData , false);
	}
	public void OnUpgradeSpecial_3_Pressed() {
		CheckCurrencies( 2, shopSpecialData , false);
	}
	public void OnUpgradeSpecial_4_Pressed() {
		CheckCurrencies( 3, shopSpecialData , false);
	}
	public void OnCompleteSpecialUpgrade(int index) {
		CheckCurrencies( index, shopSpecialData , true);
	}
	






	/// <summary>
	/// Goes straight to the in-app purchase with no currency check.
	/// </summary>
	public void OnBuyBallPack_Pressed(int index) {
		inAppManager.Buy(this.shopPacksData[index]);
	}
	/// <summary>
	/// Passes this manager so the video flow can report back.
	/// </summary>
	public void OnGetFreeBall() {

		socialManager.LoadVideoForFreeBalls(this);

	}






	/// <summary>
	/// Indices 2 and up are bought through inAppManager; 0 and 1 go through the gold or balls
	/// check. For example, index 1 becomes CheckCurrencies(1, shopPacksData_divers, false).
	/// </summary>
	public void OnBuyPack_Divers_Pressed(int index) {

		if( index >= 2 ){
			inAppManager.Buy(this.shopPacksData_divers[index]);
		}else{
			CheckCurrencies( index, shopPacksData_divers , false);
		}
	}





	/// <summary>
	/// The index is not used; every press asks inAppManager to restore.
	/// </summary>
	public void OnRestorePremiumPack_Pressed(int index) {
		inAppManager.OnRestoreInApps();
	}

	/// <summary>
	/// Once restored, both buttons for that pack are disabled.
	/// </summary>
	public void OnRestoreTransaction_premiumPack_completed() {
		this.restorePremiumPack_Button.interactable = false;
		this.buyPremiumPack_Button.interactable = false;
	}

	public void OnRestoreTransaction_allStars_completed() {
		this.restoreAllStarsPack_Button.interactable = false;
		this.buyAllStarsPack_Button.interactable = false;
	}








	/// <summary>
	/// Both methods pass straight to playerDataManager, so the shop panels and this class get the
	/// same remaining time and price.
	/// </summary>
	public TimeSpan GetUpgradeRemainingTime(ShopSkillData skillItem) {
		return playerDataManager.GetUpgradeRemainingTime(skillItem);
	}

	public float GetShopSkillDataPriceForRemainingTime(ShopSkillData skillData) {
		return playerDataManager.GetShopSkillDataPriceForRemainingTime(skillData);
	}


	
	/// <summary>
	/// Decides what the selected item leads to. resultType starts as BUY_IN_APP, which opens the
	/// confirm box, and each case overrides it only on a shortfall or a special state. The switch
	/// compares the runtime type's full name, so a subclass of these types matches no case and
	/// keeps the default.
	/// </summary>
	private void CheckForSingleItem(ShopItemData[] list, bool isUpgrade) {
		bool hasEnoughCredits = false;
		BuyResultType resultType = BuyResultType.BUY_IN_APP;


		nextShopItem = null;
		
		switch (this.currentShopItem.GetType().ToString()) {
		// Real-money packs keep BUY_IN_APP, and FREE packs become VIDEO, which opens nothing here.
		case "ShopBallsPackData":
			ShopBallsPackData tempPackData = (ShopBallsPackData) this.currentShopItem;
			if (tempPackData.moneyType == MoneyType.REAL_MONEY) {
				hasEnoughCredits = true;
			}
			if (tempPackData.moneyType == MoneyType.FREE) {
				resultType = BuyResultType.VIDEO;
			}
			break;
		// Skill order: another unfinished upgrade in list comes first, then an explicit finish
		// request, then a normal purchase priced at prices[level + 1]. For example, level 0 with
		// prices {10, 25, 60} costs 25.
		case "ShopSkillData":
			ShopSkillData tempSkillData = (ShopSkillData) this.currentShopItem;
			int currentShopItemLevel = playerDataManager.GetPlayerShopItemLevel(tempSkillData.id);
			
			// The gold check uses the remaining-time price of the item GetUpgradingItem returns,
			// the first item in list order not completed, not the pressed skill.
			if (UpgradeInProgress(list, tempSkillData.id)) {
					if (playerDataManager.HasEnoughCredits(MoneyType.GOLD, this.GetShopSkillDataPriceForRemainingTime(((ShopSkillData) GetUpgradingItem(list))))) {
						resultType = BuyResultType.UPGRADE_ALREADY_IN_PROGRESS;
					}else{
						resultType = BuyResultType.NOT_ENOUGH_GOLD;
					}
					
				}else if (isUpgrade) {
					hasEnoughCredits = this.playerDataManager.HasEnoughCredits(MoneyType.GOLD, this.GetShopSkillDataPriceForRemainingTime(tempSkillData));
					if (!hasEnoughCredits) {
						resultType = BuyResultType.NOT_ENOUGH_GOLD;
					}else{
						resultType = BuyResultType.BUY_UPGRADE_SKILL;
					}
					
				}else {
					if (tempSkillData.moneyType == MoneyType.GOLD) {

						
						hasEnoughCredits = playerDataManager.HasEnoughCredits(MoneyType.GOLD, tempSkillData.prices[currentShopItemLevel + 1]);
						

						if (!hasEnoughCredits) {
							resultType = BuyResultType.NOT_ENOUGH_GOLD;
						}
					}else if( tempSkillData.moneyType == MoneyType.BALLS ) {
						hasEnoughCredits = playerDataManager.HasEnoughCredits(MoneyType.BALLS, tempSkillData.prices[currentShopItemLevel + 1]);
						if (!hasEnoughCredits) {
							resultType = BuyResultType.NOT_ENOUGH_BALLS;
						}
					}
				}
			break;
		// Time items and ShopPackData compare one flat price with the matching balance; a
		// shortfall picks the gold or the balls message.
		case "ShopTimeItemData":
				ShopTimeItemData tempSkillData2 = (ShopTimeItemData) this.currentShopItem;
				if (tempSkillData2.moneyType == MoneyType.GOLD) {
					hasEnoughCredits = (playerDataManager.playerData.currentMoney >= tempSkillData2.price);
					if (!hasEnoughCredits) {
						resultType = BuyResultType.NOT_ENOUGH_GOLD;
					}
				}else if( tempSkillData2.moneyType == MoneyType.BALLS ) {
					hasEnoughCredits = (playerDataManager.playerData.currentBalls >= tempSkillData2.price);
					if (!hasEnoughCredits) {
						resultType = BuyResultType.NOT_ENOUGH_BALLS;
					}
				}
			break;
		case "ShopPackData":
			ShopPackData tempPackData2 = (ShopPackData) this.currentShopItem;
			if (tempPackData2.moneyType == MoneyType.GOLD) {
				hasEnoughCredits = (playerDataManager.playerData.currentMoney >= tempPackData2.price);
				if (!hasEnoughCredits) {
					resultType = BuyResultType.NOT_ENOUGH_GOLD;
				}
			}else if( tempPackData2.moneyType == MoneyType.BALLS ) {
				hasEnoughCredits = (playerDataManager.playerData.currentBalls >= tempPackData2.price);
				if (!hasEnoughCredits) {
					resultType = BuyResultType.NOT_ENOUGH_BALLS;
				}
			}
		break;
		}
		
		
		
		// Shortfalls open the one-button box. UPGRADE_ALREADY_IN_PROGRESS swaps in the running
		// upgrade as currentShopItem and keeps the pressed item in nextShopItem, so confirming
		// finishes the running one first and then tries the pressed one.
		switch (resultType) {
		case BuyResultType.BUY_IN_APP:
			ConfirmBoxDisplay();
			break;
		case BuyResultType.NOT_ENOUGH_BALLS:
			DisplaySingleConfirmBox(resultType);
			break;
		case BuyResultType.NOT_ENOUGH_GOLD:
			DisplaySingleConfirmBox(resultType);
			break;
		case BuyResultType.VIDEO:
			break;
		case BuyResultType.BUY_UPGRADE_SKILL:
			ConfirmBoxDisplayForUpgrade();
			break;
		case BuyResultType.UPGRADE_ALREADY_IN_PROGRESS:

			nextShopItem = currentShopItem;
			this.currentShopItem = GetUpgradingItem(list);
			ConfirmBoxDisplayForUpgrade();
			break;
		}
	}

	/// <summary>
	/// An index past the end, or a null slot, returns without opening anything; otherwise the item
	/// becomes currentShopItem before the check.
	/// </summary>
	private void CheckCurrencies(int index, ShopItemData[] list, bool isUpgrade) {
		
		if (index >= list.Length) {
			return;
		}
		ShopItemData tempItem = list[index];
		if (tempItem == null) {
			return;
		}



		currentShopItem = tempItem;

		CheckForSingleItem(list, isUpgrade);
	}

	
	/// <summary>
	/// Returns the first item in list order that HasPlayerCompletedLevel reports as not completed,
	/// or null when all are.
	/// </summary>
	private ShopItemData GetUpgradingItem(ShopItemData[] list) {
		foreach (ShopItemData item in list) {
			if (!playerDataManager.HasPlayerCompletedLevel(item.id)) {
				return item;
			}
		}
		return null;
	}
	
	/// <summary>
	/// True as soon as any item other than currentSkillDataId is not completed.
	/// </summary>
	private bool UpgradeInProgress(ShopItemData[] list, int currentSkillDataId) {
		foreach (ShopItemData item in list) {
			if ((item.id != currentSkillDataId) && (!playerDataManager.HasPlayerCompletedLevel(item.id))) {
				return true;
			}
		}
		return false;
	}






	/// <summary>
	/// Only the two shortfall types set a text; any other type would show whatever text the box
	/// last had. The type is kept so the close callback can react.
	/// </summary>
	private void DisplaySingleConfirmBox(BuyResultType resultType) {
		currentResultType = resultType;
		if (resultType == BuyResultType.NOT_ENOUGH_BALLS) {
			this.singleConfirmBoxText.text = localizationManager.GetText("[CONFIRM-SINGLE-NOT-ENOUGH-BALLS]");
		}else if (resultType == BuyResultType.NOT_ENOUGH_GOLD) {
			this.singleConfirmBoxText.text = localizationManager.GetText("[CONFIRM-SINGLE-NOT-ENOUGH-GOLD]");
		}
		
		this.singleConfirmBoxBlackBGImage.enabled = true;
		singleConfirmBoxDisplayed = true;
		LeanTween.alpha(this.singleConfirmBoxBlackBGRect, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
		LeanTween.scale(this.singleConfirmBoxGameObject, new Vector3(1f, 1f, 1f), 0.3f).setFrom(Vector3.zero);
		
		androidMenuListener.AddNewMenuEvent(MenuWindowType.SHOP_CONFIRM_CLOSE);
	}
	
	public void OnCloseSingleConfirmBox() {
		LeanTween.alpha(this.singleConfirmBoxBlackBGRect, transparentColorForBlackBg.a, 0.2f).setFromColor(plainColorForBlackBg).setOnComplete(OnCompleteFadeFromBlack_singleConfirmBox);
		LeanTween.scale(this.singleConfirmBoxGameObject, Vector3.zero, 0.3f).setFrom(new Vector3(1f, 1f, 1f));
		
		androidMenuListener.AddNewMenuEvent(MenuWindowType.SHOP);
	}
	
	/// <summary>
	/// After a gold shortfall closes, SelectTab(4) is called; only a tab at index 4 would be shown,
	/// and every other tab is hidden.
	/// </summary>
	private void OnCompleteFadeFromBlack_singleConfirmBox() {
		this.singleConfirmBoxBlackBGImage.enabled = false;
		singleConfirmBoxDisplayed = false;
		if (this.currentResultType == BuyResultType.NOT_ENOUGH_GOLD) {
			SelectTab(4);
		}
	}






	/// <summary>
	/// Used for the erase question: it clears currentShopItem so the confirm handler takes the
	/// erase branch, and does nothing while a confirm box is already open.
	/// </summary>
	private void ConfirmBoxDisplay(string text) {
		if (confirmBoxDisplayed) {
			return;
		}
		currentShopItem = null;
		this.confirmBoxText.text = localizationManager.GetText(text);
		
		androidMenuListener.AddNewMenuEvent(MenuWindowType.SHOP_CONFIRM_BUY);
		this.confirmBoxBlackBGImage.enabled = true;
		confirmBoxDisplayed = true;
		LeanTween.alpha(this.confirmBoxBlackBGRect, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
		LeanTween.scale(this.confirmBoxGameObject, new Vector3(1f, 1f, 1f), 0.3f).setFrom(Vector3.zero);
	}
	
	/// <summary>
	/// FREE items skip the box and are confirmed at once. Otherwise %X% in the item's message is
	/// replaced by its localised name.
	/// </summary>
	private void ConfirmBoxDisplay() {
		if (confirmBoxDisplayed || (currentShopItem == null)) {
			return;
		}
		
		if (currentShopItem.moneyType == MoneyType.FREE) {
			OnConfirmDialogBox();
			return;
		}
		
		this.confirmBoxText.text = localizationManager.GetText(currentShopItem.confirmBoxMsg).Replace("%X%", localizationManager.GetText(currentShopItem.name));
		
		androidMenuListener.AddNewMenuEvent(MenuWindowType.SHOP_CONFIRM_BUY);
		this.confirmBoxBlackBGImage.enabled = true;
		confirmBoxDisplayed = true;
		LeanTween.alpha(this.confirmBoxBlackBGRect, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
		LeanTween.scale(this.confirmBoxGameObject, new Vector3(1f, 1f, 1f), 0.3f).setFrom(Vector3.zero);
	}

	/// <summary>
	/// Only the ShopSkillData case produces the two results that lead here, so the cast holds. %X%
	/// shows the gold price to finish the upgrade now.
	/// </summary>
	private void ConfirmBoxDisplayForUpgrade() {
		if (confirmBoxDisplayed || (currentShopItem == null)) {
			return;
		}
		currentBuyingIsUpgrade = true;
		
		this.confirmBoxText.text = localizationManager.GetText("[CONFIRM-BOX-UPGRADE-COMPLETE]").Replace("%X%", "" + this.GetShopSkillDataPriceForRemainingTime(((ShopSkillData) currentShopItem)));
		
		androidMenuListener.AddNewMenuEvent(MenuWindowType.SHOP_CONFIRM_BUY_UPGRADE);
		this.confirmBoxBlackBGImage.enabled = true;
		confirmBoxDisplayed = true;
		LeanTween.alpha(this.confirmBoxBlackBGRect, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
		LeanTween.scale(this.confirmBoxGameObject, new Vector3(1f, 1f, 1f), 0.3f).setFrom(Vector3.zero);
	}	
	
	/// <summary>
	/// With an item, the purchase is applied only when dataManager.ShopForTest is true. The
	/// finished upgrade is bought first, then nextShopItem is bought as a normal purchase
	/// (currentBuyingIsUpgrade is already false) if the balls cover prices[level + 1]. Either way
	/// the box closes.
	/// </summary>
	public void OnConfirmDialogBox() {
		if (currentShopItem != null) {
			if (dataManager.ShopForTest) {
				this.OnProductBought(currentShopItem, currentBuyingIsUpgrade);
				currentBuyingIsUpgrade = false;
				
				if (nextShopItem != null) {
					int nextShopItemLevel = playerDataManager.GetPlayerShopItemLevel(nextShopItem.id);
					if (this.playerDataManager.HasEnoughCredits(MoneyType.BALLS, ((ShopSkillData) nextShopItem).prices[nextShopItemLevel + 1])) {
						this.OnProductBought(nextShopItem, currentBuyingIsUpgrade);
					}
					nextShopItem = null;
				}
			}
		}else {

			// A null current item marks the erase-progression confirmation, because
			// ConfirmBoxDisplay(string) clears it. Confirming here wipes the progression and
			// reloads player data, then the counters.
			playerDataManager.ResetProgression();
			playerDataManager.LoadPlayerData();
			RefreshCurrentPlayerData();
		}
		OnCloseConfirmBox();
	}
	
	/// <summary>
	/// Logs the purchase, applies it locally, then redraws counters and the open shop's tab; if the
	/// main shop is closed, the packs tab is reselected whether or not the packs shop is open.
	/// </summary>
	public void OnProductBought(ShopItemData data, bool currentBuyingIsUpgrade) {
		this.dataManager.LogFlurryEvent("Product bought : " + data.id + " (" + data.editorName + ") ");
		this.playerDataManager.BuyLocalProduct(data, currentBuyingIsUpgrade, false);
		
		RefreshCurrentPlayerData();
		
		if (this.pressShop) {
			this.SelectTab(this.currentSelectedTabIndex);
		}else{
			this.SelectTab_Packs(this.currentSelectedTabIndex_packs);
		}
	}
	
	/// <summary>
	/// Reports the window underneath again: options and shop are each reported if open.
	/// </summary>
	public void OnCloseConfirmBox() {
		LeanTween.alpha(this.confirmBoxBlackBGRect, transparentColorForBlackBg.a, 0.2f).setFromColor(plainColorForBlackBg).setOnComplete(OnCompleteFadeFromBlack_confirmBox);
		LeanTween.scale(this.confirmBoxGameObject, Vector3.zero, 0.3f).setFrom(new Vector3(1f, 1f, 1f));
		
		// Any pending second purchase, and a pending upgrade completion, is dropped when the box
		// closes, whether it was confirmed or cancelled.
		nextShopItem = null;
		currentBuyingIsUpgrade = false;
		
		if (this.pressOptions) {
			androidMenuListener.AddNewMenuEvent(MenuWindowType.OPTIONS_MAIN);
		}
		if (this.pressShop) {
			androidMenuListener.AddNewMenuEvent(MenuWindowType.SHOP);
		}
	}
	
	/// <summary>
	/// confirmBoxDisplayed is cleared only when the fade ends, so a new box cannot open during the
	/// fade-out.
	/// </summary>
	private void OnCompleteFadeFromBlack_confirmBox() {
		this.confirmBoxBlackBGImage.enabled = false;
		confirmBoxDisplayed = false;
	}
	
	
	
	
	/// <summary>
	/// Requests the "more games" content from Playhaven.
	/// </summary>
	public void OnMoreGamesPressed() {
		Playhaven.sendContentRequest("_android__sansoucis_moregames", true, true, null);
	}
	
	/// <summary>
	/// Shares only when a social manager exists and reports sharing as available.
	/// </summary>
	public void OnShareButtonPressed() {
		if ((socialManager != null) && socialManager.IsShareAvailable()) {
			socialManager.Share();
		}
	}



	
	
	/// <summary>
	/// Waits frame by frame until the patch note closes, then compares unbiased time with the last
	/// claim. More than 24 hours (for example 24.5 h) opens the panel, and exactly 24 does not.
	/// Otherwise the interstitial is scheduled and MAIN_MENU_BACK reported.
	/// </summary>
	private IEnumerator DisplayDailyRewardPanel() {
		while (this.patchNoteDisplayed) {
			yield return 0;
		}
		currentDayWhenDailyRewardDisplayed = timeManager.GetUnbiasedTime();
		
		
		TimeSpan ts = currentDayWhenDailyRewardDisplayed.Subtract(playerDataManager.playerData.lastDailyReward);
		
		if (ts.TotalHours > 24) {
			// Raised only when the panel opens; DisplayPopupBuyPotentialItem waits while it is
			// true.
			dailyRewardPanelDisplayed = true;
			getRewardButton.interactable = true;
			currentReward = playerDataManager.GetDailyReward();
			
			dailyRewardPanel_Image.enabled = true;
			androidMenuListener.AddNewMenuEvent(MenuWindowType.REWARD);
			LeanTween.alpha(dailyRewardPanel_rect, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
			LeanTween.scale(dailyRewardPanel, new Vector3(1f,1f,1f), 0.3f).setFrom(Vector3.zero);			
		} else {

			StartCoroutine(this.ShowPH_Interstitial());

			androidMenuListener.AddNewMenuEvent(MenuWindowType.MAIN_MENU_BACK);
		}
	}



	/// <summary>
	/// The sequence runs about 5.3 s: 0.3 s wait; the ball rises 250 units over 1 s while scaling
	/// from 0.6 to 1; 0.5 s later the glow, confetti and sound start; 0.5 s later the ball opens
	/// and the amount and icon fade in while the text rises 100 units. After 4 s the panel closes.
	/// </summary>
	private IEnumerator DisplayCurrentReward() {
		alreadyClosed = false;
		
		yield return new WaitForSeconds(0.3f);
		
		ballDailyReward.sprite = closedBall;

		ballDailyReward.enabled = true;
		LeanTween.moveLocalY(ballDailyReward.gameObject, (ballDailyReward.rectTransform.anchoredPosition.y + 250.0f), 1.0f).setEase(LeanTweenType.easeOutBounce);
		LeanTween.scale(ballDailyReward.gameObject, new Vector3(1f, 1f, 1f), 0.5f).setFrom(new Vector3(0.6f, 0.6f, 1f)).setEase(LeanTweenType.easeInBounce);
		
		yield return new WaitForSeconds(0.5f);
		
		glow.enabled = true;
		confettis.Play();
		
		guiAudioSource.PlayOneShot(fanAudioClip);
		
		yield return new WaitForSeconds(0.5f);





		ballDailyReward.sprite = openedBall;

		rewardQtyTtext.text = "+ " + currentReward.value;
		// GOLD rewards show goldBallSprite and every other money type shows ballSprite.
		rewardIcon.sprite = (currentReward.moneyType == MoneyType.GOLD) ? goldBallSprite : ballSprite;



		rewardQtyTtext.gameObject.SetActive(true);
		LeanTween.moveLocalY(rewardQtyTtext.gameObject, (rewardQtyTtext.rectTransform.anchoredPosition.y + 100.0f), 4f).setEase(LeanTweenType.easeInOutSine);
		LeanTween.textAlpha(rewardQtyTtext.rectTransform, 1.0f, 1f).setEase(LeanTweenType.easeInSine).setFromColor(textFromColor);
		LeanTween.alpha(rewardIcon.rectTransform, 1.0f, 1f).setEase(LeanTweenType.easeInSine).setFromColor(new Color(0,0,0,0));
		


		
		yield return new WaitForSeconds(4f);
		OnCloseDailyRewardPanel();
	}



	/// <summary>
	/// Acts once per reward: a player press and the end of the animation can both call it.
	/// StopCoroutine by name works because OnGetReward_pressed starts the coroutine by name.
	/// </summary>
	public void OnCloseDailyRewardPanel() {
		if(alreadyClosed){
			return;
		}
		
		alreadyClosed = true;
		
		LeanTween.alpha(dailyRewardPanel_rect, transparentColorForBlackBg.a, 0.2f).setFromColor(plainColorForBlackBg).setOnComplete(OnCompleteFadeFromBlack_dailyReward);
		LeanTween.scale(this.dailyRewardPanel, Vector3.zero, 0.3f).setFrom(new Vector3(1f,1f,1f));
		
		confettis.Stop();
		
		StopCoroutine("DisplayCurrentReward");
	}
	
	private void OnCompleteFadeFromBlack_dailyReward() {
		dailyRewardEnabled = false;
		this.dailyRewardPanel_Image.enabled = false;
		dailyRewardPanelDisplayed = false;
	}
	

	/// <summary>
	/// The button is disabled so the reward is claimed once. The save happens at once, with the
	/// time taken when the panel opened, and the counters update while the animation still plays.
	/// </summary>
	public void OnGetReward_pressed() {
		getRewardButton.interactable = false;
		StartCoroutine("DisplayCurrentReward");
		playerDataManager.SaveDailyReward(currentReward, currentDayWhenDailyRewardDisplayed);
		RefreshCurrentPlayerData();
	}












	/// <summary>
	/// Counts the items the player can afford now. Gold items and divers packs count when not owned
	/// (level -1) and price is at most the money. Balls-priced skills and specials count once when
	/// one of their remaining levels fits the balls. The counts fill the badges, drive the
	/// shop-button pulses and, if asked, the popup.
	/// </summary>
	private void ComputeNbItemsToBuy(bool displayPopUp){
		globalNbShopItemsToBuy = 0;
		nbItems = 0;
		nbSkills = 0;
		nbSpecial = 0;
		nbPacks = 0;




		List<ShopItemData> listItemsToBeBought = new List<ShopItemData>();

		int currentBallsCount = playerDataManager.playerData.currentBalls;
		int currentMoneyCount = playerDataManager.playerData.currentMoney;




		// Only GOLD-priced entries are considered here; balls-priced time items never count.
		for( int i=0; i<shopItemsData.Length; i++ ){
			if( (this.shopItemsData[i].moneyType == MoneyType.GOLD) && (this.playerDataManager.GetPlayerShopItemLevel(shopItemsData[i].id) == -1) && (this.shopItemsData[i].price <= currentMoneyCount) ){
				listItemsToBeBought.Add(shopItemsData[i]);
				globalNbShopItemsToBuy ++;
				nbItems ++;
			}
		}


		for( int i=0; i<shopPacksData_divers.Length; i++ ){
			if( (this.shopPacksData_divers[i].moneyType == MoneyType.GOLD) && (this.playerDataManager.GetPlayerShopItemLevel(shopPacksData_divers[i].id) == -1) && (this.shopPacksData_divers[i].price <= currentMoneyCount) ){
				listItemsToBeBought.Add(shopPacksData_divers[i]);
				globalNbShopItemsToBuy ++;
				nbPacks ++;
			}
		}




		// The price loop looks past the next level, so a later cheaper level also counts: prices
		// {30, 10}, level -1 and 15 balls fail at j=0 and count at j=1.
		for( int i=0; i<shopSkillsData.Length; i++ ){

			if( this.shopSkillsData[i].moneyType == MoneyType.BALLS ){

				int levelItem = playerDataManager.GetPlayerShopItemLevel(shopSkillsData[i].id);



				bool foundOne = true;

				// The loop starts at the next level's price (level + 1, the one a purchase takes)
				// and stops at the first price the player can afford, so a skill adds at most one
				// to the counters. Example: prices {10, 20}, 15 balls, level -1: j=0 matches and
				// the skill is counted once, not twice.
				for( int j=levelItem+1; (( j<shopSkillsData[i].prices.Length ) && foundOne) ; j++){



					if(shopSkillsData[i].prices[j] <= currentBallsCount){
						listItemsToBeBought.Add(shopSkillsData[i]);
						globalNbShopItemsToBuy ++;
						nbSkills ++;

						foundOne = false;
				
					}
				}



			}
		}

		for( int i=0; i<shopSpecialData.Length; i++ ){

			if( this.shopSpecialData[i].moneyType == MoneyType.BALLS ){
				
				int levelItem = playerDataManager.GetPlayerShopItemLevel(shopSpecialData[i].id);
				
				
				
				bool foundOne = true;
				
				for( int j=levelItem+1; (( j<shopSpecialData[i].prices.Length ) && foundOne) ; j++){
					
					
					
					if(shopSpecialData[i].prices[j] <= currentBallsCount){
						listItemsToBeBought.Add(shopSpecialData[i]);
						globalNbShopItemsToBuy ++;
						nbSpecial ++;
						
						foundOne = false;
						
					}
				}
				
				
				
			}
		}











		// The list is non-empty whenever the total is above zero, because each increment also adds
		// to it.
		if( displayPopUp && (globalNbShopItemsToBuy > 0) ){
			StartCoroutine(this.DisplayPopupBuyPotentialItem(listItemsToBeBought));
		}





		// The main shop badge excludes packs: 2 items, 1 skill, 0 specials and 3 packs give a
		// total of 6, a shop badge of 3 and a packs badge of 3.
		nbShopItemsToBuy.text = "" + ( ( globalNbShopItemsToBuy ) - nbPacks );
		nbShopItems_Packs_ToBuy.text = "" + nbPacks;
		nbItemsToBuy.text = "" + nbItems;
		nbSkillsToBuy.text = "" + nbSkills;
		nbSpecialToBuy.text = "" + nbSpecial;
		nbPacksToBuy.text = "" + nbPacks;


		capsuleShopItems.gameObject.SetActive( nbItems > 0 );
		capsuleSkillsItems.gameObject.SetActive( nbSkills > 0 );
		capsuleSpecialItems.gameObject.SetActive( nbSpecial > 0 );
		capsulePacksItems.gameObject.SetActive( nbPacks > 0 );

		if( (globalNbShopItemsToBuy  - nbPacks) > 0 ){
			capsuleShopButton.gameObject.SetActive( true );
			// A pulse from an earlier refresh is cancelled and the button put back to its size
			// first, so only one pulse runs.
			if( shopButtonScaleTween != null ) shopButtonScaleTween.cancel();
			shopButton.rectTransform.localScale = shopButtonInitialScale;
			shopButtonScaleTween = LeanTween.scale(shopButton.rectTransform, new Vector3(0.9f, 0.9f, 0.9f), 0.2f).setLoopPingPong().setEase(LeanTweenType.easeOutQuint);
		}else{
			capsuleShopButton.gameObject.SetActive( false );
			if( shopButtonScaleTween != null ){
				shopButtonScaleTween.pause();
			}
			shopButton.rectTransform.localScale = shopButtonInitialScale;
		}


		// The packs button pulses the same way and is reset to the scale captured from shopButton,
		// not its own.
		if( nbPacks > 0 ){
			capsuleShop_Packs_Button.gameObject.SetActive( true );
			if( shopButtonScaleTween_Packs != null ) shopButtonScaleTween_Packs.cancel();
			shopButton_Packs.rectTransform.localScale = shopButtonInitialScale;
			shopButtonScaleTween_Packs = LeanTween.scale(shopButton_Packs.rectTransform, new Vector3(0.9f, 0.9f, 0.9f), 0.2f).setLoopPingPong().setEase(LeanTweenType.easeOutQuint);
		}else{
			capsuleShop_Packs_Button.gameObject.SetActive( false );
			if( shopButtonScaleTween_Packs != null ){
				shopButtonScaleTween_Packs.pause();
			}
			shopButton_Packs.rectTransform.localScale = shopButtonInitialScale;
		}

	}



	/// <summary>
	/// Waits until neither the daily reward nor the patch note is showing, then 1 s more.
	/// Random.Range with int bounds excludes the maximum, so the index lies in 0 to Count-1.
	/// </summary>
	private IEnumerator DisplayPopupBuyPotentialItem(List<ShopItemData> list){
		while (this.dailyRewardPanelDisplayed || this.patchNoteDisplayed) {
			yield return 0;
		}

		yield return new WaitForSeconds(1f);


		int randomIndex = UnityEngine.Random.Range(0, list.Count);
		selectedPotentialItem = list[randomIndex];

		if( selectedPotentialItem!= null ){
			potentialItemIcon.sprite = selectedPotentialItem.sprite;
			potentialItemIcon.enabled = true;
		}else{
			potentialItemIcon.enabled = false;
		}


		DisplayPopUpPotentialItem(selectedPotentialItem);

	}



	/// <summary>
	/// %X% becomes the item's localised name in red italic rich text.
	/// </summary>
	private void DisplayPopUpPotentialItem(ShopItemData item) {


		this.singleConfirmBoxText_potentialItem.text = localizationManager.GetText("[NEW-ITEM-TEXT]").Replace("%X%", "<i><color=#ff0000ff>"+localizationManager.GetText(item.name)+"</color></i> ");

		this.singleConfirmBoxBlackBGImage_potentialItem.enabled = true;
		singleConfirmBoxDisplayed_potentialItem = true;
		LeanTween.alpha(this.singleConfirmBoxBlackBGRect_potentialItem, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
		LeanTween.scale(this.singleConfirmBoxGameObject_potentialItem, new Vector3(1f, 1f, 1f), 0.3f).setFrom(Vector3.zero);
		
		androidMenuListener.AddNewMenuEvent(MenuWindowType.MAIN_MENU_POTENTIAL_ITEM_BUY);
	}
	
	public void OnCloseSingleConfirmBox_potentialItem() {
		LeanTween.alpha(this.singleConfirmBoxBlackBGRect_potentialItem, transparentColorForBlackBg.a, 0.2f).setFromColor(plainColorForBlackBg).setOnComplete(OnCompleteFadeFromBlack_potentialItem);
		LeanTween.scale(this.singleConfirmBoxGameObject_potentialItem, Vector3.zero, 0.3f).setFrom(new Vector3(1f, 1f, 1f));
		
		androidMenuListener.AddNewMenuEvent(MenuWindowType.MAIN_MENU_BACK);
	}
	
	private void OnCompleteFadeFromBlack_potentialItem() {
		this.singleConfirmBoxBlackBGImage_potentialItem.enabled = false;
		singleConfirmBoxDisplayed_potentialItem = false;
	}
	
	/// <summary>
	/// Picks the array to check for a running upgrade from the item's runtime type; a skill whose
	/// name contains "Special" uses shopSpecialData. An unmatched type leaves the list null. Then
	/// the item goes through the normal check as a purchase, not an upgrade.
	/// </summary>
	public void OnConfirmDialogBox_potentialItem() {
		OnCloseSingleConfirmBox_potentialItem();
	
		currentShopItem = selectedPotentialItem;
		ShopItemData[] list = null;
		
		switch (this.currentShopItem.GetType().ToString()) {
		case "ShopTimeItemData":
			list = shopItemsData;
			break;
		case "ShopPackData":
			list = shopPacksData;
			break;
		case "ShopSkillData":
			if( currentShopItem.name.Contains("Special") ){
				list = shopSpecialData;
			}else{
				list = shopSkillsData;
			}
			break;
		}
		
	
		CheckForSingleItem(list, false);

	}



	/// <summary>
	/// Forwards to the endless panel when one is assigned.
	/// </summary>
	public void OnVideoOrTryBought(){
		if( endlessModeManager != null ){
			endlessModeManager.OnVideoOrTryBought();
		}
	}



	private void DisplayPopUpModeChoice() {
		
		this.singleConfirmBoxBlackBGImage_modeChoice.enabled = true;
		singleConfirmBoxDisplayed_modeChoice = true;
		LeanTween.alpha(this.singleConfirmBoxBlackBGRect_modeChoice, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
		LeanTween.scale(this.singleConfirmBoxGameObject_modeChoice, new Vector3(1f, 1f, 1f), 0.3f).setFrom(Vector3.zero);
		
		androidMenuListener.AddNewMenuEvent(MenuWindowType.MAIN_MENU_CHOICE_MODE);
	}
	
	public void OnCloseSingleConfirmBox_modeChoice() {
		LeanTween.alpha(this.singleConfirmBoxBlackBGRect_modeChoice, transparentColorForBlackBg.a, 0.2f).setFromColor(plainColorForBlackBg).setOnComplete(OnCompleteFadeFromBlack_modeChoice);
		LeanTween.scale(this.singleConfirmBoxGameObject_modeChoice, Vector3.zero, 0.3f).setFrom(new Vector3(1f, 1f, 1f));
		
		androidMenuListener.AddNewMenuEvent(MenuWindowType.MAIN_MENU_BACK);
	}
	
	/// <summary>
	/// Runs when the close fade ends: a choice flag still set starts that mode, then both flags are
	/// cleared. The confirm handlers below act and clear the flags themselves.
	/// </summary>
	private void OnCompleteFadeFromBlack_modeChoice() {
		this.singleConfirmBoxBlackBGImage_modeChoice.enabled = false;
		singleConfirmBoxDisplayed_modeChoice = false;

		choiceModeDisplayed = false;

		if( Choice_Story ){
			OnPlayStoryMode();
		}else if( Choice_Endless ){
			OnPlayEndlessMode();
		}

		Choice_Story = false;
		Choice_Endless = false;

	}

	/// <summary>
	/// Sets Choice_Story and immediately starts story mode through the same branch test, then
	/// clears both flags; the mode box is not closed here.
	/// </summary>
	public void OnConfirmDialogBox_modeChoice_Story() {
		Choice_Story = true;

		if( Choice_Story ){
			OnPlayStoryMode();
		}else if( Choice_Endless ){
			OnPlayEndlessMode();
		}
		
		Choice_Story = false;
		Choice_Endless = false;

	}

	/// <summary>
	/// The endless panel is initialised before it slides in.
	/// </summary>
	public void OnConfirmDialogBox_modeChoice_Endless() {
		endlessModeManager.Init(true);

		Choice_Endless = true;

		if( Choice_Story ){
			OnPlayStoryMode();
		}else if( Choice_Endless ){
			OnPlayEndlessMode();
		}
		
		Choice_Story = false;
		Choice_Endless = false;

	}









	/// <summary>
	/// Reports the endless window first, then slides the panels in after a short delay.
	/// </summary>
	public void OnPlayEndlessMode(){
		androidMenuListener.AddNewMenuEvent(MenuWindowType.MAIN_MENU_ENDLESS_MODE);
		StartCoroutine(this.DisplayEndlessMode());
	}

	/// <summary>
	/// Raises the flag at once; after 0.25 s the main menu moves to x = -2000 and the endless panel
	/// to 0 over 0.75 s.
	/// </summary>
	private IEnumerator DisplayEndlessMode(){
		endlessModeDisplayed = true;

		yield return new WaitForSeconds(0.25f);
		

		LeanTween.move( mainMenuPanel, new Vector3(-2000f,0f,0f), 0.75f).setEase(LeanTweenType.easeInSine );
		LeanTween.move( endlessMenuPanel, new Vector3(0f,0f,0f), 0.75f).setEase(LeanTweenType.easeInSine );


	}



	/// <summary>
	/// Started by name, like the other named coroutines.
	/// </summary>
	public void OnCancelEndlessMode(){
		StartCoroutine("HideEndlessModePanel");
	}

	/// <summary>
	/// Hides the endless content first; after 0.25 s the main menu moves back to 0 and the endless
	/// panel to x = 1000 over 0.75 s, and MAIN_MENU_BACK is reported.
	/// </summary>
	private IEnumerator HideEndlessModePanel(){
		endlessModeManager.Hide();
		yield return new WaitForSeconds(0.25f);
		
		
		LeanTween.move( mainMenuPanel, new Vector3(0f,0f,0f), 0.75f).setEase(LeanTweenType.easeInSine );
		LeanTween.move( endlessMenuPanel, new Vector3(1000f,0f,0f), 0.75f).setEase(LeanTweenType.easeInSine );
		androidMenuListener.AddNewMenuEvent(MenuWindowType.MAIN_MENU_BACK);
	}





}
