using UnityEngine;



public class CheckNextLDPartTrigger : MonoBehaviour
{
	// We store the reference of the LDChecker instance
	public LDChecker ld;

    public bool IsEnabled = true;

    private static string PLAYER_TAG = "Player";

	/// <summary>
	/// Fires only while IsEnabled. ld is never looked up here, so it must be assigned.
	/// </summary>
	void OnTriggerEnter(Collider coll) {
        if (ld != null && IsEnabled && coll.gameObject.tag.Equals(PLAYER_TAG))
        {
			ld.OnPlayerReachNextLDCheckpoint();	
		}
	}

  
}
