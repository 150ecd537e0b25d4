/*
 * Base asset for shop entries: ids and names, confirmation text, currency type, iOS and Android
 * SKUs, price text, sprite, and a consumable flag.
 */
using UnityEngine;

public class ShopItemData : ScriptableObject {

	public int id;

    public string editorName;

    public string confirmBoxMsg;

	public string name;

    public MoneyType moneyType;

    public string iosSKU;

    public string androidSKU;

    public string realPrice;

    public Sprite sprite;

    public bool isConsummable = true;
}
