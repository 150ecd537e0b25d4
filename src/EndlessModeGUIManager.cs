/*
 * Builds and refreshes the endless-mode screen: one run slot per possessed character plus a final
 * bonus slot, a row of district tiles, and a countdown to the next run series. Start begins a
 * once-per-second timer that updates the countdown; when it reaches zero, the timer starts a new
 * series and rebuilds the slots with Init(false). Init destroys the previous slot objects, creates
 * new ones from the stored try results, then scrolls to the first open slot. Choosing a district
 * sets the ladder zone and district index on the data manager, and choosing a slot opens the board
 * and the quick character selection.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Prime31;

public class EndlessModeGUIManager : MonoBehaviour
{
	private DataManager dataManager;
	private PlayerDataManager playerDataManager;
	private LocalizationManager localizationManager;


    public EndlessModeDistrictGUIElement[] endlessDistricts;

    public QuickPlayersSelectionManager quickSelectManager;

    public Text timeLeftText;


    private TimeManager timeManager;

    private List<EndlessModeGUIRunElement> endlessModeTries = new List<EndlessModeGUIRunElement>();

    public ScrollRectEnsureVisible mScrollVisible;

    private bool boardDisplayed;

    public GameObject boardBloc;

    public GameObject scrollRectParent;

	public ScrollRect scrollContent;

	public GameObject tryPrefab;

	public CanvasGroup runStatusCanvasGroup;

	private CharacterCollectionManager collectionManager;

    public GameObject endlessTitle;

    public Text remainingPlayersText;

    private List<CharacterData> characters = new List<CharacterData>();
    private List<CharacterPlayerData> playerCharacters = new List<CharacterPlayerData>();

    private Sprite[] sprites;

    void Awake ()
    {
        dataManager = DataManager.GetInstance();
        // Sprites are loaded once here and searched by name for every played slot in Init.
        sprites = Resources.LoadAll<Sprite>("DynamicData/Players/Players/Characters/Sprites/");
    }

    public void OnVideoOrTryBought()
    {
        for (int i = 0; i < endlessModeTries.Count; i++)
        {
            endlessModeTries[i].OnVideoOrTryBought();
        }
    }
    
    // Use this for initialization
    void Start ()
	{
        localizationManager = dataManager.getLocalizationManager();
		collectionManager = CharacterCollectionManager.GetInstance();
		playerDataManager = dataManager.getPlayerDataManager();
        timeManager = TimeManager.GetInstance();

        // The managers above must be assigned first, because GetTimeLeft runs immediately and then
        // every second, using playerDataManager and timeManager.
        InvokeRepeating("GetTimeLeft", 0, 1);
    }

    /// <summary>
    /// Linear search over the preloaded sprites; it returns the first exact name match, or null
    /// when nothing matches, and Refresh then receives that null as the slot portrait.
    /// </summary>
    private Sprite GetSpriteByName(string name)
    {
        foreach(Sprite sprite in sprites)
        {
            if(sprite.name.Equals(name))
            {
                return sprite;
            }
        }

        return null;
    }

    public void Hide()
    {
        scrollContent.gameObject.SetActive(false);
        runStatusCanvasGroup.alpha = 0f;
        endlessTitle.SetActive(false);
    }

    private EndlessModeGUIRunElement foundElement;

	/// <summary>
	/// The old slots are rebuilt; totalReset also resets the district tiles and selection.
	/// </summary>
	public void Init (bool totalReset)
	{
        scrollContent.gameObject.SetActive(true);

        if (endlessModeTries != null)
        {
            for (int i = 0; i < endlessModeTries.Count; i++)
            {
                // Each slot component sits under the instantiated prefab root, so the parent is
                // destroyed to remove the whole slot before new slots are added to the same
                // container.
                GameObject.DestroyImmediate(endlessModeTries[i].gameObject.transform.parent.gameObject);
            }

            endlessModeTries.Clear();
        }

        playerCharacters.Clear();

        foundElement = null;

        PlayerData playerData = playerDataManager.playerData;

		characters = collectionManager.characterGlobalCollection;
        for(int i = 0; i < characters.Count; i++)
        {
            if(characters[i].playerCharacterData.possessed)
            {
                playerCharacters.Add(characters[i].playerCharacterData);
            }
        }

        // With 3 possessed characters there are 4 slots, indices 0 to 3, and only index 3 is the
        // bonus slot, because only there does i + 1 equal Count + 1.
        int slotCount = playerCharacters.Count + 1;

        int playedTries = 0;

        for (int i = 0; i < playerCharacters.Count + 1; i++)
        {
            GameObject tryGameObject = Instantiate(tryPrefab);
            tryGameObject.transform.SetParent(scrollRectParent.transform);
			tryGameObject.transform.localPosition = Vector3.zero;
			tryGameObject.transform.localScale = new Vector3(1f, 1f, 1f);

            EndlessModeGUIRunElement gui = tryGameObject.GetComponentInChildren<EndlessModeGUIRunElement>();

            PlayerEndlessModeTry resultTry = playerDataManager.GetTryResult(i);

            CharacterData data = null;
            // A characterId of -1 counts as unplayed, so only tries with a real character add to
            // playedTries and get a portrait.
            if(resultTry != null && resultTry.characterId != -1)
            {
                data = collectionManager.GetCharacterDataById(resultTry.characterId);
                playedTries++;
            }

            gui.Refresh(i, playerData, i + 1 == playerCharacters.Count + 1, resultTry, data != null ? GetSpriteByName(data.spriteName) : null);
            // The lambda captures the gui declared inside this iteration, so each button passes
            // its own slot to ChooseSlot.
            gui.mButton.onClick.AddListener(() =>
            {
                ChooseSlot(gui);
            });

            // The first slot with no stored try, or whose stored index is -1, is the one to scroll
            // to.
            if (foundElement == null && (resultTry == null || resultTry.index == -1))
            {
				foundElement = gui;
            }

            endlessModeTries.Add(gui);
        }

        // With two tries played out of four slots, the text ends in "2 / 4".
        remainingPlayersText.text = localizationManager.GetText("[TIP-REMAINING-ENDLESS-TRIES]") + " " + playedTries + " / " + slotCount;

        if (totalReset)
        {
            // On a total reset every tile is refreshed and set to Deselected, and the selection is
            // cleared so the next ChooseDistrict call is not skipped as a repeat.
            for (int i = 0; i < endlessDistricts.Length; i++)
            {
                endlessDistricts[i].Refresh(playerDataManager.HasAccessToLevel(0, endlessDistricts[i].data.id));
            }

            for (int i = 0; i < endlessDistricts.Length; i++)
            {
                endlessDistricts[i].mAnimator.SetTrigger("Deselected");
            }

            selectedDistrictGUI = null;

            boardDisplayed = false;
        }

        // Forces a layout pass so the new slots have positions before WaitAndFocus centres on one
        // of them.
        scrollContent.Rebuild(CanvasUpdate.Layout);

        StartCoroutine("WaitAndFocus");
	}

    private IEnumerator WaitAndFocus()
    {
        // The short wait lets the layout settle before centring. Afterwards the scroll view is
        // hidden again until ChooseDistrict shows it.
        yield return new WaitForSeconds(0.25f);
        if (foundElement != null)
        {
            mScrollVisible.CenterOnItem(foundElement.GetComponent<RectTransform>());
        }
        scrollContent.gameObject.SetActive(false);
    }

    private void GetTimeLeft ()
	{
		timeLeftText.text = StaticMath.FormatTimeInHoursMinutesSecondsShort (playerDataManager.GetRemainingTimeToNext_RunSeries ());

		// When the remaining time is zero or negative, a new series starts at the unbiased time
		// and the slots are rebuilt without resetting districts or the board flag.
		if (playerDataManager.GetRemainingTimeToNext_RunSeries ().CompareTo (TimeSpan.Zero) <= 0) {
			playerDataManager.SetNewDay_RunSeries (timeManager.GetUnbiasedTime ());

			Init (false);
		}
    }

    public void ChooseDistrictByIndex(int index)
    {
        // Only an index inside the tile array selects anything; any other index does nothing.
        for(int i = 0; i < endlessDistricts.Length; i++)
        {
            if(index == i)
            {
                ChooseDistrict(endlessDistricts[i]);
                break;
            }
        }
    }

    private EndlessModeDistrictGUIElement selectedDistrictGUI;
    public void ChooseDistrict (EndlessModeDistrictGUIElement districtGUI)
	{
        // Picking the tile that is already selected returns early, so its animator triggers are
        // not fired again.
        if(selectedDistrictGUI == districtGUI)
        {
            return;
        }

        scrollContent.gameObject.SetActive(true);
        runStatusCanvasGroup.alpha = 1f;

        endlessTitle.SetActive(true);

        selectedDistrictGUI = districtGUI;
        dataManager.LadderMode = true;
        dataManager.SetLadderZone(districtGUI.data.endlessZoneData);

        districtGUI.mAnimator.SetTrigger("Selected");

        // Every other tile gets Deselected, and the selected tile's position in the array becomes
        // the current district index.
        for (int i = 0; i < endlessDistricts.Length; i++)
        {
            if (endlessDistricts[i] != selectedDistrictGUI)
            {
                endlessDistricts[i].mAnimator.SetTrigger("Deselected");
            }
            else
            {
                dataManager.SetCurrentDistrictIndex(i);
            }
        }

    }

    private EndlessModeGUIRunElement currentSlot;
    public void ChooseSlot (EndlessModeGUIRunElement slot)
	{
        currentSlot = slot;
        StartCoroutine(DisplayBoard());

        quickSelectManager.SetIsBonus(slot.IsBonus);
        quickSelectManager.DisplayQuickCharacterSelect(false);
    }

    private IEnumerator DisplayBoard()
    {
        // The flag means the board is activated once until Init(true) clears it; later slot
        // choices only update currentSlot and the quick selection.
        if (boardDisplayed)
            yield break;

        boardDisplayed = true;
        boardBloc.SetActive(true);
    }
}
