/*
 * Sets up one district on the map once MapManager calls InitDistrictNode. It looks up the player's
 * progress for this district, passes each level's data to the matching LevelNodeGUI, and shows or
 * hides the star gate over the district.
 */
using UnityEngine;

public class DistrictNodeGUI : MonoBehaviour 
{
	DataManager dataManager;
	PlayerDataManager playerDataManager;
	PlayerDistrictData playerDistrictData;

	public DistrictData district;
	public LevelNodeGUI[] levels;

    public GameObject accessBloc;
    public TextMesh accessTextMesh;

	void Awake()
	{
		
	}

	public void InitDistrictNode(MapManager map)
	{
		dataManager = DataManager.GetInstance();
		playerDataManager = dataManager.getPlayerDataManager();
		playerDistrictData = playerDataManager.GetPlayerDistrictData(district.id);
		
		// Levels are matched by position: node i gets entry i of both the player's and the
		// district's level lists, so both lists need at least as many entries as there are nodes.
		for (int i = 0; i < levels.Length; i++)
		{
			levels[i].InitLevelNode(playerDistrictData.levels[i], dataManager.districts[district.id].levels[i], i,playerDistrictData.lastLevelUnlockedId, map, district);
		}

		// The gate hides once the star check passes. Otherwise it shows the player's stars against
		// the requirement, such as 12/20.
		if (accessBloc != null && playerDataManager.HasEnoughStarsForDistrict(district.id))
		{
			accessBloc.SetActive(false);
		}
		else if (accessBloc != null)
		{
			accessBloc.SetActive(true);
			accessTextMesh.text = playerDataManager.playerData.currentNbStars + "/" + district.unlockNbStars;
		}
	}

	void Start () 
	{
		
	}
}
