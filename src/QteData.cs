/*
 * Qte asset holding a sign name, a qte name, a success animation, and a difficulty that defaults
 * to easy.
 */
using UnityEngine;

public class QteData : ScriptableObject {

	// Player UI
    public string signName;
    public string qteName;
    public string successAnimation;

	public QteDifficulty difficulty = QteDifficulty.EASY;
}
