using UnityEngine;

/// <summary>
/// Bobs the object around its start height while visible and freezes the phase while hidden, so it
/// resumes without a jump.
/// </summary>
public class FloatLoop : MonoBehaviour
{
	public float floatFactor = 0.1f;

	public float oscillationOffset = 0.1f;

	private Renderer itemRenderer;

	private float refe;

	private float lastTime;

	private float lastStop;

	private bool isVisible;

	private Transform myTransform;

	private Rigidbody mRigidbody;

	private Vector3 vectorToApply;

	private void Start()
	{
		// Random phase so nearby floaters do not move in unison.
		lastTime = Random.Range(0f, 3f);
		refe = base.transform.position.y;
		// Visibility is read from the first child renderer only.
		itemRenderer = base.GetComponentsInChildren<Renderer>()[0];
	}

	private void Awake()
	{
		myTransform = base.transform;
		mRigidbody = GetComponent<Rigidbody>();
	}

	private void Update()
	{
		if (!isVisible && lastStop == 0f)
		{
			lastStop = Time.time;
		}
		else if (isVisible)
		{
			// num is in [0,1]; e.g. a sine of 0 gives 0.5.
			float num = StaticMath.FastSineAndWrapPosNegPI((Time.time - lastTime) * floatFactor * 2f * Mathf.PI) * 0.5f + 0.5f;
			vectorToApply.x = myTransform.position.x * num + myTransform.position.x * (1f - num);
			// Works out to refe + oscillationOffset*(1 - 2num), so y swings between refe - offset
			// and refe + offset.
			vectorToApply.y = (refe - oscillationOffset) * num + (refe + oscillationOffset) * (1f - num);
			vectorToApply.z = myTransform.position.z * num + myTransform.position.z * (1f - num);
			mRigidbody.MovePosition(vectorToApply);
		}
		if (!isVisible && itemRenderer.isVisible)
		{
			// Shifts the phase origin by the time spent hidden, so the cycle continues where it
			// stopped.
			lastTime += Time.time - lastStop;
			lastStop = 0f;
		}
		isVisible = itemRenderer.isVisible;
	}
}
