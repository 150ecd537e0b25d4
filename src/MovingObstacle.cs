/*
 * Drives an obstacle forward with its rigidbody once the run has started, while the avatar
 * controller SG is not Activated. With isTriggered set, it waits until a TriggerObstacle message
 * sets hasBeenTriggered; the matching DeactivateTrigger collider clears it again, optionally
 * braking with animation and sound. OnSpawned resets flags and position for each reuse.
 */
using UnityEngine;

public class MovingObstacle : MonoBehaviour
{
	public float speed = 5f;
	public bool isTriggered = false;
	private bool IsActive = true;
	private bool hasBeenTriggered = false;
	public bool carCanBrake = false;

	public Animator animPool;

	private const string DEACTIVATE_TAG = "DeactivateTrigger";

	private Transform mTransform;
	private Rigidbody mRigidBody;
	/// <summary>
	/// Captured in Awake so OnSpawned can put the obstacle back where it started.
	/// </summary>
	private Vector3 localPositionOnStart;

	private AvatarControllerSG avatarControllerSG;
	private RunnerController runnerController;
	GlobalAnimSound globalSoundSystem;

	// Use this for initialization
	void Awake()
	{
		mTransform = transform;
		localPositionOnStart = mTransform.localPosition;
		mRigidBody = GetComponent<Rigidbody>();
		globalSoundSystem = GlobalAnimSound.GetInstance();

		if (animPool != null)
		{
			animPool.applyRootMotion = false;
		}
	}

	void Start()
	{
		if (animPool != null)
		{
			animPool.SetTrigger("Drive");
		}
	}

	void OnSpawned()
	{
		// Singletons are fetched only on spawn; until then runnerController is null and Update
		// does not move the obstacle.
		avatarControllerSG = AvatarControllerSG.GetInstance();
		runnerController = RunnerController.GetInstance();

		IsActive = true;
		hasBeenTriggered = false;

		if (animPool != null)
		{
			animPool.Play("Idle");
		}
		mTransform.localPosition = localPositionOnStart;
	}

	void OnTriggerEnter(Collider coll)
	{
		if (coll.gameObject.tag.Equals(DEACTIVATE_TAG))
		{
			DeactivateObstacle(coll);
		}
	}

	void TriggerObstacle()
	{
		hasBeenTriggered = true;
	}

	void DeactivateObstacle(Collider coll)
	{
		// Only a DeactivateTrigger whose TriggerObstacle target is this object counts; others are
		// ignored.
		if (coll.gameObject.GetComponent<TriggerObstacle>() != null
		   && coll.gameObject.GetComponent<TriggerObstacle>().target == gameObject)
		{

			if (carCanBrake)
			{
				animPool.SetTrigger("Brake");
				if (globalSoundSystem != null)
				{
					globalSoundSystem.PlaySound(GlobalSound.BRAKE);
				}
			}
			// Stops a trigger-gated obstacle; one without isTriggered keeps moving.
			hasBeenTriggered = false;
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (IsActive && runnerController != null && runnerController.startRun)
		{
			//Bonus Collect véhicule non actif pendant le bonus
			if (avatarControllerSG == null || (avatarControllerSG != null && !avatarControllerSG.Activated))
			{
				//Si on détecte un objet déclencheur, on attends d'avoir un feedback
				//avec la collision du joueur
				if ((isTriggered && hasBeenTriggered) || !isTriggered)
				{
					// Example: speed 5 at 60 fps advances about 0.083 units per frame along local
					// forward.
					mRigidBody.MovePosition(mRigidBody.position + mTransform.forward * speed * Time.deltaTime);
				}
			}
		}
	}

	void DeactivateMovingObjects(bool disable)
	{
		// A gated obstacle not yet triggered ignores this call, so IsActive stays as it was.
		if ((isTriggered && hasBeenTriggered) || !isTriggered)
		{
			IsActive = !disable;
		}
	}
}
