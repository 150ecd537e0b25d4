/*
 * Returns each pooled pickup effect to the PickUpFXs spawn pool 0.3 seconds after it is enabled.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

public class DeactivateParticules : MonoBehaviour {
	
	public ParticleSystem particles;
	public SpawnPool mSpawnPool;
	
	void Awake() {
		mSpawnPool = GameObject.Find("PickUpFXs").GetComponent<SpawnPool>();
	}
	
	void OnEnable() {
		StartCoroutine("WaitForEnd");
	}
	
	IEnumerator WaitForEnd() {
		yield return new WaitForSeconds(0.3f);
		mSpawnPool.Despawn(this.transform);
	}
}
