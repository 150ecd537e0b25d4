/*
 * Runs scripted commands (waits, swipes, clicks, keys, and gets, sets or calls on dotted field
 * paths) in the team bus scene through Menu.RunIn and asserts on the text output. Checks use
 * either Menu.Got's values for a key, compared in the order the gets ran, or plain searches of the
 * whole output, which also holds what a "show" command printed. Bus puts a one-second wait before
 * every script. Saves come from HostRun.NewSave or Menu.Save. A test that runs a second script on
 * the same save directory sees what the first one wrote to products.txt.
 */
using System;
using System.IO;
using Xunit;

/// <summary>The team bus (issue 7): browsing the squad, selecting, buying and healing characters, going back.</summary>
public class BusTests
{
    /// <summary>
    /// These key paths are read many times in each script, so the constants keep the get commands
    /// and the Menu.Got lookups in step.
    /// </summary>
    const string Pos = "BusMovementManager.currentIndexPosition", Rot = "BusMovementManager.currentRotationType", Money = "PlayerDataManager.playerData.currentMoney";

    /// <summary>
    /// Copies the commands one slot to the right, so Bus(save, "swipe up") sends {"wait 1", "swipe
    /// up"}. Every assertion therefore starts from a scene that has already had one second to run.
    /// </summary>
    static string Bus(string save, params string[] commands)
    {
        string[] all = new string[commands.Length + 1];
        all[0] = "wait 1";
        commands.CopyTo(all, 1);
        return Menu.RunIn(save, "Bus", all);
    }

    /// <summary>
    /// Builds the same "get key" command whose key is later passed to Menu.Got to read back the
    /// value.
    /// </summary>
    static string Get(string key) { return "get " + key; }

    [Fact]
    public void SwipesMoveBetweenRowsAndTurnOneStepAtATimeWithACooldownWhileTheLandscapeLoops()
    {
        // The five position reads come at the front after a swipe up, after two quick swipes down,
        // after a down and a left swipe, after a down and two right swipes 0.3 s apart, and at the
        // end after two swipes up 0.3 s apart with 1.2 s to settle.
        string output = Bus(HostRun.NewSave(), "swipe up", Get(Pos), "swipe down", "swipe down", Get(Pos), "wait 1.2",
            Get("BusMovementManager.transform.position"), Get("CharacterSelector.headRenderer.material.color.a"),
            "swipe down", "swipe left", Get(Pos), Get(Rot), "wait 0.3", "swipe down", "swipe right", "wait 0.3", "swipe right", Get(Pos), Get(Rot),
            "wait 1.2", Get("BusMovementManager.mCamera.localEulerAngles"), "swipe up", "wait 0.3", "swipe up", "wait 1.2", Get(Pos),
            Get("CharacterSelector.headRenderer.material.color.a"), "wait 3", Get("BusLandscapeScroller.landscapeA.transform.position.z"), Get("BusLandscapeScroller.landscapeB.transform.position.z"));
        // at the front nothing moves; two swipes within 0.2 s move once; the turn has its own cooldown
        Assert.Equal(new[] { "0", "1", "2", "2", "0" }, Menu.Got(output, Pos));
        // The turn after a left swipe reads RIGHT. The turn after two right swipes 0.3 s apart
        // reads LEFT.
        Assert.Equal(new[] { "RIGHT", "LEFT" }, Menu.Got(output, Rot));
        // The bus transform after it has settled 1.2 s at index 1.
        Assert.Contains("transform.position = (0.0, 1.5, 2.0)", output);
        // The selector head's alpha is 0 at index 1 and 1 back at the front.
        Assert.Equal(new[] { "0", "1" }, Menu.Got(output, "CharacterSelector.headRenderer.material.color.a"));
        // After the two turns have settled, the camera's local yaw is 270.
        Assert.Contains("localEulerAngles = (0.0, 270.0, 0.0)", output);
        // after 10 s both pieces have reached z = 180 (B in 5 s, A in 10 s), snapped back to -180 and run again
        foreach (string k in new[] { "A", "B" })
            Assert.InRange(float.Parse(Menu.Got(output, "BusLandscapeScroller.landscape" + k + ".transform.position.z")[0], System.Globalization.CultureInfo.InvariantCulture), -180f, 170f);
    }

