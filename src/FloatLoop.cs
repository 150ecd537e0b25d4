/*
 * Bobs a rigidbody around its starting height on a sine wave while its first renderer is visible.
 * Any time spent off screen shifts the phase, so the motion resumes where it paused.
 */
using UnityEngine;

public class FloatLoop : MonoBehaviour
{
	public float floatFactor = 0.1f;

	public float oscillationOffset = 0.1f;

	private Renderer itemRenderer;

	private float startHeight;

	private float lastTime;

	private float lastStop;

	private bool isVisible;

	private Transform myTransform;

	private Rigidbody mRigidbody;

	private Vector3 vectorToApply;

	private void Start()
	{
		lastTime = Random.Range(0f, 3f);
		startHeight = base.transform.position.y;
		// At least one renderer is needed on this object or its children, and index 0 takes the
		// first one found.
		itemRenderer = base.GetComponentsInChildren<Renderer>()[0];
	}

	private void Awake()
	{
		myTransform = base.transform;
		mRigidbody = GetComponent<Rigidbody>();
	}

	private void Update()
	{
		// lastStop records when the object stopped being visible, and zero means no time has been
		// recorded yet.
		if (!isVisible && lastStop == 0f)
		{
			lastStop = Time.time;
		}
		else if (isVisible)
		{
			// blend is in [0,1]; e.g. a sine of 0 gives 0.5.
			float blend = StaticMath.FastSineAndWrapPosNegPI((Time.time - lastTime) * floatFactor * 2f * Mathf.PI) * 0.5f + 0.5f;
			vectorToApply.x = myTransform.position.x * blend + myTransform.position.x * (1f - blend);
			// Works out to startHeight + oscillationOffset*(1 - 2blend), so y swings between startHeight - offset
			// and startHeight + offset.
			vectorToApply.y = (startHeight - oscillationOffset) * blend + (startHeight + oscillationOffset) * (1f - blend);
			vectorToApply.z = myTransform.position.z * blend + myTransform.position.z * (1f - blend);
			mRigidbody.MovePosition(vectorToApply);
		}
		if (!isVisible && itemRenderer.isVisible)
		{
			// For example, if the object is hidden from time 10 to 14, lastTime grows by 4, so the
			// sine continues from its value at time 10.
			lastTime += Time.time - lastStop;
			lastStop = 0f;
		}
		isVisible = itemRenderer.isVisible;
	}
}
