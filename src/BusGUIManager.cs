/*
 * Drives the bus screen's character interface: a small quick panel for the tapped character, a
 * details board, confirmation boxes and a currency shop. SelectCharacter records the character and
 * its selector, and OnDetailsButtonPressed then opens the board and fills it through SelectPlayer.
 * For a character that is possessed but not playable, SelectPlayer starts a once-per-second
 * DisplayTimeLeft loop. That loop prices early recovery from the remaining time, and it switches
 * the board back through SelectPlayer once the character is no longer hurt. Buy, retrieve and pack
 * purchases share one confirm box, with the flags buyPlayer, retrievePlayer and buyPack deciding
 * what OnConfirmDialogBox does. Each panel opens and closes with LeanTween, and its "displayed"
 * flag is cleared only when the closing tween completes.
 */
using UnityEngine;
using UnityEngine.UI;

public class BusGUIManager : MonoBehaviour
{
    /// <summary>
    /// Each panel that opens registers a MenuWindowType here, so the Android back button knows
    /// which window is on top.
    /// </summary>
    public MainMenuAndroid androidMenuListener;

    DataManager dataManager;
    PlayerDataManager playerDataManager;
    LevelLoader levelLoader;
    LocalizationManager localizationManager;
    /// <summary>
    /// Set only by SelectCharacter; SelectPlayer, DisplayTimeLeft and every purchase path read it,
    /// so SelectCharacter must run before any of them.
    /// </summary>
    CharacterData currentSelectedCharacter;

    public LocaleTextGUI[] localeTexts;

    public BusManager busManager;
    public MapGUIManager topHud;

    public Text playerName_possessed_SelectedText;
    public Text playerName_toBuy_SelectedText;
    public GameObject possessedBlock;
    public GameObject quickBuyBlock;
    public Button goldButton;
    public Button ballButton;
    public Text goldText;
    public Text ballText;

    public Sprite lockerSprite;
    public Sprite clockSprite;
    public Image chosenCharacter;
    public Image chosenCharacter_statusIcon;
    public Text chosenCharacter_timer;

    /// <summary>
    /// True from the moment the details board starts opening until its closing tween completes, so
    /// it also stays true while the board is shrinking.
    /// </summary>
    bool playerSelectionEnabled = false;
    /// <summary>
    /// Every character sprite under the Resources path; GetSpriteByName searches this for both
    /// portraits and nationality flags.
    /// </summary>
    Sprite[] sprites;

    public Sprite sprite_background_playerLocked;
    public Sprite sprite_background_playerAvailable;
    public Sprite sprite_background_playerHurt;

    public GameObject playerBoardPanel;
    public Image background;
    public Image flagIcon;
    public Color plainColorForBlackBg;
    public Color transparentColorForBlackBg;
    public Text playerNameText;
    public Text skillName;
    public Text skillDesc;
    public Text specialName;
    public Text specialDesc;
    public Text cooldownQty;
    public Text timeLeft;

    public Button ballsButton;
    public Text ballsButtonText;
    public Button goldButtonSelectPanel;
    public Text goldButtonText;

    public GameObject panelBuy;
    public GameObject panelRecup;

    public GameObject cooldownBloc;

    public GameObject recupVideoPanel;
    public GameObject recupVideoBigButton;
    public GameObject recupGoldPanel;
    public GameObject recupGoldBigButton;
    public GameObject recupBallsPanel;
    public GameObject recupBallsBigButton;

    public Text recupGoldPanelText;
    public Text recupBallsPanelText;
    public Text recupVideoPanelTimeLeftText;

    public Color noCharacterSelectedColor;
    public Color characterSelectedColor;

    public Image skillIcon;
    public Image gpsIcon;
    public Sprite[] skillIcons;
    public Sprite[] gpsIcons;

    /// <summary>
    /// Compared against TimeSpan.TotalMinutes, so it is a threshold in minutes: video recovery
    /// unlocks when less than this much hurt time remains.
    /// </summary>
    float TIME_BEFORE_VIDEO = 10f;

    TimeManager timeManager;
    /// <summary>
    /// Refreshed every second by DisplayTimeLeft and read by CalculatePriceToRetrievePlayer, so
    /// retrieval prices are only as current as the last tick.
    /// </summary>
    System.TimeSpan currentTimeLeft;

    bool buyPlayer = false;
    bool retrievePlayer = false;

    SocialManager socialManager;

    public Button goldButtonOnly;
    public Text goldButtonOnlyText;


    public Button goldButtonOnlyOnSelect;
    public Text goldButtonOnlyTextOnSelect;

    public InAppManager inAppManager;

    /// <summary>
    /// Set by OnRetriveCharacter and mapped by GetCurrentMoneyType: true means gold, false means
    /// balls.
    /// </summary>
    bool isUsingHardCurrency = false;

