/*
 * Tweens this object's local position and rotation over two seconds, either to a configured ending
 * pose or back to the zero local pose, using one shared easing type.
 */
using UnityEngine;

public class CameraEndingView : MonoBehaviour
{
	public Vector3 posToApply;

	public Vector3 rotToApply;

	public LeanTweenType easeType;

	private Transform mTransform;

	private void Awake()
	{
		mTransform = base.transform;
	}

	private void Start()
	{
	}

	public void RunEndingSceneView()
	{
		LeanTween.moveLocal(base.gameObject, posToApply, 2f).setEase(easeType);
		LeanTween.rotateLocal(base.gameObject, rotToApply, 2f).setEase(easeType);
	}

	public void RunNormalSceneView()
	{
		LeanTween.moveLocal(base.gameObject, Vector3.zero, 2f).setEase(easeType);
		LeanTween.rotateLocal(base.gameObject, Vector3.zero, 2f).setEase(easeType);
	}
}
