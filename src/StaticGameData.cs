/*
 * Static tables and constants: ranges, daily gift entries, stat and tutorial popup keys, per-map
 * settings, level entries and assorted tuning values. Every field is static readonly and is set
 * once by the type initializer in textual order. Readonly fixes the array references but not their
 * elements, so any code can still change an entry. mapInfoByMapName depends on that order because
 * it is built from mapInfos.
 */
using System;
using System.Collections.Generic;

public class StaticGameData
{
	/// <summary>
	/// Three RangeData entries in ascending value order, the last paired with E_RANGE_INFINITY.
	/// </summary>
	public static readonly RangeData[] ranges = new RangeData[]
	{
		new RangeData(120f, RangeData.ERange.E_RANGE_SHORT),
		new RangeData(180f, RangeData.ERange.E_RANGE_LONG),
		new RangeData(100000f, RangeData.ERange.E_RANGE_INFINITY)
	};

	/// <summary>
	/// Five gift entries: the E_MONEY one carries 200, and each of the four consumables carries 1.
	/// </summary>
	public static readonly ItemWinnable[] DailyGift = new ItemWinnable[]
	{
		new ItemWinnable("Y_Icon_FreeCoins", "CoinsMenu_Pack_Title", 200, ItemWinnable.ItemWinnableType.E_MONEY),
		new ItemWinnable("Y_Good_SFreeze", "Sneeze_Title", 1, ItemWinnable.ItemWinnableType.E_CONSUM_SNEEZE),
		new ItemWinnable("Y_Good_Triangle", "Triangle_Title", 1, ItemWinnable.ItemWinnableType.E_CONSUM_TRIANGLE),
		new ItemWinnable("Y_Good_Continue", "Continue_Title", 1, ItemWinnable.ItemWinnableType.E_CONSUM_CONTINUE),
		new ItemWinnable("Y_Good_Lottery", "Lottery_Mega_Title", 1, ItemWinnable.ItemWinnableType.E_CONSUM_LOTTERY)
	};

	/// <summary>
	/// Eight ProfilMenu_Stats keys, kept in array order.
	/// </summary>
	public static readonly string[] Statistiques = new string[]
	{
		"ProfilMenu_Stats1",
		"ProfilMenu_Stats2",
		"ProfilMenu_Stats3",
		"ProfilMenu_Stats4",
		"ProfilMenu_Stats6",
		"ProfilMenu_Stats7",
		"ProfilMenu_Stats8",
		"ProfilMenu_Stats9"
	};

	/// <summary>
	/// Seventeen popups, each built from a name, sprite, title key and description key, in the
	/// order of PopupTutoInfo's constructor.
	/// </summary>
	public static readonly PopupTutoInfo[] PopupTuto = new PopupTutoInfo[]
	{
		new PopupTutoInfo("Snowball", "Y_Power_Snowball_ON", "Tuto_Snowball_Title", "Tuto_Snowball_Desc"),
		new PopupTutoInfo("HugeSnowball", "Y_Power_HugeSnowball", "Tuto_HugeSnowball_Title", "Tuto_HugeSnowball_Desc"),
		new PopupTutoInfo("Stalactite", "Y_Power_Stalactites", "Tuto_Stalactites_Title", "Tuto_Stalactites_Desc"),
		new PopupTutoInfo("Freeze", "Y_Power_Freeze", "Tuto_Freeze_Title", "Tuto_Freeze_Desc"),
		new PopupTutoInfo("Climber", "Y_WaveGeen", "Tuto_Climbers_Title", "Tuto_Climbers_Desc"),
		new PopupTutoInfo("FastClimber", "Y_WaveYellow", "Tuto_FastClimbers_Title", "Tuto_FastClimbers_Desc"),
		new PopupTutoInfo("LootTreasure", "Y_GoldBrickBig", "Tuto_LootTreasure_Title", "Tuto_LootTreasure_Desc"),
		new PopupTutoInfo("Teleporter", "Y_WaveBlue", "Tuto_TeleClimbers_Title", "Tuto_TeleClimbers_Desc"),
		new PopupTutoInfo("Gunner", "Y_WaveRed", "Tuto_Gunners_Title", "Tuto_Gunners_Desc"),
		new PopupTutoInfo("GoToTriangle", "Y_Good_Triangle", "Tuto_GoToTriangle_Title", "Tuto_GoToTriangle_Desc"),
		new PopupTutoInfo("Shop", "Y_Bt_ShopSmall", "Tuto_Shop_Title", "Tuto_Shop_Desc"),
		new PopupTutoInfo("GoToShop", "Y_Bt_ShopSmall", "Tuto_GoToShop_Title", "Tuto_GoToShop_Desc"),
		new PopupTutoInfo("Mission", "Y_Power_Triangle", "Tuto_Missions_Title", "Tuto_Missions_Desc"),
		new PopupTutoInfo("PowerUp", "Y_lvlup", "Tuto_ClimberPowerUp_Title", "Tuto_ClimberPowerUp_Desc"),
		new PopupTutoInfo("LootOthers", "Y_FrenzyOrb", "Tuto_LootOthers_Title", "Tuto_LootOthers_Desc"),
		new PopupTutoInfo("WinFirst", "Y_Win", "Tuto_WinFirst_Title", "Tuto_WinFirst_Desc"),
		new PopupTutoInfo("BigWaves", "Y_Wave", "Tuto_BigWaves_Title", "Tuto_BigWaves_Desc")
	};

