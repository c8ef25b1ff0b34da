/*
 * Keeps which weapon is equipped in each of the four input slots (tap, long press, vertical slide,
 * horizontal slide) and saves each choice device-wide in the user settings store, with one key per
 * slot. A single scene instance holds the live values once Start has run. The static properties go
 * through GetEquippedWeaponByType and SetEquippedWeaponByType, which use that instance when it is
 * initialised and otherwise read or write only the stored value. Every static slot setter raises
 * equipmentHasChanged after storing. When a weapon becomes owned through the shop, it is equipped
 * automatically into its slot if that slot is empty.
 */
using UnityEngine;
using System;

public class MissionVariables : MonoBehaviour
{
	// WeaponEquipped
	public static event Action<AbstractWeapon.EWeaponType, AbstractWeapon.EWeapon> equipmentHasChanged;

	//static instance
	private static MissionVariables _instance = null;
	/// <summary>
	/// Null until a MissionVariables runs Awake; the static accessors check it before using it.
	/// </summary>
	public static MissionVariables Instance { get { return _instance; } }

	public bool Init { get { return _init; } }
	/// <summary>
	/// False until Start runs; while it is false, reads go to the settings store instead of the
	/// per-slot fields below.
	/// </summary>
	private bool _init = false;

	[HideInInspector]
	public WaveManager.EMission nextMission;

	[HideInInspector]
	public string nextMap = "Map_01";

	/// <summary>
	/// Live per-slot values, reached only through the indexer; they stay E_NONE until Start assigns
	/// them.
	/// </summary>
	private AbstractWeapon.EWeapon _eWeaponTap = AbstractWeapon.EWeapon.E_NONE;
	private AbstractWeapon.EWeapon _eWeaponLongPress = AbstractWeapon.EWeapon.E_NONE;
	private AbstractWeapon.EWeapon _eWeaponSlideVertical = AbstractWeapon.EWeapon.E_NONE;
	private AbstractWeapon.EWeapon _eWeaponSlideHorizontal = AbstractWeapon.EWeapon.E_NONE;

	/// <summary>
	/// Settings keys, one per slot; InitEquippedWeapon and SaveEntryKeyForWeaponType must use the
	/// same key for a slot or the saved choice is not found.
	/// </summary>
	private static string _weaponTapSaveEntryKey = "EquippedTapWeapon";
	private static string _weaponLongPressSaveEntryKey = "EquippedLongPressWeapon";
	private static string _weaponSlideVerticalSaveEntryKey = "EquippedSlideVerticalWeapon";
	private static string _weaponSlideHorizontalSaveEntryKey = "EquippedSlideHorizontalWeapon";

	void Awake()
	{
		// A second instance is only logged, not rejected, and the newest one replaces the static
		// reference.
		if(_instance != null)
		{
			ValbezoDebug.LogError("MissionVariables should be unique.");
		}
		_instance = this;
	}

	void Start()
	{
		// This must come before the assignments below. The setters write the instance fields only
		// when _init is true, so in the other order the fields would stay E_NONE while the
		// getters, now seeing _init, would return them.
		_init = true;
		// Each slot goes through its public setter, so the choice is saved again and
		// equipmentHasChanged fires for it.
		EquippedSlideHorizontalWeapon = InitEquippedWeapon(AbstractWeapon.EWeaponType.E_SLIDEHORIZONTAL, _weaponSlideHorizontalSaveEntryKey);
		EquippedSlideVerticalWeapon = InitEquippedWeapon(AbstractWeapon.EWeaponType.E_SLIDEVERTICAL, _weaponSlideVerticalSaveEntryKey);
		EquippedLongPressWeapon = InitEquippedWeapon(AbstractWeapon.EWeaponType.E_LONGPRESS, _weaponLongPressSaveEntryKey);
		EquippedTapWeapon = InitEquippedWeapon(AbstractWeapon.EWeaponType.E_TAP, _weaponTapSaveEntryKey);
		// Listens to the owned count of each known weapon's shop item so a purchase can
		// auto-equip; only the E_NONE entry is expected to have no shop item.
		foreach(AbstractWeapon.WeaponInfo weaponInfo in AbstractWeapon.weaponInfoByWeaponType)
		{
			Valbezo.GameItem item = Valbezo.Shop.Instance.GetGameItem(weaponInfo.name);
			if(item != null)
			{
				item.OwnedCountHasChanged += WeaponOwnedCountHasChanged;
			}
			else if(weaponInfo.name != AbstractWeapon.EWeapon.E_NONE.ToString())
			{
				ValbezoDebug.LogError("[MissionVariables] Unable to find a shop item for the non-E_NONE weapon \"" + weaponInfo.name + "\"!!!");
			}
		}
	}

	void OnDestroy()
	{

	}

