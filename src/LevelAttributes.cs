/*
 * Holds the level's x/y bounds rectangle, which CameraMap reads in Awake to keep its view inside.
 * In the scene view it draws the rectangle's four edges at z=0 in translucent green.
 */
using UnityEngine;

public class LevelAttributes : MonoBehaviour {

	public Rect bounds;
	
	private Color sceneViewDisplayColor = new Color(0.2f, 0.74f, 0.27f, 0.5f);
	
	void OnDrawGizmos()
	{
		Gizmos.color = sceneViewDisplayColor;
		Vector3 topLeft = new Vector3(bounds.xMin, bounds.yMax, 0);
		Vector3 bottomLeft = new Vector3(bounds.xMin, bounds.yMin, 0);
		Vector3 topRight = new Vector3(bounds.xMax, bounds.yMax, 0);
		Vector3 bottomRight = new Vector3(bounds.xMax, bounds.yMin, 0);
		Gizmos.DrawLine(topLeft, bottomLeft);
		Gizmos.DrawLine(bottomLeft, bottomRight);
		Gizmos.DrawLine(bottomRight, topRight);
		Gizmos.DrawLine(topRight, topLeft);
	}
}
