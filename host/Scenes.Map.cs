// The Map scene.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // Where each district's levels lie along the map's y axis (MapMovementManager's district bands).
    static readonly float[] mapBands = { 0, 11.5f, 15.5f, 28.5f, 35, 50, 65 };

    /// <summary>
    /// The story map: a DistrictNodeGUI per district of DataManager.districts with a LevelNodeGUI
    /// (and its collider) per level, laid out up the map; the map's drag collider, the camera that
    /// follows the scroll target, the top bar, the level's confirm box, the character board with
    /// its slots, the packs panel, the Android back key and the in-app purchases.
    /// </summary>
    static void Map()
    {
        DataManager data = DataManager.GetInstance();
        MapManager map = Add<MapManager>("Map");
        map.stars = Many<Image>("Star", map.transform, 3);
        map.numericObjectives = Many<Text>("Objective", map.transform, 3);
        map.districts = data.districts.Select((d, i) =>
        {
            DistrictNodeGUI node = Add<DistrictNodeGUI>("District" + d.id);
            node.district = d;
            node.levels = d.levels.Select((l, j) =>
            {
                LevelNodeGUI level = Add<LevelNodeGUI>("Level" + d.id + "-" + j, node.transform);
                level.transform.position = new Vector3(j % 2 == 0 ? -2 : 2, Mathf.Lerp(mapBands[i], mapBands[i + 1], (j + 0.5f) / d.levels.Length), 0);
                level.gameObject.AddComponent<BoxCollider>();
                level.stars = Enumerable.Range(0, 3).Select(s => New("Star" + s, level.transform)).ToArray();
                foreach (GameObject s in level.stars) s.SetActive(false);
                return level;
            }).ToArray();
            return node;
        }).ToArray();

        MapMovementManager movement = Add<MapMovementManager>("MapMovement");
        movement.target = New("CameraTarget").transform;
        movement.targetLimits = new Vector3(0, map.districts.Last().levels.Last().transform.position.y, 0);
        movement.mCollider = New("MapBackground", typeof(BoxCollider));
        movement.mCollider.transform.position = new Vector3(0, 30, 1);
        movement.mCollider.GetComponent<BoxCollider>().size = new Vector3(40, 100, 0.1f);
        CameraMap cam = New("MapCamera", typeof(Camera), typeof(LevelAttributes), typeof(CameraMap)).GetComponent<CameraMap>();
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -cam.distance);
        cam.target = movement.target;
        cam.GetComponent<LevelAttributes>().bounds = new Rect(-10, -10, 20, 90);

        MapGUIManager gui = Add<MapGUIManager>("MapGUI");
        gui.freeBallsVideoButton = new[] { Add<Button>("FreeBallsVideo1", gui.transform), Add<Button>("FreeBallsVideo2", gui.transform) };
        Tap("Home", gui.transform, gui.OnPressHomeButton);
        New("MainMenuAndroid", typeof(MainMenuAndroid));
        New("InAppManager", typeof(InAppManager));

        PlayerSelectionManager board = Add<PlayerSelectionManager>("PlayerSelection");
        // The level's confirm box: play, choose a character, close.
        map.confirmLevelBox = (RectTransform)New("ConfirmLevelBox", map.transform).transform;
        board.playButton = Tap("Play", map.confirmLevelBox, board.OnPressPlayButton);
        board.selectPlayersButton = Tap("ChoosePlayer", map.confirmLevelBox, board.OnDisplayPlayerSelectionBoard);
        Tap("CloseLevel", map.confirmLevelBox, map.OnCloseConfirmBox);
        // The character board, its slots and the character's panels: buy (gold or balls), select
        // for the run, or heal (video, gold, balls). Boxes and panels start closed (scale zero).
        Transform b = (board.playerBoardPanel = New("PlayerBoard", board.transform)).transform;
        board.playerTypes = new[] { PlayerType.ATTACK, PlayerType.MIDDLE, PlayerType.DEFENSE, PlayerType.GOAL_KEEPER };
        board.playersGUI = ChoiceSlots(b);
        foreach (PlayerSelectChoiceGUI slot in board.playersGUI)
            slot.button = Tap(slot.name, null, slot.OnPressOnPlayer, slot.gameObject);
        board.skillIcons = Enumerable.Range(0, 4).Select(i => (Sprite)Resources.Placeholder(typeof(Sprite), "skill" + i)).ToArray();
        board.gpsIcons = Enumerable.Range(0, 4).Select(i => (Sprite)Resources.Placeholder(typeof(Sprite), "gps" + i)).ToArray();
        board.characterSelectedColor = Color.white;
        board.noCharacterSelectedColor = Color.grey;
        board.plainColorForBlackBg = new Color(0, 0, 0, 0.8f);
        Tap("CloseBoard", b, board.OnClosePlayerBoard);
        Tap("Shop", b, board.OnBuyGoldenBallsPressed);
        Tap("RotateLeft", b, () => board.OnStartRotateCharacterBody(-1));
        Tap("RotateStop", b, board.OnStopRotateCharacterBody);
        Transform p = (board.panelBuy = New("PanelBuy", b)).transform;
        board.ballsButton = Tap("BuyBalls", p, board.OnPressBuyWithLowCurrency);
        board.goldButton = Tap("BuyGold", p, board.OnPressBuyWithHighCurrency);
        board.goldButtonOnly = Tap("BuyGoldOnly", p, board.OnPressBuyWithHighCurrency);
        Tap("SelectForRun", (board.panelSelect = New("PanelSelect", b)).transform, board.OnSelectPlayerForRun);
        p = (board.panelRecup = New("PanelRecup", b)).transform;
        board.recupVideoPanel = Tap("RecupVideo", p, board.OnWatchVideo).gameObject;
        board.recupVideoBigButton = Tap("RecupVideoBig", p, board.OnWatchVideo).gameObject;
        board.recupGoldPanel = Tap("RecupGold", p, () => board.OnRetriveCharacter(true)).gameObject;
        board.recupGoldBigButton = Tap("RecupGoldBig", p, () => board.OnRetriveCharacter(true)).gameObject;
        board.recupBallsPanel = Tap("RecupBalls", p, () => board.OnRetriveCharacter(false)).gameObject;
        board.recupBallsBigButton = Tap("RecupBallsBig", p, () => board.OnRetriveCharacter(false)).gameObject;
        p = (board.confirmBoxGameObject = New("ConfirmBox", board.transform)).transform;
        Tap("ConfirmYes", p, board.OnConfirmDialogBox);
        Tap("ConfirmNo", p, board.OnCloseConfirmBox);
        Tap("SingleConfirmOk", (board.singleConfirmBoxGameObject = New("SingleConfirmBox", board.transform)).transform, board.OnCloseSingleConfirmBox);
        // The packs panel: a ShopItemGUI per balls pack, bought through InAppManager.
        board.shopPacksData = data.shopItems.OfType<ShopBallsPackData>().ToArray();
        board.shopPanelBoxGameObject = ShopTab("ShopPanel", board.transform, board.shopPacksData);
        ShopItemGUI[] packs = board.shopPanelBoxGameObject.GetComponentsInChildren<ShopItemGUI>();
        for (int i = 0; i < packs.Length; i++) { int k = i; packs[i].buyButton = Tap("Buy" + i, packs[i].transform, () => board.OnBuyPack_Pressed(k)); }
        Tap("CloseShop", board.shopPanelBoxGameObject.transform, board.OnCloseShopPanel);
        foreach (GameObject box in new[] { board.shopPanelBoxGameObject, board.playerBoardPanel, board.confirmBoxGameObject, board.singleConfirmBoxGameObject })
            box.transform.localScale = Vector3.zero;
        Join();
    }

    /// <summary>A button that calls that method when clicked (on a new object, or on the one given).</summary>
    static Button Tap(string name, Transform parent, UnityEngine.Events.UnityAction onClick, GameObject on = null)
    {
        Button button = on != null ? on.AddComponent<Button>() : Add<Button>(name, parent);
        button.onClick.AddListener(onClick);
        return button;
    }
}