    [Fact]
    public void TappingASeatBringsItsCharacterIntoViewWithItsPricesAndChangingViewDeselects()
    {
        // Defender 2's seat is clicked first, and its board is printed with "show". Defender 3's
        // seat is clicked to check the gold-only buttons. Striker 1's seat is clicked to check an
        // owned character. A swipe then changes the view.
        string output = Bus(HostRun.NewSave(), "click SeatDefender2", "wait 1.2", Get(Pos), Get(Rot), "show",
            Get("BusGUIManager.ballButton.interactable"), Get("BusGUIManager.goldButton.interactable"), Get("BusGUIManager.currentSelector.headRenderer.material.name"),
            "click SeatDefender3", Get("BusGUIManager.goldButtonOnly.gameObject.activeSelf"), Get("BusGUIManager.ballButton.gameObject.activeSelf"),
            "click SeatStriker1", "wait 1", Get(Pos), Get(Rot), Get("BusGUIManager.possessedBlock.activeSelf"), Get("BusGUIManager.currentSelector.headRenderer.material.name"),
            "swipe down", Get("BusGUIManager.possessedBlock.activeSelf"), Get("BusManager.currentSelector"));
        // Defender 2's seat moves the bus to index 1 with a RIGHT turn. Striker 1's seat moves it
        // back to 0 with a LEFT turn.
        Assert.Equal(new[] { "1", "0" }, Menu.Got(output, Pos));
        Assert.Equal(new[] { "RIGHT", "LEFT" }, Menu.Got(output, Rot));
        // These lines come from the "show" dump, not from gets.
        Assert.Contains("playerName_toBuy_SelectedText: 5. Defender 2", output);
        Assert.Contains("ballText: 1000", output);
        // On a new save the ball price is not payable and the gold price is.
        Assert.Contains("ballButton.interactable = False", output);
        Assert.Contains("goldButton.interactable = True", output);
        // A character not owned shows the locked material. Striker 1 shows its own material.
        Assert.Equal(new[] { "lockedMaterial", "Mat_Striker_1" }, Menu.Got(output, "BusGUIManager.currentSelector.headRenderer.material.name"));
        Assert.Contains("goldButtonOnly.gameObject.activeSelf = True", output);
        Assert.Contains("ballButton.gameObject.activeSelf = False", output);
        // The owned block is shown for Striker 1 and hidden once the swipe has cleared the
        // selection, which also makes currentSelector null.
        Assert.Equal(new[] { "True", "False" }, Menu.Got(output, "BusGUIManager.possessedBlock.activeSelf"));
        Assert.Contains("BusManager.currentSelector = null", output);
    }

