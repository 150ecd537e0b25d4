/*
 * Shows the on-screen timer for a timed bonus: a floating icon, a radial fill and a countdown
 * text. SetNewBonus stops a different bonus that is still showing. It then waits until the timer
 * manager has finished any stop effects before it records the bonus, its start time and its
 * duration, and plays the start effects. Update advances the fill and the text from startTime.
 * When the duration has passed, Update calls StopCurrentBonus, which plays the stop effects and
 * resets the objective banner. SpecialGamePlayData bonuses also slide in a mid-screen objective
 * banner that fades out later.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BonusGUIManager : MonoBehaviour
{
	private BonusData currentBonusData;

	private float currentDuration;

	public Camera mainCamera;

	public Transform poolFxTransform;

	public Image floatingImage;

	public Image fillBackground;

	public Text bonusTimerText;

	public Image background;

	public RectTransform floatingImageSourcePos;

	private DataManager dataManager;

	private LocalizationManager localizationManager;

	public Text blocMidObjectiveText;

	public RectTransform blocMidObjectiveRectTransform;

	public Image blocMidObjectiveImage;

	public Image blocMidObjectiveIcon;

	public GameObject blocMidObjective;

	public LeanTweenType blocMidEaseType;

	private LTDescr blocMidTween;

	private Vector2 blocMidInitialAnchoredPosition;

	private TimerGUIManager timerGUIManager;

	/// <summary>
	/// -1 means no countdown is running, and Update only touches the fill while startTime differs
	/// from -1.
	/// </summary>
	private float startTime = -1f;

	private LTDescr quickScaleFloatingImage;

	private LTDescr quickScaleBGImage;

	private void Awake()
	{
		dataManager = DataManager.GetInstance();
		localizationManager = dataManager.getLocalizationManager();
		// Stored so StopCurrentBonus can put the banner back at its starting spot before the next
		// slide-in.
		blocMidInitialAnchoredPosition = blocMidObjectiveRectTransform.anchoredPosition;
	}

	private void Start()
	{
		fillBackground.enabled = false;
		background.enabled = false;
		timerGUIManager = TimerGUIManager.GetInstance();
	}

	public void StopCurrentBonus()
	{
		if (currentBonusData != null)
		{
			StartCoroutine(ProcessStopEffects());
		}
		// Restores the banner's position and sets its colours back to opaque white, which undoes
		// the fades to alpha 0 started for a SpecialGamePlayData bonus.
		blocMidObjectiveRectTransform.anchoredPosition = blocMidInitialAnchoredPosition;
		blocMidObjectiveIcon.color = Color.white;
		blocMidObjectiveText.color = Color.white;
		blocMidObjectiveImage.color = Color.white;
		currentBonusData = null;
		startTime = -1f;
	}

	private IEnumerator WaitForStopEffectsEnd(BonusData newBonus, Vector3 playerPosition, float _currentDuration)
	{
		// Polls once per frame so the new bonus's start effects never overlap stop effects still
		// playing in the timer manager.
		while (timerGUIManager.IsStopping)
		{
			yield return 0;
		}
		fillBackground.enabled = true;
		background.enabled = true;
		bonusTimerText.enabled = true;
		startTime = Time.time;
		currentDuration = _currentDuration;
		currentBonusData = newBonus;
		floatingImage.enabled = true;
		floatingImage.sprite = currentBonusData.icon;
		floatingImage.rectTransform.localScale = new Vector3(1f, 1f, 1f);
		RectTransform trans = floatingImage.rectTransform;
		trans.anchoredPosition = floatingImageSourcePos.anchoredPosition;
		StartCoroutine(ProcessStartEffects(trans));
		// This is an exact type match, so a type derived from SpecialGamePlayData gets no banner.
		if (newBonus.GetType() == typeof(SpecialGamePlayData))
		{
			blocMidObjectiveText.text = localizationManager.GetText(currentBonusData.helpText);
			blocMidObjectiveIcon.sprite = currentBonusData.icon;
			// The banner slides to its local origin after 1.5 s, and all three of its parts fade
			// to transparent starting at 5 s.
			blocMidTween = LeanTween.moveLocal(blocMidObjective, new Vector3(0f, 0f, 0f), 0.75f).setEase(blocMidEaseType).setDelay(1.5f);
			LeanTween.alpha(blocMidObjectiveRectTransform, 0f, 0.4f).setDelay(5f);
			LeanTween.textAlpha(blocMidObjectiveText.rectTransform, 0f, 0.4f).setDelay(5f);
			LeanTween.alpha(blocMidObjectiveIcon.rectTransform, 0f, 0.4f).setDelay(5f);
		}
	}

	public void SetNewBonus(BonusData newBonus, Vector3 playerPosition, float _currentDuration)
	{
		// If the same bonus arrives again, the stop is skipped and the coroutine simply restarts
		// the timer with the new duration.
		if (currentBonusData != null && !currentBonusData.Equals(newBonus))
		{
			StopCurrentBonus();
		}
		StartCoroutine(WaitForStopEffectsEnd(newBonus, playerPosition, _currentDuration));
	}

	private IEnumerator ProcessStartEffects(RectTransform trans)
	{
		yield return StartCoroutine(timerGUIManager.ProcessStartEffects(trans, background, fillBackground, floatingImage, quickScaleFloatingImage, quickScaleBGImage));
	}

	private IEnumerator ProcessStopEffects()
	{
		bonusTimerText.enabled = false;
		yield return StartCoroutine(timerGUIManager.ProcessStopEffects(background, fillBackground, floatingImage, quickScaleFloatingImage, quickScaleBGImage));
	}

	private void Update()
	{
		// A duration of 0 or less leaves the fill and the text untouched.
		if (currentDuration > 0f)
		{
			// For example, with a duration of 10 and 4 s elapsed, fillAmount is 0.4 and formatTime
			// receives 10 - 4 + 1 = 7.
			if (startTime != -1f && Time.time - startTime <= currentDuration)
			{
				fillBackground.fillAmount = (Time.time - startTime) / currentDuration;
				bonusTimerText.text = StaticMath.formatTime(currentDuration - (Time.time - startTime) + 1f);
			}
			else if (startTime != -1f && Time.time - startTime > currentDuration)
			{
				// startTime is cleared before StopCurrentBonus so this branch fires only once per
				// bonus.
				startTime = -1f;
				fillBackground.fillAmount = 1f;
				StopCurrentBonus();
				bonusTimerText.enabled = false;
			}
		}
	}
}
