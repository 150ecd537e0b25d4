/*
 * Drives the in-run objectives HUD: a fill bar per objective step, stars that fly in and spin as
 * each step is reached, a centre banner that slides in to announce the goal, and the Super Start
 * button. SetHudParameters must run first, because it stores the objective array that UpdateValue
 * and NewStepReached read. UpdateValue fills the bar of the next unreached step. NewStepReached
 * advances currentStep and moves the min/max bounds to the following step. In ladder mode most of
 * this is skipped: bounds, step counting and bar filling stay idle, and only the banner and pause
 * text are set.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ObjectivesHud : MonoBehaviour {

    // Actual value
    private float currentValue;

    private float min;
    private float max;

    // Objective
    public RectTransform hud;
    public Image[]      objectiveBarToFill;    // Must be in order because controlled by index
    public Image[]      stars;
    public Image[]      starsAnimated;
    public Image        objectiveIcon;
    public Sprite       starSpritenUnlocked;
    /// <summary>
    /// Turned on by SetHudParameters outside ladder mode and off once the third step is reached;
    /// while false, UpdateValue ignores new values.
    /// </summary>
    private bool        checkForUpdate;
    private Sprite      currentSprite;
    public Text[]       toReachText;
    public RectTransform blocMidObjective;
    public Text blocMidObjectiveText;
    public Image        blocMidObjectiveIcon;
    public Image        superStartButton;
    public Image        superStartButton2;
    public Button       superStartButtonComponent;
    public Text         superStartTextQty;
    public Text         superStartTextInstructions;

    // Tweens
    private LTDescr blocMidTween;

    // Data and locale manager
    private DataManager dataManager;
    private LocalizationManager localizationManager;
    public RectTransform glowImage;

    private ObjectiveData[] currentObjectives;
    /// <summary>
    /// -1 means no objective reached yet, so currentStep + 1 is the index of the bar and objective
    /// currently being worked toward.
    /// </summary>
    private int currentStep = -1;

    private bool IsLadderOn = false;

    // Prefs
    public LeanTweenType blocMidEaseType;

    public Text objectivesText_onPause;


    private PlayerDataManager playerDataManager;
    /// <summary>
    /// Set only by the banner tween's completion callback, about 2.75 s after SetHudParameters (2 s
    /// delay plus 0.75 s move).
    /// </summary>
    private bool canRunAfterObjectivesDisplayed;
    public RectTransform voidMiddlePos;

    public bool CanRunAfterObjectivesDisplayed()
    {
        return canRunAfterObjectivesDisplayed;
    }

    void Awake()
    {
        // Data and loader manager
        dataManager = DataManager.GetInstance();

        // Cached once here; later changes to the data manager's ladder flag are not seen by this
        // HUD.
        IsLadderOn = dataManager.LadderMode;

        localizationManager = dataManager.getLocalizationManager();

        // Animated stars stay hidden until NewStepReached enables the one for each step.
        for (int i = 0; i < starsAnimated.Length; i++)
        {
            starsAnimated[i].enabled = false;
        }

        // Outside ladder mode, the Super Start button is removed for the first level of the first
        // district.
        if (!IsLadderOn && dataManager.GetCurrentDistrictData().id == 0 && dataManager.GetCurrentLevelData().index == 0) 
		{
            superStartButtonComponent.gameObject.SetActive(false);
		}
    }

    public void DisableHudForLadderMode(LadderModeData data)
    {
        hud.gameObject.SetActive(false);
        // The -1 bounds are passed but not read; with IsLadderOn true, SetHudParameters sets only
        // the icon, banner and pause text.
        SetHudParameters(-1, -1, data.ladderLevelData.objectives);
    }

    public void HideSuperStartButton()
    {
        LeanTween.alpha(superStartButton.rectTransform, 0f, 0.4f);
        LeanTween.textAlpha(superStartTextQty.rectTransform, 0f, 0.4f);
        LeanTween.textAlpha(superStartTextInstructions.rectTransform, 0f, 0.4f);
        // Started by name and waits the same 0.4 s as the fades, so both buttons are deactivated
        // only after they become invisible.
        StartCoroutine("WaitAndDisableSuperStartButton");
    }

    IEnumerator WaitAndDisableSuperStartButton()
    {
        yield return new WaitForSeconds(0.4f);
        superStartButton.gameObject.SetActive(false);
        superStartButton2.gameObject.SetActive(false);
    }

    void Start()
    {

        // Actual value
        currentValue = 0;

        playerDataManager = dataManager.getPlayerDataManager();

        // Relies on Awake having already fetched dataManager, which Unity guarantees before Start.
        superStartTextQty.text = "x" + playerDataManager.playerData.nbSuperStarts;

		superStartButton.GetComponent<Button>().interactable = playerDataManager.playerData.nbSuperStarts > 0;
		superStartButton2.GetComponent<Button>().interactable = playerDataManager.playerData.nbSuperStarts > 0;
    }

    public void RefreshNbSuperStarts()
    {
        superStartTextQty.text = "x" + playerDataManager.playerData.nbSuperStarts;
    }

    public void OnStartRun()
    {
		// Only fades the banner and Super Start elements and blocks the button; unlike
		// HideSuperStartButton, nothing is deactivated.
		superStartButtonComponent.interactable = false;
        LeanTween.alpha(blocMidObjective, 0f, 0.4f);
        LeanTween.textAlpha(blocMidObjectiveText.rectTransform, 0f, 0.4f);
        LeanTween.alpha(blocMidObjectiveIcon.rectTransform, 0f, 0.4f);

        LeanTween.alpha(superStartButton.rectTransform, 0f, 0.4f);
        LeanTween.textAlpha(superStartTextQty.rectTransform, 0f, 0.4f);
        LeanTween.textAlpha(superStartTextInstructions.rectTransform, 0f, 0.4f);
    }

    public void SetHudParameters(float _min, float _max, ObjectiveData[] objectives)
    {
        if (!IsLadderOn)
        {
            // With currentStep at -1 the bounds become 0 and objectives[0].value, so the first bar
            // fills from zero toward the first goal.
            min = currentStep < 0 ? 0f : objectives[currentStep].value;
            max = objectives[currentStep + 1].value;
        }

        currentObjectives = objectives;

        currentSprite = objectives[0].assetRef.sprite;

        if (!IsLadderOn)
        {
            checkForUpdate = true;
        }

        objectiveIcon.sprite = currentSprite;

        if (!IsLadderOn)
        {
            for (int i = 0; i < toReachText.Length; i++)
            {
                // Needs at least as many objectives as toReachText entries.
                toReachText[i].text = "" + objectives[i].value;
            }
        }

        blocMidObjectiveIcon.sprite = objectives[0].assetRef.sprite;
        if (IsLadderOn)
        {
            blocMidObjectiveText.text = localizationManager.GetText("[OBJECTIVE-LADDER]");
        }
        else
        {
            blocMidObjectiveText.text = localizationManager.GetText(objectives[0].assetRef.name).Replace("%X%", "" + objectives[0].value);
        }

        // The banner waits 2 s, then moves to the origin over 0.75 s; its completion is what lets
        // CanRunAfterObjectivesDisplayed return true.
        blocMidTween = LeanTween.move(blocMidObjective, new Vector3(0f, 0f, 0f), 0.75f).setEase(blocMidEaseType).setDelay(2f).setOnComplete(WaitForEndOfMessageDisplay);

        if(!IsLadderOn)
        {
            // Outside ladder mode the pause text reads objectives 0 to 2, so at least three
            // objectives are required.
            objectivesText_onPause.text = localizationManager.GetText(objectives[0].assetRef.name).Replace("%X%", "" + objectives[0].value + " / " + objectives[1].value + " / " + objectives[2].value);
        }
        else
        {
            objectivesText_onPause.text = localizationManager.GetText("[OBJECTIVE-LADDER]");
        }
    }

    private void WaitForEndOfMessageDisplay()
    {
        canRunAfterObjectivesDisplayed = true;
    }
	
    /**
     *  Update the value
     */
	public void UpdateValue (float newValue)
    {

        // Make sure the value increment is necessary
        if (checkForUpdate)
        {
            // Set the new value
            currentValue = newValue;

            // Get the ratio
            float ratioObjMin = (currentValue - min) / max;
            // Example: with goals 100, 250 and 500 and min 0, max 100, a value of 50 gives 0.5 on
            // bar 0; after the first step, min 100 and max 150, so 175 gives 0.5 on bar 1.
            float ratioObjMAx = (currentValue) / currentObjectives[2].value;
        
            // Update objective
            if (objectiveBarToFill != null && objectiveBarToFill[(currentStep + 1)] != null)
            {
                objectiveBarToFill[(currentStep + 1)].fillAmount = ratioObjMin;
            }

        }
       
	}

    public void NewStepReached()
    {
        if(IsLadderOn)
        {
            return;
        }
        // Incremente the step
        currentStep++;
        
        // max here holds the span between the two goals, not the upper goal itself. After the last
        // step, currentStep + 1 equals the length, so the bounds are left unchanged.
        if ((currentStep + 1) < currentObjectives.Length)
        {
            // Set the new borne to use
            min = currentObjectives[currentStep].value;
            max = currentObjectives[(currentStep + 1)].value - min;
        }

        starsAnimated[currentStep].sprite = starSpritenUnlocked;

        Vector2 endingPosition = stars[currentStep].rectTransform.localPosition;
        // The animated star starts at the void middle position and flies over 1 s to the fixed
        // star's local position.
        starsAnimated[currentStep].rectTransform.localPosition = voidMiddlePos.localPosition;
        LeanTween.moveLocal(starsAnimated[currentStep].gameObject, endingPosition, 1f);

        starsAnimated[currentStep].enabled = true;

        LeanTween.rotateAround(stars[currentStep].rectTransform, stars[currentStep].rectTransform.forward, 360, 1f).setEase(LeanTweenType.easeOutSine);
        // Ping-pong with two loops scales up and back down once, ending at the original size.
        LeanTween.scale(stars[currentStep].rectTransform, new Vector3(2, 2, 2), 0.5f).setLoopPingPong().setLoopCount(2);
        LeanTween.scale(starsAnimated[currentStep].rectTransform, new Vector3(4, 4, 4), 0.5f).setLoopPingPong().setLoopCount(2);

        // Reaching the third step (index 2) stops further bar updates and forces its bar to full.
        if(currentStep == 2)
        {
            checkForUpdate = false;
            objectiveBarToFill[currentStep].fillAmount = 1;
        }
    }



    /**
     *  Modify the HUD look when stopping
     */
    public void StopDisplaying()
    {
        hud.gameObject.SetActive(false);
    }

    public void Display()
    {
        hud.gameObject.SetActive(true);
    }

}
