/*
 * Puts the current QTE sign's animation into this object's Animator and switches between the
 * celebration and end-of-QTE parameters based on whether QteManager has finished.
 */
using UnityEngine;

public class QteAnimationManager : MonoBehaviour {

	public Animator animPool;
	private AnimatorOverrideController overrideController;
	private QteManager qteManager;
	private QteData currentQTEData;
	private AnimationClip currentAnimation;
	private bool hasBeenEnabledBefore;

	/// <summary>
	/// Runs once: wraps the existing controller in an override, loads the clip
	/// DynamicData/QteAnimation/&lt;signName&gt; from Resources and puts it in place of the Baby
	/// clip. The flag keeps later enables from wrapping the override a second time.
	/// </summary>
	private void OnEnable(){
		if(!hasBeenEnabledBefore){
		this.qteManager = QteManager.GetInstance();
		this.animPool = GetComponent<Animator>();
		currentQTEData = qteManager.GetCurrentQTEData();
		overrideController = new  AnimatorOverrideController();
		overrideController.runtimeAnimatorController = animPool.runtimeAnimatorController;
		currentAnimation = Resources.Load<AnimationClip>("DynamicData/QteAnimation/"+currentQTEData.signName);
		overrideController["Baby"] = currentAnimation ;
		animPool.runtimeAnimatorController = overrideController;
		hasBeenEnabledBefore = true;
		}
	}

	// Update is called once per frame
	void Update () {
		if(!qteManager.IsFinished){
		animPool.SetBool("EndOfQte", false);
			animPool.SetBool("PlayCelebration", true);
	 	}
		else{
			animPool.SetBool("PlayCelebration", false);
			animPool.SetBool("EndOfQte", true);
		}
	}
}
