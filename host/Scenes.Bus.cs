// The Bus scene: the team bus where the squad sits.
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The team bus: BusGUIManager (its top bar a MapGUIManager, its buttons joined as in the inspector),
    /// BusMovementManager with one BusCheckpointData per row, BusManager, a seat (CharacterSelector with
    /// CharacterBusSlotData) per character of the squad, row by busIndex, strikers and midfielders on the
    /// left, defenders and keepers on the right; BusLandscapeScroller, the Android back key, the in-app purchases.
    /// </summary>
    static void Bus()
    {
        New("MainMenuAndroid", typeof(MainMenuAndroid));
        New("InAppManager", typeof(InAppManager));
        New("Landscape", typeof(BusLandscapeScroller));
        // The top bar is built before BusGUI so it can be handed to g.topHud; its two free-balls
        // video buttons sit under it.
        MapGUIManager hud = Add<MapGUIManager>("TopHud");
        hud.freeBallsVideoButton = new[] { Add<Button>("FreeBallsVideo1", hud.transform), Add<Button>("FreeBallsVideo2", hud.transform) };
        BusGUIManager g = Add<BusGUIManager>("BusGUI");
        Transform r = g.transform;
        g.topHud = hud;
        g.localeTexts = Labels(r, "[MENU-TEAM]");
        // Only the ShopBallsPackData entries of the shop list, in list order; further down each
        // gets a Pack button passing its index.
        g.shopPacksData = DataManager.GetInstance().shopItems.OfType<ShopBallsPackData>().ToArray();
        // Icons skill_icon_0 to skill_icon_3 and gps_icon_0 to gps_icon_3, one array slot each.
        g.skillIcons = Enumerable.Range(0, 4).Select(i => Resources.Load<Sprite>("skill_icon_" + i)).ToArray();
        g.gpsIcons = Enumerable.Range(0, 4).Select(i => Resources.Load<Sprite>("gps_icon_" + i)).ToArray();
        g.possessedBlock = New("possessedBlock", r);
        g.quickBuyBlock = New("quickBuyBlock", r);
        g.playerName_possessed_SelectedText = Add<Text>("playerName_possessed_SelectedText", g.possessedBlock.transform);
        g.playerName_toBuy_SelectedText = Add<Text>("playerName_toBuy_SelectedText", g.quickBuyBlock.transform);
        g.ballText = Add<Text>("ballText", g.quickBuyBlock.transform);
        g.goldText = Add<Text>("goldText", g.quickBuyBlock.transform);
        // Both blocks are hidden only after their texts are created under them, so they start off.
        g.possessedBlock.SetActive(false);
        g.quickBuyBlock.SetActive(false);
        g.playerBoardPanel = New("playerBoardPanel", r);
        // The player board starts at scale zero rather than inactive, and its buy and recup panels
        // are created under it.
        g.playerBoardPanel.transform.localScale = Vector3.zero;
        Transform buy = (g.panelBuy = New("panelBuy", g.playerBoardPanel.transform)).transform;
        Transform recup = (g.panelRecup = New("panelRecup", g.playerBoardPanel.transform)).transform;
        // Ball buttons take the low-currency handler and gold buttons the high one, in the
        // quick-buy block and the buy panel alike.
        UnityAction low = g.OnPressBuyWithLowCurrency, high = g.OnPressBuyWithHighCurrency;
        g.ballButton = Tap("ballButton", g.quickBuyBlock.transform, low);
        g.goldButton = Tap("goldButton", g.quickBuyBlock.transform, high);
        g.goldButtonOnly = Tap("goldButtonOnly", g.quickBuyBlock.transform, high);
        g.ballsButton = Tap("ballsButton", buy, low);
        g.goldButtonSelectPanel = Tap("goldButtonSelectPanel", buy, high);
        g.goldButtonOnlyOnSelect = Tap("goldButtonOnlyOnSelect", buy, high);
        // The recup buttons pass true for gold and false for balls to OnRetriveCharacter; only
        // their GameObjects are kept.
        g.recupGoldPanel = Tap("recupGoldPanel", recup, () => g.OnRetriveCharacter(true)).gameObject;
        g.recupGoldBigButton = Tap("recupGoldBigButton", recup, () => g.OnRetriveCharacter(true)).gameObject;
        g.recupBallsPanel = Tap("recupBallsPanel", recup, () => g.OnRetriveCharacter(false)).gameObject;
        g.recupBallsBigButton = Tap("recupBallsBigButton", recup, () => g.OnRetriveCharacter(false)).gameObject;
        g.recupVideoPanel = Tap("recupVideoPanel", recup, g.OnWatchVideo).gameObject;
        g.recupVideoBigButton = Tap("recupVideoBigButton", recup, g.OnWatchVideo).gameObject;
        Tap("DetailsButton", g.possessedBlock.transform, g.OnDetailsButtonPressed);
        Tap("DetailsButtonToBuy", g.quickBuyBlock.transform, g.OnDetailsButtonPressed);
        Tap("ClosePlayerBoard", g.playerBoardPanel.transform, g.OnClosePlayerBoard);
        Tap("ConfirmYes", r, g.OnConfirmDialogBox);
        Tap("ConfirmNo", r, g.OnCloseConfirmBox);
        Tap("SingleConfirmOk", r, g.OnCloseSingleConfirmBox);
        Tap("BuyGoldenBalls", r, g.OnBuyGoldenBallsPressed);
        Tap("CloseShop", r, g.OnCloseShopPanel);
        Tap("HomeButton", hud.transform, hud.OnPressHomeButton);
        // The video buttons were made before g existed, so their listener is added here rather
        // than through Tap.
        foreach (Button b in hud.freeBallsVideoButton) b.onClick.AddListener(g.OnGetFreeBall);
        // k copies i so each lambda keeps its own index: with three packs, Pack0 to Pack2 call
        // OnBuyPack_Pressed(0) to (2), where capturing i would pass 3 to all of them.
        for (int i = 0; i < g.shopPacksData.Length; i++) { int k = i; Tap("Pack" + i, r, () => g.OnBuyPack_Pressed(k)); }

        BusMovementManager move = Add<BusMovementManager>("BusRig");
        // Yaw angles for the right and left turns, about the y axis.
        move.rightEulerAngles = new Vector3(0, 90, 0);
        move.leftEulerAngles = new Vector3(0, -90, 0);
        CharacterData[] squad = CharacterCollectionManager.GetInstance().characterGlobalCollection.ToArray();
        // One checkpoint per row from 0 to the highest busIndex, empty rows included, 2 units
        // apart along z at height 1.5: a highest index of 3 gives four at z 0, 2, 4 and 6. An
        // empty squad makes Max throw.
        move.checkpoints = Enumerable.Range(0, squad.Max(c => c.busIndex) + 1).Select(i =>
        {
            BusCheckpointData p = Add<BusCheckpointData>("Checkpoint" + i);
            p.transform.position = new Vector3(0, 1.5f, 2 * i);
            return p;
        }).ToArray();
        Add<BusManager>("BusManager");
        foreach (CharacterData c in squad)
        {
            bool left = c.playerType == PlayerType.ATTACK || c.playerType == PlayerType.MIDDLE;
            // CharacterBusSlotData and CharacterSelector come on one object, so busSlot is read
            // from the seat itself.
            CharacterSelector s = New("Seat" + c.name, typeof(CharacterBusSlotData), typeof(CharacterSelector)).GetComponent<CharacterSelector>();
            s.busSlot = s.GetComponent<CharacterBusSlotData>();
            s.busSlot.characterData = c;
            // busIndex picks the row's checkpoint, which exists for every index up to the highest.
            s.busSlot.checkpoint = move.checkpoints[c.busIndex];
            s.busSlot.rotateType = left ? BusRotationType.LEFT : BusRotationType.RIGHT;
            // pos is 1 on the left side and 0 on the right.
            s.busSlot.pos = left ? 1 : 0;
            // Offset from the checkpoint: x -1 on the left or +1 on the right, 0.5 lower, and z 0
            // for ATTACK and DEFENSE but 0.8 for the rest; a MIDDLE at busIndex 2, checkpoint (0,
            // 1.5, 4), sits at (-1, 1, 4.8).
            s.transform.position = s.busSlot.checkpoint.transform.position + new Vector3(left ? -1 : 1, -0.5f, c.playerType == PlayerType.ATTACK || c.playerType == PlayerType.DEFENSE ? 0 : 0.8f);
            // Head and body renderers are children of the seat.
            s.headRenderer = Add<MeshRenderer>("Head", s.transform);
            s.bodyRenderer = Add<MeshRenderer>("Body", s.transform);
        }
        // Join runs last, once every button and seat exists.
        Join();
    }
}
