/*
 * Transition asset that names its position type and its success and fail animations.
 */
using UnityEngine;

public class TrickTransitionData : ScriptableObject {

    public string name;

	public TrickTransitionType transitionPositionType;

	public string transitionSuccessAnimName;

	public string transitionFailAnimName;
}
