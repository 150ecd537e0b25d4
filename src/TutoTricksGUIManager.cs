/*
 * Loops a tricks hint: while displayTuto is true, ProcessSwipe repositions the arrow, turned 180
 * degrees, and slides the hand from the start marker to the final marker. StopDisplayTuto clears
 * the flag; the loop ends after its current one-second cycle and then hides the GUI.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TutoTricksGUIManager : MonoBehaviour
{
	public GameObject tutoGUI;
	public GameObject hand;
	public RectTransform startingPosition;
	public RectTransform finalPosition;
	private Quaternion originalRotation;
	private Vector3 originalPosition;
	private Quaternion originalHandRotation;
	private bool displayTuto = false;
	public GameObject arrow;
	
	private static TutoTricksGUIManager instance;
	
	public static TutoTricksGUIManager GetInstance()
	{
		return instance;
	}
	
	private int currentMovement = 0;
	private int nbMovements = 4;
	
	void Awake()
	{
		instance = this;
		originalRotation = arrow.transform.rotation;
		originalHandRotation = hand.transform.rotation;
		originalPosition = arrow.transform.position;
	}

	public void DisplayTuto()
	{
		arrow.transform.rotation = originalRotation;
		hand.transform.rotation = originalHandRotation;
	
		displayTuto = true;
		StartCoroutine(ProcessSwipe());
	}
	
	private void SetNextMovement()
	{
		// Cycles 1, 2, 3, 4, 1 and so on: from 0 it gives 1, and from 4 it gives (4 % 4) + 1 = 1.
		currentMovement = (currentMovement % nbMovements) + 1;
		
		arrow.transform.rotation = originalRotation;
		hand.transform.rotation = originalHandRotation;
		// The arrow goes back to its Awake position before each shift so that offsets never add
		// up.
		arrow.transform.position = originalPosition;
		
		// Both the arrow and the hand are turned 180 degrees about Z from their stored rotations
		// for every movement.
		arrow.transform.Rotate(new Vector3(0,0,180));
		hand.transform.Rotate(new Vector3(0, 0, -180));
		switch(currentMovement)
		{
		case 1:
			// The four movements shift the arrow by -100, -50, 50 and 100 units along world X.
			arrow.transform.Translate(Vector3.right*-100, Space.World);
			break;
		case 2:
			arrow.transform.Translate(Vector3.right*-50, Space.World);
			break;
		case 3:
			arrow.transform.Translate(Vector3.right*50, Space.World);
			break;
		case 4:
			arrow.transform.Translate(Vector3.right*100, Space.World);
			break;
		default:
			break;
		}
	}
	
	
	IEnumerator ProcessSwipe()
	{
		tutoGUI.SetActive(true);
		arrow.SetActive(true);

		while(displayTuto)
		{
			SetNextMovement();
			hand.transform.position = startingPosition.transform.position;
			
			yield return new WaitForSeconds(0.25f);
			LeanTween.move(hand, finalPosition.transform.position, 0.75f).setEase(LeanTweenType.easeOutExpo);
			
			yield return new WaitForSeconds(0.75f);
		}

		arrow.SetActive (false);
		tutoGUI.SetActive (false);
		yield return null;
	}
	
	public void StopDisplayTuto()
	{
		displayTuto = false;
	}
}
