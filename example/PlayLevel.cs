// The play scene's prefabs (see PlayScene): the two levels (level, path and utils prefabs), the soldiers, the four
// weapons, the crates and the effects, with placeholder art; the wave data and the missions come from Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Builds play-scene prefabs in code. BuildFxManager fills the effect prefab fields that Soldier
/// reads, so it must run before BuildSoldiers.
/// </summary>
public static class PlayLevel
{
	// The slope: the ground rises towards -z (y = 6 - z), the yeti stands on the summit beyond z = -50.
	public static Vector3 G(float x, float z)
	{
		return new Vector3(x, 6f - z, z);
	}

	/// <summary>
	/// The clip carries no curves, only a length and a wrap mode.
	/// </summary>
	public static AnimationClip Clip(float length, WrapMode mode)
	{
		AnimationClip clip = new AnimationClip();
		clip.length = length;
		clip.wrapMode = mode;
		return clip;
	}

	/// <summary>
	/// An existing Animation is reused, so repeated calls add to the same component. Each name gets
	/// its own new clip, all sharing this length and mode.
	/// </summary>
	public static Animation Clips(GameObject go, float length, WrapMode mode, params string[] names)
	{
		Animation animation = go.GetComponent<Animation>();
		if (animation == null)
		{
			animation = go.AddComponent<Animation>();
		}
		foreach (string name in names)
		{
			animation.AddClip(Clip(length, mode), name);
		}
		return animation;
	}

	// A serialized field's value (to fill lists and arrays of the game's private classes).
	public static object Field(object target, string name)
	{
		for (Type type = target.GetType(); type != null; type = type.BaseType)
		{
			System.Reflection.FieldInfo info = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
			if (info != null)
			{
				return info.GetValue(target);
			}
		}
		throw new ArgumentException(target.GetType().Name + " has no field " + name);
	}

	// A new element for a serialized list field, added to it, with its fields set from name/value pairs.
	public static object AddTo(object target, string listField, params object[] fields)
	{
		IList list = (IList)Field(target, listField);
		object item = Activator.CreateInstance(list.GetType().GetGenericArguments()[0], true);
		for (int i = 0; i < fields.Length; i += 2)
		{
			Scene.Set(item, (string)fields[i], fields[i + 1]);
		}
		list.Add(item);
		return item;
	}

	/// <summary>
	/// Sets the prefab, size and disposal flag on a new Pool. Callers choose growth with
	/// autoDisposable.
	/// </summary>
	public static Pool Pool(GameObject prefab, int size, bool autoDisposable)
	{
		Pool pool = new Pool();
		Scene.Set(pool, "_prefab", prefab);
		Scene.Set(pool, "_size", size);
		Scene.Set(pool, "_autoDisposablePool", autoDisposable);
		return pool;
	}

	// A one-shot effect that lasts duration seconds.
	public static GameObject Fx(string name, float duration)
	{
		GameObject prefab = Engine.CreatePrefab(name);
		Scene.Set(prefab.AddComponent<SimpleFx>(), "_duration", duration);
		return prefab;
	}

	// ---- effects (FXManager) ----

	public static GameObject GunFireFx, ClimberFlagFx, FlagImpactFx, HitFx, FrozenDeathFx;

	public static FXManager BuildFxManager(GameObject root)
	{
		GunFireFx = Fx("Fx_GunFire", 0.6f);
		ClimberFlagFx = Engine.CreatePrefab("Fx_ClimberFlag");
		ClimberFlagFx.AddComponent<ParabolicMover>();
		FlagImpactFx = Fx("Fx_FlagImpact", 0.5f);
		HitFx = Fx("Fx_Hit", 0.3f);
		FrozenDeathFx = Fx("Fx_FrozenDeath", 0.5f);
		FXManager fx = Scene.Child(root, "FXManager").AddComponent<FXManager>();
		// The new FXManager's FXPoolList is expected to be a List<Pool> already; the cast throws
		// otherwise. The loop adds a four-slot auto-disposable pool for each of the five effects.
		List<Pool> pools = (List<Pool>)Field(fx, "FXPoolList");
		foreach (GameObject prefab in new GameObject[] { GunFireFx, ClimberFlagFx, FlagImpactFx, HitFx, FrozenDeathFx })
		{
			pools.Add(Pool(prefab, 4, true));
		}
		return fx;
	}

	// ---- soldiers ----

