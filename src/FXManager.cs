/*
 * Serves pooled effect instances, looked up either by prefab or by a pair of target type and
 * weapon type. Awake starts every configured pool, indexes the pools by prefab and builds a full
 * table of type pairs from the inspector associations. A type lookup resolves the pair to a prefab
 * and then the prefab to its pool, so an association works only if its prefab also appears in the
 * pool list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FXManager : MonoBehaviour 
{
	public enum hittableType
	{
		E_CHARACTER = 0,
		E_TANK,
		E_BRIDGE,
		E_GROUND
	}

	public enum powerType
	{
		E_NAPALM = 0,
		E_MACHINEGUN,
		E_SIMPLERIFLE,
		E_MORTAR
	}

	[Serializable]
	public class Assoc
	{
		[SerializeField]public GameObject prefab;
		[SerializeField]public hittableType targetType;
		[SerializeField]public powerType powerType;
	}

	[SerializeField] private List<Pool> FXPoolList = new List<Pool>();

	[SerializeField] public List<Assoc> TypeToPrefab = new List<Assoc>();

	Dictionary<GameObject, Pool> poolByPrefab = new Dictionary<GameObject, Pool>();
	Dictionary<hittableType, Dictionary<powerType, GameObject>> prefabByEnum = new Dictionary<hittableType, Dictionary<powerType, GameObject>>();

	private static InGameScene.InGameSceneAccessor _accessor = null;

	void OnDestroy()
	{
		_accessor.DismissAccessor();
		_accessor = null;
	}

	public static FXManager Instance
	{
		get
		{
			return (_accessor == null) ? null : _accessor.InGameSceneInstance.FXManagerInstance;
		}
	}

	void Awake()
	{
		_accessor = InGameScene.GetInGameSceneAccessor();
		_accessor.InGameSceneInstance.FXManagerInstance = this;

		foreach (Pool p in FXPoolList)
		{
			if (!p.AutoDisposablePool)
			{
				ValbezoDebug.LogWarning("Pool in FXManager should really be AutoGrowable !");
			}
			// A pool that is not auto-disposable only triggers a warning; it is still started and
			// registered.
			p.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
			if (p.Prefab != null)
			{
				// On a duplicate prefab, the first pool is kept and the later one is only logged.
				if (!poolByPrefab.ContainsKey(p.Prefab))
				{
					poolByPrefab.Add(p.Prefab, p);
				}
				else
				{
					ValbezoDebug.LogError("[FXManager] Duplicate prefab : " + poolByPrefab[p.Prefab].Prefab.name + " and " + p.Prefab.name);
				}
			}
		}

		// Pre-fills every pair with null, so a lookup for an unmapped pair returns null instead of
		// throwing. Associations listed later override earlier ones for the same pair.
		foreach(hittableType ht in Enum.GetValues(typeof(hittableType)))
		{
			prefabByEnum[ht] = new Dictionary<powerType, GameObject>();
			foreach(powerType pow in Enum.GetValues(typeof(powerType)))
			{
				prefabByEnum[ht][pow] = null;
			}
		}

		foreach(Assoc assoc in TypeToPrefab)
		{
			prefabByEnum[assoc.targetType][assoc.powerType] = assoc.prefab;
		}
	}

	public GameObject GetInstanceByPrefab(GameObject prefab)
	{
		if (prefab == null)
		{
			ValbezoDebug.LogError("The asked prefab is null!");
			return null;
		}
		
		if (poolByPrefab.ContainsKey(prefab))
		{
			Pool fxPool = poolByPrefab[prefab];
			return fxPool.GetInstance();
		}
		ValbezoDebug.LogError("This prefab ( " + prefab.name + " ) does NOT exists in the FXPool");
		return null;
	}

	public GameObject GetInstanceByType(hittableType hittableType, powerType powerType)
	{
		GameObject prefab = prefabByEnum[hittableType][powerType];
		// An unmapped pair returns null without logging, unlike a prefab that has no pool.
		if(prefab == null)
		{
			return null;
		}

		if (poolByPrefab.ContainsKey(prefab))
		{
			Pool fxPool = poolByPrefab[prefab];
			return fxPool.GetInstance();
		}
		ValbezoDebug.LogError("No pool for this prefab...");
		return null;
	}

	void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "explosion.png", false);
	}
}
