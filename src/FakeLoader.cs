/*
 * Loads the MainMenu scene as soon as this object awakes.
 */
using UnityEngine;

public class FakeLoader : MonoBehaviour
{
	private void Awake()
	{
		Application.LoadLevel("MainMenu");
	}
}
