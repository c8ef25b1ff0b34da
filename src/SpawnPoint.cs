// Where a wave's soldiers enter the level: each released unit is taken from its pool, booked a spot in a reachable
// destination zone and set walking along the spawn point's start path.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
	public enum ESpawnPointType
	{
		E_SPAWN_POINT_TYPE_NONE,
		E_SPAWN_POINT_TYPE_LEFT,
		E_SPAWN_POINT_TYPE_RIGHT,
		E_SPAWN_POINT_TYPE_CENTER
	}

	public enum ESpawnPointState
	{
		E_SPAWN_POINT_AVAILABLE,
		E_SPAWN_POINT_SPAWNING
	}

	// Raised when the wave a point was serving has released all its units.
	public static event Action<SpawnPoint> spawnPointIsAvailableEvent;

	[SerializeField]
	private ESpawnPointType _spawnPointType;

	// The path the soldiers start walking on.
	[SerializeField]
	private ValbezoPath _startPath;

	private ESpawnPointState _spawnPointState = ESpawnPointState.E_SPAWN_POINT_AVAILABLE;
	private List<DestinationZone> _destinationZones = new List<DestinationZone>();

	// Index in the wave of the unit that gets the loot of a RANDOM_GUY override.
	private int _randomLootIndex;

	public ESpawnPointType SpawnPointType
	{
		get { return _spawnPointType; }
	}

	public ESpawnPointState SpawnPointState
	{
		get { return _spawnPointState; }
	}

	// Paired with the decrement at the end of Start, as the destination zones do.
	private void Awake()
	{
		WaveManager.NbDestinationZoneAndSpawnPointAwakenButNotStarted++;
	}

	private void Start()
	{
		WaveManager waveManager = WaveManager.Instance;
		if (waveManager != null)
		{
			waveManager.registerASpawnPoint(this);
		}
		WaveManager.NbDestinationZoneAndSpawnPointAwakenButNotStarted--;
	}

	public void registerADestinationZone(DestinationZone dz)
	{
		_destinationZones.Add(dz);
	}

	public void SpawnWave(Wave wave)
	{
		_spawnPointState = ESpawnPointState.E_SPAWN_POINT_SPAWNING;
		_randomLootIndex = UnityEngine.Random.Range(0, wave.totalNumberOfUnits);
		wave.WaveSpawnEvent += WaveSpawn;
		wave.WaveEndEvent += WaveEnd;
	}

	private void WaveSpawn(Wave wave, int nbChar)
	{
		for (int i = 0; i < nbChar; i++)
		{
			SpawnACharacter(wave, i, nbChar);
		}
	}

	// The point is free again once the wave has released every unit (the wave keeps raising its end, so it is left at once).
	private void WaveEnd(Wave wave)
	{
		wave.WaveSpawnEvent -= WaveSpawn;
		wave.WaveEndEvent -= WaveEnd;
		_spawnPointState = ESpawnPointState.E_SPAWN_POINT_AVAILABLE;
		if (spawnPointIsAvailableEvent != null)
		{
			spawnPointIsAvailableEvent(this);
		}
	}

	private void SpawnACharacter(Wave wave, int indexInRank, int nbChar)
	{
		WaveManager waveManager = WaveManager.Instance;
		bool teleporter = wave.characterType == Character.ECharacterType.E_CHAR_TYPE_TELEPORTER;

		DestinationZone zone = FindADestinationZone(wave, teleporter);
		if (zone == null)
		{
			waveManager.characterNotSpawned(this, WaveManager.ENotSpawnedCause.E_NOT_SPAWNED_CAUSE_NO_SHOOTZONE);
			return;
		}

		GameObject go = waveManager.GetACharacter(wave.characterType);
		if (go == null)
		{
			waveManager.characterNotSpawned(this, WaveManager.ENotSpawnedCause.E_NOT_SPAWNED_CAUSE_EMPTY_POOL);
			return;
		}

		Character character = go.GetComponent<Character>();
		go.transform.position = transform.position;
		// A pooled soldier comes back with the collider its last death or climb switched off.
		go.GetComponent<Collider>().enabled = true;

		character.shootProperties.shootZoneDestination = zone;
		zone.ReserveASpot(go);

		CharacterControllerWalking walking = character.controller.GetController<CharacterControllerWalking>();
		walking.m_WidthOffset = UnityEngine.Random.Range(-1f, 1f);
		walking.Spline = _startPath;

		if (GetsTheOverridenLoot(wave, indexInRank, nbChar))
		{
			character.LootProperties = wave.OverridenLootProperties;
		}

		wave.ActuallySpawnACharacter(character);
		character.controller.SetNextController<CharacterControllerWalking>();
	}

	// The first zone type of the wave's order that has a zone of the wave's class with a free spot, reachable from
	// the start path; a random one of those zones.
	private DestinationZone FindADestinationZone(Wave wave, bool teleporter)
	{
		foreach (DestinationZone.EDestinationZoneType zoneType in wave.preferedDestinationZoneOrder)
		{
			List<DestinationZone> candidates = new List<DestinationZone>();
			foreach (DestinationZone zone in _destinationZones)
			{
				if (zone.ShootZoneType == zoneType && zone.CharacterClass == wave.characterClass && zone.AvailablePositionCount > 0
				    && _startPath.IsNodeAccessible(zone.m_DijsktraId, teleporter))
				{
					candidates.Add(zone);
				}
			}
			if (candidates.Count > 0)
			{
				return candidates[UnityEngine.Random.Range(0, candidates.Count)];
			}
		}
		return null;
	}

	// The rank just released holds the units from (counter - rank) up; the last rank may be shorter and ends at the total.
	private bool GetsTheOverridenLoot(Wave wave, int indexInRank, int nbChar)
	{
		switch (wave.lootOverrideType)
		{
			case Wave.ELootOverrideType.E_LOOT_OVERRIDE_TYPE_FIRST_GUY:
				return wave.firstSpawn && indexInRank == 0;
			case Wave.ELootOverrideType.E_LOOT_OVERRIDE_TYPE_LAST_GUY:
				return wave.lastSpawn && indexInRank == nbChar - 1;
			case Wave.ELootOverrideType.E_LOOT_OVERRIDE_TYPE_RANDOM_GUY:
				if (!wave.LastSpawnContainsIndex(_randomLootIndex))
				{
					return false;
				}
				int rankStart = wave.lastSpawn ? wave.totalNumberOfUnits - nbChar : _randomLootIndex - _randomLootIndex % nbChar;
				return rankStart + indexInRank == _randomLootIndex;
			case Wave.ELootOverrideType.E_LOOT_OVERRIDE_TYPE_ALL:
				return true;
		}
		return false;
	}
}
