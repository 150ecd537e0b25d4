using UnityEngine;

public class QteScreenManager : MonoBehaviour {
	
	/// <summary>
	/// Material displaying green check if the gesture succeeded.
	/// </summary>
	public Material check;
	/// <summary>
	/// Material displaying a red sign if the gesture failed.
	/// </summary>
	public Material cross;
	private QteManager qteManager;
	private	Material originalMaterial;
	private	Renderer renderer;
	
	
	/// <summary>
	/// Registers this object as the result screen so QteManager can reach DisplayCheck,
	/// DisplayCross and Reset through SendMessage.
	/// </summary>
	private void OnEnable()
	{
		renderer = GetComponent<Renderer>();
		qteManager = QteManager.GetInstance();
		qteManager.SetScreen(transform.gameObject);
		originalMaterial = renderer.sharedMaterial;
	}
	
	public void Reset()
	{
		// An empty material array makes the renderer draw nothing.
		renderer.sharedMaterials = new Material[0];
	}
	
	public void DisplayCheck()
	{
		renderer.sharedMaterial = check;
	}
	
	public void DisplayCross()
	{
		renderer.sharedMaterial = cross;
	}
}
