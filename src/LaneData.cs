/*
 * Lane asset holding an id, a lane type and a lane name.
 */
using UnityEngine;

public class LaneData : ScriptableObject {
	public int id;

	public LaneType laneType;

	public string laneName = string.Empty;
}
