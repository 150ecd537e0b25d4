/*
 * Sets an animator trigger once when a "Player"-tagged collider enters, plays a sound chosen by
 * the animator object's name, and sends a "Trigger" message to an optional second object.
 * OnSpawned re-arms it so a respawned object can fire again.
 */
using UnityEngine;

public class AnimTrigger : MonoBehaviour
{
	private const string PLAYER_TAG = "Player";

	private bool hasTriggered;

	public Animator animator;

	public string animStateToTrigger;

	public GameObject additionalTarget;

	private Vector3 originPos;

	private Transform mTransform;

	private GlobalAnimSound globalSoundSystem;

	private void Awake()
	{
		if (animator != null)
		{
			animator.applyRootMotion = false;
		}
		globalSoundSystem = GlobalAnimSound.GetInstance();
	}

	private void OnSpawned()
	{
		// hasTriggered is only cleared when an animator is assigned.
		if (animator != null)
		{
			if (!string.IsNullOrEmpty(animStateToTrigger))
			{
				// Clearing a trigger left over from an earlier life keeps it from firing after the
				// Idle trigger is set.
				animator.ResetTrigger(animStateToTrigger);
			}
			hasTriggered = false;
			animator.SetTrigger("Idle");
		}
	}

	private void OnTriggerEnter(Collider coll)
	{
		if (!hasTriggered && coll.gameObject.tag.Equals(PLAYER_TAG))
		{
			hasTriggered = true;
			if (!string.IsNullOrEmpty(animStateToTrigger))
			{
				animator.SetTrigger(animStateToTrigger);
				PlaySound();
			}
			if (additionalTarget != null)
			{
				additionalTarget.SendMessage("Trigger");
			}
		}
	}

	private void PlaySound()
	{
		if (animator != null && globalSoundSystem != null)
		{
			// Matching is on the exact object name, and any name not listed plays no sound.
			switch (animator.name)
			{
			case "[FBX]-[PROPS]-[OBSTACLES]-Fan":
				globalSoundSystem.PlaySound(GlobalSound.FANS);
				break;
			case "[FBX]-[PROPS]-[OBSTACLES]-Kid":
				globalSoundSystem.PlaySound(GlobalSound.KIDS);
				break;
			case "[FBX]-[PROPS]-[OBSTACLES]-Worker":
				globalSoundSystem.PlaySound(GlobalSound.WORKER);
				break;
			}
		}
	}
}
