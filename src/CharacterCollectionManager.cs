using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scene-wide registry of character definitions that also picks one possessed character of a given
/// type by weighted random, lowering the weight of each pick so repeated picks become less likely.
/// </summary>
public class CharacterCollectionManager : MonoBehaviour {

	private static CharacterCollectionManager instance;
	public static float DEFAULT_WEIGHT = 10.0f;
	public List<CharacterData> characterGlobalCollection;
	public List<CharacterData> allExistingCharacters;
	
	private PlayerDataManager playerDataManager;
	
	public ShopTimeItemData[] cooldownTimeBonuses;
	
	public static CharacterCollectionManager GetInstance() {
		return instance;
	}
	
	void Awake() {
		// The last instance to wake replaces any earlier one; GetInstance returns null before any
		// Awake has run.
		instance = this;
	}
	
	// Use this for initialization
	void Start () {
		playerDataManager = PlayerDataManager.GetInstance();
		foreach(CharacterData character in characterGlobalCollection) {
			// Each character's player data is handed the shared PlayerDataManager and the cooldown
			// bonus list here, so it is ready before any selection runs; LoadPlayerData hands them
			// to the player data it makes anew.
			character.playerCharacterData.SetPlayerDataManager(playerDataManager);
			
			character.playerCharacterData.SetBonusList(cooldownTimeBonuses);
			
		}
	}
	
	public CharacterData GetCharacterDataById(int id) {
		foreach(CharacterData data in characterGlobalCollection) {
			if(data.id == id) {
				return data;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Only characters of the requested type that the player possesses are candidates. If none
	/// match, the list is empty, and null is returned.
	/// </summary>
	public CharacterData GetCharacterOfType(PlayerType type) {
		List<CharacterData> possibleChosenCharacters = new List<CharacterData>();
		foreach(CharacterData data in characterGlobalCollection) {
			if(data.playerType == type && data.playerCharacterData.possessed) {
				Debug.Log("ADD : "+data.GetFullName());
				possibleChosenCharacters.Add(data);
			}
		}
		// Weights are changed on the shared CharacterData objects, so the bias carries over
		// between calls for the rest of the session.
		return RandomizeCharacterSelection(possibleChosenCharacters);
	}
	
	/// <summary>
	/// Randomize the selection + weird algo to select player's currently possessed character
	/// </summary>
	/// <param name="listOfPossibleCharacters">List of possible characters.</param>
	private CharacterData RandomizeCharacterSelection(List<CharacterData> listOfPossibleCharacters) {
		// Getting total amount of weight for the selection.
		float totalWeight = GetTotalWeight(listOfPossibleCharacters);
		Debug.Log(totalWeight);
		
		// Now select weighted random character
		CharacterData selectedCharacter = GetWeightedRandomCharacter(listOfPossibleCharacters, Random.Range(0, totalWeight));
		
		// Subtract weight for the selected character
		if(selectedCharacter != null && selectedCharacter.playerCharacterData.currentWeightForSelection > 1) {
			// Weight never drops below 1, so a character that has been picked repeatedly still
			// keeps a small chance. Example: a weight of 10 needs nine picks to reach 1.
			selectedCharacter.playerCharacterData.currentWeightForSelection--;
		}
		
		// Check for reset weights to 10 if all characters are back to 1
		CheckForResetWeights(listOfPossibleCharacters);
		
		return selectedCharacter;
	}
	
	/// <summary>
	/// Adds up the candidates' current weights. Example: weights 10, 4 and 1 give a total of 15.
	/// </summary>
	private float GetTotalWeight(List<CharacterData> listOfPossibleCharacters) {
		float total = 0;
		foreach(CharacterData data in listOfPossibleCharacters) {
			total += data.playerCharacterData.currentWeightForSelection;
		}
		return total;
	}
	
	// Result is weighted random depending on each character's chances to be chosen
	private CharacterData GetWeightedRandomCharacter(List<CharacterData> listOfPossibleCharacters, float randomNumber) {
		float total = 0;
		Debug.Log(randomNumber);
		foreach(CharacterData data in listOfPossibleCharacters) {
			Debug.Log("1 - "+total);
			total += data.playerCharacterData.currentWeightForSelection;
			Debug.Log("2 - "+total);
			// Returns the first candidate whose running total reaches the drawn number. With
			// weights 10, 4 and 1, a draw of 12 falls in the second band (10 to 14) and returns
			// the second candidate.
			if(total >= randomNumber) {
				Debug.Log(data.GetFullName());
				return data;
			}
		}
		// This is reached only when the draw is larger than the total, which covers an empty
		// candidate list.
		return null;
	}
	
	/// <summary>
	/// Checks if needs reset if all candidates weight is 1 the return.
	/// </summary>
	private void CheckForResetWeights(List<CharacterData> listOfPossibleCharacters) {
		if(NeedsResetWeights(listOfPossibleCharacters)) {
			ProcessResetWeights(listOfPossibleCharacters);
		}
	}
	
	/// <summary>
	/// True only when every candidate is at weight 1 or lower. An empty list also returns true.
	/// </summary>
	private bool NeedsResetWeights(List<CharacterData> listOfPossibleCharacters) {
		// Loop over all characters to check if there is still on with a weight > 1
		foreach(CharacterData data in listOfPossibleCharacters) {
			if(data.playerCharacterData.currentWeightForSelection > 1) {
				return false;
			}
		}
		
		// If we're here return true
		return true;
	}
	
	private void ProcessResetWeights(List<CharacterData> listOfPossibleCharacters) {
		// Iterating for reset all candidates weight back to DEFAULT_WEIGHT
		for(int i = 0; i < listOfPossibleCharacters.Count; i++)
		{
			// Only the candidates of the current type are reset, so characters of other types keep
			// their weights.
			listOfPossibleCharacters[i].playerCharacterData.currentWeightForSelection = DEFAULT_WEIGHT;
		}
	}
	
}
