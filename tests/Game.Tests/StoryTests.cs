/*
 * Drives story mode by sending command strings to the game host, then asserts on the text it
 * prints and on the JSON files it writes into the save directory. Save makes a fresh save and can
 * seed its progression or products file before any run reads it. Map adds a one-second wait and
 * starts the host straight in the Map scene. Each test chains clicks, drags, calls, gets, sets and
 * waits in a single run, so later commands see the state earlier ones left. Several checks count
 * how often a line appears, or where it appears, rather than only whether it appears.
 */
using System;
using System.IO;
using Xunit;

/// <summary>Story mode (issue 6): intro, map, level choice, character board, buying, healing, start, HUD.</summary>
public class StoryTests
{
    /// <summary>
    /// Main-menu play press followed by the story choice in the mode dialog; the tests always send
    /// Play before Story.
    /// </summary>
    const string Play = "call MainMenuManager.OnPlayButtonPressed", Story = "call MainMenuManager.OnConfirmDialogBox_modeChoice_Story";
    /// <summary>
    /// Prefix of a get path into the map districts: tests append district index, "levels", level
    /// index and a member, so Lvl + "0.levels.1.perfectObject.activeSelf" reads level 1 of district
    /// 0.
    /// </summary>
    const string Lvl = "get MapManager.districts.";

    /// <summary>
    /// A null argument leaves that file as NewSave made it, while a string replaces the whole file,
    /// so a seed sets only the keys it lists.
    /// </summary>
    static string Save(string progression = null, string products = null)
    {
        string save = HostRun.NewSave();
        if (progression != null) File.WriteAllText(Path.Combine(save, "progression.txt"), progression);
        if (products != null) File.WriteAllText(Path.Combine(save, "products.txt"), products);
        return save;
    }

    /// <summary>
    /// Puts "wait 1" at index 0 and copies the caller's commands from index 1, so two commands give
    /// a three-entry array and the scene always runs a second before the first command.
    /// </summary>
    static string Map(string save, params string[] commands)
    {
        string[] all = new string[commands.Length + 1];
        all[0] = "wait 1";
        commands.CopyTo(all, 1);
        return HostRun.RunScene(save, "Map", all);
    }

    /// <summary>
    /// The first run has no intro seen, so play then story loads Intro; Escape must then move on to
    /// Map and set IntroSeen.
    /// </summary>
    [Fact]
    public void PlayStoryShowsTheIntroUntilItIsSeenThenGoesStraightToTheMap()
    {
        string save = Save();
        string first = HostRun.Run(save, "wait 3", Play, Story, "wait 3", "get Application.loadedLevelName",
            "key Escape", "wait 4", "get Application.loadedLevelName", "get PlayerDataManager.playerData.IntroSeen");
        Assert.Contains("Application.loadedLevelName = Intro", first);
        Assert.Contains("Application.loadedLevelName = Map", first);
        Assert.Contains("IntroSeen = True", first);
        // The flag must reach conf.txt on disk and not only the in-memory player data, because the
        // second run starts from the same save directory.
        Assert.Contains("\"introSeen\": true", File.ReadAllText(Path.Combine(save, "conf.txt")));
        // Waiting only 1.5 s after choosing story and still finding Map shows that the intro is
        // skipped once the saved flag is read back.
        string second = HostRun.Run(save, "wait 3", Play, Story, "wait 1.5", "get Application.loadedLevelName");
        Assert.Contains("Application.loadedLevelName = Map", second);
    }

    /// <summary>
    /// Runs Intro without any input. At 10 s the scrolling image must be part way, with y between
    /// 1100.0 and 1299.9 by the regex, and the scene is still Intro. After 13 more seconds the end
    /// of the tween has loaded Map and marked the intro seen.
    /// </summary>
    [Fact]
    public void TheIntroScrollsByItsTweenAndLoadsTheMapAtTheEnd()
    {
        string output = HostRun.RunScene(Save(), "Intro", "wait 10", "get RawImage.rectTransform.anchoredPosition",
            "get Application.loadedLevelName", "wait 13", "get Application.loadedLevelName", "get PlayerDataManager.playerData.IntroSeen");
        Assert.Matches(@"anchoredPosition = \(0\.0, 1[12]\d\d\.\d\)", output);
        Assert.Contains("loadedLevelName = Intro", output);
        Assert.Contains("loadedLevelName = Map", output);
        Assert.Contains("IntroSeen = True", output);
    }

