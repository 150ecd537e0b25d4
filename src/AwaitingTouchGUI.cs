/*
 * Pulses a touch icon and a hand icon in turn until stopped. StartEffect shows both icons and
 * starts the loop. StopEffect hides them, restores their starting scales of 1 and 1.25, and clears
 * the flag that ends the loop.
 */
using System.Collections;
using UnityEngine;

public class AwaitingTouchGUI : MonoBehaviour
{
	public RectTransform touchIcon;

	public RectTransform handIcon;

	private bool isActive;

	public void StartEffect()
	{
		isActive = true;
		touchIcon.gameObject.SetActive(true);
		handIcon.gameObject.SetActive(true);
		StartCoroutine(processEffect());
	}

	public IEnumerator processEffect()
	{
		while (isActive)
		{
			LeanTween.scale(touchIcon, new Vector3(1.25f, 1.25f, 1.25f), 0.35f);
			LeanTween.scale(handIcon, new Vector3(1f, 1f, 1f), 0.35f);
			yield return new WaitForSeconds(0.35f);
			LeanTween.scale(touchIcon, new Vector3(1f, 1f, 1f), 0.75f);
			LeanTween.scale(handIcon, new Vector3(1.25f, 1.25f, 1.25f), 0.75f);
			// isActive is read only at the top of the loop, so the loop ends after this wait once
			// StopEffect has run.
			yield return new WaitForSeconds(0.5f);
		}
	}

	public void StopEffect()
	{
		touchIcon.gameObject.SetActive(false);
		handIcon.gameObject.SetActive(false);
		touchIcon.localScale = new Vector3(1f, 1f, 1f);
		handIcon.localScale = new Vector3(1.25f, 1.25f, 1.25f);
		isActive = false;
	}
}
