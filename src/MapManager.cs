/*
 * Runs the level map. Start initializes every district node and scrolls the view to the current or
 * last loaded level. After a NEXT or RETRY run, it reopens that level's confirm box at once.
 * TryToLoadLevel is the shared entry point for node taps and Start: it records the level as last
 * loaded, repaints node selection, and fills the confirm box with stars, the perfect badge and the
 * next objective. The box closes through OnCloseConfirmBox or OnConfirmPlayLevel, whose tween
 * callbacks hide it; the play path then loads the Runner scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapManager : MonoBehaviour 
{
	public DistrictData currentDistrictData;

	public PlayerSelectionManager playerSelectionBoard;
	
	public DistrictNodeGUI[] districts;
	DataManager dataManager;
	PlayerDataManager playerDataManager;
	LocalizationManager localizationManager;
	LevelLoader levelLoader;

	public MapMovementManager mapMovement;
	LevelData currentData;
	PlayerLevelData currentPlayerData;
	public float mapMovementYOffset = 6.5f;

    public RectTransform blackBg;

    public RectTransform confirmLevelBox;
	public Text districtNameText;
	[Space(20)]
	public Text confirmBoxLevelTitle;
    [Space(20)]
    public Text confirmBoxObjectiveTitle;

	public Image confirmBoxObjectiveIcon;

	public Image [] stars;
	public Text [] numericObjectives;

	public Image perfect;

	public Sprite unlockedStarSprite;
	public Sprite lockedStarSprite;
	public Sprite unlockedPerfectSprite;
	public Sprite lockedPerfectSprite;

	int currentDistrictIndex = -1;

	bool selectLevelDisplayed = false;

	void Awake()
	{
		dataManager = DataManager.GetInstance();
		playerDataManager = dataManager.getPlayerDataManager();
		levelLoader = dataManager.GetLevelLoader();
		localizationManager = dataManager.getLocalizationManager();
		// The confirm box starts shrunk to zero and hidden. TryToLoadLevel grows it to full size,
		// and both close handlers shrink it back to zero.
		confirmLevelBox.localScale = Vector3.zero;
        confirmLevelBox.gameObject.SetActive(false);
        // The map's chosen character starts as the last story character. LoadLevel copies the
        // choice back before Runner loads.
        dataManager.chosen_CharacterData = dataManager.usedCharacterForStory;

        if (dataManager.GetDistrictDataById(playerDataManager.playerData.lastDistrictLoaded) != null)
        {
            districtNameText.text = dataManager.GetDistrictDataById(playerDataManager.playerData.lastDistrictLoaded).districtName;
        }
	}

	void AutoFocus(Transform target)
	{
		// Only the y of the camera target follows the level; x and z stay as they are, so focusing
		// scrolls the map vertically.
		mapMovement.SetTarget(new Vector3(mapMovement.target.position.x, target.position.y, mapMovement.target.position.z));
	}

	// Use this for initialization
	void Start () 
	{
		// Nodes are initialized before the focus search below. That search reads each node's level
		// data, which stays null until InitLevelNode runs.
		for (int i = 0; i < districts.Length; i++)
		{
			districts[i].InitDistrictNode(this);
		}
        
        // The current run's district and level take priority; without them, the player's last
        // loaded ones are used. A negative index on either skips the focus.
        int districtIndex = dataManager.GetCurrentDistrictData() != null ? dataManager.GetCurrentDistrictData().id : playerDataManager.playerData.lastDistrictLoaded;
        int levelIndex = dataManager.GetCurrentLevelData() != null ? dataManager.GetCurrentLevelData().index : playerDataManager.playerData.lastLevelLoaded;
        if (levelIndex >= 0 && districtIndex >= 0)
        {   
            for (int i=0; i<districts.Length; ++i)
            {
                if (districts[i].district.id == districtIndex)
                {
                    for (int j=0; j<districts[i].levels.Length; ++j)
                    {
                        if (districts[i].levels[j].GetLevelData() != null && districts[i].levels[j].GetLevelData().index == levelIndex)
                        {
                            AutoFocus(districts[i].levels[j].transform);
                            break;
                        }
                    }
                    // The search ends once the district is found, whether or not a level in it
                    // matched.
                    break;
                }
            }
        }
		// NEXT and RETRY both reopen the confirm box for the current level. Any other run type
		// leaves the map idle.
		switch (dataManager.GetNewRunType())
		{
			case NewRunType.NEXT:
				TryToLoadLevel(dataManager.GetCurrentLevelData(), dataManager.GetCurrentPlayerLevelData(), dataManager.GetCurrentDistrictData());
				break;
			case NewRunType.RETRY:
				TryToLoadLevel(dataManager.GetCurrentLevelData(), dataManager.GetCurrentPlayerLevelData(), dataManager.GetCurrentDistrictData());
				break;	
		}
	}

	public void TryToLoadLevel(LevelData _data, PlayerLevelData _playerData, DistrictData district)
	{
        // Nothing opens while the player panel, a confirm box, or the shop (scale not zero) is
        // showing.
        if (playerSelectionBoard.IsPlayerPanelEnabled() || selectLevelDisplayed || playerSelectionBoard.shopPanelBoxGameObject.transform.localScale != Vector3.zero)
			return;

		playerSelectionBoard.androidMenuListener.AddNewMenuEvent(MenuWindowType.MAP_PRE_RUN);
        selectLevelDisplayed = true;

        currentDistrictData = district;

		// The level becomes the last loaded one as soon as the box opens, even if the player then
		// closes it without playing.
		playerDataManager.SetLastNodes(_data.index, currentDistrictData.id);

		// Nodes matching both the district id and the level index are selected and every other
		// node is unselected. Unselecting also cancels that node's halo pulse.
		for (int i = 0; i < districts.Length; i++)
		{
			for (int j = 0; j < districts[i].levels.Length; j++)
			{
				if (currentDistrictData.id == districts[i].district.id && districts[i].levels[j].GetLevelData() != null 
				    && districts[i].levels[j].GetLevelData().index == _data.index)
					districts[i].levels[j].SetSelected(true);
				else
					districts[i].levels[j].SetSelected(false);
			}
		}

		// This needs at least three objectives and three star images. All stars start locked and
		// show their target values.
		for (int i = 0; i < 3; i++)
		{
			stars[i].sprite = lockedStarSprite;
			numericObjectives[i].text = "" + _data.objectives[i].value;
		}

		perfect.sprite = lockedPerfectSprite;

		currentData = _data;
		currentPlayerData = _playerData;

        playerSelectionBoard.RefreshChosenCharacter(true);

        confirmBoxObjectiveIcon.sprite = currentData.objectives[0].assetRef.sprite;
        confirmBoxLevelTitle.text = (currentDistrictData.id + 1) + "-" + (currentData.index +1) + ". " + currentDistrictData.districtName;

        int starCount = _playerData.nbStars;
		// The earned count is clamped to 0..3 before lighting star images, so a count above three
		// cannot overrun the array.
		starCount = Mathf.Clamp(starCount, 0, 3);
		
		for (int i = 0; i < starCount; i++)
		{
			stars[i].sprite = unlockedStarSprite;
        }

		if (currentPlayerData.hasPerfect)
			perfect.sprite = unlockedPerfectSprite;

		// The objective shown is the next one to earn. With 0 stars it is objective 0 and with 1
		// star objective 1. With 2 or 3 stars it is objective 2, because this clamp caps the index
		// at 2.
		starCount = Mathf.Clamp(starCount, 0, 2);

        // The localized text for the objective's asset name has its %X% placeholder replaced by
        // the objective's value.
        confirmBoxObjectiveTitle.text = localizationManager.GetText(currentData.objectives[starCount].assetRef.name).Replace("%X%", "" + currentData.objectives[starCount].value);
        confirmLevelBox.gameObject.SetActive(true);

        LeanTween.scale(confirmLevelBox, new Vector3(1f, 1f, 1f), 0.15f).setEase(LeanTweenType.easeInOutCirc);
        LeanTween.alpha(blackBg, 0.5f, 0.15f).setEase(LeanTweenType.easeInOutCirc);
	}

	public void OnChangeDistrict(int index)
	{

		// Indices past the end of districts are ignored. The name comes from DataManager's
		// district, looked up by the node's id.
		if (index >= districts.Length || currentDistrictIndex == index)
			return;

		int idDistrict = districts[index].district.id;
			if (dataManager.GetDistrictDataById(idDistrict) != null)
				districtNameText.text = dataManager.GetDistrictDataById(idDistrict).districtName;
	}

	public bool IsSelectLevelDisplayed()
	{
		return selectLevelDisplayed;
	}

	public void OnCloseConfirmBox()
	{
        // selectLevelDisplayed stays true until the 0.15 s shrink completes, so no new box can
        // open while this one is closing.
        LeanTween.scale(confirmLevelBox, new Vector3(0f, 0f, 0f), 0.15f).setEase(LeanTweenType.easeInOutCirc).setOnComplete(OnScaleBackComplete);
        LeanTween.alpha(blackBg, 0f, 0.15f).setEase(LeanTweenType.easeInOutCirc);
	}

    public void OnConfirmPlayLevel()
    {
        LeanTween.scale(confirmLevelBox, new Vector3(0f, 0f, 0f), 0.15f).setEase(LeanTweenType.easeInOutCirc).setOnComplete(OnScaleBackCompleteAndConfirmPlay);
        LeanTween.alpha(blackBg, 0f, 0.15f).setEase(LeanTweenType.easeInOutCirc);
    }

    /// <summary>
    /// Unlike OnScaleBackComplete, this leaves selectLevelDisplayed set while LoadLevel starts the
    /// Runner scene.
    /// </summary>
    void OnScaleBackCompleteAndConfirmPlay()
    {
        confirmLevelBox.gameObject.SetActive(false);
        LoadLevel();
    }

	void OnScaleBackComplete()
	{
		selectLevelDisplayed = false;
        confirmLevelBox.gameObject.SetActive(false);
    }

	public LevelData GetCurrentChosenLevelData()
	{
		return currentData;
	}

	void LoadLevel()
	{
		// Hands the level, progress and district to DataManager for the run. It then stores the
		// chosen character as the story character before loading Runner.
		dataManager.SetNewLevelToRun(currentData, currentPlayerData, currentDistrictData);
        dataManager.usedCharacterForStory = dataManager.chosen_CharacterData;
        levelLoader.LoadScene("Runner");
	}
}