	public static Character Climber, Teleporter, Gunner;

	public static void BuildSoldiers()
	{
		// All three soldiers share one crate pattern. Resources.Load returns null if the asset is
		// absent.
		CratePattern crates = Resources.Load<CratePattern>("Waves/CratePatterns/Default");
		Climber = Soldier("Climber", Character.ECharacterType.E_CHAR_TYPE_CLIMBER, 8f, 10, crates);
		Teleporter = Soldier("Teleporter", Character.ECharacterType.E_CHAR_TYPE_TELEPORTER, 8f, 15, crates);
		Gunner = Soldier("Gunner", Character.ECharacterType.E_CHAR_TYPE_GUNNER, 8f, 20, crates);
	}

	/// <summary>
	/// Soldiers differ only in type, speed and points. Gunners get a shooting controller; the other
	/// types get the end-of-climb and ladder controllers.
	/// </summary>
	static Character Soldier(string name, Character.ECharacterType type, float speed, int points, CratePattern crates)
	{
		bool gunner = type == Character.ECharacterType.E_CHAR_TYPE_GUNNER;
		GameObject go = Engine.CreatePrefab(name);
		// Thirteen one-second, play-once clips go on the CHA_Soldier01 child, one per animation
		// name.
		Clips(Scene.Child(go, "CHA_Soldier01"), 1f, WrapMode.Once, "Walk", "Walk_Slope", "Idle01", "Fire01", "Fire02", "Climb01",
			"Climb02", "Teleport", "Teleport_Out", "Die_Fall", "Die_Standard", "WC_To_Walk", "Sneeze");
		GameObject bones = Scene.Child(go, "Bones");
		GameObject mesh = Scene.Child(go, "Mesh");
		List<GameObject> states = new List<GameObject>();
		// Three destruction states, State0 to State2, each with a MeshRenderer. They become
		// hitProperties' _destructionStates.
		for (int i = 0; i < 3; i++)
		{
			GameObject state = Scene.Child(mesh, "State" + i);
			state.AddComponent<MeshRenderer>();
			states.Add(state);
		}
		BoxCollider box = go.AddComponent<BoxCollider>();
		// A centre at y 3 with a height of 6 makes the box run from the soldier's feet, at y 0, to
		// y 6.
		box.center = new Vector3(0f, 3f, 0f);
		box.size = new Vector3(4f, 6f, 4f);
		go.AddComponent<Soldier_LowConfig>();

		Character character = go.AddComponent<Character>();
		character.characterType = type;
		character.scoreProperties.participateInScore = true;
		character.scoreProperties.numberOfPoint = points;
		character.speedProperties = new SpeedProperties();
		character.speedProperties.BaseSpeed = speed;
		// The field's type is private to Character, so it is read through reflection and
		// instantiated as it stands. GetField finds only a non-public instance field that
		// Character itself declares.
		Scene.Set(character, "_bonesToTransform", Activator.CreateInstance(typeof(Character).GetField("_bonesToTransform", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).FieldType));
		Scene.Set(character, "_bonesRoot", bones);
		Scene.Set(character, "_meshRoot", mesh);
		// The loot properties use the shared crate pattern and the value 10.
		Scene.Set(character, "lootProperties", new LootProperties(crates, 10f));
		Scene.Set(character.hitProperties, "_destructionStates", states);
		character.hitProperties.hitPrefab = HitFx;
		Scene.Set(character.hitProperties, "_frozenDeathFxPrefab", FrozenDeathFx);
		// The gunner shoots every 4 seconds. Its fire effect starts 0.3 seconds into the fire
		// animation.
		Scene.Set(character.shootProperties, "_shootCooldown", 4f);
		Scene.Set(character.shootProperties, "_fireFxPrefab", GunFireFx);
		Scene.Set(character.shootProperties, "_timeOffsetSinceAnimationStart", 0.3f);

		go.AddComponent<CharacterControllerWalking>();
		go.AddComponent<CharacterControllerWalkingBetweenTwoPaths>();
		go.AddComponent<CharacterControllerEndGame>();
		// The death controller's _deathAnimations list gets one default entry.
		AddTo(go.AddComponent<CharacterControllerYetiDeath>(), "_deathAnimations");
		go.AddComponent<CharacterControllerFrozen>();
		go.AddComponent<CharacterControllerBlownByWind>();
		if (gunner)
		{
			go.AddComponent<CharacterControllerShooting>();
		}
		else
		{
			CharacterControllerEndClimbing climbing = go.AddComponent<CharacterControllerEndClimbing>();
			Scene.Set(climbing, "_firstFxToPlay", ClimberFlagFx);
			Scene.Set(climbing, "_secondFxToPlay", FlagImpactFx);
			go.AddComponent<CharacterControllerClimbingLadder>();
			go.AddComponent<ClimbAnimationObserver>();
		}
		return character;
	}

