// The scene's part for progression (see Scene.Build): the collection and mission managers, the daily gift, lottery,
// missions and collection popups, the results, continue and pause screens, and the level-up and in-game buy popups.
using System;
using System.Collections.Generic;
using System.Reflection;
using LitJson;
using UnityEngine;

public static class ProgressScene
{
	/// <summary>
	/// These references are stored by Build so that Wire, which runs later, can give them panels
	/// owned by other parts of the scene.
	/// </summary>
	private static MissionsManager _missionsManager;
	private static ScoreYetiScreen _score;
	private static ContinueYetiScreen _continue;
	private static InGamePauseYetiScreen _pause;
	private static BuyContinuesPopup _buyContinues;

	public static void Build(GameObject root, GameObject ui)
	{
		Scene.Register("CollectionManager", Scene.Child(root, "CollectionManager").AddComponent<CollectionManager>());
		_missionsManager = Scene.Register("MissionsManager", Scene.Child(root, "MissionsManager").AddComponent<MissionsManager>());
		// The missions list is filled from the JSON table before anything else uses the manager.
		_missionsManager._missions = ReadMissions();
		// One atlas object is shared: the lottery popup and the collection row prefab both receive
		// it.
		UIAtlas calecons = Engine.CreatePrefab("Atlas_Calecons").AddComponent<UIAtlas>();

		// The collection row prefab is registered and also given to the finish popup, which needs
		// it to show collection rows.
		CollectionItem collectionItem = Scene.Register("CollectionItemPrefab", BuildCollectionItem(calecons));
		FinishCollectionPopup finish = Scene.Register("FinishCollectionPopup", Popup<FinishCollectionPopup>(ui, "Popup_FinishCollection"));
		Scene.Set(finish, "_collectionItemItemPrefab", collectionItem);

		LotteryYetiPopup lottery = Scene.Register("LotteryPopup", Popup<LotteryYetiPopup>(ui, "Popup_Lottery"));
		UIPanel prize = UiKit.Panel(lottery.gameObject, "Panel_Prize", true);
		UiKit.Sprite(prize.gameObject, "Sprite_Prize", string.Empty);
		UiKit.LocLabel(prize.gameObject, "Label_Prize", string.Empty);
		UIButton accept = UiKit.Button(lottery.gameObject, "Button_Accept", lottery.gameObject, "OnAccept");
		UiKit.Sprite(accept.gameObject, "Sprite_Accept", "Y_Good_Lottery");
		UiKit.Label(accept.gameObject, "Label_Accept", "Open");
		Lottery draw = lottery.gameObject.AddComponent<Lottery>();
		draw.LotteryItems = ReadPrizes();
		// Each SetFields call takes alternating field names and values. Here that is five pairs on
		// the lottery popup, with each name spelled as the popup's field.
		SetFields(lottery, "_receive", prize, "_button", accept, "_lottery", draw, "_finihCollection", finish, "_atlasCalecons", calecons);

		DailyGiftYetiScreen gift = Scene.Register("DailyGiftPopup", Popup<DailyGiftYetiScreen>(ui, "Popup_DailyGift"));
		// Days run from 1 to 5. Each day gets a gift sprite, a gift label and a check sprite named
		// with its day number, such as Sprite_Gift1 to Sprite_Gift5.
		for (int day = 1; day <= 5; day++)
		{
			UiKit.Sprite(gift.gameObject, "Sprite_Gift" + day, string.Empty);
			UiKit.LocLabel(gift.gameObject, "Label_Gift" + day, string.Empty);
			UiKit.Sprite(gift.gameObject, "Sprite_CheckDay" + day, "Y_Check");
		}
		UiKit.Sprite(gift.gameObject, "Sprite_GiftDay", string.Empty);
		SetFields(gift, "_todayGiftLabel", UiKit.Label(gift.gameObject, "Label_TodayGift", string.Empty), "_lotteryPopup", lottery);

		MissionYetiPopup missions = Scene.Register("MissionsPopup", Popup<MissionYetiPopup>(ui, "Popup_Missions"));
		UILabel[] missionLabels = new UILabel[3];
		UISprite[] missionChecks = new UISprite[3];
		// There are three mission slots. Index i is named with i + 1, so the arrays hold
		// Label_Mission1 to 3 and Sprite_Check1 to 3 in order.
		for (int i = 0; i < 3; i++)
		{
			missionLabels[i] = UiKit.Label(missions.gameObject, "Label_Mission" + (i + 1), string.Empty);
			missionChecks[i] = UiKit.Sprite(missions.gameObject, "Sprite_Check" + (i + 1), "Y_Check");
		}
		SetFields(missions, "_missions", missionLabels, "_missionsCheck", missionChecks, "_filledSprite", UiKit.FilledSprite(missions.gameObject, "Sprite_Progress", "Y_Bar"));

		InappYetiPopup doubler = Scene.Register("CoinDoublerPopup", Popup<InappYetiPopup>(ui, "Popup_CoinDoubler"));
		// LocLabel returns the localized label component, while these fields are typed UILabel.
		// The plain UILabel on the same object is therefore fetched.
		SetFields(doubler, "_title", UiKit.LocLabel(doubler.gameObject, "Label_Title", string.Empty).GetComponent<UILabel>(),
			"_desc", UiKit.LocLabel(doubler.gameObject, "Label_Desc", string.Empty).GetComponent<UILabel>(),
			"_sprite", UiKit.Sprite(doubler.gameObject, "Sprite_Item", string.Empty));
		PriceButton(doubler.gameObject, "Button_Buy");

		// The level-up and no-super-power popups are built as prefabs. Their content is added
		// first, and PrefabPopup then adds the close button, a panel and the popup script.
		GameObject levelUp = Engine.CreatePrefab("Popup_LevelUp");
		UILabel upgradeName = UiKit.LocLabel(levelUp, "Label_UpgradeName", string.Empty).GetComponent<UILabel>();
		UILabelValbezo levelName = UiKit.LocLabel(levelUp, "Label_Level", string.Empty);
		Promo(levelUp, "PromoItem_Unlock", false);
		UiKit.Button(levelUp, "Button_Shop", levelUp, "OnShop");
		LevelUpYetiPopup levelUpPopup = Scene.Register("LevelUpPopupPrefab", PrefabPopup<LevelUpYetiPopup>(levelUp));
		SetFields(levelUpPopup, "_upgradeName", upgradeName, "_levelName", levelName);

		GameObject noSuperPower = Engine.CreatePrefab("Popup_NoSuperPower");
		UILabel powerTitle = UiKit.LocLabel(noSuperPower, "Label_Title", string.Empty).GetComponent<UILabel>();
		PriceButton(noSuperPower, "Button_Buy");
		Scene.Set(Scene.Register("NoSuperPowerPopupPrefab", PrefabPopup<NoSuperPowerLeftYetiPopup>(noSuperPower)), "_title", powerTitle);

		// The buy-continues popup must exist before BuildContinue runs, because BuildContinue
		// reads _buyContinues.
		_buyContinues = Scene.Register("BuyContinuesPopup", Popup<BuyContinuesPopup>(ui, "Popup_BuyContinues"));
		Scene.Set(_buyContinues, "_labelMoney", UiKit.Label(_buyContinues.gameObject, "Label_Money", string.Empty));
		Promo(_buyContinues.gameObject, "PromoItem_Continue", true);
		UiKit.Button(_buyContinues.gameObject, "Button_MoreCoins", _buyContinues.gameObject, "GetMoreCoins");

		ProgressPowers.Build(root);
		// The score panel is built first because BuildContinue looks up "ScorePanel" when it is
		// built.
		_score = BuildScore(ui, missions, finish, doubler, levelUpPopup);
		_continue = BuildContinue(ui);
		_pause = BuildPause(ui);
	}

