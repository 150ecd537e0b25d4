using UnityEngine;

/// <summary>
/// Sends TriggerObstacle to target once per spawn, on the first player contact.
/// </summary>
public class TriggerObstacle : MonoBehaviour
{
	// On veut savoir quel objet s'est déclenché
	public GameObject target;

	// Pour ne faire qu'un trigger
	public bool onlyForDeactivate = false;

	private const string PLAYER_TAG = "Player";
	private bool triggered = false;

	void OnSpawned()
	{
		triggered = false;
	}

	void OnTriggerEnter(Collider coll)
	{
		// The flag is only cleared in OnSpawned, so later contacts are ignored.
		if (!onlyForDeactivate && !triggered && target != null && coll.gameObject.tag.Equals(PLAYER_TAG))
		{
			triggered = true;
			target.SendMessage("TriggerObstacle");
		}
	}
}
