/*
 * Serializable district save record holding its level records, with the last unlocked level id
 * defaulting to -1.
 */
using System;

[Serializable]
public class PlayerDistrictData
{
	public int districtId;

	public PlayerLevelData[] levels;

	public int lastLevelUnlockedId = -1;
}
