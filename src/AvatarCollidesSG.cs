/*
 * Forwards trigger enter and exit events to the avatar controller, but only for colliders whose
 * layer is selected in obstacleLayerMask; on enter it also passes the other object's tag.
 */
using UnityEngine;

public class AvatarCollidesSG : MonoBehaviour {

	public LayerMask obstacleLayerMask;
	public AvatarControllerSG avatarController;

	void OnTriggerEnter(Collider coll) 
	{
		// hit an obstacle in the mask
        int colliderMask = 1 << coll.gameObject.layer;
        // For layer 9 the mask is 512, so a nonzero AND means that layer is set in
        // obstacleLayerMask.
        if ((obstacleLayerMask.value & colliderMask) > 0 ) 
		{
			avatarController.StopsRunningAndMeetObstacle(coll.gameObject.tag,coll.gameObject);
            return;
        }
	}

    void OnTriggerExit(Collider coll)
    {
        int colliderMask = 1 << coll.gameObject.layer;
        if ((obstacleLayerMask.value & colliderMask) > 0)
        {
            avatarController.SetExitFromTrigger(coll.gameObject);
        }
    }
}
