using UnityEngine;

/// <summary>
/// Real-money purchases of shop packs. Billing has no store behind it here and answers unpaid:
/// a purchase fails, nothing is granted and nothing is restored.
/// </summary>
public class InAppManager : MonoBehaviour {

	/// <summary>
	/// Called when a screen that lists in-app packs opens. With no store, no product details are
	/// fetched.
	/// </summary>
	public void InitProducts()
	{
	}

	/// <summary>
	/// The purchase is refused, so the pack is not granted.
	/// </summary>
	public void Buy(ShopItemData item)
	{
		if (item == null)
			return;

		Debug.Log("Purchase of " + item.editorName + " not completed: billing answered unpaid");
	}

	/// <summary>
	/// No purchase is found to restore.
	/// </summary>
	public void OnRestoreInApps()
	{
	}
}
