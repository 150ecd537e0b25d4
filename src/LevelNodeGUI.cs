/*
 * Draws one level node on the map and turns a tap on it into a level request. InitLevelNode stores
 * the level, progress and district data, then picks the opened, locked or current sprite, the
 * perfect badge and the stars. SetSelected repaints the node whenever MapManager selects a level,
 * and OnMouseUpAsButton hands the level to MapManager.TryToLoadLevel. Until InitLevelNode runs,
 * SetSelected does nothing and taps are ignored, because playerLevelData is null and hasAccess is
 * false.
 */
using UnityEngine;

public class LevelNodeGUI : MonoBehaviour 
{
	public SpriteRenderer mSpriteRenderer;
	public Sprite openedTexture;
	public Sprite lockedTexture;
	public Sprite currentTexture;

	public GameObject perfectObject;
	public GameObject [] stars;
    public TextMesh mText;
    public GameObject halloTexture;

	int levelIndex;

	LevelData levelData;
	PlayerLevelData playerLevelData;
	DistrictData districtData;
	bool hasAccess = false;

	MapManager map;
	DataManager dataManager;
	PlayerDataManager playerDataManager;
	int lastLevelUnlocked;

	public AudioSource mAudioSource;
	public AudioClip clicAudioClip;
	LTDescr tweenScale;

	void Awake()
	{
		dataManager = DataManager.GetInstance();
		playerDataManager = dataManager.getPlayerDataManager();
	}

	// Use this for initialization
	void Start () 
	{
    }
	public LevelData GetLevelData()
	{
		return levelData;
	}

	/// <summary>
	/// A tap loads only when the level is open and nothing else is up. The shop box must have scale
	/// zero, which means closed, and the player panel and confirm box must both be hidden.
	/// </summary>
	void OnMouseUpAsButton()
	{
        if (hasAccess && map.playerSelectionBoard.shopPanelBoxGameObject.transform.localScale == Vector3.zero
            && !map.playerSelectionBoard.IsPlayerPanelEnabled() && !this.map.confirmLevelBox.gameObject.activeInHierarchy)
        { 
			mAudioSource.PlayOneShot(clicAudioClip);
			map.TryToLoadLevel(levelData, playerLevelData, districtData);
		}
	}

	public void SetSelected(bool selected)
	{
		if (playerLevelData == null)
			return;
		// The halo's pulse from an earlier selection stops, so pulses never pile up.
		if (tweenScale != null)
			tweenScale.cancel();
		
		if (selected)
		{
			mSpriteRenderer.sprite = currentTexture;
			halloTexture.SetActive(true);
			// The halo pulses between scales 0.8 and 1.4, taking one second each way. It loops
			// until SetSelected cancels it.
			tweenScale = LeanTween.scale(halloTexture, new Vector3(1.4f, 1.4f, 1.4f), 1f).setLoopPingPong().setEase(LeanTweenType.easeInOutCirc).setFrom(new Vector3(0.8f, 0.8f, 0.8f));
		}
		else if (playerLevelData.levelIndex == 0)
		{
			halloTexture.SetActive(false);
			// The first level shows as opened if any level in the district is unlocked, if this is
			// district 0, or if the player has access. Otherwise its sprite is left as it was.
			if (lastLevelUnlocked >= 0 || districtData.id == 0)
			{
				mSpriteRenderer.sprite = openedTexture;
			}
			else if (hasAccess)
			{
				mSpriteRenderer.sprite = openedTexture;
			}
		}
		else
		{
			halloTexture.SetActive(false);
			// For later levels, a lastLevelUnlocked of -1 forces the lock sprite. If neither
			// branch applies, the earlier sprite stays.
			if (lastLevelUnlocked == -1)
			{
				mSpriteRenderer.sprite = lockedTexture;
			}
			else if (hasAccess)
			{
				mSpriteRenderer.sprite = openedTexture;
			}
		}
	}

	public void InitLevelNode(PlayerLevelData _data, LevelData _levelData, int mapIndex, int _lastLevelUnlocked, MapManager _map, DistrictData _districtData)
	{
		lastLevelUnlocked = _lastLevelUnlocked;
		levelData = _levelData;
		districtData = _districtData;
		playerLevelData = _data;
		levelIndex = levelData.index;
        // The label counts map positions from 1, so mapIndex 0 reads "1".
        mText.text = string.Empty + (mapIndex + 1);
        hasAccess = playerDataManager.HasAccessToLevel(playerLevelData.levelIndex, _districtData.id);
		map = _map;

		// The level the player last loaded, in the last loaded district, starts selected with the
		// pulsing halo.
		if (playerLevelData.levelIndex == playerDataManager.playerData.lastLevelLoaded 
		    && _districtData.id == playerDataManager.playerData.lastDistrictLoaded)
		{
			mSpriteRenderer.sprite = currentTexture;

			halloTexture.SetActive(true);
			tweenScale = LeanTween.scale(halloTexture, new Vector3(1.4f, 1.4f, 1.4f), 1f).setLoopPingPong().setEase(LeanTweenType.easeInOutCirc).setFrom(new Vector3(0.8f, 0.8f, 0.8f));
		}
		else 
		{
			halloTexture.SetActive(false);
			if (playerLevelData.levelIndex == 0 && hasAccess)
				mSpriteRenderer.sprite = openedTexture;
			else if (!hasAccess)
				mSpriteRenderer.sprite = lockedTexture;
			else
				mSpriteRenderer.sprite = openedTexture;
		}

		perfectObject.SetActive(playerLevelData.hasPerfect);

		// Stars are switched on from the first one and never switched off here. nbStars must not
		// exceed stars.Length.
		for (int i = 0; i < playerLevelData.nbStars; i++)
		{
			stars[i].SetActive(true);
		}
	}
}
