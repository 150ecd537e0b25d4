/*
 * Runs a timed trick zone. Init loads the gesture data, Activate starts the zone and picks a first
 * trick, and Update feeds gesture results until a match launches the next trick or recognition
 * stops. Each success plays animations and audio and adds a combo-scaled score, then the
 * WaitForNextTrick coroutine pauses recognition for one animation length before the next pick.
 * Tricks move between bottom, middle and top lists by body position; once a set share of the
 * zone's time has passed, the character's unique trick can come up, and completing it ends the
 * zone. Panels, screens and timers register themselves, and only the first of each is driven.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TricksManager : MonoBehaviour {

    private static TricksManager instance;

    /// <summary>
    /// Copied from the gesture recognition manager on every Update, active or not.
    /// </summary>
    public bool ChecksGesture { get { return _checksGesture; } }
    private bool _checksGesture = true;
    public bool IsActivated { get { return isActivated; } }

    /// <summary>
    /// Raised after each successful trick with the count of tricks done so far.
    /// </summary>
    public delegate void TricksUpdate(float value);
    public event TricksUpdate OnTricksUpdate;

    public void SetPanels(GameObject panel)
    {
        panels.Add(panel);
    }

    public void SetScreens(GameObject screen)
    {
        screens.Add(screen);
    }

    public void SetScreenTimer(GameObject screenTimer)
    {
        screenTimers.Add(screenTimer);
    }

    /// <summary>
    /// Drops the first screen so the next one in the list becomes the screen that is driven.
    /// </summary>
    private void ResetScreen()
    {
        screens.Remove(screens[0]);
    }

    /// <summary>
    /// The panel is reset before it leaves the list, so it doesn't keep showing a trick.
    /// </summary>
    private void ResetPanels()
    {
        GameObject tempPanel = panels[0];
        StopDisplayingNewTricksOnPanels();
        panels.Remove(tempPanel);
    }

    /// <summary>
    /// Deactivating blanks the timer's text before it is removed.
    /// </summary>
    private void ResetScreenTimer()
    {
        screenTimers[0].SendMessage("Deactivate");
        screenTimers.Remove(screenTimers[0]);
    }

    private GestureRecognitionManager gestureRecognitionManager;
    private TimeManager timeManager;
    private ScoreManager scoreManager;
    public ScoreGUIManager scoreGuiManager;

    public TextAsset gestureData;

    public float duration;
    // in seconds
    private float durationWithBonuses;

    public float trickDuration;
    //in seconds
    public float percentOfTimeForSpecialTrick;
    //in percentage

    private int totalNbTricksDone;
    /// <summary>
    /// Reset only when the ball bonus triggers, so successes carry over between zones until four
    /// build up.
    /// </summary>
    private int totalNbTricksDoneForBonus;
    public List<GameObject> panels;
    public List<GameObject> screens;
    public List<GameObject> screenTimers;
    public bool IsMatchGesture { get { return isMatchGesture; } }
    public TricksGUIManager tricksGUI;

    public TrickData[] botTricks;
    public TrickData[] botTricksFromPack;
    /// <summary>
    /// Selection only reads the total arrays; SetTricksFromPack builds them from the base and pack
    /// arrays.
    /// </summary>
    private TrickData[] totalBotTricks;

    public TrickData[] midTricks;
    public TrickData[] midTricksFromPack;
    private TrickData[] totalMidTricks;

    public TrickData[] topTricks;
    public TrickData[] topTricksFromPack;
    private TrickData[] totalTopTricks;


    public TrickTransitionData bot_mid;
    public TrickTransitionData mid_top;
    public TrickTransitionData mid_bot;
    public TrickTransitionData top_mid;
    private TrickData currentTrick;
    private TrickData oldTrick;

    private float startTime;
    private float currentTrickStartTime;
    private bool isActivated;
    private bool isWaitingNextTrick;

    private int totalScore;
    private int comboTricksValue;
    public int BASIC_SCORE = 5;

    private GREngine gestureRecognitionEngine;

    public QteGUIManager qteGUI;
    private AvatarController avatarController;

    //AUDIO
    public AudioSource mAudioSource;
    public AudioClip failAudioClip;
    public AudioClip successAudioClip;

    private PlayerDataManager playerDataManager;
    public PlayerData playerData;

    public ShopItemData tricksPackItem;
    private bool isMatchGesture;

    public ShopTimeItemData[] bonusTimeBonuses;

    private TutoTricksGUIManager tutoTricksManager;

    private AvatarRunBonusManager avatarRunBonusManager;

    public static TricksManager GetInstance() { return instance; }

    private void Awake()
    {
        instance = this;
    }

    void Start () {                
        timeManager = TimeManager.GetInstance();
        scoreManager = ScoreManager.GetInstance();
        gestureRecognitionManager = GestureRecognitionManager.GetInstance();
        avatarController = AvatarController.GetInstance();
        playerDataManager = PlayerDataManager.GetInstance();
        tutoTricksManager = TutoTricksGUIManager.GetInstance();
        avatarRunBonusManager = AvatarRunBonusManager.GetInstance();

        SetTricksFromPack();
        CalculateRealDuration();
    }


    /// <summary>
    /// With the pack owned, each total array is the base tricks followed by the pack tricks: 3
    /// bottom and 2 pack give 5, with the pack at indices 3 and 4. Without it, the totals are the
    /// base arrays themselves.
    /// </summary>
    private void SetTricksFromPack()
    {
        if (HasTricksPack())
        {
            totalBotTricks = new TrickData[botTricks.Length + botTricksFromPack.Length];
            System.Array.Copy(botTricks, totalBotTricks, botTricks.Length);
            System.Array.Copy(botTricksFromPack, 0, totalBotTricks, botTricks.Length, botTricksFromPack.Length);

            totalMidTricks = new TrickData[midTricks.Length + midTricksFromPack.Length];
            System.Array.Copy(midTricks, totalMidTricks, midTricks.Length);
            System.Array.Copy(midTricksFromPack, 0, totalMidTricks, midTricks.Length, midTricksFromPack.Length);

            totalTopTricks = new TrickData[topTricks.Length + topTricksFromPack.Length];
            System.Array.Copy(topTricks, totalTopTricks, topTricks.Length);
            System.Array.Copy(topTricksFromPack, 0, totalTopTricks, topTricks.Length, topTricksFromPack.Length);
        }
        else
        {
            totalBotTricks = botTricks;
            totalMidTricks = midTricks;
            totalTopTricks = topTricks;
        }
    }

    private bool HasTricksPack()
    {
        // A shop level above -1 marks the pack as bought.
        if (playerData.shopBuys.itemLevels[tricksPackItem.id] > -1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Adds the percentageValue of every owned time item, then applies the sum once: 60 s with 10
    /// and 15 owned gives 60 + 60*25/100 = 75 s.
    /// </summary>
    private float CalculateBaseDuration()
    {
        float totalTimePercent = 0f;

        foreach (ShopTimeItemData item in bonusTimeBonuses)
        {
            int level = playerDataManager.GetPlayerShopItemLevel(item.id);

            if (level > -1)
            {
                totalTimePercent = totalTimePercent + item.percentageValue;
            }
        }

        float bonusDuration = duration * totalTimePercent / 100f;

        return duration + bonusDuration;
    }

    private void CalculateRealDuration()
    {
        float baseDuration = CalculateBaseDuration();

        // The character's timeBonusTricks is a further percentage of the already boosted time: 75
        // s with 20 gives 90 s.
        durationWithBonuses =  (baseDuration + baseDuration * avatarController.GetCharacter().timeBonusTricks / 100f);

    }

    /// <summary>
    /// Launch the next trick and play the corresponding animation
    /// </summary>
    private void LaunchTrick(bool success)
    {
        // The previous trick's animator int is cleared to -1 before the new one is set, so when
        // both use the same parameter the new id wins.
        if (oldTrick != null)
        {
            avatarController.ChangeAnimStateInt(oldTrick.animStateName, -1);
            avatarController.ChangeBallAnimStateInt(oldTrick.animStateName, -1);
        }

        if (success)
        {
            // Clears any pending fail trigger so it can't fire after the success trigger.
            avatarController.ResetAnimStateTrigger("Tricks-Fail");
            avatarController.ResetAnimBallStateTrigger("Tricks-Fail");
            LaunchConfetti();
            mAudioSource.PlayOneShot(successAudioClip);
            tricksGUI.DisplayName( currentTrick);
        }

        avatarController.ChangeAnimStateTrigger((success) ? "Tricks-Succeed" : "Tricks-Fail");
        avatarController.ChangeAnimStateInt(currentTrick.animStateName, currentTrick.id);
        avatarController.ChangeAnimBallStateTrigger((success) ? "Tricks-Succeed" : "Tricks-Fail");
        avatarController.ChangeBallAnimStateInt(currentTrick.animStateName, currentTrick.id);

        oldTrick = currentTrick;
        if (success)
        {
            totalNbTricksDone++;
            totalNbTricksDoneForBonus++;
        }

        if (success && OnTricksUpdate != null)
        {
            OnTricksUpdate(totalNbTricksDone);
        }

        // Recognition stays paused until this coroutine picks the next trick or ends the zone.
        StartCoroutine(WaitForNextTrick(success));
    }

    private IEnumerator WaitForNextTrick(bool success)
    {
        StopDisplayingTuto();
        StopDisplayingNewTricksOnPanels();
        DisplayOnScreen(success);
        gestureRecognitionManager.Pause();
        isWaitingNextTrick = true;
        // Waits the length of the avatar's current layer-0 animator state.
        yield return new WaitForSeconds(avatarController.animPool.GetCurrentAnimatorStateInfo(0).length);
        StopDisplayingOnScreen();
        // After the unique trick, a second wait lets its animation play before the zone ends with
        // the perfect flag.
        if (CheckIfSpecialTrick())
        {
            yield return new WaitForSeconds(avatarController.animPool.GetCurrentAnimatorStateInfo(0).length);
            StopTricks(true);
        }
        else
        {
            // After a success the next trick follows from the current height; otherwise a bottom
            // trick is drawn.
            SetCurrentTrick(success);
            DisplayNewTricksOnPanels();
            // The trick timer restarts only once the next trick is shown, so the wait isn't
            // counted against it.
            currentTrickStartTime = timeManager.GetCurrentTime();
            isWaitingNextTrick = false;
        }
        gestureRecognitionManager.UnPause();
    }

    private bool CheckIfSpecialTrick()
    {
        return this.currentTrick.Equals(avatarController.GetCharacter().uniqueTrick);
    }

    private void LaunchConfetti()
    {
        // SendMessage calls the method of that name on any component of the panel object.
        if (panels[0] != null)
        {
            panels[0].SendMessage("LaunchConfetti");
        }
    }

    private void DisplayNewTricksOnPanels()
    {
        if (panels[0] != null)
        {
            panels[0].SendMessage("GetNewTrickToDisplay");
        }
        screenTimers[0].SendMessage("Activate");
    }

    private void StopDisplayingNewTricksOnPanels()
    {
        if (panels[0] != null)
        {
            panels[0].SendMessage("Reset");
        }
    }

    private void DisplayOnScreen(bool success)
    {
        if (success)
        {
            DisplaySuccessOnScreen();
        }
        else
        {
            DisplayFailureOnScreen();
        }
        screenTimers[0].SendMessage("Deactivate");
    }

    private void DisplaySuccessOnScreen()
    {
        screens[0].SendMessage("DisplayCheck");
    }

    private void DisplayFailureOnScreen()
    {
        screens[0].SendMessage("DisplayCross");
    }

    private void StopDisplayingOnScreen()
    {
        screens[0].SendMessage("Reset");
    }

    /// <summary>
    /// Goes negative once the trick overruns trickDuration: a 5 s trick started at 12 s reads 1 at
    /// 16 s.
    /// </summary>
    public float GetCurrentTrickTimeRemaining()
    {
        return trickDuration - (timeManager.GetCurrentTime() - currentTrickStartTime);
    }

    void Update () {
        if (isActivated)
        {
            // The QTE display gets the time elapsed since Activate.
            qteGUI.UpdateValue(timeManager.GetCurrentTime() - startTime);
            if (!isWaitingNextTrick)
            {
                if (gestureRecognitionManager.IsActivated)
                {
                    // An empty result means no gesture finished this frame; a name that doesn't
                    // match is ignored, apart from clearing the drawn particles.
                    string result = gestureRecognitionManager.ProcessGestureDetection();
                    if (result != string.Empty)
                    {
                        if (result.Equals(GetCurrentTrick().trickName))
                        {
                            isMatchGesture = true;
                            CalculateScore(result);
                            // The combo grows after scoring, so the first match in a row scores
                            // BASIC_SCORE times 1.
                            comboTricksValue++;
                            LaunchTrick(true);
                        }
                        gestureRecognitionManager.ClearParticles();
                    }
                }
                else
                {
                    // Recognition switching itself off ends the zone without the perfect flag.
                    StopTricks(false);
                }
            }
        }
        _checksGesture = gestureRecognitionManager.ChecksGesture;
    }

    /// <summary>
    /// Picks a trick on first access when none is set.
    /// </summary>
    public TrickData GetCurrentTrick()
    {
        if (currentTrick == null)
        {
            SetCurrentTrick(true);
        }
        return currentTrick;
    }

    public TrickData GetOldTrick()
    {
        return oldTrick;
    }

    /// <summary>
    /// totalScore is the running zone total, and each match adds BASIC_SCORE*(1+combo): with 5 the
    /// totals are 5, 15, 30. The unique trick doubles the whole total, and tricksGUI receives the
    /// total, not the increment.
    /// </summary>
    private void CalculateScore(string result)
    {
        totalScore += BASIC_SCORE * (1+ comboTricksValue);
        if (CheckIfSpecialTrick())
        {
            totalScore *= 2;
        }

        tricksGUI.AddScore(totalScore);
    }

    /// <summary>
    /// Banks the zone total into ScoreManager, then clears the GUI and the first panel, screen and
    /// timer. The ball bonus is granted once four successes have built up.
    /// </summary>
    private void StopTricks(bool perfect)
    {
        scoreManager.AddScore(totalScore);
        scoreGuiManager.UpdateScore(Vector3.zero);

        isActivated = false;
        gestureRecognitionManager.Deactivate();
        ResetPanels();
        ResetScreen();
        ResetScreenTimer();
        qteGUI.StopDisplaying();

        tricksGUI.StopDisplayScore();

        StopDisplayingTuto();

        if (totalNbTricksDoneForBonus >= 4)
        {
            ActivateBallBonus();
        }
    }

    private void ActivateBallBonus()
    {
        avatarRunBonusManager.ActivateNewRunBonus(1f, RunBonusType.BALL_MULTIPLY, false);
        // The bonus counter is cleared so the next bonus needs four more successes.
        totalNbTricksDoneForBonus = 0;
    }

    private void StopDisplayingTuto()
    {
        // Acts only the first time; setting and saving the flag makes later calls skip it.
        if (!playerData.hasMetTricksZone)
        {
            tutoTricksManager.StopDisplayTuto();
            playerData.hasMetTricksZone = true;
            playerDataManager.SaveIfHasMetTricksZone();
        }
    }

    /// <summary>
    /// Clears both tricks' animator ints and nulls them, so the next pick starts from the bottom
    /// list; Activate doesn't clear currentTrick itself, so without this the new zone follows on
    /// from the old trick's height.
    /// </summary>
    public void StopTricksAnimation()
    {
        if (oldTrick != null)
        {
            avatarController.ChangeAnimStateInt(oldTrick.animStateName, -1);
            avatarController.ChangeBallAnimStateInt(oldTrick.animStateName, -1);
        }

        if (currentTrick != null)
        {
            avatarController.ChangeAnimStateInt(currentTrick.animStateName, -1);
            avatarController.ChangeBallAnimStateInt(currentTrick.animStateName, -1);
        }

        currentTrick = null;
        oldTrick = null; 
    }

    /// <summary>
    /// Init is called by the ZoneTricks
    /// </summary>
    public void Init()
    {
        // Fetches the manager here as well in case Init runs before Start.
        if (gestureRecognitionManager == null)
        {
            gestureRecognitionManager = GestureRecognitionManager.GetInstance();
        }
        // The engine loaded here is what Activate hands to the recognition manager, so Init must
        // come first.
        gestureRecognitionEngine = gestureRecognitionManager.Load(gestureData.text);
    }

    /// <summary>
    /// Activation is called by the Avatar TrickState
    /// </summary>
    public void Activate()
    {
        isMatchGesture = false;
        _checksGesture = true;
        gestureRecognitionManager.Init(gestureRecognitionEngine);
        // Recognition runs for the boosted duration, and recognition ending is what stops the zone
        // in Update.
        gestureRecognitionManager.Activate(durationWithBonuses);
        // The zone's start time is set before the pick, which reads it for the special trick.
        startTime = timeManager.GetCurrentTime();
        SetCurrentTrick(true);
        currentTrickStartTime = timeManager.GetCurrentTime();
        // Combo and score restart for each zone.
        comboTricksValue = 0;
        totalScore = 0;
        isActivated = true;
        isWaitingNextTrick = false;
        DisplayNewTricksOnPanels();
        qteGUI.DisplayQteGui(durationWithBonuses);

        tricksGUI.StartDisplayScore();

        if (!playerData.hasMetTricksZone)
        {
            tutoTricksManager.DisplayTuto();
        }
    }

    /// <summary>
    /// Select a random trick, checking if needs meet the special trick : depending on new array of trick / time set for the special trick / if the trick is not alreay done
    /// </summary>
    private void SetCurrentTrick(bool followCurrentTrick)
    {
        if(followCurrentTrick)
        {
            currentTrick = GetRandomTrick();
        }
        else
        {
            currentTrick = GetRandomTrickFromList(totalBotTricks);
        }
    }

	public TrickData GetRandomTrick()
    {
        // First pick of a zone: a player who hasn't met the zone gets the bottom trick at index 1
        // every time; others get a random bottom trick.
        if (this.currentTrick == null)
        {
            if (!playerData.hasMetTricksZone)
            {
                return totalBotTricks[1];
            }
            return GetRandomTrickFromList(totalBotTricks);
        }

	    TrickData[] selectedArray = null;
        // FEET moves to mid. ABOVE_FEET goes to top when the unique trick is due or on a coin
        // flip, otherwise to bottom. ABOVE_SHOULDERS returns the unique trick when it is due,
        // otherwise a mid trick.
        switch (currentTrick.positionType)
        {
            case TrickPositionType.FEET:
                selectedArray = totalMidTricks;
                break;
            case TrickPositionType.ABOVE_FEET:
                if (isNeedingSpecialTrick() || (Random.value > 0.5f))
                {
                    selectedArray = totalTopTricks;
                }
                else
                {
                    selectedArray = totalBotTricks;
                }
                break;
            case TrickPositionType.ABOVE_SHOULDERS:
                if (isNeedingSpecialTrick())
                {
                    return avatarController.GetCharacter().uniqueTrick;
                }
                selectedArray = totalMidTricks;
                break;
        }

	    return GetRandomTrickFromList(selectedArray);
	}

    private bool isNeedingSpecialTrick()
    {
        // Due once the elapsed time reaches that percentage of the boosted duration and the
        // character has a unique trick: 90 s at 70 percent is due from 63 s.
        if((timeManager.GetCurrentTime()-startTime >= durationWithBonuses*percentOfTimeForSpecialTrick/100) && avatarController.GetCharacter().uniqueTrick!=null)
        {
            return true;
        }
        return false;
    }

    private void FailTrick()
    {
        mAudioSource.PlayOneShot(failAudioClip);
        LaunchTrick(false);
        DisplayFailureOnScreen();
        // The combo is reset so the next success scores from BASIC_SCORE again.
        comboTricksValue = 0;
    }

    public TrickData GetRandomTrickFromList(TrickData[] list)
    {
        // Int Random.Range excludes the max, so any index from 0 to Length-1 can come up; an empty
        // list throws on indexing.
        return list[Random.Range(0, list.Length)];
    }
}
