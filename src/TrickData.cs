/*
 * Trick asset with a name, position type, panel and state animation names, an id, and a display
 * name.
 */
using UnityEngine;

public class TrickData : ScriptableObject {

    public string trickName;

	public TrickPositionType positionType;

	public string trickPanelAnimName;
	public string animStateName;

	public int id;

    public string nameToDisplay;
}
