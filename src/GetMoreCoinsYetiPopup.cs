/*
 * Coin shop popup whose money label follows Shop's moneyHasChangedEvent between ShowPopup and
 * ExitPopup. Its offers are handled by the ShopItemYetiScreen on the same object.
 */
using System.Linq;
using UnityEngine;
using Valbezo;

public class GetMoreCoinsYetiPopup : AbstractValbezoPopup 
{
	[SerializeField]
	private UILabel _labelMoney;

	private string _appear = "AppearInGoldMenu";

	public bool HasAtLeastOneOffer()
	{
		// True if any AppearInGoldMenu entry has its dependencies met and is not an owned
		// non-consumable.
		return Shop.Instance.GetShopEntriesWithTag (_appear).Any (shopEntry => !ShouldBeRemoved (shopEntry));
	}

	private static bool ShouldBeRemoved(ShopEntry shopEntry)
	{
		return !shopEntry.DependenciesAreSatisfied () || shopEntry.NonConsumableAndOwned;
	}

	public void MoneyTotalHasChanged(int newMoney)
	{
		_labelMoney.text = newMoney.ToString ();
	}
	
	public override void ShowPopup(object[] args)
	{
		_labelMoney.text = Shop.Instance.CurrentMoney.ToString();
		Shop.Instance.moneyHasChangedEvent += MoneyTotalHasChanged;
		GetComponent<ShopItemYetiScreen>().Init();
	}
	
	public override void OnBackActionCalled()
	{ 
		ExitPopup();
	}
	
	public void ExitPopup()
	{
		Shop.Instance.moneyHasChangedEvent -= MoneyTotalHasChanged;
		base.OnFinish();
	}
}
