// The scene's part for the tutorials and the debug console (see Scene.Build): the tutorial popups and the praise
// banner, the level tutorials put into the level prefabs, the debug console, and the Windows-only pause screen.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class TutoScene
{
	private static TutoYetiPopup _popupTuto;
	private static GameObject _yetiLike;
	private static DebugConsoleUtils _consoleUtils;
	private static readonly Dictionary<string, TutoYetiPopup> _popups = new Dictionary<string, TutoYetiPopup>();

	public static void Build(GameObject root, GameObject ui)
	{
		_popups.Clear();
		_popupTuto = Popup("Popup_Tuto", string.Empty, string.Empty, string.Empty);
		foreach (string tip in new string[] { "Snowball", "HugeSnowball", "Freeze", "Stalactite", "WinFirst", "BigWaves" })
		{
			StaticGameData.PopupTutoInfo info = System.Array.Find(StaticGameData.PopupTuto, p => p.name == tip);
			_popups[tip] = Popup("Popup_Tuto" + tip, info.sprite, info.title, info.desc);
		}
		_popups["YetiRetire"] = Popup("Popup_TutoYetiRetire", "Y_Yeti", "Tuto_YetiRetire_Title", "Tuto_YetiRetire_Desc");

		// The praise banner: TutoManager removes it by this name when its tween ends.
		_yetiLike = Engine.CreatePrefab("Tuto_Cleared");
		_yetiLike.AddComponent<UIPanel>();
		UiKit.LocLabel(_yetiLike, "Label_YetiLike", "Tuto_YetiLike");
		TweenPosition tween = _yetiLike.AddComponent<TweenPosition>();
		tween.to = new Vector3(0f, 100f, 0f);
		tween.duration = 1.5f;

		GameObject console = Scene.Child(root, "DebugConsole");
		console.AddComponent<DebugConsoleCheats>();
		_consoleUtils = console.AddComponent<DebugConsoleUtils>();
		_consoleUtils.PrefabYetiForTestPerf = Engine.CreatePrefab("YetiForTestPerf");
		_consoleUtils.PrefabYetiForTestPerf.AddComponent<MeshRenderer>();

		// The pause screen of the Windows build: on any other platform the object removes itself at start.
		GameObject metro = Scene.Child(root, "WindowsMetroManagement");
		metro.AddComponent<WindowsMetroManagement>();
		metro.AddComponent<DestroyIfNotWindows>();
	}

	// A tutorial popup prefab: an icon, a title and a text (the given keys unless the tutorial sends its own), OK.
	private static TutoYetiPopup Popup(string name, string icon, string title, string desc)
	{
		GameObject prefab = Engine.CreatePrefab(name);
		prefab.AddComponent<UIPanel>();
		UISprite sprite = UiKit.Sprite(prefab, "Sprite_Icon", icon);
		UILabelValbezo titleLabel = UiKit.LocLabel(prefab, "Label_Title", title);
		UILabelValbezo descLabel = UiKit.LocLabel(prefab, "Label_Desc", desc);
		UiKit.Button(prefab, "Button_OK", prefab, "OnClickOK");
		TutoYetiPopup popup = prefab.AddComponent<TutoYetiPopup>();
		Scene.Set(popup, "_sprite", sprite);
		Scene.Set(popup, "_title", titleLabel);
		Scene.Set(popup, "_desc", descLabel);
		return popup;
	}

	public static void Wire()
	{
		Transform anchor = Scene.Get<AnchorCenter>("AnchorCenter").transform;
		MenuYeti menu = Scene.Get<MenuYeti>("MenuYeti");
		object easy = PlayLevel.Field(menu, "_easyLevel");
		object mountain = null;
		foreach (object level in (IList)PlayLevel.Field(menu, "_randomLevelPrefabs"))
		{
			if (((GameObject)PlayLevel.Field(level, "levelPrefab")).name == "Level_Mountain")
			{
				mountain = level;
			}
		}

		GameObject easyTuto = Scene.Child((GameObject)PlayLevel.Field(easy, "levelPrefab"), "Tuto");
		TutoYetiEasyLevel easyLevel = easyTuto.AddComponent<TutoYetiEasyLevel>();
		Scene.Set(easyLevel, "_snowballPopup", _popups["Snowball"]);
		Scene.Set(easyLevel, "_hugeSnowballPopup", _popups["HugeSnowball"]);
		Scene.Set(easyLevel, "_freezePopup", _popups["Freeze"]);
		Scene.Set(easyLevel, "_popupTuto", _popupTuto);
		Scene.Set(easyLevel, "_winFirstPopup", _popups["WinFirst"]);
		Scene.Set(easyLevel, "_yetiRetirePopup", _popups["YetiRetire"]);
		Scene.Set(easyLevel, "tranformHUD", anchor);
		Tuto(easyLevel, anchor);

		GameObject mountainTuto = Scene.Child((GameObject)PlayLevel.Field(mountain, "levelPrefab"), "Tuto");
		TutoYetiMontain2 mountainLevel = mountainTuto.AddComponent<TutoYetiMontain2>();
		Scene.Set(mountainLevel, "_bigWavesPopup", _popups["BigWaves"]);
		Scene.Set(mountainLevel, "_stalactitePopup", _popups["Stalactite"]);
		Scene.Set(mountainLevel, "_popupTuto", _popupTuto);
		Scene.Set(mountainLevel, "tranformHUD", anchor);
		Tuto(mountainLevel, anchor);

		// ForceDebugLevel's "Easy" and "Normal01" (indexes 0 and 1); the mountains' meshes for TestPerf ChangeMontainstate.
		IList forced = (IList)PlayLevel.Field(menu, "_forcedDebugLevelPrefabs");
		foreach (object level in new object[] { easy, mountain })
		{
			forced.Add(level);
			GameObject inScene = (GameObject)PlayLevel.Field(level, "mountainInScene");
			if (inScene.GetComponent<MeshRenderer>() == null)
			{
				inScene.AddComponent<MeshRenderer>();
			}
		}

		_consoleUtils.Popup1 = Scene.Get<SimpleTextPopup>("SimpleTextPopupPrefab");
		_consoleUtils.Popup2 = _consoleUtils.Popup1;
		_consoleUtils.PopupMoney = Scene.Get<PopupDollar>("PremiumCoinsPopupPrefab");
	}

	// The level's common tutorial parts: the praise banner and, beside it, the treasure and shop tutorial.
	private static void Tuto(TutoManager manager, Transform anchor)
	{
		Scene.Set(manager, "_yetiLike", _yetiLike);
		TutoYetiBoth both = manager.gameObject.AddComponent<TutoYetiBoth>();
		Scene.Set(both, "_popupTuto", _popupTuto);
		Scene.Set(both, "tranformHUD", anchor);
		Scene.Set(both, "_tutoManager", manager);
	}
}
