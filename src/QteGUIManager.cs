using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Shows the countdown bar and timer text for a timed challenge. Its opening and closing animations
/// are handed to TimerGUIManager.
/// </summary>
public class QteGUIManager : MonoBehaviour 
{
    // GameObject of the gui
    public RectTransform qteGUI;



    // Actual value
    private float currentValue;

	// Check if an update is necessary
	private bool checkForUpdate;

    private float maxTime;

    // Components references
    public UnityEngine.UI.Image floatingImage;
    public UnityEngine.UI.Image fillBackground;
    public Text QTETimerText;
    public Image background;

    public RectTransform floatingImageSourcePos;

    // Tweens
    private LTDescr quickScaleFloatingImage;
    private LTDescr quickScaleBGImage; 

    void Awake()
    {
        qteGUI.gameObject.SetActive(false);
    }

	void Start () 
    {
        fillBackground.enabled = false;
        background.enabled = false;

		timerGUIManager = TimerGUIManager.GetInstance ();
	}

    private TimerGUIManager timerGUIManager;

    /**
     *  Display the QTE gui
     */
    public void DisplayQteGui(float duration)
    {
        maxTime = duration;
        
        StartCoroutine(WaitForStopEffectsEnd ());
    }

    IEnumerator WaitForStopEffectsEnd()
    {
        // Waits for any stop animation still in progress before showing the gui again. Otherwise
        // both animations would run on the same images.
        while (timerGUIManager.IsStopping)
		{
			yield return 0;
		}

        // Ensure the Qte Gui is active
        qteGUI.gameObject.SetActive(true);

        // Can check for an update
        checkForUpdate = true;

        // Init the new position of the floating image
        RectTransform trans = floatingImage.rectTransform;
        trans.anchoredPosition = floatingImageSourcePos.anchoredPosition;

        fillBackground.enabled = true;
        background.enabled = true;

        floatingImage.enabled = true;
        QTETimerText.enabled = true;
        StartCoroutine(ProcessStartEffects(trans));

    }

    public void StopDisplaying()
    {
        StartCoroutine(ProcessStopEffects());
    }

    /**
     *  Update the value 
     */
    public void UpdateValue(float newValue)
    {
        // Make sure the value increment is necessary
        if (checkForUpdate)
        {
            // Set the new value
            currentValue = newValue;
            // Updates stop once the elapsed value reaches maxTime, so the bar never goes past
            // full. The last shown values stay until the gui is hidden.
            if(currentValue < maxTime)
            {
                
                float ratio = currentValue / maxTime;
                
                // Update objective
                fillBackground.fillAmount = ratio;
                // The + 1 rounds the display up. With maxTime 10 and 9.4 elapsed, 1.6 is
                // formatted, so the timer reads 1 rather than 0 while time is left.
                QTETimerText.text = StaticMath.formatTime(maxTime - currentValue + 1);
            }
        }
    }

    IEnumerator ProcessStartEffects(RectTransform trans)
    {
        // Compute and finalize the start anim
        yield return StartCoroutine(timerGUIManager.ProcessStartEffects(trans, background, fillBackground, floatingImage, quickScaleFloatingImage, quickScaleBGImage));
    }
    
    IEnumerator ProcessStopEffects()
    {
        QTETimerText.enabled = false;
        // Compute and finalize the stop anim
        yield return StartCoroutine(timerGUIManager.ProcessStopEffects(background,fillBackground, floatingImage, quickScaleFloatingImage, quickScaleBGImage));
    }
}
