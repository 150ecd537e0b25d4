/*
 * Moves the camera behind a target in each LateUpdate. It eases the yaw toward the target's yaw
 * and the height toward the target's height plus an offset. It then places itself a
 * speed-dependent distance behind, looks at the target and keeps the pitch it started with. The
 * On... methods swap the target and copy one preset tuning group into the live distance, height
 * and damping fields that LateUpdate reads; the death and carton cases share one group.
 * OnRunnerResume clears the pause flag set by the private OnRunnerPause.
 */
using UnityEngine;

public class RunnerSmoothFollow : MonoBehaviour {

	public Transform target;
	public Transform targetOnDead;    
    public Transform targetOnCarton;    
    public Transform targetOnEndOfLevel;
    public CameraEndingView endingView;
    public Transform targetOnRun;

    /// <summary>
    /// These live tuning values are read every frame; the mode methods overwrite them with their
    /// presets.
    /// </summary>
    [Space(20)]
	public float distance = 20.0f;
	public float height = 5.0f;
	public float heightDamping = 2.0f;
	public float rotationSnapTime = 0.3f;
    public float lookAtHeight;
    public float distanceSnapTime;
    public float distanceMultiplier;

    [Space(20)]
    public float distanceOnDeath = 2.75f;
    public float heightOnDeath = 2.0f;
    public float heightDampingOnDeath = 1.0f;
    public float rotationSnapTimeOnDeath = 1.0f;
    public float distanceSnapTimeOnDeath = 5.0f;
    public float distanceMultiplierOnDeath = 2.0f;

    [Space(20)]
    public float distanceOnEndOfLevel = 3.5f;
    public float heightOnEndOfLevel = 1.2f;
    public float heightDampingOnEndOfLevel = 1.0f;
    public float rotationSnapTimeOnEndOfLevel = 1.0f;
    public float distanceSnapTimeOnEndOfLevel;
    public float distanceMultiplierEndOfLevel = 0.10f;

    [Space(20)]
    public float distanceOnEnterTricksZone = 3.5f;
    public float heightOnEnterTricksZone = 1.2f;
    public float heightDampingOnEnterTricksZone = 1.0f;
    public float rotationSnapTimeOnEnterTricksZone = 1.0f;
    public float distanceSnapTimeOnEnterTricksZone;
    public float distanceMultiplierOnEnterTricksZone = 0.10f;

    [Space(20)]
    public float distanceOnRun = 4f;
    public float heightOnRun = 2.0f;
    public float heightDampingOnRun = 1.0f;
    public float rotationSnapTimeOnRun =0.2f;
    public float lookAtHeightOnRun;
    public float distanceSnapTimeOnRun;
    public float distanceMultiplierOnRun = 0.10f;
    

    [Space(20)]
    public float defaultHeightDamping = 20f;



    private Vector3 lookAtVector;
    private float usedDistance;
    private float wantedRotationAngle;
	private float wantedHeight;
	private float currentRotationAngle;
	private float currentHeight;
	private Quaternion currentRotation;
	private Vector3 wantedPosition;
	/// <summary>
	/// Velocities carried between frames by the SmoothDampAngle calls; they keep their values
	/// across mode switches and pauses.
	/// </summary>
	private float yVelocity = 0.0f;
	private float zVelocity = 0.0f;
	private float currentSpeed = 0f;
	private float refRotationXAngle;
	private float usedXDistance;
	private float xVelocity = 0.0f;
    private Transform mTransform;
    private bool isDead = false;
    private bool stopFollowingPlayerSpeed;
    private bool _runnerIsInPause = false;


    /// <summary>
    /// lookAtVector is built once here from lookAtHeight, so later changes to lookAtHeight do not
    /// move the look point. The starting pitch is stored so LateUpdate can reapply it.
    /// </summary>
    void Start()
    {
        mTransform = transform;
        lookAtVector = new Vector3(0, lookAtHeight, 0);
        refRotationXAngle = mTransform.eulerAngles.x;
    }

