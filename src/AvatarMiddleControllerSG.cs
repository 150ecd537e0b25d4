/*
 * Runs the dribble phase: each escape trigger passed plays a sound, counts a dribble and adds 1
 * point. Any other tag returns true, meaning death, but nothing kills before StartGamePlay sets
 * the activation flag.
 */
using UnityEngine;

public class AvatarMiddleControllerSG : SpecialGamePlay
{
	private const string ESCAPE_TRIGGER_TAG = "EscapeTrigger";
	
	private InputManager inputManager;
	private DataManager dataManager;
	
	private bool _isActivated = false;
	private Transform mTransform;
	private AudioSource middleAudioSource;

	
	void Awake() {
		mTransform = transform;
		scoreManager = ScoreManager.GetInstance();
		middleAudioSource = gameObject.AddComponent<AudioSource> ();			
        
		middleAudioSource.playOnAwake = false;
        middleAudioSource.loop = false;
		middleAudioSource.spatialBlend = 0.0f; 
	}
	
	public override void StartGamePlay() {
		inputManager = InputManager.GetInstance();
		dataManager = DataManager.GetInstance ();
		_isActivated = true;
	}

	public override bool CheckDeathCirconstances (string tagName, GameObject obj){
		if (!_isActivated){
			return false;
		}

		// An escape trigger scores and never kills; every other tag is fatal once active.
		if (tagName.Equals(ESCAPE_TRIGGER_TAG)) {
			middleAudioSource.PlayOneShot(good);
			avatarController.updateScore(++avatarController.dribblesCount);
			scoreManager.AddScore (1);
			scoreGuiManager.AddScore(1, mTransform.parent);
			objectivesManager.OnScoreUpdate();
			return false;
		}else{
			return true;
		}
	}
}
