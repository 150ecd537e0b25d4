using UnityEngine;


/// <summary>
/// Swaps in the low-device materials when the object loads. The swap happens only if the array
/// length matches the renderer's material count; otherwise the original materials stay.
/// </summary>
public class ChangeMaterialProperties : MonoBehaviour
{

	public Material[] lowDevicesMaterials;
	private Renderer myRenderer;
	private SkinnedMeshRenderer mySkinnedMeshRenderer;
	public bool isSkinnedMesh;


	void Awake()
	{
		// if it's a skinned mesh
		if (isSkinnedMesh) 
		{
			// isSkinnedMesh decides which renderer type is looked up. If that component is
			// missing, nothing changes.
			mySkinnedMeshRenderer = (SkinnedMeshRenderer)GetComponent(typeof(SkinnedMeshRenderer));
			// we get the renderer
			if(mySkinnedMeshRenderer != null)
			{
				// we check if we have as many low devices materials specify as the renderer have materials
				if(lowDevicesMaterials!= null && lowDevicesMaterials.Length == mySkinnedMeshRenderer.materials.Length)
				{
					// change the materials for the low devices
					mySkinnedMeshRenderer.materials = lowDevicesMaterials;
				}
			}
			
		}
		else
		{
			myRenderer = (Renderer)GetComponent(typeof(Renderer));
			// we get the renderer
			if(myRenderer != null)
			{
				// we check if we have as many low devices materials specify as the renderer have materials
				if(lowDevicesMaterials!= null && lowDevicesMaterials.Length == myRenderer.materials.Length)
				{
					// change the materials for the low devices
					myRenderer.materials = lowDevicesMaterials;
				}
			}
		}
		
		
	}
}
