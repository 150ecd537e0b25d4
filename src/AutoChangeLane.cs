/*
 * Moves a shielded player sideways off an obstacle. While the player's collider stays in or leaves
 * this trigger, and the avatar is shielded and not waiting for a retry, it asks the shared
 * RunnerController to switch lane and reports this obstacle as passed.
 */
using UnityEngine;

public class AutoChangeLane : MonoBehaviour
{
	public RunnerController runnerController;
    public LaneChangeDirection mDirection;

	void Start() {
		runnerController = RunnerController.GetInstance();
	}
	
	void OnTriggerStay(Collider coll) {
        if (runnerController != null && coll.gameObject.tag.Equals("Player") && runnerController.avatarController.isShielded &&
            !runnerController.avatarController.WaitForRetry)
        {
            // LEFT maps to -1, and every other direction maps to +1.
            runnerController.SwitchLane(mDirection == LaneChangeDirection.LEFT ? -1f : 1f);
            runnerController.avatarController.PassObstacle(gameObject);
        }
	}
	
	void OnTriggerExit(Collider coll) {
        if (runnerController != null && coll.gameObject.tag.Equals("Player") && runnerController.avatarController.isShielded &&
            !runnerController.avatarController.WaitForRetry)
        {
            
            runnerController.SwitchLane(mDirection == LaneChangeDirection.LEFT ? -1f : 1f);
            runnerController.avatarController.PassObstacle(gameObject);
        }
	}
	
}
