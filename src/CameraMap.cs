public class CameraMap : UnityEngine.MonoBehaviour {

	private UnityEngine.Camera mCamera;
	public UnityEngine.Transform target;
	
	public float distance = 15;

	private bool followPlayer = true;

	public LevelAttributes levelAttributes;

	//the game level boundaries
	private UnityEngine.Rect levelBounds;
	
	public float springiness = 4.0f;

	// Use this for initialization
	void Awake () {
		mCamera = this.GetComponent<UnityEngine.Camera> ();
		levelBounds = levelAttributes.bounds;
	}

	/// <summary>
	/// Lerping with deltaTime times springiness closes that fraction of the gap each step; at 4 and
	/// a 0.02 step, 8 percent.
	/// </summary>
	void FixedUpdate ()
	{
		if (!followPlayer)
		{
			return;
		}
		
		UnityEngine.Vector3 goalPosition = GetGoalPosition ();

		this.transform.position = UnityEngine.Vector3.Lerp(this.transform.position, goalPosition, UnityEngine.Time.deltaTime * springiness);
	}

	/// <summary>
	/// The camera is moved temporarily so that the viewport-to-world conversions are measured from
	/// the candidate position, and it is restored before returning.
	/// </summary>
	UnityEngine.Vector3 GetGoalPosition () {
		//If we don't have a target, simply use our current position.
		if (!target) { // If we don't have a target
			return this.transform.position; // Return our current position
		}
		
		float distanceRatio = 1.0f; // Make sure we initialize our distance ratio to 1
		
		// Create a target position based on the target's position and the maximum distance
		// (using the distanceRatio)
		UnityEngine.Vector3 targetPosition = target.position + new UnityEngine.Vector3(0, 0, -distance*distanceRatio);
		
		// Create a vector to describe any adjustments made in order to keep the camera inside
		// the level.
		UnityEngine.Vector3 adjustments = new UnityEngine.Vector3(0, 0, 0);
		
		// Cache our current position
		UnityEngine.Vector3 originalPosition = this.transform.position;
		
		// Temporarily move the camera to our targetPosition.  At this new position, we can check if
		// the target us withing the level.
		this.transform.position = targetPosition;
		
		// Create a local variable to store the position of the player as it appears relitive to the camera.
		UnityEngine.Vector3 viewportPosition = mCamera.WorldToViewportPoint(target.position);
		
		// Create a position in world space that represents the upper right hand corner of the camera.
		UnityEngine.Vector3 upperLimit = mCamera.ViewportToWorldPoint(
			new UnityEngine.Vector3(1.0f, 1.0f, viewportPosition.z));
		
		// Take the difference between the current position and the desired limit
		// and assign our desired adjustments accordingly.  If negative, we are out of bounds.
		adjustments.x = UnityEngine.Mathf.Min(levelBounds.xMax - upperLimit.x, 0);
		// First pass: if the top-right corner passes xMax/yMax, the shift is negative and pulls
		// the camera back in.
		adjustments.y = UnityEngine.Mathf.Min(levelBounds.yMax - upperLimit.y, 0);
		
		// Update our target position by moving it based on the over-extended amount.
		targetPosition = targetPosition + adjustments;
		
		
		// The lower-left corner must be measured after the first shift, so the position is updated
		// again before that check.
		this.transform.position = targetPosition;
		
		// Create a position in world space that represents the lower left hand corner of the camera.
		UnityEngine.Vector3 lowerLimit = mCamera.ViewportToWorldPoint(
			new UnityEngine.Vector3(0.0f, 0.0f, viewportPosition.z));
		
		// Take the difference between the current position and the desired limit
		// and assign our desired adjustments accordingly.  If positive, we are out of bounds.
		adjustments.x = UnityEngine.Mathf.Max(levelBounds.xMin - lowerLimit.x, 0);
		// Second pass: a positive shift pushes the camera up or right, so when the view is larger
		// than the bounds the lower edge wins.
		adjustments.y = UnityEngine.Mathf.Max(levelBounds.yMin - lowerLimit.y, 0);
		
		// Update our target position by moving it based on the over-extended amount.
		targetPosition = targetPosition + adjustments;
		
		// Reset our position to the original position.  This fixes any issues we could
		// have when moving the camera back to the original position and moving to our
		// desired position over time.
		this.transform.position = originalPosition;
		
		return targetPosition;
	}
}
