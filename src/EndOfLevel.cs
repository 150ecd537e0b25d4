using UnityEngine;
using System.Collections;

public class EndOfLevel : MonoBehaviour {
	private const string PLAYER_TAG = "Player";
	public GameObject[] fxs;
    public float delay;

	// We store the reference of the LDChecker instance
	public LDChecker ld;
	
	void Awake() {
		// Overwrites any reference set on ld.
		ld = LDChecker.GetInstance();
		
	}
	
	void OnTriggerEnter(Collider coll) {
		// The level end is reported at once, but the effects appear only after delay seconds. Each
		// entry starts a new coroutine.
		if(coll.gameObject.tag.Equals(PLAYER_TAG)) {
            ld.OnPlayerReachedEndOfLevel();	
            StartCoroutine(PlayFx());
		}
	}

    IEnumerator PlayFx(){
        yield return new WaitForSeconds(delay);
        //Activating the End of Level Fx's
        for(int i=0;i<fxs.Length;i++)
        {
            fxs[i].SetActive(true);
        }
    }
}
