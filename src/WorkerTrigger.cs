/*
 * Fires the animator's Hurt trigger the first time a Player-tagged collider enters, and ignores
 * every later entry.
 */
using UnityEngine;

public class WorkerTrigger : MonoBehaviour
{
	private const string PLAYER_TAG = "Player";

	public Animator mAnimator;

	private bool collided;

	private void OnTriggerEnter(Collider coll)
	{
		if (!collided && coll.gameObject.tag.Equals(PLAYER_TAG))
		{
			collided = true;
			mAnimator.SetTrigger("Hurt");
		}
	}
}
