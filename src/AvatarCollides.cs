/*
 * Handles the avatar's trigger hits by layer. A photograph layer fires a photo flash. An obstacle
 * layer either stops the run with a random hurt sound or, when the avatar is shielded, lets it
 * pass. A fault layer records a running fault unless the avatar is shielded or immune to the
 * judge.
 */
using UnityEngine;

public class AvatarCollides : MonoBehaviour {
	
	public LayerMask obstacleLayerMask;
	
	public LayerMask faultObstacleLayerMask;
	public LayerMask photographLayerMask;

	public AvatarController avatarController;

	private AvatarRunBonusManager runBonusManager;
	
	public AudioSource mAudioSource;
	public AudioClip[] genericHurAudioClips;
	public AudioClip destroyObstacleAudioClip;
	
	void Start(){
		runBonusManager = AvatarRunBonusManager.GetInstance();
	}
	
	void OnTriggerEnter (Collider coll) {
		
		// Turns the collider's layer into a one-bit mask so it can be ANDed with each LayerMask
		// value; for example, layer 9 gives 512.
		int colliderMask = 1 << coll.gameObject.layer;
		
		if( (photographLayerMask.value & colliderMask) > 0 ){
			avatarController.TriggerPhotoFlash();
		}
		
		if(((obstacleLayerMask.value & colliderMask)>0)){
			
			if(  !avatarController.isShielded ){
				avatarController.StopsRunningAndMeetObstacle(coll.gameObject.tag);
				
				mAudioSource.PlayOneShot(genericHurAudioClips[UnityEngine.Random.Range(0, genericHurAudioClips.Length)]);
			}else{
				avatarController.PassObstacle( coll.gameObject);
			}
		}else if(!avatarController.isShielded 
		         && !runBonusManager.IsImmuneToJudge
		         && (faultObstacleLayerMask.value & colliderMask)>0
		         ){
			avatarController.SetRunningFault(coll.gameObject.tag);
		}
	}
}
