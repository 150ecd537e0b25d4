/*
 * Component that attaches an obstacle pattern description to a scene object.
 */
using UnityEngine;

public class ObstaclePatternIdentity : MonoBehaviour {
	public ObstaclePatternData data;
}
