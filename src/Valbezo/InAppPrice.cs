/*
 * Sells a shop entry as an in-app purchase through PrivateShopInternalFacade.Instance. Spend
 * checks that the facade is enabled and not already buying, then hooks its PurchaseCompleted event
 * and starts BuyItem. The handler unhooks itself on the first completion and passes the name and
 * result on to this price's listeners.
 */
using UnityEngine;

namespace Valbezo {
public class InAppPrice : Price {

	public InAppPrice(string entryName) : base(entryName)
	{
	}
	
	public override bool Spend(PricePromo promo)
	{
		if (!CanBeSpent())
		{
			ValbezoDebug.Log("[Shop] Could not buy inapp!");
			if (PurchaseCompleted != null)
				PurchaseCompleted(_entryName, Valbezo.PrivateShopInternalFacade.EPurchaseResult.FAILED);
			
			return false;
		}
		
		// Subscribing before BuyItem means a completion raised during that call still reaches the
		// handler.
		Valbezo.PrivateShopInternalFacade.Instance.PurchaseCompleted += OnPurchaseCompleted;
		return Valbezo.PrivateShopInternalFacade.Instance.BuyItem(_entryName);
	}
	
	public override bool CanBeSpent(PricePromo promo)
	{
		if (promo != null)
		{
			ValbezoDebug.LogWarning("[Shop] trying to use a price promo on an InAppPrice");
		}
		return Valbezo.PrivateShopInternalFacade.Instance.Enabled && !Valbezo.PrivateShopInternalFacade.Instance.Buying;
	}
	
	private void OnPurchaseCompleted(string inAppName, Valbezo.PrivateShopInternalFacade.EPurchaseResult result)
	{
		Valbezo.PrivateShopInternalFacade.Instance.PurchaseCompleted -= OnPurchaseCompleted;
		if (PurchaseCompleted != null)
			PurchaseCompleted(inAppName, result);
	}
	
	public override string DisplayedPrice (PricePromo promo)
	{
		return Valbezo.PrivateShopInternalFacade.Instance.GetItemPriceAsString(_entryName);
	}
}
}
