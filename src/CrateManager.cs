/*
 * Spawns reward crates from per-reward pools when characters die, and keeps the number of live
 * crates bounded. Awake builds the reward-type lookup and subscribes to character and crate
 * events; scene exit or destruction removes those subscriptions. A death rolls for loot, chooses a
 * reward and amount from the character's pattern, takes a pooled crate, places it and initialises
 * it. Crate events then feed back here: a hit or timeout drops the crate from the live list and
 * plays a break sound, a reward plays its collect sound, and disappearance returns the object to
 * its pool.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CrateManager : MonoBehaviour 
{
	[Serializable]
	private class CratePoolInfo
	{
		public CratePattern.ERewardType eReward;
		public Pool pool = new Pool();
		public List<AudioClip> collectSound; 
	}

	[SerializeField] private List<CratePoolInfo> CratePoolList = new List<CratePoolInfo>();
	[SerializeField] private List<AudioClip> _crateSpawnSounds= null;
	[SerializeField] private List<AudioClip> _crateBreakSounds= null;
	[SerializeField] private int maxNumberOfActiveCrate = 5;

	private bool _registeredOnExitScene = false;

	/// <summary>
	/// Filled in Awake only from pools that are auto-disposable and have a prefab. A reward type
	/// missing here cannot spawn.
	/// </summary>
	Dictionary<CratePattern.ERewardType, CratePoolInfo> poolByRewardType = new Dictionary<CratePattern.ERewardType, CratePoolInfo>();
	/// <summary>
	/// Live crates in spawn order, oldest first, used to enforce maxNumberOfActiveCrate.
	/// </summary>
	LinkedList<Crate> activeCrates = new LinkedList<Crate>();

	/// <summary>
	/// Static handle to the scene. Instance reads the manager registered on it.
	/// </summary>
	private static InGameScene.InGameSceneAccessor _accessor = null;

	public static event Action<CratePattern.ERewardType> ACrateHasBeenDroped;

	void OnDestroy()
	{
		if(_registeredOnExitScene)
			OnStartExitScene();

		_accessor.DismissAccessor();
		_accessor = null;
	}

	public static CrateManager Instance
	{
		get
		{
			return (_accessor == null) ? null : _accessor.InGameSceneInstance.CrateManagerInstance;
		}
	}

	void Awake ()
	{
		_accessor = InGameScene.GetInGameSceneAccessor();
		_accessor.InGameSceneInstance.CrateManagerInstance = this;

		foreach (CratePoolInfo pi in CratePoolList)
		{
			Pool p = pi.pool;
			// Pools that are not auto-disposable are logged and skipped, and auto-disposable ones
			// with no prefab are skipped without a message. Dictionary.Add throws if two entries
			// share a reward type.
			if (p.AutoDisposablePool)
			{
				if (p.Prefab != null)
				{
					p.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
					poolByRewardType.Add(pi.eReward, pi);
				}
			}
			else
			{
				ValbezoDebug.LogError("[CrateManager] the pool of " + p.Prefab + " is not auto-disposable... ignoring it.");
			}
		}

		Crate.ACrateHasBeenHitEvent += ACrateHasBeenHit;
		Crate.ACrateDisapearedEvent += ACrateHasDisappeared;
		Crate.RewardHasBeenEarnedEvent += ACrateRewardHasBeenEarned;

		Character.SomethingHappenToAnyCharacter += CharacterHasDied;

		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_registeredOnExitScene = true;
	}

	void OnStartExitScene()
	{
		Crate.ACrateHasBeenHitEvent -= ACrateHasBeenHit;
		Crate.ACrateDisapearedEvent -= ACrateHasDisappeared;
		Crate.RewardHasBeenEarnedEvent -= ACrateRewardHasBeenEarned;

		Character.SomethingHappenToAnyCharacter -= CharacterHasDied;

		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		_registeredOnExitScene = false;
	}

	void CharacterHasDied(GameObject character, Character.ECharacterEventType eEventType)
	{
		if(eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_DIED ||
		   eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_HIT_WHEN_FROZEN)
		{
			Character dyingCharacter = character.GetComponent<Character>(); 
			// The roll from 0 to 100 is compared with the character's percentage: with a chance of
			// 25, any roll up to 25 drops a crate.
			float rand = UnityEngine.Random.Range(0.0f, 100.0f);

			if (rand <= dyingCharacter.LootProperties.lootChancePercentage) {
				CratePattern cratePattern = dyingCharacter.LootProperties.cratePattern;

				CratePattern.ERewardType reward = cratePattern.GetReward();
				if(reward == CratePattern.ERewardType.REWARD_TYPE_COLLECTIBLE && CollectionManager.HasCompletedAllCollections) // player has found all the collectibles
				{
					reward = CratePattern.ERewardType.REWARD_TYPE_BIG_DOLLARS;
				}
				int rewardAmount = cratePattern.GetRewardAmount(reward);

				if (!poolByRewardType.ContainsKey(reward))
				{
					ValbezoDebug.LogError("[CrateManager] There is no pool corresponding to the Reward Type \"" + reward + "\".");
					return;
				}

				Pool targetPool = poolByRewardType[reward].pool;

				GameObject crateGo = targetPool.GetInstance();
				if (crateGo == null)
				{
					ValbezoDebug.LogError("[CrateManager] The pool is empty!");
					return;
				}

				Crate crate = crateGo.GetComponent<Crate>();
				if (crate == null)
				{
					ValbezoDebug.LogError("The crate in the pool " + targetPool.Prefab + " has no crate component on it!");
					targetPool.DisposeInstance(crateGo);
					return;
				}

				// The crate is added before the cap check. With a cap of 5, a sixth crate pushes
				// the count to 6, and the oldest is deactivated and removed. Deactivate raises no
				// hit event, so the list must be trimmed here.
				activeCrates.AddLast(crate);
				if(activeCrates.Count > maxNumberOfActiveCrate)
				{
					activeCrates.First.Value.Deactivate();
					activeCrates.RemoveFirst();
				}

				// Position is set before Init because Init captures it as the crate's anchor.
				Vector3 position = character.transform.position;
				crateGo.transform.position = position;

				if(AudioManager.Instance)
				{
					AudioManager.Instance.PlaySoundAtPos(_crateSpawnSounds, position);
				}

				crate.Init(reward, rewardAmount);

				if (ACrateHasBeenDroped != null)
				{
					ACrateHasBeenDroped(reward);
				}
			}
		}
	}

	void ACrateHasBeenHit(Crate crate)
	{
		if(AudioManager.Instance)
			AudioManager.Instance.PlaySoundAtPos(_crateBreakSounds, crate.transform.position);

		// Reached both when the player breaks a crate and when one times out, since both raise the
		// hit event.
		activeCrates.Remove(crate);
	}

	void ACrateRewardHasBeenEarned(Crate crate, CratePattern.ERewardType eReward, int rewardAmount)
	{
		// Indexes without a check. Crates spawned by this manager carry only reward types that
		// have an entry, because spawning returns early otherwise.
		List<AudioClip> collectSound = poolByRewardType[eReward].collectSound;
		if(AudioManager.Instance != null && collectSound != null)
			AudioManager.Instance.PlaySoundAtPos(collectSound, crate.transform.position);
	}

	private void ACrateHasDisappeared(Crate crate)
	{
		// Returns the crate to its pool; a crate without this component is left as it is.
		AutoDisposablePooledObject ado = crate.GetComponent<AutoDisposablePooledObject>();
		if (ado != null)
		{
			ado.AutoDispose();
		}
	}
	
	void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "crate.png", false);
	}
}
