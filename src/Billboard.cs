/*
 * Each frame, turns this object to face the main camera.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
	private void Update()
	{
		base.transform.LookAt(Camera.main.transform.position, Vector3.up);
	}
}
