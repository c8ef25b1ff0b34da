// In-game popup offering to buy a super power the player has none of (InGameYetiScreen.OnTriangle / OnSneeze).
using UnityEngine;

public class NoSuperPowerLeftYetiPopup : AbstractValbezoPopup
{
	[SerializeField]
	private UILabel _title;

	private Valbezo.ShopEntry _shopEntry;

	/// <summary>
	/// args[0] is the power's shop entry name ("Triangle" or "Sneeze"); the price entry below buys
	/// it, InGameYetiScreen launches it once bought, and the purchase closes this popup.
	/// </summary>
	public override void ShowPopup(params object[] args)
	{
		string shopEntry = args[0] as string;
		_title.GetComponent<UILabelValbezo>().KeyLoc = shopEntry + "_Title";
		GetComponentInChildren<SerializedPriceEntry>().ShopEntryName = shopEntry;
		_shopEntry = Valbezo.Shop.Instance.GetShopEntry(shopEntry);
		_shopEntry.PurchaseCompleted += Bought;
	}

	private void Bought(string entryName, Valbezo.PrivateShopInternalFacade.EPurchaseResult result)
	{
		ExitPopup();
	}

	public override void OnBackActionCalled()
	{
		ExitPopup();
	}

	/// <summary>
	/// InGameYetiScreen paused the game before asking for this popup; closing it resumes.
	/// </summary>
	public void ExitPopup()
	{
		_shopEntry.PurchaseCompleted -= Bought;
		OnFinish();
		InGameScene.Paused = false;
	}
}
