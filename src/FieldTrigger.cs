/*
 * Forwards trigger entries from colliders in obstacleLayerMask to the FieldManager. A collider
 * tagged Target asks for a new target and any other asks for a new dummy. Further entries are then
 * ignored for 0.25 s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FieldTrigger : MonoBehaviour {
	private const string TARGET_TAG = "Target";
	public LayerMask obstacleLayerMask;
	public FieldManager soccerField;
	private bool checks = true;
	
	void Start () {
	
	}

	void OnTriggerEnter(Collider coll)
	{
		// Turns the layer number into its mask bit: layer 8 gives 256.
		int collisionLayer = (1 << coll.gameObject.layer);

		if(checks && (obstacleLayerMask.value & collisionLayer) > 0)
		{
			if(coll.gameObject.tag.Equals(TARGET_TAG))
			{
				soccerField.GenerateNextTarget();
			}
			else
			{
				soccerField.GenerateNextDummy ();
			}
			StartCoroutine(WaitForCooldown());
		}
	}

	private IEnumerator WaitForCooldown()
	{
		checks = false;
		yield return new WaitForSeconds(0.25f);
		checks = true;
	}
}
