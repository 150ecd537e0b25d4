/*
 * Tells the player object's parent, by message, which sliding trigger it is inside, setting it on
 * enter and clearing it on exit.
 */
using UnityEngine;

public class SliddingTrigger : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{

	}

	void OnTriggerEnter(Collider coll)
	{
		if (coll.gameObject.tag == "Player")
		{
			coll.gameObject.transform.parent.SendMessage(
				"SetCurrentSliddingTrigger",
				this.gameObject);
		}
	}

	void OnTriggerExit(Collider coll)
	{
		if (coll.gameObject.tag == "Player")
		{
			coll.gameObject.transform.parent.SendMessage(
				"SetCurrentSliddingTriggerToNull"
			);
		}
	}
}
