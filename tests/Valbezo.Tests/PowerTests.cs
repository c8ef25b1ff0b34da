// Issue 8 from the start: the freezing wind, the stalactite rain and the huge snowball, the gauges, the camera, the
// Sneeze and the Triangle, crates and their loot, life and weapon upgrades, the continue's yeti wave, and combining
// meshes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Xunit;

public class PowerTests
{
	private static readonly string[] Lives = { "LifeLevel2", "LifeLevel3", "LifeLevel4", "LifeLevel5", "LifeLevel6" };
	private static readonly string[] Tutorials = { "", "Climber", "Snowball", "HugeSnowball", "Freeze", "Stalactite", "WinFirst",
		"YetiRetire", "BigWaves", "Gunner", "Teleporter", "FastClimber", "LootOthers", "LootTreasure", "GoToShop", "Shop",
		"GoToTriangle", "GiveTrianglesAndSneezes", "Triangle", "PowerUp" };
	private const AbstractWeapon.EWeapon Huge = AbstractWeapon.EWeapon.E_HUGESNOWBALL, Freeze = AbstractWeapon.EWeapon.E_FREEZE,
		Stalactite = AbstractWeapon.EWeapon.E_STALACTITE;

	// The mountain (Mission1Set1 owned), every tutorial already seen, the given items owned; its first wave is two gunners
	// who walk up the left lane to their spot.
	private static TestGame Play(params string[] items)
	{
		TestGame game = new TestGame();
		foreach (string tuto in Tutorials)
		{
			UserSettings.Instance.SetStoredValue(EEnvDict.E_SETTINGS, "hasFinishedTuto" + tuto, true);
		}
		Shop.Instance.GetGameItem("Mission1Set1").Give(1);
		foreach (string item in items)
		{
			Shop.Instance.GetGameItem(item).Give(1);
		}
		Assert.True(game.Host.Click("Button_Play"));
		game.Until(() => WaveManager.Instance != null && WaveManager.Instance.SceneIsReady, 15f);
		return game;
	}

	private static string[] With(params string[] items)
	{
		return Lives.Concat(items).ToArray();
	}

	// Not dead and not back in its pool.
	private static bool Alive(Character enemy)
	{
		return enemy.IsAlive && enemy.gameObject.activeInHierarchy;
	}

	private static bool Is<T>(Character enemy)
	{
		return enemy.controller.GetCurrentControllerType() == typeof(T);
	}

	// The two gunners standing at their spot, the one further towards +x first.
	private static List<Character> StandingGunners(TestGame game)
	{
		game.Until(() => PlayTests.Enemies().Count == 2 && PlayTests.Enemies().All(Is<CharacterControllerShooting>), 20f);
		return PlayTests.Enemies().OrderByDescending(e => e.transform.position.x).ToList();
	}

	private static Vector3 OnScreen(Vector3 world)
	{
		return CameraController.Instance.camera.WorldToScreenPoint(world);
	}

	private static void TapOn(TestGame game, Component thing)
	{
		Vector3 point = OnScreen(thing.collider.bounds.center);
		game.Host.Tap(point.x, point.y);
	}

	private static int Shells(AbstractWeapon.EWeapon weapon)
	{
		return AbstractWeapon.GetInstance(weapon).Magazine.magazineProperties.currentNbShells;
	}

	private static UISprite Gauge(string name)
	{
		return Scene.FindActive("Sprite_Gauge_" + name).GetComponent<UISprite>();
	}

	private static int Owned(string item)
	{
		return Shop.Instance.GetGameItem(item).OwnedCount;
	}

	private static Hittable.HitPointProperties Life()
	{
		return Yeti.Instance.hitPointProperties;
	}

	// A swipe that starts moving, then stays still for a while before going on and lifting.
	private static void SlowSwipe(TestGame game, Vector2 from, Vector2 to, float still)
	{
		Engine.SetTouch(from, TouchPhase.Began);
		game.Host.Wait(1f / 30f);
		Engine.SetTouch(Vector2.Lerp(from, to, 0.1f), TouchPhase.Moved);
		game.Host.Wait(still);
		Engine.SetTouch(to, TouchPhase.Moved);
		game.Host.Wait(1f / 30f);
		Engine.SetTouch(to, TouchPhase.Ended);
		game.Host.Wait(1f / 30f);
	}

