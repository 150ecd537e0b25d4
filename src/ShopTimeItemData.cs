/*
 * Time item whose percentageValue CharacterPlayerData sums up to shorten hurt cooldowns.
 */
using UnityEngine;

public class ShopTimeItemData : ShopItemData {

    public TimeItemType type;

    public float percentageValue;

    public float price;

	public bool isSuperStart = false;
}
