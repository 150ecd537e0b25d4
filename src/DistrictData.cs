/*
 * Asset for a district, holding its name, type, path, stars needed to unlock, levels and endless
 * zone.
 */
using UnityEngine;

public class DistrictData : ScriptableObject {
	
	public int id;

	public string districtName;

	public DistrictType districtType;

	public string path;

	public int unlockNbStars;

	public LevelData[] levels;

	// Parent Zone Data
	public ZoneData endlessZoneData;
}
