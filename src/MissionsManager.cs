/*
 * Tracks the player's missions, which come in sets of three from an inspector-filled list, and
 * rewards each one once its counter reaches its target. The current set's number and each slot's
 * state are kept in UserSettings, so progress survives restarts. Each MissionInfo subscribes to
 * the game event that drives its mission type while it is loaded, and it raises achievedEvent once
 * its counter reaches param. MissionsManager loads and unloads missions when levels start and end,
 * handles achievements (shop reward, save, notification) and feeds an optional attached view. When
 * all three missions are shown as achieved, it moves on to the next set.
 */
using System;
using System.Collections.Generic;
using Valbezo;
using Valbezo.Extensions;
using Valbezo.Game;
using UnityEngine;

public class MissionsManager : MonoBehaviour
{
	/// <summary>
	/// Kinds of super power that the SUPER_POWER_USE mission types count; each one maps to a shop
	/// item of the same name in Load.
	/// </summary>
	public enum ESuperPowerType
	{
		SNEEZE,
		TRIANGLE,
		CONTINUE
	}

	public enum EMissionType
	{
		POINTS_IN_ONE_GAME,
		POINTS,
		POWER_USE_IN_ONE_GAME,
		POWER_USE,
		KILL_UNITS_IN_ONE_GAME,
		KILL_UNITS,
		COLLECT_LOOT_IN_ONE_GAME,
		COLLECT_LOOT,
		KILL_FROZEN_UNITS_IN_ONE_GAME,
		KILL_FROZEN_UNITS,
		TIME_IN_ONE_GAME,
		TIME,
		SPEND_COINS,
		GET_SHOT_BY_THE_SAME_GUNNER,
		LET_CLIMBERS_REACH_TOP,
		SUPER_POWER_USE_IN_ONE_GAME,
		SUPER_POWER_USE,
		COLLECT_COINS_IN_ONE_GAME,
		COLLECT_COINS
	}

	/// <summary>
	/// Mission slots within a set, valued as bit flags 1, 2 and 4 rather than 0 to 2; MissionIndex
	/// turns them into slot positions, and Awake builds them back with 1 &lt;&lt; slot.
	/// </summary>
	public enum EMissionIndex
	{
		INDEX_0 = 1,
		INDEX_1 = 2,
		INDEX_2 = 4
	}

	/// <summary>
	/// One mission's settings plus its runtime progress; the plain public fields are edited in the
	/// inspector, and only the field matching missionType is read by the handlers.
	/// </summary>
	[Serializable]
	public class MissionInfo
	{
		public EMissionType missionType;

		/// <summary>
		/// Target count: once progress reaches it, the mission is achieved, and progress is held at
		/// this value.
		/// </summary>
		public int param;

		public AbstractWeapon.EWeapon powerParam;

		public ESuperPowerType superPowerParam;

		public Character.ECharacterType unitParam;

		public CratePattern.ERewardType lootParam;

		/// <summary>
		/// Read from the stored missionAtIndex value in BaseInit, where any value of 0 or more
		/// means achieved; it also guards RaiseAchievedEvent so the event fires only once.
		/// </summary>
		[HideInInspector]
		public bool achieved;

		/// <summary>
		/// True once a view has shown the achievement; a stored missionAtIndex value above 0
		/// (RefreshViewIfAny writes 42) restores it.
		/// </summary>
		[HideInInspector]
		public bool achievedHasBeenDisplayed;

		/// <summary>
		/// Whether the game-event handlers are subscribed; it keeps Load from subscribing twice and
		/// tells Unload what to remove.
		/// </summary>
		[HideInInspector]
		public bool loaded;

		private int _currentIntParam;

		/// <summary>
		/// Slot this mission was last initialised for, so RaiseAchievedEvent can report and unload
		/// the right slot without being passed it.
		/// </summary>
		private EMissionIndex _eIndex;

		/// <summary>
		/// Raised once when progress reaches param; MissionsManager subscribes
		/// AchieveMissionInCurrentSet to it while the mission is loaded.
		/// </summary>
		public event Action<EMissionIndex> achievedEvent;

		/// <summary>
		/// Only the event handlers write progress through this setter, so only they can complete a
		/// mission; BaseInit writes the field directly and so restores values without firing
		/// anything.
		/// </summary>
		public int CurrentIntParam
		{
			get
			{
				return _currentIntParam;
			}
			private set
			{
				_currentIntParam = value;
				// Overshoot is held at the target; for example, with param 100 and progress 95,
				// earning 10 gives 105, which is stored as 100 and then raises the event.
				if (_currentIntParam >= param)
				{
					_currentIntParam = param;
					RaiseAchievedEvent();
				}
			}
		}

