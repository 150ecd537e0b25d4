/*
 * Level asset: first-level flag, bonus pop chance defaulting to 50, trick frequency, name, path,
 * objectives, bonus order and zone.
 */
using UnityEngine;

public class LevelData : ScriptableObject {
	public int index;

	// Gameplay
	public bool IsFirstLevel;
    public float bonusPopChance = 50f;

	public int tricksFrequency = 5;
	public string levelName;

    public string path;

	public ObjectiveData [] objectives;

	public BonusData [] bonusOrder;
	
	//Other
	public ZoneData zoneData;
}
