/*
 * Maps the game's quality tier to a fixed set of on/off rendering features and exposes each
 * feature as a static read-only flag. Every flag getter goes through GenericGetter. GenericGetter
 * first re-reads QualityConfigSystem.Instance.CurrentConfig and points CurrentUsedConfig at the
 * matching table, so a tier change takes effect on the next read without any reset call. The six
 * tables share the same eleven keys and differ only in their values. The Ultra, High and
 * MediumPlus tables hold the same values, all true.
 */
using Valbezo;
using UnityEngine;
using System.Collections.Generic;
using RuntimePlatform = UnityEngine.RuntimePlatform;

public static class GraphConfigManagementBFF
{
	private enum BFFGraphElement { Cocotte, Water, SpriteShadow, SoldierSecondMesh, GrassBillBoard, TerrainHighDef, Fog, NativeCamera, NativeTextureRes, LightHighDef, ActiveProjector };

	/// <summary>
	/// Device models, compared exactly against SystemInfo.deviceModel, for which NativeCamera
	/// follows the quality table; every other Android model gets true whatever the tier.
	/// </summary>
	private static List<string> _AndroidModelWithRenderTextureCamera = new List<string>() {
		"asus Transformer TF101",
		"asus Nexus 7"
	};

	/// <summary>
	/// The table the getters read from; GetConfigFromPlatform reassigns it at the start of every
	/// read.
	/// </summary>
	private static Dictionary<BFFGraphElement, bool> CurrentUsedConfig = UltraHighConfigDesc;

    private static Dictionary<BFFGraphElement, bool> UltraHighConfigDesc = new Dictionary<BFFGraphElement, bool>
	{
		{BFFGraphElement.Cocotte,  true},
		{BFFGraphElement.Water,  true},
		{BFFGraphElement.SpriteShadow,  true},
		{BFFGraphElement.SoldierSecondMesh,  true},
		{BFFGraphElement.GrassBillBoard,  true},
		{BFFGraphElement.TerrainHighDef,  true},
		{BFFGraphElement.Fog,  true},
		{BFFGraphElement.NativeCamera,  true},
		{BFFGraphElement.NativeTextureRes,  true},
		{BFFGraphElement.LightHighDef, true},
		{BFFGraphElement.ActiveProjector, true},
	};

	private static Dictionary<BFFGraphElement, bool> HighConfigDesc = new Dictionary<BFFGraphElement, bool>
	{
		{BFFGraphElement.Cocotte,  true},
		{BFFGraphElement.Water,  true},
		{BFFGraphElement.SpriteShadow,  true},
		{BFFGraphElement.SoldierSecondMesh,  true},
		{BFFGraphElement.GrassBillBoard,  true},
		{BFFGraphElement.TerrainHighDef,  true},
		{BFFGraphElement.Fog,  true},
		{BFFGraphElement.NativeCamera,  true},
		{BFFGraphElement.NativeTextureRes,  true},		
		{BFFGraphElement.LightHighDef, true},
		{BFFGraphElement.ActiveProjector, true},
	};
	
	private static Dictionary<BFFGraphElement, bool> NormalPlusConfigDesc = new Dictionary<BFFGraphElement, bool>
	{
		{BFFGraphElement.Cocotte,  true},
		{BFFGraphElement.Water,  true},
		{BFFGraphElement.SpriteShadow,  true},
		{BFFGraphElement.SoldierSecondMesh,  true},
		{BFFGraphElement.GrassBillBoard,  true},
		{BFFGraphElement.TerrainHighDef,  true},
		{BFFGraphElement.Fog,  true},
		{BFFGraphElement.NativeCamera,  true},
		{BFFGraphElement.NativeTextureRes,  true},		
		{BFFGraphElement.LightHighDef, true},
		{BFFGraphElement.ActiveProjector, true},
	};
	
	/// <summary>
	/// Medium tier: the same as the higher tiers except that grass billboards and high-definition
	/// terrain are off.
	/// </summary>
	private static Dictionary<BFFGraphElement, bool> NormalConfigDesc = new Dictionary<BFFGraphElement, bool>
	{
		{BFFGraphElement.Cocotte,  true},
		{BFFGraphElement.Water,  true},
		{BFFGraphElement.SpriteShadow,  true},
		{BFFGraphElement.SoldierSecondMesh,  true},
		{BFFGraphElement.GrassBillBoard,  false},
		{BFFGraphElement.TerrainHighDef,  false},
		{BFFGraphElement.Fog,  true},
		{BFFGraphElement.NativeCamera,  true},
		{BFFGraphElement.NativeTextureRes,  true},		
		{BFFGraphElement.LightHighDef, true},
		{BFFGraphElement.ActiveProjector, true},
	};
	
