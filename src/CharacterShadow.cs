using UnityEngine;

/// <summary>
/// The runner's ground shadow. AvatarController hides its object when the player crashes and
/// shows it again on retry.
/// </summary>
public class CharacterShadow : MonoBehaviour {
}
