/*
 * Ladder mode settings: level, easy and medium lane counts, run price and power-up.
 */
using UnityEngine;

public class LadderModeData : ScriptableObject {
	public LevelData ladderLevelData;
	public int easyLaneQuantity = 5;
    public int mediumLaneQuantity = 5;
	public int priceForNewRun = 5;
	public PowerUpData goldenballPowerUpData;
}
