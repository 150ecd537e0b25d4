/*
 * Plays the player's celebration animation and sound for a QTE outcome, using the QTE's own
 * success trigger or a fixed fail trigger.
 */
using UnityEngine;

public class QteCelebrationResult : QteResult {

	public Animator playerAnimator;
	public AudioSource mAudioSource;
	public AudioClip failAudioClip;
	public AudioClip successAudioClip;

	public override void ShowResult(QteData result){
		base.ShowResult(result);
		playerAnimator.SetTrigger("Celebration");
		playerAnimator.SetTrigger(result.successAnimation);
		mAudioSource.PlayOneShot(successAudioClip);
	}

	public void Fail(){
		playerAnimator.SetTrigger("Celebration");
		playerAnimator.SetTrigger("Celebration_Fail");
		mAudioSource.PlayOneShot(failAudioClip);
	}
}