	// ---- the snowball ----

	public static GameObject BuildSnowball()
	{
		GameObject bullet = Engine.CreatePrefab("Snowball_Bullet");
		GameObject ball = Scene.Child(bullet, "Ball");
		ball.SetActive(false);
		bullet.AddComponent<SimpleProjectile>();
		Scene.Set(bullet.AddComponent<SnowballElement>(), "_snowball", ball);
		GameObject explosion = Engine.CreatePrefab("Snowball_Explosion");
		explosion.AddComponent<SphereCollider>().isTrigger = true;
		explosion.AddComponent<TriggersAreaDetection>();
		GameObject groundHit = Fx("Snowball_GroundHit", 0.3f);

		GameObject weapon = Engine.CreatePrefab("Weapon_Snowball");
		Snowball snowball = weapon.AddComponent<Snowball>();
		SimpleMagazineController magazine = new SimpleMagazineController();
		magazine.ReloadTime = 1f;
		magazine.magazineProperties.maxShells = 5;
		Scene.Set(snowball, "_magazine", magazine);
		// Each array has six entries, and each entry is its own pool: bullets hold 6, ground hits
		// hold 3.
		Pool[] bullets = new Pool[6];
		Pool[] groundHits = new Pool[6];
		for (int i = 0; i < 6; i++)
		{
			bullets[i] = Pool(bullet, 6, false);
			groundHits[i] = Pool(groundHit, 3, false);
		}
		Scene.Set(snowball, "_bulletPool", bullets);
		Scene.Set(snowball, "_groundHitPool", groundHits);
		Scene.Set(snowball, "_tapFeedbackPool", Pool(Fx("Snowball_TapFeedback", 0.3f), 3, false));
		Scene.Set(snowball, "_shotFxPool", Pool(Fx("Snowball_Shot", 0.2f), 3, false));
		Scene.Set(snowball, "_explosionDetectionPool", Pool(explosion, 3, false));
		// The number of levels comes from the weapon's own array. i / 2 is integer division, so
		// levels 0 to 5 deal 1, 1, 2, 2, 3, 3 damage and hit 1, 1, 2, 2, 3, 3 targets, while the
		// radius grows from 4 to 9.
		Array levels = (Array)Field(snowball, "_powerLevels");
		for (int i = 0; i < levels.Length; i++)
		{
			object level = Activator.CreateInstance(levels.GetType().GetElementType(), true);
			DamageProperties damage = new DamageProperties();
			damage.DamageMin = damage.DamageMax = 1f + i / 2;
			Scene.Set(level, "damage", damage);
			Scene.Set(level, "coolDown", 0.2f);
			Scene.Set(level, "nbHittableByExplosion", 1 + i / 2);
			Scene.Set(level, "explosionDetectionRadius", 4f + i);
			levels.SetValue(level, i);
		}
		return weapon;
	}

	// ---- the long-press and swipe weapons ----

	public static DamageProperties Damage(float amount)
	{
		DamageProperties damage = new DamageProperties();
		damage.DamageMin = damage.DamageMax = amount;
		return damage;
	}

	static SimpleMagazineController Magazine(int shells, float reloadTime)
	{
		SimpleMagazineController magazine = new SimpleMagazineController();
		magazine.ReloadTime = reloadTime;
		magazine.magazineProperties.maxShells = shells;
		return magazine;
	}

	/// <summary>
	/// Six separate pools of the same prefab, as the weapons' pool arrays expect.
	/// </summary>
	static Pool[] Pools(GameObject prefab, int size)
	{
		Pool[] pools = new Pool[6];
		for (int i = 0; i < 6; i++)
		{
			pools[i] = Pool(prefab, size, false);
		}
		return pools;
	}

