/*
 * ScriptableObject holding the player's saved progress: money (50 by default), per-district level
 * records, shop purchases, daily reward state, daily endless-run state and achievements.
 */
using System;
using UnityEngine;

public class PlayerData : ScriptableObject
{
	public int currentMoney = 50;

	public PlayerDistrictData[] districts;

	public PlayerShopBuys shopBuys;

	public int lastLevelLoaded;

	public int lastDistrictLoaded;

	public int currentBalls;

	public int currentNbStars;

	public DateTime lastDailyReward;

	public bool hasMetTricksZone;

	public int dailyEndless_bonusRunStatus;

	public int dailyEndlessRun_occurency = -1;

	public DateTime lastDailyRunReset;

	public PlayerEndlessModeTry[] dailyRuns;

	public PlayerAchievements[] playerAchievements;

	public int nbSuperStarts;

	public bool IntroSeen;
}
