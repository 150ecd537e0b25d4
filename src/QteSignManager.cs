using UnityEngine;

/// <summary>
/// Pressing A fires the "Exemple" trigger on the animator.
/// </summary>
public class QteSignManager : MonoBehaviour {
	private int endingQTESignNumber;
	private QteManager qteManager;
	public Animator animPool;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
if(Input.GetKeyUp(KeyCode.A)){
			animPool.SetTrigger("Exemple");
		}	
	}
}
