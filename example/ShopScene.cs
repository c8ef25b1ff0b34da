// The scene's shop part (see Scene.Build): the shop screen and its four tabs, the offers screen, the coin and stop-ads
// popups, and the economy and ads objects (coins popups, interstitials, analytics, equipment, upgrades).
using UnityEngine;
using Valbezo;

public static class ShopScene
{
	private static ShopYetiScreen _shop;
	private static ShopItemYetiScreen _consums;

	public static void Build(GameObject root, GameObject ui)
	{
		foreach (System.Type type in new System.Type[] { typeof(CoinsPopupManager), typeof(InterstitialManager), typeof(AnalitycsObserver), typeof(MissionVariables), typeof(WeaponUpgradeInstantiator) })
			Scene.Register(type.Name, Scene.Child(root, type.Name).AddComponent(type));

		PromoItem promoPrefab = PromoItemPrefab("PromoItem", false);
		PromoItem goldPrefab = PromoItemPrefab("PromoItemGold", true);

		// The shop screen: balance, tab buttons (each with its name label and highlight sprite), and one panel per tab.
		UIPanel shopPanel = Scene.Register("Shop", UiKit.Panel(ui, "Panel_Shop", false));
		_shop = Scene.Register("ShopScreen", shopPanel.gameObject.AddComponent<ShopYetiScreen>());
		GameObject shop = shopPanel.gameObject;
		Scene.Set(_shop, "_shopPanel", shopPanel);
		Scene.Set(_shop, "_labelMoney", UiKit.Label(shop, "Label_Money", "0"));
		UiKit.Button(shop, "Button_Back", shop, "OnBack");
		UiKit.Button(shop, "Button_MoreCoins", shop, "GetMoreCoins");
		string[] tabs = { "Powers", "Boosts", "Consums", "Gold" };
		string[] tags = { "AppearInPowersMenu", "AppearInBoostsMenu", "AppearInConsumableMenu", "AppearInGoldMenu" };
		UILabel[] names = new UILabel[4];
		UISprite[] highlights = new UISprite[4];
		for (int i = 0; i < 4; i++)
		{
			UIButton button = UiKit.Button(shop, "Button_" + tabs[i], shop, "On" + tabs[i]);
			names[i] = UiKit.Label(button.gameObject, "Label_" + tabs[i], tabs[i]);
			highlights[i] = UiKit.Sprite(button.gameObject, "Sprite_Selected", "Y_Tab_Selected");
			Scene.Set(_shop, "_" + tabs[i].ToLower() + "Button", button);
			ShopItemYetiScreen list = ListPanel(shop, "Panel_" + tabs[i], tags[i], i == 3 ? goldPrefab : promoPrefab, i < 2, i < 3);
			list.gameObject.AddComponent<StaticClippingDuringTransitions>();
			Scene.Set(list, "_offerPannel", _shop);
			Scene.Set(_shop, "_" + tabs[i].ToLower() + "Panel", list.GetComponent<UIPanel>());
			if (i == 2)
				_consums = list;
			if (i == 3)
				FreeCoins(ui, list.gameObject);
		}
		Scene.Set(_shop, "_buttonNameLabel", names);
		Scene.Set(_shop, "_spriteButton", highlights);
		Scene.Set(_shop, "_colorEnableButtons", new Color[] { Color.white, Color.white, Color.white, Color.white });

		// The offers screen lists the in-app offers; back returns to the screen that opened it.
		ShopItemYetiScreen offers = ListPanel(ui, "Panel_Offers", "AppearInOffersMenu", promoPrefab, false, false);
		offers.gameObject.AddComponent<OffersYetiScreen>();
		UiKit.Button(offers.gameObject, "Button_Back", offers.gameObject, "OnBack");
		Scene.Register("Offers", offers.GetComponent<UIPanel>());
		Scene.Set(_shop, "_offersMenu", offers.GetComponent<UIPanel>());

		// Stop ads: a scene popup selling NoAdvertisement.
		GameObject stopAds = Popup<StopAdsYetiPopup>(ui, "Popup_StopAds", "StopAdsPopup").gameObject;
		UiKit.LocLabel(stopAds, "Label_Title", "NoAdvertisement_Title");
		UiKit.LocLabel(stopAds, "Label_Desc", "NoAdvertisement_Desc");
		UiKit.Sprite(stopAds, "Sprite_Icon", "Y_Icon_NoAds");
		BuyButton(stopAds, "Button_Buy", "NoAdvertisement");
		UiKit.Button(stopAds, "Button_Close", stopAds, "ExitPopup");

		// Coins: the hand-made coins popup of the results/pause/continue screens (also their premium popup), the
		// listing one CoinsPopupManager opens when coins are missing, and its premium variant.
		PopupDollar moreCoins = CoinsPopup(Popup<PopupDollar>(ui, "Popup_MoreCoins", "MoreCoinsPopup"));
		Scene.Register("PremiumPopup", moreCoins);
		GetMoreCoinsYetiPopup getMoreCoins = Scene.Register("GetMoreCoinsPopupPrefab", Engine.CreatePrefab("Popup_GetMoreCoins").AddComponent<GetMoreCoinsYetiPopup>());
		getMoreCoins.gameObject.AddComponent<UIPanel>();
		Scene.Set(getMoreCoins, "_labelMoney", UiKit.Label(getMoreCoins.gameObject, "Label_Money", "0"));
		ListOn(getMoreCoins.gameObject, "AppearInGoldMenu", goldPrefab, false);
		UiKit.Button(getMoreCoins.gameObject, "Button_Close", getMoreCoins.gameObject, "ExitPopup");
		PopupDollar premium = Scene.Register("PremiumCoinsPopupPrefab", Engine.CreatePrefab("Popup_PremiumCoins").AddComponent<PopupDollar>());
		premium.gameObject.AddComponent<UIPanel>();
		CoinsPopup(premium);
		CoinsPopupManager coins = Scene.Get<CoinsPopupManager>("CoinsPopupManager");
		Scene.Set(coins, "_coinsPopup", getMoreCoins);
		Scene.Set(coins, "_premiumCoinsPopup", premium);
	}

