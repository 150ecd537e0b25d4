/*
 * Passes pointer clicks on a character to the bus manager and picks a random seated animation for
 * that character.
 */
using UnityEngine;

public class CharacterSelector : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler {

	public CharacterBusSlotData busSlot;
	public UnityEngine.Animator animPool;
	public UnityEngine.Renderer bodyRenderer;
	public UnityEngine.Renderer headRenderer;
	public BusManager busManager;

	public void Init()
	{
		// Integer Random.Range excludes its upper bound, so values run from 0 to nbSitAnims - 1.
		animPool.SetInteger("Sit", Random.Range(0, BusManager.nbSitAnims));
	}

	public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
	{
		busManager.OnMouseClick(this);
	}
}
