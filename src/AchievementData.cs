/*
 * Asset listing one achievement type's threshold values, with identifier arrays that are matched
 * to them by index.
 */
using UnityEngine;

public class AchievementData : ScriptableObject {

    public int id;

    public AchievementType type;

    public int[] values;

    public string [] gameCenterIds_android;
	public string [] gameCenterIds_ios;

}
