/*
 * Gives an object an endless idle wobble: a shake-eased rotation around the forward axis and a
 * small vertical bob. Each uses a random amplitude and a sign chosen once per instance, and both
 * are cancelled in OnDespawned.
 */
using UnityEngine;

public class VehiculeIdleFX : MonoBehaviour
{
	private LTDescr rotateTween;

	private LTDescr moveTween;

	public float yPosMinAmount = 0.001f;

	public float yPosMaxAmount = 0.005f;

	public float verticalMoveDuration = 0.5f;

	public float forwardAxisMinAmount = 0.05f;

	public float forwardAxisMaxAmount = 0.2f;

	public float forwardAxisRotationDuration = 0.3f;

	private int direction = 1;

	private void Awake()
	{
		// Picks +1 or -1 with roughly even odds, so instances do not all tilt and bob the same
		// way.
		direction = ((Random.value > 0.5f) ? 1 : (-1));
	}

	private void Start()
	{
		rotateTween = LeanTween.rotateAround(base.gameObject, Vector3.forward, Random.Range(forwardAxisMinAmount, forwardAxisMaxAmount) * direction, forwardAxisRotationDuration).setEase(LeanTweenType.easeShake).setLoopClamp()
			.setRepeat(-1);
		// The target is the current local y plus a small offset, for example 0 + 0.003 × 1. The
		// 0.25 s delay keeps the bob out of step with the rotation.
		moveTween = LeanTween.moveY(base.gameObject, base.transform.localPosition.y + Random.Range(yPosMinAmount, yPosMaxAmount) * direction, verticalMoveDuration).setEase(LeanTweenType.easeShake).setLoopClamp()
			.setRepeat(-1)
			.setDelay(0.25f);
	}

	private void OnDespawned()
	{
		// Both tweens repeat forever (-1), so they are cancelled here by their ids.
		LeanTween.cancel(base.gameObject, rotateTween.uniqueId);
		LeanTween.cancel(base.gameObject, moveTween.uniqueId);
	}
}
