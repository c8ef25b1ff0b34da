/*
 * Shows a level-up reward popup. ShowPopup reads arguments 1 to 4 (upgrade key, level number text,
 * shop panel and unlocked shop entry), fills a promo item and the localised level line, and turns
 * off interstitials in the menu. OnShop turns them back on and opens the shop on the unlocked
 * item.
 */
using UnityEngine;
using System;

public class LevelUpYetiPopup : AbstractValbezoPopup
{
	[SerializeField]
	private UIPanel _shop;
	[SerializeField]
	private UILabel _upgradeName;
	[SerializeField]
	private UILabelValbezo _levelName;
	private string _itemUnlock = string.Empty;
		
	public override void ShowPopup(object[] args)
	{
		// Only OnShop turns this back on; closing through ExitPopup leaves it off.
		InterstitialManager.Instance.ShouldTryToLaunchInMenu = false;
		_itemUnlock = args[4] as string;
		_shop = args[3] as UIPanel;
		PromoItem.PromoInfo info = PromoItem.PromoInfo.FromShopEntryName(_itemUnlock);
		PromoItem item = this.GetComponentInChildren<PromoItem>();
		item.Init(0, 0, info);
		
		_upgradeName.GetComponent<UILabelValbezo>().KeyLoc = args[1] as string;
		_levelName.GetComponent<UILabelValbezo>().KeyLoc = string.Empty;
		string locLevel = ValbezoLocManager.GetLocalisation("LevelUpMenu_Level");
		// The "@Number@" placeholder in the localised text is replaced by the level number passed
		// as argument 2.
		locLevel = locLevel.Replace("@Number@", args[2] as string);
		_levelName.text = locLevel;
	}
	
	void OnShop()
	{
		InterstitialManager.Instance.ShouldTryToLaunchInMenu = true;
		string keyRate = ScoreYetiScreen.Instance.ShouldShownRateThisApp();
		// A non-empty rating key is stored so it can be read after the switch to the shop.
		if (keyRate != string.Empty)
		{
			Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_ENV_USER_PREFERENCES, "ShouldLaunchRaterInMenu", keyRate);
		}

		_shop.GetComponent<ShopYetiScreen>().ItemToOpenFirst = _itemUnlock;
		ScoreYetiScreen.Instance.OnShop();
		ExitPopup();
	}
	
	public override void	OnBackActionCalled()
	{
		ExitPopup();
	}

	public void ExitPopup()
	{		
		// The defeat-to-idle animation starts before the popup finishes.
		YetiAnimator.Instance.PlaySpecificAnimation(YetiAnimator.EYetiAnimation.DEFEAT_TO_IDLE);
		OnFinish();
	}
}
