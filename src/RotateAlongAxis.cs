using UnityEngine;

public class RotateAlongAxis : MonoBehaviour
{
	public float rotationSpeed;

	public RotationType currentRotation;

	private Rigidbody mRigidbody;

	private Quaternion deltaRotation;

	private Vector3 eulerAngleVelocity;

	private void Awake()
	{
		mRigidbody = GetComponent<Rigidbody>();
		// The velocity is set once in Awake, so later changes to the axis or speed are not picked up.
		switch (currentRotation)
		{
		case RotationType.X:
			eulerAngleVelocity = new Vector3(rotationSpeed, 0f, 0f);
			break;
		case RotationType.Y:
			eulerAngleVelocity = new Vector3(0f, rotationSpeed, 0f);
			break;
		case RotationType.Z:
			eulerAngleVelocity = new Vector3(0f, 0f, rotationSpeed);
			break;
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
		Rotate();
	}

	private void Rotate()
	{
		deltaRotation = Quaternion.Euler(eulerAngleVelocity * Time.deltaTime);
		mRigidbody.MoveRotation(mRigidbody.rotation * deltaRotation);
	}
}
