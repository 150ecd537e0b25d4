/*
 * Draws two immediate-mode buttons that each load a test runner scene by name.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestLauncher : MonoBehaviour
{
	void OnGUI ()
	{
	    if(GUI.Button(new Rect(200,200,200,200),"Level EASY"))
        {
			Application.LoadLevel("Runner-TestEasy");
		}
        if(GUI.Button(new Rect(400,200,200,200),"Level MEDIUM"))
        {
			Application.LoadLevel("Runner-Test-Medium");
		}
	}
}
