/*
 * Plays a random animator trigger from a list the first time a "Player"-tagged collider enters.
 * OnSpawned returns it to Idle and re-arms it.
 */
using UnityEngine;

public class BounceCone : MonoBehaviour
{
	private const string PLAYER_TAG = "Player";

	private bool collided;

	public Animator mAnimator;

	public string[] triggerStateNames;

	private void Awake()
	{
		mAnimator.applyRootMotion = false;
	}

	private void OnSpawned()
	{
		mAnimator.Play("Idle");
		collided = false;
	}

	private void OnTriggerEnter(Collider coll)
	{
		if (!collided && coll.gameObject.tag.Equals(PLAYER_TAG))
		{
			collided = true;
			// The integer Random.Range excludes its maximum, so this index always stays inside the
			// array.
			mAnimator.SetTrigger(triggerStateNames[Random.Range(0, triggerStateNames.Length)]);
		}
	}
}