    [Fact]
    public void TheMapShowsTheSavedProgressAndTheConfirmBoxTheLevelsStars()
    {
        // Seed: district 0 unlocked up to level 1; level 0 has 3 stars and a perfect, level 1 has
        // 2 stars; level 1 of district 0 was loaded last.
        string save = Save("{\"district0-lastLevelIdUnlocked\":1,\"level0-0\":3,\"level0-0-HasPerfect\":true,\"level0-1\":2,\"lastLevelLoaded\":1,\"lastDistrictLoaded\":0}");
        string output = Map(save, Lvl + "0.levels.0.mSpriteRenderer.sprite.name", Lvl + "0.levels.1.mSpriteRenderer.sprite.name",
            Lvl + "0.levels.2.mSpriteRenderer.sprite.name", Lvl + "0.levels.3.mSpriteRenderer.sprite.name", Lvl + "1.levels.0.mSpriteRenderer.sprite.name",
            Lvl + "0.levels.0.perfectObject.activeSelf", Lvl + "0.levels.1.perfectObject.activeSelf",
            Lvl + "0.levels.0.stars.2.activeSelf", Lvl + "0.levels.1.stars.2.activeSelf",
            Lvl + "0.levels.1.halloTexture.activeSelf", "wait 2", "get CameraMap.transform.position", "show",
            "click Level0-0", "wait 1", "get MapManager.stars.2.sprite.name", "get MapManager.perfect.sprite.name", "show");
        Assert.Contains("0.levels.0.mSpriteRenderer.sprite.name = openedTexture", output);
        Assert.Contains("0.levels.1.mSpriteRenderer.sprite.name = currentTexture", output);
        Assert.Contains("0.levels.2.mSpriteRenderer.sprite.name = openedTexture", output);
        Assert.Contains("0.levels.3.mSpriteRenderer.sprite.name = lockedTexture", output);
        Assert.Contains("1.levels.0.mSpriteRenderer.sprite.name = lockedTexture", output);
        Assert.Contains("0.levels.0.perfectObject.activeSelf = True", output);
        Assert.Contains("0.levels.1.perfectObject.activeSelf = False", output);
        Assert.Contains("0.levels.0.stars.2.activeSelf = True", output);
        Assert.Contains("0.levels.1.stars.2.activeSelf = False", output);
        // Only level 1, the one drawn with currentTexture, shows the extra highlight object.
        Assert.Contains("0.levels.1.halloTexture.activeSelf = True", output);
        Assert.Contains("CameraMap.transform.position = (0.0, 4.3, -15.0)", output);
        // The text comes from the "show" dump taken after the two-second wait, before any level is
        // clicked.
        Assert.Contains("accessTextMesh: 5/6", output);
        // After clicking Level0-0, the confirm box reflects that level's seeded 3 stars and
        // perfect.
        Assert.Contains("stars.2.sprite.name = unlockedStarSprite", output);
        Assert.Contains("perfect.sprite.name = unlockedPerfectSprite", output);
        Assert.Contains("confirmBoxObjectiveTitle: Parcours 1000 m", output);
        // Opening Level0-0 must rewrite lastLevelLoaded on disk from the seeded 1 to 0.
        Assert.Contains("\"lastLevelLoaded\": 0", File.ReadAllText(Path.Combine(save, "progression.txt")));
    }

    /// <summary>
    /// Drags start at screen point 540,960 with a vertical offset in pixels; the last drag is made
    /// with the character board open.
    /// </summary>
    [Fact]
    public void DraggingScrollsTheMapOnceAndNamesTheDistrictButNotUnderTheBoard()
    {
        string output = Map(Save(), "drag 540 960 0 -30", "get MapMovementManager.target.position", "get MapManager.districtNameText.text",
            "drag 540 960 0 -120", "get MapMovementManager.target.position", "get MapManager.districtNameText.text",
            "drag 540 960 0 200", "get MapMovementManager.target.position", "get MapManager.districtNameText.text",
            "click Level0-0", "wait 1", "click ChoosePlayer", "wait 1", "drag 540 960 0 -30", "get MapMovementManager.target.position");
        // 30 px at SPEED 0.1 is 3 units from the first level's 1.4 (a handler subscribed twice gives 6).
        Assert.Contains("target.position = (0.0, 4.4, 0.0)", output);
        // After the second drag the view has reached the next district, whose name is checked
        // next.
        Assert.Contains("target.position = (0.0, 14.8, 0.0)", output);
        Assert.Contains("districtNameText.text = Montmartre", output);
        // The origin is expected exactly twice: after the upward 200 px drag, and after the final
        // drag under the board, which must not move the map. Haussmann is read after the first and
        // third drags, and Montmartre after the second.
        Assert.Equal(2, output.Split("target.position = (0.0, 0.0, 0.0)").Length - 1);
        Assert.Equal(2, output.Split("districtNameText.text = Haussmann").Length - 1);
    }

