using UnityEngine;
using System.Linq;
using Soomla.Store;

/// <summary>
/// Real-money purchases of shop packs through the store (SoomlaStore). A bought or restored item is
/// handed to PlayerDataManager.BuyLocalProduct; a failed purchase grants nothing.
/// </summary>
public class InAppManager : MonoBehaviour {

	void OnEnable()
	{
		SoomlaStore.OnMarketPurchase += OnMarketPurchase;
		SoomlaStore.OnMarketPurchaseFailed += OnMarketPurchaseFailed;
		SoomlaStore.OnRestoreTransactionsFinished += OnRestoreTransactionsFinished;
	}

	void OnDisable()
	{
		SoomlaStore.OnMarketPurchase -= OnMarketPurchase;
		SoomlaStore.OnMarketPurchaseFailed -= OnMarketPurchaseFailed;
		SoomlaStore.OnRestoreTransactionsFinished -= OnRestoreTransactionsFinished;
	}

	void Start()
	{
		InitProducts();
	}

	/// <summary>
	/// Puts the shop's real-money items on sale, by their product id. Screens that list in-app
	/// packs call it again when they open.
	/// </summary>
	public void InitProducts()
	{
		SoomlaStore.Initialize(DataManager.GetInstance().shopItems.Where(i => i.moneyType == MoneyType.REAL_MONEY).Select(i => ProductId(i)));
	}

	public void Buy(ShopItemData item)
	{
		if (item == null)
			return;

		SoomlaStore.BuyMarketItem(ProductId(item), item.isConsummable);
	}

	public void OnRestoreInApps()
	{
		SoomlaStore.RestoreTransactions();
	}

	private static string ProductId(ShopItemData item)
	{
		return Application.platform == RuntimePlatform.IPhonePlayer ? item.iosSKU : item.androidSKU;
	}

	private void OnMarketPurchase(string productId)
	{
		Grant(productId, false);
	}

	private void OnMarketPurchaseFailed(string productId, string reason)
	{
		Debug.Log("Purchase of " + productId + " not completed: " + reason);
	}

	private void OnRestoreTransactionsFinished(string[] productIds)
	{
		Debug.Log("Restored purchases: " + productIds.Length);
		foreach (string productId in productIds)
			Grant(productId, true);
	}

	/// <summary>
	/// Gives the item, then refreshes the main menu's counters; an owned premium or all-stars pack
	/// can be neither bought nor restored again.
	/// </summary>
	private void Grant(string productId, bool restores)
	{
		ShopItemData item = DataManager.GetInstance().shopItems.FirstOrDefault(i => i.moneyType == MoneyType.REAL_MONEY && ProductId(i) == productId);
		if (item == null)
			return;

		PlayerDataManager.GetInstance().BuyLocalProduct(item, false, restores);
		Debug.Log((restores ? "Restored " : "Bought ") + item.editorName);

		MainMenuManager menu = MainMenuManager.GetInstance();
		if (menu == null)
			return;
		menu.RefreshCurrentPlayerData();
		ShopPackData pack = item as ShopPackData;
		if (pack != null && pack.packType == ShopPackType.PREMIUM)
			menu.OnRestoreTransaction_premiumPack_completed();
		if (pack != null && pack.packType == ShopPackType.ALL_STARS)
			menu.OnRestoreTransaction_allStars_completed();
	}
}
