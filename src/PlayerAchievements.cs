/*
 * Serializable pair of an achievement type and its integer value.
 */
using System;

[Serializable]
public class PlayerAchievements
{
	public AchievementType type;

	public int value;

	public PlayerAchievements(AchievementType _type, int _value)
	{
		type = _type;
		value = _value;
	}
}