    [Fact]
    public void ALockedLevelDoesNothingAndAnOpenedOneOpensAndClosesItsConfirmBox()
    {
        string save = Save();
        string output = Map(save, "click Level0-1", "get MapManager.confirmLevelBox.gameObject.activeSelf",
            "click Level0-0", "wait 1", "get MapManager.confirmLevelBox.gameObject.activeSelf", "get MainMenuAndroid.currenMenuWindowType", "show",
            "click CloseLevel", "wait 1", "get MapManager.confirmLevelBox.gameObject.activeSelf", "get MapManager.selectLevelDisplayed");
        // Only the text before the first "activeSelf = True" is searched, so the False reading
        // must come from clicking the locked Level0-1, before Level0-0 opens the box.
        Assert.Contains("activeSelf = False\n", output.Substring(0, output.IndexOf("activeSelf = True")));
        Assert.Contains("currenMenuWindowType = MAP_PRE_RUN", output);
        Assert.Contains("confirmBoxLevelTitle: 1-1. Haussmann", output);
        Assert.Contains("confirmBoxObjectiveTitle: Parcours 300 m", output);
        // The two closing reads must be the very last lines; carriage returns are stripped so that
        // the check holds with either line ending.
        Assert.EndsWith("activeSelf = False\nMapManager.selectLevelDisplayed = False\n", output.Replace("\r", ""));
        Assert.Contains("\"lastDistrictLoaded\": 0", File.ReadAllText(Path.Combine(save, "progression.txt")));
    }

    /// <summary>
    /// Tabs run Attaquants, Milieux, Défenseurs: next goes to Milieux, a left swipe to Défenseurs,
    /// and prev back to Milieux, where PlayerChoice1 is Midfielder 2.
    /// </summary>
    [Fact]
    public void TheBoardBrowsesTabsAndSendsOnlyAnOwnedCharacterToPlay()
    {
        string output = Map(Save(), "click Level0-0", "wait 1", "get PlayerSelectionManager.playButton.image.color", "click Play", "wait 1",
            "get PlayerSelectionManager.currentTabText.text",
            "call PlayerSelectionManager.OnNextPressed", "get PlayerSelectionManager.currentTabText.text",
            "swipe left", "wait 0.5", "get PlayerSelectionManager.currentTabText.text", "call PlayerSelectionManager.OnPrevPressed",
            "click PlayerChoice1", "get PlayerSelectionManager.playerNameText.text", "click SelectForRun", "get DataManager.chosen_CharacterData",
            "click RotateLeft", "wait 0.5", "click RotateStop", "wait 0.5", "get PlayerSelectionManager.currentAvatar.transform.eulerAngles",
            "click PlayerChoice0", "click SelectForRun", "wait 1", "get DataManager.chosen_CharacterData.editorName",
            "get PlayerSelectionManager.playerSelectionEnabled", "get PlayerSelectionManager.playButton.image.color");
        // Read before Play is clicked, while no character has been sent.
        Assert.Contains("playButton.image.color = RGBA(0.500, 0.500, 0.500, 1.000)", output);
        Assert.Contains("currentTabText.text = Attaquants", output);
        Assert.Contains("currentTabText.text = Milieux", output);
        Assert.Contains("currentTabText.text = Défenseurs", output);
        Assert.Contains("playerNameText.text = 6. Midfielder 2", output);
        // Choosing the unowned Midfielder 2 for the run must leave the chosen character unset.
        Assert.Contains("DataManager.chosen_CharacterData = null", output);
        // Rotating left for half a second and then stopping leaves the avatar at a yaw of 275
        // degrees.
        Assert.Contains("eulerAngles = (0.0, 275.0, 0.0)", output);
        // The owned Midfielder 1 is accepted: the board turns off and the play button goes from
        // gray to white.
        Assert.Contains("chosen_CharacterData.editorName = Midfielder 1", output);
        Assert.Contains("playerSelectionEnabled = False", output);
        Assert.Contains("playButton.image.color = RGBA(1.000, 1.000, 1.000, 1.000)", output);
    }

