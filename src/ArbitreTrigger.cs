/*
 * Walks a referee forward and back with a whistle sound and shows a yellow or red card on a UI
 * image. When the fault count reaches two, a second referee animator also plays.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ArbitreTrigger : MonoBehaviour
{
	public Animator mAnimator;

	public Animator mAnimator_RedArbitre;

	public GameObject cartonBlock;

	public Image carton;

	public Sprite carton_jaune;

	public Sprite carton_rouge;

	public AudioSource mAudioSource;

	public AudioClip refereeAudioClip;

	private void Start()
	{
	}

	public void ResetCartons()
	{
		carton.sprite = carton_jaune;
		carton.enabled = false;
		cartonBlock.SetActive(false);
	}

	public void FakeFault()
	{
		StartCoroutine("PlayArbitre");
		mAudioSource.PlayOneShot(refereeAudioClip);
	}

	public void Fault(int nbFault)
	{
		// Stopping coroutines first restarts the forward/back sequence, so a "BCK" trigger still
		// pending from an earlier call cannot fire partway through the new one.
		StopAllCoroutines();
		StartCoroutine("PlayArbitre");
		cartonBlock.SetActive(true);
		carton.enabled = true;
		mAudioSource.PlayOneShot(refereeAudioClip);
		// For example, nbFault 1 shows the yellow card, while 2 or more shows the red card and
		// starts the red referee.
		if (nbFault >= 2)
		{
			carton.sprite = carton_rouge;
			StartCoroutine("PlayArbitre_Red");
		}
		else
		{
			carton.sprite = carton_jaune;
		}
	}

	private IEnumerator PlayArbitre()
	{
		mAnimator.SetTrigger("FWD");
		yield return new WaitForSeconds(1.5f);
		mAnimator.SetTrigger("BCK");
	}

	private IEnumerator PlayArbitre_Red()
	{
		mAnimator_RedArbitre.SetTrigger("FWD");
		yield return new WaitForSeconds(1.5f);
		mAnimator_RedArbitre.SetTrigger("BCK");
	}
}