	/// <summary>
	/// One map entry; through the constructor below it gets serviceCrossAmount 30,
	/// serviceStarAmount 2000 and soldierMedalAmount 200.
	/// </summary>
	public static readonly MapInfo[] mapInfos = new MapInfo[]
	{
		new MapInfo("Map", 20, 30, 2000, 200)
	};

	/// <summary>
	/// Declared after mapInfos, so mapInfos is already set when this initializer runs; the returned
	/// dictionary is copied into a new one.
	/// </summary>
	public static readonly Dictionary<string, MapInfo> mapInfoByMapName = new Dictionary<String, MapInfo>(InitMapInfoByMapName(mapInfos));

	/// <summary>
	/// Dictionary.Add throws on a repeated mapName, which would fail the static initialization of
	/// the whole class, so map names must be unique.
	/// </summary>
	private static Dictionary<string, MapInfo> InitMapInfoByMapName(MapInfo[] tMapInfos)
	{
		Dictionary<string, MapInfo> dictionary = new Dictionary<string, MapInfo>();
		foreach (MapInfo mapInfo in tMapInfos)
		{
			dictionary.Add(mapInfo.mapName, mapInfo);
		}
		return dictionary;
	}

	/// <summary>
	/// 32 levels in four groups of eight by title key, each group cycling the same eight suffix
	/// names. The integer rises strictly down the table: in steps of 5 up to 130, of 10 up to 220,
	/// then of 20 up to 500.
	/// </summary>
	public static readonly ScoreManager.Level[] levels = new ScoreManager.Level[]
	{
		new ScoreManager.Level("LevelUpMenu_lvl3", string.Empty, 90, "SnowballLevel3"),
		new ScoreManager.Level("LevelUpMenu_lvl3", string.Empty, 95, "FrenzyLevel3"),
		new ScoreManager.Level("LevelUpMenu_lvl3", string.Empty, 100, "HugeSnowballLevel3"),
		new ScoreManager.Level("LevelUpMenu_lvl3", string.Empty, 105, "TreasureLevel3"),
		new ScoreManager.Level("LevelUpMenu_lvl3", string.Empty, 110, "FreezeLevel3"),
		new ScoreManager.Level("LevelUpMenu_lvl3", string.Empty, 115, "LifeLevel3"),
		new ScoreManager.Level("LevelUpMenu_lvl3", string.Empty, 120, "StalactiteLevel3"),
		new ScoreManager.Level("LevelUpMenu_lvl3", string.Empty, 125, "MultiplierLevel3"),
		new ScoreManager.Level("LevelUpMenu_lvl4", string.Empty, 130, "SnowballLevel4"),
		new ScoreManager.Level("LevelUpMenu_lvl4", string.Empty, 140, "FrenzyLevel4"),
		new ScoreManager.Level("LevelUpMenu_lvl4", string.Empty, 150, "HugeSnowballLevel4"),
		new ScoreManager.Level("LevelUpMenu_lvl4", string.Empty, 160, "TreasureLevel4"),
		new ScoreManager.Level("LevelUpMenu_lvl4", string.Empty, 170, "FreezeLevel4"),
		new ScoreManager.Level("LevelUpMenu_lvl4", string.Empty, 180, "LifeLevel4"),
		new ScoreManager.Level("LevelUpMenu_lvl4", string.Empty, 190, "StalactiteLevel4"),
		new ScoreManager.Level("LevelUpMenu_lvl4", string.Empty, 200, "MultiplierLevel4"),
		new ScoreManager.Level("LevelUpMenu_lvl5", string.Empty, 210, "SnowballLevel5"),
		new ScoreManager.Level("LevelUpMenu_lvl5", string.Empty, 220, "FrenzyLevel5"),
		new ScoreManager.Level("LevelUpMenu_lvl5", string.Empty, 240, "HugeSnowballLevel5"),
		new ScoreManager.Level("LevelUpMenu_lvl5", string.Empty, 260, "TreasureLevel5"),
		new ScoreManager.Level("LevelUpMenu_lvl5", string.Empty, 280, "FreezeLevel5"),
		new ScoreManager.Level("LevelUpMenu_lvl5", string.Empty, 300, "LifeLevel5"),
		new ScoreManager.Level("LevelUpMenu_lvl5", string.Empty, 320, "StalactiteLevel5"),
		new ScoreManager.Level("LevelUpMenu_lvl5", string.Empty, 340, "MultiplierLevel5"),
		new ScoreManager.Level("LevelUpMenu_lvl6", string.Empty, 360, "SnowballLevel6"),
		new ScoreManager.Level("LevelUpMenu_lvl6", string.Empty, 380, "FrenzyLevel6"),
		new ScoreManager.Level("LevelUpMenu_lvl6", string.Empty, 400, "HugeSnowballLevel6"),
		new ScoreManager.Level("LevelUpMenu_lvl6", string.Empty, 420, "TreasureLevel6"),
		new ScoreManager.Level("LevelUpMenu_lvl6", string.Empty, 440, "FreezeLevel6"),
		new ScoreManager.Level("LevelUpMenu_lvl6", string.Empty, 460, "LifeLevel6"),
		new ScoreManager.Level("LevelUpMenu_lvl6", string.Empty, 480, "StalactiteLevel6"),
		new ScoreManager.Level("LevelUpMenu_lvl6", string.Empty, 500, "MultiplierLevel6")
	};