	// Fills a weapon's _powerLevels (six entries of its private class) with the fields each level gets.
	static void PowerLevels(object weapon, Func<int, object[]> fields)
	{
		Array levels = (Array)Field(weapon, "_powerLevels");
		for (int i = 0; i < levels.Length; i++)
		{
			object level = Activator.CreateInstance(levels.GetType().GetElementType(), true);
			object[] values = fields(i);
			for (int f = 0; f < values.Length; f += 2)
			{
				Scene.Set(level, (string)values[f], values[f + 1]);
			}
			levels.SetValue(level, i);
		}
	}

	// Long press: the ball loads at the top of the slope, then its roll clip carries it down the slope; the ball's own
	// sphere is the volume that hits what it meets.
	public static GameObject BuildHugeSnowball()
	{
		GameObject prefab = Engine.CreatePrefab("HugeSnowball_Ball");
		GameObject ball = Scene.Child(Scene.Child(prefab, "Pivot"), "Ball");
		GameObject rolling = Scene.Child(prefab, "Fx_Rolling");
		GameObject bounce = Scene.Child(prefab, "Fx_Bounce");
		Animation animation = ball.AddComponent<Animation>();
		animation.playAutomatically = false;
		AnimationClip roll = Clip(3f, WrapMode.Once);
		roll.name = "Take 001";
		animation.clip = roll;
		ball.AddComponent<MeshRenderer>();
		ball.AddComponent<SphereCollider>().isTrigger = true;
		ball.AddComponent<ContinuousTriggerAreaDetection>();
		ball.AddComponent<RollClipMotion>().Travel = G(0f, 40f) - G(0f, -46f);
		Scene.Set(rolling.AddComponent<SimpleFx>(), "_duration", 0f);
		Scene.Set(bounce.AddComponent<SimpleFx>(), "_duration", 0.3f);
		HugeSnowballProjectile projectile = prefab.AddComponent<HugeSnowballProjectile>();
		Scene.Set(projectile, "_animation", animation);
		Scene.Set(projectile, "_continuousFx", rolling.GetComponent<SimpleFx>());
		Scene.Set(projectile, "_onBounceFx", bounce.GetComponent<SimpleFx>());
		Scene.Set(projectile, "_bounceTimes", new float[] { 0.8f, 1.6f, 2.4f });
		Scene.Set(projectile, "_colliderOffset", 0f);

		GameObject weapon = Engine.CreatePrefab("Weapon_HugeSnowball");
		HugeSnowball huge = weapon.AddComponent<HugeSnowball>();
		Scene.Set(huge, "_magazine", Magazine(1, 3f));
		// One shell that reloads in 3 seconds. Levels 0 to 5 give a radius of 4 to 9 and damage of
		// 1 to 6, with a cooldown of 3 seconds.
		PowerLevels(huge, i => new object[] { "hugeSnowballProjectilePrefab", projectile, "radiusDetection", 4f + i, "damage", Damage(1f + i), "coolDown", 3f });
		return weapon;
	}

	// Horizontal swipe: a gust crosses the slope along the swipe; the box it carries blows away what it touches.
	public static GameObject BuildFreezingWind()
	{
		GameObject gust = Engine.CreatePrefab("FreezingWind_Gust");
		GameObject detector = Scene.Child(gust, "Detector");
		BoxCollider box = detector.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(10f, 12f, 8f);
		detector.AddComponent<ContinuousTriggerAreaDetection>();
		SimpleProjectile projectile = gust.AddComponent<SimpleProjectile>();

		GameObject weapon = Engine.CreatePrefab("Weapon_Freeze");
		FreezingWind wind = weapon.AddComponent<FreezingWind>();
		Scene.Set(wind, "_magazine", Magazine(1, 2f));
		Scene.Set(wind, "_windSpeed", 100f);
		Scene.Set(wind, "_windProjectilePrefab", new SimpleProjectile[] { projectile, projectile, projectile, projectile, projectile, projectile });
		Scene.Set(wind, "_groundHitPool", Pools(Fx("Freeze_GroundHit", 0.3f), 2));
		Scene.Set(wind, "_shotFxPool", Pool(Fx("Freeze_Shot", 0.3f), 2, false));
		Scene.Set(wind, "_damageIfNotOneShot", Damage(1f));
		// Level 0 gets 1. The others get 20 * i, which gives 20, 40, 60, 80, 100.
		PowerLevels(wind, i => new object[] { "percentage", i == 0 ? 1f : 20f * i, "hitZone", 12f, "coolDown", 2f });
		return weapon;
	}

