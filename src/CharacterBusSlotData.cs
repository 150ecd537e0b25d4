using UnityEngine;

/// <summary>
/// Marks a seat: the checkpoint to move to and the camera side to face when its character is
/// selected.
/// </summary>
public class CharacterBusSlotData : MonoBehaviour {

	public CharacterData characterData;
	public BusCheckpointData checkpoint;
	public BusRotationType rotateType;
	public int pos;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	void OnDrawGizmos()
	{
		// The icon file must be in the Gizmos folder to be drawn in the scene view.
		UnityEngine.Gizmos.DrawIcon(this.transform.position, "PlayerSlot-Bus.png");
	}
}