    void LateUpdate()
    {
        // While paused, the camera stays where it is and the damping velocities keep the values
        // they had.
        if (_runnerIsInPause)
        {
            return;
        }
		// When stopFollowingPlayerSpeed is set, speed adds nothing and the follow distance settles
		// on distance alone.
		if(!stopFollowingPlayerSpeed)
			currentSpeed = AvatarController.GetInstance().GetCurrentSpeed();
		else
			currentSpeed = 0;

		wantedHeight = target.position.y + height;
		// Height is eased by Lerp with the factor heightDamping × deltaTime; at 60 fps with
		// heightDamping 2, the camera closes about 3% of the gap each frame.
		currentHeight = mTransform.position.y;
		
		wantedRotationAngle = target.eulerAngles.y;
		currentRotationAngle = mTransform.eulerAngles.y;
		
		// Damp the rotation around the y-axis
		currentRotationAngle =  Mathf.SmoothDampAngle(currentRotationAngle, wantedRotationAngle, ref yVelocity, rotationSnapTime);

		// Damp the height
		currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
        
        // Starts from the target's position at the damped height; the rotated offset is then
        // added.
        wantedPosition = target.position;
        wantedPosition.y = currentHeight;

        // Eases toward distance plus speed times distanceMultiplier; for example, the run preset
        // at speed 20 gives 4 + 20 × 0.1 = 6. A snap time of 0, which several presets have by
        // default, is raised by Unity to a tiny minimum, so the distance jumps almost at once.
        usedDistance = Mathf.SmoothDampAngle(usedDistance, (distance + (currentSpeed * distanceMultiplier)), ref zVelocity, distanceSnapTime);
        // The offset is rotated by the damped yaw, which places the camera behind the target's
        // facing; usedXDistance is the sideways part.
        wantedPosition += Quaternion.Euler(0, currentRotationAngle, 0) * new Vector3(usedXDistance, 0, -usedDistance);

        mTransform.position = wantedPosition;
        
        mTransform.LookAt(target.position + lookAtVector);

        // LookAt would also tilt the camera, so restoring the starting x angle keeps the pitch
        // fixed and lets only yaw and roll follow.
        mTransform.eulerAngles = new Vector3(refRotationXAngle, mTransform.eulerAngles.y, mTransform.eulerAngles.z);

	}

    public void OnPlayerDies(bool _stopFollowingPlayerSpeed)
    {
        stopFollowingPlayerSpeed = _stopFollowingPlayerSpeed;
        isDead = true;
        target = targetOnDead;
        distance = distanceOnDeath;
        height = heightOnDeath;
        heightDamping = heightDampingOnDeath;
        rotationSnapTime = rotationSnapTimeOnDeath;
        distanceSnapTime = distanceSnapTimeOnDeath;
        distanceMultiplier = distanceMultiplierOnDeath;
    }

    /// <summary>
    /// Differs from OnPlayerDies only in its target and in leaving isDead unchanged.
    /// </summary>
    public void OnPlayerTakesCarton(bool _stopFollowingPlayerSpeed)
    {
        stopFollowingPlayerSpeed = _stopFollowingPlayerSpeed;
        target = targetOnCarton;
        distance = distanceOnDeath;
        height = heightOnDeath;
        heightDamping = heightDampingOnDeath;
        rotationSnapTime = rotationSnapTimeOnDeath;
        distanceSnapTime = distanceSnapTimeOnDeath;
        distanceMultiplier = distanceMultiplierOnDeath;
    }

    public void OnPlayerEndLevel(bool _stopFollowingPlayerSpeed)
    {
        stopFollowingPlayerSpeed = _stopFollowingPlayerSpeed;
        target = targetOnEndOfLevel;
        distance = distanceOnEndOfLevel;
        height = heightOnEndOfLevel;
        heightDamping = heightDampingOnEndOfLevel;
        rotationSnapTime = rotationSnapTimeOnEndOfLevel;
        distanceSnapTime = distanceSnapTimeOnEndOfLevel;
        distanceMultiplier = distanceMultiplierEndOfLevel;
        endingView.RunEndingSceneView();
    }

    /// <summary>
    /// Follows targetOnEndOfLevel, like OnPlayerEndLevel, but uses the tricks zone presets.
    /// </summary>
    public void OnPlayerEnterTricksZone(bool _stopFollowingPlayerSpeed)
    {
        stopFollowingPlayerSpeed = _stopFollowingPlayerSpeed;
        target = targetOnEndOfLevel;
        distance = distanceOnEnterTricksZone;
        height = heightOnEnterTricksZone;
        heightDamping = heightDampingOnEnterTricksZone;
        rotationSnapTime = rotationSnapTimeOnEnterTricksZone;
        distanceSnapTime = distanceSnapTimeOnEnterTricksZone;
        distanceMultiplier = distanceMultiplierOnEnterTricksZone;
        endingView.RunEndingSceneView();
    }

    public void OnPlayerRunAgain()
    {
        stopFollowingPlayerSpeed = false;
        isDead = false;
        target = targetOnRun;
        distance = distanceOnRun;
        height = heightOnRun;
        heightDamping = heightDampingOnRun;
        rotationSnapTime = rotationSnapTimeOnRun;
        distanceSnapTime = distanceSnapTimeOnRun;
        distanceMultiplier = distanceMultiplierOnRun;
        endingView.RunNormalSceneView();
    }

    public void ResetHeightDamping()
    {
        heightDamping = defaultHeightDamping;
    }

    private void OnRunnerPause()
    {
        _runnerIsInPause = true;
    }

    public void OnRunnerResume()
    {
        _runnerIsInPause = false;
    }
}
