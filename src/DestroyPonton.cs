/*
 * When the player enters this trigger, the ponton level piece is despawned to the LD pool, after
 * any obstacle pattern it carries is detached and despawned to the Obstacles pool.
 */
using UnityEngine;

using PathologicalGames;

public class DestroyPonton : MonoBehaviour
{

    public GameObject ponton;
  
    
    void OnTriggerEnter( Collider coll)
    {
       
        if (coll.gameObject != null)
        {
           
			
          
            if(coll.gameObject.tag == "Player"){
			if(ponton.GetComponent<SplineLDData>() != null && ponton.GetComponent<SplineLDData>().currentObstaclePattern != null ){
				
					ponton.GetComponent<SplineLDData>().currentObstaclePattern.parent=null;
					PoolManager.Pools["Obstacles"].Despawn(ponton.GetComponent<SplineLDData>().currentObstaclePattern);
					
            }
				PoolManager.Pools["LD"].Despawn(ponton.transform);
			}
        }
    }
}