	/// <summary>
	/// Runs after every part's Build has registered its panels. Each lookup here depends on a name
	/// registered elsewhere.
	/// </summary>
	public static void Wire()
	{
		_missionsManager._floatingTextMissionsPrefab = Scene.Get<SkippableFloatingText>("FloatingTextPrefab");
		UIPanel inGame = Scene.Get<UIPanel>("InGamePanel");
		UIPanel mainMenu = Scene.Get<UIPanel>("MainMenu");
		AbstractValbezoPopup moreCoins = Scene.Get<AbstractValbezoPopup>("MoreCoinsPopup");
		AbstractValbezoPopup premium = Scene.Get<AbstractValbezoPopup>("PremiumPopup");
		SetFields(_score, "_shop", Scene.Get<UIPanel>("Shop"), "_mainMenu", mainMenu, "_moreCoinsPopup", moreCoins,
			"_premiumPopup", premium, "_rateThisApp", Scene.Get<AbstractValbezoPopup>("RateThisAppPopup"));
		SetFields(_continue, "_inGamePanel", inGame, "_moreCoinsPopup", moreCoins);
		SetFields(_pause, "_panelMenu", inGame, "_mainMenu", mainMenu, "_moreCoinsPopup", moreCoins, "_premiumPopup", premium);
		// Unlike the other screens, the buy-continues popup opens the GetMoreCoinsPopupPrefab
		// entry, not MoreCoinsPopup.
		SetFields(_buyContinues, "_inGamePanel", inGame, "_moreCoinsPopup", Scene.Get<AbstractValbezoPopup>("GetMoreCoinsPopupPrefab"));
	}