    bool detailsDisplayed = false;
    /// <summary>
    /// The bus slot the character was picked from; it chooses the board side and gets its material
    /// swapped after a purchase.
    /// </summary>
    CharacterSelector currentSelector;
    public Vector3 detailsPosOnRight;
    public Vector3 detailsPosOnLeft;

    void Awake()
    {
        dataManager = DataManager.GetInstance();
        socialManager = dataManager.GetSocialManager();
        levelLoader = dataManager.GetLevelLoader();
        localizationManager = dataManager.getLocalizationManager();
        playerDataManager = dataManager.getPlayerDataManager();
        // Loaded once here; a sprite added to the folder later will not be found until the
        // component is created again.
        sprites = Resources.LoadAll<Sprite>("DynamicData/Players/Players/Characters/Sprites/");

        // Registers the bus screen's base back-button state as soon as the component wakes.
        androidMenuListener.AddNewMenuEvent(MenuWindowType.BUS_BACK);
    }

    public void OnGetFreeBall()
    {
        socialManager.LoadVideoForFreeBalls();
    }

    // Use this for initialization
    void Start()
    {
        // Runs after Awake, so localizationManager is already set when RefreshTexts uses it.
        timeManager = TimeManager.GetInstance();
        RefreshTexts();
        inAppManager.InitProducts();
    }

    /// <summary>
    /// Writes each entry's localized string into its Text, looked up by its locale_key.
    /// </summary>
    void RefreshTexts()
    {
        for (int i = 0; i < localeTexts.Length; i++)
        {
            // Null slots in the inspector array are skipped rather than throwing.
            if (localeTexts[i] != null)
            {
                localeTexts[i].text.text = localizationManager.GetText(localeTexts[i].locale_key);
            }
        }
    }

    /// <summary>
    /// Fills the small panel shown when a character is tapped and closes the details board if it is
    /// open. The status icon and timer are cleared first so nothing carries over from the previous
    /// character. The possessed flag picks the block: the owned block shows only the name, and the
    /// quick-buy block also sets up the price buttons.
    /// </summary>
    public void SelectCharacter(CharacterData data, CharacterSelector selector)
    {
        chosenCharacter_timer.text = " ";
        chosenCharacter_statusIcon.enabled = false;

        if (playerSelectionEnabled)
        {
            OnClosePlayerBoard();
        }

        this.currentSelectedCharacter = data;
        this.currentSelector = selector;
        // Slot position 1 counts as the left side; OnDetailsButtonPressed uses this to place the
        // board on the opposite edge.
        currentPlayerIsOnLeft = selector.busSlot.pos == 1;
        bool possessed = data.playerCharacterData.possessed;

        possessedBlock.SetActive(possessed);
        quickBuyBlock.SetActive(!possessed);

        if (possessed)
        {
            playerName_possessed_SelectedText.text = data.number + ". " + data.GetFullName();
        }
        else
        {
            playerName_toBuy_SelectedText.text = data.number + ". " + data.GetFullName();
        }

        if (!possessed)
        {
            ballText.text = string.Empty + data.ballsPrice;
            goldText.text = string.Empty + data.goldPrice;

            // The balls button needs a positive balls price and enough balls in stock; for
            // example, a price of 500 with 300 balls held disables it.
            ballButton.interactable = data.ballsPrice > 0 && playerDataManager.HasEnoughCredits(MoneyType.BALLS, currentSelectedCharacter.ballsPrice);
            goldButton.interactable = data.goldPrice > 0 && currentSelectedCharacter.ballsPrice > 0;
            goldButtonOnlyOnSelect.interactable = data.goldPrice > 0;

            // A balls price of zero marks a gold-only character. The pair of buttons is then
            // hidden and the single gold button is shown in both the quick panel and the details
            // board.
            if (data.ballsPrice > 0)
            {
                goldButtonOnly.gameObject.SetActive(false);
                ballsButton.gameObject.SetActive(true);
                goldButtonSelectPanel.gameObject.SetActive(true);
                goldButtonOnlyOnSelect.gameObject.SetActive(false);
                ballsButton.gameObject.SetActive(true);
                ballButton.gameObject.SetActive(true);
                goldButton.gameObject.SetActive(true);
            }
            else
            {
                goldButtonOnly.gameObject.SetActive(true);
                goldButtonOnly.interactable = data.goldPrice > 0;
                goldButtonOnlyText.text = string.Empty + data.goldPrice;
                ballsButton.gameObject.SetActive(false);
                ballButton.gameObject.SetActive(false);
                goldButton.gameObject.SetActive(false);
                goldButtonSelectPanel.gameObject.SetActive(false);
                goldButtonOnlyOnSelect.gameObject.SetActive(true);
                goldButtonOnlyTextOnSelect.text = string.Empty + data.goldPrice;
            }
        }
    }

