/*
 * Shows one character slot in the player selection panel. Activate sets the portrait and a status
 * icon. A lock shows when the character isn't owned. Outside endless mode, a clock shows when the
 * character can't be played, with a countdown refreshed every 10 seconds. In endless mode, a
 * not-available mark shows for characters already used in the current tries, unless the slot is a
 * bonus. Pressing the slot passes the character to PlayerSelectionManager, or null when the slot
 * is blocked.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PlayerSelectChoiceGUI : MonoBehaviour 
{

	public PlayerSelectionManager selectionManager;

	public Sprite nonSelectedSprite;
	public Sprite selectedSprite;
	public Button button;
	public Image playerIcon;
	public Image statusIcon;
	
	public Color selectedColor;
	public Color normalColor;

	public Sprite lockSprite;
	public Sprite clockSprite;
	public Sprite endless_notAvailable_Sprite;

	public Text clockValues;

	public CharacterData characterData; 
	DataManager dataManager;
	PlayerDataManager playerDataManager;

	TimeManager timeManager;
	Sprite [] sprites;
	public Text playerName;

	bool availableInEndless;
	/// <summary>
	/// isBonus lifts the endless-mode restriction. SetBonus(true) re-runs Activate with the stored
	/// modes so the mark is removed.
	/// </summary>
	bool isBonus = false;
	bool IsEndless = false;
	bool IsQuickSelect = false;
	void Start()
	{
		timeManager = TimeManager.GetInstance();
		// Activate loads the same sprites again, so it works even if called before Start.
		sprites = Resources.LoadAll<Sprite>("DynamicData/Players/Players/Characters/Sprites/");
	}

	public void SetBonus(bool bonus)
	{
		isBonus = bonus;
		if (isBonus)
		{
			if (characterData != null)
			{
				Activate(characterData, IsEndless, IsQuickSelect);
			}
		}
	}

	/// <summary>
	/// Linear search by exact name. It returns null when nothing matches, leaving the portrait with
	/// no sprite.
	/// </summary>
	Sprite GetSpriteByName(string name)
	{
		for (int i = 0; i < sprites.Length; i++)
		{
			if (sprites[i].name.Equals(name))
				return sprites[i];
		}
		return null;
	}

	public void Activate(CharacterData _characterData, bool EndlessMode, bool QuickSelect)
	{
		playerDataManager = DataManager.GetInstance().getPlayerDataManager();
		IsEndless = EndlessMode;
		IsQuickSelect = QuickSelect;
		timeManager = TimeManager.GetInstance();
		sprites = Resources.LoadAll<Sprite>("DynamicData/Players/Players/Characters/Sprites/");
		// Any countdown left from a previous character is stopped first, so at most one timer runs
		// for the slot.
		CancelInvoke("DisplayTimeLeft");
		characterData = _characterData;

		// Outside endless mode, every character counts as available.
		availableInEndless = true;
		if (IsEndless)
		{
			List<int> currentPlayedCharactersInEndless = playerDataManager.GetAlreadyPlayedCharactersInTries();
			availableInEndless = !currentPlayedCharactersInEndless.Contains(_characterData.id);
		}

		playerIcon.sprite = GetSpriteByName(characterData.spriteName);

		if (!characterData.playerCharacterData.possessed)
		{
			statusIcon.sprite = lockSprite;
			statusIcon.enabled = true;
			
			playerIcon.color = normalColor;
			clockValues.enabled = false;
		}
		else if (!EndlessMode && !characterData.playerCharacterData.playable)
		{
			statusIcon.sprite = clockSprite;
			statusIcon.enabled = true;

			playerIcon.color = normalColor;
			clockValues.enabled = true;
			
			// The first tick runs immediately, then every 10 seconds.
			InvokeRepeating("DisplayTimeLeft", 0f, 10f);
		}
		else
		{
			if (IsEndless)
			{
				if (!availableInEndless && !isBonus)
				{
					statusIcon.sprite = endless_notAvailable_Sprite;
					statusIcon.enabled = true;

					playerIcon.color = normalColor;
				}
				else 
				{
					statusIcon.enabled = false;

					playerIcon.color = selectedColor;
				}
			}
			else
			{
				statusIcon.enabled = false;
				playerIcon.color = selectedColor;
			}
			clockValues.enabled = false;
		}
	}

	void DisplayTimeLeft()
	{
		// Once the hurt time is over, Activate runs again. That cancels this repeating call and
		// rebuilds the slot from the character's current state.
		if (characterData.playerCharacterData.CheckIfHurt(timeManager.GetUnbiasedTime()))
		{
			clockValues.text = StaticMath.FormatTimeInHoursMinutesSecondsShort ( characterData.playerCharacterData.GetRemainingHurtTime(timeManager.GetUnbiasedTime()));
		}
		else
		{
			Activate(characterData, IsEndless, IsQuickSelect);
		}
	}

	public void OnPressOnPlayer()
	{
		// A blocked endless slot clears the selection and the name instead of selecting.
		if (IsEndless && !availableInEndless && !isBonus)
		{
			selectionManager.SelectPlayer(null);
			playerName.text = string.Empty;
			return;
		}

        selectionManager.SelectPlayer(characterData);
		button.image.sprite = selectedSprite;

        // The name is shown only in quick-select mode.
        if (IsQuickSelect)
            playerName.text = characterData.GetFullName();
	}

	public void OnDeselect()
	{
		button.image.sprite = nonSelectedSprite;

        if (IsQuickSelect)
            playerName.text = string.Empty;
	}
}
