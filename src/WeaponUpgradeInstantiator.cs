/*
 * Turns shop upgrade purchases into weapon upgrades. Start fills four tables of six upgrade item
 * names and subscribes UpgradePower to owned-count changes for entries two through six of each
 * table. OnStartExit removes the handler across all six entries and clears the subscription flag;
 * OnDestroy calls it when that flag is still set. UpgradePower resolves the changed item's name to
 * a weapon and an upgrade type and applies the upgrade.
 */
using UnityEngine;
using Valbezo;
using Valbezo.Game;

public class WeaponUpgradeInstantiator : MonoBehaviour
{
   private bool _registeredOnExitScene = false;
   
	void OnDestroy ()
   {
      if( _registeredOnExitScene )
      {
        // Unhooks the shop events if the object goes away while still subscribed. Start sets
        // the flag once it has subscribed.
        OnStartExit();
      }
	}
   
	
	/// <summary>
	/// Index 0 holds the level-one name in each table. Every loop below takes its bound from
	/// snowballLevel.Length, so the four tables must stay the same length.
	/// </summary>
	string[] snowballLevel = new string[6];
    string[] stalactiteLevel = new string[6];
    string[] freezeLevel = new string[6];
    string[] hugeLevel = new string[6];
	
	// Use this for initialization
    void Start()
    {
        snowballLevel[0] = "SnowballLevel1";
        snowballLevel[1] = "SnowballLevel2";
        snowballLevel[2] = "SnowballLevel3";
        snowballLevel[3] = "SnowballLevel4";
        snowballLevel[4] = "SnowballLevel5";
        snowballLevel[5] = "SnowballLevel6";

        stalactiteLevel[0] = "StalactiteLevel1";
        stalactiteLevel[1] = "StalactiteLevel2";
        stalactiteLevel[2] = "StalactiteLevel3";
        stalactiteLevel[3] = "StalactiteLevel4";
        stalactiteLevel[4] = "StalactiteLevel5";
        stalactiteLevel[5] = "StalactiteLevel6";

        freezeLevel[0] = "FreezeLevel1";
        freezeLevel[1] = "FreezeLevel2";
        freezeLevel[2] = "FreezeLevel3";
        freezeLevel[3] = "FreezeLevel4";
        freezeLevel[4] = "FreezeLevel5";
        freezeLevel[5] = "FreezeLevel6";

        hugeLevel[0] = "HugeSnowballLevel1";
        hugeLevel[1] = "HugeSnowballLevel2";
        hugeLevel[2] = "HugeSnowballLevel3";
        hugeLevel[3] = "HugeSnowballLevel4";
        hugeLevel[4] = "HugeSnowballLevel5";
        hugeLevel[5] = "HugeSnowballLevel6";


        // Starting at 1 leaves the level-one items unwatched, so only purchases from the second
        // level upward trigger UpgradePower.
        for (int i = 1; i < snowballLevel.Length; i++)
        {
            Shop.Instance.GetGameItem(snowballLevel[i]).OwnedCountHasChanged += UpgradePower;
        }

        for (int i = 1; i < snowballLevel.Length; i++)
        {
            Shop.Instance.GetGameItem(stalactiteLevel[i]).OwnedCountHasChanged += UpgradePower;
        }

        for (int i = 1; i < snowballLevel.Length; i++)
        {
            Shop.Instance.GetGameItem(freezeLevel[i]).OwnedCountHasChanged += UpgradePower;
        }

        for (int i = 1; i < snowballLevel.Length; i++)
        {
            Shop.Instance.GetGameItem(hugeLevel[i]).OwnedCountHasChanged += UpgradePower;
        }
        _registeredOnExitScene = true;
    }

    /// <summary>
    /// The counts are ignored: any change in an upgrade item's owned count applies that item's
    /// upgrade once. A missing weapon is reported only while in game, and an unknown upgrade name
    /// is always reported.
    /// </summary>
    void UpgradePower(GameItem item, int oldCount, int newCount)
    {
        AbstractWeapon weapon;
        weapon = AbstractWeapon.GetInstance(AbstractWeapon.GetWeaponByUpgradeName(item.Name));
        
        
        if (weapon != null)
        {
            AbstractWeapon.EUpgradeType upgrade;
            upgrade = AbstractWeapon.GetUpgradeByUpgradeName(item.Name);

            if (upgrade != AbstractWeapon.EUpgradeType.E_NONE)
            {
                weapon.Upgrade(upgrade);
            }
            else
            {
                ValbezoDebug.LogError("error : upgrade null " + item.Name);
            }            
        }   
        else if (InGameScene.IsInGame)
        {
            ValbezoDebug.LogError("error : weapon null " + item.Name);
        }     
    }
    
    /// <summary>
    /// Loops over all six entries, including index 0, which Start never subscribed; removing a
    /// handler that is not attached leaves a C# event unchanged.
    /// </summary>
    void OnStartExit()
    {
        for (int i = 0; i < snowballLevel.Length; i++)
        {
            if (Shop.Instance.GetShopItem(snowballLevel[i]) != null)
            {
                Shop.Instance.GetGameItem(snowballLevel[i]).OwnedCountHasChanged -= UpgradePower;
            }
        }

        for (int i = 0; i < snowballLevel.Length; i++)
        {
            if (Shop.Instance.GetGameItem(stalactiteLevel[i]) != null)
            {
                Shop.Instance.GetGameItem(stalactiteLevel[i]).OwnedCountHasChanged -= UpgradePower;
            }
        }

        for (int i = 0; i < snowballLevel.Length; i++)
        {
            if (Shop.Instance.GetGameItem(freezeLevel[i]) != null)
            {
                Shop.Instance.GetGameItem(freezeLevel[i]).OwnedCountHasChanged -= UpgradePower;
            }
        }

        for (int i = 0; i < snowballLevel.Length; i++)
        {
            if (Shop.Instance.GetGameItem(hugeLevel[i]) != null)
            {
                Shop.Instance.GetGameItem(hugeLevel[i]).OwnedCountHasChanged -= UpgradePower;
            }
        }
        
        _registeredOnExitScene = false;
    }
}
