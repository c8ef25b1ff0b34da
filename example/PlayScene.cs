// The scene's part for play (see Scene.Build): the game camera (MenuYeti and the input controllers), the yeti, the
// weapons and the managers that live for the whole session, the in-game HUD, and the two levels MenuYeti picks from.
using System;
using System.Text;
using UnityEngine;

public static class PlayScene
{
	private static InGameYetiScreen _hud;

	public static void Build(GameObject root, GameObject ui)
	{
		GameObject play = Scene.Child(root, "Play");
		// Before the camera: its OnDestroy still finds the input controller when the scene is torn down.
		Scene.Child(play, "PowerUpManager").AddComponent<PowerUpManager>();
		PlayLevel.BuildFxManager(play);
		PlayLevel.BuildSoldiers();
		BuildCamera(play);
		BuildYeti(play);
		WeaponInstantiator weapons = Scene.Register("WeaponInstantiator", Scene.Child(play, "WeaponInstantiator").AddComponent<WeaponInstantiator>());
		Scene.Set(weapons, "_tapWeapon", AbstractWeapon.EWeapon.E_SNOWBALL);
		Scene.Set(weapons, "_longpressWeapon", AbstractWeapon.EWeapon.E_NONE);
		Scene.Set(weapons, "_slideverticalWeapon", AbstractWeapon.EWeapon.E_NONE);
		Scene.Set(weapons, "_slidehorizontalWeapon", AbstractWeapon.EWeapon.E_NONE);
		Scene.Set(weapons, "_snowball", PlayLevel.BuildSnowball());
		BuildHud(ui);
	}

	// The game camera: MenuYeti moves it between the menu and game poses (its pose here is the game pose) and holds the
	// levels; the camera controllers pan it; InGameInputController turns touches into gestures through this camera.
	private static void BuildCamera(GameObject play)
	{
		GameObject go = Scene.Child(play, "Main Camera");
		go.transform.position = new Vector3(0f, 80f, 110f);
		go.transform.rotation = Quaternion.Euler(25f, 180f, 0f);
		Scene.Register("GameCamera", go.AddComponent<Camera>());
		PlayLevel.Clips(go, 3f, WrapMode.Once, "TriangleCam", "Sneeze");
		go.AddComponent<InGameInputController>();
		go.AddComponent<CameraController>();
		TouchInputController touch = go.AddComponent<TouchInputController>();
		touch.XSpeed = touch.ZSpeed = 0.1f;
		MenuYeti menu = Scene.Register("MenuYeti", go.AddComponent<MenuYeti>());
		Scene.Set(menu, "_menuCameraPosition", new Vector3(9f, 127f, -9f));
		Scene.Set(menu, "_levelUtilPrefab", Scene.Register("LevelUtilsPrefab", PlayLevel.LevelUtils()));
		Scene.Set(menu, "_easyLevel", YetiLevel(menu, PlayLevel.Level("Level_Easy", "EasyLevel", PlayLevel.Climber),
			PlayLevel.EasyPaths(), PlayLevel.Mountain(play, "Mountain_Easy", true)));
		GameObject mountain = PlayLevel.Level("Level_Mountain", "Mountain", PlayLevel.Climber, PlayLevel.Teleporter, PlayLevel.Gunner);
		SpeedProperties gunnerSpeed = new SpeedProperties();
		gunnerSpeed.BaseSpeed = 6f;
		PlayLevel.AddTo(mountain.GetComponentInChildren<CharacterPoolManager>(), "CharacterOverridedAttributes",
			"overrideForMission", WaveManager.EMission.E_MISSION_EASY, "eCharacterType", Character.ECharacterType.E_CHAR_TYPE_GUNNER,
			"useSpeedOverride", true, "speedPropertiesOverride", gunnerSpeed);
		PlayLevel.Field(menu, "_randomLevelPrefabs").GetType().GetMethod("Add").Invoke(PlayLevel.Field(menu, "_randomLevelPrefabs"),
			new object[] { YetiLevel(menu, mountain, PlayLevel.MountainPaths(), PlayLevel.Mountain(play, "Mountain_2", false)) });
	}

	private static object YetiLevel(MenuYeti menu, GameObject level, GameObject paths, GameObject mountain)
	{
		object entry = Activator.CreateInstance(PlayLevel.Field(menu, "_easyLevel").GetType(), true);
		Scene.Set(entry, "levelPrefab", level);
		Scene.Set(entry, "pathPrefab", paths);
		Scene.Set(entry, "mountainInScene", mountain);
		return entry;
	}

