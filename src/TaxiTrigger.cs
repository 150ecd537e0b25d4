/*
 * Trigger sets the renderer's first material to a configured colour, and Renderer.materials
 * returns instances belonging to this object.
 */
using UnityEngine;

public class TaxiTrigger : MonoBehaviour
{
	public MeshRenderer mRenderer;

	public Color colorWhenTriggered;

	private void Trigger()
	{
		mRenderer.materials[0].color = colorWhenTriggered;
	}
}