	void WeaponOwnedCountHasChanged(Valbezo.GameItem weaponItem, int oldCount, int newOwnedCount)
	{
		// Auto-equips only when the new count is positive, the weapon is real and its slot is
		// empty. For example, buying a first long-press weapon while that slot holds E_NONE equips
		// it, but a slot that already holds a weapon is left as it is.
		AbstractWeapon.EWeapon eWeapon = AbstractWeapon.GetWeaponByName(weaponItem.Name);
		AbstractWeapon.EWeaponType eWeaponType = AbstractWeapon.GetWeaponTypeByWeapon(eWeapon);
		if(newOwnedCount > 0 && eWeapon != AbstractWeapon.EWeapon.E_NONE && MissionVariables.GetCurrentEquippedWeapon(eWeaponType) == AbstractWeapon.EWeapon.E_NONE)
		{
			MissionVariables.SetCurrentEquippedWeapon(eWeaponType, eWeapon);
		}
	}

	/// <summary>
	/// Returns the saved weapon for a slot if it is set and belongs to that slot's type, else the
	/// first owned weapon in GetWeaponsByType order, else E_NONE. A saved value of the wrong type,
	/// such as a tap weapon under the long-press key, is skipped rather than equipped.
	/// </summary>
	AbstractWeapon.EWeapon InitEquippedWeapon(AbstractWeapon.EWeaponType eWeaponType, string saveEntryName)
	{
		int savedWeaponValue = (int)AbstractWeapon.EWeapon.E_NONE;
		if(Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_ENV_DEVICE_WIDE, saveEntryName, out savedWeaponValue)
		&& savedWeaponValue != (int)AbstractWeapon.EWeapon.E_NONE
		&& AbstractWeapon.GetWeaponTypeByWeapon((AbstractWeapon.EWeapon)savedWeaponValue) == eWeaponType)
		{
			return (AbstractWeapon.EWeapon)savedWeaponValue;
		}

		foreach(AbstractWeapon.EWeapon eAvailableWeapon in AbstractWeapon.GetWeaponsByType(eWeaponType))
		{
			if(AbstractWeapon.IsWeaponOwned(eAvailableWeapon))
			{
				return eAvailableWeapon;
			}
		}

