/*
 * Holds one integer and one string, both editable in the Inspector.
 */
using UnityEngine;

public class ButtonMessageParameters : MonoBehaviour
{
	public int intParam;
	public string stringParam;
}
