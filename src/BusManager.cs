using UnityEngine;

/// <summary>
/// The bus scene's seated characters. At start every CharacterSelector gets a sitting animation
/// and the look of an owned or a locked character; a tapped character is brought into view by
/// BusMovementManager and shown by BusGUIManager.
/// </summary>
public class BusManager : MonoBehaviour {

	/// <summary>
	/// Number of sitting animations in the seated characters' animator ("Sit" values 0 to
	/// nbSitAnims - 1).
	/// </summary>
	public static int nbSitAnims = 3;

	public BusGUIManager busGUIManager;
	public BusMovementManager busMovementManager;

	/// <summary>
	/// Worn on head and body by characters the player does not own.
	/// </summary>
	public Material lockedMaterial;

	private PlayerDataManager playerDataManager;
	private CharacterSelector currentSelector;

	void Start()
	{
		CharacterSelector[] selectors = FindObjectsOfType<CharacterSelector>();
		for (int i = 0; i < selectors.Length; i++)
		{
			if (selectors[i].busManager == null)
				selectors[i].busManager = this;
			selectors[i].Init();

			CharacterData data = GetCharacterData(selectors[i]);
			ChangeMaterial(data != null && data.playerCharacterData.possessed, selectors[i]);
		}
	}

	/// <summary>
	/// A tap on a seated character: the camera goes to its seat and its panel is shown.
	/// </summary>
	public void OnMouseClick(CharacterSelector selector)
	{
		CharacterData data = GetCharacterData(selector);
		if (data == null)
			return;

		currentSelector = selector;
		if (busMovementManager != null)
			busMovementManager.SelectSlot(selector);
		busGUIManager.SelectCharacter(data, selector);
	}

	public void DeselectPlayer()
	{
		currentSelector = null;
	}

	/// <summary>
	/// The character of the seat last tapped, or null once deselected (a rewarded video heals it).
	/// </summary>
	public CharacterData GetCurrentCharacter()
	{
		return GetCharacterData(currentSelector);
	}

	/// <summary>
	/// An owned character wears its own head material and its gabarit's body material, loaded
	/// from the same folders as in the runner; a character not owned wears lockedMaterial.
	/// </summary>
	public void ChangeMaterial(bool possessed, CharacterSelector selector)
	{
		if (selector == null)
			return;

		Material headMaterial = lockedMaterial;
		Material bodyMaterial = lockedMaterial;

		if (possessed)
		{
			CharacterData data = GetCharacterData(selector);
			if (data == null)
				return;

			headMaterial = Resources.Load<Material>("DynamicData/Players/Players/Characters/Materials/" + data.playerMaterialName);
			bodyMaterial = data.gabarit != null ? Resources.Load<Material>("DynamicData/Players/Players/Shared/" + data.gabarit.bodyMaterialName) : null;
		}

		if (selector.headRenderer != null && headMaterial != null)
			selector.headRenderer.material = headMaterial;
		if (selector.bodyRenderer != null && bodyMaterial != null)
			selector.bodyRenderer.material = bodyMaterial;
	}

	/// <summary>
	/// The player's copy of the seat's character when there is one, else the seat's own data.
	/// </summary>
	private CharacterData GetCharacterData(CharacterSelector selector)
	{
		if (selector == null || selector.busSlot == null || selector.busSlot.characterData == null)
			return null;

		CharacterData data = null;
		if (playerDataManager == null)
			playerDataManager = PlayerDataManager.GetInstance();
		if (playerDataManager != null)
			data = playerDataManager.GetCharacter(selector.busSlot.characterData);

		return data != null ? data : selector.busSlot.characterData;
	}
}
