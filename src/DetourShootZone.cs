/*
 * Shoot zone that adds itself to a list held by the in-game scene, reached through one static
 * accessor shared by every instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class DetourShootZone : ShootZone
{
	private static InGameScene.InGameSceneAccessor _accessor = null;

	public static List<DetourShootZone> DetourShootZoneList
	{
		get
		{
			return (_accessor != null) ? _accessor.InGameSceneInstance.DetourShootZoneList : null;
		}
	}

	/// <summary>
	/// Destroying any single instance dismisses and clears the shared accessor, after which
	/// DetourShootZoneList returns null.
	/// </summary>
	private void OnDestroy()
	{
		if (_accessor != null)
		{
			_accessor.DismissAccessor();
		}
		_accessor = null;
	}

	protected override void ExtraAwake()
	{
		// The first instance to awake obtains the accessor, and later ones reuse it.
		if (_accessor == null)
		{
			_accessor = InGameScene.GetInGameSceneAccessor();
		}
		_accessor.InGameSceneInstance.DetourShootZoneList.Add(this);
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawIcon(base.transform.position, "DetourShootZone.png", false);
	}

	/// <summary>
	/// Empty override, so ShootZone's ExtraStart logic does not run for detour zones.
	/// </summary>
	protected override void ExtraStart()
	{
	}
}
