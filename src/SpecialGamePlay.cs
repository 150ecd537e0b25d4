/*
 * Base component for a special game-play mode. It holds the character, the controllers, the
 * managers and the sound clips, and declares virtual hooks that do nothing or return a fixed
 * result until a subclass overrides them.
 */
using UnityEngine;

public class SpecialGamePlay : MonoBehaviour {
	
	public CharacterData CurrentCharacter;
	public CapsuleCollider capsuleCollider;
	public AvatarControllerSG avatarController;
	public ScoreGUIManager scoreGuiManager;
	public ScoreManager scoreManager;
	public FieldManager fieldManager;
	public SpecialGamePlayObjectivesManager objectivesManager;
	
	public AudioClip[] slideSounds;
	public AudioClip good;
	public AudioClip bad;
	public AudioClip goalKeeperStop;
	public AudioClip goal;
	public AudioClip shoot;
	
	public FailedMovementType failedMovementType;

	
	public virtual void StartGamePlay()
	{
	}
	
	public virtual void StopGamePlay()
	{
	}
	
	public virtual bool CheckDeathCirconstances(string tagName, GameObject obj) { return true;}
	
	public virtual bool CheckChangeLaneCondition() {return true;}
	
	/// <summary>
	/// The default result is NONE. The FieldManager target cycle treats NONE as a miss because it
	/// is not SUCCEED.
	/// </summary>
	public virtual FailedMovementType FailedMovement(){ return FailedMovementType.NONE;}
	
	public virtual void ExitFromTrigger(GameObject obj){}	
}
