/// <summary>
/// Value structs pairing run bonus data with random and timing flags.
/// </summary>
public struct RunBonusStruct
{
	public RunBonusData runBonusData;
	public bool isRandom;
}

public struct RunCurrentBonusData
{
	public float delay;
	public RunBonusData newBonus;
	public bool isRandom;
	public bool stopBeforeLaunchingNew;
}
