// A shop entry's price in the game's own money (the shop's money item).
namespace Valbezo {
public class CoinPrice : Price {

	private readonly int _amount;

	public CoinPrice(string entryName, int amount) : base(entryName)
	{
		_amount = amount;
	}

	public int Amount
	{
		get { return _amount; }
	}

	/// <summary>
	/// The promo is not used; a failed check deducts nothing and still raises PurchaseCompleted,
	/// with FAILED.
	/// </summary>
	public override bool Spend(PricePromo promo)
	{
		if (!CanBeSpent(promo))
		{
			ValbezoDebug.Log("[Shop] Not enough money to buy " + _entryName);
			if (PurchaseCompleted != null)
				PurchaseCompleted(_entryName, PrivateShopInternalFacade.EPurchaseResult.FAILED);
			return false;
		}

		GameItem money = Shop.Instance.GetGameItem(Shop.Instance.MoneyName);
		// The amount is taken from the owned count of the shop's money item.
		money.SetOwnedCount(money.OwnedCount - _amount);
		if (PurchaseCompleted != null)
			PurchaseCompleted(_entryName, PrivateShopInternalFacade.EPurchaseResult.Success);
		return true;
	}

	public override bool CanBeSpent(PricePromo promo)
	{
		// Having exactly the amount is enough: 100 money buys a price of 100.
		return Shop.Instance.CurrentMoney >= _amount;
	}

	public override string DisplayedPrice(PricePromo promo)
	{
		// Always the plain amount, whatever the promo.
		return _amount.ToString();
	}
}
}
