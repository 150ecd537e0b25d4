/*
 * Loads and saves the player's progress as tagged ES2 entries in several files under the
 * persistent data path. products.txt holds currencies, shop items, owned characters and refunds;
 * progression.txt holds level stars and unlocks; dailyRuns.txt holds the daily endless runs;
 * ach.txt holds achievement values; conf.txt holds intro, sound, quality and language settings.
 * Start must run before LoadPlayerData, because loading reads the managers and character lists
 * that Start caches. LoadPlayerData rebuilds the whole in-memory PlayerData from disk and uses
 * defaults where tags are absent. Most purchase and reward methods change playerData first and
 * then write the changed tags, and queries search the arrays that loading built.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PlayerDataManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake only when DataManager.GetInstance() returns null at that moment; GetInstance
    /// hands out this reference.
    /// </summary>
    private static PlayerDataManager instance;
    private DataManager dataManager;
    private SocialManager socialManager;
    private GameCenterLocalManager gameCenterManager;
    private CharacterCollectionManager collectionManager;
    /// <summary>
    /// Holds the same List object as the collection manager's global collection, so state set on
    /// its items here is visible through that manager too.
    /// </summary>
    private List<CharacterData> characters;
    /// <summary>
    /// Every character known to the collection manager, including ones no longer in the global
    /// collection; used only by the refund scan in LoadPlayerData.
    /// </summary>
    private List<CharacterData> charactersExisting;
    /// <summary>
    /// Filled only by LoadPlayerData, which clears it first, so calling LoadPlayerData again does
    /// not add the same character twice before RefundPlayers runs.
    /// </summary>
    private List<CharacterData> playersToBeRefunded = new List<CharacterData>();
    /// <summary>
    /// Root folder for every save file; each ES2 path is this folder, a file name and a "?tag="
    /// suffix naming one entry inside that file.
    /// </summary>
    public static string GlobalSavePath;
    private LanguageData availableLanguages;
    private LocalizationManager localizationManager;
    /// <summary>
    /// Language used when conf.txt has no saved language and the system language matches no
    /// available identifier.
    /// </summary>
    private string currentLangIdentifier = "french";
    /// <summary>
    /// Compared against LanguageInformation.id by GetLanguage(int), while OnChangeLanguage steps it
    /// against the count of available languages.
    /// </summary>
    private int currentLangIndex;
    [HideInInspector]
    public static ES2Settings es2Settings;
    [HideInInspector]
    public QualityAppSettings qualitySettings;
    public PlayerData playerData;
    private TimeManager timeManager;
    private AchievementData[] achievements;
    public ShopPackData premiumPackData;
	public ShopPackData allStarsPackData;
    private bool soundOn = true;
    /// <summary>
    /// Set to true by LoadPlayerData when the premium pack has a saved level, and by
    /// SavePremiumPack; nothing in this class sets it back to false.
    /// </summary>
    private bool hasPremium;
    private bool hasAllStars;

    void Awake()
    {
        // When DataManager already has an instance, this whole GameObject is destroyed and none of
        // the setup below runs.
        if (DataManager.GetInstance() != null)
            GameObject.Destroy(gameObject);
        else
        {
            instance = this;
            // Keeps the object and its components alive across scene loads, so the cached managers
            // and playerData persist for the whole session.
            DontDestroyOnLoad(gameObject);
            // Both components are read from this same GameObject, so they must be attached next to
            // this script.
            localizationManager = gameObject.GetComponent<LocalizationManager>();
            socialManager = gameObject.GetComponent<SocialManager>();
            // The last assignment wins, so entries written and read with es2Settings end up with
            // encryption off.
            es2Settings = new ES2Settings();
            es2Settings.encrypt = true;
            es2Settings.encryptionPassword = "ENCRYPTION_PASSWORD";
            es2Settings.encrypt = false;

            // Every save path built later depends on this value, so no load or save here may run
            // before Awake.
            GlobalSavePath = Application.persistentDataPath;
        }
    }

    public static PlayerDataManager GetInstance()
    {
        return instance;
    }

    void Start()
    {
        // Caches singletons that LoadPlayerData, the daily-run code and the shop code use directly
        // without null checks.
        dataManager = DataManager.GetInstance();
        achievements = dataManager.achievements;
        collectionManager = CharacterCollectionManager.GetInstance();
        timeManager = TimeManager.GetInstance();
        // Both lists are references taken from the collection manager, not copies.
        characters = collectionManager.characterGlobalCollection;
        charactersExisting = collectionManager.allExistingCharacters;
        gameCenterManager = GameCenterLocalManager.GetInstance();
    }

    public List<CharacterData> GetPlayersToBeRefund()
    {
        // Returns the live list as built by the last LoadPlayerData call; the caller sees later
        // changes.
        return playersToBeRefunded;
    }

    //===========================================================
    // PLAYER DATA
    //===========================================================


    public bool LastPatchNoteRead()
    {
        var saveFile = GlobalSavePath + "/products.txt";
        // The app's version is appended to the tag, so each version has its own flag, and a new
        // version reads as unread until SetPatchNoteRead runs for it.
        return ES2.Exists(saveFile + "?tag=patchNoteRead" + dataManager.runnerData.version);
    }


    public void RefundPlayers()
    {
        // With nothing queued the method returns at once, and the patch note for this version
        // stays unread.
        if (playersToBeRefunded == null || (playersToBeRefunded != null && playersToBeRefunded.Count == 0))
            return;
        var saveFile = GlobalSavePath + "/products.txt";
        for (int i = 0; i < playersToBeRefunded.Count; i++)
        {
            // Writing the playerRefunded tag first makes the next LoadPlayerData skip this
            // character, so it is not queued again.
            ES2.Save<bool>(true, saveFile + "?tag=playerRefunded" + playersToBeRefunded[i].id);
            // The character's gold price is credited when it is positive; otherwise its balls
            // price is used. Either value is cast to int, which truncates, so a price of 250.9
            // adds 250.
            if (playersToBeRefunded[i].goldPrice > 0)
                playerData.currentMoney += (int)playersToBeRefunded[i].goldPrice;
            else
                playerData.currentMoney += (int)playersToBeRefunded[i].ballsPrice;

            // Both balances are rewritten on every pass, so the file matches memory after each
            // refund, not only at the end.
            ES2.Save<int>(playerData.currentBalls, saveFile + "?tag=currentBalls", es2Settings);
            ES2.Save<int>(playerData.currentMoney, saveFile + "?tag=currentMoney", es2Settings);
        }
        // After all refunds this version's patch note is marked read.
        SetPatchNoteRead();

    }

    public void SetPatchNoteRead()
    {
		var saveFile = GlobalSavePath + "/products.txt";
		// Writes the same version-suffixed tag that LastPatchNoteRead checks.
		ES2.Save<bool>(true, saveFile + "?tag=patchNoteRead" + dataManager.runnerData.version, es2Settings);
    }

    public void LoadPlayerData()
    {
        var saveFile = GlobalSavePath + "/products.txt";

        // Defaults for a fresh save: 0 balls, 50 money and 1 super start. Each default is replaced
        // only when its tag exists.
        playerData.currentBalls = 0;
        playerData.currentMoney = 50;
        playerData.nbSuperStarts = 1;

        if (ES2.Exists(saveFile + "?tag=currentNbSuperStarts", es2Settings))
            playerData.nbSuperStarts = ES2.Load<int>(saveFile + "?tag=currentNbSuperStarts", es2Settings);

        // Reset here and overwritten further down from progression.txt when those tags exist.
        playerData.lastDistrictLoaded = 0;
        playerData.lastLevelLoaded = 0;


        if (ES2.Exists(saveFile + "?tag=currentBalls", es2Settings))
            playerData.currentBalls = ES2.Load<int>(saveFile + "?tag=currentBalls", es2Settings);
        if (ES2.Exists(saveFile + "?tag=currentMoney", es2Settings))
            playerData.currentMoney = ES2.Load<int>(saveFile + "?tag=currentMoney", es2Settings);


        // Dates are stored as the long from DateTime.ToBinary and rebuilt with FromBinary.
        if (ES2.Exists(saveFile + "?tag=lastDailyReward", es2Settings))
            playerData.lastDailyReward = DateTime.FromBinary(ES2.Load<long>(saveFile + "?tag=lastDailyReward", es2Settings));


        if (ES2.Exists(saveFile + "?tag=hasMetTricksZone", es2Settings))
            playerData.hasMetTricksZone = ES2.Load<bool>(saveFile + "?tag=hasMetTricksZone", es2Settings);
        else
            playerData.hasMetTricksZone = false;



        // The four shop arrays are rebuilt in parallel with dataManager.shopItems, so position i
        // refers to the same item in all of them and in the catalog.
        playerData.shopBuys = new PlayerShopBuys();
        playerData.shopBuys.itemIds = new int[dataManager.shopItems.Length];
        playerData.shopBuys.itemsPurchaseDate = new DateTime[dataManager.shopItems.Length];
        playerData.shopBuys.itemLevels = new int[dataManager.shopItems.Length];
        playerData.shopBuys.itemUpgradeProcessing = new bool[dataManager.shopItems.Length];
        for (int i = 0; i < dataManager.shopItems.Length; i++)
        {
            playerData.shopBuys.itemIds[i] = dataManager.shopItems[i].id;
            // A level of -1 means the item was never bought; GetPlayerShopItemLevel and the pack
            // checks below rely on this.
            playerData.shopBuys.itemLevels[i] = -1;
            if (ES2.Exists(saveFile + "?tag=shopProductLevel" + playerData.shopBuys.itemIds[i], es2Settings))
            {
                playerData.shopBuys.itemLevels[i] = ES2.Load<int>(saveFile + "?tag=shopProductLevel" + playerData.shopBuys.itemIds[i], es2Settings);
                // The processing flag is read only for bought items; for all others it keeps the
                // bool default, false.
                if (ES2.Exists(saveFile + "?tag=shopProductProcessing" + playerData.shopBuys.itemIds[i], es2Settings))
                    playerData.shopBuys.itemUpgradeProcessing[i] = ES2.Load<bool>(saveFile + "?tag=shopProductProcessing" + playerData.shopBuys.itemIds[i], es2Settings);
            }
			// Any saved level of 0 or more for the pack's id counts as owning it.
			if (playerData.shopBuys.itemIds[i] == premiumPackData.id && playerData.shopBuys.itemLevels[i] > -1)
				hasPremium = true;
			if (playerData.shopBuys.itemIds[i] == allStarsPackData.id && playerData.shopBuys.itemLevels[i] > -1)
				hasAllStars = true;
            // Without a saved date, the slot keeps the DateTime default value.
            if (ES2.Exists(saveFile + "?tag=shopProductPurchaseDate" + playerData.shopBuys.itemIds[i], es2Settings))
            {
                var loadedPurchaseDate = ES2.Load<long>(saveFile + "?tag=shopProductPurchaseDate" + playerData.shopBuys.itemIds[i], es2Settings);
                playerData.shopBuys.itemsPurchaseDate[i] = DateTime.FromBinary(loadedPurchaseDate);
            }
        }

        
        for (int j = 0; j < characters.Count; j++)
        {
            // Each load replaces every character's player data with a new object, so runtime state
            // set on the old object is dropped.
            characters[j].playerCharacterData = new CharacterPlayerData();
            characters[j].playerCharacterData.SetPlayerDataManager(this);
            characters[j].playerCharacterData.SetBonusList(collectionManager.cooldownTimeBonuses);
            characters[j].playerCharacterData.possessed = ES2.Exists(saveFile + "?tag=playerBought" + characters[j].id);
            // A character with both prices at zero counts as owned even without a playerBought
            // tag.
            if (!characters[j].playerCharacterData.possessed && characters[j].ballsPrice == 0 && characters[j].goldPrice == 0)
                characters[j].playerCharacterData.possessed = true;
            // Hurt state is restored only when both the Hurt flag and its date exist; playable is
            // the inverse of the stored Hurt flag.
            if (ES2.Exists(saveFile+"?tag=player" + characters[j].id + "Hurt", es2Settings) && ES2.Exists(saveFile+"?tag=player" + characters[j].id + "HurtDate", es2Settings))
            {
                characters[j].playerCharacterData.playable = !ES2.Load<bool>(saveFile + "?tag=player" + characters[j].id + "Hurt", es2Settings);
                characters[j].playerCharacterData.SetHurtDateFromBinary(ES2.Load<long>(saveFile + "?tag=player" + characters[j].id + "HurtDate", es2Settings));
                characters[j].playerCharacterData.SetHurtCoolDown(characters[j].cooldownDuration);
                // A character stored as hurt is rechecked at the current time; SavePlayerPlayable
                // rewrites the Hurt tag from CheckIfHurt and cancels that character's pending
                // notification.
                if (!characters[j].playerCharacterData.playable)
                    SavePlayerPlayable(characters[j]);
            }

            // Every character starts each load with the same selection weight.
            characters[j].playerCharacterData.currentWeightForSelection = CharacterCollectionManager.DEFAULT_WEIGHT;
        }

        // Refund detection compares every existing character against the current global
        // collection. A priced character the player owns whose id is absent from the collection,
        // and not already refunded, is queued for refund; the queue is built anew on each load.
        playersToBeRefunded.Clear();
        for (int j = 0; j < charactersExisting.Count; j++)
        {
            // Free characters are skipped because there is nothing to refund.
            if (charactersExisting[j].goldPrice == 0 &&  charactersExisting[j].ballsPrice == 0)
                continue;
            int idToFind = charactersExisting[j].id;
            int indexBack = j;
            // idToFind becomes -1 when the id is still in the global collection. For example, an
            // existing character with id 7 that the collection lacks keeps idToFind at 7, and it
            // is queued if owned and has no playerRefunded7 tag.
            for (int c = 0; c < characters.Count; c++)
            {
                if (charactersExisting[j].id == characters[c].id)
                { 
                    idToFind = -1;
                    break;
                }
            }
            charactersExisting[j].playerCharacterData.possessed = ES2.Exists(saveFile + "?tag=playerBought" + charactersExisting[j].id);
            if(idToFind > -1 && charactersExisting[indexBack].playerCharacterData.possessed && !ES2.Exists(saveFile + "?tag=playerRefunded" + charactersExisting[j].id))
                playersToBeRefunded.Add(charactersExisting[indexBack]);
        }

        var saveFileProgression = GlobalSavePath + "/progression.txt";
        if (ES2.Exists(saveFileProgression + "?tag=lastLevelLoaded", es2Settings))
            playerData.lastLevelLoaded = ES2.Load<int>(saveFileProgression + "?tag=lastLevelLoaded", es2Settings);
        if (ES2.Exists(saveFileProgression + "?tag=lastDistrictLoaded", es2Settings))
            playerData.lastDistrictLoaded = ES2.Load<int>(saveFileProgression + "?tag=lastDistrictLoaded", es2Settings);
        int nbStars = 0;
        // Districts, and the levels inside them, are built in the same order as
        // dataManager.districts.
        playerData.districts = new PlayerDistrictData[dataManager.districts.Length];
        for (int i = 0; i < dataManager.districts.Length; i++)
        {
            playerData.districts[i] = new PlayerDistrictData();
            playerData.districts[i].districtId = dataManager.districts[i].id;
            // The unlock tag is keyed by district id, for example "district2-lastLevelIdUnlocked".
            if (ES2.Exists(saveFileProgression + "?tag=district" + dataManager.districts[i].id + "-lastLevelIdUnlocked", es2Settings))
                playerData.districts[i].lastLevelUnlockedId = ES2.Load<int>(saveFileProgression + "?tag=district" + dataManager.districts[i].id + "-lastLevelIdUnlocked", es2Settings);
            playerData.districts[i].levels = new PlayerLevelData[dataManager.districts[i].levels.Length];
            for (int j = 0; j < playerData.districts[i].levels.Length; j++)
            {
                playerData.districts[i].levels[j] = new PlayerLevelData();
                playerData.districts[i].levels[j].levelIndex = dataManager.districts[i].levels[j].index;
                // Star tags are keyed by district id and level index: district 2, level 5 reads
                // "level2-5". Only levels with a saved tag add to the running star total.
                if (ES2.Exists(saveFileProgression + "?tag=level" + dataManager.districts[i].id + "-" + dataManager.districts[i].levels[j].index, es2Settings))
                {
                    playerData.districts[i].levels[j].nbStars = ES2.Load<int>(saveFileProgression + "?tag=level" + dataManager.districts[i].id + "-" + dataManager.districts[i].levels[j].index, es2Settings);
                    nbStars += playerData.districts[i].levels[j].nbStars;
                }
                // A perfect is recorded only by the tag's presence; its stored value is never
                // read.
                playerData.districts[i].levels[j].hasPerfect = (ES2.Exists(saveFileProgression + "?tag=level"+dataManager.districts[i].id+"-"+dataManager.districts[i].levels[j].index + "-HasPerfect", es2Settings));
                
            }
        }
        // Perfect-reward flags live in products.txt, not progression.txt, so they need this second
        // pass over the same district and level order.
        saveFile = GlobalSavePath + "/products.txt";
        for (int i = 0; i < dataManager.districts.Length; i++)
        {
            for (int j = 0; j < playerData.districts[i].levels.Length; j++)
            {
                playerData.districts[i].levels[j].hasAlreadyWonPerfectReward = (ES2.Exists(saveFile + "?tag=levelAlreadyWonPerfect" + dataManager.districts[i].id + "-" + dataManager.districts[i].levels[j].index, es2Settings));
            }
        }
        // This total across all districts is what HasEnoughStarsForDistrict compares against each
        // district's unlock requirement.
        playerData.currentNbStars = nbStars;

         

        //========================================================
        // ENDLESS MODE
        //========================================================
        var saveFileRuns = GlobalSavePath + "/dailyRuns.txt";
        // The stored time marks the start of the current daily run series.
        if (ES2.Exists(saveFileRuns + "?tag=lastDailyRunReset", es2Settings))
            playerData.lastDailyRunReset = DateTime.FromBinary(ES2.Load<long>(saveFileRuns + "?tag=lastDailyRunReset", es2Settings));
        DateTime now = timeManager.GetUnbiasedTime();
        TimeSpan sub = now.Subtract(playerData.lastDailyRunReset);

        // A new series starts when the stored reset is not in the past or more than 24 hours have
        // passed. For example, a reset at 08:00 followed by a load at 09:00 the next day gives 25
        // hours and starts a new series.
        if (sub.CompareTo(TimeSpan.Zero) <= 0)
            SetNewDay_RunSeries(now);

        // SetNewDay_RunSeries deletes dailyRuns.txt before the reads below, so after a new day
        // they find no tags and fall back to their defaults.
        if (sub.TotalHours > 24)
            SetNewDay_RunSeries(now);

        // -1 means no run yet in this series; LoadNewDailyRun increments before use, so the first
        // run goes to slot 0.
        if (ES2.Exists(saveFileRuns + "?tag=lastRunOccurencies", es2Settings))
            playerData.dailyEndlessRun_occurency = ES2.Load<int>(saveFileRuns + "?tag=lastRunOccurencies", es2Settings);
        else
            playerData.dailyEndlessRun_occurency = -1;

        // Stored status values are 0 by default, 1 after BuyNewRun and 2 after PlayBonusRun.
        if(ES2.Exists(saveFileRuns + "?tag=bonusRunStatus", es2Settings))
            playerData.dailyEndless_bonusRunStatus = ES2.Load<int>(saveFileRuns + "?tag=bonusRunStatus", es2Settings);
        else
            playerData.dailyEndless_bonusRunStatus = 0;

        // One slot per character plus the bonus run, as a new day allocates.
        playerData.dailyRuns = new PlayerEndlessModeTry[characters.Count + 1];
        for(int i = 0; i < playerData.dailyRuns.Length; i++)
        {
            PlayerEndlessModeTry loadedRun = new PlayerEndlessModeTry();
            loadedRun.index = -1;
            loadedRun.characterId = -1;
            loadedRun.worldId = -1;
            // Only the index tag is checked; the other three tags are loaded without their own
            // checks, and SaveNewDailyRun always writes all four together.
            if (ES2.Exists(saveFileRuns + "?tag=lastRun" + i, es2Settings))
            {
                loadedRun.index = ES2.Load<int>(saveFileRuns + "?tag=lastRun" + i, es2Settings);
                loadedRun.score = ES2.Load<int>(saveFileRuns + "?tag=lastRun" + i + "_score", es2Settings);
                loadedRun.worldId = ES2.Load<int>(saveFileRuns + "?tag=lastRun" + i + "_worldId", es2Settings);
                loadedRun.characterId = ES2.Load<int>(saveFileRuns + "?tag=lastRun" + i + "_characterId", es2Settings);
            }
            playerData.dailyRuns[i] = loadedRun;
        }


        var saveFileAch = GlobalSavePath + "/ach.txt";
        // There is one entry per achievement definition, starting at 0, in the same order as the
        // definitions.
        playerData.playerAchievements = new PlayerAchievements[achievements.Length];
        for(int i = 0; i < achievements.Length; i++)
        {
            playerData.playerAchievements[i] = new PlayerAchievements(achievements[i].type, 0);
        }

        for (int i = 0; i < achievements.Length; i++)
        {
            // Values are keyed by the achievement type's integer value, for example "ach3".
            if (ES2.Exists(saveFileAch + "?tag=ach" + (int)achievements[i].type, es2Settings))
                playerData.playerAchievements[i].value = ES2.Load<int>(saveFileAch + "?tag=ach" + (int)achievements[i].type, es2Settings);
        }
    }


    public TimeSpan GetRemainingTimeToNext_RunSeries()
    {
        DateTime now = timeManager.GetUnbiasedTime();
        TimeSpan sub = now.Subtract(playerData.lastDailyRunReset);
        // The result is 24 hours minus the time since the last reset, so 20 hours elapsed gives 4
        // hours. It goes negative when more than 24 hours have passed without a reload.
        return TimeSpan.FromHours(24).Subtract(sub);
    }

    public void SetNewDay_RunSeries(DateTime now)
    {
        var saveFileRuns = GlobalSavePath + "/dailyRuns.txt";
        // The whole dailyRuns.txt is deleted, clearing every run slot, the occurrence counter and
        // the bonus status in one step.
        ES2.Delete(saveFileRuns);
        playerData.dailyEndlessRun_occurency = -1;
        playerData.dailyEndless_bonusRunStatus = 0;
        playerData.lastDailyRunReset = now;
        // The new reset time is written right after the delete, so it is the only tag left in the
        // file.
        ES2.Save<long>(playerData.lastDailyRunReset.ToBinary(), saveFileRuns + "?tag=lastDailyRunReset", es2Settings);
        // One slot per character plus the bonus run, matching what LoadPlayerData allocates.
        playerData.dailyRuns = new PlayerEndlessModeTry[characters.Count + 1];
        for (int i = 0; i < playerData.dailyRuns.Length; i++)
        {
            PlayerEndlessModeTry data = new PlayerEndlessModeTry();
            data.index = -1;
            data.characterId = -1;
            playerData.dailyRuns[i] = data;
        }
        // The notification is planned only when a SocialManager component was found in Awake.
        if (socialManager != null)
            socialManager.SendLocalNotificationPlan(null, localizationManager.GetText("[NOTIF-NEW-RUN-SERIE-TITLE]"), localizationManager.GetText("[NOTIF-NEW-RUN-SERIE-MSG]"), LocalNotificationTimeType.DAY, 1);
    }
    public void LoadNewDailyRun(int worldId, CharacterData chosenCharacter)
    {

        var saveFileRuns = GlobalSavePath + "/dailyRuns.txt";
        // The counter is raised and saved before the run is recorded, because SaveNewDailyRun uses
        // it as the slot index. From -1 the first run lands in slot 0.
        playerData.dailyEndlessRun_occurency++;
        ES2.Save<int>(playerData.dailyEndlessRun_occurency, saveFileRuns + "?tag=lastRunOccurencies", es2Settings);
        // The run is recorded with score 0 at its start; a later SaveNewDailyRun call with the
        // real score overwrites the same slot.
        SaveNewDailyRun(worldId, 0, chosenCharacter.id);
    }
    public void SaveNewDailyRun(int worldId, int score, int characterId)
    {
        // The slot is always the current occurrence, so calls after LoadNewDailyRun update that
        // run rather than adding a new one.
        int index = playerData.dailyEndlessRun_occurency;
        var saveFileRuns = GlobalSavePath + "/dailyRuns.txt";
        playerData.dailyRuns[index].index = index;
        playerData.dailyRuns[index].worldId = worldId;
        playerData.dailyRuns[index].score = score;
        playerData.dailyRuns[index].characterId = characterId;
        // Only positive scores are pushed to GameCenterLocalManager; the manager is fetched lazily
        // when Start's cached reference is null.
        if (score > 0)
        {
            if (gameCenterManager == null)
                gameCenterManager = GameCenterLocalManager.GetInstance();
            gameCenterManager.PushScore(score, worldId);
        }

        ES2.Save<int>(index, saveFileRuns + "?tag=lastRun" + index, es2Settings);
        ES2.Save<int>(score, saveFileRuns + "?tag=lastRun" + index + "_score", es2Settings);
        ES2.Save<int>(worldId, saveFileRuns + "?tag=lastRun" + index + "_worldId", es2Settings);
        ES2.Save<int>(characterId, saveFileRuns + "?tag=lastRun" + index + "_characterId", es2Settings);
    }
    //========================================================
    // PROGESSION
    //========================================================

    public void SetLastNodes(int levelIndex, int districtId)
    {
        // Memory is updated first because SavePlayerData writes from playerData.
        playerData.lastLevelLoaded = levelIndex;
        playerData.lastDistrictLoaded = districtId;
        SavePlayerData(PlayerDataToSave.LAST_MAPS_NODES);
    }


    /// <summary>
    /// Stars below 1 mean a failure, so nothing is saved. A replay keeps the level's best star
    /// count.
    /// </summary>
    public void SaveLevelCleared(int nbStars, bool matchGesture)
    {
        // Fewer than one star means the level was failed, so nothing is saved and nothing is
        // rewarded.
        if (nbStars < 1)
            return;
        var saveFile = GlobalSavePath + "/progression.txt";
        var districtData = dataManager.GetCurrentDistrictData();
        var levelData = dataManager.GetCurrentLevelData();
        // Looks up the player's own district and level records, which LoadPlayerData built from
        // the current district and level data.
        var savedDistrictData = GetPlayerDistrictData(districtData.id);
        var savedLevelData = GetPlayerLevelDataByIndex(levelData.index, districtData.id);
		if (districtData != null && levelData != null && savedDistrictData != null && savedLevelData != null) {
			// Only a better result is written, so a level keeps its best star count.
			if (nbStars > savedLevelData.nbStars)
				ES2.Save<int>(nbStars, saveFile + "?tag=level" + districtData.id + "-" + levelData.index, es2Settings);
			// The unlocked id rises to this level's index when it is not already past it. With
			// lastLevelUnlockedId 3, clearing level 5 stores 5, while clearing level 2 leaves 3.
			if (savedDistrictData.lastLevelUnlockedId <= levelData.index)
			{
				ES2.Save<int>(levelData.index, saveFile + "?tag=district" + districtData.id + "-lastLevelIdUnlocked", es2Settings);
				savedDistrictData.lastLevelUnlockedId = levelData.index;
			}
			if (matchGesture)
			{
				ES2.Save<bool>(true, saveFile + "?tag=level"+districtData.id+"-" + levelData.index + "-HasPerfect", es2Settings);
			}
			// A full reload rebuilds every PlayerData record from disk, so the district and level
			// objects fetched above are no longer the ones in playerData after this call.
			LoadPlayerData();
		}
        saveFile = GlobalSavePath + "/products.txt";
        // The perfect bonus is granted only on a perfect run for a level whose reward flag is not
        // yet set, so each level pays it at most once.
        bool matchBonus = matchGesture && !HasAlreadyPerfectReward(districtData.id, levelData.index);
        if(matchBonus)
        {
            // The perfect-run gold from runnerData is added to currentMoney and saved at once.
            playerData.currentMoney += dataManager.runnerData.nbGoldWhenPerfect;
            savedLevelData.hasAlreadyWonPerfectReward = true;
            ES2.Save<int>(playerData.currentMoney, saveFile + "?tag=currentMoney", es2Settings);
            ES2.Save<bool>(true, saveFile + "?tag=levelAlreadyWonPerfect" + districtData.id + "-" + levelData.index, es2Settings);
        }
        // The level record is fetched again because the reload at 407 replaced the old objects.
        dataManager.SetCurrentPlayerLevelData(GetPlayerLevelDataByIndex(levelData.index, districtData.id));
    }

    public void CheatSave()
    {
        // Writes fixed progression for district ids 0 to 5 straight to disk: ids 0, 2 and 4 get
        // levels 0 to 14 at 3 stars with unlock id 14, and ids 1, 3 and 5 get levels 0 to 5 at 3
        // stars with unlock id 5. Memory changes only on the next LoadPlayerData.
        var saveFile = GlobalSavePath + "/progression.txt";

        ES2.Save<int>(14, saveFile + "?tag=district0-lastLevelIdUnlocked", es2Settings);
        for (int i = 0; i < 15; i++)
        {
            ES2.Save<int>(3, saveFile + "?tag=level0-" + i, es2Settings);
        }
        ES2.Save<int>(5, saveFile + "?tag=district1-lastLevelIdUnlocked", es2Settings);
        for (int i = 0; i < 6; i++)
        {
            ES2.Save<int>(3, saveFile + "?tag=level1-" + i, es2Settings);
        }
        ES2.Save<int>(14, saveFile + "?tag=district2-lastLevelIdUnlocked", es2Settings);
        for (int i = 0; i < 15; i++)
        {
            ES2.Save<int>(3, saveFile + "?tag=level2-" + i , es2Settings);
        }
        ES2.Save<int>(5, saveFile + "?tag=district3-lastLevelIdUnlocked", es2Settings);
        for (int i = 0; i < 6; i++)
        {
            ES2.Save<int>(3, saveFile + "?tag=level3-" + i, es2Settings);
        }
        ES2.Save<int>(14, saveFile + "?tag=district4-lastLevelIdUnlocked", es2Settings);
        for (int i = 0; i < 15; i++)
        {
            ES2.Save<int>(3, saveFile + "?tag=level4-" + i, es2Settings);
        }
        ES2.Save<int>(5, saveFile + "?tag=district5-lastLevelIdUnlocked", es2Settings);
        for (int i = 0; i < 6; i++)
        {
            ES2.Save<int>(3, saveFile + "?tag=level5-" + i, es2Settings);
        }
    }

    public void SaveEndlessResults(int balls, int goldenBalls)
    {
        var saveFile = GlobalSavePath + "/products.txt";
        // Both amounts are added and saved together, so a call with zero for one still rewrites
        // both tags.
        playerData.currentBalls += balls;
        playerData.currentMoney += goldenBalls;

        ES2.Save<int>(playerData.currentBalls, saveFile + "?tag=currentBalls", es2Settings);
        ES2.Save<int>(playerData.currentMoney, saveFile + "?tag=currentMoney", es2Settings);
    }

    public void SaveLevelCleared(int nbStars, bool matchGesture, int nbBalls, int nbGoldenBalls)
    {
        // The base overload can reload playerData from disk, so the rewards here are added to the
        // reloaded balances and then saved.
        SaveLevelCleared(nbStars, matchGesture);
        var saveFile = GlobalSavePath + "/products.txt";
        playerData.currentBalls += nbBalls;
        playerData.currentMoney += nbGoldenBalls;

        ES2.Save<int>(playerData.currentBalls, saveFile + "?tag=currentBalls", es2Settings);
        ES2.Save<int>(playerData.currentMoney, saveFile + "?tag=currentMoney", es2Settings);
    }

    public void SaveVideoEarned(int reward)
    {
        var saveFile = GlobalSavePath + "/products.txt";
        playerData.currentMoney += reward;
        ES2.Save<int>(playerData.currentMoney, saveFile + "?tag=currentMoney", es2Settings);
    }





    public RewardItemData GetDailyReward()
    {
        // Random.Range with int arguments excludes its upper bound, so every index from 0 to
        // Length - 1 is possible with equal chance.
        return dataManager.rewardItems[UnityEngine.Random.Range(0, dataManager.rewardItems.Length)];
    }

    public void SaveDailyReward(RewardItemData data, DateTime lastDailyReward)
    {
        // The claim date is stored whatever the reward type; only BALLS and GOLD change a balance.
        playerData.lastDailyReward = lastDailyReward;
        var saveFile = GlobalSavePath + "/products.txt";
        ES2.Save<long>(lastDailyReward.ToBinary(), saveFile + "?tag=lastDailyReward", es2Settings);
        if (data.moneyType == MoneyType.BALLS)
        {
            playerData.currentBalls += (int)data.value;
            ES2.Save<int>(playerData.currentBalls, saveFile + "?tag=currentBalls", es2Settings);
        }
        else if (data.moneyType == MoneyType.GOLD)
        {
            playerData.currentMoney += (int)data.value;
            ES2.Save<int>(playerData.currentMoney, saveFile + "?tag=currentMoney", es2Settings);
        }
    }

    public void SaveIfHasMetTricksZone()
    {
        var saveFile = GlobalSavePath + "/products.txt";
        // Writes whatever value the caller has already set on playerData.
        ES2.Save<bool>(playerData.hasMetTricksZone, saveFile + "?tag=hasMetTricksZone", es2Settings);
    }

    public void ResetProgression()
    {
        var saveFile = PlayerDataManager.GlobalSavePath + "/progression.txt";
		// Deleting progression.txt removes stars, unlocks, perfects and last nodes from disk;
		// memory still holds them until the next LoadPlayerData.
		ES2.Delete (saveFile);
        SaveIntroSeen(false);
    }

    public void SavePlayerData(PlayerDataToSave dataType)
    {
        var saveFile = GlobalSavePath + "/progression.txt";
        // Only LAST_MAPS_NODES is handled; any other value writes nothing.
        switch (dataType)
        {
            case PlayerDataToSave.LAST_MAPS_NODES:
                ES2.Save<int>(playerData.lastDistrictLoaded, saveFile + "?tag=lastDistrictLoaded", es2Settings);
                ES2.Save<int>(playerData.lastLevelLoaded, saveFile + "?tag=lastLevelLoaded", es2Settings);

                break;
        }
    }

    public PlayerDistrictData GetPlayerDistrictData(int districtId)
    {
        for (int i = 0; i < playerData.districts.Length; i++)
        {
            if (playerData.districts[i].districtId == districtId)
            {
                return playerData.districts[i];
            }
        }
        // Returns null for a district id that LoadPlayerData did not build.
        return null;
    }

    public bool HasEnoughStarsForDistrict(int districtId)
    {
        DistrictData unlockingData = null;
        // Looks up the district's unlock requirement by id; an unknown id returns false.
        for (int i = 0; i < dataManager.districts.Length; i++)
        {
            if (districtId == dataManager.districts[i].id)
            {
                unlockingData = dataManager.districts[i];
                break;
            }
        }
        if (unlockingData != null)
        {
            // Compares total stars across all districts, as summed by LoadPlayerData, with the
            // district's unlockNbStars.
            return playerData.currentNbStars >= unlockingData.unlockNbStars;
        }
        return false;
    }

    public bool HasAccessToLevel(int levelIndex, int districtId)
    {
        bool hasAccess = false;
        PlayerDistrictData currentDistrict = GetPlayerDistrictData(districtId);
        // The previous district is looked up by the id one lower, so district ids are treated as
        // consecutive numbers.
        PlayerDistrictData previousDistrict = districtId >= 1 ? GetPlayerDistrictData(districtId - 1) : null;
        // A level index at or beyond the district's level count is never accessible.
        if (levelIndex < currentDistrict.levels.Length)
        {
            if (levelIndex == 0 && districtId != 0)
            {
                // The first level of any district except id 0 opens only when the previous
                // district's last level has at least one star; AccessUnlockedForTest is not
                // checked in this branch.
                PlayerLevelData beforePreviousLevel = previousDistrict != null ? GetPlayerLevelDataByIndex(previousDistrict.levels.Length - 1, districtId - 1) : null;
                if (beforePreviousLevel != null && beforePreviousLevel.nbStars >= 1)
                    hasAccess = true;
                else
                    hasAccess = false;

            }
            else
            {
                // Other levels open when the level just before is within the unlocked id and the
                // district has enough stars. With lastLevelUnlockedId 3, level 4 opens because 3
                // <= 3, but level 5 does not. The test flag, or level 0 of district 0, also grants
                // access.
                if ((currentDistrict != null && levelIndex - 1 <= currentDistrict.lastLevelUnlockedId && HasEnoughStarsForDistrict(districtId)) || dataManager.AccessUnlockedForTest || (levelIndex == 0 && districtId == 0))
                    hasAccess = true;
            }
        }
        return hasAccess;
    }

    public bool CanLoadNextDistrictLevel(int levelIndex, int districtId)
    {
        bool nextDistrict = false;
        PlayerDistrictData currentDistrict = GetPlayerDistrictData(districtId);
        // True only when the index is exactly one past the district's last level and another
        // district follows it in dataManager.districts order. With 15 levels, index 15 in a
        // district that is not last returns true.
        if (levelIndex == currentDistrict.levels.Length)
        {
            bool isChosenDistrict = false;
            for (int i = 0; i < dataManager.districts.Length; i++)
            {
                // The flag is checked before the id comparison, so the loop stops on the district
                // after the chosen one.
                if (isChosenDistrict)
                {
                    nextDistrict = true;
                    break;
                }
                if (dataManager.districts[i].id == districtId)
                    isChosenDistrict = true;
            }
        }
        return nextDistrict;
    }

    public PlayerLevelData GetPlayerLevelDataByIndex(int levelIndex, int districtId)
    {
        for (int i = 0; i < playerData.districts.Length; i++)
        {
            if (playerData.districts[i].districtId == districtId)
            {
                for (int j = 0; j < playerData.districts[i].levels.Length; j++)
                {
                    // Matches on the stored levelIndex value, not on array position.
                    if (playerData.districts[i].levels[j].levelIndex == levelIndex)
                    {
                        return playerData.districts[i].levels[j];
                    }
                }
                // District ids are treated as unique, so the search stops after the first matching
                // district whether or not the level was found.
                break;
            }
        }
        return null;
    }

    //========================================================
    // SHOP
    //========================================================

    public ShopItemData GetShopItemData(int itemId)
    {
        // Linear search of the catalog by id; returns null when nothing matches.
        for (int i = 0; i < dataManager.shopItems.Length; i++)
        {
            if (dataManager.shopItems[i].id == itemId)
            {
                return dataManager.shopItems[i];
            }
        }
        return null;
    }


    public bool HasPlayerCompletedLevel(int shopItemId)
    {
        ShopItemData data = GetShopItemData(shopItemId);
        int playerLevel = -1;
        // Finds the item's position in the parallel shop arrays built by LoadPlayerData.
        for (int i = 0; i < playerData.shopBuys.itemIds.Length; i++)
        {
            if (playerData.shopBuys.itemIds[i] == data.id)
            {
                playerLevel = i;
                break;
            }
        }
        // An item with an upgrade still processing counts as not completed; an item missing from
        // player data counts as completed.
        if (playerLevel > -1)
            return !playerData.shopBuys.itemUpgradeProcessing[playerLevel];
        return true;
    }


    public bool HasPerfect(int districtId, int levelId)
    {
        // The level must exist in playerData; the lookup returns null otherwise.
        PlayerLevelData data = GetPlayerLevelDataByIndex(levelId, districtId);
        return data.hasPerfect;
    }
    public bool HasAlreadyPerfectReward(int districtId, int levelId)
    {
        PlayerLevelData data = GetPlayerLevelDataByIndex(levelId, districtId);
        return data.hasAlreadyWonPerfectReward;
    }

    public int GetPlayerShopItemLevel(int shopItemId)
    {
        ShopItemData data = GetShopItemData(shopItemId);
        int playerLevel = -1;
        // The guard needs the item and every shop array to exist, with matching id and level array
        // lengths; otherwise -1 comes back, the same as never bought.
        if (data != null && playerData != null && playerData.shopBuys != null && playerData.shopBuys.itemLevels != null && playerData.shopBuys.itemIds != null && playerData.shopBuys.itemIds.Length == playerData.shopBuys.itemLevels.Length)
        {
            int positionInPlayerData = -1;
            for (int i = 0; i < playerData.shopBuys.itemIds.Length; i++)
            {
                if (playerData.shopBuys.itemIds[i] == data.id)
                {
                    positionInPlayerData = i;
                    break;
                }
            }
            if (positionInPlayerData > -1)
            {
                playerLevel = playerData.shopBuys.itemLevels[positionInPlayerData];
            }
        }
        return playerLevel;
    }
    public DateTime GetPlayerShopItemPurchaseDate(int shopItemId)
    {
        ShopItemData data = GetShopItemData(shopItemId);
        // Defaults to the current unbiased time when the item or its arrays are missing.
        DateTime purchaseDate = timeManager.GetUnbiasedTime();
        if (data != null && playerData != null && playerData.shopBuys != null && playerData.shopBuys.itemLevels != null && playerData.shopBuys.itemIds != null && playerData.shopBuys.itemIds.Length == playerData.shopBuys.itemLevels.Length)
        {
            int positionInPlayerData = -1;
            for (int i = 0; i < playerData.shopBuys.itemIds.Length; i++)
            {
                if (playerData.shopBuys.itemIds[i] == data.id)
                {
                    positionInPlayerData = i;
                    break;
                }
            }
            if (positionInPlayerData > -1)
            {
                // A found item that was never bought returns the array's default DateTime, not the
                // current time.
                purchaseDate = playerData.shopBuys.itemsPurchaseDate[positionInPlayerData];
            }
        }
        return purchaseDate;
    }

	public bool HasAllStars()
	{
		return hasAllStars;
	}
	public bool HasPremium()
	{
		return hasPremium;
	}

    private void SavePremiumPack(bool restores)
    {
        hasPremium = true;
        // A restore does not grant the pack's balls and gold again; a first purchase adds them to
        // memory.
        if(!restores)
        {
            playerData.currentBalls += premiumPackData.ballsValue;
            playerData.currentMoney += premiumPackData.goldValue;
        }
        // Both a purchase and a restore put every item linked to the pack at its maximum level.
        RestorePremium();
    }

	private void SaveAllStarsPack(bool restores)
	{
		// The restores flag is not used here; owning the pack always grants its linked characters.
		RestoreAllStars();
	}

    private void RestorePremium()
    {
        for(int i = 0; i < premiumPackData.itemsLinked.Length; i++)
        {
            SaveProductAtMaxLevel(premiumPackData.itemsLinked[i]);
        }
    }
	private void RestoreAllStars()
	{      
		for(int i = 0; i < allStarsPackData.charactersLinked.Length; i++)
		{
		    // MoneyType.FREE takes no case in BuyPlayer's switch, so nothing is deducted, but
		    // ownership and both balances are still written.
		    BuyPlayer(allStarsPackData.charactersLinked[i], MoneyType.FREE);
		}
	}
    private void SaveProductAtMaxLevel(ShopItemData data)
    {
        var saveFile = GlobalSavePath + "/products.txt";
        
        // The loop bound is the catalog length, which relies on itemIds being parallel to
        // dataManager.shopItems as LoadPlayerData builds it.
        for (int j = 0; j < dataManager.shopItems.Length; j++)
        {
            if (playerData.shopBuys.itemIds[j] == data.id)
            {
                int newLevel = 0;
				// GetType() equality matches ShopSkillData exactly, not types derived from it;
				// only an exact match stores level 2, and all other types store 0.
				if (dataManager.shopItems[j].GetType() == typeof(ShopSkillData))
                    newLevel = 2;
                playerData.shopBuys.itemLevels[j] = 2;
                ES2.Save<int>(newLevel, saveFile + "?tag=shopProductLevel" + playerData.shopBuys.itemIds[j], es2Settings);
                
                // The item is marked as no longer upgrading, in memory and on disk.
                playerData.shopBuys.itemUpgradeProcessing[j] = false;
                ES2.Save<bool>(false, saveFile + "?tag=shopProductProcessing" + playerData.shopBuys.itemIds[j], es2Settings);
                break;
            }
        }

    }

    public void SavePlayerHurt(CharacterData data)
    {
        var saveFile = GlobalSavePath + "/products.txt";
        ES2.Save<bool>(true, saveFile + "?tag=player" + data.id + "Hurt", es2Settings);
        // The hurt date is stored as the ToBinary long that LoadPlayerData passes to
        // SetHurtDateFromBinary.
        ES2.Save<long>(data.playerCharacterData.GetHurtDate().ToBinary(), saveFile + "?tag=player" + data.id + "HurtDate", es2Settings);
        // Schedules a notification after the character's cooldown in seconds; the "%X%"
        // placeholder in the message becomes the character's full name.
        socialManager.SendLocalNotificationPlan(data, localizationManager.GetText("[NOTIF-PLAYER-UNHURT-TITLE]"), localizationManager.GetText("[NOTIF-PLAYER-UNHURT-MSG]").Replace("%X%", data.GetFullName()), LocalNotificationTimeType.SECONDS, data.GetCoolDownDuration());
    }

    public void SavePlayerPlayable(CharacterData data)
    {
        var saveFile = GlobalSavePath + "/products.txt";
        // The Hurt tag is rewritten from CheckIfHurt at the current unbiased time, not from the
        // playable field.
        ES2.Save<bool>(data.playerCharacterData.CheckIfHurt(timeManager.GetUnbiasedTime()), saveFile + "?tag=player" + data.id + "Hurt", es2Settings);
        // The pending notification is cancelled by character id, pairing with the one
        // SavePlayerHurt scheduled.
        socialManager.CancelLocalNotif(data.id);

    }

    public void EndUpgradeTime(ShopItemData data)
    {
        // The current level is saved again with duration 0, which clears the processing flag and
        // sets the purchase date to now.
        int newLevel = GetPlayerShopItemLevel(data.id);
        SaveBoughtProduct(data, newLevel, 0);
    }

    public TimeSpan GetUpgradeRemainingTime(ShopSkillData skillItem)
    {
        int levelForNextPrice = GetPlayerShopItemLevel(skillItem.id);
        // The duration is read at the current level index, the same index BuyLocalProduct used
        // when it started the upgrade timer.
        float durationForNextPrice = skillItem.upgradeDurations[levelForNextPrice];
        var futureTimeSpan = TimeSpan.FromSeconds(durationForNextPrice);
        DateTime purchaseDate = GetPlayerShopItemPurchaseDate(skillItem.id);
        TimeSpan alreadyRemainingTime = timeManager.GetUnbiasedTime().Subtract(purchaseDate);
        // The remaining time is the level's duration minus the time since purchase. A 7200-second
        // upgrade bought 30 minutes ago has 1 hour 30 minutes left; results below zero return
        // zero.
        TimeSpan durationToChill = futureTimeSpan.Subtract(alreadyRemainingTime);


        return durationToChill > TimeSpan.Zero ? durationToChill : TimeSpan.Zero;
    }

    public float GetShopSkillDataPriceForRemainingTime(ShopSkillData skillData)
    {
        // The price is 2 per remaining hour after Math.Round, which rounds halves to the even
        // number. 1.5 hours rounds to 2 and costs 4; 2.5 hours also rounds to 2 and costs 4; 0.4
        // hours rounds to 0 and falls to the minimum price of 1.
        float price = (float)(2d * System.Math.Round(GetUpgradeRemainingTime(skillData).TotalSeconds / 3600d));
        return price > 0 ? price : 1;
    }

    public void ConsumeSuperStart()
    {
        playerData.nbSuperStarts--;
        var saveFile = GlobalSavePath + "/products.txt";
        // The decremented count is saved immediately.
        ES2.Save<int>(playerData.nbSuperStarts, saveFile + "?tag=currentNbSuperStarts", es2Settings);
    }




    public void BuyLocalProduct(ShopItemData data, bool currentBuyingIsUpgrade, bool restores)
    {
		// Type.ToString returns the namespace-qualified name, so these cases match only classes
		// declared without a namespace; any other type falls through and does nothing.
		switch (data.GetType().ToString())
        {
            case "ShopBallsPackData":
                ShopBallsPackData ballData = (ShopBallsPackData)data;
                playerData.currentMoney += (int)ballData.value;
                // A level of -1 is recorded for this item; SaveBoughtProduct also saves the new
                // balance.
                SaveBoughtProduct(data, -1, 0);
                break;
            case "ShopSkillData":
                ShopSkillData skillData = (ShopSkillData)data;
                int oldLevel = GetPlayerShopItemLevel(skillData.id);
                // A normal buy pays the balls price of the next level and starts its timer. From
                // level -1 it pays prices[0], stores level 0 and uses upgradeDurations[0]; a
                // duration above zero marks the item as processing.
                if (!currentBuyingIsUpgrade)
                {
                    playerData.currentBalls -= (int)skillData.prices[oldLevel + 1];
                    SaveBoughtProduct(data, oldLevel + 1, skillData.upgradeDurations[oldLevel + 1]);
                }
                else
                {
                    // Speeding up an upgrade pays gold for the remaining time and saves the same
                    // level with duration 0, which ends processing.
                    playerData.currentMoney -= (int)GetShopSkillDataPriceForRemainingTime(skillData);
                    SaveBoughtProduct(data, oldLevel, 0);
                }
                break;
            case "ShopTimeItemData":
                ShopTimeItemData timeData = (ShopTimeItemData)data;
                playerData.currentMoney -= (int)timeData.price;
                if (timeData.isSuperStart)
                {
                    // Super starts are counted, not stored as a shop level; BuySuperStart saves
                    // the money and the count.
                    playerData.nbSuperStarts++;
                    BuySuperStart();
                }
                else
                {
                    SaveBoughtProduct(data, 0, 0);
                }
                break;
            case "ShopPackData":
                ShopPackData packData = (ShopPackData)data;
                // Ordinary packs are charged their price here; premium and all-stars packs are not
                // charged by this method.
                if (packData.packType != ShopPackType.PREMIUM && packData.packType != ShopPackType.ALL_STARS)
                {
                    playerData.currentMoney -= packData.price;
                    SaveBoughtProduct(data, 0, 0);
                }
                else
                {
                    // The pack's own level is recorded before its contents are granted.
                    SaveBoughtProduct(data, 0, 0);
                    if(packData.packType == ShopPackType.PREMIUM)
                        SavePremiumPack(restores);
                    else if(packData.packType == ShopPackType.ALL_STARS)
                        SaveAllStarsPack(restores);
                }
                break;
        }
    }

    private void BuySuperStart()
    {
        var saveFile = GlobalSavePath + "/products.txt";
        ES2.Save<int>(playerData.currentMoney, saveFile + "?tag=currentMoney", es2Settings);
        ES2.Save<int>(playerData.nbSuperStarts, saveFile + "?tag=currentNbSuperStarts", es2Settings);
    }

    public void BuyPlayer(CharacterData data, MoneyType moneyType)
    {
		// Only BALLS and GOLD deduct a price; any other money type, including FREE, grants the
		// character for nothing.
		switch (moneyType) {
			case MoneyType.BALLS:
				playerData.currentBalls -= (int)data.ballsPrice;
				break;
			case MoneyType.GOLD:
				playerData.currentMoney -= (int)data.goldPrice;
				break;		
        }
        var saveFile = GlobalSavePath + "/products.txt";
        data.playerCharacterData.possessed = true;
        data.playerCharacterData.playable = true;
        data.playerCharacterData.currentWeightForSelection = CharacterCollectionManager.DEFAULT_WEIGHT;
        // The playerBought tag is the one LoadPlayerData checks to set possessed.
        ES2.Save<bool>(true, saveFile + "?tag=playerBought" + data.id, es2Settings);
        ES2.Save<int>(playerData.currentBalls, saveFile + "?tag=currentBalls", es2Settings);
        ES2.Save<int>(playerData.currentMoney, saveFile + "?tag=currentMoney", es2Settings);
    }

    public void BuyRetrievePlayer(CharacterData data, int price, MoneyType moneyType)
    {
		switch (moneyType) {
			case MoneyType.BALLS:
				playerData.currentBalls -= price;
				break;
			case MoneyType.GOLD:
				playerData.currentMoney -= price;
				break;
		}
        var saveFile = GlobalSavePath + "/products.txt";
        // The in-memory flag is set directly, while the saved Hurt tag comes from CheckIfHurt
        // inside SavePlayerPlayable.
        data.playerCharacterData.playable = true;
        SavePlayerPlayable(data);
        ES2.Save<int>(playerData.currentBalls, saveFile + "?tag=currentBalls", es2Settings);
        ES2.Save<int>(playerData.currentMoney, saveFile + "?tag=currentMoney", es2Settings);
    }

    public void BuyRetry(int price)
    {
        playerData.currentMoney -= price;
        var saveFile = GlobalSavePath + "/products.txt";
        ES2.Save<int>(playerData.currentMoney, saveFile + "?tag=currentMoney", es2Settings);
    }

    public void BuyNewRun()
    {
        var saveFile = GlobalSavePath + "/products.txt";
        // The bonus-run price comes from the ladder mode data and is charged in gold.
        playerData.currentMoney -= dataManager.LadderModeData.priceForNewRun;
        ES2.Save<int>(playerData.currentMoney, saveFile + "?tag=currentMoney", es2Settings);

        saveFile = GlobalSavePath + "/dailyRuns.txt";
        // Status 1 means the bonus run was bought; PlayBonusRun moves it to 2.
        playerData.dailyEndless_bonusRunStatus = 1;
        ES2.Save<int>(playerData.dailyEndless_bonusRunStatus, saveFile + "?tag=bonusRunStatus", es2Settings);
    }

    public void PlayBonusRun()
    {
        var saveFile = GlobalSavePath + "/dailyRuns.txt";
        playerData.dailyEndless_bonusRunStatus = 2;
        ES2.Save<int>(playerData.dailyEndless_bonusRunStatus, saveFile + "?tag=bonusRunStatus", es2Settings);
    }

    private void SaveBoughtProduct(ShopItemData data, int newLevel, float duration)
    {
        var saveFile = GlobalSavePath + "/products.txt";
        // Both balances are saved first, so callers that changed a balance before this call have
        // it saved here.
        ES2.Save<int>(playerData.currentBalls, saveFile + "?tag=currentBalls", es2Settings);
        ES2.Save<int>(playerData.currentMoney, saveFile + "?tag=currentMoney", es2Settings);
        for (int j = 0; j < dataManager.shopItems.Length; j++)
        {
            if (playerData.shopBuys.itemIds[j] == data.id)
            {
                playerData.shopBuys.itemLevels[j] = newLevel;
                // The purchase date is always set to now, which restarts the timer that
                // GetUpgradeRemainingTime measures.
                playerData.shopBuys.itemsPurchaseDate[j] = timeManager.GetUnbiasedTime();
                ES2.Save<int>(newLevel, saveFile + "?tag=shopProductLevel" + playerData.shopBuys.itemIds[j], es2Settings);
                ES2.Save<long>(playerData.shopBuys.itemsPurchaseDate[j].ToBinary(), saveFile + "?tag=shopProductPurchaseDate" + playerData.shopBuys.itemIds[j], es2Settings);
                // Any positive duration marks the item as upgrading; zero or less clears the flag.
                // For example, duration 0 stores processing false.
                if (duration > 0)
                {
                    ES2.Save<bool>(true, saveFile + "?tag=shopProductProcessing" + playerData.shopBuys.itemIds[j], es2Settings);
                    playerData.shopBuys.itemUpgradeProcessing[j] = true;
                }
                else
                {
                    ES2.Save<bool>(false, saveFile + "?tag=shopProductProcessing" + playerData.shopBuys.itemIds[j], es2Settings);
                    playerData.shopBuys.itemUpgradeProcessing[j] = false;
                }
                break;
            }
        }
    }



    public bool HasEnoughCredits(MoneyType type, float amount)
    {
		// FREE always passes and BALLS or GOLD compare the balance with the amount; any other type
		// fails.
		switch (type) {
			case MoneyType.FREE:
				return true;
            case MoneyType.BALLS:
				return playerData.currentBalls >= amount;
			case MoneyType.GOLD:
				return playerData.currentMoney >= amount;
			default:
				return false;
		}
    }

    //===========================================================
    // PLAYER DATA
    //===========================================================

    public CharacterData GetCharacter(int id)
    {
        // Searches only the global collection, so characters present only in the existing list are
        // not found.
        for (int i = 0; i < characters.Count; i++)
        {
            if (characters[i].id == id)
            {
                return characters[i];
            }
        }
        return null;
    }

    public bool HasCharacter(int id)
    {
        CharacterData characterTest = GetCharacter(id);
        // Unknown ids count as not owned.
        if (characterTest != null)
            return characterTest.playerCharacterData.possessed;
        return false;
    }

    public bool IsCharacterPlayable(int id)
    {
        CharacterData characterTest = GetCharacter(id);
        // Unknown ids count as not playable.
        if (characterTest != null)
            return characterTest.playerCharacterData.playable;
        return false;
    }

    public CharacterData[] GetAllPlayableCharactersOfType(PlayerType type)
    {
        List<CharacterData> queriedPlayers = new List<CharacterData>();   
        // Selects characters of the given type from the global collection without looking at the
        // possessed or playable state.
        for (int i = 0; i < characters.Count; i++)
        {
            if(characters[i].playerType == type)
            {
                queriedPlayers.Add(characters[i]);
            }
        }
        return queriedPlayers.ToArray();
    }

    public CharacterData[] GetAllGlobalCharactersOfType(PlayerType type)
    {
        List<CharacterData> queriedPlayers = new List<CharacterData>();
        for (int i = 0; i < characters.Count; i++)
        {
            if (characters[i].playerType == type)
            {
                queriedPlayers.Add(characters[i]);
            }
        }
        return queriedPlayers.ToArray();
    }

    public CharacterData GetCharacter(CharacterData characterToGet)
    {
        for (int i = 0; i < characters.Count; i++)
        {
            // Matching uses Equals, and the element stored in the list is returned.
            if (characters[i].Equals(characterToGet))
            {
                return characters[i];
            }
        }
        return null;
    }

    //===========================================================
    // ENDLESS MODE DATA
    //===========================================================

    public PlayerEndlessModeTry GetTryResult(int index)
    {
        PlayerEndlessModeTry data = null;
        // An index past the end, or an empty slot, returns null.
        if (index < playerData.dailyRuns.Length && playerData.dailyRuns[index] != null)
        {
            data = playerData.dailyRuns[index];
        }
        return data;
    }

    public List<int> GetAlreadyPlayedCharactersInTries()
    {
        List<int> list = new List<int>();
        // One entry per slot, including -1 for slots with no run yet.
        for (int i = 0; i < playerData.dailyRuns.Length; i++)
        {
            list.Add(playerData.dailyRuns[i].characterId);
        }
        return list;
    }

    //===========================================================
    // ACHIEVEMENTS DATA
    //===========================================================

    public bool IsAchievementAlreadyUnlocked(AchievementType type, int value)
    {
        AchievementData achData = dataManager.GetAchievement(type);
        // A type with no achievement definition never counts as unlocked.
        if(achData == null)
        {
            return false;
        }
        for(int i = 0; i < playerData.playerAchievements.Length; i++)
        {
            if(playerData.playerAchievements[i].type == type) {
                // Unlocked means the asked value is at most the stored progress: stored 40 with a
                // request for 50 returns false.
                return value <= playerData.playerAchievements[i].value;
            }
        }
        return false;
    }

    public PlayerAchievements GetPlayerAchievement(AchievementType type)
    {
        for (int j = 0; j < playerData.playerAchievements.Length; j++)
        {
            if (type == playerData.playerAchievements[j].type)
            {
                return playerData.playerAchievements[j];
            }
        }
        return null;
    }

    public void SaveNewAchievements(List<AchievementInstanceData> achResults)
    {
        for (int i = 0; i < achResults.Count; i++)
        {
            SaveSingleAchievement(achResults[i]);
        }
    }

    public void SaveSingleAchievement(AchievementInstanceData achResult)
    {
        var saveFile = GlobalSavePath + "/ach.txt";
        PlayerAchievements playerAch = GetPlayerAchievement(achResult.type);
        // The stored value is replaced by the run's current value plus its offset, not kept as a
        // maximum of the two.
        playerAch.value = achResult.currentValue + achResult.runOffset;

        ES2.Save<int>(playerAch.value, saveFile + "?tag=ach" + (int)achResult.type, es2Settings);
    }
    //===========================================================
    // CONF
    //===========================================================

    public bool IsIntroSeen()
    {
        return playerData.IntroSeen;
    }
    public void SaveIntroSeen(bool seen)
    {
        playerData.IntroSeen = seen;
        var saveFile = GlobalSavePath + "/conf.txt";
        ES2.Save<bool>(seen, saveFile + "?tag=introSeen");
    }

    public void LoadPlayerConf(LanguageData _availableLanguages)
    {
        var saveFile = GlobalSavePath + "/conf.txt";
        // Defaults to not seen unless conf.txt holds the flag.
        playerData.IntroSeen = false;
        if (ES2.Exists(saveFile + "?tag=introSeen", es2Settings))
            playerData.IntroSeen = ES2.Load<bool>(saveFile + "?tag=introSeen");

        // Must be stored before LoadLanguages and GetLanguage, which read availableLanguages.
        availableLanguages = _availableLanguages;
        if (ES2.Exists(saveFile + "?tag=quality", es2Settings))
            qualitySettings = (QualityAppSettings)ES2.Load<int>(saveFile + "?tag=quality", es2Settings);
        if (ES2.Exists(saveFile + "?tag=soundOn", es2Settings))
        {
            // The saved sound setting is applied at once through loadSound.
            loadSound(ES2.Load<bool>(saveFile + "?tag=soundOn", es2Settings));
        }
        SetQualitySettings();
        LoadLanguages(availableLanguages);

    }

    private void savePlayerConf(ElementsToSave toSave)
    {
        var saveFile = GlobalSavePath + "/conf.txt";
        switch (toSave)
        {
            // OPTIONS writes nothing.
            case ElementsToSave.OPTIONS:

                break;
            case ElementsToSave.MUTE:

                ES2.Save<bool>(soundOn, saveFile + "?tag=soundOn", es2Settings);
                break;

            case ElementsToSave.LANGUAGE:
                ES2.Save<string>(currentLangIdentifier, saveFile + "?tag=language", es2Settings);

                break;

            case ElementsToSave.QUALITY:
                ES2.Save<int>((int)qualitySettings, saveFile + "?tag=quality", es2Settings);
                break;
        }



    }

    public void LoadLanguages(LanguageData availableLanguages)
    {
        var saveFile = GlobalSavePath + "/conf.txt";
        if (ES2.Exists(saveFile + "?tag=language", es2Settings))
        {
            // A saved language always wins over the system language.
            currentLangIdentifier = ES2.Load<string>(saveFile + "?tag=language", es2Settings);
        }
        else if (availableLanguages != null)
        {
            // The system language name is lowercased, so SystemLanguage.English becomes "english",
            // and it is used only when an available identifier matches it exactly.
            string langToFind = Application.systemLanguage.ToString().ToLower();
            for (int i = 0; i < availableLanguages.availableLanguages.Length; i++)
            {
                if (availableLanguages.availableLanguages[i].identifier == langToFind)
                {
                    currentLangIdentifier = langToFind;
                    break;
                }
            }
        }
        LanguageInformation currentLanguage = GetLanguage(currentLangIdentifier);
        // The index is updated only for a known identifier; otherwise both the index and the
        // localization language stay as they were.
        if (currentLanguage != null)
        {
            currentLangIndex = currentLanguage.id;
            localizationManager.setCurrentLanguage(GetLanguage(currentLangIdentifier));
        }
    }

    public void SetQualitySettings()
    {
        qualitySettings = QualityAppSettings.FAST;
        qualitySettings = QualityAppSettings.HIGH;
        changeQuality(qualitySettings);
    }
    public void changeQuality(QualityAppSettings settings)
    {
        // The enum's numeric value is passed to Unity as the quality level index.
        QualitySettings.SetQualityLevel((int)settings);
    }
    public void changeQuality()
    {
        // Steps to the next enum value and wraps to FAST after the last. With three values, 2 + 1
        // = 3 is not below 3, so it wraps.
        if ((int)qualitySettings + 1 < Enum.GetValues(typeof(QualityAppSettings)).Length)
        {
            qualitySettings = (QualityAppSettings)((int)qualitySettings + 1);

        }
        else
        {
            qualitySettings = QualityAppSettings.FAST;
        }

        changeQuality(qualitySettings);
        // The new quality is saved after it is applied.
        savePlayerConf(ElementsToSave.QUALITY);
    }

    public void saveLanguage(LanguageInformation lang)
    {
        // Only the identifier changes here; currentLangIndex is set by OnChangeLanguage or
        // LoadLanguages.
        currentLangIdentifier = lang.identifier;
        localizationManager.setCurrentLanguage(lang);
        savePlayerConf(ElementsToSave.LANGUAGE);

    }
    public string getSavedLanguage()
    {
        return currentLangIdentifier;
    }
    public LanguageInformation getCurrentLang()
    {
        // The lookup is by id, using the stored index value.
        return GetLanguage(currentLangIndex);
    }

    public LanguageInformation GetLanguage(string identifier)
    {
        // Relies on LoadPlayerConf having stored availableLanguages; returns null when no
        // identifier matches.
        for (int i = 0; i < availableLanguages.availableLanguages.Length; i++)
        {
            if (availableLanguages.availableLanguages[i].identifier == identifier)
            {
                return availableLanguages.availableLanguages[i];
            }
        }
        return null;
    }

    public LanguageInformation GetLanguage(int id)
    {
        for (int i = 0; i < availableLanguages.availableLanguages.Length; i++)
        {
            if (availableLanguages.availableLanguages[i].id == id)
            {
                return availableLanguages.availableLanguages[i];
            }
        }
        return null;
    }



    public LanguageInformation OnChangeLanguage()
    {
        // The index wraps to 0 when the next value would reach the count of available languages,
        // and the language is then looked up by that id.
        if (currentLangIndex + 1 < availableLanguages.availableLanguages.Length)
        {
            currentLangIndex++;
        }
        else
        {
            currentLangIndex = 0;
        }
        LanguageInformation currentLang = GetLanguage(currentLangIndex);
        // The chosen language is applied to localization and saved to conf.txt.
        saveLanguage(currentLang);
        return currentLang;
    }

    public bool IsSoundOn()
    {
        return soundOn;
    }

    public void saveSound(bool on)
    {
        // The setting is applied before it is saved, so the audio and the stored value agree.
        loadSound(on);
        savePlayerConf(ElementsToSave.MUTE);
    }


    public void loadSound(bool on)
    {
        soundOn = on;
        // Sets the global listener volume, muting or unmuting all audio at once.
        AudioListener.volume = on ? 1 : 0;
    }
}
