// The studio's buy button: bound to a shop entry by name, it shows the entry's price on its label and buys the entry
// when its object is clicked (NGUI sends OnClick to the clicked object).
using System;
using UnityEngine;
using Valbezo;

public class SerializedPriceEntry : MonoBehaviour
{
	// (coin price, coins missing)
	public static event Action<int, int> needCoinsPopup;
	public static event Action needNoShopPopup;
	public static event Action needShopBusyPopup;
	public static event Action<PrivateShopInternalFacade.EPurchaseResult> needShopResultPopup;

	[SerializeField]
	private string _shopEntryName = string.Empty;

	public string ShopEntryName
	{
		get { return _shopEntryName; }
		set
		{
			_shopEntryName = value;
			ShowPrice();
		}
	}

	protected virtual void ExtraBuyButtonClick()
	{
	}

	private void OnEnable()
	{
		ShowPrice();
	}

	private void ShowPrice()
	{
		ShopEntry entry = Shop.Instance.GetShopEntry(_shopEntryName);
		UILabel label = GetComponentInChildren<UILabel>();
		if (entry != null && label != null)
		{
			label.text = entry.DisplayedPrice;
		}
	}

	private void OnClick()
	{
		ExtraBuyButtonClick();

		ShopEntry entry = Shop.Instance.GetShopEntry(_shopEntryName);
		if (entry == null)
		{
			ValbezoDebug.LogError("[SerializedPriceEntry] No shop entry named \"" + _shopEntryName + "\"");
			return;
		}
		PrivateShopInternalFacade store = PrivateShopInternalFacade.Instance;
		if (store.Buying)
		{
			if (needShopBusyPopup != null)
				needShopBusyPopup();
			return;
		}
		if (entry.IsShopInApp && !store.Enabled)
		{
			if (needNoShopPopup != null)
				needNoShopPopup();
			return;
		}

		// Subscribed before buying: the store may answer during the call.
		if (entry.IsShopInApp)
		{
			entry.PurchaseCompleted += InAppPurchaseCompleted;
			entry.PurchaseRefused += InAppPurchaseCompleted;
		}
		int missingMoney;
		if (!entry.Buy(out missingMoney))
		{
			entry.PurchaseCompleted -= InAppPurchaseCompleted;
			entry.PurchaseRefused -= InAppPurchaseCompleted;
			if (missingMoney > 0 && needCoinsPopup != null)
			{
				needCoinsPopup(((CoinPrice)entry.Price).Amount, missingMoney);
			}
		}
	}

	private void InAppPurchaseCompleted(string entryName, PrivateShopInternalFacade.EPurchaseResult result)
	{
		ShopEntry entry = Shop.Instance.GetShopEntry(entryName);
		entry.PurchaseCompleted -= InAppPurchaseCompleted;
		entry.PurchaseRefused -= InAppPurchaseCompleted;
		if (needShopResultPopup != null)
		{
			needShopResultPopup(result);
		}
	}
}
