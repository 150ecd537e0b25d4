/*
 * Flags whether an obstacle can be destroyed by shooting or dashing.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{
	public bool destroyByShoot = false;
	public bool destroyByDash = false;
}