    [Fact]
    public void ALevelWithAPositionObjectiveTakesOnlyThatPositionThenStartsTheRunner()
    {
        // Seed: all four levels of district 0 are done and district 1 is open up to level 1, so
        // Level1-2 can be clicked.
        string save = Save("{\"district0-lastLevelIdUnlocked\":3,\"level0-0\":3,\"level0-1\":3,\"level0-2\":3,\"level0-3\":3,\"district1-lastLevelIdUnlocked\":1,\"level1-0\":1,\"level1-1\":2}");
        string output = Map(save, "click Level0-0", "wait 1", "click ChoosePlayer", "wait 1", "click SelectForRun", "wait 1", "click CloseLevel", "wait 1",
            "click Level1-2", "wait 1", "get MapManager.confirmBoxObjectiveTitle.text", "get PlayerSelectionManager.playButton.image.color",
            "click Play", "wait 1", "get PlayerSelectionManager.currentTabText.text", "get PlayerSelectionManager.nextButton.gameObject.activeSelf",
            "swipe left", "wait 0.5", "get PlayerSelectionManager.currentTabText.text", "click SelectForRun", "wait 1",
            "click Play", "wait 0.5", "get LevelLoader.nextSceneToLoad", "wait 3", "get Application.loadedLevelName",
            "get DataManager.currentLevelData.levelName", "get DataManager.usedCharacterForStory.editorName");
        // Level1-2 carries a shield objective, so the board is limited to one position.
        Assert.Contains("confirmBoxObjectiveTitle.text = Garde le bouclier 10 s", output);
        Assert.Contains("playButton.image.color = RGBA(0.500, 0.500, 0.500, 1.000)", output);
        // Défenseurs must appear twice, when the board opens and again after the swipe, and the
        // next button is hidden, so the tab cannot change.
        Assert.Equal(2, output.Split("currentTabText.text = Défenseurs").Length - 1);
        Assert.Contains("nextButton.gameObject.activeSelf = False", output);
        // Play goes through LevelLoader to Runner, which then records the level and the character
        // used for the story.
        Assert.Contains("nextSceneToLoad = Runner", output);
        Assert.Contains("loadedLevelName = Runner", output);
        Assert.Contains("levelName = Montmartre 3", output);
        Assert.Contains("usedCharacterForStory.editorName = Defender 1", output);
    }

    /// <summary>
    /// With ShopForTest unset, confirming the purchase must leave gold at 50; once it is set, the
    /// same purchase costs 20, so 50 - 20 = 30 on both the HUD and the player data.
    /// </summary>
    [Fact]
    public void BuyingACharacterSpendsGoldOnlyWhileTheShopIsOnAndLackingGoldLeadsToThePacks()
    {
        string save = Save();
        string output = Map(save, "click Level0-0", "wait 1", "click ChoosePlayer", "wait 1", "click PlayerChoice1",
            "get PlayerSelectionManager.ballsButton.interactable",
            "click BuyGold", "wait 1", "get PlayerSelectionManager.confirmBoxText.text", "click ConfirmYes", "wait 1", "get PlayerDataManager.playerData.currentMoney",
            "set DataManager.ShopForTest true", "click BuyGold", "wait 1", "click ConfirmYes", "wait 1", "get PlayerDataManager.playerData.currentMoney",
            "get PlayerSelectionManager.panelSelect.activeSelf", "show",
            "click PlayerChoice2", "click BuyGoldOnly", "wait 1", "get PlayerSelectionManager.singleConfirmBoxText.text",
            "click SingleConfirmOk", "wait 1", "get PlayerSelectionManager.shopPanelBoxGameObject.transform.localScale", "get MainMenuAndroid.currenMenuWindowType");
        Assert.Contains("ballsButton.interactable = False", output);
        Assert.Contains("confirmBoxText.text = Recruter Striker 2 ?", output);
        Assert.Contains("currentMoney = 50", output);
        Assert.Contains("currentMoney = 30", output);
        Assert.Contains("moneyText: 30", output);
        // After the purchase the board stays on its selection panel.
        Assert.Contains("panelSelect.activeSelf = True", output);
        // PlayerChoice2 costs more than the remaining 30 gold, so a single-button notice appears,
        // and its OK opens the pack shop at full scale.
        Assert.Contains("singleConfirmBoxText.text = Pas assez d'or !", output);
        Assert.Contains("localScale = (1.0, 1.0, 1.0)", output);
        Assert.Contains("currenMenuWindowType = MAP_SHOP", output);
        // PlayerChoice1 is the bought character, saved under index 1 in products.txt.
        Assert.Contains("\"playerBought1\": true", File.ReadAllText(Path.Combine(save, "products.txt")));
    }

