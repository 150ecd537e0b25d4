/*
 * Shakes this object with staggered punch rotations about three axes, then snaps its local
 * position and rotation back to zero after a fixed wait. The two variants use different tween
 * lengths and waits.
 */
using System.Collections;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
	private Transform mTransform;

	private void Awake()
	{
		mTransform = base.transform;
	}

	public void OnShake()
	{
		// Coroutines cannot start on an inactive object, so the shake is skipped when this object
		// is not active in the hierarchy.
		if (mTransform.gameObject.activeInHierarchy)
		{
			StartCoroutine(DoShake());
		}
	}

	private IEnumerator DoShake()
	{
		// Each tween repeats three times, and the later tweens start after 0.025 s and 0.25 s
		// delays, so the three axes peak at different moments.
		LeanTween.rotateAround(base.gameObject, Vector3.up, 1f, 0.1f).setEase(LeanTweenType.punch).setLoopClamp()
			.setRepeat(3);
		LeanTween.rotateAroundLocal(base.gameObject, Vector3.right, 1f, 0.125f).setEase(LeanTweenType.punch).setLoopClamp()
			.setRepeat(3)
			.setDelay(0.025f);
		LeanTween.rotateAroundLocal(base.gameObject, Vector3.forward, -1f, 0.15f).setEase(LeanTweenType.punch).setLoopClamp()
			.setRepeat(3)
			.setDelay(0.25f);
		// Reset runs once the last tween (0.25 s delay, three passes of 0.15 s) is over.
		yield return new WaitForSeconds(0.7f);
		Reset();
	}

	public void OnSmallShake()
	{
		if (mTransform.gameObject.activeInHierarchy)
		{
			StartCoroutine(DoSmallShake());
		}
	}

	private IEnumerator DoSmallShake()
	{
		LeanTween.rotateAroundLocal(base.gameObject, Vector3.up, 1f, 0.05f).setEase(LeanTweenType.punch).setLoopClamp()
			.setRepeat(3);
		LeanTween.rotateAroundLocal(base.gameObject, Vector3.right, 1f, 0.06f).setEase(LeanTweenType.punch).setLoopClamp()
			.setRepeat(3)
			.setDelay(0.025f);
		LeanTween.rotateAroundLocal(base.gameObject, Vector3.forward, -1f, 0.075f).setEase(LeanTweenType.punch).setLoopClamp()
			.setRepeat(3)
			.setDelay(0.25f);
		yield return new WaitForSeconds(0.2f);
		Reset();
	}

	public void Reset()
	{
		mTransform.localPosition = Vector3.zero;
		mTransform.localEulerAngles = Vector3.zero;
	}
}