	public static void Wire()
	{
		Scene.Set(_shop, "_mainMenu", Scene.Get<UIPanel>("MainMenu"));
		Scene.Set(_consums, "_lotteryPopup", Scene.Get<AbstractValbezoPopup>("LotteryPopup"));
		Scene.Set(Scene.Get<CoinsPopupManager>("CoinsPopupManager"), "_floatingTextPrefab", Scene.Get<SkippableFloatingText>("FloatingTextPrefab"));
	}

	// A scene popup (inactive until asked), registered under key.
	private static T Popup<T>(GameObject parent, string name, string key) where T : AbstractValbezoPopup
	{
		UIPanel panel = UiKit.Panel(parent, name, false);
		return Scene.Register(key, panel.gameObject.AddComponent<T>());
	}

	// A buy button: clicking its object buys the entry; its label shows the price.
	private static SerializedPriceEntryYeti BuyButton(GameObject parent, string name, string entry)
	{
		GameObject button = UiKit.Button(parent, name, null, null).gameObject;
		UiKit.Label(button, "Label_Price", "");
		SerializedPriceEntryYeti price = button.AddComponent<SerializedPriceEntryYeti>();
		Scene.Set(price, "_shopEntryName", entry);
		return price;
	}

	// PopupDollar's two contents: the coin packs (a build with in-apps) or a text saying coins are earned by playing.
	private static PopupDollar CoinsPopup(PopupDollar popup)
	{
		GameObject packs = Scene.Child(popup.gameObject, "InApp");
		for (int i = 1; i <= 4; i++)
		{
			UiKit.LocLabel(packs, "Label_CoinsPack" + i, "CoinsPack" + i + "_Desc");
			BuyButton(packs, "Button_CoinsPack" + i, "CoinsPack" + i);
		}
		GameObject noInApp = Scene.Child(popup.gameObject, "NoInApp");
		UiKit.LocLabel(noInApp, "Label_Desc", "CoinsMenu_Premium_Desc");
		Scene.Set(popup, "_inAppGameObject", packs);
		Scene.Set(popup, "_noInAppGameObject", noInApp);
		UiKit.Button(popup.gameObject, "Button_Close", popup.gameObject, "OnExit");
		return popup;
	}

	// A panel listing the entries tagged `tag` (a shop tab or the offers screen), inactive until switched to.
	private static ShopItemYetiScreen ListPanel(GameObject parent, string name, string tag, PromoItem prefab, bool power, bool accordion)
	{
		UIPanel panel = UiKit.Panel(parent, name, false);
		return ListOn(panel.gameObject, tag, prefab, accordion, power);
	}