	// The results screen: counters for score, kills, time and coins, the XP bar, the doubler groups and the exits.
	private static ScoreYetiScreen BuildScore(GameObject ui, MissionYetiPopup missions, FinishCollectionPopup finish, InappYetiPopup doubler, LevelUpYetiPopup levelUp)
	{
		UIPanel panel = Scene.Register("ScorePanel", UiKit.Panel(ui, "Panel_Score", false));
		GameObject go = panel.gameObject;
		// Each of the five counters gets a TextCounter that drives its own label.
		foreach (string counter in new string[] { "Label_ScoreCount", "Label_Death", "Label_TimeSpent", "Label_Money", "Label_MoneyTotal" })
		{
			UILabel label = UiKit.Label(go, counter, string.Empty);
			label.gameObject.AddComponent<TextCounter>().CounterLabel = label;
		}
		// There are two groups: Doubler_On shows the doubled money, and Doubler_Off offers the x2
		// purchase through OnBuyCoinsDoubler.
		UiKit.Label(Scene.Child(go, "Doubler_On"), "Label_MoneyDoubler", string.Empty);
		GameObject doublerOff = Scene.Child(go, "Doubler_Off");
		UiKit.Label(doublerOff, "Label_BuyDoubler", "x2");
		UiKit.Button(doublerOff, "Button_BuyDoubler", go, "OnBuyCoinsDoubler");
		UiKit.Label(go, "Label_LvMin", string.Empty);
		UiKit.Label(go, "Label_LvMax", string.Empty);
		UiKit.LocLabel(go, "Label_Record", "ScoreMenu_NewRecord");
		UIFilledSprite xp = UiKit.FilledSprite(go, "Sprite_Xp", "Y_Bar");
		xp.gameObject.AddComponent<FillTween>();
		// The skip and play-again labels are placed on their buttons' objects, and the score
		// screen keeps them so it can change the text.
		UILabel skip = UiKit.Label(UiKit.Button(go, "Button_Skip", go, "Skip").gameObject, "Label_Skip", "Skip");
		UILabel playAgain = UiKit.Label(UiKit.Button(go, "Button_PlayAgain", go, "PlayAgain").gameObject, "Label_PlayAgain", "Play again");
		UiKit.Button(go, "Button_Menu", go, "BackToMenu");
		UiKit.Button(go, "Button_Shop", go, "OnShop");
		UiKit.Button(go, "Button_MoreCoins", go, "GetMoreCoins");
		ScoreYetiScreen score = Scene.Register("ScoreScreen", go.AddComponent<ScoreYetiScreen>());
		SetFields(score, "_displayScore", panel, "_missions", missions, "_finihCollection", finish, "_buyCoinsDoubler", doubler,
			"_levelUp", levelUp, "_filledSprite", xp, "_arrowSprite", UiKit.Sprite(go, "Sprite_Arrow", "Y_Arrow"),
			"_skipLabel", skip, "_playAgainLabel", playAgain,
			"_scoreSoundLoopSource", Scene.Child(go, "Sound_Loop").AddComponent<AudioSource>(), "_scoreSoundLoop", Clip(1f),
			"_scoreSoundEndSource", Scene.Child(go, "Sound_End").AddComponent<AudioSource>(), "_scoreSoundFinish", Clip(0.5f));
		return score;
	}

	// The game-over screen: continues owned and needed, the rescue timer bar, continue / surrender / more coins.
	private static ContinueYetiScreen BuildContinue(GameObject ui)
	{
		UIPanel panel = Scene.Register("ContinuePanel", UiKit.Panel(ui, "Panel_Continue", false));
		GameObject go = panel.gameObject;
		UiKit.Label(go, "Label_NbContinues", string.Empty);
		UiKit.Label(go, "Label_NbContinuesNeed", string.Empty);
		UIFilledSprite timer = UiKit.FilledSprite(go, "Sprite_Timer", "Y_Bar");
		UiKit.Button(go, "Button_Continue", go, "OnContinue");
		UiKit.Button(go, "Button_Surrender", go, "OnSurrender");
		UiKit.Button(go, "Button_MoreCoins", go, "GetMoreCoins");
		ContinueYetiScreen screen = go.AddComponent<ContinueYetiScreen>();
		// The result screen is the panel that BuildScore registered as ScorePanel.
		SetFields(screen, "_menuDefeatPanel", panel, "_resultScreen", Scene.Get<UIPanel>("ScorePanel"), "_filledSprite", timer,
			"_buyContinuesPopup", _buyContinues);
		return screen;
	}