	// The yeti on the summit: its clips (three idles, so the idle draw always finds one to play), the old and young
	// models and the triangle effect.
	private static void BuildYeti(GameObject play)
	{
		GameObject go = Scene.Child(play, "Yeti");
		go.transform.position = new Vector3(0f, 56f, -62f);
		PlayLevel.Clips(go, 2f, WrapMode.Once, "Idle01", "Idle02", "Idle03", "Defeat01", "Defeat01_To_Idle", "Triangle", "Sneeze", "Flag");
		PlayLevel.Clips(go, 2f, WrapMode.Loop, "Defeat01_Loop");
		PlayLevel.Clips(go, 0.5f, WrapMode.Once, "Hit");
		GameObject old = Scene.Child(go, "Yeti_Old");
		GameObject young = Scene.Child(go, "Yeti_Young");
		GameObject triangle = Scene.Child(go, "Triangle");
		AnimationClip triangleClip = PlayLevel.Clip(4f, WrapMode.Once);
		triangleClip.name = "Triangle_Fx";
		triangle.AddComponent<Animation>().clip = triangleClip;
		YetiAnimator animator = go.AddComponent<YetiAnimator>();
		foreach (string idle in new string[] { "Idle01", "Idle02", "Idle03" })
		{
			PlayLevel.AddTo(animator, "_idleAnimationInfo", "animationName", idle);
		}
		Scene.Set(animator, "_triangleAnimation", triangle.GetComponent<Animation>());
		Yeti yeti = Scene.Register("Yeti", go.AddComponent<Yeti>());
		Scene.Set(yeti, "_oldYeti", old);
		Scene.Set(yeti, "_youngYeti", young);
	}

	// The in-game HUD: the panel (shown at IN_GAME) holds the HUD script on a child, so the panel's switch messages do
	// not reach it; each anchor slides out with its tween while a super power plays.
	private static void BuildHud(GameObject ui)
	{
		UIPanel panel = Scene.Register("InGamePanel", UiKit.Panel(ui, "Panel_InGame", false));
		GameObject hud = Scene.Child(panel.gameObject, "HUD");
		GameObject topLeft = Anchor(hud, "AnchorTopLeft", UIAnchor.Side.TopLeft, new Vector3(-400f, 0f, 0f));
		UILabel points = UiKit.Label(topLeft, "Label_Points", "0");
		UILabel multiplier = UiKit.Label(topLeft, "Label_Multiplier", "x1");
		UISprite[] lifes = new UISprite[6];
		UISprite[] empty = new UISprite[6];
		for (int i = 0; i < 6; i++)
		{
			empty[i] = UiKit.Sprite(topLeft, "Sprite_LifeEmpty" + (i + 1), "Y_HeartEmpty");
			lifes[i] = UiKit.Sprite(topLeft, "Sprite_Life" + (i + 1), "Y_Heart");
		}
		UiKit.Button(Anchor(hud, "AnchorTopRight", UIAnchor.Side.TopRight, new Vector3(400f, 0f, 0f)), "Button_Pause", hud, "OnPause");
		GameObject top = Anchor(hud, "AnchorTop", UIAnchor.Side.Top, new Vector3(0f, 300f, 0f));
		GameObject bottom = Anchor(hud, "AnchorBottomRight", UIAnchor.Side.BottomRight, new Vector3(400f, 0f, 0f));
		UILabel sneeze = UiKit.Label(UiKit.Button(bottom, "Button_Sneeze", hud, "OnSneeze").gameObject, "Label_Sneeze", "0");
		UILabel triangle = UiKit.Label(UiKit.Button(bottom, "Button_Triangle", hud, "OnTriangle").gameObject, "Label_Triangle", "0");
		_hud = Scene.Register("InGameYetiScreen", hud.AddComponent<InGameYetiScreen>());
		Scene.Set(_hud, "_panelInGame", panel);
		Scene.Set(_hud, "_pointsLabel", points);
		Scene.Set(_hud, "_multiplierLabel", multiplier);
		Scene.Set(_hud, "_sneezeLabel", sneeze);
		Scene.Set(_hud, "_triangleLabel", triangle);
		Scene.Set(_hud, "_lifesSprite", lifes);
		Scene.Set(_hud, "_lifesSpriteEmpty", empty);
		Scene.Set(_hud, "_arrowSprite", UiKit.Sprite(bottom, "Sprite_Arrow", "Y_Arrow"));

		BigWavesManager waves = Scene.Child(ui, "BigWaves").AddComponent<BigWavesManager>();
		Scene.Set(waves, "_anchorTop", top.GetComponent<UIAnchor>());
		Scene.Set(waves, "_bigWaveGreen", Banner("BigWave_Green", "Big wave: climbers!", false));
		Scene.Set(waves, "_bigWaveYellow", Banner("BigWave_Yellow", "Big wave: fast climbers!", false));
		Scene.Set(waves, "_bigWaveBlue", Banner("BigWave_Blue", "Big wave: teleporters!", false));
		Scene.Set(waves, "_bigWaveRed", Banner("BigWave_Red", "Big wave: gunners!", false));
		Scene.Set(waves, "_bigWaveMulticolored", Banner("BigWave_Multicolored", "Big wave!", false));
		Scene.Set(waves, "_bigWaveCleared", Banner("BigWave_Cleared", "Wave cleared!", true));
		Scene.Set(waves, "_bigWavePowerUp", Banner("BigWave_PowerUp", "Power-up wave!", true));
	}