    [Fact]
    public void BuyingAsksFirstIsAppliedOnlyWithTheShopOnAndDressesTheSeat()
    {
        // 50 gold and no balls: enough for Striker 2 but not for Defender 3.
        string save = Menu.Save("\"currentMoney\":50,\"currentBalls\":0");
        // The script runs in this order: fail to pay Defender 3, which opens the shop; a pack that
        // is not completed; close the shop; confirm Striker 2 with the test shop off; then confirm
        // it again with DataManager.ShopForTest on.
        string output = Bus(save, "click SeatDefender3", "click goldButtonOnly", "wait 0.5", Get("BusGUIManager.singleConfirmBoxText.text"),
            "click SingleConfirmOk", "wait 0.5", Get("MainMenuAndroid.currenMenuWindowType"), "click Pack1", "click CloseShop", "wait 0.5",
            Get("BusGUIManager.shopPanelDisplayed"), "click SeatStriker2", "wait 1", "click DetailsButtonToBuy", "wait 0.5", "show",
            "click goldButtonSelectPanel", "wait 0.5", Get("BusGUIManager.confirmBoxText.text"), "click ConfirmYes", "wait 0.5",
            Get("BusGUIManager.confirmBoxDisplayed"), Get(Money), "set DataManager.ShopForTest true", "click goldButtonSelectPanel", "wait 0.5", "click ConfirmYes",
            "wait 0.5", Get(Money), Get("MapGUIManager.moneyText.text"), Get("BusGUIManager.panelBuy.activeSelf"), Get("BusGUIManager.currentSelector.headRenderer.material.name"));
        Assert.Contains("singleConfirmBoxText.text = Pas assez d'or !", output);
        Assert.Contains("currenMenuWindowType = BUS_SHOP", output);
        // Pack1 reports this instead of completing a purchase.
        Assert.Contains("not completed", output);
        Assert.Contains("shopPanelDisplayed = False", output);
        Assert.Contains("cooldownQty: 60 min", output);
        Assert.Contains("confirmBoxText.text = Recruter Striker 2 ?", output);
        Assert.Contains("confirmBoxDisplayed = False", output);
        // The first confirm leaves 50. Only the one after ShopForTest is set takes 20, leaving 30.
        Assert.Equal(new[] { "50", "30" }, Menu.Got(output, Money));
        Assert.Contains("moneyText.text = 30", output);
        Assert.Contains("panelBuy.activeSelf = False", output);
        Assert.Contains("material.name = Mat_Striker_2", output);
        // Buying Striker 2 is written to the save as playerBought1.
        Assert.Contains("\"playerBought1\": true", File.ReadAllText(Path.Combine(save, "products.txt")));
        // a gold-only character is bought from its board too
        output = Bus(save, "click SeatStriker2", Get("BusGUIManager.possessedBlock.activeSelf"), Get("BusGUIManager.currentSelector.bodyRenderer.material.name"),
            "set PlayerDataManager.playerData.currentMoney 100", "click SeatDefender3", "wait 1", "click DetailsButtonToBuy", "wait 0.5", "click goldButtonOnlyOnSelect",
            "wait 0.5", Get("BusGUIManager.confirmBoxText.text"));
        // The second script reuses the save, so Striker 2 is now owned. With 100 gold, Defender
        // 3's select-panel button asks for confirmation.
        Assert.Contains("possessedBlock.activeSelf = True", output);
        Assert.Contains("confirmBoxText.text = Recruter Defender 3 ?", output);
        Assert.DoesNotContain("lockedMaterial", output);
    }

