/*
 * Loops two landscape pieces along Z forever with LeanTween. Each piece moves to z=180, then its
 * completion callback snaps it back to z=-180 and starts the same move again.
 */
using UnityEngine;

public class BusLandscapeScroller : MonoBehaviour {

	public UnityEngine.GameObject landscapeA;
	public UnityEngine.GameObject landscapeB;

	private LTDescr tweenA;
	private LTDescr tweenB;

	public float movementDuration = 5f;
	
	// Use this for initialization
	void Start () 
	{
		tweenA = LeanTween.moveZ(landscapeA, 180, movementDuration * 2).setOnComplete(A_complete);
		// B's first pass takes half as long as every later pass, so the two pieces stay staggered
		// instead of moving in step.
		tweenB = LeanTween.moveZ(landscapeB, 180, movementDuration).setOnComplete(B_complete);
	}

	private void A_complete()
	{
		landscapeA.transform.position = new Vector3(landscapeA.transform.position.x, landscapeA.transform.position.y, -180);
		tweenA = LeanTween.moveZ(landscapeA, 180, movementDuration * 2).setOnComplete(A_complete);
	}

	private void B_complete()
	{
		landscapeB.transform.position = new Vector3(landscapeB.transform.position.x, landscapeB.transform.position.y, -180);
		tweenB = LeanTween.moveZ(landscapeB, 180, movementDuration * 2).setOnComplete(B_complete);
	}

}