	private static GameObject Anchor(GameObject hud, string name, UIAnchor.Side side, Vector3 offset)
	{
		GameObject go = Scene.Child(hud, name);
		go.AddComponent<UIAnchor>().side = side;
		TweenPosition tween = go.AddComponent<TweenPosition>();
		tween.to = offset;
		tween.duration = 0.5f;
		tween.eventReceiver = hud;
		tween.callWhenFinished = "onSwitchStartExit";
		tween.enabled = false;
		return go;
	}

	// A large-wave banner; the cleared and power-up ones fade out (their tween's end removes them).
	private static GameObject Banner(string name, string text, bool fades)
	{
		GameObject prefab = Engine.CreatePrefab(name);
		UiKit.Label(prefab, "Label_BigWave", text);
		if (fades)
		{
			TweenAlpha fade = prefab.AddComponent<TweenAlpha>();
			fade.duration = 3f;
		}
		return prefab;
	}

	public static void Wire()
	{
		Scene.Set(_hud, "_panelPause", Scene.Get<UIPanel>("PausePanel"));
		Scene.Set(_hud, "_panelContinue", Scene.Get<UIPanel>("ContinuePanel"));
		Scene.Set(_hud, "_menuScorePanel", Scene.Get<UIPanel>("ScorePanel"));
		Scene.Set(_hud, "_noSuperPower", Scene.Get<NoSuperPowerLeftYetiPopup>("NoSuperPowerPopupPrefab"));
		Scene.Set(_hud, "_floatingTextCollectiblePrefab", Scene.Get<SkippableFloatingText>("CollectibleFloatingTextPrefab"));
	}

	// In play: the yeti's life, the score, the wave and each enemy alive with the screen point a tap there aims at.
	public static string Describe()
	{
		if (MenuYeti.Instance == null || !MenuYeti.Instance.InGame || WaveManager.Instance == null || ScoreManager.Instance == null)
		{
			return string.Empty;
		}
		Hittable.HitPointProperties life = Yeti.Instance.hitPointProperties;
		object wave = PlayLevel.Field(WaveManager.Instance, "currentWave");
		StringBuilder text = new StringBuilder();
		text.AppendLine("[play] life " + life.hitPoint + "/" + life.maxHitPoint + ", score " + ScoreManager.Instance.NbPoints
			+ ", killed " + ScoreManager.Instance.NbKilledThisMission + ", wave " + (wave != null ? wave.ToString() : "-")
			+ ", enemies alive " + WaveManager.Instance.ActiveEnnemies.Count + (InGameScene.Paused ? ", paused" : string.Empty));
		Camera camera = CameraController.Instance.camera;
		foreach (GameObject enemy in WaveManager.Instance.ActiveEnnemies)
		{
			Character character = enemy.GetComponent<Character>();
			Vector3 point = camera.WorldToScreenPoint(enemy.collider.bounds.center);
			Type controller = character.controller.GetCurrentControllerType();
			text.AppendLine("  " + character.characterType.ToString().Replace("E_CHAR_TYPE_", string.Empty).ToLowerInvariant() + " at "
				+ Mathf.RoundToInt(point.x) + " " + Mathf.RoundToInt(point.y) + " ("
				+ (controller != null ? controller.Name.Replace("CharacterController", string.Empty) : "-") + ")");
		}
		return text.ToString();
	}
}
