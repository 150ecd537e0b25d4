using UnityEngine;

/**
* This component disables the game object on awake
*/
public class LowDeviceDisabler : MonoBehaviour {

	
	// Use this for initialization
	void Awake () 
	{
			// Awake runs once per instance, so the object stays inactive until something
			// reactivates it.
			this.gameObject.SetActive(false);
	}
}
