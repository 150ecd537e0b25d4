/*
 * On start, puts this object's renderer on the "Levels" sorting layer at the sortingOrder set in
 * the inspector.
 */
using UnityEngine;


public class TextMeshOverride : MonoBehaviour 
{
	
	private Renderer mRenderer ;
	public int sortingLayerId;
	public int sortingOrder;
	
	void Start () 
	{
		mRenderer = this.gameObject.GetComponent<Renderer>();
		mRenderer.sortingLayerName = "Levels";
		mRenderer.sortingOrder = sortingOrder;
	}
}
