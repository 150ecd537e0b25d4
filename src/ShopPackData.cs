using UnityEngine;

public enum ShopPackType : int
{ 
	Balls=0,
	Traveler=1,
	Personnal=2
}

/// <summary>
/// Bundle granting balls, gold, items and characters.
/// </summary>
public class ShopPackData : ShopItemData {

	public ShopPackType packType;

	public int price;

	public int ballsValue;

	public int goldValue;

	public ShopItemData[] itemsLinked;

	public CharacterData[] charactersLinked;
}