	// Downward swipe: spikes fall from above the screen onto random points of the slope, each hurting the nearest
	// hittables around its impact.
	public static GameObject BuildStalactiteRain()
	{
		GameObject spike = Engine.CreatePrefab("Stalactite");
		GameObject ice = Scene.Child(spike, "Ice");
		spike.AddComponent<SimpleProjectile>();
		Scene.Set(spike.AddComponent<StalactiteElement>(), "_stalactite", ice);
		GameObject explosion = Engine.CreatePrefab("Stalactite_Explosion");
		explosion.AddComponent<SphereCollider>().isTrigger = true;
		explosion.AddComponent<TriggersAreaDetection>();

		GameObject weapon = Engine.CreatePrefab("Weapon_Stalactite");
		StalactiteRain rain = weapon.AddComponent<StalactiteRain>();
		Scene.Set(rain, "_magazine", Magazine(2, 3f));
		Scene.Set(rain, "_bulletPool", Pools(spike, 4));
		Scene.Set(rain, "_groundHitPool", Pools(Fx("Stalactite_GroundHit", 0.3f), 4));
		Scene.Set(rain, "_shotFxPool", Pool(Fx("Stalactite_Shot", 0.2f), 4, false));
		Scene.Set(rain, "_explosionDetectionPool", Pool(explosion, 4, false));
		Scene.Set(rain, "_explosionDetectionRadius", 8f);
		Scene.Set(rain, "_bulletSpeed", 100f);
		// Integer division again: damage runs 1, 1, 2, 2, 3, 3 over levels 0 to 5, and the spike
		// count runs from 5 to 10.
		PowerLevels(rain, i => new object[] { "damage", Damage(1f + i / 2), "nbStalactite", 5 + i, "powerDuration", 2.5f, "coolDown", 1f });
		return weapon;
	}

	// ---- crates ----