    /// <summary>
    /// Enables the recovery buttons based on the current retrieval prices, which come from
    /// currentTimeLeft. The gold buttons are only ever switched on here, while the balls buttons
    /// are switched both on and off.
    /// </summary>
    void DisplayButtons()
    {
        if (playerDataManager.HasEnoughCredits(MoneyType.GOLD, CalculatePriceToRetrievePlayer(true)))
        {
            recupGoldPanel.GetComponent<Button>().interactable = true;
            recupGoldBigButton.GetComponent<Button>().interactable = true;
        }
        if (playerDataManager.HasEnoughCredits(MoneyType.BALLS, CalculatePriceToRetrievePlayer(false)))
        {
            recupBallsPanel.GetComponent<Button>().interactable = true;
            recupBallsBigButton.GetComponent<Button>().interactable = true;
        }
        else
        {
            recupBallsPanel.GetComponent<Button>().interactable = false;
            recupBallsBigButton.GetComponent<Button>().interactable = false;
        }
    }

    /// <summary>
    /// Hides both quick blocks and tells BusManager to deselect the player, then closes the board
    /// if it is open.
    /// </summary>
    public void OnChangePointOfView()
    {
        possessedBlock.SetActive(false);
        quickBuyBlock.SetActive(false);
        busManager.DeselectPlayer();
        if (playerSelectionEnabled)
        {
            OnClosePlayerBoard();
        }
    }

