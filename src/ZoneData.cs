/*
 * Describes a zone: its first and last lane objects, four lane groups by curve shape, a ladder
 * district, a parent zone and an ambiance. Each lane group lists its obstacle patterns in full and
 * also split into easy, medium and hard sets. Each pattern carries a name, a difficulty and a
 * type.
 */
using UnityEngine;
using System;

public class ZoneData : ScriptableObject {
	public string name;

    public int ladderWorldId;

    public GameObject firstLane;
	public GameObject lastLane;

	public ZoneLaneData[] straightLanes;
	public ZoneLaneData[] tCurveLanes;
	public ZoneLaneData[] leftCurveLanes;
	public ZoneLaneData[] rightCurveLanes;

	public DistrictData ladderDistrictData;

	public ZoneData parentZone;

	public AmbianceIdentityData ambiance;
}

[Serializable]
public class ZoneLaneData
{
	public string laneName;

	public ObstaclePatternData[] obstaclePatterns;

	public ObstaclePatternData[] easyObstaclePatterns;

	public ObstaclePatternData[] mediumObstaclePatterns;

	public ObstaclePatternData[] hardObstaclePatterns;
}

[Serializable]
public class ObstaclePatternData
{
	public string patternName;

	public ObstaclePatternDifficultyType difficulty;

	public ObstaclePatternType type;
}
