/*
 * Drives the menu's shops through the host. It covers gold items and ball-priced skills, the
 * upgrade timer and its paid completion, time items, billing packs, the suggested item, free-ball
 * videos, social buttons and the Map's shortcut into the shop. Purchases are applied only while
 * DataManager.ShopForTest is set, so most tests set it before confirming. Saves come from
 * Menu.Quiet with chosen gold and ball counts, so each price can be checked by subtraction. The
 * billing test runs one save three times: unpaid, then paid through HostRun.RunPaid, then again to
 * read what was saved.
 */
using System.IO;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// Keys for the player's gold and balls, read with Menu.Got.
    /// </summary>
    const string Money = "PlayerDataManager.playerData.currentMoney", Balls = "PlayerDataManager.playerData.currentBalls";

    [Fact]
    public void CoinPurchasesSpendByLevelAndSaveTheItem()
    {
        string save = Menu.Quiet(100, 3000);
        // Item 1 is bought with gold, then skill 1 is upgraded twice on tab 2. Each purchase is
        // confirmed and given half a second.
        string o = Menu.Run(save, "wait 1", "set DataManager.ShopForTest true", "call MainMenuManager.OnShopButtonPressed",
            "call MainMenuManager.OnBuyItem_1_Pressed", "get MainMenuManager.confirmBoxText.text", "call MainMenuManager.OnConfirmDialogBox", "wait 0.5",
            "call MainMenuManager.OnPressTab_2", "call MainMenuManager.OnUpgradeSkill_1_Pressed", "call MainMenuManager.OnConfirmDialogBox", "wait 0.5",
            "call MainMenuManager.OnUpgradeSkill_1_Pressed", "call MainMenuManager.OnConfirmDialogBox", "wait 0.5",
            "get " + Money, "get " + Balls, "get PlayerDataManager.playerData.shopBuys.itemUpgradeProcessing.4", "show");
        Assert.Contains("confirmBoxText.text = Acheter Récupération rapide I ?", o);
        // 20 gold for the item; 500 then 1500 balls for skill levels 0 and 1.
        Assert.Equal(new[] { "80" }, Menu.Got(o, Money));
        Assert.Equal(new[] { "1000" }, Menu.Got(o, Balls));
        Assert.Contains("itemUpgradeProcessing.4 = True", o);
        // After the second upgrade, the shop shows 4000 as skill 1's next price and a timer just
        // under 30 minutes, with finishing offered for 1 gold.
        Assert.Contains("priceText: 4000", o);
        Assert.Contains("timeLeft: 29:5", o);
        Assert.Contains("SHOP-UPGRADE-COMPLETE: Terminer : 1 or", o);
        string saved = File.ReadAllText(Path.Combine(save, "products.txt"));
        // Item 0 is saved at level 0 and skill 4 at level 1, with its upgrade still running. These
        // are the same keys that Menu.Save and Menu.Quiet seed in other tests.
        Assert.Contains("\"shopProductLevel0\": 0", saved);
        Assert.Contains("\"shopProductLevel4\": 1", saved);
        Assert.Contains("\"shopProductProcessing4\": true", saved);

        // Another skill waits for the running upgrade: the box offers to finish it (1 gold), then
        // buys the pressed skill. Completing pays gold and ends the processing.
        o = Menu.Run(save, "wait 1", "set DataManager.ShopForTest true", "call MainMenuManager.OnShopButtonPressed", "call MainMenuManager.OnPressTab_2",
            "call MainMenuManager.OnUpgradeSkill_2_Pressed", "get MainMenuManager.confirmBoxText.text", "call MainMenuManager.OnConfirmDialogBox", "wait 0.5",
            "get " + Money, "get " + Balls, "get PlayerDataManager.playerData.shopBuys.itemLevels");
        Assert.Contains("pour 1 or", o);
        // 80 minus 1 for the completion, and 1000 minus 500 for skill 2 at level 0.
        Assert.Equal(new[] { "79" }, Menu.Got(o, Money));
        Assert.Equal(new[] { "500" }, Menu.Got(o, Balls));
        // Index 0 is the item, index 4 is skill 1 now at level 1, and index 5 is skill 2 at level
        // 0. -1 marks what is not owned.
        Assert.Contains("itemLevels = [0, -1, -1, -1, 1, 0,", o);
    }

    [Fact]
    public void WithoutTheTestFlagOrEnoughCreditsNothingIsSpent()
    {
        // 30 gold is short for item 2, as its message shows, and 100 balls are short for the
        // 500-ball skill.
        string o = Menu.Run(Menu.Quiet(30, 100), "wait 1", "call MainMenuManager.OnShopButtonPressed",
            // The confirm box applies nothing while DataManager.ShopForTest is off.
            "call MainMenuManager.OnBuyItem_1_Pressed", "call MainMenuManager.OnConfirmDialogBox", "wait 0.5",
            "set DataManager.ShopForTest true", "call MainMenuManager.OnPressTab_2", "call MainMenuManager.OnUpgradeSkill_1_Pressed",
            "get MainMenuManager.singleConfirmBoxText.text", "get MainMenuAndroid.currenMenuWindowType", "key Escape", "wait 0.5",
            "get MainMenuManager.singleConfirmBoxDisplayed", "call MainMenuManager.OnBuyItem_2_Pressed", "get MainMenuManager.singleConfirmBoxText.text",
            "call MainMenuManager.OnCloseSingleConfirmBox", "wait 0.5", "get MainMenuManager.tabs_panels.4.activeSelf", "get MainMenuManager.confirmBoxDisplayed",
            "get " + Money, "get " + Balls, "get PlayerDataManager.playerData.shopBuys.itemLevels.0");
        Assert.Contains("Pas assez de ballons", o);
        // The shortage box sets the window type, and the next Escape closes it.
        Assert.Contains("currenMenuWindowType = SHOP_CONFIRM_CLOSE", o);
        Assert.Contains("singleConfirmBoxDisplayed = False", o);
        Assert.Contains("Pas assez d'or", o);
        // Closing a gold shortage opens the golden balls tab.
        Assert.Contains("tabs_panels.4.activeSelf = True", o);
        Assert.Contains("confirmBoxDisplayed = False", o);
        Assert.Equal(new[] { "30" }, Menu.Got(o, Money));
        Assert.Equal(new[] { "100" }, Menu.Got(o, Balls));
        // Item 1 stays unowned: the confirm given before ShopForTest was set bought nothing.
        Assert.Contains("itemLevels.0 = -1", o);
    }

    [Fact]
    public void ACancelledUpgradeCompletionLeavesTheNextPurchaseANormalOne()
    {
        // Skill 1 is bought to level 0 and then to level 1, which starts its upgrade. Completing
        // it is asked for and then cancelled, so the next confirm must buy special 1 rather than
        // finish the upgrade.
        string o = Menu.Run(Menu.Quiet(100, 5000), "wait 1", "set DataManager.ShopForTest true", "call MainMenuManager.OnShopButtonPressed",
            "call MainMenuManager.OnUpgradeSkill_1_Pressed", "call MainMenuManager.OnConfirmDialogBox", "wait 0.5",
            "call MainMenuManager.OnUpgradeSkill_1_Pressed", "call MainMenuManager.OnConfirmDialogBox", "wait 0.5",
            "call MainMenuManager.OnCompleteSkillUpgrade 0", "call MainMenuManager.OnCloseConfirmBox", "wait 0.5",
            "call MainMenuManager.OnUpgradeSpecial_1_Pressed", "call MainMenuManager.OnConfirmDialogBox", "wait 0.5",
            "call MainMenuManager.OnCompleteSkillUpgrade 0", "call MainMenuManager.OnConfirmDialogBox", "wait 0.5",
            "get " + Money, "get " + Balls, "get PlayerDataManager.playerData.shopBuys.itemLevels.8", "get PlayerDataManager.playerData.shopBuys.itemUpgradeProcessing.4");
        // Only the second completion, the confirmed one, costs 1 gold.
        Assert.Equal(new[] { "99" }, Menu.Got(o, Money));
        // 5000 - 500 - 1500 - 800 = 2200, where 800 is special 1's price.
        Assert.Equal(new[] { "2200" }, Menu.Got(o, Balls));
        Assert.Contains("itemLevels.8 = 0", o);
        Assert.Contains("itemUpgradeProcessing.4 = False", o);
    }

    [Fact]
    public void TimeItemsShortenTheHurtTimeAndSuperStartsAreCounted()
    {
        const string cooldown = "CharacterCollectionManager.characterGlobalCollection.1.GetCoolDownDuration";
        // The cooldown is read before any item and after each of the first two items.
        string o = Menu.Run(Menu.Quiet(100, 0), "wait 1", "set DataManager.ShopForTest true", "get " + cooldown, "call MainMenuManager.OnShopButtonPressed",
            "call MainMenuManager.OnBuyItem_1_Pressed", "call MainMenuManager.OnConfirmDialogBox", "wait 0.5", "get " + cooldown,
            "call MainMenuManager.OnBuyItem_2_Pressed", "call MainMenuManager.OnConfirmDialogBox", "wait 0.5", "get " + cooldown,
            "call MainMenuManager.OnBuyItem_3_Pressed", "call MainMenuManager.OnConfirmDialogBox", "wait 0.5",
            "call MainMenuManager.OnBuyItem_4_Pressed", "call MainMenuManager.OnConfirmDialogBox", "wait 0.5",
            "call MainMenuManager.OnBuyItem_7_Pressed", "get " + Money, "get PlayerDataManager.playerData.nbSuperStarts",
            "get PlayerDataManager.playerData.shopBuys.itemLevels.2", "show");
        // Each of the first two items takes 900 off: 3600, then 2700, then 1800.
        Assert.Equal(new[] { "3600", "2700", "1800" }, Menu.Got(o, cooldown));
        // Items 1 to 4 cost 95 of the 100 gold between them; item 7 is only pressed, not
        // confirmed.
        Assert.Equal(new[] { "5" }, Menu.Got(o, Money));
        Assert.Contains("nbSuperStarts = 2", o);
        Assert.Contains("qty_text: 2", o);
        // Tricks time is owned (level 0): TricksManager adds its percentage to a run's tricks time.
        Assert.Contains("itemLevels.2 = 0", o);
    }

    [Fact]
    public void UnpaidBillingGrantsNothingAndAPaidOneGrantsAndRestoresPacks()
    {
        string save = Menu.Quiet(50, 0);
        // Without a paid run, the billing service answers unpaid, so neither pack grants anything
        // and the restore finds no purchase.
        string o = Menu.Run(save, "wait 1", "call MainMenuManager.OnShop_Packs_ButtonPressed", "call MainMenuManager.OnBuyBallPack_Pressed 1",
            "call MainMenuManager.OnPressTab_4", "call MainMenuManager.OnBuyPack_Divers_Pressed 2", "call MainMenuManager.OnRestorePremiumPack_Pressed 0",
            "get " + Money, "get " + Balls, "get PlayerDataManager.HasPremium", "get PlayerDataManager.HasAllStars",
            // A gold pack goes through the coin shop's confirm box instead.
            "call MainMenuManager.OnBuyPack_Divers_Pressed 0", "get MainMenuManager.confirmBoxText.text");
        Assert.Contains("soccerrunner.ballssmall not completed: unpaid", o);
        Assert.Contains("soccerrunner.pack_premium not completed: unpaid", o);
        Assert.Contains("Restored purchases: 0", o);
        Assert.Equal(new[] { "50" }, Menu.Got(o, Money));
        Assert.Equal(new[] { "0" }, Menu.Got(o, Balls));
        Assert.Contains("HasPremium = False", o);
        Assert.Contains("HasAllStars = False", o);
        // The gold pack opens the coin shop's confirm box with its name instead of going to
        // billing.
        Assert.Contains("Acheter Pack Gestes techniques", o);

        // RunPaid lets the billing service complete the same purchases on the same save.
        o = HostRun.RunPaid(save, "wait 1", "call MainMenuManager.OnShop_Packs_ButtonPressed",
            "call MainMenuManager.OnBuyBallPack_Pressed 1", "get MainMenuManager.moneyText.text", "call MainMenuManager.OnPressTab_4",
            "call MainMenuManager.OnBuyPack_Divers_Pressed 2", "get " + Balls, "get MainMenuManager.buyPremiumPack_Button.interactable",
            "get PlayerDataManager.playerData.shopBuys.itemLevels.8", "call MainMenuManager.OnRestorePremiumPack_Pressed 0", "get " + Balls, "get " + Money);
        // The small ball pack adds 20 gold to the 50.
        Assert.Contains("moneyText.text = 70", o);
        Assert.Contains("buyPremiumPack_Button.interactable = False", o);
        // The premium pack puts item 8 at level 2 and turns off its own buy button.
        Assert.Contains("itemLevels.8 = 2", o);
        Assert.Contains("Restored PackPremium", o);
        // The restore grants the linked items again but not the pack's balls and gold.
        Assert.Equal(new[] { "5000", "5000" }, Menu.Got(o, Balls));
        // 70 plus 50 from the premium pack; the restore adds none.
        Assert.Equal(new[] { "120" }, Menu.Got(o, Money));

        // Third run, unpaid again: premium ownership was saved, and the all-stars pack was never
        // bought.
        o = Menu.Run(save, "wait 1", "get PlayerDataManager.HasPremium", "get PlayerDataManager.HasAllStars");
        Assert.Contains("HasPremium = True", o);
        Assert.Contains("HasAllStars = False", o);
    }

    [Fact]
    public void TheHostReachesNeitherTheBillingTestSwitchNorAPrivateGrant()
    {
        // HostRun.Refusing is used here because the expected output holds "!" lines, which
        // Menu.Run would fail on.
        string o = HostRun.Refusing(Menu.Quiet(50, 0), null, "wait 1", "call MainMenuManager.OnShop_Packs_ButtonPressed", "get SoomlaStore.AnswerPaidForTest",
            "call InAppManager.OnMarketPurchase soccerrunner.pack_premium", "call MainMenuManager.OnBuyBallPack_Pressed 1", "get PlayerDataManager.HasPremium", "get " + Balls);
        Assert.Contains("! no member AnswerPaidForTest on SoomlaStore", o);
        Assert.Contains("! no method InAppManager.OnMarketPurchase", o);
        Assert.Contains("soccerrunner.ballssmall not completed: unpaid", o);
        Assert.Contains("HasPremium = False", o);
        // The refused grant leaves the save with no premium, and the unpaid pack adds no balls.
        Assert.Equal(new[] { "0" }, Menu.Got(o, Balls));
    }

    [Fact]
    public void TheSuggestedItemOpensItsPurchase()
    {
        // 5 gold buys only a super start.
        string o = Menu.Run(Menu.Quiet(5, 0), "wait 2", "get MainMenuManager.selectedPotentialItem.editorName",
            "get MainMenuManager.singleConfirmBoxDisplayed_potentialItem", "call MainMenuManager.OnConfirmDialogBox_potentialItem", "wait 0.5",
            "get MainMenuManager.singleConfirmBoxDisplayed_potentialItem", "get MainMenuManager.confirmBoxText.text",
            "set DataManager.ShopForTest true", "call MainMenuManager.OnConfirmDialogBox", "get PlayerDataManager.playerData.nbSuperStarts", "get " + Money);
        Assert.Contains("editorName = SuperStart", o);
        // The suggestion box is up after the wait and closes once confirmed, which opens the
        // shop's confirm box.
        Assert.Equal(new[] { "True", "False" }, Menu.Got(o, "MainMenuManager.singleConfirmBoxDisplayed_potentialItem"));
        Assert.Contains("Acheter Super départ ?", o);
        Assert.Contains("nbSuperStarts = 2", o);
        // The super start cost all 5 gold.
        Assert.Equal(new[] { "0" }, Menu.Got(o, Money));

        // A skill is suggested at its next level's price: owned at level 0 (next 1500), 600 balls
        // afford only the three other skills.
        o = Menu.Run(Menu.Quiet(0, 600, ",\"shopProductLevel4\":0"), "wait 2", "get MainMenuManager.nbSkillsToBuy.text",
            "get MainMenuManager.selectedPotentialItem.editorName", "call MainMenuManager.OnCloseSingleConfirmBox_potentialItem", "wait 0.5",
            "get MainMenuManager.singleConfirmBoxDisplayed_potentialItem");
        // Three skills at 500 fit in 600 balls; skill 4's next level at 1500 does not, so the
        // magnet skill is not the one suggested.
        Assert.Contains("nbSkillsToBuy.text = 3", o);
        Assert.DoesNotContain("editorName = SkillMagnet", o);
        Assert.Contains("singleConfirmBoxDisplayed_potentialItem = False", o);
    }

    [Fact]
    public void AFreeBallsVideoCreditsAGoldenBallInEachCallForm()
    {
        // A free video is offered on the shop's first tab.
        string o = Menu.Run(Menu.Quiet(50, 0), "wait 1", "call MainMenuManager.OnShopButtonPressed", "get MainMenuManager.freeBallsVideoButton.0.interactable",
            "call MainMenuManager.OnGetFreeBall", "get MainMenuManager.moneyText.text", "call SocialManager.LoadVideoForFreeBalls null",
            "call SocialManager.LoadVideoForFreeBalls", "get " + Money);
        Assert.Contains("freeBallsVideoButton.0.interactable = True", o);
        // One video plays for each of the three calls: the button handler, LoadVideoForFreeBalls
        // with null, and LoadVideoForFreeBalls with no argument.
        Assert.Equal(3, o.Split("RewardedVideo: video played").Length - 1);
        Assert.Contains("moneyText.text = 51", o);
        // Each video adds 1 gold: 51 after the first, 53 after all three.
        Assert.Equal(new[] { "53" }, Menu.Got(o, Money));
    }

    [Fact]
    public void SocialButtonsSignInFirstThenShowShareAndAskForMoreGames()
    {
        string o = Menu.Run(Menu.Quiet(0, 0), "wait 1", "call MainMenuManager.OnLeaderboardsButtonPressed", "call MainMenuManager.OnConnectToGameCenterButton_Pressed",
            "get MainMenuManager.panelSocialShit.activeSelf", "call MainMenuManager.OnLeaderboardsButtonPressed", "call MainMenuManager.OnAchievementsButtonPressed",
            "get MainMenuManager.panelSocialShit.activeSelf", "call MainMenuManager.OnShareButtonPressed", "call MainMenuManager.OnMoreGamesPressed");
        // Signed out, the leaderboards button signs in instead of showing them.
        int signedIn = o.IndexOf("PlayGameServices: signed in"), shown = o.IndexOf("PlayGameServices: leaderboards shown");
        Assert.True(signedIn >= 0 && shown > signedIn, o);
        Assert.Contains("PlayGameServices: achievements shown", o);
        // The social panel is up after connecting and closed once the leaderboards and
        // achievements have been shown.
        Assert.Equal(new[] { "True", "False" }, Menu.Got(o, "MainMenuManager.panelSocialShit.activeSelf"));
        Assert.Contains("NativeShare: Je cours", o);
        // More games asks Playhaven for the moregames placement.
        Assert.Contains("Playhaven: content request _android__sansoucis_moregames", o);
    }

    [Fact]
    public void TheMapsGoldenBallsButtonOpensTheMenusShopOnThatTab()
    {
        // RunIn starts in the Map. The golden balls button loads MainMenu, which the 3 s wait
        // covers.
        string o = Menu.RunIn(Menu.Quiet(0, 0), "Map", "wait 1", "call MapGUIManager.OnBuyGoldenBallsPressed", "wait 3", "show",
            "get DataManager.ExternTabPanel", "get MainMenuManager.pressShop", "get MainMenuManager.tabs_panels.4.activeSelf", "get MainMenuManager.tabs_panels.0.activeSelf");
        Assert.Contains("scene MainMenu", o);
        // The tab request reads -1 after the menu has opened the shop on tab 4.
        Assert.Contains("ExternTabPanel = -1", o);
        Assert.Contains("pressShop = True", o);
        Assert.Contains("tabs_panels.4.activeSelf = True", o);
        Assert.Contains("tabs_panels.0.activeSelf = False", o);
    }
}