	// The pause screen: rows Mission1..3 (text, skip price entry, check), coins, set multipliers, progress and the exits.
	private static InGamePauseYetiScreen BuildPause(GameObject ui)
	{
		UIPanel panel = Scene.Register("PausePanel", UiKit.Panel(ui, "Panel_Pause", false));
		GameObject go = panel.gameObject;
		// The loop is 1-based, so the rows are Mission1 to Mission3. Each row holds its text, a
		// price entry named with the row number and a check placed inside its own panel.
		for (int i = 1; i <= 3; i++)
		{
			GameObject row = Scene.Child(go, "Mission" + i);
			UiKit.LocLabel(row, "Label_Mission" + i, string.Empty);
			PriceButton(row, "SerializedPriceEntryYeti" + i);
			UiKit.Sprite(UiKit.Panel(row, "Check" + i, true).gameObject, "Sprite_Check" + i, "Y_Check");
		}
		UiKit.Label(go, "Label_MoneyTop", string.Empty);
		UiKit.Label(go, "Label_Multiplier1", string.Empty);
		UiKit.Label(go, "Label_Multiplier2", string.Empty);
		UIFilledSprite progress = UiKit.FilledSprite(go, "Sprite_Progress", "Y_Bar");
		UiKit.Button(go, "Button_Resume", go, "OnResume");
		UiKit.Button(go, "Button_Menu", go, "BackToMenu");
		UiKit.Button(go, "Button_SkipMissions", go, "OnSkipMissions");
		UiKit.Button(go, "Button_MoreCoins", go, "GetMoreCoins");
		InGamePauseYetiScreen screen = go.AddComponent<InGamePauseYetiScreen>();
		// The pause screen gets a 0.5 s clip for a won mission and a 1 s clip for a won set.
		SetFields(screen, "_menuPause", panel, "_filledSprite", progress, "_winMissionSound", Clip(0.5f), "_winSetSound", Clip(1f));
		return screen;
	}

	// One collection row (profile list, finish popup): titles, count, the collection sprite and three reward slots.
	private static CollectionItem BuildCollectionItem(UIAtlas atlas)
	{
		GameObject item = Engine.CreatePrefab("CollectionItem");
		foreach (string label in new string[] { "Label_Title", "Label_SubTitle", "Label_Desc" })
		{
			UiKit.LocLabel(item, label, string.Empty);
		}
		UiKit.Label(item, "Label_NbCalecons", string.Empty);
		UiKit.Sprite(item, "Sprite_Collection", string.Empty);
		GameObject[] rewards = new GameObject[3];
		// The loop is 1-based and stores at i - 1, so Reward1 goes to rewards[0]. Each slot holds
		// a reward sprite, a padlock and a count label.
		for (int i = 1; i <= 3; i++)
		{
			rewards[i - 1] = Scene.Child(item, "Reward" + i);
			UiKit.Sprite(rewards[i - 1], "Sprite_Reward" + i, string.Empty);
			UiKit.Sprite(rewards[i - 1], "Sprite_lock" + i, "Y_Padlock");
			UiKit.Label(rewards[i - 1], "Label_NbRewards" + i, string.Empty);
		}
		// UIDragPanelContents is added so the row can be dragged within a scrolling list.
		item.AddComponent<UIDragPanelContents>();
		CollectionItem collection = item.AddComponent<CollectionItem>();
		SetFields(collection, "_rewardParents", rewards, "_atlas", atlas);
		return collection;
	}

	// A scene popup: an inactive panel under the UI root holding the popup, with its close button.
	private static T Popup<T>(GameObject ui, string name) where T : AbstractValbezoPopup
	{
		// The close button sends ExitPopup to the popup's own object, and the popup script is
		// added last on that same object.
		GameObject go = UiKit.Panel(ui, name, false).gameObject;
		UiKit.Button(go, "Button_Close", go, "ExitPopup");
		return go.AddComponent<T>();
	}

