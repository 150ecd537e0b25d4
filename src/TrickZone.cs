/*
 * Calls ActivateTrickZone on the avatar controller singleton, fetched in Awake, whenever a
 * Player-tagged collider enters.
 */
using UnityEngine;

public class TrickZone : MonoBehaviour
{
	private const string PLAYER_TAG = "Player";

	void Awake()
	{
		this.avatarController = AvatarController.GetInstance();
	}

	void OnTriggerEnter(Collider coll)
	{
		if (coll.gameObject.tag.Equals(PLAYER_TAG))
		{
			avatarController.ActivateTrickZone();
		}
	}

	private AvatarController avatarController = null;
}
