using UnityEngine;

/// <summary>
/// A place the bus camera stops at; its transform is where the camera moves. Fading a checkpoint
/// fades the characters seated at it (the CharacterSelectors whose slot names this checkpoint),
/// so rows the camera has passed do not block the view.
/// </summary>
public class BusCheckpointData : MonoBehaviour {

	public float fadedAlpha = 0f;
	public float fadeDuration = 0.3f;

	private bool isFaded;

	/// <summary>
	/// Asking for the state the checkpoint is already in does nothing.
	/// </summary>
	public void Fade(bool fade)
	{
		if (fade == isFaded)
			return;
		isFaded = fade;

		CharacterSelector[] selectors = FindObjectsOfType<CharacterSelector>();
		for (int i = 0; i < selectors.Length; i++)
		{
			if (selectors[i].busSlot != null && selectors[i].busSlot.checkpoint == this)
			{
				LeanTween.alpha(selectors[i].gameObject, fade ? fadedAlpha : 1f, fadeDuration);
			}
		}
	}
}
