/*
 * Shop item that adds a single float price.
 */
using UnityEngine;

public class ShopInventoryItemData : ShopItemData {

    public float price;
}