	private static GameObject Ball()
	{
		return ((Component)PlayLevel.Field(AbstractWeapon.GetInstance(Huge), "_localHugeSnowballProjectile")).gameObject;
	}

	private static GameObject Weapon(AbstractWeapon.EWeapon weapon)
	{
		return AbstractWeapon.GetInstance(weapon).gameObject;
	}

	private static List<GameObject> Copies(GameObject owner, string name)
	{
		return owner.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).Where(go => go.name == name + "(Clone)").ToList();
	}

	private static CratePattern Pattern(CratePattern.ERewardType reward)
	{
		CratePattern pattern = ScriptableObject.CreateInstance<CratePattern>();
		for (int i = 0; i < pattern.percentagesByRewardType.Count; i++)
		{
			pattern.percentagesByRewardType[i] = i == (int)reward ? 100f : 0f;
		}
		return pattern;
	}

	[Fact]
	public void AFlatSwipeBlowsTheFirstEnemyItMeetsAwayAndHitsTheNextByItsLevelsChance()
	{
		using (TestGame game = Play(Lives))
		{
			// A perfectly flat swipe (both ends at the same ground height) is the most horizontal there is.
			float[] heights = new float[2];
			for (int i = 0; i < 2; i++)
			{
				InGameCursor.Instance.ComputeInGameTarget(new Vector2(300f + 700f * i, 450f));
				heights[i] = InGameCursor.Instance.PositionOnClosestGround.y;
			}
			Assert.Equal(heights[0], heights[1]);
			game.Host.Swipe(300f, 450f, 1000f, 450f);
			Assert.Equal(0, Shells(Freeze));

			// Too steep, or too slow (over a second): no wind.
			game.Host.Wait(2.2f);
			game.Host.Swipe(600f, 450f, 700f, 250f);
			SlowSwipe(game, new Vector2(300f, 450f), new Vector2(1000f, 450f), 1.2f);
			Assert.Equal(1, Shells(Freeze));
			Assert.Equal(0, game.Count("Could not launch wind due to cooldown"));

			// Across the two gunners, left to right on the screen (the wind goes towards -x): the first it meets is blown
			// away, falling towards -x; the level-1 chance (1 %) never blows the second, which takes a plain hit.
			List<Character> gunners = StandingGunners(game);
			Vector3 row = OnScreen(gunners[0].transform.position);
			game.Host.Swipe(300f, row.y, 1000f, row.y);
			game.Until(() => !Alive(gunners[1]), 1.5f);
			Assert.True(Is<CharacterControllerBlownByWind>(gunners[0]));
			Assert.True(gunners[0].transform.forward.x < 0f);
			Assert.True(Is<CharacterControllerYetiDeath>(gunners[1]));
			game.Until(() => ScoreManager.Instance.NbKilledThisMission == 2, 3f);
		}
	}

	[Fact]
	public void ADownwardSwipeRainsSpikesEveryHalfSecondOnTheSlopeEachHurtingTheNearestEnemyAroundItsImpact()
	{
		using (TestGame game = Play(Lives))
		{
			List<Character> gunners = StandingGunners(game);
			// Upwards, or more across than down: no rain.
			game.Host.Swipe(640f, 150f, 640f, 450f);
			game.Host.Swipe(600f, 450f, 700f, 300f);
			Assert.Equal(2, Shells(Stalactite));

			// A perfectly vertical swipe starts it.
			game.Host.Swipe(640f, 450f, 640f, 150f);
			Assert.Equal(1, Shells(Stalactite));
			GameObject weapon = Weapon(Stalactite);
			List<GameObject> spikes = Copies(weapon, "Stalactite"), effects = Copies(weapon, "Stalactite_GroundHit");
			HashSet<GameObject> falling = new HashSet<GameObject>();
			List<float> times = new List<float>();
			bool moved = false, refused = false;
			for (float t = 0f; t < 3.5f; t += 1f / 30f)
			{
				foreach (GameObject spike in spikes)
				{
					bool down = spike.activeSelf && spike.transform.Find("Ice").gameObject.activeSelf;
					if (down && falling.Add(spike))
					{
						times.Add(t);
						Vector3 target = (Vector3)PlayLevel.Field(spike.GetComponent<SimpleProjectile>(), "_destPos");
						Assert.InRange(target.x, -32f, 32f);
						Assert.InRange(target.z, -48f, 0f);
						Assert.Equal(6f - target.z, target.y, 3);
					}
					else if (!down)
					{
						falling.Remove(spike);
					}
				}
				// Each ground effect lies along the slope.
				foreach (GameObject fx in effects.Where(fx => fx.activeSelf))
				{
					Assert.True(Quaternion.Angle(Quaternion.Euler(45f, 0f, 0f), fx.transform.rotation) < 0.1f);
				}
				// The first spike's blast (it hurts on the frame after the impact) is moved beside the first gunner: the
				// second, also within its radius, is further and is spared.
				GameObject blast = Copies(weapon, "Stalactite_Explosion").FirstOrDefault(go => go.activeSelf);
				if (!moved && blast != null)
				{
					moved = true;
					blast.transform.position = gunners[0].transform.position + (gunners[0].transform.position - gunners[1].transform.position).normalized;
				}
				// A new swipe while spikes still fall is refused (the shot cooldown is over, a shell is left).
				if (times.Count == 3 && !refused)
				{
					refused = true;
					Assert.Equal(1, Shells(Stalactite));
					game.Host.Swipe(640f, 450f, 640f, 150f);
					Assert.Equal(1, Shells(Stalactite));
					t += 8f / 30f;
				}
				game.Host.Wait(1f / 30f);
			}
			Assert.Equal(5, times.Count);
			for (int i = 1; i < times.Count; i++)
			{
				Assert.InRange(times[i] - times[i - 1], 0.45f, 0.55f);
			}
			Assert.False(Alive(gunners[0]));
			Assert.True(Alive(gunners[1]));
			int shells = Shells(Stalactite);
			game.Host.Swipe(640f, 450f, 640f, 150f);
			Assert.Equal(shells - 1, Shells(Stalactite));

			// At level 2 (six spikes over 2.5 s), its spikes at the weapon's own speed, each landing before the next falls:
			// all six fall, 2.5 / 6 s apart.
			game.Host.Wait(4f);
			Scene.Set(AbstractWeapon.GetInstance(Stalactite), "_bulletSpeed", 300f);
			Shop.Instance.GetGameItem("StalactiteLevel2").Give(1);
			game.Host.Swipe(640f, 450f, 640f, 150f);
			falling.Clear();
			times.Clear();
			for (float t = 0f; t < 3.5f; t += 1f / 30f)
			{
				foreach (GameObject spike in Copies(weapon, "Stalactite"))
				{
					bool down = spike.activeSelf && spike.transform.Find("Ice").gameObject.activeSelf;
					if (down && falling.Add(spike))
					{
						times.Add(t);
					}
					else if (!down)
					{
						falling.Remove(spike);
					}
				}
				game.Host.Wait(1f / 30f);
			}
			Assert.Equal(6, times.Count);
			for (int i = 1; i < times.Count; i++)
			{
				Assert.InRange(times[i] - times[i - 1], 0.38f, 0.45f);
			}
		}
	}

	[Fact]
	public void ALongPressChargesAHugeSnowballByLevelsThenRollsItDownItsLaneHittingWhatItMeets()
	{
		using (TestGame game = Play(With("HugeSnowballLevel2", "HugeSnowballLevel3")))
		{
			// Released before the ball has loaded: no roll, the shell stays.
			game.Host.Hold(640f, 300f, 0.8f);
			GameObject ball = Ball();
			game.Host.Wait(0.5f);
			Assert.False(ball.activeSelf);
			Assert.Equal(1, Shells(Huge));

			// Aimed 3 units beside the first gunner, away from the second: loaded after 1 s, it then charges a level every
			// 0.5 s up to the highest owned (level 2 of 0..5), rolls down that lane and hits the first gunner only.
			List<Character> gunners = StandingGunners(game);
			Vector3 lane = gunners[0].transform.position + (gunners[0].transform.position - gunners[1].transform.position).normalized * 3f;
			Vector3 aim = OnScreen(PlayLevel.G(lane.x, -20f));
			game.Host.Hold(aim.x, aim.y, 0.3f + 1f + 1.6f);
			Assert.Equal(0, Shells(Huge));
			Assert.Equal(1.5f, ball.transform.Find("Pivot/Ball").localScale.x, 3);
			game.Until(() => !Alive(gunners[0]), 3f);
			Assert.Equal(1, game.Count("Using HugeSnwoball level 2, damage : 3"));
			game.Host.Wait(3f);
			Assert.True(Alive(gunners[1]));
			Assert.False(ball.activeSelf);

			// A ball without a rolling effect also comes back when its roll ends.
			Scene.Set(ball.GetComponent<HugeSnowballProjectile>(), "_continuousFx", null);
			game.Until(() => Shells(Huge) == 1, 5f);
			game.Host.Hold(640f, 300f, 1.5f);
			Assert.True(ball.activeSelf);
			game.Host.Wait(4f);
			Assert.False(ball.activeSelf);
		}
	}

	[Fact]
	public void EachGaugeFillsDuringItsCooldownAndFlashesRedOnlyForAValidUseTooEarly()
	{
		using (TestGame game = Play(Lives))
		{
			Assert.Equal(1f, Gauge("FREEZE").fillAmount);
			game.Host.Swipe(300f, 450f, 1000f, 450f);
			float early = Gauge("FREEZE").fillAmount;
			game.Host.Wait(0.5f);
			Assert.InRange(early, 0f, 0.1f);
			Assert.InRange(Gauge("FREEZE").fillAmount, early + 0.2f, 0.5f);

			// Too early: a valid swipe flashes the gauge red for the flash's length; a steep one does not.
			game.Host.Swipe(600f, 450f, 700f, 250f);
			Assert.Equal(Color.white, Gauge("FREEZE").color);
			game.Host.Swipe(300f, 450f, 1000f, 450f);
			Assert.Equal(Color.red, Gauge("FREEZE").color);
			Assert.Equal(1, game.Count("Could not launch wind due to cooldown"));
			game.Host.Wait(0.6f);
			Assert.Equal(Color.white, Gauge("FREEZE").color);
			game.Host.Wait(0.8f);
			Assert.Equal(1f, Gauge("FREEZE").fillAmount);

			// The huge snowball's gauge: a press during its cooldown flashes it and loads nothing.
			game.Host.Hold(640f, 300f, 2.5f);
			game.Host.Wait(1f);
			Assert.InRange(Gauge("HUGESNOWBALL").fillAmount, 0.2f, 0.6f);
			game.Host.Hold(640f, 300f, 0.5f);
			Assert.Equal(Color.red, Gauge("HUGESNOWBALL").color);
			Assert.Contains("gauges: sneeze 1.00 triangle 1.00 snowball 1.00 hugesnowball", game.Host.Screen());
		}
	}

	[Fact]
	public void DraggingPansTheCameraWithinItsLimitsOnlyWhileNotPausedAndTheZoomButtonZooms()
	{
		using (TestGame game = Play(Lives))
		{
			Transform camera = CameraController.Instance.transform;
			Vector3 start = camera.position;
			// The map follows the finger: dragging right moves the camera towards +x (its left), dragging up towards +z.
			game.Host.Swipe(600f, 100f, 700f, 100f);
			game.Host.Wait(1f);
			Assert.InRange(camera.position.x - start.x, 15f, 22f);
			Assert.Equal(start.z, camera.position.z, 3);
			game.Host.Swipe(640f, 150f, 640f, 250f);
			game.Host.Wait(1f);
			Assert.InRange(camera.position.z - start.z, 15f, 22f);

			// Far past the limits: the camera settles on them (x 40, z 95..125).
			game.Host.Swipe(100f, 100f, 1200f, 100f);
			game.Host.Swipe(100f, 100f, 1200f, 100f);
			game.Host.Wait(2f);
			Assert.Equal(40f, camera.position.x, 1);
			game.Host.Swipe(640f, 650f, 640f, 50f);
			game.Host.Swipe(640f, 650f, 640f, 50f);
			game.Host.Wait(2f);
			Assert.Equal(95f, camera.position.z, 1);
			Assert.Equal(start.y, camera.position.y, 3);

			// Paused: no pan.
			Assert.True(game.Host.Click("Button_Pause"));
			game.Host.Wait(0.6f);
			Vector3 paused = camera.position;
			game.Host.Swipe(1200f, 100f, 100f, 100f);
			game.Host.Wait(1f);
			Assert.Equal(paused, camera.position);
			Assert.True(game.Host.Click("Panel_Pause/Button_Resume"));
			game.Host.Wait(0.6f);

			// The zoom moves the camera 10 units along its view, easing over about half a second, and back.
			Vector3 before = camera.position;
			Assert.True(game.Host.Click("Button_Zoom"));
			game.Host.Wait(2f);
			Assert.Equal(0f, Vector3.Distance(before + camera.forward * 10f, camera.position), 1);
			Assert.True(game.Host.Click("Button_Zoom"));
			game.Host.Wait(2f);
			Assert.Equal(0f, Vector3.Distance(before, camera.position), 1);
		}
	}

	[Fact]
	public void TheSneezeStopsEveryoneThenFreezesThemAndAnyHitShattersAFrozenEnemy()
	{
		using (TestGame game = Play(With("Sneeze", "Triangle")))
		{
			game.Until(() => PlayTests.Enemies().Count == 2 && PlayTests.Enemies().All(e => OnScreen(e.collider.bounds.center).y > 30f), 10f);
			List<Character> gunners = PlayTests.Enemies();
			// Tough soldiers: a snowball alone does not kill them.
			foreach (Character gunner in gunners)
			{
				gunner.hitPointProperties.hitPoint = gunner.hitPointProperties.maxHitPoint = 5;
			}
			// The second one's ice block shows only while it is frozen.
			GameObject ice = Scene.Child(gunners[1].gameObject, "IceBlock");
			ice.SetActive(false);
			Scene.Set(gunners[1].GetComponent<CharacterControllerFrozen>(), "_iceblockObject", ice);
			Assert.True(game.Host.Click("Button_Sneeze"));
			Assert.Equal(0, Owned("Sneeze"));
			Assert.Contains("Label_Sneeze: 0", game.Host.Screen());
			// Only one power at a time.
			Assert.True(game.Host.Click("Button_Triangle"));
			Assert.Equal(1, Owned("Triangle"));
			Assert.False(Triangle.Instance.Launched);

			// Everyone stands still while the yeti sneezes (6.5 s), then the wave freezes them all.
			Vector3[] positions = gunners.Select(g => g.transform.position).ToArray();
			game.Host.Wait(6f);
			Assert.Equal(positions, gunners.Select(g => g.transform.position).ToArray());
			game.Until(() => gunners.All(Is<CharacterControllerFrozen>), 3f);
			Assert.True(ice.activeSelf);

			List<Character.ECharacterEventType> events = new List<Character.ECharacterEventType>();
			Character.CharacterEventCallback record = (go, e) => { if (go == gunners[0].gameObject) { events.Add(e); } };
			Character.SomethingHappenToAnyCharacter += record;
			TapOn(game, gunners[0]);
			game.Until(() => !Alive(gunners[0]), 1f);
			game.Host.Wait(0.5f);
			Character.SomethingHappenToAnyCharacter -= record;
			Assert.Equal(new[] { Character.ECharacterEventType.E_CHARACTER_EVENT_HIT_WHEN_FROZEN, Character.ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED }, events);
			Assert.Equal(1, ScoreManager.Instance.NbKilledThisMission);

			// The freeze (5 s) runs out: the other goes on and a hit only hurts it.
			game.Until(() => !Is<CharacterControllerFrozen>(gunners[1]), 5f);
			Assert.False(ice.activeSelf);
			TapOn(game, gunners[1]);
			game.Host.Wait(0.5f);
			Assert.Equal(4, gunners[1].hitPointProperties.hitPoint);
		}
	}

	[Fact]
	public void TheTriangleSendsAWaveThatHitsTheEnemiesAndTheCratesItReaches()
	{
		using (TestGame game = Play(With("Triangle")))
		{
			List<Character> gunners = StandingGunners(game);
			gunners[1].LootProperties = new LootProperties(Pattern(CratePattern.ERewardType.REWARD_TYPE_DOLLARS), 100f);
			Assert.True(game.Host.Click("Button_Triangle"));
			Assert.Equal(0, Owned("Triangle"));
			Assert.True(Triangle.Instance.Launched);
			// During the wind-up a gunner killed by a snowball drops a crate that waits there.
			TapOn(game, gunners[1]);
			game.Until(() => UnityEngine.Object.FindObjectsOfType<Crate>().Any(c => c.collider.enabled), 3f);
			int coins = Shop.Instance.CurrentMoney;
			// The wave's rolls (a hit 89 times in 99) from a known seed.
			UnityEngine.Random.InitState(8);
			game.Until(() => !Alive(gunners[0]), 5f);
			game.Until(() => Shop.Instance.CurrentMoney == coins + PowerUpManager.Instance.SmallDollarAmout, 2f);
			Assert.False(Triangle.Instance.Launched);

			// Destroyed in the middle of the scene, it leaves the scene's registry.
			UnityEngine.Object.DestroyImmediate(Triangle.Instance.gameObject);
			Assert.Null(Triangle.Instance);
		}
	}

	[Fact]
	public void KilledEnemiesDropCratesByTheirPatternAndATapCollectsTheLoot()
	{
		using (TestGame game = Play(Lives))
		{
			UserSettings.Instance.SetStoredValue(EEnvDict.E_LOCAL, "CollectionsEarned", 0);
			Yeti.Instance.Hit(PlayLevel.Damage(2f));
			// A bunker gone with its level is not healed by a later health crate.
			Bunker bunker = new GameObject("Bunker").AddComponent<Bunker>();
			bunker.hitPointProperties.maxHitPoint = 10;
			bunker.hitPointProperties.hitPoint = 5;
			UnityEngine.Object.DestroyImmediate(bunker.gameObject);
			CratePattern.ERewardType[] rewards = { CratePattern.ERewardType.REWARD_TYPE_HEALTH, CratePattern.ERewardType.REWARD_TYPE_DOLLARS,
				CratePattern.ERewardType.REWARD_TYPE_FRENZY, CratePattern.ERewardType.REWARD_TYPE_MULTIPLIER, CratePattern.ERewardType.REWARD_TYPE_COLLECTIBLE };
			foreach (CratePattern.ERewardType reward in rewards)
			{
				Crate crate = Drop(game, reward);
				int coins = Shop.Instance.CurrentMoney, life = Life().hitPoint, collections;
				UserSettings.Instance.GetStoredValue(EEnvDict.E_LOCAL, "CollectionsEarned", out collections);
				TapOn(game, crate);
				Assert.False(crate.collider.enabled);
				game.Host.Wait(0.1f);
				switch (reward)
				{
					case CratePattern.ERewardType.REWARD_TYPE_HEALTH:
						Assert.Equal(life + 1, Life().hitPoint);
						Assert.Equal(5, bunker.hitPointProperties.hitPoint);
						break;
					case CratePattern.ERewardType.REWARD_TYPE_DOLLARS:
						Assert.Equal(coins + PowerUpManager.Instance.SmallDollarAmout, Shop.Instance.CurrentMoney);
						break;
					case CratePattern.ERewardType.REWARD_TYPE_FRENZY:
						Assert.True(PowerUpManager.Instance.IsFrenzy);
						break;
					case CratePattern.ERewardType.REWARD_TYPE_MULTIPLIER:
						Assert.Contains("Label_Multiplier: x3", game.Host.Screen());
						break;
					default:
						int now;
						UserSettings.Instance.GetStoredValue(EEnvDict.E_LOCAL, "CollectionsEarned", out now);
						Assert.Equal(collections + 1, now);
						break;
				}
			}

			// A crate left alone goes after 5 s.
			Drop(game, CratePattern.ERewardType.REWARD_TYPE_DOLLARS);
			game.Host.Wait(4.4f);
			Assert.Contains("  crate dollars at ", game.Host.Screen());
			game.Host.Wait(0.4f);
			Assert.DoesNotContain("  crate ", game.Host.Screen());

			// The power-up manager gone (as with its scene), a treasure level bought later no longer reaches it.
			PowerUpManager manager = PowerUpManager.Instance;
			int dollars = manager.SmallDollarAmout;
			UnityEngine.Object.DestroyImmediate(manager.gameObject);
			Shop.Instance.GetGameItem("TreasureLevel6").Give(1);
			Assert.Equal(dollars, manager.SmallDollarAmout);
		}
	}

	// Shoots the next enemy on screen, the loot of each set to one crate of the reward (another may stand on the same
	// spot and take the shot); the crate dropped.
	private static Crate Drop(TestGame game, CratePattern.ERewardType reward)
	{
		Func<Character> target = () => PlayTests.Enemies().FirstOrDefault(e => e.IsAlive && OnScreen(e.collider.bounds.center).y > 10f);
		game.Until(() => target() != null, 20f);
		Character enemy = target();
		foreach (Character each in PlayTests.Enemies())
		{
			each.LootProperties = new LootProperties(Pattern(reward), 100f);
		}
		TapOn(game, enemy);
		Crate crate = null;
		game.Until(() => (crate = UnityEngine.Object.FindObjectsOfType<Crate>().FirstOrDefault(c => c.gameObject.activeInHierarchy && c.collider.enabled)) != null, 4f);
		game.Host.Wait(0.3f);
		return crate;
	}

	[Fact]
	public void CratePatternsDrawEachRewardInItsShareAndNeverOutsideTheRewardTypes()
	{
		CratePattern even = ScriptableObject.CreateInstance<CratePattern>();
		Assert.Equal(100f, even.percentagesByRewardType.Sum(), 3);
		int[] counts = new int[6];
		for (int i = 0; i < 6000; i++)
		{
			counts[(int)even.GetReward()]++;
		}
		Assert.All(counts, count => Assert.InRange(count, 900, 1100));

		CratePattern dollars = Resources.Load<CratePattern>("Waves/CratePatterns/Dollars");
		int big = 0;
		for (int i = 0; i < 1000; i++)
		{
			CratePattern.ERewardType reward = dollars.GetReward();
			Assert.True(reward <= CratePattern.ERewardType.REWARD_TYPE_BIG_DOLLARS);
			big += reward == CratePattern.ERewardType.REWARD_TYPE_BIG_DOLLARS ? 1 : 0;
		}
		Assert.InRange(big, 160, 240);
	}

	[Fact]
	public void CombinedMeshesAreMovedIntoPlaceWeldCloseVerticesAndKeepEveryVertexAttributeInLine()
	{
		// A triangle with normals, tangents (left-handed: w -1), colours and uv, moved 10 along x; a bare one whose first
		// corner lies on the moved first corner of the other.
		Mesh dressed = new Mesh();
		dressed.vertices = new[] { Vector3.zero, Vector3.up, Vector3.forward };
		dressed.normals = new[] { Vector3.left, Vector3.left, Vector3.left };
		dressed.tangents = new[] { new Vector4(0f, 0f, 1f, -1f), new Vector4(0f, 0f, 1f, -1f), new Vector4(0f, 0f, 1f, -1f) };
		dressed.colors = new[] { Color.red, Color.red, Color.red };
		dressed.uv = new[] { Vector2.zero, Vector2.up, Vector2.right };
		dressed.triangles = new[] { 0, 1, 2 };
		Mesh bare = new Mesh();
		bare.vertices = new[] { new Vector3(10f, 0f, 0f), new Vector3(10f, 0f, -1f), new Vector3(10f, -1f, 0f) };
		bare.triangles = new[] { 0, 1, 2 };

		Mesh combined = new Mesh();
		combined.SmartCombineMeshes(new[] {
			new UnityMeshExtensions.SmartCombineInstance(dressed, Matrix4x4.TRS(new Vector3(10f, 0f, 0f), Quaternion.identity, Vector3.one)),
			new UnityMeshExtensions.SmartCombineInstance(bare, Matrix4x4.identity) }, false, true, 0.01f);
		Assert.Equal(6, combined.vertices.Length);
		Assert.All(new[] { combined.normals.Length, combined.tangents.Length, combined.colors.Length, combined.uv.Length, combined.uv2.Length },
			length => Assert.Equal(6, length));
		Assert.Equal(new Vector3(10f, 1f, 0f), combined.vertices[1]);
		Assert.Equal(new Vector4(0f, 0f, 1f, -1f), combined.tangents[1]);
		Assert.Equal(Color.red, combined.colors[1]);
		Assert.Equal(new Vector2(0f, 1f), combined.uv[1]);
		Assert.Equal(combined.vertices[0], combined.vertices[3]);
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, combined.triangles);
	}

	[Fact]
	public void ALifeLevelBoughtInPlayRaisesTheMaximumAndGivesOneLife()
	{
		using (TestGame game = Play())
		{
			Assert.Equal(1, Life().maxHitPoint);
			Shop.Instance.GetGameItem("LifeLevel2").Give(1);
			Assert.Equal(2, Life().maxHitPoint);
			Assert.Equal(2, Life().hitPoint);
			Yeti.Instance.Hit(PlayLevel.Damage(1f));
			Shop.Instance.GetGameItem("LifeLevel3").Give(1);
			Assert.Equal(3, Life().maxHitPoint);
			Assert.Equal(2, Life().hitPoint);
			Assert.Contains("[play] life 2/3", game.Host.Screen());
		}
	}

	[Fact]
	public void WeaponUpgradesBoughtDuringPlayApplyAtOnce()
	{
		using (TestGame game = Play(Lives))
		{
			// The freezing wind at level 6 blows away everyone it meets (swiped right to left: they fall towards +x).
			Shop.Instance.GetGameItem("FreezeLevel6").Give(1);
			List<Character> gunners = StandingGunners(game);
			Vector3 row = OnScreen(gunners[0].transform.position);
			game.Host.Swipe(1000f, row.y, 300f, row.y);
			game.Until(() => gunners.All(g => !Alive(g)), 1.5f);
			Assert.True(gunners.All(g => Is<CharacterControllerBlownByWind>(g) && g.transform.forward.x > 0f));

			// The huge snowball's next level replaces its ball: one ball, charged to the new cap.
			Shop.Instance.GetGameItem("HugeSnowballLevel2").Give(1);
			Assert.Single(Copies(Weapon(Huge), "HugeSnowball_Ball"));
			game.Host.Hold(640f, 300f, 3f);
			Assert.Equal(1.25f, Ball().transform.Find("Pivot/Ball").localScale.x, 3);
		}
	}

	[Fact]
	public void AContinueSendsAYetiWaveThatKillsEveryEnemyAndPlayGoesOn()
	{
		using (TestGame game = Play("Continue"))
		{
			List<Character> gunners = StandingGunners(game);
			game.Until(() => !Yeti.Instance.IsAlive, 6f);
			game.Host.Wait(0.5f);
			Assert.True(game.Host.Click("Button_Continue"));
			game.Host.Wait(0.5f);
			Assert.Contains("[panel] Panel_InGame", game.Host.Screen());
			Assert.Equal(1, Life().hitPoint);
			game.Host.Wait(3.5f);
			Assert.True(gunners.All(Alive));
			game.Until(() => gunners.All(g => !Alive(g)), 4f);
			game.Until(() => PlayTests.Enemies().Any(e => e.IsAlive && Is<CharacterControllerWalking>(e)), 10f);
			Assert.False(WaveManager.Instance.MissionIsFinished);
			Assert.True(Yeti.Instance.IsAlive);
		}
	}
}