		/// <summary>
		/// Super-power mission types read superPowerParam, and every other type reads powerParam,
		/// so the same text slot can name either kind.
		/// </summary>
		public string PowerParamToString()
		{
			if (missionType == EMissionType.SUPER_POWER_USE_IN_ONE_GAME || missionType == EMissionType.SUPER_POWER_USE)
			{
				switch (superPowerParam)
				{
				case ESuperPowerType.CONTINUE:
					return ValbezoLocManager.GetLocalisation("Continues_MissionInsert");
				case ESuperPowerType.TRIANGLE:
					return ValbezoLocManager.GetLocalisation("Triangles_MissionInsert");
				case ESuperPowerType.SNEEZE:
					return ValbezoLocManager.GetLocalisation("Sneezes_MissionInsert");
				}
			}
			else
			{
				switch (powerParam)
				{
				case AbstractWeapon.EWeapon.E_FREEZE:
					return ValbezoLocManager.GetLocalisation("Freeze_MissionInsert");
				case AbstractWeapon.EWeapon.E_HUGESNOWBALL:
					return ValbezoLocManager.GetLocalisation("HugeSnowball_MissionInsert");
				case AbstractWeapon.EWeapon.E_SNOWBALL:
					return ValbezoLocManager.GetLocalisation("Snowball_MissionInsert");
				case AbstractWeapon.EWeapon.E_STALACTITE:
					return ValbezoLocManager.GetLocalisation("Stalactite_MissionInsert");
				}
			}
			// Reached only when the relevant enum value has no case above; the caller then gets an
			// empty string.
			ValbezoDebug.LogError("[MissionsManager] Should Not be here!");
			return string.Empty;
		}

		/// <summary>
		/// Any unit type not tested here, including unlisted ones, falls through to the last text.
		/// </summary>
		public string UnitParamToString()
		{
			if (unitParam == Character.ECharacterType.E_CHAR_TYPE_CLIMBER)
			{
				return ValbezoLocManager.GetLocalisation("Climbers_MissionInsert");
			}
			if (unitParam == Character.ECharacterType.E_CHAR_TYPE_FAST_CLIMBER)
			{
				return ValbezoLocManager.GetLocalisation("FastClimbers_MissionInsert");
			}
			if (unitParam == Character.ECharacterType.E_CHAR_TYPE_GUNNER)
			{
				return ValbezoLocManager.GetLocalisation("Gunners_MissionInsert");
			}
			if (unitParam == Character.ECharacterType.E_CHAR_TYPE_LOOT_CLIMBER)
			{
				return ValbezoLocManager.GetLocalisation("BonusClimbers_MissionInsert");
			}
			return ValbezoLocManager.GetLocalisation("TeleClimbers_MissionInsert");
		}

		/// <summary>
		/// Any reward type not tested here falls through to the multiplier text.
		/// </summary>
		public string LootParamToString()
		{
			if (lootParam == CratePattern.ERewardType.REWARD_TYPE_BIG_DOLLARS)
			{
				return ValbezoLocManager.GetLocalisation("BigTreasures_MissionInsert");
			}
			if (lootParam == CratePattern.ERewardType.REWARD_TYPE_COLLECTIBLE)
			{
				return ValbezoLocManager.GetLocalisation("Bubbles_MissionInsert");
			}
			if (lootParam == CratePattern.ERewardType.REWARD_TYPE_DOLLARS)
			{
				return ValbezoLocManager.GetLocalisation("Treasures_MissionInsert");
			}
			if (lootParam == CratePattern.ERewardType.REWARD_TYPE_FRENZY)
			{
				return ValbezoLocManager.GetLocalisation("Frenzies_MissionInsert");
			}
			if (lootParam == CratePattern.ERewardType.REWARD_TYPE_HEALTH)
			{
				return ValbezoLocManager.GetLocalisation("Lives_MissionInsert");
			}
			return ValbezoLocManager.GetLocalisation("Multipliers_MissionInsert");
		}

		/// <summary>
		/// Copies only the six configured fields; the copy starts with progress 0, not achieved,
		/// not loaded and with no subscribers.
		/// </summary>
		public MissionInfo Clone()
		{
			return new MissionInfo
			{
				missionType = missionType,
				param = param,
				powerParam = powerParam,
				superPowerParam = superPowerParam,
				unitParam = unitParam,
				lootParam = lootParam
			};
		}

		/// <summary>
		/// Compares the same six configured fields that Clone copies and ignores runtime state.
		/// </summary>
		public bool IsIdentical(MissionInfo other)
		{
			return other.missionType == missionType && other.param == param && other.powerParam == powerParam && other.superPowerParam == superPowerParam && other.unitParam == unitParam && other.lootParam == lootParam;
		}

		private int MissionIndex(EMissionIndex eIndex)
		{
			switch (eIndex)
			{
			case EMissionIndex.INDEX_0:
				return 0;
			case EMissionIndex.INDEX_1:
				return 1;
			case EMissionIndex.INDEX_2:
				return 2;
			default:
				return 0;
			}
		}

