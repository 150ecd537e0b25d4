/*
 * Shows a flash image and sets a "Flash" trigger on each Trigger call, hiding the image one second
 * after the latest call. The sound never overlaps itself.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PhotoFlashTrigger : MonoBehaviour
{
	public Image flashImage;

	public Animator mAnim;

	public AudioSource mAudioSource;

	private bool canPlaySound = true;

	private Transform mTransform;

	private void Awake()
	{
		mTransform = base.transform;
	}

	public void Trigger()
	{
		flashImage.enabled = true;
		// StopCoroutine by name only stops coroutines that were started by name, so both calls
		// here use the string.
		StopCoroutine("WaitAndReset");
		StartCoroutine("WaitAndReset");
		if (canPlaySound)
		{
			StartCoroutine(PlaySound());
		}
	}

	private IEnumerator PlaySound()
	{
		canPlaySound = false;
		mAudioSource.Play();
		yield return new WaitForSeconds(mAudioSource.clip.length);
		canPlaySound = true;
	}

	private IEnumerator WaitAndReset()
	{
		mAnim.SetTrigger("Flash");
		yield return new WaitForSeconds(1f);
		flashImage.enabled = false;
	}
}