	// One crate per reward type, each from its own growing pool; the multiplier crate shows the multiplier level's look.
	public static CrateManager BuildCrateManager(GameObject root)
	{
		CrateManager manager = Scene.Child(root, "CrateManager").AddComponent<CrateManager>();
		Scene.Set(manager, "_crateSpawnSounds", new List<AudioClip>());
		Scene.Set(manager, "_crateBreakSounds", new List<AudioClip>());
		foreach (CratePattern.ERewardType reward in System.Enum.GetValues(typeof(CratePattern.ERewardType)))
		{
			// For example, REWARD_TYPE_MULTIPLIER gives "MULTIPLIER" and then "Crate_Multiplier":
			// the first letter stays and the rest is lowercased.
			string name = reward.ToString().Replace("REWARD_TYPE_", string.Empty);
			GameObject prefab = Engine.CreatePrefab("Crate_" + name.Substring(0, 1) + name.Substring(1).ToLowerInvariant());
			GameObject mesh = Scene.Child(prefab, "Mesh");
			MeshRenderer renderer = mesh.AddComponent<MeshRenderer>();
			prefab.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 4f);
			Scene.Set(prefab.AddComponent<SimpleFx>(), "_duration", 0.3f);
			prefab.AddComponent<Crate>();
			if (reward == CratePattern.ERewardType.REWARD_TYPE_MULTIPLIER)
			{
				// Six materials named Multiplier1 to Multiplier6, one per multiplier look, all
				// created with a null shader.
				Material[] looks = new Material[6];
				for (int i = 0; i < looks.Length; i++)
				{
					looks[i] = new Material((Shader)null);
					looks[i].name = "Multiplier" + (i + 1);
				}
				MultiplierCrate multiplier = prefab.AddComponent<MultiplierCrate>();
				Scene.Set(multiplier, "_renderer", renderer);
				Scene.Set(multiplier, "_multiplerMaterials", looks);
			}
			// One pool list entry per reward: a two-slot auto-disposable pool and an empty
			// collect-sound list.
			AddTo(manager, "CratePoolList", "eReward", reward, "pool", Pool(prefab, 2, true), "collectSound", new List<AudioClip>());
		}
		return manager;
	}

	// ---- the levels ----

	public static GameObject LevelUtils()
	{
		GameObject utils = Engine.CreatePrefab("LevelUtils");
		Scene.Child(utils, "ScoreManager").AddComponent<ScoreManager>();
		Scene.Child(utils, "InGameAnalyticsSpy").AddComponent<InGameAnalyticsSpy>();
		return utils;
	}

	// The level prefab: the wave manager with its character pools and missions, and the victory flag.
	public static GameObject Level(string name, string missions, params Character[] soldiers)
	{
		GameObject level = Engine.CreatePrefab(name);
		GameObject managers = Scene.Child(level, "WaveManager");
		CharacterPoolManager pools = managers.AddComponent<CharacterPoolManager>();
		WaveManager waves = managers.AddComponent<WaveManager>();
		foreach (Character soldier in soldiers)
		{
			((List<Pool>)Field(pools, "_characterPools")).Add(Pool(soldier.gameObject, 6, false));
		}
		waves.missions = Missions(missions);
		GameplayTimer rescue = new GameplayTimer();
		rescue.TimerDuration = 10f;
		Scene.Set(waves, "_continueTimer", rescue);

		VictoryFlag flag = Scene.Child(level, "VictoryFlag").AddComponent<VictoryFlag>();
		GameObject normal = Scene.Child(flag.gameObject, "Flag");
		Clips(normal, 2f, WrapMode.Once, "Flag_Raise");
		normal.SetActive(false);
		Scene.Set(flag, "_normalFlag", normal);
		flag.transform.position = G(0f, -50f);
		return level;
	}

	// The missions of a level, from Levels/<file>: victory condition and the start and loop wave categories.
	static List<WaveManager.MissionDescription> Missions(string file)
	{
		List<WaveManager.MissionDescription> missions = new List<WaveManager.MissionDescription>();
		JsonData data = JsonMapper.ToObject(((TextAsset)Resources.Load("Levels/" + file)).text)["missions"];
		for (int i = 0; i < data.Count; i++)
		{
			WaveManager.MissionDescription mission = new WaveManager.MissionDescription();
			mission.missionType = Enum<WaveManager.EMission>(data[i]["missionType"]);
			mission.victoryCondition = Enum<WaveManager.EVictoryCondition>(data[i]["victoryCondition"]);
			mission.victoryConditionAmount = (int)data[i]["victoryConditionAmount"];
			mission.startWavePatternCategories = Categories(data[i]["start"]);
			mission.loopWavePatternCategories = Categories(data[i]["loop"]);
			missions.Add(mission);
		}
		return missions;
	}

	/// <summary>
	/// category, characterType and template are required. bonusPattern, largeWave and increment
	/// default to false through the short-circuit Contains checks. largeWaveType and incrementer
	/// keep their defaults when absent.
	/// </summary>
	static List<WaveManager.WavePatternCategory> Categories(JsonData data)
	{
		List<WaveManager.WavePatternCategory> categories = new List<WaveManager.WavePatternCategory>();
		for (int i = 0; i < data.Count; i++)
		{
			JsonData c = data[i];
			WaveManager.WavePatternCategory category = new WaveManager.WavePatternCategory((string)c["category"], c.Keys.Contains("bonusPattern") && (bool)c["bonusPattern"]);
			category.characterType = Enum<Character.ECharacterType>(c["characterType"]);
			category.spawnAndDestinationTemplate = Resources.Load<SpawnAndDestinationTemplate>((string)c["template"]);
			category.largeWave = c.Keys.Contains("largeWave") && (bool)c["largeWave"];
			if (c.Keys.Contains("largeWaveType"))
			{
				category.largeWaveType = Enum<WaveManager.ELargeWaveType>(c["largeWaveType"]);
			}
			category.increment = c.Keys.Contains("increment") && (bool)c["increment"];
			if (c.Keys.Contains("incrementer"))
			{
				category.incrementer = Resources.Load<WaveStatIncrement>((string)c["incrementer"]);
			}
			categories.Add(category);
		}
		return categories;
	}

	/// <summary>
	/// Enum.Parse is case-sensitive and throws ArgumentException on an unknown name, so the JSON
	/// strings must match the enum names exactly.
	/// </summary>
	static T Enum<T>(JsonData value)
	{
		return (T)System.Enum.Parse(typeof(T), (string)value);
	}

	// The mountain in the scene: the slope and the summit (ground colliders), shown while its level is played.
	public static GameObject Mountain(GameObject root, string name, bool active)
	{
		GameObject mountain = Scene.Child(root, name);
		BoxCollider slope = Scene.Child(mountain, "Slope").AddComponent<BoxCollider>();
		slope.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
		slope.transform.position = G(0f, 0f) - slope.transform.up;
		slope.size = new Vector3(300f, 2f, 200f);
		BoxCollider summit = Scene.Child(mountain, "Summit").AddComponent<BoxCollider>();
		summit.transform.position = new Vector3(0f, 55f, -100f);
		summit.size = new Vector3(300f, 2f, 100f);
		mountain.SetActive(active);
		return mountain;
	}

	// ---- path networks ----

	static ValbezoPath Path(GameObject parent, string name, params Vector3[] points)
	{
		GameObject go = Scene.Child(parent, name);
		for (int i = 0; i < points.Length; i++)
		{
			Scene.Child(go, "Point" + i).transform.localPosition = points[i];
		}
		go.AddComponent<UniSplineComponent>();
		ValbezoPath path = go.AddComponent<ValbezoPath>();
		Scene.Set(path, "m_SplineWidth", 6f);
		Links(path, new ValbezoPath[0], new DestinationZone[0]);
		path._goToTeleport = new ValbezoPath[0];
		path._goToTunnel = new ValbezoPath[0];
		return path;
	}

	/// <summary>
	/// Sets a path's follow-on paths and its destination zones.
	/// </summary>
	static void Links(ValbezoPath path, ValbezoPath[] next, DestinationZone[] zones)
	{
		path.NextPaths = next;
		Scene.Set(path, "m_ShootZones", zones);
	}

	/// <summary>
	/// Spots lie 5 apart along x, centred on the zone. For example, 4 spots give -7.5, -2.5, 2.5,
	/// 7.5, one spot gives 0, and zero spots give none.
	/// </summary>
	static T Zone<T>(GameObject parent, string name, Vector3 position, DestinationZone.EDestinationZoneType type, Character.ECharacterClass characterClass, int spots) where T : DestinationZone
	{
		GameObject go = Scene.Child(parent, name);
		go.transform.position = position;
		EditablePointArray points = go.AddComponent<EditablePointArray>();
		for (int i = 0; i < spots; i++)
		{
			points.points.Add(new Vector3((i - (spots - 1) * 0.5f) * 5f, 0f, 0f));
		}
		T zone = go.AddComponent<T>();
		Scene.Set(zone, "_shootZoneType", type);
		Scene.Set(zone, "_characterClass", characterClass);
		return zone;
	}

	/// <summary>
	/// The spawn point takes the world position of the start path's first child, Point0, so the
	/// path needs at least one point.
	/// </summary>
	static void Spawn(GameObject parent, string name, SpawnPoint.ESpawnPointType type, ValbezoPath start)
	{
		GameObject go = Scene.Child(parent, name);
		go.transform.position = start.transform.GetChild(0).position;
		SpawnPoint spawn = go.AddComponent<SpawnPoint>();
		Scene.Set(spawn, "_spawnPointType", type);
		Scene.Set(spawn, "_startPath", start);
	}

	// The easy level: one lane from the bottom of the slope up to the climbers' spot below the yeti.
	public static GameObject EasyPaths()
	{
		GameObject paths = Engine.CreatePrefab("Paths_Easy");
		ValbezoPath lower = Path(paths, "Path_Lower", G(0f, 40f), G(0f, 0f));
		ValbezoPath upper = Path(paths, "Path_Upper", G(0f, -5f), G(0f, -40f));
		ClimberZone top = Zone<ClimberZone>(paths, "Zone_Climb", G(0f, -46f), DestinationZone.EDestinationZoneType.E_SHOOT_ZONE_TYPE_CENTER, Character.ECharacterClass.E_CHARACTER_CLASS_CLIMBER, 4);
		Links(lower, new ValbezoPath[] { upper }, new DestinationZone[0]);
		Links(upper, new ValbezoPath[0], new DestinationZone[] { top });
		Spawn(paths, "Spawn_Center", SpawnPoint.ESpawnPointType.E_SPAWN_POINT_TYPE_CENTER, lower);
		return paths;
	}

	// The mountain: three lanes from three spawn points; gunner spots halfway up, climber spots at the top, reached
	// from the centre lane by either side (the left one by a ladder); a no-stop spot off the centre lane.
	public static GameObject MountainPaths()
	{
		GameObject paths = Engine.CreatePrefab("Paths_Mountain");
		ValbezoPath left = Path(paths, "Path_Left", G(-30f, 40f), G(-28f, 10f));
		ValbezoPath center = Path(paths, "Path_Center", G(0f, 40f), G(0f, 10f));
		ValbezoPath right = Path(paths, "Path_Right", G(30f, 40f), G(28f, 10f));
		ValbezoPath leftUp = Path(paths, "Path_LeftUp", G(-20f, 5f), G(-16f, -40f));
		ValbezoPath rightUp = Path(paths, "Path_RightUp", G(20f, 5f), G(16f, -40f));
		// Only the left side finishes by a short ladder. The centre lane can reach the climb zones
		// through either leftUp or rightUp.
		Scene.Set(left, "_finishByALadder", true);
		Scene.Set(left, "_ladderIsShort", true);
		Character.ECharacterClass gunners = Character.ECharacterClass.E_CHARACTER_CLASS_GUNNER;
		Character.ECharacterClass climbers = Character.ECharacterClass.E_CHARACTER_CLASS_CLIMBER;
		ShootZone gunLeft = Zone<ShootZone>(paths, "Zone_GunnerLeft", G(-30f, 6f), DestinationZone.EDestinationZoneType.E_SHOOT_ZONE_TYPE_LEFT, gunners, 2);
		ShootZone gunCenter = Zone<ShootZone>(paths, "Zone_GunnerCenter", G(0f, 6f), DestinationZone.EDestinationZoneType.E_SHOOT_ZONE_TYPE_CENTER, gunners, 2);
		ShootZone gunRight = Zone<ShootZone>(paths, "Zone_GunnerRight", G(30f, 6f), DestinationZone.EDestinationZoneType.E_SHOOT_ZONE_TYPE_RIGHT, gunners, 2);
		// A single-spot zone at G(6, 20), offered on the centre lane alongside the centre gunner
		// zone.
		NoStopShootZone noStop = Zone<NoStopShootZone>(paths, "Zone_NoStop", G(6f, 20f), DestinationZone.EDestinationZoneType.E_SHOOT_ZONE_TYPE_CENTER, gunners, 1);
		ClimberZone climbLeft = Zone<ClimberZone>(paths, "Zone_ClimbLeft", G(-16f, -46f), DestinationZone.EDestinationZoneType.E_SHOOT_ZONE_TYPE_LEFT, climbers, 3);
		ClimberZone climbRight = Zone<ClimberZone>(paths, "Zone_ClimbRight", G(16f, -46f), DestinationZone.EDestinationZoneType.E_SHOOT_ZONE_TYPE_RIGHT, climbers, 3);
		Links(left, new ValbezoPath[] { leftUp }, new DestinationZone[] { gunLeft });
		Links(center, new ValbezoPath[] { leftUp, rightUp }, new DestinationZone[] { gunCenter, noStop });
		Links(right, new ValbezoPath[] { rightUp }, new DestinationZone[] { gunRight });
		Links(leftUp, new ValbezoPath[0], new DestinationZone[] { climbLeft });
		Links(rightUp, new ValbezoPath[0], new DestinationZone[] { climbRight });
		Spawn(paths, "Spawn_Left", SpawnPoint.ESpawnPointType.E_SPAWN_POINT_TYPE_LEFT, left);
		Spawn(paths, "Spawn_Center", SpawnPoint.ESpawnPointType.E_SPAWN_POINT_TYPE_CENTER, center);
		Spawn(paths, "Spawn_Right", SpawnPoint.ESpawnPointType.E_SPAWN_POINT_TYPE_RIGHT, right);
		return paths;
	}
}

// Stands in for the curves of the huge snowball's roll clip (the engine's clips carry none): while "Take 001" plays,
// the ball moves from its loading point by Travel, in step with the clip's time.
public class RollClipMotion : MonoBehaviour
{
	/// <summary>
	/// The ball's offset at the clip's end, relative to its local zero at the loading point.
	/// </summary>
	public Vector3 Travel;

	/// <summary>
	/// LateUpdate runs after the animation system, so this position wins for the frame. For
	/// example, at 1.5 seconds of a 3-second roll the ball sits at half Travel. Once the state
	/// stops, the last position stays.
	/// </summary>
	private void LateUpdate()
	{
		AnimationState roll = GetComponent<Animation>()["Take 001"];
		if (roll.enabled)
		{
			transform.localPosition = Travel * Mathf.Clamp01(roll.time / roll.length);
		}
	}
}