	// A popup prefab (copied under a parent when asked for), with its close button.
	private static T PrefabPopup<T>(GameObject prefab) where T : AbstractValbezoPopup
	{
		UiKit.Button(prefab, "Button_Close", prefab, "ExitPopup");
		// PrefabPopup adds the UIPanel itself, because the prefab object was not made through
		// UiKit.Panel.
		prefab.AddComponent<UIPanel>();
		return prefab.AddComponent<T>();
	}

	// An offer view: its title, subtitle and description labels, optionally a quantity, and a buy button.
	private static PromoItem Promo(GameObject parent, string name, bool withQuantity)
	{
		GameObject go = Scene.Child(parent, name);
		foreach (string label in new string[] { "Label_Title", "Label_SubTitle", "Label_Desc" })
		{
			UiKit.LocLabel(go, label, string.Empty);
		}
		// When no quantity is wanted, _quantityLabel is set to null.
		UILabel quantity = withQuantity ? UiKit.Label(go, "Label_Quantity", string.Empty) : null;
		PriceButton(go, "Button_Buy");
		PromoItem promo = go.AddComponent<PromoItem>();
		Scene.Set(promo, "_quantityLabel", quantity);
		return promo;
	}

	// A buy button: clicking its object buys the bound shop entry; its label shows the price.
	private static SerializedPriceEntry PriceButton(GameObject parent, string name)
	{
		GameObject go = Scene.Child(parent, name);
		// NGUI delivers clicks only to objects with a collider, so the box collider is what makes
		// the object clickable.
		go.AddComponent<BoxCollider>();
		UiKit.Label(go, "Label_Price", string.Empty);
		return go.AddComponent<SerializedPriceEntryYeti>();
	}

	private static AudioClip Clip(float length)
	{
		// Creates a clip object whose length is set in seconds and is used only to fill sound
		// fields.
		AudioClip clip = new AudioClip();
		clip.length = length;
		return clip;
	}

	/// <summary>
	/// Values must come in name-then-value pairs. An odd count makes the last read of i + 1 go out
	/// of range, and a name that is not a string fails the cast.
	/// </summary>
	private static void SetFields(object target, params object[] namesAndValues)
	{
		for (int i = 0; i < namesAndValues.Length; i += 2)
		{
			Scene.Set(target, (string)namesAndValues[i], namesAndValues[i + 1]);
		}
	}

	// The missions table shipped with the game (Resources/Missions.txt), each row's fields named as in MissionInfo.
	private static List<MissionsManager.MissionInfo> ReadMissions()
	{
		List<MissionsManager.MissionInfo> missions = new List<MissionsManager.MissionInfo>();
		foreach (JsonData row in Table("Missions", "missions"))
		{
			MissionsManager.MissionInfo mission = new MissionsManager.MissionInfo();
			foreach (string name in row.Keys)
			{
				// Each JSON key must name a public field of MissionInfo. If it does not, GetField
				// returns null and SetValue throws.
				FieldInfo field = typeof(MissionsManager.MissionInfo).GetField(name);
				// A string value is parsed as the enum type of its field, matching case, so an
				// unknown name throws. Any other value is cast to int.
				field.SetValue(mission, row[name].IsString ? Enum.Parse(field.FieldType, (string)row[name]) : (object)(int)row[name]);
			}
			missions.Add(mission);
		}
		return missions;
	}

	// The lottery prizes shipped with the game (Resources/Lottery.txt).
	private static ItemWinnable[] ReadPrizes()
	{
		List<ItemWinnable> prizes = new List<ItemWinnable>();
		foreach (JsonData row in Table("Lottery", "prizes"))
		{
			// Each prize row needs the keys sprite, subTitle, count, weight and type. Type must
			// name an ItemWinnableType member.
			prizes.Add(new ItemWinnable((string)row["sprite"], (string)row["subTitle"], (int)row["count"], (int)row["weight"],
				(ItemWinnable.ItemWinnableType)Enum.Parse(typeof(ItemWinnable.ItemWinnableType), (string)row["type"])));
		}
		return prizes.ToArray();
	}

	private static IEnumerable<JsonData> Table(string resource, string key)
	{
		// Because this is an iterator, nothing is loaded until the caller starts the foreach. The
		// text asset named by the resource is then parsed, and the array under the key is walked
		// in order.
		JsonData table = JsonMapper.ToObject(Resources.Load<TextAsset>(resource).text)[key];
		for (int i = 0; i < table.Count; i++)
		{
			yield return table[i];
		}
	}
}
