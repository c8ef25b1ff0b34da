/*
 * Describes the four weapons and their upgrade levels in a static table indexed by the EWeapon
 * value, with lookups that turn shop item names into weapons and upgrade levels, and serves as the
 * base class for weapon components in the scene. On Awake, each weapon registers itself by its
 * Type in a dictionary, which it reaches through one accessor shared by all weapons. It then
 * applies every upgrade that the shop, when one exists, reports as owned, and waits for the
 * scene-ready event before enabling input. Leaving the scene or being destroyed drops these
 * subscriptions and disables input, and the last weapon destroyed releases the shared accessor.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public abstract class AbstractWeapon : MonoBehaviour
{
    #region Serializable
    /// <summary>
    /// The order of these values is the index into weaponInfoByWeaponType, so reordering either one
    /// breaks every name lookup; E_NONE is 4 and maps to the table's last entry, which has no
    /// upgrades.
    /// </summary>
    public enum EWeapon
    {
        E_SNOWBALL,
        E_HUGESNOWBALL,
        E_FREEZE,
        E_STALACTITE,
        E_NONE,
    };

    /// <summary>
    /// Kind of input each weapon answers to; GetWeaponTypeByWeapon gives exactly one per weapon.
    /// </summary>
    public enum EWeaponType
    {
        E_TAP,
        E_LONGPRESS,
        E_SLIDEVERTICAL,
        E_SLIDEHORIZONTAL,
        E_NONE,
    };

    /// <summary>
    /// Values 0 to 4 double as positions in WeaponInfo.upgrades, so E_UPGRADE2 is the first entry;
    /// Awake loops up to E_NONE, which is 5.
    /// </summary>
    public enum EUpgradeType
    {
        E_UPGRADE2 = 0,
        E_UPGRADE3 = 1,
        E_UPGRADE4 = 2,
        E_UPGRADE5 = 3,
        E_UPGRADE6 = 4,
        E_NONE,
    };
    #endregion

    #region Wrapper
    /// <summary>
    /// Pairs a shop item name with the upgrade level it unlocks.
    /// </summary>
    public class UpgradeInfo
    {
        public string name;
        public EUpgradeType eUpgrade;

        public UpgradeInfo(string upgradeName, EUpgradeType eUpgrade, string upgradeSpriteName)
        {
            name = upgradeName;
            this.eUpgrade = eUpgrade;
        }
    }

    public class WeaponInfo : IEnumerable
    {
        public string name;
        public UpgradeInfo[] upgrades = new UpgradeInfo[0];

        /// <summary>
        /// Copies the passed upgrades into a new array; with none passed, upgrades stays the empty
        /// array from the field initializer, as for the E_NONE entry.
        /// </summary>
        public WeaponInfo(string weaponName, params UpgradeInfo[] weaponUpgrades)
        {
            name = weaponName;
            if (weaponUpgrades.Length > 0)
            {
                upgrades = new UpgradeInfo[weaponUpgrades.Length];
                for (int i = 0; i < weaponUpgrades.Length; i++)
                    upgrades[i] = weaponUpgrades[i];
            }
        }

        /// <summary>
        /// Linear search by exact name that stops at the first match; on a miss, upgradeType is set
        /// to E_NONE.
        /// </summary>
        public bool HasUpgrade(string upgradeName, out EUpgradeType upgradeType)
        {
            for (int i = 0; i < upgrades.Length; ++i)
            {
                if (upgrades[i].name == upgradeName)
                {
                    upgradeType = upgrades[i].eUpgrade;
                    return true;
                }
            }

            upgradeType = EUpgradeType.E_NONE;
            return false;
        }

        public UpgradeInfo this[int i]
        {
            get { return upgrades[i]; }
        }

        /// <summary>
        /// Returns the first upgrade of that level, or null when there is none, as for the E_NONE
        /// entry or the level E_NONE itself.
        /// </summary>
        public UpgradeInfo GetUpgrade(EUpgradeType eType)
        {
            return upgrades.FirstOrDefault(upgradeInfo => upgradeInfo.eUpgrade == eType);
        }

        public IEnumerator GetEnumerator()
        {
            return upgrades.GetEnumerator();
        }
    }
    #endregion

    /// <summary>
    /// Entry i belongs to the EWeapon whose value is i; each weapon name is the shop item checked
    /// by IsWeaponOwned, and each upgrade name is the item checked in Awake.
    /// </summary>
    public static readonly WeaponInfo[] weaponInfoByWeaponType = new WeaponInfo[]   {   new WeaponInfo(
                                                                        "SnowballLevel1",
                                                                        new UpgradeInfo("SnowballLevel2", EUpgradeType.E_UPGRADE2, "UpgradeMenu_WiderZone"),
                                                                        new UpgradeInfo("SnowballLevel3", EUpgradeType.E_UPGRADE3, "UpgradeMenu_Ammo"),
                                                                        new UpgradeInfo("SnowballLevel4", EUpgradeType.E_UPGRADE4, "UpgradeMenu_LongFire"),
                                                                        new UpgradeInfo("SnowballLevel5", EUpgradeType.E_UPGRADE5, "UpgradeMenu_StickyFire"),
                                                                        new UpgradeInfo("SnowballLevel6", EUpgradeType.E_UPGRADE6, "UpgradeMenu_StickyFire")
                                                                    ),
                                                                    new WeaponInfo(
                                                                        "HugeSnowballLevel1",
                                                                        new UpgradeInfo("HugeSnowballLevel2", EUpgradeType.E_UPGRADE2, "UpgradeMenu_Piercing"),
                                                                        new UpgradeInfo("HugeSnowballLevel3", EUpgradeType.E_UPGRADE3, "UpgradeMenu_Ammo"),
                                                                        new UpgradeInfo("HugeSnowballLevel4", EUpgradeType.E_UPGRADE4, "UpgradeMenu_DoubleShots"),
                                                                        new UpgradeInfo("HugeSnowballLevel5", EUpgradeType.E_UPGRADE5, "UpgradeMenu_Explosive"),
                                                                        new UpgradeInfo("HugeSnowballLevel6", EUpgradeType.E_UPGRADE6, "UpgradeMenu_Explosive")
                                                                    ),
                                                                    new WeaponInfo(
                                                                        "FreezeLevel1",
                                                                        new UpgradeInfo("FreezeLevel2", EUpgradeType.E_UPGRADE2, "UpgradeMenu_Damage"),
                                                                        new UpgradeInfo("FreezeLevel3", EUpgradeType.E_UPGRADE3, "UpgradeMenu_Range"),
                                                                        new UpgradeInfo("FreezeLevel4", EUpgradeType.E_UPGRADE4, "UpgradeMenu_Piercing"),
                                                                        new UpgradeInfo("FreezeLevel5", EUpgradeType.E_UPGRADE5, "UpgradeMenu_Piercing"),
                                                                        new UpgradeInfo("FreezeLevel6", EUpgradeType.E_UPGRADE6, "UpgradeMenu_Fragmentation")
                                                                    ),
                                                                    new WeaponInfo(
                                                                        "StalactiteLevel1",
                                                                        new UpgradeInfo("StalactiteLevel2", EUpgradeType.E_UPGRADE2, "UpgradeMenu_FasterShot"),
                                                                        new UpgradeInfo("StalactiteLevel3", EUpgradeType.E_UPGRADE3, "UpgradeMenu_WiderZone"),
                                                                        new UpgradeInfo("StalactiteLevel4", EUpgradeType.E_UPGRADE4, "UpgradeMenu_FastReload"),
                                                                        new UpgradeInfo("StalactiteLevel5", EUpgradeType.E_UPGRADE5, "UpgradeMenu_FastReload"),
                                                                        new UpgradeInfo("StalactiteLevel6", EUpgradeType.E_UPGRADE6, "UpgradeMenu_Shrapnel")
                                                                    ),
                                                                    new WeaponInfo("E_NONE")
                                                                };

    /// <summary>
    /// E_NONE and any unlisted value fall through to EWeaponType.E_NONE.
    /// </summary>
    public static EWeaponType GetWeaponTypeByWeapon(EWeapon weapon)
    {
        switch (weapon)
        {
            case EWeapon.E_SNOWBALL: 
                return EWeaponType.E_TAP;
            case EWeapon.E_STALACTITE:
                return EWeaponType.E_SLIDEVERTICAL;
            case EWeapon.E_FREEZE:
                return EWeaponType.E_SLIDEHORIZONTAL;
            case EWeapon.E_HUGESNOWBALL:
                return EWeaponType.E_LONGPRESS;
            default:
                return EWeaponType.E_NONE;
        }
    }

    /// <summary>
    /// Scans every EWeapon value, E_NONE included, so asking for EWeaponType.E_NONE yields E_NONE.
    /// </summary>
    public static IEnumerable<EWeapon> GetWeaponsByType(EWeaponType type)
    {
        return Array.FindAll(Enum.GetValues(typeof(EWeapon)) as EWeapon[], (EWeapon eWeapon) => GetWeaponTypeByWeapon(eWeapon) == type);
    }

    /// <summary>
    /// Every EWeapon value except E_NONE, in enum order.
    /// </summary>
    public static IEnumerable<EWeapon> GetNonNullWeapons()
    {
        return Array.FindAll(Enum.GetValues(typeof(EWeapon)) as EWeapon[], (EWeapon eWeapon) => eWeapon != EWeapon.E_NONE);
    }

    /// <summary>
    /// E_NONE counts as owned without consulting the shop; a weapon whose table name the shop does
    /// not know is logged and counts as not owned.
    /// </summary>
    public static bool IsWeaponOwned(EWeapon eWeapon)
    {
        if (eWeapon == EWeapon.E_NONE) return true;

        Valbezo.GameItem gameItem = Valbezo.Shop.Instance.GetGameItem(weaponInfoByWeaponType[(int)eWeapon].name);

        if (gameItem != null)
        {
            return gameItem.IsOwned;
        }
        else
        {
            ValbezoDebug.LogError("[AbstractWeapon] the weapon " + eWeapon + " with name \"" + weaponInfoByWeaponType[(int)eWeapon].name + "\" does not exist in the shop!!!");
            return false;
        }
    }

    /// <summary>
    /// Table position equals the enum value, so "FreezeLevel1" is found at index 2, giving
    /// E_FREEZE; an unknown name gives E_NONE.
    /// </summary>
    public static EWeapon GetWeaponByName(string name)
    {
        int weaponIndex = Array.FindIndex(weaponInfoByWeaponType, (AbstractWeapon.WeaponInfo weaponInfo) => weaponInfo.name == name);
        return (EWeapon)(weaponIndex < 0 ? (int)EWeapon.E_NONE : weaponIndex);
    }

    /// <summary>
    /// Searches only upgrade names, so "StalactiteLevel3" gives E_STALACTITE, while a weapon's own
    /// name such as "SnowballLevel1" gives E_NONE.
    /// </summary>
    public static EWeapon GetWeaponByUpgradeName(string name)
    {
        AbstractWeapon.EUpgradeType upgradeType = AbstractWeapon.EUpgradeType.E_NONE;
        int weaponIndex = Array.FindIndex(weaponInfoByWeaponType, (AbstractWeapon.WeaponInfo weaponInfo) => weaponInfo.HasUpgrade(name, out upgradeType));
        return (EWeapon)(weaponIndex < 0 ? (int)EWeapon.E_NONE : weaponIndex);
    }

    public static EUpgradeType GetUpgradeByUpgradeName(string name)
    {
        AbstractWeapon.EUpgradeType upgradeType = AbstractWeapon.EUpgradeType.E_NONE;
        // FindIndex stops at the first weapon whose HasUpgrade succeeds, so the captured
        // upgradeType holds the result of that call, for example E_UPGRADE4 for
        // "HugeSnowballLevel4".
        int weaponIndex = Array.FindIndex(weaponInfoByWeaponType, (AbstractWeapon.WeaponInfo weaponInfo) => weaponInfo.HasUpgrade(name, out upgradeType));
        return (weaponIndex < 0 ? EUpgradeType.E_NONE : upgradeType);
    }
    
    /// <summary>
    /// Subclasses may override this; the base reports no loading time.
    /// </summary>
    public virtual float LoadingDuration
    {
        get { return 0f; }
    }

    public abstract EWeapon Type { get; }
    public abstract AbstractMagazine Magazine { get; }
    
    public abstract void Upgrade(EUpgradeType eUpgrade);
    public abstract void DownGrade();
    public abstract void EnableInput(bool enable);
    /// <summary>
    /// Subclasses raise this through TryToShootDuringCoolDownEvent.
    /// </summary>
    public event Action TryToShootDuringCoolDown;
    
    /// <summary>
    /// Static, so one handler hears ammo use from every weapon and tells them apart by the weapon's
    /// Type.
    /// </summary>
    public static event Action<EWeapon> weaponUsedAmmo;

    /// <summary>
    /// True while subscribed to the scene-exit event, so OnDestroy knows whether it still has to
    /// unsubscribe.
    /// </summary>
    private bool _registeredOnExitScene = false;

    /// <summary>
    /// Shared by all weapon instances: the first Awake fetches it, and OnDestroy drops it once no
    /// weapon is registered.
    /// </summary>
    private static InGameScene.InGameSceneAccessor _accessor = null;

    public static AbstractWeapon GetInstance(EWeapon weapon)
    {
        // Returns null before any weapon has woken, after the last one has been destroyed, and for
        // weapons that are not registered.
        if (_accessor == null || !_accessor.InGameSceneInstance.AbstractWeaponDictionary.ContainsKey(weapon))
            return null;

        return _accessor.InGameSceneInstance.AbstractWeaponDictionary[weapon];
    }

    /// <summary>
    /// Walks the weapons in enum order and returns the first registered one with that input kind,
    /// or null.
    /// </summary>
    public static AbstractWeapon GetInstanceByType(EWeaponType type)
    {
        foreach (EWeapon eWeapon in Enum.GetValues(typeof(EWeapon)))
            if (GetWeaponTypeByWeapon(eWeapon) == type)
            {
                AbstractWeapon weapon = GetInstance(eWeapon);

                if (weapon != null)
                    return weapon;
            }

        return null;
    }

    public static void EnableInputs(bool enable)
    {
        foreach (EWeapon eWeapon in Enum.GetValues(typeof(EWeapon)))
        {
            AbstractWeapon weapon = GetInstance(eWeapon);

            if (weapon != null)
                weapon.EnableInput(enable);
        }
    }

    /// <summary>
    /// Removal is keyed by Type, so Type must still return the value it had at Awake.
    /// </summary>
    private void OnDestroy()
    {
        _accessor.InGameSceneInstance.AbstractWeaponDictionary.Remove(Type);

        // If the scene-exit event never fired, this drops the subscriptions and disables input
        // now, so the static events no longer reference this weapon.
        if (_registeredOnExitScene)
            OnStartExitInGameScene();

        // Once the last weapon is gone, the accessor is dismissed and cleared, so the next Awake
        // fetches a fresh one.
        if (_accessor != null && _accessor.InGameSceneInstance.AbstractWeaponDictionary.Count == 0)
        {
            _accessor.DismissAccessor();
            _accessor = null;
        }

        ExtraOnDestroy();
    }

    // Lets subclasses extend OnDestroy, which is private here.
    protected virtual void ExtraOnDestroy() { }

    /// <summary>
    /// Type and Magazine must already be valid here, since both are used for registration and
    /// subscription.
    /// </summary>
    private void Awake()
    {
        if (_accessor == null)
            _accessor = InGameScene.GetInGameSceneAccessor();

        _accessor.InGameSceneInstance.AbstractWeaponDictionary.Add(Type, this);

        InGameScene.StartExitInGameSceneEvent += OnStartExitInGameScene;
        _registeredOnExitScene = true;

        Magazine.BulletHasBeenUsed += OnBulletHasBeenUsed;

        if (Valbezo.Shop.Instance != null)
        {
            // Tries each upgrade level in order from E_UPGRADE2 to E_UPGRADE6 and calls Upgrade
            // for every one the shop marks as owned, so levels are applied from low to high; this
            // needs the table entry for Type to list an upgrade at each index from 0 to 4.
            for (int i = 0; i < (int)EUpgradeType.E_NONE; i++)
            {
                AbstractWeapon.UpgradeInfo info = weaponInfoByWeaponType[(int)Type].upgrades[i];

                if (Valbezo.Shop.Instance.GetGameItem(info.name).IsOwned)
                    Upgrade(info.eUpgrade);
            }
        }
        else
        {
            ValbezoDebug.LogWarning("Can't retrieve upgrades, no shop instance !!");
        }

        // Input stays off until the scene-ready event, and the handler removes itself so it runs
        // only once.
        WaveManager.SceneIsReadyEvent += EnableInputsAtSceneIsReady;
    }

    private void EnableInputsAtSceneIsReady()
    {
        WaveManager.SceneIsReadyEvent -= EnableInputsAtSceneIsReady;
        EnableInput(true);
    }

    /// <summary>
    /// Runs either on the scene-exit event or from OnDestroy; in both cases it drops all three
    /// subscriptions, turns input off and clears the flag so the work is not repeated.
    /// </summary>
    private void OnStartExitInGameScene()
    {
        InGameScene.StartExitInGameSceneEvent -= OnStartExitInGameScene;
        _registeredOnExitScene = false;

        Magazine.BulletHasBeenUsed -= OnBulletHasBeenUsed;
        WaveManager.SceneIsReadyEvent -= EnableInputsAtSceneIsReady;

        EnableInput(false);
    }

    /// <summary>
    /// Relays each bullet use from this weapon's magazine as the static weaponUsedAmmo event.
    /// </summary>
    private void OnBulletHasBeenUsed()
    {
        if (weaponUsedAmmo != null)
            weaponUsedAmmo(Type);
    }

    /// <summary>
    /// Lets subclasses raise TryToShootDuringCoolDown, since C# allows an event to be invoked only
    /// from its declaring class.
    /// </summary>
    protected void TryToShootDuringCoolDownEvent()
    {
        if (TryToShootDuringCoolDown != null)
            TryToShootDuringCoolDown();
    }
}
