// The Runner scene: the run of a story level (the level DataManager holds).
using System.Linq;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The run: the managers the avatar reads in Awake first (distance, score, gestures, QTE, tricks),
    /// the HUD, the camera rig, the avatar root with its controllers, the level builder (LDChecker
    /// with its "LD" and "Obstacles" pools) and the "PickUpFXs" pool of the HUD's ball effects.
    /// </summary>
    static void Runner()
    {
        DataManager data = DataManager.GetInstance();
        PlayerData player = data.getPlayerDataManager().playerData;
        // These exist before the avatar object is created further down.
        New("Managers", typeof(DistanceManager), typeof(ScoreManager));
        New("Gestures", typeof(GestureRecognitionManager), typeof(TouchPad));

        // End-of-level celebration and tricks zones (their own issues finish them).
        QteManager qte = Add<QteManager>("QteManager");
        // Every QteData under Data/Qte.
        qte.qteData = Resources.LoadAll<QteData>("Data/Qte");
        // First throws if no shop item has this editorName, so the shop data must hold
        // PackCelebrations, PackTricks and SuperStart.
        qte.qtePackItem = data.shopItems.First(i => i.editorName == "PackCelebrations");
        qte.playerData = player;
        TricksManager tricks = Add<TricksManager>("TricksManager");
        tricks.tricksPackItem = data.shopItems.First(i => i.editorName == "PackTricks");
        tricks.playerData = player;
        // QteGUIManager and QteCelebrationResult share one object; its qteGUI child carries the
        // Animator.
        QteGUIManager qteGui = New("QteGUI", typeof(QteGUIManager), typeof(QteCelebrationResult)).GetComponent<QteGUIManager>();
        // The sign's panel, shown when the sign starts: its Animator plays the current sign's clip.
        qteGui.qteGUI = (RectTransform)New("qteGUI", qteGui.transform, typeof(Animator), typeof(QteAnimationManager)).transform;
        New("TricksGUI", typeof(TricksGUIManager), typeof(TutoTricksGUIManager));
        AvatarControllerSG sg = Add<AvatarControllerSG>("AvatarSG");
        // The four role controllers sit on the same object as AvatarControllerSG.
        foreach (System.Type t in new[] { typeof(AvatarDefenderControllerSG), typeof(AvatarMiddleControllerSG), typeof(AvatarStrikerControllerSG), typeof(AvatarGoalKeeperControllerSG) })
            sg.gameObject.AddComponent(t);

        // HUD.
        Transform hud = New("HUD").transform;
        ScoreGUIManager score = Add<ScoreGUIManager>("ScoreGUI", hud);
        ObjectivesHud objectives = Add<ObjectivesHud>("ObjectivesHud", hud);
        // Three of each, named Bar0 to Bar2, Star0 to Star2 and so on, with the same index across
        // the arrays.
        objectives.objectiveBarToFill = Many<Image>("Bar", objectives.transform, 3);
        objectives.stars = Many<Image>("Star", objectives.transform, 3);
        objectives.starsAnimated = Many<Image>("StarAnimated", objectives.transform, 3);
        objectives.toReachText = Many<Text>("ToReach", objectives.transform, 3);
        objectives.superStartButton = New("SuperStart", objectives.transform, typeof(Image), typeof(Button)).GetComponent<Image>();
        objectives.superStartButton2 = New("SuperStart2", objectives.transform, typeof(Image), typeof(Button)).GetComponent<Image>();
        // Only the first SuperStart's Button is kept; SuperStart2's Button is created but not
        // stored here.
        objectives.superStartButtonComponent = objectives.superStartButton.GetComponent<Button>();
        // Each HUD manager gets its own child of HUD named by its type, as TimerGUIManager; the
        // hidden panels at the end find them again by type.
        foreach (System.Type t in new[] { typeof(BonusGUIManager), typeof(BonusRunGUIManager), typeof(TimerGUIManager), typeof(TutoGUIManager),
            typeof(AwaitingTouchGUI), typeof(GameOverGUIManager), typeof(ArbitreTrigger), typeof(PhotoFlashTrigger) })
            New(t.Name, hud, t);

        // Camera rig: follow, ending view, then the shaken camera.
        RunnerSmoothFollow follow = Add<RunnerSmoothFollow>("CameraRig");
        Transform view = New("View", follow.transform, typeof(CameraEndingView)).transform;
        GameObject cam = New("Main Camera", view, typeof(Camera), typeof(CameraShake));
        // The tag lets Camera.main find this camera.
        cam.tag = "MainCamera";

        // The avatar root: RunnerController moves it; the character model is put under it.
        GameObject avatar = New("Avatar", typeof(RunnerController), typeof(AvatarController), typeof(AvatarJumps), typeof(AvatarSlides),
            typeof(AvatarBonusManager), typeof(AvatarPowerUpManager), typeof(AvatarRunBonusManager), typeof(AvatarObjectivesManager),
            typeof(AvatarSpecialGamePlayManager));
        New("Shadow", avatar.transform, typeof(CharacterShadow));
        // Every follow target, run, dead, carton and end of level alike, is the avatar root.
        follow.target = follow.targetOnRun = follow.targetOnDead = follow.targetOnCarton = follow.targetOnEndOfLevel = avatar.transform;
        RunnerController runner = avatar.GetComponent<RunnerController>();
        // LayerMask.GetMask combines the named layers into one bit mask.
        runner.layerMask = LayerMask.GetMask("Default", "Obstacle");
        // Two clips, switch_lane0 and switch_lane1.
        runner.switchLaneSounds = Clips("switch_lane", 2);
        runner.superStartBonus = Resources.Load<BonusData>("Data/PowerUps/SuperStart");
        AvatarController controller = avatar.GetComponent<AvatarController>();
        controller.obstacleLayer = LayerMask.GetMask("Obstacle");
        controller.obstacleFaultLayer = LayerMask.GetMask("ObstacleFault");
        controller.photographLayer = LayerMask.GetMask("Photograph");
        controller.genericHurAudioClips = Clips("hurt", 2);
        avatar.GetComponent<AvatarSlides>().slideSounds = Clips("slide", 2);
        avatar.GetComponent<AvatarRunBonusManager>().shopItem_superStart = data.shopItems.First(i => i.editorName == "SuperStart");
        AvatarSpecialGamePlayManager special = avatar.GetComponent<AvatarSpecialGamePlayManager>();
        // One entry per BonusType; a missing one throws in First.
        special.data1 = data.specialGamePlays.First(s => s.type == BonusType.TACLE_PHASE);
        special.data2 = data.specialGamePlays.First(s => s.type == BonusType.DRIBBLE_PHASE);
        special.data3 = data.specialGamePlays.First(s => s.type == BonusType.SHOOT_PHASE);
        special.data4 = data.specialGamePlays.First(s => s.type == BonusType.GOAL_KEEPER_PHASE);
        New("Achievements", typeof(AchievementManager));

        // The level builder and its pools (instances stay at the scene's root, so a pattern's root
        // is its section).
        LDChecker ld = Add<LDChecker>("LDChecker");
        ld.dynamicLoading = true;
        ld.avatar = avatar.transform;
        // The LD and Obstacles pools are children of the LDChecker.
        ld.mPoolLD = Pool("LD", ld.transform);
        ld.mPoolObstacles = Pool("Obstacles", ld.transform);
        // This pool sits at the scene root and, with dontReparent false, keeps its spawned effects
        // under itself, unlike the two level pools.
        SpawnPool fxs = Pool("PickUpFXs", null);
        fxs.dontReparent = false;
        foreach (string fx in new[] { "[FX]-BallCatch-2D", "[FX]-BallCatchGold-2D" })
        {
            // Each effect prefab is a bare named object passed to Engine.MakeAsset and registered
            // as a PrefabPool of this pool.
            GameObject prefab = new GameObject(fx);
            Engine.MakeAsset(prefab);
            fxs.perPrefabPoolOptions.Add(new PrefabPool(prefab.transform));
        }
        // The score HUD takes its ball effects from this pool.
        score.ballsPool = fxs;
        // These fill the tricks, game-over screens and special phases before Join, using the
        // managers, score HUD and camera made above.
        Tricks(tricks);
        GameOverScreens();
        SpecialGamePlays(sg, score, cam.GetComponent<Camera>());
        Join();
        // Panels the inspector left hidden.
        TutoGUIManager tuto = hud.GetComponentInChildren<TutoGUIManager>();
        GameOverGUIManager gameOver = hud.GetComponentInChildren<GameOverGUIManager>();
        foreach (GameObject panel in new[] { score.pausePanel, score.blackBG, score.rouletteBloc_follow, tuto.tutoGUI, tuto.textBackground, tuto.arrow,
            gameOver.gameOverPanel, gameOver.confirmFacebookPopUp, hud.GetComponentInChildren<ArbitreTrigger>().cartonBlock })
            panel.SetActive(false);
    }

    static T[] Many<T>(string prefix, Transform parent, int n) where T : Component
    {
        // n children named prefix0 to prefix(n-1): Many<Image>("Star", parent, 3) gives Star0,
        // Star1 and Star2.
        return Enumerable.Range(0, n).Select(i => Add<T>(prefix + i, parent)).ToArray();
    }

    static AudioClip[] Clips(string name, int n)
    {
        // Clips with names only and no sample data: Clips("hurt", 2) gives hurt0 and hurt1.
        return Enumerable.Range(0, n).Select(i => new AudioClip { name = name + i }).ToArray();
    }

    static SpawnPool Pool(string name, Transform parent)
    {
        SpawnPool pool = Add<SpawnPool>(name, parent);
        // The pool name is its object's name; dontReparent defaults to true, which the PickUpFXs
        // pool overrides.
        pool.poolName = name;
        pool.dontReparent = true;
        return pool;
    }
}