	public static readonly float timeToXpFactor = 1f;

	public static readonly float scoreToDollarBonusFactorEasy = 0.006f;

	public static readonly float scoreToDollarBonusFactorHard = 0.01f;

	public static readonly int formulaConstantForLotteryDollarReward = 10;

	public static readonly int formulaDiceForLotteryDollarReward = 4;

	public static readonly int formulaStepForLotteryDollarReward = 10;

	/// <summary>
	/// Kept as static readonly rather than const, so callers read these strings at run time instead
	/// of having them copied in at compile time.
	/// </summary>
	public static readonly string airSupportSupplies = "AirSupportSupplies";

	public static readonly string airSupportFieldRepair = "AirSupportFieldRepair";

	public static readonly string airSupportAmmoRecovery = "AirSupportAmmoRecovery";

	public static readonly string airSupportAreaBombing = "AirSupportAreaBombing";

	public static readonly string airSupportIncendiaryBombing = "AirSupportIncendiaryBombing";

	public static readonly string dollars = "Gift_Coins";

	public static readonly string smallLottery = "Gift_SmallLottery";

	public static readonly string bigLottery = "Gift_BigLottery";

	public static readonly string warGoodie = "Gift_WarGoodie";

	/// <summary>
	/// Achievement values are plain numbers, except achievement04climbers, which names a character
	/// type.
	/// </summary>
	public static readonly int achievement04freeze = 20;

	public static readonly Character.ECharacterType achievement04climbers = Character.ECharacterType.E_CHAR_TYPE_FAST_CLIMBER;

	public static readonly int achievement05continues = 2;

	public static readonly int achievement07kill = 30;

	public static readonly int achievement08boxer = 100;

	public static readonly int achievement09coins = 150;

	public static readonly int achievement10heart = 7;

	public static readonly int achievement11multiplier = 10;

	public static readonly int achievement12points = 15000;

	public static readonly int maxNumberOfWarGoodyPerLevel = 3;

	/// <summary>
	/// Plain holder; the constructor fills all four fields in parameter order.
	/// </summary>
	public class PopupTutoInfo
	{
		public string name;

		public string sprite;

		public string title;

		public string desc;

		public PopupTutoInfo(string n, string s, string t, string d)
		{
			name = n;
			sprite = s;
			title = t;
			desc = d;
		}
	}

	/// <summary>
	/// Per-map settings. The three amounts default to 20, but the constructor always overwrites
	/// them, while GivingAirSupportItem keeps its default of true.
	/// </summary>
	public class MapInfo
	{
		public enum BriefingEnemyState
		{
			E_NONE,
			E_RED,
			E_GREEN
		}

		public string mapName;

		public int serviceCrossAmount = 20;

		public int serviceStarAmount = 20;

		public int soldierMedalAmount = 20;

		public bool GivingAirSupportItem = true;

		/// <summary>
		/// Stores mapName and the last three arguments: serviceCrossNbEnemies goes to
		/// serviceCrossAmount, serviceStarScoreAmount to serviceStarAmount, and
		/// soldierMedalBunkerAmount to soldierMedalAmount.
		/// </summary>
		public MapInfo(string name, int xpBonusAtFirstWin, int serviceCrossNbEnemies, int serviceStarScoreAmount, int soldierMedalBunkerAmount)
		{
			mapName = name;
			serviceCrossAmount = serviceCrossNbEnemies;
			serviceStarAmount = serviceStarScoreAmount;
			soldierMedalAmount = soldierMedalBunkerAmount;
		}
	}
}