		return AbstractWeapon.EWeapon.E_NONE;
	}

	/// <summary>
	/// Maps a slot to its settings key; any other type gets a key that matches none of the four.
	/// </summary>
	private static string SaveEntryKeyForWeaponType(AbstractWeapon.EWeaponType eWeaponType)
	{
		switch(eWeaponType)
		{
		case AbstractWeapon.EWeaponType.E_TAP:                 return _weaponTapSaveEntryKey;           
		case AbstractWeapon.EWeaponType.E_LONGPRESS:           return _weaponLongPressSaveEntryKey;     
		case AbstractWeapon.EWeaponType.E_SLIDEVERTICAL:       return _weaponSlideVerticalSaveEntryKey; 
		case AbstractWeapon.EWeaponType.E_SLIDEHORIZONTAL:     return _weaponSlideHorizontalSaveEntryKey;
		default:                                               return string.Empty;
		}
	}

	/// <summary>
	/// Private per-slot access to the four fields; reading an unknown type yields E_NONE, and
	/// writing one is ignored.
	/// </summary>
	AbstractWeapon.EWeapon this[AbstractWeapon.EWeaponType eWeaponType]
	{
		get
		{
			switch(eWeaponType)
			{
			case AbstractWeapon.EWeaponType.E_TAP:                 return _eWeaponTap;
			case AbstractWeapon.EWeaponType.E_LONGPRESS:           return _eWeaponLongPress;
			case AbstractWeapon.EWeaponType.E_SLIDEVERTICAL:       return _eWeaponSlideVertical;
			case AbstractWeapon.EWeaponType.E_SLIDEHORIZONTAL:     return _eWeaponSlideHorizontal;
			default:                                               return AbstractWeapon.EWeapon.E_NONE;
			}
		}
		set
		{
			switch(eWeaponType)
			{
			case AbstractWeapon.EWeaponType.E_TAP:                 _eWeaponTap = value; break;           
			case AbstractWeapon.EWeaponType.E_LONGPRESS:           _eWeaponLongPress = value; break;     
			case AbstractWeapon.EWeaponType.E_SLIDEVERTICAL:       _eWeaponSlideVertical = value; break; 
			case AbstractWeapon.EWeaponType.E_SLIDEHORIZONTAL:     _eWeaponSlideHorizontal = value; break;
			}
		}
	}

	/// <summary>
	/// Before initialisation, the stored number is cast straight to a weapon without the type check
	/// that InitEquippedWeapon applies, and a missing entry gives E_NONE.
	/// </summary>
	private static AbstractWeapon.EWeapon GetEquippedWeaponByType(AbstractWeapon.EWeaponType eWeaponType)
	{
		if(_instance != null && _instance._init)
		{
			return _instance[eWeaponType];
		}

		// we get the equipped weapon the hard way
		int eWeaponSaveValue = 0;
		if(Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_ENV_DEVICE_WIDE, SaveEntryKeyForWeaponType(eWeaponType), out eWeaponSaveValue))
		{
			return (AbstractWeapon.EWeapon)eWeaponSaveValue;
		}
		return AbstractWeapon.EWeapon.E_NONE;
	}

	/// <summary>
	/// Rejects the E_NONE slot and any real weapon whose type differs from the slot; E_NONE as the
	/// weapon passes, which is how a slot is cleared.
	/// </summary>
	private static bool IsWeaponEquippableForType(AbstractWeapon.EWeaponType eWeaponType, AbstractWeapon.EWeapon eWeapon)
	{
		if(eWeaponType == AbstractWeapon.EWeaponType.E_NONE)
		{
			ValbezoDebug.LogError("[MissionVariables] You are trying to assign a E_NONE weapon type.");
			return false;
		}
		if(eWeapon != AbstractWeapon.EWeapon.E_NONE && AbstractWeapon.GetWeaponTypeByWeapon(eWeapon) != eWeaponType)
		{
			ValbezoDebug.LogError("[MissionVariables] You are trying to assign " + eWeapon + " to the weapon type " + eWeaponType);
			return false;
		}
		return true;
	}

	/// <summary>
	/// When the check passes, this updates the live field only after Start but writes the store in
	/// every case, so calls made before Start still reach the saved value that InitEquippedWeapon
	/// will read.
	/// </summary>
	private static void SetEquippedWeaponByType(AbstractWeapon.EWeaponType eWeaponType, AbstractWeapon.EWeapon eWeapon)
	{
		// security 
		if(IsWeaponEquippableForType(eWeaponType, eWeapon))
		{
			//try to get the instance
			if(_instance != null && _instance._init)
			{
				_instance[eWeaponType] = eWeapon;
			}

			// always save the value.
			Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_ENV_DEVICE_WIDE, SaveEntryKeyForWeaponType(eWeaponType), (int)eWeapon);
		}
	}

	/// <summary>
	/// All four slot properties follow one pattern: store through SetEquippedWeaponByType, then
	/// raise equipmentHasChanged with the value passed in.
	/// </summary>
	public static AbstractWeapon.EWeapon EquippedSlideHorizontalWeapon
	{
		get { return GetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_SLIDEHORIZONTAL); }
		set 
		{ 
			SetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_SLIDEHORIZONTAL, value);
			if(equipmentHasChanged != null)
			{
				equipmentHasChanged(AbstractWeapon.EWeaponType.E_SLIDEHORIZONTAL, value);
			}
		}
	}

	public static AbstractWeapon.EWeapon EquippedSlideVerticalWeapon
	{
		get { return GetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_SLIDEVERTICAL); }
		set 
		{ 
			SetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_SLIDEVERTICAL, value); 
			if(equipmentHasChanged != null)
			{
				equipmentHasChanged(AbstractWeapon.EWeaponType.E_SLIDEVERTICAL, value);
			}
		}
	}

	public static AbstractWeapon.EWeapon EquippedLongPressWeapon
	{
		get { return GetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_LONGPRESS); }
		set 
		{ 
			SetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_LONGPRESS, value); 
			if(equipmentHasChanged != null)
			{
				equipmentHasChanged(AbstractWeapon.EWeaponType.E_LONGPRESS, value);
			}
		}
	}

	public static AbstractWeapon.EWeapon EquippedTapWeapon
	{
		get { return GetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_TAP); }
		set 
		{ 
			SetEquippedWeaponByType(AbstractWeapon.EWeaponType.E_TAP, value);
			if(equipmentHasChanged != null)
			{
				equipmentHasChanged(AbstractWeapon.EWeaponType.E_TAP, value);
			}
		}
	}

	/// <summary>
	/// Sends the value to the matching slot property so the event fires; E_NONE or an unknown type
	/// does nothing.
	/// </summary>
	public static void SetCurrentEquippedWeapon(AbstractWeapon.EWeaponType eWeaponType, AbstractWeapon.EWeapon eWeapon)
	{
		switch(eWeaponType)
		{
		case AbstractWeapon.EWeaponType.E_TAP:
			EquippedTapWeapon = eWeapon;
			break;
		case AbstractWeapon.EWeaponType.E_LONGPRESS:
			EquippedLongPressWeapon = eWeapon;
			break;
		case AbstractWeapon.EWeaponType.E_SLIDEHORIZONTAL:
			EquippedSlideHorizontalWeapon = eWeapon;
			break;
		case AbstractWeapon.EWeaponType.E_SLIDEVERTICAL:
			EquippedSlideVerticalWeapon = eWeapon;
			break;
		}
	}

	/// <summary>
	/// Reads through the slot properties, so it returns the live value after Start and the stored
	/// value before it.
	/// </summary>
	public static AbstractWeapon.EWeapon GetCurrentEquippedWeapon(AbstractWeapon.EWeaponType eWeaponType)
	{
		switch(eWeaponType)
		{
		case AbstractWeapon.EWeaponType.E_TAP:                 return EquippedTapWeapon;           
		case AbstractWeapon.EWeaponType.E_LONGPRESS:           return EquippedLongPressWeapon;     
		case AbstractWeapon.EWeaponType.E_SLIDEHORIZONTAL:     return EquippedSlideHorizontalWeapon;
		case AbstractWeapon.EWeaponType.E_SLIDEVERTICAL:       return EquippedSlideVerticalWeapon; 
		default:                                               return AbstractWeapon.EWeapon.E_NONE;
		}
	}

}
