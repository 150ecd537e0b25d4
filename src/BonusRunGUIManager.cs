/*
 * Announces a run bonus on screen. SetNewRunBonus first waits for the previous bonus to be
 * removed: its floating icon shrinks and its background fades out. It then runs LaunchRoulette,
 * which pops in the background and icon through PopGUI. For a random bonus, a shuffled roulette of
 * icons spins for rouletteTotalDuration and then lands on the chosen bonus. The result goes to
 * scoreGUIManager, a floating copy of the icon flies to its resting spot, a ring and a glow flash,
 * and the localized name rises and fades. A non-random bonus skips the roulette and shows its
 * floating icon and name at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BonusRunGUIManager : MonoBehaviour
{
	private DataManager dataManager;

	public Text resultBonus;

	public GameObject finalPos;

	private Vector3 initialPos;

	private RunBonusData currentRunBonusData;

	private float currentDuration;

	public Image bonusBg;

	public Image bonusIcon;

	public Image bonusRunGlow;

	public Image bonusRunRing;

	public List<RunBonusData> randomList;

	private RunBonusData[] staticRunBonusData;

	public Color whiteTransparent;

	public Color whiteOpaque;

	public float rouletteTotalDuration = 1.5f;

	private float timer = -1f;

	private int currentIndex;

	private LocalizationManager localizationManager;

	public ScoreGUIManager scoreGUIManager;

	private Vector3 bonus_floatingBG_destPos;

	public Image initalTransformPos_BG_Floating;

	public Image bonusIcon_floating;

	public Image bonusBg_floating;

	private void Awake()
	{
		// Scene positions are captured in Awake, before any tween moves these objects.
		initialPos = resultBonus.transform.position;
		dataManager = DataManager.GetInstance();
		staticRunBonusData = dataManager.runBonuses;
		randomList = new List<RunBonusData>();
		// The roulette list holds three copies of every run bonus, so 4 bonuses give it 12
		// entries.
		randomList.AddRange(staticRunBonusData);
		randomList.AddRange(staticRunBonusData);
		bonus_floatingBG_destPos = bonusBg_floating.transform.position;
		randomList.AddRange(staticRunBonusData);
	}

	private void Start()
	{
		localizationManager = dataManager.getLocalizationManager();
	}

	public IEnumerator SetNewRunBonus(RunBonusStruct runBonusStruct)
	{
		if (currentRunBonusData != null)
		{
			yield return StopCurrentRunBonus();
		}
		// The coroutine is started by name because StopCoroutine with a string only stops
		// coroutines that were started by that same string, which StopCurrentRunBonus relies on.
		yield return StartCoroutine("LaunchRoulette", runBonusStruct);
	}

	private IEnumerator LaunchRoulette(RunBonusStruct runBonusStruct)
	{
		if (runBonusStruct.isRandom)
		{
			// The floating icon stays hidden until the roulette has picked a result.
			bonusIcon_floating.enabled = false;
		}
		bonusIcon_floating.color = Color.white;
		bonusBg_floating.color = Color.white;
		bonusIcon_floating.transform.localScale = new Vector3(1f, 1f, 1f);
		currentRunBonusData = runBonusStruct.runBonusData;
		// With no bonus data, only the colour and scale resets above take effect.
		if (currentRunBonusData == null)
		{
			yield break;
		}
		yield return StartCoroutine("PopGUI", runBonusStruct.isRandom);
		if (runBonusStruct.isRandom)
		{
			Shuffle(randomList);
			currentIndex = 0;
			timer = Time.time;
			bonusIcon.enabled = true;
			LeanTween.scale(bonusIcon.GetComponent<RectTransform>(), new Vector3(1f, 1f, 1f), 0.2f).setFrom(Vector3.zero);
			// Each step shows one icon for 0.1 s. With the default 1.5 s total, roughly 15 icons
			// flash before the loop exits.
			while (Time.time - timer <= rouletteTotalDuration)
			{
				bonusIcon.sprite = randomList[currentIndex].icon;
				yield return new WaitForSeconds(0.1f);
				currentIndex++;
				// Wraps to the start when the list is shorter than the number of steps.
				if (currentIndex >= randomList.Count)
				{
					currentIndex = 0;
				}
			}
			timer = -1f;
			bonusIcon.sprite = currentRunBonusData.icon;
			// The score manager learns the result only after the spin has finished.
			scoreGUIManager.OnResultRoulette(currentRunBonusData);
			// The floating background jumps to the start marker, then after 1 s eases over 1.5 s
			// to the position captured in Awake.
			bonusBg_floating.transform.position = initalTransformPos_BG_Floating.transform.position;
			bonusBg_floating.gameObject.SetActive(true);
			bonusIcon_floating.enabled = true;
			bonusIcon_floating.sprite = currentRunBonusData.icon;
			LeanTween.move(bonusBg_floating.gameObject, bonus_floatingBG_destPos, 1.5f).setEase(LeanTweenType.easeOutExpo).setDelay(1f);
			bonusIcon.enabled = false;
			bonusRunRing.color = Color.white;
			bonusRunGlow.color = Color.white;
			LeanTween.scale(bonusRunGlow.GetComponent<RectTransform>(), new Vector3(1f, 1f, 1f), 0.2f).setFrom(Vector3.zero);
			LeanTween.scale(bonusRunRing.GetComponent<RectTransform>(), new Vector3(1.25f, 1.25f, 1.25f), 0.3f).setFrom(Vector3.zero).setDelay(0.1f);
			LeanTween.alpha(bonusRunRing.GetComponent<RectTransform>(), 0f, 0.15f).setDelay(0.2f);
			LeanTween.alpha(bonusRunGlow.GetComponent<RectTransform>(), 0f, 0.15f).setDelay(0.2f);
			yield return new WaitForSeconds(0.5f);
			// The scale is set to zero before the icon is enabled so it never appears for a frame
			// at full size.
			bonusIcon.transform.localScale = Vector3.zero;
			bonusIcon.enabled = true;
			LeanTween.scale(bonusIcon.GetComponent<RectTransform>(), new Vector3(1f, 1f, 1f), 0.2f).setFrom(Vector3.zero);
			yield return new WaitForSeconds(0.2f);
			resultBonus.gameObject.SetActive(true);
			if (currentRunBonusData != null)
			{
				resultBonus.text = localizationManager.GetText(currentRunBonusData.localeIdentifier);
			}
			resultBonus.transform.position = initialPos;
			LeanTween.move(resultBonus.gameObject, finalPos.transform.position, 0.7f).setEase(LeanTweenType.easeOutSine);
			LeanTween.textAlpha(resultBonus.rectTransform, 1f, 0.2f);
			yield return new WaitForSeconds(1.5f);
			LeanTween.textAlpha(resultBonus.rectTransform, 0f, 0.2f);
			yield return new WaitForSeconds(0.2f);
			resultBonus.gameObject.SetActive(false);
		}
		else
		{
			bonusBg_floating.gameObject.SetActive(true);
			bonusIcon_floating.enabled = true;
			bonusIcon_floating.sprite = currentRunBonusData.icon;
			yield return new WaitForSeconds(0.2f);
			resultBonus.gameObject.SetActive(true);
			if (currentRunBonusData != null)
			{
				resultBonus.text = localizationManager.GetText(currentRunBonusData.localeIdentifier);
			}
			resultBonus.transform.position = initialPos;
			LeanTween.move(resultBonus.gameObject, finalPos.transform.position, 0.7f).setEase(LeanTweenType.easeOutSine);
			LeanTween.textAlpha(resultBonus.rectTransform, 1f, 0.2f);
			yield return new WaitForSeconds(1.5f);
			LeanTween.textAlpha(resultBonus.rectTransform, 0f, 0.2f);
			yield return new WaitForSeconds(0.2f);
			resultBonus.gameObject.SetActive(false);
		}
	}

	private IEnumerator StopCurrentRunBonus()
	{
		resultBonus.gameObject.SetActive(false);
		if (currentRunBonusData != null)
		{
			// The bonus is cleared first, and both coroutines are stopped by name, so an animation
			// still running cannot keep using the old bonus.
			currentRunBonusData = null;
			StopCoroutine("LaunchRoulette");
			StopCoroutine("PopGUI");
			bonusIcon_floating.enabled = false;
			LeanTween.scale(bonusIcon_floating.GetComponent<RectTransform>(), new Vector3(0f, 0f, 0f), 0.2f).setFrom(new Vector3(1f, 1f, 1f));
			yield return new WaitForSeconds(0.2f);
			// Fades the floating background from whiteOpaque to alpha 0 before it is deactivated.
			LeanTween.alpha(bonusBg_floating.GetComponent<RectTransform>(), 0f, 0.4f).setFromColor(whiteOpaque);
			yield return new WaitForSeconds(0.4f);
			bonusBg_floating.gameObject.SetActive(false);
		}
	}

	private IEnumerator PopGUI(bool isRandom)
	{
		LeanTween.alpha(bonusBg.GetComponent<RectTransform>(), 1f, 0.4f).setFromColor(whiteTransparent);
		yield return new WaitForSeconds(0.4f);
		bonusIcon.enabled = true;
		LeanTween.scale(bonusIcon.GetComponent<RectTransform>(), new Vector3(1f, 1f, 1f), 0.2f).setFrom(Vector3.zero);
	}

	private void Shuffle(List<RunBonusData> list)
	{
		// A Fisher–Yates shuffle done in place. With 3 entries, i = 2 swaps with an index from 0
		// to 2, then i = 1 swaps with 0 or 1.
		for (int i = list.Count - 1; i > 0; i--)
		{
			// The integer Random.Range excludes its upper bound, so i + 1 lets index be i itself.
			int index = Random.Range(0, i + 1);
			RunBonusData value = list[i];
			list[i] = list[index];
			list[index] = value;
		}
	}
}