    /// <summary>
    /// Rebuilds the whole details board from currentSelectedCharacter. It picks the status tint and
    /// icon, the background and which panel shows, then the buy or cooldown data, and finally the
    /// skill texts and icons for the player type.
    /// </summary>
    public void SelectPlayer()
    {
        possessedBlock.SetActive(false);
        quickBuyBlock.SetActive(false);


        chosenCharacter_timer.text = string.Empty;
        chosenCharacter_statusIcon.enabled = false;

        // Stops any running countdown first, so repeated calls, including the one from
        // DisplayTimeLeft, never stack several repeating invokes.
        CancelInvoke("DisplayTimeLeft");

        playerNameText.text = currentSelectedCharacter.number + ". " + currentSelectedCharacter.GetFullName();
        flagIcon.sprite = GetSpriteByName(currentSelectedCharacter.nationalityName);

        chosenCharacter.sprite = GetSpriteByName(currentSelectedCharacter.spriteName);

        // The status icon has three cases: a playable owned character gets full colour and no
        // icon, one not owned gets the locker, and one owned but not playable gets the clock.
        if (currentSelectedCharacter.playerCharacterData.playable && currentSelectedCharacter.playerCharacterData.possessed)
        {
            chosenCharacter.color = characterSelectedColor;
            chosenCharacter_statusIcon.enabled = false;
        }
        else if (!currentSelectedCharacter.playerCharacterData.possessed)
        {
            chosenCharacter.color = noCharacterSelectedColor;
            chosenCharacter_statusIcon.sprite = lockerSprite;
            chosenCharacter_statusIcon.enabled = true;
        }
        else if (!currentSelectedCharacter.playerCharacterData.playable)
        {
            chosenCharacter.color = noCharacterSelectedColor;
            chosenCharacter_statusIcon.sprite = clockSprite;
            chosenCharacter_statusIcon.enabled = true;
        }

        // Not owned means the buy panel is shown; owned but not playable means the recovery panel
        // with the live countdown; otherwise the character is available and only the cooldown is
        // shown.
        if (!currentSelectedCharacter.playerCharacterData.possessed)
        {
            background.sprite = sprite_background_playerLocked;
            panelBuy.SetActive(true);
            cooldownBloc.SetActive(true);
            panelRecup.SetActive(false);

            ballsButton.interactable = currentSelectedCharacter.ballsPrice > 0 && playerDataManager.HasEnoughCredits(MoneyType.BALLS, currentSelectedCharacter.ballsPrice);

            ballsButtonText.text = string.Empty + currentSelectedCharacter.ballsPrice;

            // The gold button needs a positive gold price, a positive balls price and enough gold,
            // so for a gold-only character this button is disabled and goldButtonOnlyOnSelect is
            // used instead.
            goldButtonSelectPanel.interactable = currentSelectedCharacter.goldPrice > 0 && currentSelectedCharacter.ballsPrice > 0 && playerDataManager.HasEnoughCredits(MoneyType.GOLD, currentSelectedCharacter.goldPrice);

            goldButtonText.text = string.Empty + currentSelectedCharacter.goldPrice;

            if (currentSelectedCharacter.ballsPrice == 0)
            {
                goldButton.gameObject.SetActive(false);
                ballButton.gameObject.SetActive(false);
                goldButtonOnlyOnSelect.gameObject.SetActive(true);
                goldButtonOnlyTextOnSelect.text = string.Empty + currentSelectedCharacter.goldPrice;
            }
            else
            {
                goldButton.gameObject.SetActive(true);
                ballButton.gameObject.SetActive(true);
                goldButtonOnlyOnSelect.gameObject.SetActive(false);
            }


            // The cast binds before the division, so this is integer division that drops any
            // remainder; for example, 150 gives 2 and 59 gives 0.
            cooldownQty.text = ((int)currentSelectedCharacter.GetCoolDownDuration() / 60) + " " + localizationManager.GetText("[PLAYER-MINUTES]");
        }
        else if (currentSelectedCharacter.playerCharacterData.possessed && !currentSelectedCharacter.playerCharacterData.playable)
        {
            background.sprite = sprite_background_playerHurt;
            panelBuy.SetActive(false);
            cooldownBloc.SetActive(false);
            panelRecup.SetActive(true);

            // First call right away, then every second, until CancelInvoke runs in SelectPlayer or
            // OnClosePlayerBoard.
            InvokeRepeating("DisplayTimeLeft", 0, 1);

        }
        else
        {
            background.sprite = sprite_background_playerAvailable;
            panelBuy.SetActive(false);
            cooldownBloc.SetActive(true);
            panelRecup.SetActive(false);
            cooldownQty.text = ((int)currentSelectedCharacter.GetCoolDownDuration() / 60) + " " + localizationManager.GetText("[PLAYER-MINUTES]");

        }

        // Element order in skillIcons and gpsIcons must match the types: attack, defense, middle,
        // then goalkeeper. Any other player type leaves the previous texts and icons in place.
        switch (currentSelectedCharacter.playerType)
        {
            case PlayerType.ATTACK:
                skillName.text = localizationManager.GetText("[SHOP-SKILLS-INVINCIBLE]");
                skillDesc.text = localizationManager.GetText("[SHOP-SKILLS-INVINCIBLE-DESCRIPTION-SHORT]");
                specialName.text = localizationManager.GetText("[SHOP-SPECIAL-STRICKER-DESCRIPTION-SHORT]").Replace("%X%", string.Empty + currentSelectedCharacter.timeBonusSG);
                skillIcon.sprite = skillIcons[0];
                gpsIcon.sprite = gpsIcons[0];
                break;

            case PlayerType.DEFENSE:
                skillName.text = localizationManager.GetText("[SHOP-SKILLS-SHIELD]");
                skillDesc.text = localizationManager.GetText("[SHOP-SKILLS-SHIELD-DESCRIPTION-SHORT]");
                specialName.text = localizationManager.GetText("[SHOP-SPECIAL-DEFENSER-DESCRIPTION-SHORT]").Replace("%X%", string.Empty + currentSelectedCharacter.timeBonusSG);
                skillIcon.sprite = skillIcons[1];
                gpsIcon.sprite = gpsIcons[1];
                break;

            case PlayerType.MIDDLE:
                skillName.text = localizationManager.GetText("[SHOP-SKILLS-TIME-SLOW]");
                skillDesc.text = localizationManager.GetText("[SHOP-SKILLS-TIME-SLOW-DESCRIPTION-SHORT]");
                specialName.text = localizationManager.GetText("[SHOP-SPECIAL-MIDDLE-DESCRIPTION-SHORT]").Replace("%X%", string.Empty + currentSelectedCharacter.timeBonusSG);
                skillIcon.sprite = skillIcons[2];
                gpsIcon.sprite = gpsIcons[2];
                break;

            case PlayerType.GOAL_KEEPER:
                skillName.text = localizationManager.GetText("[SHOP-SKILLS-MAGNET]");
                skillDesc.text = localizationManager.GetText("[SHOP-SKILLS-MAGNET-DESCRIPTION-SHORT]");
                specialName.text = localizationManager.GetText("[SHOP-SPECIAL-GOALKEEPER-DESCRIPTION-SHORT]").Replace("%X%", string.Empty + currentSelectedCharacter.timeBonusSG);
                skillIcon.sprite = skillIcons[3];
                gpsIcon.sprite = gpsIcons[3];
                break;
        }

        // The %X% placeholder gets the tricks time bonus; the special name above uses timeBonusSG
        // instead.
        specialDesc.text = localizationManager.GetText("[SHOP-SPECIAL-PLAYERS-TRICKS-BONUS-TIME]").Replace("%X%", string.Empty + currentSelectedCharacter.timeBonusTricks);

    }

    /// <summary>
    /// Stops the countdown and shrinks the board over 0.3 s; playerSelectionEnabled is cleared only
    /// in the tween callback.
    /// </summary>
    public void OnClosePlayerBoard()
    {
        CancelInvoke("DisplayTimeLeft");
        LeanTween.scale(playerBoardPanel, Vector3.zero, 0.3f).setFrom(new Vector3(1, 1, 1))
        .setOnComplete(OnCompleteFadeFromBlack_playerBoard);
    }