	/// <summary>
	/// Low tier: only Cocotte, SoldierSecondMesh and NativeCamera stay on.
	/// </summary>
	private static Dictionary<BFFGraphElement, bool> LowConfigDesc = new Dictionary<BFFGraphElement, bool>
	{
		{BFFGraphElement.Cocotte,  true},
		{BFFGraphElement.Water,  false},
		{BFFGraphElement.SpriteShadow,  false},
		{BFFGraphElement.SoldierSecondMesh,  true},
		{BFFGraphElement.GrassBillBoard,  false},
		{BFFGraphElement.TerrainHighDef,  false},
		{BFFGraphElement.Fog,  false},
		{BFFGraphElement.NativeCamera,  true},
		{BFFGraphElement.NativeTextureRes,  false},		
		{BFFGraphElement.LightHighDef, false},
		{BFFGraphElement.ActiveProjector, false},
	};

	/// <summary>
	/// Min tier: Cocotte is the only feature on, and it is true in every table.
	/// </summary>
	private static Dictionary<BFFGraphElement, bool> UltraLowConfigDesc = new Dictionary<BFFGraphElement, bool>
	{
		{BFFGraphElement.Cocotte,  true},
		{BFFGraphElement.Water,  false},
		{BFFGraphElement.SpriteShadow,  false},
		{BFFGraphElement.SoldierSecondMesh,  false},
		{BFFGraphElement.GrassBillBoard,  false},
		{BFFGraphElement.TerrainHighDef,  false},
		{BFFGraphElement.Fog,  false},
		{BFFGraphElement.NativeCamera,  false},
		{BFFGraphElement.NativeTextureRes,  false},		
		{BFFGraphElement.LightHighDef, false},
		{BFFGraphElement.ActiveProjector, false},
	};

	public static bool CocotteActivated
	{
		get
		{
			return GenericGetter(BFFGraphElement.Cocotte);
		}
	}
	public static bool SpriteShadowActivated
	{
		get
		{
			return GenericGetter(BFFGraphElement.SpriteShadow);
		}
	}
	public static bool SoldierSecondMeshActivated
	{
		get
		{
			return GenericGetter(BFFGraphElement.SoldierSecondMesh);
		}
	}
	public static bool WaterActivated
	{
		get
		{
			return GenericGetter(BFFGraphElement.Water);
		}
	}
	public static bool GrassActivated
	{
		get
		{
			return GenericGetter(BFFGraphElement.GrassBillBoard);
		}
	}
	public static bool TerrainHighDef
	{
		get
		{
			return GenericGetter(BFFGraphElement.TerrainHighDef);
		}
	}
	public static bool FogActivated
	{
		get
		{
			return GenericGetter(BFFGraphElement.Fog);
		}
	}
	public static bool NativeCamera
	{
		get
		{
			// On Android, listed models read the table and so get false only on the Min tier,
			// while any other Android device always gets true; on other platforms the table
			// decides.
			if(Application.platform == RuntimePlatform.Android)
			{
				if(_AndroidModelWithRenderTextureCamera.Contains( SystemInfo.deviceModel ))
				{
					return GenericGetter(BFFGraphElement.NativeCamera);
				}
				return true;
			}
			
			return GenericGetter(BFFGraphElement.NativeCamera);
		}
	}
	public static bool NativeTextureRes
	{
		get
		{
			return GenericGetter(BFFGraphElement.NativeTextureRes);
		}
	}
	public static bool LightHighDef
	{
		get
		{
			return GenericGetter(BFFGraphElement.LightHighDef);
		}
	}
	public static bool ActiveProjector
	{
		get
		{
			return GenericGetter(BFFGraphElement.ActiveProjector);
		}
	}

	/// <summary>
	/// Returns the flag for elem from the table chosen for the current tier. When the key is
	/// absent, value keeps the false that TryGetValue writes to its out argument, so a missing
	/// entry reads as off.
	/// </summary>
	private static bool GenericGetter(BFFGraphElement elem) {
		GetConfigFromPlatform();
		bool value = false;
		if (CurrentUsedConfig.TryGetValue(elem, out value))
			return value;
		return value;
	}

    /// <summary>
    /// Re-selects the table from the current quality tier on each call. Example: CurrentConfig
    /// Medium selects NormalConfigDesc, so GrassActivated and TerrainHighDef read false while the
    /// other flags read true.
    /// </summary>
    private static void GetConfigFromPlatform()
    {
        QualityConfig config = QualityConfigSystem.Instance.CurrentConfig;

        switch (config)
        {
            case QualityConfig.Ultra:
                CurrentUsedConfig = UltraHighConfigDesc;
                break;
            case QualityConfig.High:
                CurrentUsedConfig = HighConfigDesc;
                break;
            case QualityConfig.MediumPlus:
                CurrentUsedConfig = NormalPlusConfigDesc;
                break;
            case QualityConfig.Medium:
                CurrentUsedConfig = NormalConfigDesc;
                break;
            case QualityConfig.Low:
                CurrentUsedConfig = LowConfigDesc;
                break;
            case QualityConfig.Min:
                CurrentUsedConfig = UltraLowConfigDesc;
                break;
            // An unlisted tier only logs an error and leaves CurrentUsedConfig at whatever table
            // was selected before.
            default:
                ValbezoDebug.LogError("[GraphConfig] config Not Set ! " + config);
                break;
        }
    }
}
