/*
 * Plays the trick panel animations for TricksManager. When spawned it registers its GameObject as
 * the panels. For each new trick it clears the old trick's Animator bool, fires the Next trigger
 * and sets the new trick's bool.
 */
using UnityEngine;

public class TricksAnimationManager : MonoBehaviour {

	public Animator animPool;
	public ParticleSystem confetti;
	private TricksManager tricksManager;

	/// <summary>
	/// Each Awake overwrites this, so the most recently awoken instance is the one returned.
	/// </summary>
	public static TricksAnimationManager instance;
	
	public static TricksAnimationManager GetInstance()
	{
		return instance;
	}
	
	void Awake()
	{
		instance = this;
	}
	
	void OnSpawned()
	{
		tricksManager = TricksManager.GetInstance();
		tricksManager.SetPanels(this.transform.gameObject);
	}
	
	public void GetNewTrickToDisplay()
	{
		StopDisplayingOldTrick();	
		TrickData currentTrick = tricksManager.GetCurrentTrick();
		if(currentTrick != null)
		{
			animPool.SetTrigger("Next");
			animPool.SetBool(currentTrick.trickPanelAnimName, true);
		}
	}

	public void LaunchConfetti()
	{
		confetti.Play();
	}
	
	/// <summary>
	/// Clears the old trick's bool before the Reset trigger, so no panel stays flagged as shown.
	/// </summary>
	public void Reset()
	{
		StopDisplayingOldTrick();
		animPool.SetTrigger("Reset");
	}
	
	void StopDisplayingOldTrick()
	{
		TrickData oldTrick = tricksManager.GetOldTrick();
		if(oldTrick != null)
		{
			animPool.SetBool(oldTrick.trickPanelAnimName, false);
		}
	}
}
