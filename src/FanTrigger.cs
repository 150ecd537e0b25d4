/*
 * Sets the animator's "Hurt" trigger only on the first "Player"-tagged collider entry, because the
 * flag is never reset.
 */
using UnityEngine;

public class FanTrigger : MonoBehaviour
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