    [Fact]
    public void AHurtCharacterHealsForGoldAtItsPriceOrForAVideoUnderTenMinutesAndFreeBallsPay()
    {
        // Character 6 was hurt just now and character 0 was hurt 55 minutes ago. The dates are
        // stored as DateTime.ToBinary values.
        string save = Menu.Save("\"currentMoney\":20,\"player6Hurt\":true,\"player6HurtDate\":" + DateTime.Now.ToBinary() +
            ",\"player0Hurt\":true,\"player0HurtDate\":" + DateTime.Now.AddMinutes(-55).ToBinary());
        // The script runs in this order: Defender 1's recovery panel; its video, ball and gold
        // buttons with 20 gold; the refusal box and the shop it opens; gold set to 100 and the
        // gold button pressed twice; then Striker 1's panel, its video heal, and a free-balls
        // video.
        string output = Bus(save, "click SeatDefender1", "click DetailsButton", "wait 1", Get("BusGUIManager.timeLeft.text"),
            Get("BusGUIManager.recupGoldPanelText.text"), Get("BusGUIManager.recupBallsPanelText.text"), Get("BusGUIManager.recupVideoPanelTimeLeftText.text"),
            "click recupVideoBigButton", "click recupBallsBigButton", "click recupGoldBigButton", "wait 1", Get("BusGUIManager.singleConfirmBoxText.text"),
            "click SingleConfirmOk", "wait 1", "click CloseShop", "set PlayerDataManager.playerData.currentMoney 100", "click recupGoldBigButton", "wait 1",
            "click recupGoldBigButton", Get(Money), Get("BusGUIManager.panelRecup.activeSelf"),
            "click SeatStriker1", "wait 1", "click DetailsButton", "wait 1", Get("BusGUIManager.timeLeft.text"), Get("BusGUIManager.recupGoldPanelText.text"),
            Get("BusGUIManager.recupBallsPanelText.text"), "click recupVideoBigButton", "wait 1.5",
            Get("BusGUIManager.panelRecup.activeSelf"), Get(Money), "click FreeBallsVideo1", Get(Money), Get("MapGUIManager.moneyText.text"));
        // With nearly 60 minutes left the timer reads 0h 59min; Striker 1 has about 5 minutes left
        // and reads 0h 4min.
        Assert.Contains("timeLeft.text = 0h 59min 5", output);
        // under ten minutes the prices are still shown, for the time left
        Assert.Equal(new[] { "30", "3" }, Menu.Got(output, "BusGUIManager.recupGoldPanelText.text"));
        Assert.Equal(new[] { "3000", "300" }, Menu.Got(output, "BusGUIManager.recupBallsPanelText.text"));
        // The video becomes available at ten minutes left: 59 min 5x s minus 10 min reads 00:49.
        Assert.Contains("recupVideoPanelTimeLeftText.text = 00:49", output);
        Assert.Contains("singleConfirmBoxText.text = Pas assez d'or !", output);
        Assert.Contains("timeLeft.text = 0h 4min 5", output);
        // the gold heal is paid once; the video only plays under ten minutes, and then for the free ball
        Assert.Equal(new[] { "70", "70", "71" }, Menu.Got(output, Money));
        // The panel closes after the gold heal and after the video heal.
        Assert.Equal(new[] { "False", "False" }, Menu.Got(output, "BusGUIManager.panelRecup.activeSelf"));
        // Splitting on the marker gives three parts, so the video played exactly twice: once for
        // Striker 1's heal and once for the free ball. The click at 59 minutes plays none.
        Assert.Equal(3, output.Split("RewardedVideo: video played").Length);
        Assert.Contains("moneyText.text = 71", output);
        // Both heals are persisted, so each character is no longer hurt in the save.
        string products = File.ReadAllText(Path.Combine(save, "products.txt"));
        Assert.Contains("\"player6Hurt\": false", products);
        Assert.Contains("\"player0Hurt\": false", products);
    }

    [Fact]
    public void TheTeamButtonOpensTheBusAndEscapeOrHomeGoesBackToTheMenu()
    {
        // Starts in the main menu. The Team button is pressed twice. The first visit leaves by two
        // Escape presses: the first closes the details board and the second leaves the scene. The
        // second visit leaves by the Home button.
        string output = Menu.Run(HostRun.NewSave(), "wait 6", "call MainMenuManager.OnTeamButtonPressed", "wait 3", Get("Application.loadedLevelName"),
            "click SeatStriker1", "wait 1", "click DetailsButton", "wait 0.5", Get("MainMenuAndroid.currenMenuWindowType"), "key Escape", "wait 0.5",
            Get("BusGUIManager.playerBoardPanel.transform.localScale"), Get("MainMenuAndroid.currenMenuWindowType"), "key Escape", "wait 3",
            Get("Application.loadedLevelName"), "call MainMenuManager.OnTeamButtonPressed", "wait 3", "click HomeButton", "wait 3", Get("Application.loadedLevelName"));
        Assert.Equal(new[] { "Bus", "MainMenu", "MainMenu" }, Menu.Got(output, "Application.loadedLevelName"));
        // Escape from the details window moves the window state to BUS_BACK.
        Assert.Equal(new[] { "BUS_DETAILS", "BUS_BACK" }, Menu.Got(output, "MainMenuAndroid.currenMenuWindowType"));
        // The closed player board is scaled to zero rather than deactivated.
        Assert.Contains("localScale = (0.0, 0.0, 0.0)", output);
    }
}