    void OnCompleteFadeFromBlack_playerBoard()
    {
        playerSelectionEnabled = false;
    }


    /// <summary>
    /// Returns early while the board is open or still closing, so a second press cannot restart the
    /// opening tween.
    /// </summary>
    public void OnDetailsButtonPressed()
    {
        if (playerSelectionEnabled)
        {
            return;
        }
        playerSelectionEnabled = true;
        // A character on the left slot puts the board at detailsPosOnLeft, otherwise at
        // detailsPosOnRight.
        background.rectTransform.anchoredPosition = currentPlayerIsOnLeft ? detailsPosOnLeft : detailsPosOnRight;
        LeanTween.scale(playerBoardPanel, new Vector3(1, 1, 1), 0.3f).setFrom(Vector3.zero);
        androidMenuListener.AddNewMenuEvent(MenuWindowType.BUS_DETAILS);

        // The board content is filled after the scale tween starts, so it grows in already showing
        // the current character.
        SelectPlayer();
    }

    /// <summary>
    /// Checking shopPanelDisplayed stops a second press from opening the shop again and registering
    /// another menu event.
    /// </summary>
    public void OnBuyGoldenBallsPressed()
    {
        if (!shopPanelDisplayed)
        {
            DisplayShopPanel();
        }
    }

    /// <summary>
    /// Runs once per second while a hurt character is shown. It refreshes both time labels and both
    /// recovery prices, and decides whether video recovery is allowed yet.
    /// </summary>
    void DisplayTimeLeft()
    {
        if (currentSelectedCharacter.playerCharacterData.CheckIfHurt(timeManager.GetUnbiasedTime()))
        {
            // currentTimeLeft must be set before the buttons and the price labels below, because
            // CalculatePriceToRetrievePlayer reads it.
            currentTimeLeft = currentSelectedCharacter.playerCharacterData.GetRemainingHurtTime(timeManager.GetUnbiasedTime());
            DisplayButtons();
            timeLeft.text = StaticMath.FormatTimeInHoursMinutesSeconds(currentTimeLeft);
            chosenCharacter_timer.text = StaticMath.FormatTimeInHoursMinutesSecondsShort(currentTimeLeft);
            recupGoldPanelText.text = CalculatePriceToRetrievePlayer(true).ToString();
            recupBallsPanelText.text = CalculatePriceToRetrievePlayer(false).ToString();

            // For example, with 25 minutes left video stays locked and the label shows
            // formatTime(15), the minutes until it unlocks; with 8 minutes left the video buttons
            // are enabled.
            if (currentTimeLeft.TotalMinutes >= TIME_BEFORE_VIDEO)
            {
                recupGoldPanel.SetActive(true);
                recupVideoPanel.GetComponent<Button>().interactable = false;
                recupVideoBigButton.GetComponent<Button>().interactable = false;
                recupVideoPanelTimeLeftText.gameObject.SetActive(true);
                recupVideoPanelTimeLeftText.text = StaticMath.formatTime((float)(currentTimeLeft.TotalMinutes - TIME_BEFORE_VIDEO));
            }
            else
            {
                recupVideoPanelTimeLeftText.gameObject.SetActive(false);
                recupVideoPanel.GetComponent<Button>().interactable = true;
                recupVideoBigButton.GetComponent<Button>().interactable = true;
                recupVideoPanel.SetActive(true);
            }
        }
        else
        {
            // The character has recovered; SelectPlayer cancels this repeating invoke and redraws
            // the board as available.
            this.SelectPlayer();
        }
    }

    /// <summary>
    /// Gold price is half the remaining minutes, rounded up, and the balls price is a hundred times
    /// that. For example, 25 minutes gives ceil(12.5) = 13 gold or 1300 balls, 0.5 minutes gives 1
    /// gold, and zero time gives 0.
    /// </summary>
    int CalculatePriceToRetrievePlayer(bool hardCurrency)
    {

        int price = (int)System.Math.Ceiling(currentTimeLeft.TotalMinutes / 2f);

        return hardCurrency ? price : price * 100;
    }

    /// <summary>
    /// Read by OnDetailsButtonPressed to place the board; defaults to left until a character is
    /// selected.
    /// </summary>
    bool currentPlayerIsOnLeft = true;

