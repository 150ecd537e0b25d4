/*
 * Enums for bus travel direction and turning direction, each with NONE.
 */
using UnityEngine;

public enum BusMovementType
{
	NONE,
	FRONT,
	BACK
}

public enum BusRotationType
{
	NONE,
	LEFT,
	RIGHT
}