		/// <summary>
		/// Restores state from storage. The missionAtIndex value -1 means not achieved, 0 means
		/// achieved but not yet shown, and a value above 0 means shown; a missing key means
		/// neither. Achieved missions start at their target. Cumulative types reload saved
		/// progress, and in-one-game types restart at 0.
		/// </summary>
		private void BaseInit(EMissionIndex eIndex)
		{
			int storedValue;
			if (UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "missionAtIndex" + MissionIndex(eIndex), out storedValue))
			{
				achieved = storedValue >= 0;
				achievedHasBeenDisplayed = storedValue > 0;
			}
			else
			{
				achieved = false;
				achievedHasBeenDisplayed = false;
			}
			if (achieved)
			{
				_currentIntParam = param;
			}
			else if (MissionsManager.missionTypeInfos[(int)missionType].shouldUseUserSettings)
			{
				// The key is built from the enum name (for example
				// "CurrentMissionObjectiveINDEX_0"), matching what Unload and CleanUserSettings
				// write, not from the numeric slot used for missionAtIndex.
				if (!UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "CurrentMissionObjective" + eIndex, out _currentIntParam))
				{
					_currentIntParam = 0;
				}
			}
			else
			{
				_currentIntParam = 0;
			}
			_eIndex = eIndex;
		}

		/// <summary>
		/// Restores state from storage without subscribing to any game event, for current missions
		/// that are not to be tracked yet.
		/// </summary>
		public void InitAsCurrent(EMissionIndex eIndex)
		{
			BaseInit(eIndex);
		}

		/// <summary>
		/// Restores state and then subscribes the handler for this mission type; Unload must be
		/// called with the same settings so that the matching handler is removed.
		/// </summary>
		public void Load(EMissionIndex eIndex)
		{
			BaseInit(eIndex);
			// BaseInit has already run at this point, so a second Load still re-reads progress
			// from storage before logging.
			if (loaded)
			{
				ValbezoDebug.LogError("[MissionsManager] Mission at index " + eIndex + " is already loaded");
			}
			else
			{
				switch (missionType)
				{
				case EMissionType.POINTS_IN_ONE_GAME:
					ScoreManager.PointsEarnedEvent += PointsHaveBeenEarned;
					break;
				case EMissionType.POINTS:
					ScoreManager.PointsEarnedEvent += PointsHaveBeenEarned;
					break;
				case EMissionType.POWER_USE_IN_ONE_GAME:
					AbstractWeapon.GetInstance(powerParam).Magazine.BulletHasBeenUsed += BulletHasBeenUsed;
					break;
				case EMissionType.POWER_USE:
					AbstractWeapon.GetInstance(powerParam).Magazine.BulletHasBeenUsed += BulletHasBeenUsed;
					break;
				case EMissionType.KILL_UNITS_IN_ONE_GAME:
					Character.SomethingHappenToAnyCharacter += CharacterDied;
					break;
				case EMissionType.KILL_UNITS:
					Character.SomethingHappenToAnyCharacter += CharacterDied;
					break;
				case EMissionType.COLLECT_LOOT_IN_ONE_GAME:
					Crate.RewardHasBeenEarnedEvent += CrateRewardHasBeenEarned;
					break;
				case EMissionType.COLLECT_LOOT:
					Crate.RewardHasBeenEarnedEvent += CrateRewardHasBeenEarned;
					break;
				case EMissionType.KILL_FROZEN_UNITS_IN_ONE_GAME:
					Character.SomethingHappenToAnyCharacter += CharacterWasHitWhileFrozen;
					break;
				case EMissionType.KILL_FROZEN_UNITS:
					Character.SomethingHappenToAnyCharacter += CharacterWasHitWhileFrozen;
					break;
				case EMissionType.TIME_IN_ONE_GAME:
					ScoreManager.SecondsHavePassed += SecondsHavePassed;
					break;
				case EMissionType.TIME:
					ScoreManager.SecondsHavePassed += SecondsHavePassed;
					break;
				case EMissionType.SPEND_COINS:
					// Coin spending is seen as a drop in the owned count of the shop's money item;
					// ItemHasBeenUsed ignores rises.
					Shop.Instance.GetGameItem(Shop.Instance.MoneyName).OwnedCountHasChanged += ItemHasBeenUsed;
					break;
				case EMissionType.GET_SHOT_BY_THE_SAME_GUNNER:
					CharacterControllerShooting.hasShot += CharacterHasShot;
					break;
				case EMissionType.LET_CLIMBERS_REACH_TOP:
					Character.SomethingHappenToAnyCharacter += CharacterReachTheTop;
					break;
				case EMissionType.SUPER_POWER_USE_IN_ONE_GAME:
					// The same handler serves both super-power types, so only the target and the
					// reset between games differ.
					if (superPowerParam == ESuperPowerType.SNEEZE)
					{
						Shop.Instance.GetGameItem("Sneeze").OwnedCountHasChanged += ItemHasBeenUsed;
					}
					else if (superPowerParam == ESuperPowerType.TRIANGLE)
					{
						Shop.Instance.GetGameItem("Triangle").OwnedCountHasChanged += ItemHasBeenUsed;
					}
					else if (superPowerParam == ESuperPowerType.CONTINUE)
					{
						Shop.Instance.GetGameItem("Continue").OwnedCountHasChanged += ItemHasBeenUsed;
					}
					break;
				case EMissionType.SUPER_POWER_USE:
					if (superPowerParam == ESuperPowerType.SNEEZE)
					{
						Shop.Instance.GetGameItem("Sneeze").OwnedCountHasChanged += ItemHasBeenUsed;
					}
					else if (superPowerParam == ESuperPowerType.TRIANGLE)
					{
						Shop.Instance.GetGameItem("Triangle").OwnedCountHasChanged += ItemHasBeenUsed;
					}
					else if (superPowerParam == ESuperPowerType.CONTINUE)
					{
						Shop.Instance.GetGameItem("Continue").OwnedCountHasChanged += ItemHasBeenUsed;
					}
					break;
				case EMissionType.COLLECT_COINS_IN_ONE_GAME:
					ScoreManager.Instance.DollarsHaveBeenEarnedEvent += EarnCoins;
					break;
				case EMissionType.COLLECT_COINS:
					ScoreManager.Instance.DollarsHaveBeenEarnedEvent += EarnCoins;
					break;
				}
				// Set even for a mission type with no case above, so that Unload stays paired with
				// this call.
				loaded = true;
			}
		}

		/// <summary>
		/// Saves progress for cumulative types before removing handlers, so a later BaseInit
		/// resumes from it; it runs even when nothing is loaded, which is the case when the manager
		/// ends a level after a mission was already achieved.
		/// </summary>
		public void Unload(EMissionIndex eIndex)
		{
			if (MissionsManager.missionTypeInfos[(int)missionType].shouldUseUserSettings)
			{
				UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "CurrentMissionObjective" + eIndex, _currentIntParam);
			}
			// Handlers are removed only if Load added them; loaded is cleared in both cases.
			if (loaded)
			{
				switch (missionType)
				{
				case EMissionType.POINTS_IN_ONE_GAME:
					ScoreManager.PointsEarnedEvent -= PointsHaveBeenEarned;
					break;
				case EMissionType.POINTS:
					ScoreManager.PointsEarnedEvent -= PointsHaveBeenEarned;
					break;
				case EMissionType.POWER_USE_IN_ONE_GAME:
					AbstractWeapon.GetInstance(powerParam).Magazine.BulletHasBeenUsed -= BulletHasBeenUsed;
					break;
				case EMissionType.POWER_USE:
					AbstractWeapon.GetInstance(powerParam).Magazine.BulletHasBeenUsed -= BulletHasBeenUsed;
					break;
				case EMissionType.KILL_UNITS_IN_ONE_GAME:
					Character.SomethingHappenToAnyCharacter -= CharacterDied;
					break;
				case EMissionType.KILL_UNITS:
					Character.SomethingHappenToAnyCharacter -= CharacterDied;
					break;
				case EMissionType.COLLECT_LOOT_IN_ONE_GAME:
					Crate.RewardHasBeenEarnedEvent -= CrateRewardHasBeenEarned;
					break;
				case EMissionType.COLLECT_LOOT:
					Crate.RewardHasBeenEarnedEvent -= CrateRewardHasBeenEarned;
					break;
				case EMissionType.KILL_FROZEN_UNITS_IN_ONE_GAME:
					Character.SomethingHappenToAnyCharacter -= CharacterWasHitWhileFrozen;
					break;
				case EMissionType.KILL_FROZEN_UNITS:
					Character.SomethingHappenToAnyCharacter -= CharacterWasHitWhileFrozen;
					break;
				case EMissionType.TIME_IN_ONE_GAME:
					ScoreManager.SecondsHavePassed -= SecondsHavePassed;
					break;
				case EMissionType.TIME:
					ScoreManager.SecondsHavePassed -= SecondsHavePassed;
					break;
				case EMissionType.SPEND_COINS:
					Shop.Instance.GetGameItem(Shop.Instance.MoneyName).OwnedCountHasChanged -= ItemHasBeenUsed;
					break;
				case EMissionType.GET_SHOT_BY_THE_SAME_GUNNER:
					CharacterControllerShooting.hasShot -= CharacterHasShot;
					break;
				case EMissionType.LET_CLIMBERS_REACH_TOP:
					Character.SomethingHappenToAnyCharacter -= CharacterReachTheTop;
					break;
				case EMissionType.SUPER_POWER_USE_IN_ONE_GAME:
					if (superPowerParam == ESuperPowerType.SNEEZE)
					{
						Shop.Instance.GetGameItem("Sneeze").OwnedCountHasChanged -= ItemHasBeenUsed;
					}
					else if (superPowerParam == ESuperPowerType.TRIANGLE)
					{
						Shop.Instance.GetGameItem("Triangle").OwnedCountHasChanged -= ItemHasBeenUsed;
					}
					else if (superPowerParam == ESuperPowerType.CONTINUE)
					{
						Shop.Instance.GetGameItem("Continue").OwnedCountHasChanged -= ItemHasBeenUsed;
					}
					break;
				case EMissionType.SUPER_POWER_USE:
					if (superPowerParam == ESuperPowerType.SNEEZE)
					{
						Shop.Instance.GetGameItem("Sneeze").OwnedCountHasChanged -= ItemHasBeenUsed;
					}
					else if (superPowerParam == ESuperPowerType.TRIANGLE)
					{
						Shop.Instance.GetGameItem("Triangle").OwnedCountHasChanged -= ItemHasBeenUsed;
					}
					else if (superPowerParam == ESuperPowerType.CONTINUE)
					{
						Shop.Instance.GetGameItem("Continue").OwnedCountHasChanged -= ItemHasBeenUsed;
					}
					break;
				case EMissionType.COLLECT_COINS_IN_ONE_GAME:
					ScoreManager.Instance.DollarsHaveBeenEarnedEvent -= EarnCoins;
					break;
				case EMissionType.COLLECT_COINS:
					ScoreManager.Instance.DollarsHaveBeenEarnedEvent -= EarnCoins;
					break;
				}
			}
			loaded = false;
		}

		/// <summary>
		/// Resets the saved progress for a slot to 0 so that a new set's cumulative mission does
		/// not take over the old one's count.
		/// </summary>
		public static void CleanUserSettings(EMissionIndex eIndex)
		{
			UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "CurrentMissionObjective" + eIndex, 0);
		}

		/// <summary>
		/// Unloads first so that no further game events reach this mission, then marks it achieved
		/// before notifying. That way a handler still running in the same event call cannot raise
		/// the event a second time.
		/// </summary>
		private void RaiseAchievedEvent()
		{
			if (!achieved)
			{
				Unload(_eIndex);
				achieved = true;
				if (this.achievedEvent != null)
				{
					this.achievedEvent(_eIndex);
				}
			}
		}

		private void CrateRewardHasBeenEarned(Crate sender, CratePattern.ERewardType eRewardType, int amount)
		{
			if (eRewardType == lootParam)
			{
				CurrentIntParam++;
			}
		}

		private void EarnCoins(int amount, Crate sender)
		{
			CurrentIntParam += amount;
		}

		/// <summary>
		/// Counts deaths and hits on frozen units, but only for units whose Character type matches
		/// unitParam.
		/// </summary>
		private void CharacterDied(GameObject character, Character.ECharacterEventType eEventType)
		{
			if (eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_DIED || eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_HIT_WHEN_FROZEN)
			{
				if (character.GetComponent<Character>().characterType == unitParam)
				{
					CurrentIntParam++;
				}
			}
		}

		/// <summary>
		/// Points are counted after the multiplier; for example, 50 points at multiplier 3 add 150.
		/// </summary>
		private void PointsHaveBeenEarned(int nbPoints, int currentMultipler, Hittable deadObject)
		{
			CurrentIntParam += nbPoints * currentMultipler;
		}

		private void BulletHasBeenUsed()
		{
			CurrentIntParam++;
		}

		private void CharacterReachTheTop(GameObject character, Character.ECharacterEventType eEventType)
		{
			if (eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_END_CLIMBING)
			{
				CurrentIntParam++;
			}
		}

		/// <summary>
		/// Unlike CharacterDied, this counts frozen hits on any unit type.
		/// </summary>
		private void CharacterWasHitWhileFrozen(GameObject character, Character.ECharacterEventType eEventType)
		{
			if (eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_HIT_WHEN_FROZEN)
			{
				CurrentIntParam++;
			}
		}

		/// <summary>
		/// Only decreases count, by their size; an owned count going from 10 to 7 adds 3, and
		/// gaining items adds nothing.
		/// </summary>
		private void ItemHasBeenUsed(GameItem gameItem, int oldCount, int newCount)
		{
			if (oldCount > newCount)
			{
				CurrentIntParam += oldCount - newCount;
			}
		}

		private void SecondsHavePassed(int totalNumberOfSeconds)
		{
			// The in-one-game time mission takes this game's count of seconds; the total one adds
			// each second to the progress kept from earlier games.
			CurrentIntParam = missionType == EMissionType.TIME ? CurrentIntParam + 1 : totalNumberOfSeconds;
		}

		/// <summary>
		/// Overwrites progress with the count that was passed in instead of adding to it, so the
		/// mission is complete once a single reported count reaches param.
		/// </summary>
		private void CharacterHasShot(int shootCount)
		{
			CurrentIntParam = shootCount;
		}
	}

	/// <summary>
	/// Read-only view onto a live MissionInfo: each property reads the wrapped object when it is
	/// accessed, so a wrapper kept by a view reflects later progress.
	/// </summary>
	public class MissionInfoForMissionView
	{
		private MissionInfo _info;

		public bool Achieved
		{
			get
			{
				return _info.achieved;
			}
		}

		public string PowerParamToString
		{
			get
			{
				return _info.PowerParamToString();
			}
		}

		public string UnitParamToString
		{
			get
			{
				return _info.UnitParamToString();
			}
		}

		public string LootParamToString
		{
			get
			{
				return _info.LootParamToString();
			}
		}

		public int Param
		{
			get
			{
				return _info.param;
			}
		}

		public int CurrentParam
		{
			get
			{
				return _info.CurrentIntParam;
			}
		}

		public EMissionType MissionType
		{
			get
			{
				return _info.missionType;
			}
		}

		public MissionInfoForMissionView(MissionInfo info)
		{
			_info = info;
		}
	}

	/// <summary>
	/// Per-type data: whether progress is saved between games, and the localisation key for the
	/// mission text.
	/// </summary>
	public struct MissionTypeInfo
	{
		public bool shouldUseUserSettings;

		public string locKey;

		public MissionTypeInfo(bool userSettings, string loc)
		{
			shouldUseUserSettings = userSettings;
			locKey = loc;
		}
	}

	public SkippableFloatingText _floatingTextMissionsPrefab;

	/// <summary>
	/// Keeps LevelHasStarted and LevelHasEnded from running twice in a row, which would subscribe
	/// achievedEvent twice or unload twice.
	/// </summary>
	private bool _isInLevel;

	private IMissionsView _currentView;

	/// <summary>
	/// All missions in order, three per set: set s uses positions 3s, 3s+1 and 3s+2.
	/// </summary>
	[SerializeField]
	public List<MissionInfo> _missions = new List<MissionInfo>();

	/// <summary>
	/// Indexed by (int)missionType, so the entries must stay in the declaration order of
	/// EMissionType, one per member.
	/// </summary>
	public static readonly MissionTypeInfo[] missionTypeInfos = new MissionTypeInfo[19]
	{
		new MissionTypeInfo(false, "EarnNScoreInAGame"),
		new MissionTypeInfo(true, "EarnNScoreTotal"),
		new MissionTypeInfo(false, "UseNPowersInAGame"),
		new MissionTypeInfo(true, "UseNPowersTotal"),
		new MissionTypeInfo(false, "BeatNUnitsInAGame"),
		new MissionTypeInfo(true, "BeatNUnitsTotal"),
		new MissionTypeInfo(false, "CollectNCollectiblesInAGame"),
		new MissionTypeInfo(true, "CollectNCollectiblesTotal"),
		new MissionTypeInfo(false, "CrushNFrozenInAGame"),
		new MissionTypeInfo(true, "CrushNFrozenTotal"),
		new MissionTypeInfo(false, "PlayNMinutesInAGame"),
		new MissionTypeInfo(true, "PlayNMinutesTotal"),
		new MissionTypeInfo(true, "SpendNCoinsTotal"),
		new MissionTypeInfo(false, "GetShotAtNTimesInAGame"),
		new MissionTypeInfo(false, "GetClimbedAtNTimesInAGame"),
		new MissionTypeInfo(false, "UseNSuperPowersInAGame"),
		new MissionTypeInfo(true, "UseNSuperPowersTotal"),
		new MissionTypeInfo(false, "CollectNCoinsInAGame"),
		new MissionTypeInfo(true, "CollectNCoinsTotal")
	};

	private static MissionsManager _instance = null;

	public static MissionsManager Instance
	{
		get
		{
			return _instance;
		}
	}

	/// <summary>
	/// Stored as the number of completed sets, which is also the zero-based index of the current
	/// set; it defaults to 0 when nothing is stored.
	/// </summary>
	public static int CurrentMissionSetIndex
	{
		get
		{
			int storedValue;
			if (UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "playerNumberOfMissionSetsAcomplished", out storedValue))
			{
				return storedValue;
			}
			return 0;
		}
		private set
		{
			UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "playerNumberOfMissionSetsAcomplished", value);
		}
	}

	public static event Action<EMissionIndex> MissionHasBeenAchieved;

	/// <summary>
	/// Marks every mission in earlier sets as achieved and shown, and initialises the current set's
	/// three from storage. For example, with set index 2, positions 0 to 5 are marked, positions 6
	/// to 8 are initialised as INDEX_0, INDEX_1 and INDEX_2, and the loop stops at 9.
	/// </summary>
	private void Awake()
	{
		_instance = this;
		int currentMissionSetIndex = CurrentMissionSetIndex;
		for (int i = 0; i < _missions.Count; i++)
		{
			if (i / 3 > currentMissionSetIndex)
			{
				break;
			}
			MissionInfo missionInfo = _missions[i];
			if (i / 3 < currentMissionSetIndex)
			{
				missionInfo.achieved = true;
				missionInfo.achievedHasBeenDisplayed = true;
			}
			else
			{
				missionInfo.InitAsCurrent((EMissionIndex)(1 << i % 3));
			}
		}
		// Coin spending can happen outside a level, so an unachieved SPEND_COINS mission is
		// tracked from startup rather than from LevelHasStarted.
		foreach (EMissionIndex eIndex in Enum.GetValues(typeof(EMissionIndex)))
		{
			MissionInfo currentMission = GetCurrentMission(eIndex);
			if (currentMission.missionType == EMissionType.SPEND_COINS && !currentMission.achieved)
			{
				currentMission.Load(eIndex);
				currentMission.achievedEvent += AchieveMissionInCurrentSet;
			}
		}
	}

	/// <summary>
	/// Subscribes every unachieved current mission except SPEND_COINS, which stays loaded from
	/// Awake or AchieveMissionSet.
	/// </summary>
	public void LevelHasStarted()
	{
		if (!_isInLevel)
		{
			_isInLevel = true;
			foreach (EMissionIndex eIndex in Enum.GetValues(typeof(EMissionIndex)))
			{
				MissionInfo currentMission = GetCurrentMission(eIndex);
				// BaseInit restores a stored value at or above the target without firing
				// achievedEvent, so such a SPEND_COINS mission is completed here instead.
				if (currentMission.missionType == EMissionType.SPEND_COINS && currentMission.CurrentIntParam >= currentMission.param && !GetCurrentMission(eIndex).achieved)
				{
					AchieveMissionInCurrentSet(eIndex);
				}
				else if (currentMission.missionType != EMissionType.SPEND_COINS && !currentMission.achieved)
				{
					currentMission.Load(eIndex);
					currentMission.achievedEvent += AchieveMissionInCurrentSet;
				}
			}
		}
	}

	/// <summary>
	/// Unloads the level-bound missions, which saves cumulative progress; SPEND_COINS stays
	/// subscribed between levels.
	/// </summary>
	public void LevelHasEnded()
	{
		if (_isInLevel)
		{
			_isInLevel = false;
			foreach (EMissionIndex eIndex in Enum.GetValues(typeof(EMissionIndex)))
			{
				MissionInfo currentMission = GetCurrentMission(eIndex);
				if (currentMission.missionType != EMissionType.SPEND_COINS)
				{
					currentMission.Unload(eIndex);
					currentMission.achievedEvent -= AchieveMissionInCurrentSet;
				}
			}
		}
	}

	/// <summary>
	/// Maps a slot to its list position in the current set, for example set 1 and INDEX_2 give
	/// 1*3+2 = 5; it returns null past the end of the list.
	/// </summary>
	private MissionInfo GetCurrentMission(EMissionIndex eIndex)
	{
		int missionPosition = CurrentMissionSetIndex * 3 + MissionIndex(eIndex);
		if (missionPosition < _missions.Count)
		{
			return _missions[missionPosition];
		}
		return null;
	}

	public static int MissionIndex(EMissionIndex eIndex)
	{
		switch (eIndex)
		{
		case EMissionIndex.INDEX_0:
			return 0;
		case EMissionIndex.INDEX_1:
			return 1;
		case EMissionIndex.INDEX_2:
			return 2;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Shared completion path for progress reached in play and for PurchaseMission. It counts the
	/// achievement, stores 0 (achieved, not yet shown), grants the shop reward, marks the mission,
	/// notifies listeners and updates any view.
	/// </summary>
	private void AchieveMissionInCurrentSet(EMissionIndex eIndex)
	{
		SaveNbMissionsAchieved();
		UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "missionAtIndex" + MissionIndex(eIndex), 0);
		// The reward item name uses one-based numbers, for example slot INDEX_1 in set index 2
		// gives "Mission2Set3"; the two FromShopItemName methods below parse this form back.
		GameItem gameItem = Shop.Instance.GetGameItem("Mission" + (MissionIndex(eIndex) + 1) + "Set" + (CurrentMissionSetIndex + 1));
		if (gameItem != null && !gameItem.IsOwned)
		{
			ValbezoDebug.LogWarning("Giving item " + gameItem.Name);
			gameItem.SetOwnedCount(1);
		}
		MissionInfo currentMission = GetCurrentMission(eIndex);
		currentMission.achieved = true;
		// After RaiseAchievedEvent the mission is already unloaded, so this only matters when
		// completion comes from a purchase or from LevelHasStarted.
		if (currentMission.loaded)
		{
			currentMission.Unload(eIndex);
			currentMission.achievedEvent -= AchieveMissionInCurrentSet;
		}
		if (MissionsManager.MissionHasBeenAchieved != null)
		{
			MissionsManager.MissionHasBeenAchieved(eIndex);
		}
		DisplayMissionAchieved(eIndex);
		RefreshViewIfAny();
	}

	/// <summary>
	/// Lifetime count of achieved missions across all sets, kept apart from the current set's
	/// state.
	/// </summary>
	private void SaveNbMissionsAchieved()
	{
		int storedValue = 0;
		if (!UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "MissionsAchieved", out storedValue))
		{
			storedValue = 0;
		}
		storedValue++;
		UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "MissionsAchieved", storedValue);
	}

	/// <summary>
	/// Moves to the next set. The index is raised first so that GetCurrentMission returns the new
	/// set's missions. All three slots are stored as not achieved (-1) and their saved progress is
	/// reset before each new mission is initialised.
	/// </summary>
	private void AchieveMissionSet()
	{
		CurrentMissionSetIndex++;
		UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "missionAtIndex" + 0, -1);
		UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "missionAtIndex" + 1, -1);
		UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "missionAtIndex" + 2, -1);
		foreach (EMissionIndex eIndex in Enum.GetValues(typeof(EMissionIndex)))
		{
			MissionInfo.CleanUserSettings(eIndex);
			MissionInfo currentMission = GetCurrentMission(eIndex);
			if (currentMission == null)
			{
				// Past the last set there is no mission, and the analytics event below is not
				// logged.
				return;
			}
			// As in Awake, a new SPEND_COINS mission starts tracking at once; the others are only
			// initialised until a level starts.
			if (currentMission.missionType == EMissionType.SPEND_COINS && !currentMission.achieved)
			{
				currentMission.Load(eIndex);
				currentMission.achievedEvent += AchieveMissionInCurrentSet;
			}
			else
			{
				currentMission.InitAsCurrent(eIndex);
			}
		}
		Dictionary<string, string> eventParam = new Dictionary<string, string>();
		eventParam.Add("PlayerLevel", ScoreManager.GetCurrentLevel().ToString());
		// The event name carries the new set index, and the player's level is sent with it.
		Analytics.instance.LogEvent("progressMissionSet" + CurrentMissionSetIndex, eventParam);
	}

	public bool ShouldDisplayPopup()
	{
		int missionsPerSet = Enum.GetValues(typeof(EMissionIndex)).Length;
		// Popup is due when a new achievement is waiting to be shown, or when all three current
		// missions are achieved and a further set remains (the bound RefreshViewIfAny switches on).
		bool shouldSwitchSet = CurrentMissionSetIndex + 1 < _missions.Count / missionsPerSet;
		bool hasAchievementToDisplay = false;
		foreach (EMissionIndex eIndex in Enum.GetValues(typeof(EMissionIndex)))
		{
			MissionInfo currentMission = GetCurrentMission(eIndex);
			hasAchievementToDisplay = hasAchievementToDisplay || (currentMission.achieved && !currentMission.achievedHasBeenDisplayed);
			shouldSwitchSet = shouldSwitchSet && currentMission.achieved;
		}
		return shouldSwitchSet || hasAchievementToDisplay;
	}

	/// <summary>
	/// Reads the slot digit right after "Mission": "Mission2Set3" becomes "2Set3", then "2", which
	/// gives INDEX_1. Only one digit is read, and parse failures or digits other than 1 to 3 are
	/// logged and give INDEX_0.
	/// </summary>
	public static EMissionIndex IndexFromShopItemName(string shopItemName)
	{
		int result = 0;
		if (int.TryParse(shopItemName.Remove(0, "Mission".Length).Remove(1), out result))
		{
			switch (result)
			{
			case 1:
				return EMissionIndex.INDEX_0;
			case 2:
				return EMissionIndex.INDEX_1;
			case 3:
				return EMissionIndex.INDEX_2;
			default:
				ValbezoDebug.LogError("[MissionYetiPopup] Unknown mission index " + result + " in " + shopItemName);
				return EMissionIndex.INDEX_0;
			}
		}
		ValbezoDebug.LogError("[MissionYetiPopup] Unable to parse mission index...");
		return EMissionIndex.INDEX_0;
	}

	/// <summary>
	/// Takes everything after "Set" as the one-based set number, so "Mission2Set3" gives 3. If the
	/// text cannot be parsed, it logs and returns -1.
	/// </summary>
	public static int MissionSetFromShopItemName(string shopItemName)
	{
		int result = 0;
		if (int.TryParse(shopItemName.Substring(shopItemName.IndexOf("Set") + 3), out result))
		{
			return result;
		}
		ValbezoDebug.LogError("[MissionYetiPopup] Unable to parse set...");
		return -1;
	}

	/// <summary>
	/// An existing view is detached with an error log before the new one is attached; the immediate
	/// refresh shows current progress and any achievements still waiting to be displayed.
	/// </summary>
	public void BranchView(IMissionsView view)
	{
		if (_currentView != null)
		{
			ValbezoDebug.LogError("[MissionsManager] There is already a view...");
			DismissView();
		}
		_currentView = view;
		RefreshViewIfAny();
	}

	public void DismissView()
	{
		_currentView = null;
	}

	/// <summary>
	/// First it sends a snapshot of all three slots with the share already shown, then it announces
	/// each newly achieved mission. Each announcement raises the share by one third: with one
	/// mission already shown and one new, the share goes from 1/3 to 2/3. It stores 42, which
	/// BaseInit reads as shown.
	/// </summary>
	private void RefreshViewIfAny()
	{
		if (_currentView == null)
		{
			return;
		}
		int missionsPerSet = Enum.GetValues(typeof(EMissionIndex)).Length;
		bool shouldSwitchSet = CurrentMissionSetIndex + 1 < _missions.Count / missionsPerSet;
		KeyValuePair<EMissionIndex, MissionInfoForMissionView>[] missionsInfo = new KeyValuePair<EMissionIndex, MissionInfoForMissionView>[missionsPerSet];
		int achievedShownCount = 0;
		foreach (EMissionIndex eIndex in Enum.GetValues(typeof(EMissionIndex)))
		{
			MissionInfo currentMission = GetCurrentMission(eIndex);
			missionsInfo[MissionIndex(eIndex)] = new KeyValuePair<EMissionIndex, MissionInfoForMissionView>(eIndex, new MissionInfoForMissionView(currentMission));
			shouldSwitchSet = shouldSwitchSet && currentMission.achieved;
			// A slot counts toward the shown share if it is past the end of the list, or if it is
			// achieved and already displayed.
			achievedShownCount += ((currentMission == null || (currentMission.achieved && currentMission.achievedHasBeenDisplayed)) ? 1 : 0);
		}
		_currentView.RefreshMissions(missionsInfo, (float)achievedShownCount / (float)missionsPerSet);
		foreach (EMissionIndex eIndex in Enum.GetValues(typeof(EMissionIndex)))
		{
			MissionInfo currentMission = GetCurrentMission(eIndex);
			if (currentMission.achieved && !currentMission.achievedHasBeenDisplayed)
			{
				achievedShownCount++;
				_currentView.WinMission(eIndex, (float)achievedShownCount / (float)missionsPerSet);
				currentMission.achievedHasBeenDisplayed = true;
				UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "missionAtIndex" + MissionIndex(eIndex), 42);
			}
		}
		// The set advances only if all three are achieved, another set exists and the attached
		// view's type passes the IsDerivedFromType check for
		// IMissionViewWithSwitchingSetCapabilities. The next set's missions are then sent with a
		// share of 0.
		if (shouldSwitchSet && _currentView.GetType().IsDerivedFromType<IMissionViewWithSwitchingSetCapabilities>() && CurrentMissionSetIndex < _missions.Count / missionsPerSet)
		{
			AchieveMissionSet();
			KeyValuePair<EMissionIndex, MissionInfoForMissionView>[] nextSetMissionsInfo = new KeyValuePair<EMissionIndex, MissionInfoForMissionView>[missionsPerSet];
			foreach (EMissionIndex eIndex in Enum.GetValues(typeof(EMissionIndex)))
			{
				nextSetMissionsInfo[MissionIndex(eIndex)] = new KeyValuePair<EMissionIndex, MissionInfoForMissionView>(eIndex, new MissionInfoForMissionView(GetCurrentMission(eIndex)));
			}
			((IMissionViewWithSwitchingSetCapabilities)_currentView).SwitchMissionSet(nextSetMissionsInfo, 0f);
		}
	}

	/// <summary>
	/// Completes the mission in the given slot without any progress, going through the same reward
	/// and display steps as a mission earned in play.
	/// </summary>
	public void PurchaseMission(EMissionIndex eIndex)
	{
		AchieveMissionInCurrentSet(eIndex);
	}

	/// <summary>
	/// The notification text key ends with the slot's enum name, for example
	/// "Notification_MissionCompleted_INDEX_1", and the text is placed under the AnchorCenter found
	/// on the UI camera.
	/// </summary>
	private void DisplayMissionAchieved(EMissionIndex eindex)
	{
		if (_floatingTextMissionsPrefab != null)
		{
			Transform anchorTransform = UICamera.mainCamera.GetComponentInChildren<AnchorCenter>().transform;
			string localisation = ValbezoLocManager.GetLocalisation("Notification_MissionCompleted_" + eindex.ToString());
			NotificationsManager.AskForFloatingText(_floatingTextMissionsPrefab, anchorTransform, localisation);
		}
	}
}