    /// <summary>
    /// Records the chosen currency for OnProductBought, then opens the buy confirmation if the
    /// player can afford the price. If not, it shows the matching not-enough message. It does
    /// nothing when no character has been selected.
    /// </summary>
    void CheckCurrencies(MoneyType moneyType)
    {
        if (currentSelectedCharacter == null)
            return;

        currentChosenMoneyType = moneyType;

        bool result = false;
        // Stays BUY_IN_APP, which here means "can afford", unless the credit check fails; a
        // MoneyType other than gold or balls leaves it unchanged and goes to confirmation.
        BuyResultType type = BuyResultType.BUY_IN_APP;

        if (moneyType == MoneyType.GOLD)
        {
            result = playerDataManager.HasEnoughCredits(MoneyType.GOLD, currentSelectedCharacter.goldPrice);
            if (!result)
            {
                type = BuyResultType.NOT_ENOUGH_GOLD;
            }
        }
        else if (moneyType == MoneyType.BALLS)
        {
            result = playerDataManager.HasEnoughCredits(MoneyType.BALLS, currentSelectedCharacter.ballsPrice);
            if (!result)
            {
                type = BuyResultType.NOT_ENOUGH_BALLS;
            }
        }

        // The VIDEO case is never produced by the code above, so it does nothing.
        switch (type)
        {
            case BuyResultType.BUY_IN_APP:
                ConfirmBoxDisplay();
                break;
            case BuyResultType.NOT_ENOUGH_BALLS:
                DisplaySingleConfirmBox(type);
                break;
            case BuyResultType.NOT_ENOUGH_GOLD:
                DisplaySingleConfirmBox(type);
                break;
            case BuyResultType.VIDEO:
                break;
        }
    }