    [Fact]
    public void AHurtCharacterHealsForGoldWhileTheShopIsOnOrForAVideoOnceUnderTenMinutes()
    {
        // ToBinary stores local DateTime values; one character is hurt 55 minutes ago, the other
        // just now, and both count down from the time the run starts.
        string save = Save(null, "{\"player0Hurt\":true,\"player0HurtDate\":" + DateTime.Now.AddMinutes(-55).ToBinary() +
            ",\"player3Hurt\":true,\"player3HurtDate\":" + DateTime.Now.ToBinary() + "}");
        string output = Map(save, "click Level0-0", "wait 1", "click Play", "wait 1", "get PlayerSelectionManager.playerNameText.text",
            "call PlayerSelectionManager.OnPrevPressed", "wait 1", "get PlayerSelectionManager.timeLeft.text", "get PlayerSelectionManager.recupGoldPanelText.text",
            "get PlayerSelectionManager.recupBallsPanelText.text", "get PlayerSelectionManager.recupVideoPanelTimeLeftText.text",
            "click RecupVideo", "click RecupGold", "wait 1", "click ConfirmYes", "wait 1",
            "get PlayerSelectionManager.panelRecup.activeSelf", "set DataManager.ShopForTest true", "click RecupGold", "wait 1", "click ConfirmYes", "wait 1",
            "get PlayerDataManager.playerData.currentMoney", "get PlayerSelectionManager.panelRecup.activeSelf",
            "call PlayerSelectionManager.OnPrevPressed", "wait 1", "get PlayerSelectionManager.timeLeft.text", "click RecupVideo", "wait 1.5",
            "get PlayerSelectionManager.panelSelect.activeSelf", "get PlayerDataManager.playerData.currentMoney");
        Assert.Contains("playerNameText.text = 4. Defender 1", output);
        // The character hurt just now shows 59 minutes left, and its video option shows 49 minutes
        // more before it becomes available.
        Assert.Contains("timeLeft.text = 0h 59min 5", output);
        Assert.Contains("recupGoldPanelText.text = 30", output);
        Assert.Contains("recupBallsPanelText.text = 3000", output);
        Assert.Contains("recupVideoPanelTimeLeftText.text = 49:5", output);
        // With ShopForTest unset, healing for gold changes nothing and the recovery panel stays
        // open; with it set, it costs 30, so 50 - 30 = 20.
        Assert.Contains("panelRecup.activeSelf = True", output);
        Assert.Contains("currentMoney = 20", output);
        // The character hurt 55 minutes ago shows 4 minutes left, so its video heal is allowed.
        Assert.Contains("timeLeft.text = 0h 4min 5", output);
        // Exactly one video may play in the whole run, so the earlier RecupVideo click on the
        // character with 59 minutes left must play nothing.
        Assert.Equal(1, output.Split("RewardedVideo: video played").Length - 1);
        // The video heal returns to the selection panel and must leave gold at 20.
        Assert.EndsWith("panelSelect.activeSelf = True\nPlayerDataManager.playerData.currentMoney = 20\n", output.Replace("\r", ""));
        string products = File.ReadAllText(Path.Combine(save, "products.txt"));
        Assert.Contains("\"player0Hurt\": false", products);
        Assert.Contains("\"player3Hurt\": false", products);
    }

    /// <summary>
    /// The HUD's golden-ball button opens the packs; the Buy1 billing answer is not completed, so
    /// balls stay at 0.
    /// </summary>
    [Fact]
    public void TheHudOpensThePacksWhoseBillingAnswersUnpaidAndGoesHome()
    {
        string output = Map(Save(), "call PlayerSelectionManager.OnBuyGoldenBallsPressed", "wait 1", "get MainMenuAndroid.currenMenuWindowType",
            "click Buy1", "get PlayerDataManager.playerData.currentBalls", "key Escape", "wait 1",
            "get PlayerSelectionManager.shopPanelBoxGameObject.transform.localScale", "get MainMenuAndroid.currenMenuWindowType",
            "click Home", "wait 4", "get Application.loadedLevelName");
        Assert.Contains("currenMenuWindowType = MAP_SHOP", output);
        Assert.Contains("not completed", output);
        Assert.Contains("currentBalls = 0", output);
        // Escape shrinks the pack panel to zero scale and sets the back window type, and Home then
        // returns to the main menu within four seconds.
        Assert.Contains("localScale = (0.0, 0.0, 0.0)", output);
        Assert.Contains("currenMenuWindowType = MAP_BACK", output);
        Assert.Contains("loadedLevelName = MainMenu", output);
    }
}
