/*
 * Counts, per player, enemy kills by character type and uses of each weapon power, keeping a
 * lifetime total and an unsent remainder for each in the player's stored settings. Start builds
 * nine SpiedEvent counters and subscribes to the weapon-ammo and hittable-death events, which
 * increment the counter picked through the two index dictionaries. When the mission finishes, or
 * when the component is disabled before that, each counter sends one analytics event per full step
 * of its remainder and saves both values. Leaving the in-game scene removes all subscriptions.
 */
using UnityEngine;
using System.Collections.Generic;

public class InGameAnalyticsSpy : MonoBehaviour
{
	private enum EHittableType
	{ 
		TROOPER, 
		RED_TROOPER, 
		TANK, 
		RED_TANK, 
		CHICKEN, 
		BUILDINGS, 
		CRATE, 
		OTHER = 42 
	};
	/// <summary>
	/// Index of the first weapon counter in _spiedValues; the five character counters occupy
	/// indices 0 to 4 before it.
	/// </summary>
	private static readonly int _weaponFirstIndex = 5;
	/// <summary>
	/// One persisted counter: _currentTotalNumber only grows, while _currentAnalyticsRemainder
	/// holds the count not yet reported and is cut below the step each time results are sent.
	/// </summary>
	private class SpiedEvent
	{
		private string _saveEntryNameForTotal;
		private int _currentTotalNumber;

		private string _saveEntryNameForAnalyticsRemainder;
		private int _currentAnalyticsRemainder;

		private bool _sendToAnalytics;
		private string _analyticsEventName;
		private int _analyticsSendindStep;