    /// <summary>
    /// Shows a one-button notice for the shortage. The type is stored because the close callback
    /// needs it after the fade-out.
    /// </summary>
    void DisplaySingleConfirmBox(BuyResultType resultType)
    {
        currentResultType = resultType;

        if (resultType == BuyResultType.NOT_ENOUGH_BALLS)
        {
            singleConfirmBoxText.text = localizationManager.GetText("[CONFIRM-SINGLE-NOT-ENOUGH-BALLS]");
        }
        else if (resultType == BuyResultType.NOT_ENOUGH_GOLD)
        {
            singleConfirmBoxText.text = localizationManager.GetText("[CONFIRM-SINGLE-NOT-ENOUGH-GOLD]");
        }

        // Registers the notice with the back-button handler before the fade starts.
        androidMenuListener.AddNewMenuEvent(MenuWindowType.BUS_SHOP_CONFIRM_CLOSE);
        singleConfirmBoxBlackBGImage.enabled = true;
        singleConfirmBoxDisplayed = true;
        LeanTween.alpha(singleConfirmBoxBlackBGRect, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
        LeanTween.scale(singleConfirmBoxGameObject, new Vector3(1, 1, 1), 0.3f).setFrom(Vector3.zero);

    }

    /// <summary>
    /// Fades and shrinks the notice; its state is cleared only when the fade finishes.
    /// </summary>
    public void OnCloseSingleConfirmBox()
    {
        LeanTween.alpha(singleConfirmBoxBlackBGRect, transparentColorForBlackBg.a, 0.2f).setFromColor(plainColorForBlackBg).setOnComplete(OnCompleteFadeFromBlack_singleConfirmBox);
        LeanTween.scale(singleConfirmBoxGameObject, Vector3.zero, 0.3f).setFrom(new Vector3(1, 1, 1));
    }

    void OnCompleteFadeFromBlack_singleConfirmBox()
    {
        singleConfirmBoxBlackBGImage.enabled = false;
        singleConfirmBoxDisplayed = false;

        // Closing a not-enough-gold notice leads straight into the shop panel; a not-enough-balls
        // notice just closes.
        if (currentResultType == BuyResultType.NOT_ENOUGH_GOLD)
        {
            this.DisplayShopPanel();
        }
    }

    bool singleConfirmBoxDisplayed = false;

    public RectTransform singleConfirmBoxBlackBGRect;
    public Image singleConfirmBoxBlackBGImage;
    public GameObject singleConfirmBoxGameObject;
    public Text singleConfirmBoxText;

    /// <summary>
    /// Shows the confirm box with any localized key as its message, and does nothing while the box
    /// is already up.
    /// </summary>
    void ConfirmBoxDisplay(string text)
    {
        if (confirmBoxDisplayed)
        {
            return;
        }
        confirmBoxText.text = localizationManager.GetText(text);

        androidMenuListener.AddNewMenuEvent(MenuWindowType.BUS_SHOP_CONFIRM_BUY);
        confirmBoxBlackBGImage.enabled = true;
        confirmBoxDisplayed = true;
        LeanTween.alpha(confirmBoxBlackBGRect, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
        LeanTween.scale(confirmBoxGameObject, new Vector3(1, 1, 1), 0.3f).setFrom(Vector3.zero);
    }

    /// <summary>
    /// Opens the buy confirmation for the current character, whose name fills the %X% placeholder.
    /// It does nothing while the box is already open.
    /// </summary>
    void ConfirmBoxDisplay()
    {
        if (confirmBoxDisplayed)
        {
            return;
        }
        // Marks the pending action so OnConfirmDialogBox knows to buy the character.
        buyPlayer = true;
        confirmBoxText.text = localizationManager.GetText("[CONFIRM-BOX-PLAYER-MSG]").Replace("%X%", currentSelectedCharacter.GetFullName());

        androidMenuListener.AddNewMenuEvent(MenuWindowType.BUS_SHOP_CONFIRM_BUY);
        confirmBoxBlackBGImage.enabled = true;
        confirmBoxDisplayed = true;
        LeanTween.alpha(confirmBoxBlackBGRect, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
        LeanTween.scale(confirmBoxGameObject, new Vector3(1, 1, 1), 0.3f).setFrom(Vector3.zero);
    }

    public void OnConfirmDialogBox()
    {
        // Purchase actions run only when dataManager.ShopForTest is true; otherwise confirming
        // just clears the flags and closes the box.
        if (dataManager.ShopForTest)
        {
            if (buyPlayer)
            {
                OnProductBought();
                topHud.Refresh();
            }
            else if (retrievePlayer)
            {
                OnPlayerRetrieved();
            }
            else if (buyPack)
            {
                playerDataManager.BuyLocalProduct(currentPack, false, false);
                topHud.Refresh();
            }
        }

        // All three flags are cleared whichever branch ran, so a later confirmation cannot repeat
        // an earlier action.
        buyPlayer = false;
        retrievePlayer = false;
        buyPack = false;
        OnCloseConfirmBox();
    }

    /// <summary>
    /// Spends the currency that CheckCurrencies recorded, marks the slot as owned through
    /// BusManager, and redraws the board.
    /// </summary>
    void OnProductBought()
    {
        playerDataManager.BuyPlayer(currentSelectedCharacter, currentChosenMoneyType);
        busManager.ChangeMaterial(true, currentSelector);
        SelectPlayer();
    }

    MoneyType GetCurrentMoneyType()
    {
        return isUsingHardCurrency ? MoneyType.GOLD : MoneyType.BALLS;
    }

    /// <summary>
    /// Uses the price at the last countdown tick and the currency stored by OnRetriveCharacter.
    /// </summary>
    void OnPlayerRetrieved()
    {
        playerDataManager.BuyRetrievePlayer(currentSelectedCharacter, CalculatePriceToRetrievePlayer(isUsingHardCurrency), GetCurrentMoneyType());
    }

    /// <summary>
    /// Fades and shrinks the confirm box; confirmBoxDisplayed stays true until the fade completes,
    /// so reopening during the fade is blocked.
    /// </summary>
    public void OnCloseConfirmBox()
    {
        LeanTween.alpha(confirmBoxBlackBGRect, transparentColorForBlackBg.a, 0.2f).setFromColor(plainColorForBlackBg).setOnComplete(OnCompleteFadeFromBlack_confirmBox);
        LeanTween.scale(confirmBoxGameObject, Vector3.zero, 0.3f).setFrom(new Vector3(1, 1, 1));
    }

    void OnCompleteFadeFromBlack_confirmBox()
    {
        confirmBoxBlackBGImage.enabled = false;
        confirmBoxDisplayed = false;
    }


    bool confirmBoxDisplayed = false;

    public RectTransform confirmBoxBlackBGRect;
    public Image confirmBoxBlackBGImage;
    public GameObject confirmBoxGameObject;
    public Text confirmBoxText;

    #region Shop
    public RectTransform shopPanelBlackBGRect;
    public Image shopPanelBlackBGImage;
    public GameObject shopPanelBoxGameObject;

    /// <summary>
    /// Opens the currency shop. Children with an Activate method get the broadcast, and others are
    /// ignored because the receiver is not required.
    /// </summary>
    void DisplayShopPanel()
    {
        androidMenuListener.AddNewMenuEvent(MenuWindowType.BUS_SHOP);
        shopPanelBoxGameObject.BroadcastMessage("Activate", SendMessageOptions.DontRequireReceiver);
        shopPanelBlackBGImage.enabled = true;
        shopPanelDisplayed = true;
        LeanTween.alpha(shopPanelBlackBGRect, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
        LeanTween.scale(shopPanelBoxGameObject, new Vector3(1, 1, 1), 0.3f).setFrom(Vector3.zero);

    }

    /// <summary>
    /// Runs when the closing fade ends, so a new shop open is accepted only after that.
    /// </summary>
    void OnCompleteFadeFromBlack_shopPanel()
    {
        shopPanelBlackBGImage.enabled = false;
        shopPanelDisplayed = false;
    }

    /// <summary>
    /// Besides closing the shop, it resets the back-button context to the details board if the
    /// board is open, or to no window otherwise.
    /// </summary>
    public void OnCloseShopPanel()
    {
        LeanTween.alpha(shopPanelBlackBGRect, transparentColorForBlackBg.a, 0.2f).setFromColor(plainColorForBlackBg).setOnComplete(OnCompleteFadeFromBlack_shopPanel);
        LeanTween.scale(shopPanelBoxGameObject, Vector3.zero, 0.3f).setFrom(new Vector3(1, 1, 1));
        if (playerSelectionEnabled)
        {
            androidMenuListener.AddNewMenuEvent(MenuWindowType.BUS_DETAILS);
        }
        else
        {
            androidMenuListener.AddNewMenuEvent(MenuWindowType.NONE);
        }
       
    }

    /// <summary>
    /// Hands the inspector-configured pack at this index to InAppManager, which runs the purchase.
    /// </summary>
    public void OnBuyPack_Pressed(int index)
    {
        inAppManager.Buy(shopPacksData[index]);
    }

    /// <summary>
    /// Bounds-checks and null-checks the pack before making it current; only real-money packs get a
    /// confirmation here.
    /// </summary>
    void CheckBallsPackBuy(int index)
    {

        if (index >= shopPacksData.Length)
            return;

        ShopBallsPackData packData = shopPacksData[index];

        if (packData == null)
        {
            return;
        }

        currentPack = packData;

        if (currentPack.moneyType == MoneyType.REAL_MONEY)
        {
            ConfirmBoxDisplayPack();
        }
    }

    /// <summary>
    /// Shows the confirmation for currentPack with its localized name in %X%. It does nothing while
    /// the box is open or when no pack is set.
    /// </summary>
    void ConfirmBoxDisplayPack()
    {
        if (confirmBoxDisplayed || currentPack == null)
        {
            return;
        }

        buyPack = true;

        // A free pack skips the dialog and is confirmed at once, which clears buyPack and starts
        // the close animation.
        if (currentPack.moneyType == MoneyType.FREE)
        {
            OnConfirmDialogBox();
            return;
        }

        confirmBoxText.text = localizationManager.GetText(currentPack.confirmBoxMsg).Replace("%X%", localizationManager.GetText(currentPack.name));

        confirmBoxBlackBGImage.enabled = true;
        confirmBoxDisplayed = true;
        LeanTween.alpha(confirmBoxBlackBGRect, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
        LeanTween.scale(confirmBoxGameObject, new Vector3(1, 1, 1), 0.3f).setFrom(Vector3.zero);
    }

    /// <summary>
    /// Set when the shop opens and cleared only when its closing fade finishes.
    /// </summary>
    bool shopPanelDisplayed = false;

    /// <summary>
    /// Read in the single-box close callback to decide whether to follow up with the shop.
    /// </summary>
    BuyResultType currentResultType;
    /// <summary>
    /// Set by CheckCurrencies and used by OnProductBought as the currency to spend.
    /// </summary>
    MoneyType currentChosenMoneyType;

    public ShopBallsPackData[] shopPacksData;
    ShopBallsPackData currentPack;
    bool buyPack = false;

    #endregion

    #region BuyingSystem
    /// <summary>
    /// Gold is the high currency and balls the low one; each goes through the same affordability
    /// check.
    /// </summary>
    public void OnPressBuyWithHighCurrency()
    {
        CheckCurrencies(MoneyType.GOLD);
    }

    public void OnPressBuyWithLowCurrency()
    {
        CheckCurrencies(MoneyType.BALLS);
    }
    #endregion

    /// <summary>
    /// Linear search by exact, case-sensitive name; returns null if nothing matches, which leaves
    /// the Image without a sprite.
    /// </summary>
    Sprite GetSpriteByName(string name)
    {
        for (int i = 0; i < sprites.Length; i++)
        {
            if (sprites[i].name.Equals(name))
            {

                return sprites[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Hands video recovery to SocialManager; no reward is granted here.
    /// </summary>
    public void OnWatchVideo()
    {
        socialManager.LoadVideoForRetrievePlayer();
    }

    /// <summary>
    /// Buys recovery at once when the player can pay, then redraws the board and top HUD. Not
    /// having enough gold shows the notice that leads into the shop, while not having enough balls
    /// does nothing.
    /// </summary>
    public void OnRetriveCharacter(bool hardCurrency)
    {
        isUsingHardCurrency = hardCurrency;

        // The price comes from currentTimeLeft as of the last countdown tick, so it can be up to a
        // second old.
        if (playerDataManager.HasEnoughCredits(GetCurrentMoneyType(), CalculatePriceToRetrievePlayer(hardCurrency)))
        {
            playerDataManager.BuyRetrievePlayer(currentSelectedCharacter, CalculatePriceToRetrievePlayer(hardCurrency), GetCurrentMoneyType());
            SelectPlayer();
            topHud.Refresh();
        }
        else if (hardCurrency)
        {
            DisplaySingleConfirmBox(BuyResultType.NOT_ENOUGH_GOLD);
        }
    }
}
