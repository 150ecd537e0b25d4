/*
 * Serializable per-level save record holding a star count and two perfect-completion flags.
 */
using System;

[Serializable]
public class PlayerLevelData
{
	public int levelIndex;

	public int nbStars;

	public bool hasPerfect;

	public bool hasAlreadyWonPerfectReward;
}