	private static ShopItemYetiScreen ListOn(GameObject go, string tag, PromoItem prefab, bool accordion, bool power = false)
	{
		ShopItemYetiScreen list = power ? go.AddComponent<ShopPowerItemYetiScreen>() : go.AddComponent<ShopItemYetiScreen>();
		go.AddComponent<UIDraggablePanel>();
		Scene.Set(list, "_tablePannel", Scene.Child(go, "Table").AddComponent<UITable>());
		Scene.Set(list, "_promoItemPrefab", prefab);
		Scene.Set(list, "_appear", tag);
		Scene.Set(list, "_hasTween", accordion);
		return list;
	}

	// One listed entry: title, subtitle, level bar, lock, the description and offers link (under "Tween"), the buy
	// button, and "Button_Item" that selects it in its list; a gold one also shows the coins of its pack.
	private static PromoItem PromoItemPrefab(string name, bool gold)
	{
		GameObject item = Engine.CreatePrefab(name);
		UiKit.Button(item, "Button_Item", item, "OnClickButton");
		UISprite darken = UiKit.Sprite(item, "Sprite_Darken", "Y_Darken");
		UiKit.LocLabel(item, "Label_Title", "");
		UiKit.LocLabel(item, "Label_SubTitle", "");
		UiKit.Sprite(item, "Sprite_Lock", "Y_Padlock").enabled = false;
		UiKit.FilledSprite(item, "Sprite_Level_Fill", "Y_Level_Fill");
		UiKit.Sprite(item, "Sprite_Level_Complete", "Y_Level_Complete").gameObject.SetActive(false);
		UiKit.Label(item, "Label_Max", "Max").gameObject.SetActive(false);
		GameObject tween = Scene.Child(item, "Tween");
		UiKit.LocLabel(tween, "Label_Desc", "");
		GameObject link = Scene.Child(tween, "LinkOffer");
		link.SetActive(false);
		UiKit.Label(UiKit.Button(link, "Button_Offers", item, "OnOffers").gameObject, "Label_Offers", "Offers");
		SerializedPriceEntryYeti price = BuyButton(item, "Button_Buy", "");
		PromoItem promo = item.AddComponent<PromoItem>();
		Scene.Set(item.AddComponent<EnablePromoItem>(), "_spriteButton", darken);
		if (gold)
		{
			DollarPurchaseItem dollars = item.AddComponent<DollarPurchaseItem>();
			Scene.Set(dollars, "_amountLabel", UiKit.Label(item, "Label_Amount", ""));
			Scene.Set(dollars, "_freeAmountLabel", UiKit.Label(item, "Label_FreeAmount", ""));
			Scene.Set(dollars, "_realMoneyPrice", price.GetComponentInChildren<UILabel>());
		}
		return promo;
	}

	// The gold tab's free-coins box: a rewarded video (WatchVideo), with its first-time tutorial popup.
	private static void FreeCoins(GameObject ui, GameObject goldTab)
	{
		GameObject box = Scene.Child(goldTab, "FreeCoins");
		WatchVideo video = box.AddComponent<WatchVideo>();
		UIButton button = UiKit.Button(box, "Button_FreeCoins", box, "OnWatchVideoClick");
		UiKit.Label(button.gameObject, "Label_FreeCoins", "Free coins");
		Scene.Set(video, "_toBeSetInactiveIfNoFreeCoins", button.gameObject);

		PopupConfirm tuto = Popup<PopupConfirm>(ui, "Popup_FreeCoinsTuto", "FreeCoinsTutoPopup");
		tuto.titleLabel = UiKit.LocLabel(tuto.gameObject, "Label_Title", "FreeCoinsTuto_Title").GetComponent<UILabel>();
		tuto.descLabel = UiKit.LocLabel(tuto.gameObject, "Label_Desc", "FreeCoinsTuto_Desc").GetComponent<UILabel>();
		UiKit.Button(tuto.gameObject, "Button_Yes", tuto.gameObject, "OnClickYes");
		UiKit.Button(tuto.gameObject, "Button_No", tuto.gameObject, "OnClickNo");
		Scene.Set(video, "_tutoFree", tuto);
	}
}
