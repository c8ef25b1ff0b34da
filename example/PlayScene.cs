// The scene's part for play (see Scene.Build): the game camera (MenuYeti and the input controllers), the yeti, the
// weapons and the managers that live for the whole session, the in-game HUD, and the two levels MenuYeti picks from.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class PlayScene
{
	private static InGameYetiScreen _hud;

	/// <summary>
	/// Build is the first of the two calls; it must run before Wire, because Wire writes into the
	/// HUD script that Build stores in _hud.
	/// </summary>
	public static void Build(GameObject root, GameObject ui)
	{
		GameObject play = Scene.Child(root, "Play");
		// Before the camera: its OnDestroy still finds the input controller when the scene is torn down.
		Scene.Child(play, "PowerUpManager").AddComponent<PowerUpManager>();
		// The crate manager, effects manager and soldiers are created before the camera and the
		// yeti, next to the power-up manager.
		Scene.Register("CrateManager", PlayLevel.BuildCrateManager(play));
		PlayLevel.BuildFxManager(play);
		PlayLevel.BuildSoldiers();
		BuildCamera(play);
		BuildYeti(play);
		// The four gesture slots get one weapon each: tap fires the snowball, long press the huge
		// snowball, a vertical slide the stalactite rain and a horizontal slide the freezing wind.
		WeaponInstantiator weapons = Scene.Register("WeaponInstantiator", Scene.Child(play, "WeaponInstantiator").AddComponent<WeaponInstantiator>());
		Scene.Set(weapons, "_tapWeapon", AbstractWeapon.EWeapon.E_SNOWBALL);
		Scene.Set(weapons, "_longpressWeapon", AbstractWeapon.EWeapon.E_HUGESNOWBALL);
		Scene.Set(weapons, "_slideverticalWeapon", AbstractWeapon.EWeapon.E_STALACTITE);
		Scene.Set(weapons, "_slidehorizontalWeapon", AbstractWeapon.EWeapon.E_FREEZE);
		// The weapon objects come from PlayLevel and are handed to the instantiator by field name,
		// so each string must match a field of WeaponInstantiator exactly as spelled there.
		Scene.Set(weapons, "_snowball", PlayLevel.BuildSnowball());
		Scene.Set(weapons, "_hugeSnwoball", PlayLevel.BuildHugeSnowball());
		Scene.Set(weapons, "_freeze", PlayLevel.BuildFreezingWind());
		Scene.Set(weapons, "_stalactite", PlayLevel.BuildStalactiteRain());
		BuildHud(ui);
	}

	// The game camera: MenuYeti moves it between the menu and game poses (its pose here is the game pose) and holds the
	// levels; the camera controllers pan it; InGameInputController turns touches into gestures through this camera.
	private static void BuildCamera(GameObject play)
	{
		GameObject go = Scene.Child(play, "Main Camera");
		// The camera starts in the game pose at height 80, on the positive z side of the yeti,
		// which stands at z -62.
		go.transform.position = new Vector3(0f, 80f, 110f);
		// Yaw 180 points the camera toward negative z, where the yeti is. Pitch 25 tilts it down
		// from height 80 toward the yeti at height 56.
		go.transform.rotation = Quaternion.Euler(25f, 180f, 0f);
		Scene.Register("GameCamera", go.AddComponent<Camera>());
		// Gives the camera the two clips named TriangleCam and Sneeze, with the 3f and
		// WrapMode.Once arguments.
		PlayLevel.Clips(go, 3f, WrapMode.Once, "TriangleCam", "Sneeze");
		go.AddComponent<InGameInputController>();
		CameraController controller = go.AddComponent<CameraController>();
		// Left is 40 and right is -40 because a camera facing negative z has world +x on its
		// screen left. Top 95 and bottom 125 are a separate pair.
		controller.leftLimit = 40f;
		controller.rightLimit = -40f;
		controller.topLimit = 95f;
		controller.botLimit = 125f;
		go.AddComponent<TouchInputController>();
		// MenuYeti gets the menu pose as a position. The game pose is whatever transform the
		// camera has at this point.
		MenuYeti menu = Scene.Register("MenuYeti", go.AddComponent<MenuYeti>());
		Scene.Set(menu, "_menuCameraPosition", new Vector3(9f, 127f, -9f));
		Scene.Set(menu, "_levelUtilPrefab", Scene.Register("LevelUtilsPrefab", PlayLevel.LevelUtils()));
		// The easy level is one entry that combines the level prefab (climbers only), its path
		// prefab and its mountain object in the scene.
		Scene.Set(menu, "_easyLevel", YetiLevel(menu, PlayLevel.Level("Level_Easy", "EasyLevel", PlayLevel.Climber),
			PlayLevel.EasyPaths(), PlayLevel.Mountain(play, "Mountain_Easy", true)));
		// The mountain level spawns climbers, teleporters and gunners.
		GameObject mountain = PlayLevel.Level("Level_Mountain", "Mountain", PlayLevel.Climber, PlayLevel.Teleporter, PlayLevel.Gunner);
		SpeedProperties gunnerSpeed = new SpeedProperties();
		gunnerSpeed.BaseSpeed = 6f;
		// In this level's pool, gunners get speed settings with BaseSpeed 6 for the easy mission
		// only. Other missions and character types keep their own speeds.
		PlayLevel.AddTo(mountain.GetComponentInChildren<CharacterPoolManager>(), "CharacterOverridedAttributes",
			"overrideForMission", WaveManager.EMission.E_MISSION_EASY, "eCharacterType", Character.ECharacterType.E_CHAR_TYPE_GUNNER,
			"useSpeedOverride", true, "speedPropertiesOverride", gunnerSpeed);
		// The list field is read by reflection and its runtime Add method is invoked. The mountain
		// entry is therefore appended to whatever collection _randomLevelPrefabs holds, and that
		// collection must already exist.
		PlayLevel.Field(menu, "_randomLevelPrefabs").GetType().GetMethod("Add").Invoke(PlayLevel.Field(menu, "_randomLevelPrefabs"),
			new object[] { YetiLevel(menu, mountain, PlayLevel.MountainPaths(), PlayLevel.Mountain(play, "Mountain_2", false)) });
	}

	/// <summary>
	/// Makes one level entry. Its type is taken from the runtime type of MenuYeti's _easyLevel
	/// value, so that field must already hold an instance; GetType on a null value throws.
	/// </summary>
	private static object YetiLevel(MenuYeti menu, GameObject level, GameObject paths, GameObject mountain)
	{
		// The true argument lets Activator use a non-public parameterless constructor of the entry
		// type.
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
		// All these clips play once with the 2f argument. Defeat01_Loop is added separately so
		// that it loops, and Hit uses a shorter 0.5f.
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
		// One idle entry is added per idle clip name. The names must match the clips added above,
		// or the animator would draw a name with no clip.
		foreach (string idle in new string[] { "Idle01", "Idle02", "Idle03" })
		{
			PlayLevel.AddTo(animator, "_idleAnimationInfo", "animationName", idle);
		}
		Scene.Set(animator, "_triangleAnimation", triangle.GetComponent<Animation>());
		Yeti yeti = Scene.Register("Yeti", go.AddComponent<Yeti>());
		Scene.Set(yeti, "_oldYeti", old);
		Scene.Set(yeti, "_youngYeti", young);
		// FrenzyFeedback receives the renderers of both models, old and young, as a list.
		Scene.Set(go.AddComponent<FrenzyFeedback>(), "_yetiRenderer", new List<Renderer> { old.AddComponent<MeshRenderer>(), young.AddComponent<MeshRenderer>() });
	}

	// The in-game HUD: the panel (shown at IN_GAME) holds the HUD script on a child, so the panel's switch messages do
	// not reach it; each anchor slides out with its tween while a super power plays.
	private static void BuildHud(GameObject ui)
	{
		// This part registers the panel as InGamePanel, and ProgressScene.Wire later fetches it
		// under that name.
		UIPanel panel = Scene.Register("InGamePanel", UiKit.Panel(ui, "Panel_InGame", false));
		GameObject hud = Scene.Child(panel.gameObject, "HUD");
		// The top-left anchor slides 400 units left when its tween plays.
		GameObject topLeft = Anchor(hud, "AnchorTopLeft", UIAnchor.Side.TopLeft, new Vector3(-400f, 0f, 0f));
		UILabel points = UiKit.Label(topLeft, "Label_Points", "0");
		UILabel multiplier = UiKit.Label(topLeft, "Label_Multiplier", "x1");
		// There are six life slots. Index i is named with i + 1, so index 0 becomes Sprite_Life1
		// and Sprite_LifeEmpty1. Each full heart is paired with an empty one at the same index.
		UISprite[] lifes = new UISprite[6];
		UISprite[] empty = new UISprite[6];
		for (int i = 0; i < 6; i++)
		{
			empty[i] = UiKit.Sprite(topLeft, "Sprite_LifeEmpty" + (i + 1), "Y_HeartEmpty");
			lifes[i] = UiKit.Sprite(topLeft, "Sprite_Life" + (i + 1), "Y_Heart");
		}
		GameObject topRight = Anchor(hud, "AnchorTopRight", UIAnchor.Side.TopRight, new Vector3(400f, 0f, 0f));
		UiKit.Button(topRight, "Button_Pause", hud, "OnPause");
		// The zoom button sends ToggleZoom to the camera object that BuildCamera registered, so
		// BuildCamera must run before BuildHud.
		UiKit.Button(topRight, "Button_Zoom", Scene.Get<Camera>("GameCamera").gameObject, "ToggleZoom");
		// The top anchor slides 300 units up. The bottom-right anchor moves right like the
		// top-right one.
		GameObject top = Anchor(hud, "AnchorTop", UIAnchor.Side.Top, new Vector3(0f, 300f, 0f));
		GameObject bottom = Anchor(hud, "AnchorBottomRight", UIAnchor.Side.BottomRight, new Vector3(400f, 0f, 0f));
		GameObject sneezeButton = UiKit.Button(bottom, "Button_Sneeze", hud, "OnSneeze").gameObject;
		GameObject triangleButton = UiKit.Button(bottom, "Button_Triangle", hud, "OnTriangle").gameObject;
		UILabel sneeze = UiKit.Label(sneezeButton, "Label_Sneeze", "0");
		UILabel triangle = UiKit.Label(triangleButton, "Label_Triangle", "0");
		// Every non-null weapon gets a gauge on the bottom anchor. The two super powers get theirs
		// inside their buttons, with E_NONE as the weapon.
		foreach (AbstractWeapon.EWeapon weapon in AbstractWeapon.GetNonNullWeapons())
		{
			Gauge(bottom, weapon, LoadingPower.ESuperPower.E_NONE);
		}
		Gauge(sneezeButton, AbstractWeapon.EWeapon.E_NONE, LoadingPower.ESuperPower.E_SNEEZE);
		Gauge(triangleButton, AbstractWeapon.EWeapon.E_NONE, LoadingPower.ESuperPower.E_TRIANGLE);
		_hud = Scene.Register("InGameYetiScreen", hud.AddComponent<InGameYetiScreen>());
		Scene.Set(_hud, "_panelInGame", panel);
		Scene.Set(_hud, "_pointsLabel", points);
		Scene.Set(_hud, "_multiplierLabel", multiplier);
		Scene.Set(_hud, "_sneezeLabel", sneeze);
		Scene.Set(_hud, "_triangleLabel", triangle);
		Scene.Set(_hud, "_lifesSprite", lifes);
		Scene.Set(_hud, "_lifesSpriteEmpty", empty);
		Scene.Set(_hud, "_arrowSprite", UiKit.Sprite(bottom, "Sprite_Arrow", "Y_Arrow"));

		// The wave banners live under the UI root, not inside the HUD. Their manager positions
		// them through the top anchor's UIAnchor.
		BigWavesManager waves = Scene.Child(ui, "BigWaves").AddComponent<BigWavesManager>();
		Scene.Set(waves, "_anchorTop", top.GetComponent<UIAnchor>());
		// The five big-wave banners stay on screen, while cleared and power-up are the only ones
		// made with a fading tween.
		Scene.Set(waves, "_bigWaveGreen", Banner("BigWave_Green", "Big wave: climbers!", false));
		Scene.Set(waves, "_bigWaveYellow", Banner("BigWave_Yellow", "Big wave: fast climbers!", false));
		Scene.Set(waves, "_bigWaveBlue", Banner("BigWave_Blue", "Big wave: teleporters!", false));
		Scene.Set(waves, "_bigWaveRed", Banner("BigWave_Red", "Big wave: gunners!", false));
		Scene.Set(waves, "_bigWaveMulticolored", Banner("BigWave_Multicolored", "Big wave!", false));
		Scene.Set(waves, "_bigWaveCleared", Banner("BigWave_Cleared", "Wave cleared!", true));
		Scene.Set(waves, "_bigWavePowerUp", Banner("BigWave_PowerUp", "Power-up wave!", true));
	}

	// A weapon's or power's cooldown gauge: a filled sprite that flashes red when a use comes too early.
	private static void Gauge(GameObject parent, AbstractWeapon.EWeapon weapon, LoadingPower.ESuperPower power)
	{
		// The name comes from the weapon, unless the weapon is E_NONE, in which case it comes from
		// the power. Substring(2) drops the first two characters, so E_SNOWBALL gives
		// Sprite_Gauge_SNOWBALL and E_SNEEZE gives Sprite_Gauge_SNEEZE.
		string name = weapon != AbstractWeapon.EWeapon.E_NONE ? weapon.ToString() : power.ToString();
		UIFilledSprite sprite = UiKit.FilledSprite(parent, "Sprite_Gauge_" + name.Substring(2), "Y_Gauge");
		AnimationClip flash = PlayLevel.Clip(0.5f, WrapMode.Once);
		flash.name = "Flash";
		Animation animation = sprite.gameObject.AddComponent<Animation>();
		// The flash must not play when the gauge appears. It only plays when asked for.
		animation.playAutomatically = false;
		animation.clip = flash;
		LoadingPower gauge = sprite.gameObject.AddComponent<LoadingPower>();
		Scene.Set(gauge, "_filledSprite", sprite);
		Scene.Set(gauge, "_animation", animation);
		Scene.Set(gauge, "_eWeapon", weapon);
		Scene.Set(gauge, "_superPowerType", power);
	}

	/// <summary>
	/// Makes a HUD anchor whose position tween starts disabled. Once the tween is played and
	/// finishes, onSwitchStartExit is sent to the HUD object. The offset is where the anchor slides
	/// to.
	/// </summary>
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
			// The 3-second TweenAlpha is added only to banners built with fades set to true.
			TweenAlpha fade = prefab.AddComponent<TweenAlpha>();
			fade.duration = 3f;
		}
		return prefab;
	}

	/// <summary>
	/// Fills HUD fields that point at panels and prefabs built by other parts of the scene. It must
	/// run after those parts have registered them and after Build has set _hud.
	/// </summary>
	public static void Wire()
	{
		Scene.Set(_hud, "_panelPause", Scene.Get<UIPanel>("PausePanel"));
		Scene.Set(_hud, "_panelContinue", Scene.Get<UIPanel>("ContinuePanel"));
		Scene.Set(_hud, "_menuScorePanel", Scene.Get<UIPanel>("ScorePanel"));
		Scene.Set(_hud, "_noSuperPower", Scene.Get<NoSuperPowerLeftYetiPopup>("NoSuperPowerPopupPrefab"));
		Scene.Set(_hud, "_floatingTextCollectiblePrefab", Scene.Get<SkippableFloatingText>("CollectibleFloatingTextPrefab"));
	}

	// On the way to or from a level: where the camera is. In play: the yeti's life, the score, the wave and each enemy
	// alive with the screen point a tap there aims at.
	public static string Describe()
	{
		// While MenuYeti is moving the camera, only the direction of travel and the camera
		// position are reported, with each coordinate rounded to the nearest integer.
		if (MenuYeti.Instance != null && MenuYeti.Instance.InTransition)
		{
			Vector3 at = MenuYeti.Instance.transform.position;
			return "[play] going to the " + (MenuYeti.Instance.GoingToGame ? "game" : "menu") + ", camera at " + Mathf.RoundToInt(at.x) + " "
				+ Mathf.RoundToInt(at.y) + " " + Mathf.RoundToInt(at.z) + Environment.NewLine;
		}
		// Returns an empty string outside play, or while the wave or score manager is missing, so
		// callers can append the result unconditionally.
		if (MenuYeti.Instance == null || !MenuYeti.Instance.InGame || WaveManager.Instance == null || ScoreManager.Instance == null)
		{
			return string.Empty;
		}
		Hittable.HitPointProperties life = Yeti.Instance.hitPointProperties;
		// The current wave is read by reflection and printed through ToString. A null wave prints
		// as "-".
		object wave = PlayLevel.Field(WaveManager.Instance, "currentWave");
		StringBuilder text = new StringBuilder();
		text.AppendLine("[play] life " + life.hitPoint + "/" + life.maxHitPoint + ", score " + ScoreManager.Instance.NbPoints
			+ ", killed " + ScoreManager.Instance.NbKilledThisMission + ", wave " + (wave != null ? wave.ToString() : "-")
			+ ", enemies alive " + WaveManager.Instance.ActiveEnnemies.Count + (InGameScene.Paused ? ", paused" : string.Empty));
		Camera camera = CameraController.Instance.camera;
		text.Append("  gauges:");
		foreach (LoadingPower gauge in _hud.GetComponentsInChildren<LoadingPower>(true))
		{
			UISprite sprite = gauge.GetComponent<UISprite>();
			// The fill is printed with two decimals and invariant culture, so 0.5 prints as 0.50
			// in every locale. The "Sprite_Gauge_" prefix is removed and the rest is lowercased,
			// so SNOWBALL becomes snowball. "(red)" appears only when the color equals Color.red
			// exactly.
			text.Append(" " + gauge.name.Replace("Sprite_Gauge_", string.Empty).ToLowerInvariant() + " " + sprite.fillAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)
				+ (sprite.color == Color.red ? " (red)" : string.Empty));
		}
		text.AppendLine();
		Vector3 eye = camera.transform.position;
		text.AppendLine("  camera at " + Mathf.RoundToInt(eye.x) + " " + Mathf.RoundToInt(eye.y) + " " + Mathf.RoundToInt(eye.z));
		foreach (Crate crate in UnityEngine.Object.FindObjectsOfType<Crate>())
		{
			// Only crates that are active with an enabled collider are listed. Their collider
			// centre is projected to screen pixels, which start at the bottom-left corner.
			if (crate.gameObject.activeInHierarchy && crate.collider.enabled)
			{
				Vector3 point = camera.WorldToScreenPoint(crate.collider.bounds.center);
				// "Crate_" and "(Clone)" are stripped, so Crate_X(Clone) prints as x.
				text.AppendLine("  crate " + crate.name.Replace("Crate_", string.Empty).Replace("(Clone)", string.Empty).ToLowerInvariant() + " at "
					+ Mathf.RoundToInt(point.x) + " " + Mathf.RoundToInt(point.y));
			}
		}
		foreach (GameObject enemy in WaveManager.Instance.ActiveEnnemies)
		{
			Character character = enemy.GetComponent<Character>();
			Vector3 point = camera.WorldToScreenPoint(enemy.collider.bounds.center);
			Type controller = character.controller.GetCurrentControllerType();
			// E_CHAR_TYPE_GUNNER prints as gunner. The current controller type prints without
			// "CharacterController", so a type named XCharacterController shows X, and "-" is
			// shown when there is none.
			text.AppendLine("  " + character.characterType.ToString().Replace("E_CHAR_TYPE_", string.Empty).ToLowerInvariant() + " at "
				+ Mathf.RoundToInt(point.x) + " " + Mathf.RoundToInt(point.y) + " ("
				+ (controller != null ? controller.Name.Replace("CharacterController", string.Empty) : "-") + ")");
		}
		return text.ToString();
	}
}