		/// <summary>
		/// A counter that is tracked and saved but never reported; its step of 10000 plays no part
		/// while _sendToAnalytics is false. Stored values that are missing start at 0.
		/// </summary>
		public SpiedEvent(string eventName)
		{
			_sendToAnalytics = false;
			_saveEntryNameForTotal = "stats_" + eventName;
			_saveEntryNameForAnalyticsRemainder = "analyticsRemainder_" + eventName;
			_analyticsEventName = eventName;
			_analyticsSendindStep = 10000;

			if(!Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.ePlayer, _saveEntryNameForAnalyticsRemainder, out _currentAnalyticsRemainder))
			{
				_currentAnalyticsRemainder = 0;
			}
			if(!Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.ePlayer, _saveEntryNameForTotal, out _currentTotalNumber))
			{
				_currentTotalNumber = 0;
			}
		}

		public SpiedEvent(string eventName, int analyticsSendindStep)
		{
			_sendToAnalytics = true;
			_saveEntryNameForTotal = "stats_" + eventName;
			_saveEntryNameForAnalyticsRemainder = "analyticsRemainder_" + eventName;
			_analyticsEventName = eventName;
			_analyticsSendindStep = analyticsSendindStep;

			if(!Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.ePlayer, _saveEntryNameForAnalyticsRemainder, out _currentAnalyticsRemainder))
			{
				_currentAnalyticsRemainder = 0;
			}
			if(!Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.ePlayer, _saveEntryNameForTotal, out _currentTotalNumber))
			{
				_currentTotalNumber = 0;
			}
		}


		/// <summary>
		/// Sends to analytics if this instance have do so on creation, and saves the remainder for future use.
		/// </summary>
		public void SendToAnalyticsAndSaveRemainder()
		{
			if(_sendToAnalytics)
			{
				// Whole steps become events and only the rest is kept. Example: step 20 with
				// remainder 47 sends two events and saves 7; a remainder of 19 sends none and
				// keeps 19.
				int nbEventToSend = _currentAnalyticsRemainder / _analyticsSendindStep;
				_currentAnalyticsRemainder = _currentAnalyticsRemainder % _analyticsSendindStep;

				for(int i = 0; i < nbEventToSend; i++)
				{
					Valbezo.Analytics.instance.LogEvent(_analyticsEventName, new Dictionary<string, string>());
				}
			}

			// Saving remaining, and total number
			Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.ePlayer, _saveEntryNameForAnalyticsRemainder, _currentAnalyticsRemainder);
			Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.ePlayer, _saveEntryNameForTotal, _currentTotalNumber);
		}

		/// <summary>
		/// Increments the spied value.
		/// </summary>
		/// <param name="addition">Addition.</param>
		public void IncrementValue(int addition)
		{
			_currentAnalyticsRemainder += addition;
			_currentTotalNumber += addition;
		}

		/// <summary>
		/// Increments the spied value by one.
		/// </summary>
		public void IncrementValue()
		{
			_currentAnalyticsRemainder++;
			_currentTotalNumber++;
		}
	}

	SpiedEvent[] _spiedValues;
	bool _hasSendResultsToAnalytics = false;

	/// <summary>
	/// These indices must match the weapon entries built in Start from _weaponFirstIndex on:
	/// snowball 5, huge snowball 6, stalactite 7, freeze 8.
	/// </summary>
	Dictionary<AbstractWeapon.EWeapon, int> _weaponToSpiedValuesIndex = new Dictionary<AbstractWeapon.EWeapon, int>()
	{
		{ AbstractWeapon.EWeapon.E_SNOWBALL, _weaponFirstIndex},
		{ AbstractWeapon.EWeapon.E_HUGESNOWBALL, _weaponFirstIndex + 1},
		{ AbstractWeapon.EWeapon.E_STALACTITE, _weaponFirstIndex + 2},
		{ AbstractWeapon.EWeapon.E_FREEZE, _weaponFirstIndex + 3}
	};

	/// <summary>
	/// These indices must match the first five entries built in Start, in the same order.
	/// </summary>
	Dictionary<Character.ECharacterType, int> _characterTypeToSpiedValuesIndex = new Dictionary<Character.ECharacterType, int>()
	{
		{ Character.ECharacterType.E_CHAR_TYPE_CLIMBER, 0},
		{ Character.ECharacterType.E_CHAR_TYPE_LOOT_CLIMBER, 1},
		{ Character.ECharacterType.E_CHAR_TYPE_FAST_CLIMBER, 2},
		{ Character.ECharacterType.E_CHAR_TYPE_TELEPORTER, 3},
		{ Character.ECharacterType.E_CHAR_TYPE_GUNNER, 4}
	};

	bool _registeredOnExitScene = false;

	void OnDestroy()
	{
		// If the scene-exit event never ran, the static events would still hold delegates to this
		// destroyed component, so they are removed here.
		if(_registeredOnExitScene)
		{
			OnStartExitScene();
		}
	}

	// When scene is destroyed abruptly
	void OnDisable()
	{
		// The flag prevents a second send once results have already gone out through
		// MissionHasReallyFinishedEvent.
		if(!_hasSendResultsToAnalytics)
		{
			SendResultsToAnalytics(false, null);
		}
	}

	// Use this for initialization
	void Start ()
	{
		// Order matters: entries 0 to 4 follow _characterTypeToSpiedValuesIndex and entries 5 to 8
		// follow _weaponToSpiedValuesIndex. The second argument is how many counted occurrences
		// make one analytics event. Saved counts are loaded in the constructors, before any event
		// can increment them.
		SpiedEvent[] spiedValues = 
		{
			new SpiedEvent("statsKilled100Climbers", 100),
			new SpiedEvent("statsKilled10Golds", 10),
			new SpiedEvent("statsKilled100Fasts", 100),
			new SpiedEvent("statsKilled20Teleporters", 20),
			new SpiedEvent("statsKilled20Gunners", 20),
			new SpiedEvent("statsPowerSnowball20Used", 20),
			new SpiedEvent("statsPowerHugeSnowball20Used", 20),
			new SpiedEvent("statsPowerStalactites20Used", 20),
			new SpiedEvent("statsPowerFreeze20Used", 20)
		};

		_spiedValues = spiedValues;

		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;

		_registeredOnExitScene = true;

		WaveManager.MissionHasReallyFinishedEvent += SendResultsToAnalytics;

		AbstractWeapon.weaponUsedAmmo += OnWeaponUseAmmo;
		Hittable.onHittableDiedGlobalEvent += OnHittableDied;
	}

	void OnStartExitScene()
	{
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		_registeredOnExitScene = false;

		WaveManager.MissionHasReallyFinishedEvent -= SendResultsToAnalytics;

		AbstractWeapon.weaponUsedAmmo -= OnWeaponUseAmmo;
		Hittable.onHittableDiedGlobalEvent -= OnHittableDied;
	}

	void OnWeaponUseAmmo(AbstractWeapon.EWeapon eWeapon)
	{
		if(_weaponToSpiedValuesIndex.ContainsKey(eWeapon))
		{
			_spiedValues[_weaponToSpiedValuesIndex[eWeapon]].IncrementValue();
		}
		else
		{
			ValbezoDebug.LogError("[InGameAnalyticsSpy] Unknown weapon " + eWeapon);
		}
	}

	void OnHittableDied(Hittable deadHittable)
	{
		// Only hittables that pass the Character type check are counted, by their characterType;
		// other hittables are ignored, and character types missing from the map only log an error.
		if(Valbezo.Extensions.ValbezoExtensions.IsDerivedFromType<Character>(deadHittable.GetType()))
		{
			Character.ECharacterType characterType = ((Character)deadHittable).characterType;
			if(_characterTypeToSpiedValuesIndex.ContainsKey(characterType))
			{
				_spiedValues[_characterTypeToSpiedValuesIndex[characterType]].IncrementValue();
			}
			else
			{
				ValbezoDebug.LogError("[InGameAnalyticsSpy] Unknown character type " + characterType);
			}
		}
		
	}

	void SendResultsToAnalytics(bool victory, WaveManager.MissionDescription desc)
	{
		// The flag is set before flushing so that a later OnDisable does not send the same
		// remainders again.
		_hasSendResultsToAnalytics = true;
		foreach(SpiedEvent se in _spiedValues)
		{
			se.SendToAnalyticsAndSaveRemainder();
		}
	}

}
