/*
 * Popup that lets the player buy enough continues to resume a lost mission. ShowPopup reads the
 * needed count and two panels from args, subscribes to money and owned-count changes, and fills
 * the promo entry with the shortfall. HasBoughtContinues resumes play once ownership reaches the
 * need. ExitPopup surrenders unless a purchase happened.
 */
using UnityEngine;
using System.Globalization;
using Valbezo;

public class BuyContinuesPopup : AbstractValbezoPopup
{
	[SerializeField] private UIPanel _resultScreen;
	[SerializeField] private UIPanel _inGamePanel;
	[SerializeField] private UILabel _labelMoney;
	private int _nbContinuesNeeded = 0;
	private int _nbContinuesNeedToBuy = 0;
	[SerializeField] private AbstractValbezoPopup _moreCoinsPopup;

	private GameItem _shopItem;

	private bool _hasBought = false;

	/// <summary>
	/// args must hold the needed count as a string, the in-game panel and the result panel, in that
	/// order, as ContinueYetiScreen passes them.
	/// </summary>
	public override void ShowPopup(object[] args)
	{	
		_hasBought = false;

		Shop.Instance.moneyHasChangedEvent += MoneyTotalHasChanged;

		_labelMoney.text = Shop.Instance.CurrentMoney.ToString();
		_inGamePanel = (UIPanel)args[1];
		_resultScreen = (UIPanel)args[2];

		// A failed parse sets the need to zero.
		int.TryParse((string)args[0], out _nbContinuesNeeded);
		_shopItem = Shop.Instance.GetGameItem("Continue");
		// Example: needing 3 while owning 1 gives 2 to buy, which becomes the promo quantity.
		_nbContinuesNeedToBuy = _nbContinuesNeeded - _shopItem.OwnedCount;

		_shopItem.OwnedCountHasChanged+=HasBoughtContinues;

		PromoItem promoItem = GetComponentInChildren<PromoItem>();

		InitPromoInfo(Shop.Instance.GetShopItem(_shopItem.Name), promoItem);
	}

	private void InitPromoInfo(ShopEntry shopEntry, PromoItem promoItem)
	{
		string shopEntryName = shopEntry.Name;

		PromoItem.PromoInfo info = new PromoItem.PromoInfo();
		info.shopEntryName = shopEntryName;

		// Each font-size tag is optional; a missing or unparsable value falls back to -1. The
		// invariant culture makes "12.5" read the same in every locale.
		float fontSize;
		if(!shopEntry.HasTag("TitleFontSize") || !float.TryParse(shopEntry.GetTagValue("TitleFontSize"), NumberStyles.Any, CultureInfo.InvariantCulture, out fontSize))
		{
			fontSize = -1.0f;
		}
		info.title = new PromoItem.LabelInfo(shopEntryName + "_Title", fontSize);

		if(!shopEntry.HasTag("SubTitleFontSize") || !float.TryParse(shopEntry.GetTagValue("SubTitleFontSize"), NumberStyles.Any, CultureInfo.InvariantCulture, out fontSize))
		{
			fontSize = -1.0f;
		}
		info.subtitle = new PromoItem.LabelInfo(shopEntryName + "_SubTitle", fontSize);

		if(!shopEntry.HasTag("DescFontSize") || !float.TryParse(shopEntry.GetTagValue("DescFontSize"), NumberStyles.Any, CultureInfo.InvariantCulture, out fontSize))
		{
			fontSize = -1.0f;
		}
		info.description = new PromoItem.LabelInfo(shopEntryName + "_Desc", fontSize);

		promoItem.Quantity = _nbContinuesNeedToBuy;
		promoItem.Init(0, 0, info);
	}

	private void HasBoughtContinues(GameItem item, int oldCount, int newValue)
	{
		// Runs on any owned-count change. Once the count reaches the need, it subtracts the need
		// and marks the purchase so ExitPopup skips the surrender path. Example: with a need of 3,
		// a count of 4 leaves 1.
		if(newValue >= _nbContinuesNeeded)
		{
			_shopItem.OwnedCountHasChanged-=HasBoughtContinues;
			_shopItem.SetOwnedCount(_shopItem.OwnedCount - _nbContinuesNeeded);
			_hasBought = true;
			WaveManager.Instance.Continue();
			NavigationManager.LaunchSwitchStatic(null, _inGamePanel, ETransitionType.E_LAYER);
			ExitPopup();
		}
	}

	public void MoneyTotalHasChanged(int newMoney)
	{
		_labelMoney.text = newMoney.ToString();
	}

	public override void OnBackActionCalled()
	{
		ExitPopup();
	}

	private void GetMoreCoins()
	{
		NotificationsManager.AskForPopup(_moreCoinsPopup, transform.parent, null, true);
	}

	private void ExitPopup()
	{
		// Closing without a purchase counts as giving up: it goes to the menu, surrenders the
		// mission and shows the results.
		if(!_hasBought)
		{
			_shopItem.OwnedCountHasChanged-=HasBoughtContinues;
			MenuYeti.Instance.GoToMenu();
            WaveManager.Instance.SurrenderMission();
			NavigationManager.LaunchSwitchStatic(null, _resultScreen, ETransitionType.E_LAYER);
		}
		Shop.Instance.moneyHasChangedEvent -= MoneyTotalHasChanged;

		OnFinish();
	}
}
