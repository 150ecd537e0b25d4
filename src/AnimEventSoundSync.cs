/*
 * Plays a one-shot sound on a shared AudioSource for each animation-event kind, picking the clip
 * from the enum value passed to SyncSound.
 */
using UnityEngine;

public class AnimEventSoundSync : MonoBehaviour
{
	public AudioSource mAudioSource;

	public AudioClip footStepLeft_clip;

	public AudioClip footStepRight_clip;

	public AudioClip jump_clip;

	public AudioClip land_clip;

	public AudioClip juggle_clip;

	public void SyncSound(AnimEventSyncType type)
	{
		// A value outside the five listed cases falls through the switch and plays nothing.
		switch (type)
		{
		case AnimEventSyncType.FOOT_STEP_LEFT:
			mAudioSource.PlayOneShot(footStepLeft_clip);
			break;
		case AnimEventSyncType.FOOT_STEP_RIGHT:
			mAudioSource.PlayOneShot(footStepRight_clip);
			break;
		case AnimEventSyncType.JUMP:
			mAudioSource.PlayOneShot(jump_clip);
			break;
		case AnimEventSyncType.JUMP_LANDING:
			mAudioSource.PlayOneShot(land_clip);
			break;
		case AnimEventSyncType.JUGGLE:
			mAudioSource.PlayOneShot(juggle_clip);
			break;
		}
	}
}
