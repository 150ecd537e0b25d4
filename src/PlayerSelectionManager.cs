/*
 * Lets the player browse characters by role, buy them, recover hurt ones, and commit one as the
 * character for the next run. Awake caches the manager singletons and loaded sprites. Start and
 * RefreshPlayers rebuild four role lists from the character collection and let OnTabsUpdate draw
 * one tab into the playersGUI slots. SelectPlayer stores the focused character in
 * selectedCharacter and fills the detail panel; OnSelectPlayerForRun copies it into
 * dataManager.chosen_CharacterData, which the play and select buttons reflect. Buying and recovery
 * go through confirm boxes whose flags (buyPlayer, retrievePlayer, buyPack) tell
 * OnConfirmDialogBox what to carry out.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class PlayerSelectionManager : MonoBehaviour {

	/// <summary>
	/// When set, Init and Start skip music and menu events, SelectPlayer writes the selection
	/// straight into chosen_CharacterData, and Update ignores vertical slides.
	/// </summary>
	public bool QuickSelect;
	/// <summary>
	/// When set, the playable check in IsChoiceCorrect and RefreshChosenCharacter is bypassed.
	/// Auto-selection then skips characters already played in tries instead of hurt ones.
	/// </summary>
	public bool EndlessMode;

	/// <summary>
	/// In quick-select outside endless mode, true makes every choice count as not ready, even a
	/// playable one. For example, with QuickSelect = true, CheckAtStart = true and EndlessMode =
	/// false, the ok test is false for any character.
	/// </summary>
	public bool CheckAtStart = true;//Should be false for dev test

	public MainMenuAndroid androidMenuListener;

	#region Managers
	DataManager dataManager;
	PlayerDataManager playerDataManager;
	LevelLoader					levelLoader;
	LocalizationManager			localizationManager;
	CharacterCollectionManager	characterCollectionManager;
	
	#endregion
	
	#region Interface Elements
	public MapGUIManager		mapGUI;
	public MapManager			mapManager;
	
	public Sprite sprite_background_playerLocked;
	public Sprite sprite_background_playerAvailable;
	public Sprite sprite_background_playerHurt;
	
	public Image		background;
	public Image		flagIcon;
	
	public Color plainColorForBlackBg;
	public Color transparentColorForBlackBg;
	
	public Image blackBg_playerBoard_image;
	public RectTransform blackBg_playerBoard_rect;
	public GameObject playerBoardPanel;
	
	public LocaleTextGUI[] localeTexts;
	
	public Button nextButton;
	public Button prevButton;
	/// <summary>
	/// Tab order is fixed by the switch in OnTabsUpdate: 0 strickers, 1 middles, 2 defensers, 3
	/// goalKeepers. playerTypes.Length bounds the navigation.
	/// </summary>
	public int currentTabIndex = 0;  //offensive, middles, defenders, etc...

	/// <summary>
	/// Value is in minutes. At or above it, video recovery is disabled and a countdown shows the
	/// remaining hurt time minus this value.
	/// </summary>
	float TIME_BEFORE_VIDEO = 10f;
	
	/// <summary>
	/// Only its Length is read, as the number of tabs the prev/next navigation may reach.
	/// </summary>
	public PlayerType[] playerTypes;

	public Text currentTabText;

	public Image skillIcon;
	public Image gpsIcon;
	public Text playerNameText;
	public Text skillName;
	public Text skillDesc;
	public Text specialName;
	public Text specialDesc;
	public Text cooldownQty;
	
	public Text timeLeft;
	
	public Button ballsButton;
	public Text ballsButtonText;
	public Button goldButton;
	public Text goldButtonText;
	public Button goldButtonOnly;
	public Text goldButtonOnlyText;
	
	public GameObject panelBuy;
	public GameObject panelSelect;
	public GameObject panelRecup;
	
	public GameObject cooldownBloc;
	
	/// <summary>
	/// Indexed by role in SelectPlayer as 0 attack, 1 defense, 2 middle, 3 goalkeeper. This order
	/// differs from the tab order.
	/// </summary>
	public Sprite[] skillIcons;
	public Sprite[] gpsIcons;
	
	/// <summary>
	/// Slot i shows entry i of the current tab's list. A tab whose list is longer than this array
	/// leaves every slot hidden.
	/// </summary>
	public PlayerSelectChoiceGUI[] playersGUI;
	#endregion
	
	#region Characters info
	[Space(12)]
	public List<CharacterData> characters;
	public List<CharacterPlayerData> playerCharacters;
	
	public List<CharacterData> strickers;
	public List<CharacterData> defensers;
	public List<CharacterData> middles;
	public List<CharacterData> goalKeepers;
	
	/// <summary>
	/// Character focused on the board. It differs from dataManager.chosen_CharacterData, which
	/// holds the run's choice, until OnSelectPlayerForRun copies it over.
	/// </summary>
	CharacterData selectedCharacter;
	
	/// <summary>
	/// Used as an index into both chosenList and playersGUI, because slot i displays chosenList[i].
	/// </summary>
	int						currentPlayerSelectedIndex = 0;
	#endregion
	
	#region Run Panel
	public Button				playButton;
	public Button				selectPlayersButton;
	
	/// <summary>
	/// Set when the board opens and cleared only in the close-fade callback.
	/// OnDisplayPlayerSelectionBoard therefore ignores calls until the fade has finished.
	/// </summary>
	bool					playerSelectionEnabled;
	public Image				chosenCharacter;
	public Image				lockedCharacter;
	public Text					clockValues;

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
	#endregion
	
	SocialManager socialManager;

	#region Interface Elements methods
	/// <summary>
	/// Re-reads each locale key through the localization manager; null entries in the array are
	/// skipped.
	/// </summary>
	void RefreshTexts(){
		for(int i = 0; i < localeTexts.Length; ++i){
			if(localeTexts[i] != null){
				localeTexts[i].text.text = localizationManager.GetText( localeTexts[i].locale_key );
			}
		}	
	}
	#endregion
	
	/// <summary>
	/// Runs before Start, so the managers and sprites exist before the character lists are built.
	/// </summary>
	private void Awake() {
		Init();
	}
	
	TimeManager timeManager;

	Sprite[] sprites;

	InputManager inputController;
	MusicController tracksController;
	MusicController ambianceController;

	public bool IsPlayerPanelEnabled(){
		return playerSelectionEnabled;
	}
	
	/// <summary>
	/// RefreshChosenCharacter also calls this lazily when dataManager is null. Because dataManager
	/// is assigned first, the RefreshChosenCharacter call below does not recurse back here.
	/// </summary>
	void Init() {
		dataManager = DataManager.GetInstance();
		socialManager = dataManager.GetSocialManager();
		
		// Loaded once. GetSpriteByName searches this array for both character sprites and
		// nationality flags.
		sprites = Resources.LoadAll<Sprite>("DynamicData/Players/Players/Characters/Sprites/");
		levelLoader = DataManager.GetInstance().GetLevelLoader();
		localizationManager = dataManager.getLocalizationManager() ;
		playerDataManager = dataManager.getPlayerDataManager() ;
        characterCollectionManager = CharacterCollectionManager.GetInstance();

		RefreshChosenCharacter(false);
		
		inputController = InputManager.GetInstance();

		// Music is only switched outside quick-select: ambiance stops and the menu track starts.
		if(!QuickSelect){
			tracksController   = dataManager.musicController;
			ambianceController = dataManager.ambianceController;

			ambianceController.stopSound();
			tracksController.playSound("MENU", true);
		}
	}
	bool canSwitchPlayerTypesTab=true;
	/// <summary>
	/// timeManager must be set before RefreshPlayers, because the auto-selection there calls
	/// CheckIfHurt with the unbiased time.
	/// </summary>
	void Start(){
		timeManager = TimeManager.GetInstance();

		if(!QuickSelect){
			inAppManager.InitProducts();
			androidMenuListener.AddNewMenuEvent(MenuWindowType.MAP_BACK);
		}

		// The list is built first. In quick-select outside endless mode, SetAlteredPlayersList
		// then replaces it with the list filtered by the level objective.
		RefreshPlayers(true);

		if(QuickSelect && !EndlessMode){
			SetAlteredPlayersList();
		}
	}
	
	public void OnGetFreeBall(){
		socialManager.LoadVideoForFreeBalls(null);
	}
	
	/// <summary>
	/// Linear search by exact name. The first match wins, and null is returned when no sprite
	/// matches.
	/// </summary>
	private Sprite GetSpriteByName(string name) {
		foreach (Sprite t in sprites) {
			if(t.name.Equals(name)) {
				return t;
			}
		}
		return null;
	}

	/// <summary>
	/// Same readiness rule as RefreshChosenCharacter, without repainting. It needs a chosen, owned
	/// character. Outside quick-select that character must be playable; in quick-select it must be
	/// playable and CheckAtStart must be false. Endless mode drops the playable requirement. With
	/// checkRightType, the character's role must also match the level objective.
	/// </summary>
	public bool IsChoiceCorrect(bool checkRightType) {
		bool ok=(dataManager.chosen_CharacterData != null) && (dataManager.chosen_CharacterData.playerCharacterData.possessed) && ((dataManager.chosen_CharacterData.playerCharacterData.playable && !QuickSelect ) || (dataManager.chosen_CharacterData.playerCharacterData.playable && QuickSelect && !CheckAtStart) || EndlessMode);
		if(checkRightType){
			ok=ok && IsRightType();
		}
		return ok;

	}
	
	/// <summary>
	/// Colours the play button, and outside quick-select the select button, by the readiness rule,
	/// then shows the chosen sprite. The non-playable branch inside is reached only when
	/// EndlessMode lets an owned but hurt character pass.
	/// </summary>
	public void RefreshChosenCharacter(bool checkRightType) {
		if(dataManager == null){
			Init();
		}
		
		bool ok=(dataManager.chosen_CharacterData != null) && (dataManager.chosen_CharacterData.playerCharacterData.possessed) && ((dataManager.chosen_CharacterData.playerCharacterData.playable && !QuickSelect ) || (dataManager.chosen_CharacterData.playerCharacterData.playable && QuickSelect && !CheckAtStart) || EndlessMode);
		if(checkRightType){
			ok=ok && IsRightType();
		}
		
		playButton.image.color = ok ? characterSelectedColor : noCharacterSelectedColor;
		if(!QuickSelect){
			selectPlayersButton.image.color = ok ? characterSelectedColor : noCharacterSelectedColor ;
		}
		
		if(!QuickSelect){
			if(ok){
				chosenCharacter.enabled = true;
				chosenCharacter.sprite = GetSpriteByName(dataManager.chosen_CharacterData.spriteName);
				lockedCharacter.gameObject.SetActive(false);
				clockValues.gameObject.SetActive(false);
				if(dataManager.chosen_CharacterData.playerCharacterData.playable){
					chosenCharacter.color = characterSelectedColor;
				}else{
					chosenCharacter.color = noCharacterSelectedColor;
					lockedCharacter.gameObject.SetActive(true);
					clockValues.gameObject.SetActive(true);
					// Starts immediately and repeats every 10 seconds to keep the hurt clock
					// current.
					InvokeRepeating("DisplayPlayerHurtTimeLeft",0f,10f);
				}
			}else{
				chosenCharacter.sprite = emptyCharacter;
			}
		}
	}
	
	/// <summary>
	/// The clock text is written only while the character is still hurt; otherwise the last text
	/// stays.
	/// </summary>
	void DisplayPlayerHurtTimeLeft(){
		if(dataManager.chosen_CharacterData.playerCharacterData.CheckIfHurt(timeManager.GetUnbiasedTime())){
			clockValues.text = StaticMath.FormatTimeLeftInMinutessAndSeconds(
				dataManager.chosen_CharacterData.playerCharacterData.GetRemainingHurtTime(timeManager.GetUnbiasedTime())
			);
		}
	}
	
	/// <summary>
	/// Outside a map scene (mapManager null), the level comes from the data manager. In the map
	/// scene with no level chosen yet, any role counts as right.
	/// </summary>
	bool IsRightType(){
		LevelData levelData = null;
		if(mapManager != null && mapManager.GetCurrentChosenLevelData() == null){
			return true;
		}
		else if(mapManager != null && mapManager.GetCurrentChosenLevelData() != null){ // Map Scene loaded
			levelData = mapManager.GetCurrentChosenLevelData();
		}else if(mapManager == null){ //Game Scene loaded
			levelData = dataManager.GetCurrentLevelData();
		}
		
		// Only the first objective decides. Each of the four objective types demands one role, and
		// every other type accepts any role.
		ObjectiveType type = levelData.objectives[0].assetRef.type;
		bool isRightType = false;
		switch(type){
		case ObjectiveType.SLOW_DOWN_DISTANCE :
			isRightType = dataManager.chosen_CharacterData.playerType == PlayerType.MIDDLE;
			break;
		case ObjectiveType.GLOVE_BALLS :
			isRightType = dataManager.chosen_CharacterData.playerType == PlayerType.GOAL_KEEPER;
			break;
		case ObjectiveType.INVULNERABILITY_DISTANCE :
			isRightType = dataManager.chosen_CharacterData.playerType == PlayerType.ATTACK;
			break;
		case ObjectiveType.SHIELD_TIME :
			isRightType = dataManager.chosen_CharacterData.playerType == PlayerType.DEFENSE;
			break;
		default:
			isRightType = true;
			break;
		}
		return isRightType;
	}
	
	/// <summary>
	/// Opens the board when there is no choice, the choice is not playable, or its role does not
	/// fit the level; otherwise it confirms play. The null test comes first, so the later terms
	/// only run on a non-null choice.
	/// </summary>
	public void OnPressPlayButton() {
		if(dataManager.chosen_CharacterData == null || (dataManager.chosen_CharacterData != null && !dataManager.chosen_CharacterData.playerCharacterData.playable) || (dataManager.chosen_CharacterData != null && !IsRightType()) ){
			OnDisplayPlayerSelectionBoard();
		}else{		
			mapManager.OnConfirmPlayLevel();			
		}
	}
	
	/// <summary>
	/// Splits the collection into four role lists sorted by busIndex, ignoring any other role, then
	/// picks a tab and slot. With checkPlayers outside endless mode, a current choice that is not
	/// hurt is kept. Otherwise the first tab holding an owned, unhurt character is chosen, and
	/// failing that the owned character who heals soonest. Without checkPlayers, an existing choice
	/// is kept; in endless mode with no choice, the first owned character not yet played in tries
	/// is picked.
	/// </summary>
	void InitCharactersList(bool checkPlayers) {
		canSwitchPlayerTypesTab=true;
		//init lists
		characters = new List<CharacterData>();
		playerCharacters = new List<CharacterPlayerData>();
		
		characters = characterCollectionManager.characterGlobalCollection;

		strickers = new List<CharacterData>();
		defensers = new List<CharacterData>();
		middles = new List<CharacterData>();
		goalKeepers = new List<CharacterData>();

		// Sorting by busIndex first keeps the per-role lists in the same order as the full list.
		characters.Sort(delegate(CharacterData c1, CharacterData c2) {
			return c1.busIndex.CompareTo(c2.busIndex);
		});
		

		foreach(CharacterData c in characters){
			if(c.playerType == PlayerType.ATTACK) {
                strickers.Add(c);
			}else if(c.playerType == PlayerType.DEFENSE) {
                defensers.Add(c);
			}else if(c.playerType == PlayerType.GOAL_KEEPER) {
                goalKeepers.Add(c);
			}else if(c.playerType == PlayerType.MIDDLE) {
                middles.Add(c);
			}
		}
		
		strickers.Sort(delegate(CharacterData c1, CharacterData c2) {
			return c1.busIndex.CompareTo(c2.busIndex);
		});
		defensers.Sort(delegate(CharacterData c1, CharacterData c2) {
			return c1.busIndex.CompareTo(c2.busIndex);
		});
		goalKeepers.Sort(delegate(CharacterData c1, CharacterData c2) {
			return c1.busIndex.CompareTo(c2.busIndex);
		});

		middles.Sort(delegate(CharacterData c1, CharacterData c2) {
			return c1.busIndex.CompareTo(c2.busIndex);
		});
		// Tab navigation is shown in the unfiltered mode; the filtered overload hides it.
		nextButton.gameObject.SetActive(true);	
		prevButton.gameObject.SetActive(true);

		
		if(checkPlayers && !EndlessMode){
			bool gotHimAlready=(dataManager.chosen_CharacterData!=null);
			
			// OnTabsUpdate(false) keeps currentTabIndex and currentPlayerSelectedIndex as they
			// are, so the board reopens on the previous tab and slot.
			if(gotHimAlready && !dataManager.chosen_CharacterData.playerCharacterData.CheckIfHurt(timeManager.GetUnbiasedTime())){
				OnTabsUpdate(false);
				return;
			}
			
			if(!EndlessMode){
				bool foundOne=false;
				
				// Tabs are scanned in display order. Only the tab is set here; OnTabsUpdate(true)
				// below then finds the first usable slot inside it.
				for(int i=0;i<strickers.Count;i++){
					if(strickers[i].playerCharacterData.possessed && !strickers[i].playerCharacterData.CheckIfHurt(timeManager.GetUnbiasedTime())){
						currentTabIndex=0;
						
						foundOne=true;
						break;
					}
				}
				
				if(!foundOne)
				{
					for(int i=0;i<middles.Count;i++){
						if(middles[i].playerCharacterData.possessed && !middles[i].playerCharacterData.CheckIfHurt(timeManager.GetUnbiasedTime())){
							foundOne=true;
							currentTabIndex=1;
							
							break;
						}
					}
				}
				if(!foundOne)
				{
					for(int i=0;i<defensers.Count;i++){
						if(defensers[i].playerCharacterData.possessed && !defensers[i].playerCharacterData.CheckIfHurt(timeManager.GetUnbiasedTime())){
							foundOne=true;
							currentTabIndex=2;
							
							break;
						}
					}
				}
				if(!foundOne)
				{
					
					for(int i=0;i<goalKeepers.Count;i++){
						if(goalKeepers[i].playerCharacterData.possessed && !goalKeepers[i].playerCharacterData.CheckIfHurt(timeManager.GetUnbiasedTime())){
							foundOne=true;
							currentTabIndex=3;
							
							break;
						}
					}
				}
				
				
				
				//none found - take the hurt one with the lightest time
				if(!foundOne){					
					
					// Collects owned characters that are not playable and sorts them by remaining
					// hurt time, ascending. The code relies on at least one such character
					// existing. For example, with 12 and 3 minutes left, the 3-minute character
					// comes first.
					List<CharacterData> sortedByRemainingTime=new List<CharacterData>();
					for(int i=0;i<characters.Count;i++){
						
						if(characters[i].playerCharacterData.possessed && !characters[i].playerCharacterData.playable){
							sortedByRemainingTime.Add(characters[i]);
						}
						
					}
					sortedByRemainingTime.Sort(delegate(CharacterData c1, CharacterData c2) {
						return c1.playerCharacterData.GetRemainingHurtTime(timeManager.GetUnbiasedTime()).CompareTo(c2.playerCharacterData.GetRemainingHurtTime(timeManager.GetUnbiasedTime()));
					});
					
					CharacterData soonestHealed=sortedByRemainingTime[0];
					// Sets both the tab and the slot of the soonest-healed character.
					// OnTabsUpdate(false) then keeps that slot instead of searching again.
					switch(soonestHealed.playerType){
					case PlayerType.ATTACK:
						currentTabIndex=0;               
						for(int i=0;i<strickers.Count;i++){
							if(strickers[i].id==soonestHealed.id){
								currentPlayerSelectedIndex=i;
								break;
							}
						}
						break;
					case PlayerType.MIDDLE:
						currentTabIndex=1;			
						for(int i=0;i<middles.Count;i++){
							if(middles[i].id==soonestHealed.id){
								currentPlayerSelectedIndex=i;
								break;
							}
						}
						break;
					case PlayerType.DEFENSE:
						currentTabIndex=2;
						for(int i=0;i<defensers.Count;i++){
							if(defensers[i].id==soonestHealed.id){
								currentPlayerSelectedIndex=i;
								break;
							}
						}
						break;
					case PlayerType.GOAL_KEEPER:
						currentTabIndex=3;
						for(int i=0;i<goalKeepers.Count;i++){
							if(goalKeepers[i].id==soonestHealed.id){
								currentPlayerSelectedIndex=i;
								break;
							}
						}
						break;
					}

					OnTabsUpdate(false);

				}else{
					OnTabsUpdate(true);
				}
			}
		}else{
			// Reached when checkPlayers is false or in endless mode. An existing choice keeps the
			// current tab and slot unchanged.
			bool alreadyHere = (dataManager.chosen_CharacterData!=null);
			if(alreadyHere){
				OnTabsUpdate(false);
				return;
			}

            if (EndlessMode) //select possessed player non already used in tries
            {
				bool foundOne=false;
				// In endless mode, a character is usable here when owned and not in the list of
				// characters already played in tries. Hurt state is not checked.
				List<int> alreadyPlayedCharactersIds=playerDataManager.GetAlreadyPlayedCharactersInTries();
                for (int i = 0; i < strickers.Count; i++)
                {
                    if (strickers[i].playerCharacterData.possessed && !alreadyPlayedCharactersIds.Contains(strickers[i].id))
                    {
                        currentTabIndex = 0;
						currentPlayerSelectedIndex=i;
                        foundOne = true;
                        break;
                    }
                }

                if (!foundOne)
                {
                    for (int i = 0; i < middles.Count; i++)
                    {
                        if (middles[i].playerCharacterData.possessed && !alreadyPlayedCharactersIds.Contains(middles[i].id))
                        {
                            foundOne = true;
                            currentTabIndex = 1;
							currentPlayerSelectedIndex=i;
                            break;
                        }
                    }
                }
                if (!foundOne)
                {
                    for (int i = 0; i < defensers.Count; i++)
                    {
                        if (defensers[i].playerCharacterData.possessed && !alreadyPlayedCharactersIds.Contains(defensers[i].id))
                        {
                            foundOne = true;
                            currentTabIndex = 2;
							currentPlayerSelectedIndex=i;
                            break;
                        }
                    }
                }
                if (!foundOne)
                {

                    for (int i = 0; i < goalKeepers.Count; i++)
                    {
                        if (goalKeepers[i].playerCharacterData.possessed && !alreadyPlayedCharactersIds.Contains(goalKeepers[i].id))
                        {
                            foundOne = true;
                            currentTabIndex = 3;
							currentPlayerSelectedIndex=i;
                            break;
                        }
                    }
                }
				OnTabsUpdate(false);
            }
		}
	}

	/// <summary>
	/// Fills only the list that matches the objective, leaving the other three empty, and shows the
	/// given tab. It hides prev/next, and since Update returns while nextButton is inactive, slide
	/// input is ignored in this mode.
	/// </summary>
	void InitCharactersList(ObjectiveType type, int newTabIndex) {
		canSwitchPlayerTypesTab=false;
		//init lists
		characters = new List<CharacterData>();
		playerCharacters = new List<CharacterPlayerData>();

		characters			 = characterCollectionManager.characterGlobalCollection ;

		strickers = new List<CharacterData>();
		defensers = new List<CharacterData>();
		middles = new List<CharacterData>();
		goalKeepers = new List<CharacterData>();
		
		characters.Sort(delegate(CharacterData c1, CharacterData c2) {
			return c1.busIndex.CompareTo(c2.busIndex);
		});

		foreach(CharacterData c in characters){
			if(c.playerType == PlayerType.ATTACK && type == ObjectiveType.INVULNERABILITY_DISTANCE) {
				strickers.Add(c);
			}else if(c.playerType == PlayerType.DEFENSE && type == ObjectiveType.SHIELD_TIME) {
				defensers.Add(c);
			}else if(c.playerType == PlayerType.GOAL_KEEPER && type == ObjectiveType.GLOVE_BALLS) {
				goalKeepers.Add(c);
			}else if(c.playerType == PlayerType.MIDDLE && type == ObjectiveType.SLOW_DOWN_DISTANCE) {
				middles.Add(c);
			}
		}
		
		strickers.Sort(delegate(CharacterData c1, CharacterData c2) {
			return c1.busIndex.CompareTo(c2.busIndex);
		});
		defensers.Sort(delegate(CharacterData c1, CharacterData c2) {
			return c1.busIndex.CompareTo(c2.busIndex);
		});
		goalKeepers.Sort(delegate(CharacterData c1, CharacterData c2) {
			return c1.busIndex.CompareTo(c2.busIndex);
		});
		middles.Sort(delegate(CharacterData c1, CharacterData c2) {
			return c1.busIndex.CompareTo(c2.busIndex);
		});
		
		
		currentTabIndex = newTabIndex;
		OnTabsUpdate(true);
		
		nextButton.gameObject.SetActive(false);	
		prevButton.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Maps the first objective of the current level to its role tab. For example, SHIELD_TIME
	/// gives tab 2, the defensers. Any other type falls back to the full list with auto-selection.
	/// </summary>
	void SetAlteredPlayersList() {
		int newTabIndex=0;
		ObjectiveType type=ObjectiveType.NONE;

		if(mapManager!=null){
			// The level comes from the map when one is present, otherwise from the data manager.
			type=mapManager.GetCurrentChosenLevelData().objectives[0].assetRef.type;
		}else{
			type=dataManager.GetCurrentLevelData().objectives[0].assetRef.type;
		}


		
		switch(type){
		case ObjectiveType.SHIELD_TIME :			
			newTabIndex=2;
			InitCharactersList(type,newTabIndex);
			break;
		case ObjectiveType.GLOVE_BALLS :			
			newTabIndex=3;
			InitCharactersList(type,newTabIndex);
			break;
		case ObjectiveType.INVULNERABILITY_DISTANCE :			
			newTabIndex=0;
			InitCharactersList(type,newTabIndex);
			break;
		case ObjectiveType.SLOW_DOWN_DISTANCE :			
			newTabIndex=1;
			InitCharactersList(type,newTabIndex);
			break;
		default:
			InitCharactersList(true);
			break;
		}
		
		
	}
	
	/// <summary>
	/// With a map GUI, the lists are rebuilt without auto-selection and then drawn. Without one,
	/// the existing lists are drawn first, then rebuilt with auto-selection, which redraws again.
	/// </summary>
	public void RefreshPlayers(bool resetCurrentPlayer) {

		RefreshTexts();
		if(mapGUI != null) {
			InitCharactersList(false);
			OnTabsUpdate(resetCurrentPlayer);
		}else{
			OnTabsUpdate(resetCurrentPlayer);
			InitCharactersList(true);
		}
	}
	
	#region Navigation actions
	
	/// <summary>
	/// Stops at the last tab. OnTabsUpdate(true) then moves the slot to the first usable player of
	/// the new tab.
	/// </summary>
	public void OnNextPressed () {
		if(currentTabIndex + 1 < playerTypes.Length) {
			currentTabIndex ++;

			currentPlayerSelectedIndex = 0;
			OnTabsUpdate(true);
		}
	}
	
	public void OnPrevPressed () {
		if(currentTabIndex -1 >= 0){
			currentTabIndex --;
			currentPlayerSelectedIndex = 0;
			OnTabsUpdate(true);
		}
	}
	
	List<CharacterData> chosenList;

	/// <summary>
	/// Redraws the current tab. When resetPlayerIndex is true the selection moves to the first
	/// owned player who is usable: in endless mode one not yet played in tries, otherwise one who
	/// is not hurt. If none qualifies it stays at 0.
	/// </summary>
	public void OnTabsUpdate(bool resetPlayerIndex){
		if(resetPlayerIndex)
			currentPlayerSelectedIndex = 0;

		// The locale key is built from the tab index; tab 2, for example, reads "[PLAYER-TYPE-2]".
		currentTabText.text = localizationManager.GetText("[PLAYER-TYPE-"+currentTabIndex+"]");		
		prevButton.interactable = (currentTabIndex > 0);
		nextButton.interactable = (currentTabIndex < playerTypes.Length - 1) ;
		for(int i = 0; i < playersGUI.Length; ++i){
			playersGUI[i].gameObject.SetActive(false);
		}
		
		
		// A tab index outside 0 to 3 leaves chosenList null.
		chosenList = null;
		switch(currentTabIndex) {
		case 0 :
			chosenList = strickers;
			break;
		case 1 :
			chosenList = middles;
			break;
		case 2 :
			chosenList = defensers;
			break;
		case 3:
			chosenList = goalKeepers;
			break;
		}
		// Slots are filled only when the whole list fits; a longer list leaves all slots hidden.
		if(chosenList.Count <= playersGUI.Length){
			for(int i = 0; i < chosenList.Count; ++i) {
				playersGUI[i].gameObject.SetActive(true);
				playersGUI[i].Activate(chosenList[i],EndlessMode,QuickSelect);
			}
		}

		List<int> alreadyPlayedCharactersIds=playerDataManager.GetAlreadyPlayedCharactersInTries();

		if(resetPlayerIndex){ 

			for(int j=0;j<chosenList.Count;j++){
				if(chosenList[j].playerCharacterData.possessed){
					if(EndlessMode && !alreadyPlayedCharactersIds.Contains(chosenList[j].id)){
						currentPlayerSelectedIndex=j;break;
					}else if(!EndlessMode && !chosenList[j].playerCharacterData.CheckIfHurt(timeManager.GetUnbiasedTime())){
						currentPlayerSelectedIndex=j;break;
					}
				}
			}
			 
		}
		// Pressing the slot at the current index drives the visible selection for this tab.
		playersGUI[currentPlayerSelectedIndex].OnPressOnPlayer();
		
	}

	/// <summary>
	/// Commits the board's focused character as the run's choice, repaints the play and select
	/// buttons, and closes the board.
	/// </summary>
	public void OnSelectPlayerForRun(){
		dataManager.chosen_CharacterData = selectedCharacter;
		RefreshChosenCharacter(false);
		OnClosePlayerBoard();
	}
	
	/// <summary>
	/// Stores the focus and first stops any running hurt countdown for the previous character. In
	/// endless quick-select, a null selection clears the run's choice. The loop deselects slots
	/// showing other characters and records the slot index of this one; empty slots are skipped.
	/// Outside quick-select, the detail panel takes one of three states: not owned shows the buy
	/// panel, owned but not playable shows the recovery panel with a one-second countdown, and
	/// otherwise the select panel is shown.
	/// </summary>
	public void SelectPlayer(CharacterData data) {
		selectedCharacter = data;
		
		CancelInvoke("DisplayTimeLeft");
		
		if(!QuickSelect){
			// The 3D preview is built only outside quick-select.
			InstantiateCharacterBody(selectedCharacter);
		}else if(EndlessMode){
			for(int j = 0; j < playersGUI.Length; ++j){
				playersGUI[j].OnDeselect();
			}
			
			if(selectedCharacter==null){
				dataManager.chosen_CharacterData=selectedCharacter;
				RefreshChosenCharacter(!EndlessMode);
				return;
			}
		}
		
		for(int i = 0; i < playersGUI.Length; ++i) {	
			if(playersGUI[i].characterData != null && playersGUI[i].characterData.id != selectedCharacter.id) {
				playersGUI[i].OnDeselect();
				continue;
			}
			if(playersGUI[i].characterData != null && playersGUI[i].characterData.id == selectedCharacter.id) {
				currentPlayerSelectedIndex = i;
			}
		}
		
		// In quick-select, picking a slot directly sets the run's choice, and the readiness colour
		// checks the role unless in endless mode.
		if(QuickSelect){
			if(selectedCharacter!=null){
				dataManager.chosen_CharacterData=selectedCharacter;
			}
			
			RefreshChosenCharacter(!EndlessMode);
		}
		
		if(!QuickSelect){
			playerNameText.text = selectedCharacter.number + ". " + selectedCharacter.GetFullName();
			flagIcon.sprite = GetSpriteByName(selectedCharacter.nationalityName);
			
			if(!selectedCharacter.playerCharacterData.possessed) {
				background.sprite = sprite_background_playerLocked;
				panelBuy.SetActive(true);
				panelSelect.SetActive(false);
				cooldownBloc.SetActive(true);
				panelRecup.SetActive(false);

				// The balls button needs a positive price that can already be afforded. The gold
				// button only needs a positive price, and CheckCurrencies checks gold funds when
				// it is pressed.
				ballsButton.interactable = selectedCharacter.ballsPrice>0 && playerDataManager.HasEnoughCredits(MoneyType.BALLS,selectedCharacter.ballsPrice);
				ballsButtonText.text = ""+selectedCharacter.ballsPrice;
				goldButton.interactable = selectedCharacter.goldPrice>0;
				goldButtonText.text = ""+selectedCharacter.goldPrice;

				// A balls price of 0 swaps the two-button layout for the single gold button.
				if(selectedCharacter.ballsPrice==0){
					ballsButton.gameObject.SetActive(false);
					goldButton.gameObject.SetActive(false);
					goldButtonOnly.gameObject.SetActive(true);
					goldButtonOnly.interactable = selectedCharacter.goldPrice>0;
					goldButtonOnlyText.text = ""+selectedCharacter.goldPrice;
				}else{
					ballsButton.gameObject.SetActive(true);
					goldButton.gameObject.SetActive(true);
					goldButtonOnly.gameObject.SetActive(false);
				}

				// The cast binds before the division, so the value is truncated to int and then
				// integer-divided by 60. For example, 359.9 becomes 359, and 359/60 gives "5".
				cooldownQty.text = ""+(int)selectedCharacter.GetCoolDownDuration()/60 + " "+localizationManager.GetText("[PLAYER-MINUTES]");
			}else if(selectedCharacter.playerCharacterData.possessed && !selectedCharacter.playerCharacterData.playable){
				background.sprite = sprite_background_playerHurt;
				panelBuy.SetActive(false);
				panelSelect.SetActive(false);
				cooldownBloc.SetActive(false);
				panelRecup.SetActive(true);

				// DisplayTimeLeft runs at once and then every second until SelectPlayer cancels
				// it.
				InvokeRepeating("DisplayTimeLeft",0f,1f);
			}else{
				background.sprite = sprite_background_playerAvailable;
				panelBuy.SetActive(false);
				panelSelect.SetActive(true);
				cooldownBloc.SetActive(true);
				panelRecup.SetActive(false);

				cooldownQty.text = ""+(int)selectedCharacter.GetCoolDownDuration()/60 + " "+localizationManager.GetText("[PLAYER-MINUTES]");
			}
			
			// Each role sets its localized skill texts and icons. %X% in the special text is
			// replaced by timeBonusSG.
			switch(selectedCharacter.playerType) {
			case PlayerType.ATTACK :
				skillName.text =localizationManager.GetText("[SHOP-SKILLS-INVINCIBLE]");
				skillDesc.text = localizationManager.GetText("[SHOP-SKILLS-INVINCIBLE-DESCRIPTION-SHORT]");
				specialName.text = localizationManager.GetText("[SHOP-SPECIAL-STRICKER-DESCRIPTION-SHORT]").Replace("%X%",""+selectedCharacter.timeBonusSG);
				skillIcon.sprite = skillIcons[0];
				gpsIcon.sprite = gpsIcons[0];
				break;
			case PlayerType.DEFENSE :
				skillName.text =localizationManager.GetText("[SHOP-SKILLS-SHIELD]");
				skillDesc.text = localizationManager.GetText("[SHOP-SKILLS-SHIELD-DESCRIPTION-SHORT]");
				specialName.text = localizationManager.GetText("[SHOP-SPECIAL-DEFENSER-DESCRIPTION-SHORT]").Replace("%X%",""+selectedCharacter.timeBonusSG);
				skillIcon.sprite = skillIcons[1];
				gpsIcon.sprite = gpsIcons[1];
				break;
			case PlayerType.MIDDLE :
				skillName.text =localizationManager.GetText("[SHOP-SKILLS-TIME-SLOW]");
				skillDesc.text = localizationManager.GetText("[SHOP-SKILLS-TIME-SLOW-DESCRIPTION-SHORT]");
				specialName.text = localizationManager.GetText("[SHOP-SPECIAL-MIDDLE-DESCRIPTION-SHORT]").Replace("%X%",""+selectedCharacter.timeBonusSG);
				skillIcon.sprite = skillIcons[2];
				gpsIcon.sprite = gpsIcons[2];
				break;
			case PlayerType.GOAL_KEEPER :
				skillName.text =localizationManager.GetText("[SHOP-SKILLS-MAGNET]");
				skillDesc.text = localizationManager.GetText("[SHOP-SKILLS-MAGNET-DESCRIPTION-SHORT]");
				specialName.text = localizationManager.GetText("[SHOP-SPECIAL-GOALKEEPER-DESCRIPTION-SHORT]").Replace("%X%",""+selectedCharacter.timeBonusSG);
				skillIcon.sprite = skillIcons[3];
				gpsIcon.sprite = gpsIcons[3];
				break;
			}
			// %X% here takes timeBonusTricks.
			specialDesc.text = localizationManager.GetText("[SHOP-SPECIAL-PLAYERS-TRICKS-BONUS-TIME]").Replace("%X%",""+selectedCharacter.timeBonusTricks);
		}
	}

	/// <summary>
	/// Prices come from currentTimeLeft, so this must run after DisplayTimeLeft has updated it.
	/// Gold buttons are enabled when gold covers the price; balls buttons are set on or off by
	/// whether balls cover theirs.
	/// </summary>
	private void DisplayButtons(){
		
		if(playerDataManager.HasEnoughCredits(MoneyType.GOLD,CalculatePriceToRetrievePlayer(true))){
			recupGoldPanel.GetComponent<Button>().interactable = true;
			recupGoldBigButton.GetComponent<Button>().interactable = true;	
		}
		if(playerDataManager.HasEnoughCredits(MoneyType.BALLS,CalculatePriceToRetrievePlayer(false))){
			recupBallsPanel.GetComponent<Button>().interactable = true;
			recupBallsBigButton.GetComponent<Button>().interactable = true;
		}else{
			recupBallsPanel.GetComponent<Button>().interactable = false;
			recupBallsBigButton.GetComponent<Button>().interactable = false;
		}
	}
	
	#endregion
	
	
	
	/// <summary>
	/// Ignored while the board is already open. It disables EasyTouch auto-select, fades and scales
	/// the board in, and rebuilds the lists for the current level objective.
	/// </summary>
	public void OnDisplayPlayerSelectionBoard() {
		if(playerSelectionEnabled) 
			return;
		
		androidMenuListener.AddNewMenuEvent(MenuWindowType.MAP_CHOOSE_PLAYER);
		
		EasyTouch.SetEnableAutoSelect(false);
		
		playerSelectionEnabled = true;
		
		LeanTween.alpha(blackBg_playerBoard_rect, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
		LeanTween.scale (playerBoardPanel, new Vector3(1f,1f,1f), 0.3f).setFrom(Vector3.zero);
		
		blackBg_playerBoard_image.enabled = true;

		SetAlteredPlayersList();
	}
	
	/// <summary>
	/// playerSelectionEnabled stays true until the 0.2 s fade completes and its callback runs.
	/// </summary>
	public void OnClosePlayerBoard() {
		LeanTween.alpha (blackBg_playerBoard_rect, transparentColorForBlackBg.a,0.2f).setFromColor(plainColorForBlackBg).setOnComplete(OnCompleteFadeFromBlack_playerBoard);
		LeanTween.scale (playerBoardPanel, Vector3.zero,0.3f).setFrom(new Vector3(1f,1f,1f));				
		
		androidMenuListener.AddNewMenuEvent(MenuWindowType.MAP_PRE_RUN);
	}
	
	void OnCompleteFadeFromBlack_playerBoard () {
		blackBg_playerBoard_image.enabled = false;
		playerSelectionEnabled = false;
		
		EasyTouch.SetEnableAutoSelect(true);
	}

	public void OnPressBuyWithHighCurrency(){		
		CheckCurrencies(MoneyType.GOLD);
	}
	
	public void OnPressBuyWithLowCurrency(){		
		CheckCurrencies(MoneyType.BALLS);
	}
	
	/// <summary>
	/// Written each tick by DisplayTimeLeft and read by CalculatePriceToRetrievePlayer, so recovery
	/// prices follow the last tick.
	/// </summary>
	private TimeSpan currentTimeLeft;
	/// <summary>
	/// Runs every second for the focused hurt character. Once the character is no longer hurt,
	/// SelectPlayer cancels this repeat and redraws the panel as available.
	/// </summary>
	private void DisplayTimeLeft(){
		if(selectedCharacter.playerCharacterData.CheckIfHurt(timeManager.GetUnbiasedTime())){
			currentTimeLeft=selectedCharacter.playerCharacterData.GetRemainingHurtTime(timeManager.GetUnbiasedTime());
			timeLeft.text = StaticMath.FormatTimeInHoursMinutesSeconds(currentTimeLeft);
			
			DisplayButtons();
			// With 10 minutes or more left, video recovery is disabled and gold/balls prices are
			// shown instead.
			if(currentTimeLeft.TotalMinutes >= TIME_BEFORE_VIDEO){
				recupGoldPanel.SetActive(true);
				recupVideoPanel.GetComponent<Button>().interactable = false;
				recupVideoBigButton.GetComponent<Button>().interactable = false;
				
				recupVideoPanelTimeLeftText.gameObject.SetActive(true);
				// The countdown shows the time until video recovery opens; 25 minutes left, for
				// example, shows 15 minutes.
				recupVideoPanelTimeLeftText.text = StaticMath.FormatTimeInHoursMinutesSecondsShort(TimeSpan.FromMinutes(currentTimeLeft.TotalMinutes-TIME_BEFORE_VIDEO));
				
				recupGoldPanelText.text = CalculatePriceToRetrievePlayer(true).ToString();
				recupBallsPanelText.text = CalculatePriceToRetrievePlayer(false).ToString();
			}else{
				recupVideoPanelTimeLeftText.gameObject.SetActive(false);
				// Under the threshold, the video button is enabled when a video is available;
				// otherwise gold/balls prices are shown instead.
				if(socialManager.IsVideoAvailable()){
					recupVideoPanelTimeLeftText.gameObject.SetActive(false);
					recupVideoPanel.GetComponent<Button>().interactable = true;
					recupVideoBigButton.GetComponent<Button>().interactable = true;
					recupVideoPanel.SetActive(true);
				}else{
					recupVideoPanelTimeLeftText.gameObject.SetActive(false);
					recupVideoPanel.GetComponent<Button>().interactable = false;
					recupVideoBigButton.GetComponent<Button>().interactable = false;
					
					recupGoldPanel.SetActive(true);
					recupGoldPanelText.text = CalculatePriceToRetrievePlayer(true).ToString();
					recupBallsPanelText.text = CalculatePriceToRetrievePlayer(false).ToString();
				}
			}
		}else{
			SelectPlayer(selectedCharacter);
		}
	}
	
	/// <summary>
	/// Charges half the remaining minutes, rounded up, in gold, and 100 times that in balls. For
	/// example, 7.2 minutes gives ceil(3.6) = 4 gold or 400 balls, and no time left gives 0.
	/// </summary>
	private int CalculatePriceToRetrievePlayer(bool hardCurrency){
		int result = (int)Math.Ceiling((currentTimeLeft.TotalMinutes/2));
		return hardCurrency ? result : result*100;
	}
	
	#region Dialog box
	bool confirmBoxDisplayed;
	public RectTransform confirmBoxBlackBGRect;
	public Image confirmBoxBlackBGImage;
	public GameObject confirmBoxGameObject;
	public Text confirmBoxText;
	
	MoneyType currentChosenMoneyType;
	
	/// <summary>
	/// Stores the currency for OnProductBought. If funds suffice, the result stays BUY_IN_APP and
	/// the purchase confirm box opens; otherwise the matching not-enough message box opens.
	/// </summary>
	private void CheckCurrencies(MoneyType moneyType){
		if(selectedCharacter == null)
		{
			return;
		}
		currentChosenMoneyType = moneyType;
		
		bool valid = false;
		BuyResultType result = BuyResultType.BUY_IN_APP;
		
		if(moneyType == MoneyType.GOLD){
			valid = playerDataManager.HasEnoughCredits(MoneyType.GOLD, selectedCharacter.goldPrice);
			if(!valid){
				result = BuyResultType.NOT_ENOUGH_GOLD;
			}
		}else if(moneyType == MoneyType.BALLS){
			
			valid = playerDataManager.HasEnoughCredits(MoneyType.BALLS, selectedCharacter.ballsPrice);
			if(!valid){
				result = BuyResultType.NOT_ENOUGH_BALLS;
			}
		}
		
		
		switch(result){
		case BuyResultType.BUY_IN_APP :
			ConfirmBoxDisplay();
			break;
		case BuyResultType.NOT_ENOUGH_BALLS :
			DisplaySingleConfirmBox(result);
			break;
		case BuyResultType.NOT_ENOUGH_GOLD :
			DisplaySingleConfirmBox(result);
			break;
		case BuyResultType.VIDEO :
			break;
		}
	}
	
	#region Single confirm box
	bool singleConfirmBoxDisplayed;
	public RectTransform singleConfirmBoxBlackBGRect;
	public Image singleConfirmBoxBlackBGImage;
	public GameObject singleConfirmBoxGameObject;
	public Text singleConfirmBoxText;
	
	private BuyResultType currentResultType;
	
	/// <summary>
	/// currentResultType is kept so the close callback knows whether to open the shop.
	/// </summary>
	private void DisplaySingleConfirmBox(BuyResultType resultType){
		currentResultType = resultType;
		
		if(resultType == BuyResultType.NOT_ENOUGH_BALLS){
			singleConfirmBoxText.text = localizationManager.GetText("[CONFIRM-SINGLE-NOT-ENOUGH-BALLS]");
		}
		else if (resultType == BuyResultType.NOT_ENOUGH_GOLD){
			singleConfirmBoxText.text = localizationManager.GetText("[CONFIRM-SINGLE-NOT-ENOUGH-GOLD]");
		}
		
		androidMenuListener.AddNewMenuEvent(MenuWindowType.MAP_SHOP_CONFIRM_CLOSE);
		
		singleConfirmBoxBlackBGImage.enabled = true;
		singleConfirmBoxDisplayed = true;
		
		// The background fades in over 0.2 s while the box scales from 0 to full size over 0.3 s.
		LeanTween.alpha(singleConfirmBoxBlackBGRect, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
		LeanTween.scale(singleConfirmBoxGameObject, new Vector3(1f, 1f, 1f), 0.3f).setFrom(Vector3.zero);
	}
	
	public void OnCloseSingleConfirmBox(){
		LeanTween.alpha(singleConfirmBoxBlackBGRect, transparentColorForBlackBg.a, 0.2f).setFromColor(plainColorForBlackBg).setOnComplete(OnCompleteFadeFromBlack_singleConfirmBox);
		LeanTween.scale(singleConfirmBoxGameObject, Vector3.zero, 0.3f).setFrom(new Vector3(1f, 1f, 1f));
		
		androidMenuListener.AddNewMenuEvent(MenuWindowType.MAP_CHOOSE_PLAYER);

	}
	
	/// <summary>
	/// Only the not-enough-gold case opens the shop after the box has faded out.
	/// </summary>
	void OnCompleteFadeFromBlack_singleConfirmBox () {
		singleConfirmBoxBlackBGImage.enabled = false;
		singleConfirmBoxDisplayed = false;
		
		
		if(currentResultType == BuyResultType.NOT_ENOUGH_GOLD){
			DisplayShopPanel();
		}
	}
	#endregion
	
	/// <summary>
	/// Shows the confirm box with a localized key and sets no action flag, so confirming it only
	/// closes the box.
	/// </summary>
	void ConfirmBoxDisplay(string text){
		if(confirmBoxDisplayed){
			return;
		}
		
		confirmBoxText.text = localizationManager.GetText(text);

		androidMenuListener.AddNewMenuEvent(MenuWindowType.MAP_SHOP_CONFIRM_BUY);
		
		confirmBoxBlackBGImage.enabled = true;
		confirmBoxDisplayed = true;
		
		LeanTween.alpha(confirmBoxBlackBGRect, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
		LeanTween.scale(confirmBoxGameObject, new Vector3(1f, 1f, 1f), 0.3f).setFrom(Vector3.zero);
	}
	
	bool buyPlayer = false;
	bool retrievePlayer = false;
	/// <summary>
	/// Does nothing while a confirm box is already open; otherwise it marks a character purchase
	/// for OnConfirmDialogBox.
	/// </summary>
	void ConfirmBoxDisplay(){
		if(confirmBoxDisplayed){
			return;
		}

		buyPlayer = true;		
		confirmBoxText.text = localizationManager.GetText("[CONFIRM-BOX-PLAYER-MSG]").Replace("%X%", selectedCharacter.GetFullName());

		androidMenuListener.AddNewMenuEvent(MenuWindowType.MAP_SHOP_CONFIRM_BUY);
		
		confirmBoxBlackBGImage.enabled = true;
		confirmBoxDisplayed = true;
		
		LeanTween.alpha(confirmBoxBlackBGRect, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
		LeanTween.scale(confirmBoxGameObject, new Vector3(1f, 1f, 1f), 0.3f).setFrom(Vector3.zero);
	}
	
	/// <summary>
	/// Marks a recovery for OnConfirmDialogBox. Like the purchase box, it is skipped while a
	/// confirm box is already open.
	/// </summary>
	void ConfirmBoxRetrievePlayerDisplay(){
		
		if(confirmBoxDisplayed){
			return;
		}
		
		retrievePlayer = true;
		
		confirmBoxText.text = localizationManager.GetText("[CONFIRM-BOX-RETRIEVE-PLAYER-MSG]").Replace("%X%", localizationManager.GetText(selectedCharacter.GetFullName()));

		androidMenuListener.AddNewMenuEvent(MenuWindowType.MAP_SHOP_CONFIRM_BUY);
		
		confirmBoxBlackBGImage.enabled = true;
		confirmBoxDisplayed = true;
		
		LeanTween.alpha(confirmBoxBlackBGRect, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
		LeanTween.scale(confirmBoxGameObject, new Vector3(1f, 1f, 1f), 0.3f).setFrom(Vector3.zero);
	}
	
	#region Player retrieve
	public void OnWatchVideo(){
		socialManager.LoadVideoForRetrievePlayer(null);
	}
	
	private bool isUsingHardCurrency;
	/// <summary>
	/// The currency choice is kept for OnPlayerRetrieved. If funds are short, only the gold case
	/// shows a message; a balls shortfall does nothing.
	/// </summary>
	public void OnRetriveCharacter(bool hardCurrency){
		isUsingHardCurrency = hardCurrency;
		if(playerDataManager.HasEnoughCredits(hardCurrency ? MoneyType.GOLD:MoneyType.BALLS , CalculatePriceToRetrievePlayer(hardCurrency)) ){
			ConfirmBoxRetrievePlayerDisplay();
		}else if(hardCurrency){
			DisplaySingleConfirmBox(BuyResultType.NOT_ENOUGH_GOLD);
		}
	}
	#endregion
	
	/// <summary>
	/// Carries out an action only when dataManager.ShopForTest is set; purchase takes precedence
	/// over recovery, then pack. The purchase and recovery flags are then cleared, and the box
	/// closes.
	/// </summary>
	public void OnConfirmDialogBox(){
		if(dataManager.ShopForTest){
			if(buyPlayer){
				OnProductBought();
			}else if(retrievePlayer){
				OnPlayerRetrieved();
			}else if(buyPack){
				playerDataManager.BuyLocalProduct(currentPack,false,false);
				mapGUI.Refresh();
			}
		}
		buyPlayer = false;
		retrievePlayer = false;
		
		OnCloseConfirmBox();
	}
	
	/// <summary>
	/// Charges the stored currency, then rebuilds the lists without resetting the slot. It
	/// refreshes the map GUI and reselects the character so the detail panel redraws as owned.
	/// </summary>
	private void OnProductBought(){
		playerDataManager.BuyPlayer(selectedCharacter, currentChosenMoneyType);
		RefreshPlayers(false);
		mapGUI.Refresh();
		SelectPlayer(selectedCharacter);
	}
	
	/// <summary>
	/// The price is recomputed from currentTimeLeft at confirmation, so it reflects the latest
	/// countdown tick.
	/// </summary>
	public void OnPlayerRetrieved(){
		if(isUsingHardCurrency){
			playerDataManager.BuyRetrievePlayer(selectedCharacter, CalculatePriceToRetrievePlayer(isUsingHardCurrency), MoneyType.GOLD);
		}else{
			playerDataManager.BuyRetrievePlayer(selectedCharacter, CalculatePriceToRetrievePlayer(isUsingHardCurrency), MoneyType.BALLS);
		}
		RefreshPlayers(false);
		mapGUI.Refresh();
	}
	
	public void OnCloseConfirmBox(){
		LeanTween.alpha (confirmBoxBlackBGRect, transparentColorForBlackBg.a,0.2f).setFromColor(plainColorForBlackBg).setOnComplete(OnCompleteFadeFromBlack_confirmBox);
		LeanTween.scale (confirmBoxGameObject, Vector3.zero, 0.3f).setFrom(new Vector3(1f, 1f, 1f));

		// The board's menu state is restored only when the board is still open.
		if(playerSelectionEnabled){
			androidMenuListener.AddNewMenuEvent(MenuWindowType.MAP_CHOOSE_PLAYER);
		}
	}
	
	void OnCompleteFadeFromBlack_confirmBox () {
		confirmBoxBlackBGImage.enabled = false;
		confirmBoxDisplayed = false;
	}
	#endregion
	
	#region shop	
	
	bool shopPanelDisplayed;
	public RectTransform shopPanelBlackBGRect;
	public Image shopPanelBlackBGImage;
	public GameObject shopPanelBoxGameObject;
	
	public ShopBallsPackData[] shopPacksData;
	ShopBallsPackData currentPack;
	bool buyPack;
	
	/// <summary>
	/// Every child receives Activate. DontRequireReceiver keeps children without that method from
	/// raising an error.
	/// </summary>
	void DisplayShopPanel(){
		shopPanelBoxGameObject.BroadcastMessage("Activate",SendMessageOptions.DontRequireReceiver);
		
		shopPanelBlackBGImage.enabled = true;
		shopPanelDisplayed = true;
		
		LeanTween.scale(shopPanelBoxGameObject, new Vector3(1f,1f,1f), 0.3f).setFrom(new Vector3(0f,0f,0f));
		LeanTween.alpha(shopPanelBlackBGRect, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);

		androidMenuListener.AddNewMenuEvent(MenuWindowType.MAP_SHOP);
	}
	
	void OnCompleteFadeFromBlack_shopPanel () {
		shopPanelBlackBGImage.enabled = false;
		shopPanelDisplayed = false;
	}
	
	/// <summary>
	/// The shop flags are cleared in the fade callback. The menu state goes back to the board if it
	/// is open, otherwise to NONE.
	/// </summary>
	public void OnCloseShopPanel(){
		LeanTween.alpha(shopPanelBlackBGRect, transparentColorForBlackBg.a, 0.2f).setFromColor(plainColorForBlackBg).setOnComplete(OnCompleteFadeFromBlack_shopPanel);
		LeanTween.scale(shopPanelBoxGameObject, Vector3.zero, 0.3f).setFrom(new Vector3(1f,1f,1f));
		
		if(playerSelectionEnabled){
			//Set back player interface back to base state
			androidMenuListener.AddNewMenuEvent(MenuWindowType.MAP_CHOOSE_PLAYER);
		}else{
			androidMenuListener.AddNewMenuEvent(MenuWindowType.NONE);
		}
	}
	
	/// <summary>
	/// Hands the chosen pack to the in-app manager.
	/// </summary>
	public void OnBuyPack_Pressed(int index){
		inAppManager.Buy(shopPacksData[index]);
        
	}
	
	public InAppManager inAppManager;
	
	/// <summary>
	/// Indices past the end and null entries are ignored. Only real-money packs open a confirm box.
	/// </summary>
	void CheckBallsPackBuy(int index){
		if(index >= shopPacksData.Length){
			return;
		}
		
		ShopBallsPackData pack = shopPacksData[index];
		if(pack == null){
			return;
		}
		
		currentPack = pack;
		
		if(currentPack.moneyType == MoneyType.REAL_MONEY){
			ConfirmBoxDisplayPack();
		}
	}
	
	/// <summary>
	/// Free packs skip the box and confirm immediately through OnConfirmDialogBox.
	/// </summary>
	void ConfirmBoxDisplayPack(){
		if(confirmBoxDisplayed || currentPack == null){
			return;
		}
		buyPack = true;
		
		if(currentPack.moneyType == MoneyType.FREE){
			OnConfirmDialogBox();
		}else{
			confirmBoxText.text = localizationManager.GetText(currentPack.confirmBoxMsg).Replace("%X%",localizationManager.GetText(currentPack.name) );
			
			androidMenuListener.AddNewMenuEvent(MenuWindowType.MAP_SHOP_CONFIRM_BUY);

			confirmBoxBlackBGImage.enabled = true;
			confirmBoxDisplayed = true;
			
			LeanTween.alpha(confirmBoxBlackBGRect, plainColorForBlackBg.a, 0.2f).setFromColor(transparentColorForBlackBg);
			LeanTween.scale(confirmBoxGameObject, new Vector3(1f, 1f, 1f), 0.3f).setFrom(Vector3.zero);
		}
	}
	
	public void OnBuyGoldenBallsPressed(){
		if(!shopPanelDisplayed){
			DisplayShopPanel();
		}
	}
	
	#endregion
	
	#region Player placement
	public Sprite emptyCharacter;
	GameObject currentAvatar;
	public RuntimeAnimatorController idleController;
	public Avatar refAvatar;
	public Material ballMaterial;
	
	Renderer headMeshRenderer;
	
	GameObject currentBall;
	public RuntimeAnimatorController ballAnimController;
	/// <summary>
	/// Replaces the preview avatar with the character's gabarit prefab; when the prefab cannot be
	/// loaded, nothing new is built. It attaches an animated ball, rebinds the head mesh onto the
	/// avatar's bones, applies head and body materials, and moves default-layer objects to the
	/// 3D-UI layer.
	/// </summary>
	void InstantiateCharacterBody(CharacterData player)
	{
		DestroyImmediate(currentAvatar);
		GameObject prefab;
		prefab = Resources.Load<GameObject>("DynamicData/Players/Gabarits/"+player.gabarit.prefabName);
		if (prefab != null) {
			
			currentAvatar = Instantiate(prefab);

			currentAvatar.transform.position=new Vector3(-518.04f,438.063f,0);
			
			Animator animator=currentAvatar.GetComponent<Animator>();
			animator.runtimeAnimatorController = idleController;			
				
			var ballPrefab = Resources.Load<GameObject>("DynamicData/Players/Gabarits/Ball");
				
			if (ballPrefab != null) {
				
				// The ball is parented to the avatar and set to AlwaysAnimate, so it keeps
				// animating when culled.
				currentBall = Instantiate(ballPrefab); 
				
				SkinnedMeshRenderer ballRenderer = currentBall.GetComponentInChildren<SkinnedMeshRenderer>();
				ballRenderer.material = ballMaterial;
				ballRenderer.enabled = true;
				
				currentBall.transform.parent = currentAvatar.transform;
				
				currentBall.transform.localPosition = new Vector3(0.184f ,0f , 0f);
	
				currentBall.GetComponentInChildren<SkinnedMeshRenderer>().material = ballMaterial;
				
				var ballAnim = currentBall.GetComponent<Animator>();
				ballAnim.cullingMode = AnimatorCullingMode.AlwaysAnimate;	
				ballAnim.runtimeAnimatorController = ballAnimController;
			}
			
			/* Head Object */
			GameObject headObject = (GameObject)Instantiate (Resources.Load ("DynamicData/Players/Players/Characters/Meshes/" + player.headObjectName));
			if (headObject != null) {
				headObject.transform.SetParent (currentAvatar.transform,false);
				headObject.transform.localPosition = Vector3.zero;

				SkinnedMeshRenderer skinRenderer;
				skinRenderer = headObject.GetComponentInChildren<SkinnedMeshRenderer> ();
				if (skinRenderer != null) {
					// ProcessBonedObject stores its result in newHeadMesh, which is read on the
					// next line. The temporary head instance is destroyed after its mesh has been
					// rebound.
					ProcessBonedObject (skinRenderer, currentAvatar.transform);

					if (newHeadMesh != null) {
						
						headMeshRenderer = newHeadMesh.GetComponent<Renderer>();
						headMeshRenderer.material = Resources.Load("DynamicData/Players/Players/Characters/Materials/"+ player.playerMaterialName) as Material;
						
					}
				}
				Destroy (headObject);
			}
			
			Transform headBone = currentAvatar.transform.FindChild("Player_bn_head002");
			if(headBone!=null){
				headBone.gameObject.SetActive(true);
			}
			
			Transform firstChild = currentAvatar.transform.GetChild(0);
			if(firstChild!=null){
				// DestroyImmediate removes the child at once, so the body lookup below does not
				// find it.
				DestroyImmediate(firstChild.gameObject);
			}
			
			Transform currentBodyMesh = currentAvatar.transform.FindChild(player.gabarit.bodyMeshName);
			Material bodyMaterial = Resources.Load("DynamicData/Players/Players/Shared/"+ player.gabarit.bodyMaterialName) as Material;
			
			currentBodyMesh.GetComponent<Renderer>().material = bodyMaterial;
			
			
			// Only objects on the Default layer move to 3D-UI; objects on other layers keep
			// theirs.
			SetLayerRecursive(currentAvatar.transform, LayerMask.NameToLayer("3D-UI"),LayerMask.NameToLayer("Default") );
		}
	}

	GameObject newHeadMesh;
	/// <summary>
	/// Depth-first. Children of an object on another layer are still visited and may be moved.
	/// </summary>
	public static void SetLayerRecursive(Transform tr, int layer,int whereLayer) {
		GameObject go = tr.gameObject;
		if (go.layer == whereLayer)
			go.layer = layer; 
		foreach(Transform t in tr) {
			SetLayerRecursive(t, layer,whereLayer);
		}
	}
	
	bool canRotate;
	/// <summary>
	/// Sets the flag and starts the rotation loop. OnStopRotateCharacterBody ends it by clearing
	/// the flag.
	/// </summary>
	public void OnStartRotateCharacterBody(int direction){
		canRotate = true;
		StartCoroutine(RotateCharacterBody(direction));
	}
	public void OnStopRotateCharacterBody(){
		canRotate = false;
	}
	
	/// <summary>
	/// Each step turns the avatar 5 degrees around Y for direction 1 or -1. Any other direction
	/// loops without turning. The 0.01 s wait resumes on a later frame.
	/// </summary>
	IEnumerator RotateCharacterBody(int direction){
		while (canRotate) {
			if(currentAvatar != null){
				if (direction == 1||direction == -1) {
					currentAvatar.transform.Rotate(new Vector3(0, direction * 5, 0));
				}
			}
            yield return new WaitForSeconds(0.01f);
		}
	}
	
	/// <summary>
	/// Builds a new object with its own skinned renderer that shares the source mesh and copies its
	/// materials. Each bone is resolved by name under parent; a name with no match leaves a null
	/// entry in the bones array.
	/// </summary>
	private void ProcessBonedObject(SkinnedMeshRenderer ThisRenderer,Transform parent)
	{
		newHeadMesh = new GameObject(ThisRenderer.gameObject.name); //create a new game object

		newHeadMesh.transform.SetParent(parent, false);
		
		SkinnedMeshRenderer NewRenderer = (SkinnedMeshRenderer)newHeadMesh.AddComponent(typeof(SkinnedMeshRenderer)); //add a skinned mesh renderer
		NewRenderer.quality=SkinQuality.Bone4;
		Transform[] NewBones = new Transform[ThisRenderer.bones.Length]; //create a copy of this object bones array
		
		//search in the new a copy based on a bone original bone name and copy it
		for(int i=0;i<ThisRenderer.bones.Length;i++)
		{
			NewBones[i] = FindChildByName(ThisRenderer.bones[i].name,parent); 
		}
		
		//re-bind bones and mesh
		NewRenderer.bones=NewBones; 
		NewRenderer.sharedMesh=ThisRenderer.sharedMesh; 
		NewRenderer.materials= ThisRenderer.materials; 
	}
	
	/// <summary>
	/// Depth-first, returning the first match, the root itself included, or null when nothing
	/// matches.
	/// </summary>
	private Transform FindChildByName(string ThisName,Transform ThisGObj) //recursive search
	{
		if(ThisGObj.name==ThisName)
		{
			return ThisGObj.transform;
		}
		foreach(Transform child in ThisGObj)
		{
			Transform found = FindChildByName(ThisName,child);
			
			if(found!=null)
			{
				return found;
			}
			
		}
		return null;
	}
	
	#endregion
	
	
	/// <summary>
	/// Blocks further slides for 0.25 s, so a held input changes tab or slot at most once per
	/// cooldown.
	/// </summary>
	private IEnumerator WaitForSlideCooldown(){
		canSlide = false;
		yield return new WaitForSeconds(slideInputCooldown);
		canSlide = true;
	}
	bool canSlide=true;
	float slideInputCooldown=0.25f;
	/// <summary>
	/// A positive factor moves to the next tab. OnTabsUpdate(true) resets the slot to the first
	/// usable player itself.
	/// </summary>
	private void TryToSlideHorizontal(int factor){
		if(chosenList==null || !canSlide){
			return;
		}
		
		if(factor>0){
			if(currentTabIndex + 1 < playerTypes.Length) {
				currentTabIndex ++;				
				OnTabsUpdate(true);
				StartCoroutine(WaitForSlideCooldown());
			}
		}else{
			if(currentTabIndex-1 >= 0){
				currentTabIndex --;
				OnTabsUpdate(true);
				StartCoroutine(WaitForSlideCooldown());
			}
		}
	}
	
	/// <summary>
	/// A positive factor moves one slot up the list and a negative one moves down, pressing the new
	/// slot each time.
	/// </summary>
	private void TryToSlideVertical(int factor){
		
		
		if(chosenList==null  || !canSlide){
			return;
		}
		
		if(factor>0){
			if(currentPlayerSelectedIndex-1>=0){				
				currentPlayerSelectedIndex-=1;
				playersGUI[currentPlayerSelectedIndex].OnPressOnPlayer();
				StartCoroutine(WaitForSlideCooldown());
			}
		}else{
			if(currentPlayerSelectedIndex+1<chosenList.Count){
				currentPlayerSelectedIndex+=1;
				playersGUI[currentPlayerSelectedIndex].OnPressOnPlayer();
				StartCoroutine(WaitForSlideCooldown());
			}
		}
		
	}
	/// <summary>
	/// Returns while nextButton is hidden, which is the filtered single-role mode. Only one input
	/// acts per frame, in this priority. Slides up move to the next slot, and slides down to the
	/// previous one. Horizontal input to the right selects the previous tab, and to the left the
	/// next one.
	/// </summary>
	void Update(){
		
		if(!nextButton.gameObject.activeInHierarchy){
			return;
		}
		
		if(!QuickSelect && inputController.SlidesUp) {
			TryToSlideVertical(-1);
		}else if(!QuickSelect && inputController.SlidesDown) {
			TryToSlideVertical(1);
		}else if(inputController.HorizontalInputs && inputController.HorizontalRawDir>0){
			TryToSlideHorizontal(-1);
		}else if(inputController.HorizontalInputs && inputController.HorizontalRawDir<0){
			TryToSlideHorizontal(1);
		}
		
	}
	
	/// <summary>
	/// Returns the board's focused character, not the run's committed choice.
	/// </summary>
	public CharacterData GetCurrentChosenCharacter(){
		return selectedCharacter;
	}
}
