    /*
     * Acts as the game's persistent singleton hub. On its first Awake it survives scene loads,
     * starts the analytics, content and Facebook services, and fetches sibling managers from its
     * GameObject; Start then loads the player's configuration and data. It holds inspector-set
     * catalogues and the current level, district and player-level selection, which
     * SetNewLevelToRun, LoadNextLevel and SetNewRun change. Advancing asks PlayerDataManager
     * whether the next index is unlocked and, after a district's last level, moves to the next
     * entry of districts. Service callbacks arrive through static events that OnEnable subscribes
     * and OnDisable removes.
     */
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using Prime31;

    public class DataManager : MonoBehaviour
    {

        /// <summary>
        /// Set by the first instance to run Awake; later copies destroy themselves, so GetInstance
        /// returns null only before that first Awake.
        /// </summary>
        private static DataManager instance;

        /// <summary>
        /// Fetched in Awake with GetComponent, so each of these managers must sit on the same
        /// GameObject as this one; Start and the level-advance methods call playerDataManager
        /// directly.
        /// </summary>
        private PlayerDataManager playerDataManager;
        /// <summary>
        /// Set only when Awake creates the splash screen prefab; while it is null, LoadScene does
        /// nothing.
        /// </summary>
        private LevelLoader loadingScreen;
        private LocalizationManager localizationManager;
        private SocialManager socialManager;
        private GameCenterLocalManager gameCenterManager;

        public MusicController ambianceController;
        public MusicController musicController;

        /// <summary>
        /// Turns true at the end of InitParameters, after both player configuration and player data
        /// are loaded in Start; nothing in this class sets it back to false.
        /// </summary>
        private bool isLoadingOver;

        public static ES2Settings es2Settings;
        public GameObject splashScreenPrefab;
        private LanguageData availableLanguages;
        private QualityAppSettings qualitySettings;

        /// <summary>
        /// Same values as Android's Configuration.orientation, so they can be compared directly
        /// with the field read in GetDeviceDefaultOrientation.
        /// </summary>
        public static int ORIENTATION_UNDEFINED = 0;
        public static int ORIENTATION_PORTRAIT = 1;
        public static int ORIENTATION_LANDSCAPE = 2;

        /// <summary>
        /// Same values Android's Display.getRotation returns for 0, 90, 180 and 270 degrees.
        /// </summary>
        public static int ROTATION_0 = 0;
        public static int ROTATION_90 = 1;
        public static int ROTATION_180 = 2;
        public static int ROTATION_270 = 3;

        /// <summary>
        /// Return codes of GetDeviceDefaultOrientation, numbered apart from the orientation
        /// constants above: PORTRAIT is 0 here, not 1. That method returns only PORTRAIT or
        /// LANDSCAPE.
        /// </summary>
        public static int PORTRAIT = 0;
        public static int PORTRAIT_UPSIDEDOWN = 1;
        public static int LANDSCAPE = 2;
        public static int LANDSCAPE_LEFT = 3;


        public bool TestGD;

        public string googlePublicKey;
        public string flurryAndroidPublicKey;
        public string androidAppToken;
        public string androidAppSecret;
        public string gcmProjectNumber;

        public string iosAppToken;
        public string iosAppSecret;
        public string iosAppID = "YOUR_IOS_APP_ID";

        /// <summary>
        /// Set true in Awake and again by StartTestLevel; nothing in this class resets it.
        /// </summary>
        public bool initDataDone;


        public string json_url;

        public GameData mGameData;

        public RunnerData runnerData;
        public GameObject loadingDataPrefab;

        public BonusData genericBonusData;

        /// <summary>
        /// Each lookup method below scans its catalogue in array order and returns the first match,
        /// or null when nothing matches.
        /// </summary>
        [Space(20)]
        public DistrictData[] districts;

        [Space(20)]
        public PowerUpData[] powerUps;

        [Space(20)]
        public SpecialGamePlayData[] specialGamePlays;

        [Space(20)]
        public ShopItemData[] shopItems;

        [Space(20)]
        public RewardItemData[] rewardItems;

        [Space(20)]
        public RunBonusData[] runBonuses;

        [Space(20)]
        public AchievementData[] achievements;

        /// <summary>
        /// Current selection for a run: filled by SetNewLevelToRun, advanced by LoadNextLevel and
        /// SetNewRun, and for level and district optionally preset in Awake from the test fields.
        /// </summary>
        private LevelData currentLevelData;
        private PlayerLevelData currentPlayerLevelData;
        private DistrictData currentDistrictData;

        /// <summary>
        /// LadderMode makes GetCurrentLevelData return LadderModeData's level; with LadderModeTest
        /// also on, Awake starts in LadderZoneDataForTest.
        /// </summary>
        [Space(20)]
        public bool LadderMode;
        public bool LadderModeTest;
        public ZoneData LadderZoneDataForTest;

        public LadderModeData LadderModeData;

        [Space(20)]
        public bool AccessUnlockedForTest;
        public bool ShopForTest;
        public bool GodModeOn;
        public bool instantiateCharacterForTest = true;

        public LevelData levelDataForTest;
        public DistrictData districtDataForTest;

        [Space(20)]
        public bool testParticularPlayer;
        /// <summary>
        /// With testParticularPlayer on, Awake copies these into chosen_CharacterData and
        /// chosenSG_CharacterData, but only into a slot that is still null.
        /// </summary>
        public CharacterData character_ForTest;
        public CharacterData character_SG_ForTest;
        public CharacterData chosen_CharacterData;
        public CharacterData usedCharacterForStory;
        public CharacterData chosenSG_CharacterData;

        private Texture2D facebookPicture;

        /// <summary>
        /// Android window manager and configuration objects, looked up on the first
        /// GetDeviceDefaultOrientation call and reused on later calls.
        /// </summary>
        private AndroidJavaObject mConfig;
        private AndroidJavaObject mWindowManager;

        private string facebook_userId;

        /// <summary>
        /// Set by LoginOnFacebook and cleared by sessionOpenedEvent once it has been told;
        /// loginFailedEvent leaves it as it is.
        /// </summary>
        private GameOverGUIManager currentListener_forFacebookConnect;

        /// <summary>
        /// Starts at -1; this class reads and writes it only through ExternTabPanel.
        /// </summary>
        private int externTabIndex = -1;

        public int ExternTabPanel
        {
            get { return externTabIndex; }
            set { externTabIndex = value; }
        }

        /// <summary>
        /// Works out the device's natural orientation: a rotation of 0 or 180 with a landscape
        /// configuration, or 90 or 270 with a portrait one, means the unrotated display is
        /// landscape. A tablet at rotation 0 reporting orientation 2 gives LANDSCAPE; a phone
        /// turned sideways at rotation 1 reporting orientation 2 gives PORTRAIT. Every other pair,
        /// including an undefined orientation of 0, gives PORTRAIT.
        /// </summary>
        public int GetDeviceDefaultOrientation()
        {
            if (mWindowManager == null || mConfig == null)
            {
                // Only the window manager and configuration are cached; the activity wrapper is
                // disposed at the end of the using block.
                using (AndroidJavaObject context = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    mWindowManager = context.Call<AndroidJavaObject>("getSystemService", "window");
                    mConfig = context.Call<AndroidJavaObject>("getResources").Call<AndroidJavaObject>("getConfiguration");
                }
            }

            int rotation = mWindowManager.Call<AndroidJavaObject>("getDefaultDisplay").Call<int>("getRotation");
            int orientation = mConfig.Get<int>("orientation");

            if (((rotation == ROTATION_0 || rotation == ROTATION_180) && orientation == ORIENTATION_LANDSCAPE) ||
                ((rotation == ROTATION_90 || rotation == ROTATION_270) && orientation == ORIENTATION_PORTRAIT))
            {
                return LANDSCAPE;
            }

            return PORTRAIT;
        }

        /// <summary>
        /// Waits three seconds before initialising the Facebook plugin and turning on request
        /// debugging, so this runs well after Awake has started the other services.
        /// </summary>
        private IEnumerator WaitAndInitializeFB()
        {
            yield return new WaitForSeconds(3F);
            FacebookCombo.init(); //FB init

            Facebook.instance.debugRequests = true;
        }

        public void InitializeFB()
        {
            // The coroutine is started by its name as a string, so renaming WaitAndInitializeFB
            // breaks this call with no compile error.
            StartCoroutine("WaitAndInitializeFB");
        }

        public void LoginOnFacebook(GameOverGUIManager listener)
        {
            // Kept so sessionOpenedEvent can show the confirm popup on this screen once the login
            // succeeds.
            currentListener_forFacebookConnect = listener;

            string[] perm = { "publish_actions" };
            FacebookCombo.loginWithPublishPermissions(perm);
        }

        /// <summary>
        /// Each subscription here has a matching removal in OnDisable. The events are static, so a
        /// handler added without its counterpart would stay attached after this object is disabled.
        /// </summary>
        void OnEnable()
        {
            // Listen to all events for illustration purposes
            PlayhavenManager.openRequestSucceededEvent += openRequestSucceededEvent;
            PlayhavenManager.openRequestFailedEvent += openRequestFailedEvent;
            PlayhavenManager.contentWillDisplayEvent += contentWillDisplayEvent;
            PlayhavenManager.contentDidDisplayEvent += contentDidDisplayEvent;
            PlayhavenManager.contentRequestLoadedEvent += contentRequestLoadedEvent;
            PlayhavenManager.contentRequestFailedEvent += contentRequestFailedEvent;

            PlayhavenManager.contentPreloadSucceededEvent += contentPreloadSucceededEvent;
            PlayhavenManager.contentPreloadFailedEvent += contentPreloadFailedEvent;

            FacebookManager.sessionOpenedEvent += sessionOpenedEvent;
            FacebookManager.loginFailedEvent += loginFailedEvent;
            FacebookManager.graphRequestCompletedEvent += graphRequestCompletedEvent;
            FacebookManager.graphRequestFailedEvent += facebookCustomRequestFailed;
            FacebookManager.facebookComposerCompletedEvent += facebookComposerCompletedEvent;
            FacebookManager.shareDialogFailedEvent += shareDialogFailedEvent;
            FacebookManager.shareDialogSucceededEvent += shareDialogSucceededEvent;
            FacebookManager.gameDialogFailedEvent += gameDialogFailedEvent;
            FacebookManager.gameDialogSucceededEvent += gameDialogSucceededEvent;

        }

        void OnDisable()
        {
            // Remember to unsubscribe from the events
            PlayhavenManager.openRequestSucceededEvent -= openRequestSucceededEvent;
            PlayhavenManager.openRequestFailedEvent -= openRequestFailedEvent;
            PlayhavenManager.contentWillDisplayEvent -= contentWillDisplayEvent;
            PlayhavenManager.contentDidDisplayEvent -= contentDidDisplayEvent;
            PlayhavenManager.contentRequestLoadedEvent -= contentRequestLoadedEvent;
            PlayhavenManager.contentRequestFailedEvent -= contentRequestFailedEvent;

            PlayhavenManager.contentPreloadSucceededEvent -= contentPreloadSucceededEvent;
            PlayhavenManager.contentPreloadFailedEvent -= contentPreloadFailedEvent;


            FacebookManager.sessionOpenedEvent -= sessionOpenedEvent;
            FacebookManager.loginFailedEvent -= loginFailedEvent;
            FacebookManager.graphRequestCompletedEvent -= graphRequestCompletedEvent;
            FacebookManager.graphRequestFailedEvent -= facebookCustomRequestFailed;
            FacebookManager.facebookComposerCompletedEvent -= facebookComposerCompletedEvent;
            FacebookManager.shareDialogFailedEvent -= shareDialogFailedEvent;
            FacebookManager.shareDialogSucceededEvent -= shareDialogSucceededEvent;
            FacebookManager.gameDialogFailedEvent -= gameDialogFailedEvent;
            FacebookManager.gameDialogSucceededEvent -= gameDialogSucceededEvent;

        }


        void sessionOpenedEvent()
        {
            Debug.Log("Successfully logged in to Facebook");

            // The listener is cleared after use, so a later session opening not started through
            // LoginOnFacebook does not show the popup again.
            if (currentListener_forFacebookConnect != null)
            {
                currentListener_forFacebookConnect.showConfirmFacebookPopUp();
            }

            currentListener_forFacebookConnect = null;
        }

        void loginFailedEvent(P31Error error)
        {
            Debug.Log("Facebook login failed: " + error);
        }

        void facebookDialogCompleted()
        {

        }

        void graphRequestCompletedEvent(object obj)
        {
            Debug.Log("graphRequestCompletedEvent");
            Utils.logObject(obj);
        }

        void facebookCustomRequestFailed(P31Error error)
        {
        }

        void facebookComposerCompletedEvent(bool didSucceed)
        {
        }

        void shareDialogFailedEvent(P31Error error)
        {
        }

        void shareDialogSucceededEvent(string postId)
        {
        }

        void gameDialogFailedEvent(P31Error error)
        {
        }

        void gameDialogSucceededEvent(Dictionary<string, object> dict)
        {
        }


        #region Event handlers
        /// <summary>
        /// Runs after each successful app-open request, which Awake and every return to the
        /// foreground send, so both placements are preloaded again each time.
        /// </summary>
        private void openRequestSucceededEvent(Dictionary<string, object> dict)
        {
            // Preload likely content for a smoother experience
            Playhaven.preloadContentRequest("_android__sansoucis_menu");
            Playhaven.preloadContentRequest("_android__sansoucis_moregames");
        }
        private void openRequestFailedEvent(string error)
        {
        }
        private void contentWillDisplayEvent(string placementID)
        {
        }
        private void contentDidDisplayEvent(string placementID)
        {
        }
        private void contentRequestLoadedEvent(string placement)
        {
        }
        private void contentRequestFailedEvent(string placement, string error)
        {
        }
        private void contentPreloadSucceededEvent(string placement)
        {
        }
        private void contentPreloadFailedEvent(string placement, string error)
        {
        }
        #endregion




        /// <summary>
        /// Pausing ends the timed APPLICATION_START event, and resuming starts a new one and sends
        /// the app-open request again, so each foreground period is timed on its own.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            // Check the pauseStatus to see if we are in the foreground
            // or background
            if (pause)
            {
                FlurryAnalytics.endTimedEvent("APPLICATION_START");
            }
            else
            {
                FlurryAnalytics.logEvent("APPLICATION_START", true);

                Playhaven.requestAppOpen();
            }
        }

        /// <summary>
        /// A second DataManager, such as one in a scene that is loaded again, destroys its
        /// GameObject and returns before any setup, so services start and components are fetched
        /// only once.
        /// </summary>
        void Awake()
        {
            if (GetInstance() != null)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;
            // Children of this object also survive scene loads, which is why the splash screen
            // below is parented to this transform.
            DontDestroyOnLoad(gameObject);
            
            InputManager.Init();

            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            InitializeFB();

            //Flurry Event on android
            FlurryAnalytics.startSession(flurryAndroidPublicKey, true);

            Screen.fullScreen = true;

            Playhaven.setLogLevel(PlayhavenLogLevel.Debug);

            Playhaven.init(androidAppToken,androidAppSecret);

            Playhaven.requestAppOpen();

            // Loaded from a Resources path and passed to LoadPlayerConf in Start, which Unity runs
            // after this Awake.
            availableLanguages = Resources.Load<LanguageData>("Languages/AvailableLanguages");

            playerDataManager = GetComponent<PlayerDataManager>();

            socialManager = GetComponent<SocialManager>();
            socialManager.InitLocalNotifications();

            gameCenterManager = GetComponent<GameCenterLocalManager>();

            localizationManager = gameObject.GetComponent<LocalizationManager>();

            // The splash screen is made only when no LevelLoader exists yet; if one already does,
            // loadingScreen stays null and LoadScene does nothing.
            if (FindObjectOfType(typeof(LevelLoader)) == null)
            {
                if (splashScreenPrefab != null)
                {  // L'instanciation du prefab Splashscreen permet d'afficher un écran noir entre les niveaux
                    GameObject splashScreen = Instantiate(splashScreenPrefab, Vector3.zero, Quaternion.identity);
                    loadingScreen = splashScreen.GetComponent<LevelLoader>();
                    loadingScreen.transform.parent = transform;
                }
            }
            initDataDone = true;

            // Stays -1 until SetCurrentDistrictIndex or the property setter changes it.
            CurrentDistrictIndex_ForLadder = -1;

            if (testParticularPlayer && chosen_CharacterData == null && character_ForTest != null)
            {
                chosen_CharacterData = character_ForTest;
            }

            if (testParticularPlayer && chosenSG_CharacterData == null && character_SG_ForTest != null)
            {
                chosenSG_CharacterData = character_SG_ForTest;
            }

            // Test overrides run last, so they replace the selection before any level is chosen;
            // the ladder zone needs both ladder flags on.
            if (LadderMode && LadderModeTest)
            {
                currentLadderZone = LadderZoneDataForTest;
            }

            if (levelDataForTest != null)
            {
                currentLevelData = levelDataForTest;
            }

            if (districtDataForTest != null)
            {
                currentDistrictData = districtDataForTest;
            }
        }

        void Start()
        {
            // Configuration is loaded before player data, then isLoadingOver is set, and only
            // after that is the Game Center manager initialised.
            InitParameters();
            gameCenterManager.Init();
			
        }

        public bool GoBackToLadder
        {
            get;
            set;
        }

        public void SetBackToLadder(bool goBack)
        {
            GoBackToLadder = goBack;
        }

        private ZoneData currentLadderZone;

        public void SetLadderZone(ZoneData zone)
        {
            currentLadderZone = zone;
        }

        public ZoneData GetCurrentLadderZone()
        {
            return currentLadderZone;
        }

        public void LoadScene(string sceneName)
        {
            if (loadingScreen != null)
            {
                loadingScreen.LoadScene(sceneName);
            }
        }

        public LevelLoader GetLevelLoader()
        {
            return loadingScreen;
        }

        public SocialManager GetSocialManager()
        {
            return socialManager;
        }

        private void InitParameters()
        {
            playerDataManager.LoadPlayerConf(availableLanguages);
            playerDataManager.LoadPlayerData();
            isLoadingOver = true;
        }

        public LocalizationManager getLocalizationManager()
        {
            return this.localizationManager;
        }

        public bool IsLoadingOver()
        {
            return isLoadingOver;
        }

        public static DataManager GetInstance()
        {
            return instance;
        }

        public PlayerDataManager getPlayerDataManager()
        {
            return this.playerDataManager;
        }

        public void ReloadData()
        {

        }

        public void ResetRun()
        {
            ReloadData();

            Application.LoadLevel(0);
        }

        public void StartTestLevel()
        {
            initDataDone = true;
        }

        /// <summary>
        /// In ladder mode the ladder's own level data wins whatever currentLevelData holds, so
        /// SetNewLevelToRun does not change what this returns while LadderMode is on.
        /// </summary>
        public LevelData GetCurrentLevelData()
        {
            if (LadderMode)
            {
                return LadderModeData.ladderLevelData;
            }
            return currentLevelData;
        }

        public DistrictData GetCurrentDistrictData()
        {
            return currentDistrictData;
        }

        public PlayerLevelData GetCurrentPlayerLevelData()
        {
            return currentPlayerLevelData;
        }

        public void SetCurrentPlayerLevelData(PlayerLevelData newCurrentLevel)
        {
            currentPlayerLevelData = newCurrentLevel;
        }

        /// <summary>
        /// Replaces the whole selection and logs up to two Flurry events: the level event needs
        /// both district and level, and the character event needs only a chosen character. For
        /// district id 2 and level index 3 the level event ends in "2 - 3".
        /// </summary>
        public void SetNewLevelToRun(LevelData _data, PlayerLevelData _playerData,
                                     DistrictData _currentDistrict)
        {
            currentLevelData = _data;
            currentPlayerLevelData = _playerData;
            currentDistrictData = _currentDistrict;

            if (currentDistrictData != null && currentLevelData != null)
            {
                LogFlurryEvent("Level played : " + currentDistrictData.districtName +
                          " " + currentDistrictData.id + " - " + currentLevelData.index);
            }
            if (chosen_CharacterData != null)
            {
                LogFlurryEvent("Player chosen : " + chosen_CharacterData.id + " / " + chosen_CharacterData.GetFullName());
            }
        }

        public void LogFlurryEvent(string eventName)
        {
            FlurryAnalytics.logEvent(eventName);
        }

        public int CurrentDistrictIndex_ForLadder
        {
            set;
            get;
        }

        public void SetCurrentDistrictIndex(int index)
        {
            this.CurrentDistrictIndex_ForLadder = index;
        }

        /// <summary>
        /// Unlike the three-argument version, this keeps currentPlayerLevelData as it was and logs
        /// nothing.
        /// </summary>
        public void SetNewLevelToRun(LevelData _data, DistrictData _currentDistrict)
        {
            currentLevelData = _data;
            currentDistrictData = _currentDistrict;
        }

        /// <summary>
        /// There are three outcomes. If the next index is unlocked in this district, that level
        /// runs. If access is refused and the current level is the district's last, level 0 of the
        /// next district runs, or the Map scene loads when there is no next district. Otherwise
        /// nothing loads. With 5 levels at index 4, index 5 equals the length, so the district
        /// branch is taken.
        /// </summary>
        public void LoadNextLevel()
        {
            if (playerDataManager.HasAccessToLevel(currentLevelData.index + 1, currentDistrictData.id))
            {
                SetNewLevelToRun(GetLevelDataByIndex(currentLevelData.index + 1),
                        playerDataManager.GetPlayerLevelDataByIndex(currentLevelData.index + 1, currentDistrictData.id),
                                 currentDistrictData);
                loadingScreen.LoadScene("Runner");
            }
            else if (currentLevelData.index + 1 == currentDistrictData.levels.Length)
            {
                // Uh.. we are going to be locked... lets see if there is another race..
                Boolean hasFoundNextRace = false;
                // Finds the current district by id and, when an entry follows it, takes that entry
                // on the next pass. With ids 3, 5, 7 and current 5, the match at position 1 sets
                // the flag and position 2 becomes current; with current 7 the flag stays false.
                for (int i = 0; i < districts.Length; i++)
                {
                    if (hasFoundNextRace)
                    {
                        currentDistrictData = districts[i];
                        break;
                    }
                    if (districts[i].id == currentDistrictData.id && i + 1 < districts.Length)
                    {
                        hasFoundNextRace = true;
                    }
                }

                if (hasFoundNextRace)
                {
                    // currentDistrictData already holds the new district here, so level 0 and its
                    // player data are looked up there.
                    SetNewLevelToRun(GetLevelDataByIndex(0),
                                     playerDataManager.GetPlayerLevelDataByIndex(0, currentDistrictData.id),
                                     currentDistrictData);
                    loadingScreen.LoadScene("Runner");
                }
                else
                {
                    // Back to map
                    loadingScreen.LoadScene("Map");
                }
            }
        }

        /// <summary>
        /// Levels are matched by their index field, not by array position; an index at or past the
        /// array length returns null at once, as does an index that no level carries.
        /// </summary>
        public LevelData GetLevelDataByIndex(int index)
        {
            if (index >= currentDistrictData.levels.Length)
            {
                return null;
            }
            for (int i = 0; i < currentDistrictData.levels.Length; i++)
            {
                if (currentDistrictData.levels[i].index == index)
                {
                    return currentDistrictData.levels[i];
                }
            }
            return null;
        }

        public DistrictData GetDistrictDataById(int id)
        {
            for (int i = 0; i < districts.Length; i++)
            {
                if (districts[i].id == id)
                {
                    return districts[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Only the first power-up for a type is ever returned; later entries with the same
        /// authorized type are never found.
        /// </summary>
        public PowerUpData GetPowerUpDataWithPlayerType(PlayerType type)
        {
            for (int i = 0; i < powerUps.Length; i++)
            {
                if (powerUps[i].authorizedPlayerType == type)
                {
                    return powerUps[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Null when no character is chosen or when no power-up matches its player type.
        /// </summary>
        public PowerUpData GetPowerUpDataForCurrentPlayer()
        {
            if (chosen_CharacterData != null)
            {
                return GetPowerUpDataWithPlayerType(chosen_CharacterData.playerType);
            }
            return null;
        }

        public RunBonusData GetRunBonusData(RunBonusType type)
        {
            for (int i = 0; i < runBonuses.Length; i++)
            {
                if (runBonuses[i].bonusType == type)
                {
                    return runBonuses[i];
                }
            }
            return null;
        }

        public PowerUpData GetGoldenBallPowerUpData()
        {
            return this.LadderModeData.goldenballPowerUpData;
        }

        public AchievementData GetAchievement(AchievementType type)
        {
            for (int i = 0; i < achievements.Length; i++)
            {
                if (achievements[i].type == type)
                {
                    return achievements[i];
                }
            }
            return null;
        }

        private NewRunType currentNewRunType;

        public NewRunType GetNewRunType()
        {
            return currentNewRunType;
        }

        /// <summary>
        /// Stores the run type and, only for NEXT, advances the selection by the same rules as
        /// LoadNextLevel but without loading a scene. If access is refused and the level is not the
        /// district's last, the selection stays as it is.
        /// </summary>
        public void SetNewRun(NewRunType newRunType)
        {
            currentNewRunType = newRunType;
            if (currentNewRunType == NewRunType.NEXT)
            {
                if (playerDataManager.HasAccessToLevel(currentLevelData.index + 1, currentDistrictData.id))
                {
                    currentLevelData = GetLevelDataByIndex(currentLevelData.index + 1);
                    // Reads currentLevelData.index after the line above replaced it, so this is
                    // the new level's index.
                    currentPlayerLevelData = playerDataManager.GetPlayerLevelDataByIndex(currentLevelData.index, currentDistrictData.id);
                }
                else if (currentLevelData.index + 1 == currentDistrictData.levels.Length)
                {
                    // Uh.. we are going to be locked... lets see if there is another race..
                    bool hasFoundNextRace = false;
                    for (int i = 0; i < districts.Length; i++)
                    {
                        if (hasFoundNextRace)
                        {
                            currentDistrictData = districts[i];
                            break;
                        }
                        if (districts[i].id == currentDistrictData.id && i + 1 < districts.Length)
                        {
                            hasFoundNextRace = true;
                        }
                    }

                    // When the current district is the last in districts, the flag stays false and
                    // the selection stays on its final level.
                    if (hasFoundNextRace)
                    {
                        currentLevelData = GetLevelDataByIndex(0);
                        currentPlayerLevelData = playerDataManager.GetPlayerLevelDataByIndex(0, currentDistrictData.id);
                    }
                }
            }
        }
    }
