/*
 * Builds one object pool per character type from the serialized pool list, starts those pools once
 * both Start and a mission selection have happened, and hands pools out by character type. Awake
 * maps each pool's prefab Character type to a CharacterPoolInfo, then fills every remaining enum
 * value with a fallback entry, so Pools has a key for every type. SetMission copies matching
 * per-mission overrides into those entries first, because StartThePools passes each entry's
 * initializer and getter callbacks to Pool.Start. A static Wave event then raises speed and max
 * hit points on every pooled object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterPoolManager : MonoBehaviour
{
	/// <summary>
	/// Per-mission, per-type settings whose two methods become a pool's initializer and getter
	/// callbacks.
	/// </summary>
	[System.Serializable]
	public class OverridableCharacterAttributes
	{
		public WaveManager.EMission overrideForMission;

		public Character.ECharacterType eCharacterType;

		public bool useLootOverride;

		public bool useSpeedOverride;

		public bool useStartHpOverride;

		public LootProperties lootPropertiesOverride = new LootProperties();

		public SpeedProperties speedPropertiesOverride = new SpeedProperties();

		public int startHpOverride = 10;

		/// <summary>
		/// Runs on each new pooled instance. With the speed override on, the character gets a new
		/// SpeedProperties holding only the override's BaseSpeed. In every case the instance ends
		/// inactive.
		/// </summary>
		public void PoolInitializerFunction(GameObject go)
		{
			Character character = go.GetComponent<Character>();
			if (character != null)
			{
				if (useSpeedOverride)
				{
					character.speedProperties = new SpeedProperties();
					character.speedProperties.BaseSpeed = speedPropertiesOverride.BaseSpeed;
				}
			}
			else
			{
				ValbezoDebug.LogError("Unable to find the Character component of this instance!!!");
			}
			go.SetActive(false);
		}

		/// <summary>
		/// Runs when an instance is taken from the pool: it activates the instance, applies or
		/// resets loot, then sets hit points. The start value is used only when it lies strictly
		/// between 0 and maxHitPoint. For example, max 20 with override 10 gives 10 hp, while an
		/// override of 20 or 0 gives the full 20. Both branches then pass the resulting ratio to
		/// MatchState.
		/// </summary>
		public void PoolGetterFunction(GameObject go)
		{
			Pool.ActivateBasicFunction(go);
			Character character = go.GetComponent<Character>();
			if (character != null)
			{
				if (useLootOverride)
				{
					character.LootProperties = lootPropertiesOverride;
				}
				else
				{
					character.ResetLootProperties();
				}
				if (useStartHpOverride && startHpOverride < character.hitPointProperties.maxHitPoint && startHpOverride > 0)
				{
					character.hitPointProperties.hitPoint = startHpOverride;
					character.hitProperties.MatchState(character.hitPointProperties.HitPointRatio);
				}
				else
				{
					character.hitPointProperties.hitPoint = character.hitPointProperties.maxHitPoint;
					character.hitProperties.MatchState(character.hitPointProperties.HitPointRatio);
				}
			}
			else
			{
				ValbezoDebug.LogError("Unable to find the Character component of this instance!!!");
			}
		}
	}

	[System.Serializable]
	private class CharacterPoolInfo
	{
		public OverridableCharacterAttributes overridableAttributes = new OverridableCharacterAttributes();

		/// <summary>
		/// False only for the fallback entries Awake creates for types without their own pool.
		/// </summary>
		[HideInInspector]
		public bool isGood = true;

		public Pool characterPool = new Pool();
	}

	[SerializeField]
	private List<OverridableCharacterAttributes> CharacterOverridedAttributes = new List<OverridableCharacterAttributes>();

	[SerializeField]
	private List<Pool> _characterPools = new List<Pool>();

	/// <summary>
	/// Types that own a real pool. The same type can be added twice when two pools share it, hence
	/// Distinct wherever this list is read.
	/// </summary>
	private List<Character.ECharacterType> _poolsToStart = new List<Character.ECharacterType>();

	/// <summary>
	/// Together with _attribSet this gates StartThePools: whichever of Start and SetMission runs
	/// second triggers it.
	/// </summary>
	private bool _started;

	private bool _attribSet;

	private Dictionary<Character.ECharacterType, CharacterPoolInfo> Pools = new Dictionary<Character.ECharacterType, CharacterPoolInfo>();

	private void Awake()
	{
		// Paired with the unsubscribe in OnDestroy so the static event does not keep calling a
		// destroyed manager.
		Wave.IncrementWaveHasStarted += IncrementCharacterStats;
		// lastValidPoolIndex remembers the index of the last valid pool, which the fallback loop
		// below uses.
		int lastValidPoolIndex = -1;
		int poolIndex = 0;
		foreach (Pool characterPool in _characterPools)
		{
			if (characterPool == null || characterPool.Prefab == null)
			{
				ValbezoDebug.LogError("[WaveManager] One of the character pool does not define a prefab.");
				poolIndex++;
				continue;
			}
			lastValidPoolIndex = poolIndex;
			Character.ECharacterType characterType = characterPool.Prefab.GetComponent<Character>().characterType;
			ValbezoDebug.Log("[WaveManager] found a pool of " + characterType);
			if (Pools.ContainsKey(characterType))
			{
				ValbezoDebug.LogError("[WaveManager] There is multiple character pool with the type " + characterType + ". The prefabs are : " + characterPool.Prefab.name + " and " + Pools[characterType].characterPool.Prefab.name + ". Ignoring the last one.");
			}
			CharacterPoolInfo poolInfo = new CharacterPoolInfo
			{
				characterPool = characterPool
			};
			Pools[characterType] = poolInfo;
			_poolsToStart.Add(characterType);
			poolIndex++;
		}
		// Each enum value without a pool gets an entry sharing _characterPools[lastValidPoolIndex]
		// with isGood false. These types are not in _poolsToStart, so they are neither started nor
		// stat-incremented on their own. Overrides assigned to such an entry are not read by
		// StartThePools.
		foreach (Character.ECharacterType character_type in Enum.GetValues(typeof(Character.ECharacterType)))
		{
			if (!Pools.ContainsKey(character_type))
			{
				ValbezoDebug.LogWarning("[WaveManager] There is no pool associated with the character type " + character_type + ". defaulting to an existing pool.");
				CharacterPoolInfo fallbackPoolInfo = new CharacterPoolInfo
				{
					characterPool = _characterPools[lastValidPoolIndex],
					isGood = false
				};
				Pools[character_type] = fallbackPoolInfo;
			}
		}
	}

	private void Start()
	{
		_started = true;
		if (_attribSet)
		{
			StartThePools();
		}
	}

	private void OnDestroy()
	{
		Wave.IncrementWaveHasStarted -= IncrementCharacterStats;
	}

	/// <summary>
	/// Starts each real pool with callbacks taken from its entry's current overridableAttributes,
	/// so mission overrides must already be in place.
	/// </summary>
	private void StartThePools()
	{
		foreach (Character.ECharacterType characterType in _poolsToStart.Distinct())
		{
			CharacterPoolInfo characterPoolInfo = Pools[characterType];
			characterPoolInfo.characterPool.Start(base.gameObject, characterPoolInfo.overridableAttributes.PoolInitializerFunction, characterPoolInfo.overridableAttributes.PoolGetterFunction, DeactivateCharacter);
		}
	}

	/// <summary>
	/// Restores hit points before the basic deactivation when an instance goes back to the pool.
	/// </summary>
	private void DeactivateCharacter(GameObject go)
	{
		go.GetComponent<Character>().hitPointProperties.ResetHitPoint();
		Pool.DeactivateBasicFunction(go);
	}

	public void SetMission(WaveManager.EMission eMission)
	{
		AddOverridableCharacterAttributes(CharacterOverridedAttributes, eMission);
	}

	/// <summary>
	/// Replaces the attributes of each type whose override matches eMission and skips null list
	/// entries. When several entries match one type, the later one wins. It then marks attributes
	/// as set and starts the pools if Start has already run.
	/// </summary>
	private void AddOverridableCharacterAttributes(List<OverridableCharacterAttributes> overridenAttributes, WaveManager.EMission eMission)
	{
		foreach (OverridableCharacterAttributes overridenAttribute in overridenAttributes)
		{
			if (overridenAttribute != null && overridenAttribute.overrideForMission == eMission)
			{
				Pools[overridenAttribute.eCharacterType].overridableAttributes = overridenAttribute;
			}
		}
		_attribSet = true;
		if (_started)
		{
			StartThePools();
		}
	}

	/// <summary>
	/// Adds the wave's increments to every object ApplyOnAll visits in each real pool. For example,
	/// BaseSpeed 3 with speedIncrement 0.5 becomes 3.5. Current hit points are not changed here,
	/// but PoolGetterFunction fills them to the raised max on the next get.
	/// </summary>
	private void IncrementCharacterStats(Wave sender, WaveStatIncrement increment)
	{
		ValbezoDebug.Log("[CharacterPoolManager] Stat increment : hp += " + increment.hpIncrement + ", speed += " + increment.speedIncrement);
		foreach (Character.ECharacterType characterType in _poolsToStart.Distinct())
		{
			CharacterPoolInfo characterPoolInfo = Pools[characterType];
			characterPoolInfo.characterPool.ApplyOnAll(delegate(GameObject go)
			{
				Character character = go.GetComponent<Character>();
				character.speedProperties.BaseSpeed += increment.speedIncrement;
				character.hitPointProperties.maxHitPoint += increment.hpIncrement;
			});
		}
	}

	/// <summary>
	/// For a fallback entry this logs an error and still returns the shared pool.
	/// </summary>
	public Pool GetPool(Character.ECharacterType eType)
	{
		CharacterPoolInfo characterPoolInfo = Pools[eType];
		if (!characterPoolInfo.isGood)
		{
			ValbezoDebug.LogError("[WaveManager] You are trying to access a missing pool!!! " + eType);
		}
		return characterPoolInfo.characterPool;
	}
}
