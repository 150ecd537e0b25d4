/*
 * Shop pack that bundles ball and gold amounts with linked items and characters.
 */
using UnityEngine;

public class ShopPackData : ShopItemData {

	public ShopPackType packType;

	public int price;

	public int ballsValue;

	public int goldValue;

	public ShopItemData[] itemsLinked;

	public CharacterData[] charactersLinked;
}
