/*
 * Screen object that registers with the TricksManager singleton when spawned, then swaps its
 * shared material to a check, a cross or its spawn-time material when TricksManager sends those
 * messages.
 */
using UnityEngine;

public class TricksScreenManager : MonoBehaviour
{
    public Material check;
    public Material cross;

    private TricksManager tricksManager;
    private Material originalMaterial;
    private Renderer mRenderer;

    void OnSpawned()
    {
        mRenderer = GetComponent<Renderer>();
        tricksManager = TricksManager.GetInstance();
        tricksManager.SetScreens( this.transform.gameObject);
        originalMaterial = mRenderer.sharedMaterial;
    }

    public void Reset()
    {
        // Assigning sharedMaterial swaps the material without creating a per-renderer copy.
        mRenderer.sharedMaterial = originalMaterial;
    }

    public void DisplayCheck()
    {
        mRenderer.sharedMaterial = check;
    }

    public void DisplayCross()
    {
        mRenderer.sharedMaterial = cross;
    }
}
