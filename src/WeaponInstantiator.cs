/*
 * Builds the weapon objects for a game session from the serialized weapon choices and removes them
 * on return to the menu, driven by MenuYeti state changes. On going to game, each configured
 * weapon is checked against the slot it is assigned to, and a mismatch leaves that slot empty.
 * Each remaining weapon is instantiated from its prefab as a child of this object, tracked in
 * _instantiatedWeapons, and the final choices are written to MissionVariables. The subscriptions
 * made in Awake are removed when the in-game scene starts exiting, or in OnDestroy if that has not
 * happened yet.
 */
using System.Collections.Generic;
using Valbezo;
using UnityEngine;

public class WeaponInstantiator : MonoBehaviour
{
  [SerializeField]
  private AbstractWeapon.EWeapon _tapWeapon;
  [SerializeField]
  private AbstractWeapon.EWeapon _longpressWeapon = AbstractWeapon.EWeapon.E_HUGESNOWBALL;
  [SerializeField]
  private AbstractWeapon.EWeapon _slideverticalWeapon = AbstractWeapon.EWeapon.E_STALACTITE;
  [SerializeField]
  private AbstractWeapon.EWeapon _slidehorizontalWeapon = AbstractWeapon.EWeapon.E_FREEZE;
  [SerializeField]
  private GameObject _snowball;
  [SerializeField]
  private GameObject _hugeSnwoball;
  [SerializeField]
  private GameObject _freeze;
  [SerializeField]
  private GameObject _stalactite;
  /// <summary>
  /// Objects created by InstantiateWeapons, destroyed and cleared by DestroyWeapons.
  /// </summary>
  private List<GameObject> _instantiatedWeapons = new List<GameObject>();
  /// <summary>
  /// True from Awake until ResetEquippedDoubleLongPressWeapon unsubscribes, so OnDestroy
  /// unsubscribes at most once.
  /// </summary>
  private bool _registeredOnExitScene;

  private void OnDestroy()
  {
    if (this._registeredOnExitScene)
      this.ResetEquippedDoubleLongPressWeapon();
  }

  /// <summary>
  /// Maps a weapon to its prefab field; any other value, including E_NONE, gives null.
  /// </summary>
  private GameObject WeaponToPrefab(AbstractWeapon.EWeapon weapon)
  {
    switch (weapon)
    {
      case AbstractWeapon.EWeapon.E_SNOWBALL:
        return this._snowball;
      case AbstractWeapon.EWeapon.E_HUGESNOWBALL:
        return this._hugeSnwoball;
      case AbstractWeapon.EWeapon.E_FREEZE:
        return this._freeze;
      case AbstractWeapon.EWeapon.E_STALACTITE:
        return this._stalactite;
      default:
        return null;
    }
  }

  private void Awake()
  {
    MenuYeti.switchingStateEvent += MenuYetiSwitchingStateEvent;
    InGameScene.StartExitInGameSceneEvent += ResetEquippedDoubleLongPressWeapon;
    this._registeredOnExitScene = true;
  }

  /// <summary>
  /// newState is the state being entered. Weapons are built when heading into a game and destroyed
  /// when returning to the menu.
  /// </summary>
  private void MenuYetiSwitchingStateEvent(MenuYeti.EState oldState, MenuYeti.EState newState)
  {
    // Transitions into any other state leave the weapons as they are.
    if (newState == MenuYeti.EState.IN_MENU)
    {
      DestroyWeapons();
    }
    else if (newState == MenuYeti.EState.GOING_TO_GAME)
    {
      InstantiateWeapons();
    }
  }

  private void DestroyWeapons()
  {
    // Every AudioSource under this object is unparented first, so it is not destroyed along with a
    // weapon it sits under.
    AudioSource[] audioSources = this.GetComponentsInChildren<AudioSource>();
    for (int index = 0; index < audioSources.Length; ++index)
      audioSources[index].transform.parent = null;
    foreach (GameObject instantiatedWeapon in this._instantiatedWeapons)
      UnityEngine.Object.Destroy(instantiatedWeapon);
    this._instantiatedWeapons.Clear();
  }

  private void InstantiateWeapons()
  {
    AbstractWeapon.EWeapon equippedTapWeapon = this._tapWeapon;
    AbstractWeapon.EWeapon equippedLongPressWeapon = this._longpressWeapon;
    AbstractWeapon.EWeapon equippedSlideVerticalWeapon = this._slideverticalWeapon;
    AbstractWeapon.EWeapon equippedSlideHorizontalWeapon = this._slidehorizontalWeapon;
    // Only the shop items of the tap, long press and horizontal slide weapons get an owned count
    // of 1; the enum value is cast to int to index weaponInfoByWeaponType.
    GameItem gameItem1 = Shop.Instance.GetGameItem(AbstractWeapon.weaponInfoByWeaponType[(int) this._tapWeapon].name);
    if (gameItem1 != null)
      gameItem1.SetOwnedCount(1);
    GameItem gameItem2 = Shop.Instance.GetGameItem(AbstractWeapon.weaponInfoByWeaponType[(int) this._longpressWeapon].name);
    if (gameItem2 != null)
      gameItem2.SetOwnedCount(1);
    GameItem gameItem3 = Shop.Instance.GetGameItem(AbstractWeapon.weaponInfoByWeaponType[(int) equippedSlideHorizontalWeapon].name);
    if (gameItem3 != null)
      gameItem3.SetOwnedCount(1);
    // Example: if _longpressWeapon holds a weapon whose type is E_TAP, the long press slot becomes
    // E_NONE, no object is created for it and MissionVariables records E_NONE.
    if (AbstractWeapon.GetWeaponTypeByWeapon(equippedTapWeapon) != AbstractWeapon.EWeaponType.E_TAP)
      equippedTapWeapon = AbstractWeapon.EWeapon.E_NONE;
    if (AbstractWeapon.GetWeaponTypeByWeapon(equippedLongPressWeapon) != AbstractWeapon.EWeaponType.E_LONGPRESS)
      equippedLongPressWeapon = AbstractWeapon.EWeapon.E_NONE;
    if (AbstractWeapon.GetWeaponTypeByWeapon(equippedSlideVerticalWeapon) != AbstractWeapon.EWeaponType.E_SLIDEVERTICAL)
      equippedSlideVerticalWeapon = AbstractWeapon.EWeapon.E_NONE;
    if (AbstractWeapon.GetWeaponTypeByWeapon(equippedSlideHorizontalWeapon) != AbstractWeapon.EWeaponType.E_SLIDEHORIZONTAL)
      equippedSlideHorizontalWeapon = AbstractWeapon.EWeapon.E_NONE;
    if (equippedTapWeapon != AbstractWeapon.EWeapon.E_NONE)
    {
      GameObject weaponObject = UnityEngine.Object.Instantiate<GameObject>(this.WeaponToPrefab(equippedTapWeapon));
      this._instantiatedWeapons.Add(weaponObject);
      // Parented under this transform, so the weapons sit where DestroyWeapons looks for audio
      // sources.
      weaponObject.transform.parent = this.transform;
    }
    if (equippedLongPressWeapon != AbstractWeapon.EWeapon.E_NONE)
    {
      GameObject weaponObject = UnityEngine.Object.Instantiate<GameObject>(this.WeaponToPrefab(equippedLongPressWeapon));
      this._instantiatedWeapons.Add(weaponObject);
      weaponObject.transform.parent = this.transform;
    }
    if (equippedSlideVerticalWeapon != AbstractWeapon.EWeapon.E_NONE)
    {
      GameObject weaponObject = UnityEngine.Object.Instantiate<GameObject>(this.WeaponToPrefab(equippedSlideVerticalWeapon));
      this._instantiatedWeapons.Add(weaponObject);
      weaponObject.transform.parent = this.transform;
    }
    if (equippedSlideHorizontalWeapon != AbstractWeapon.EWeapon.E_NONE)
    {
      GameObject weaponObject = UnityEngine.Object.Instantiate<GameObject>(this.WeaponToPrefab(equippedSlideHorizontalWeapon));
      this._instantiatedWeapons.Add(weaponObject);
      weaponObject.transform.parent = this.transform;
    }
    // Written even when E_NONE, so a slot emptied above is also cleared in MissionVariables.
    MissionVariables.EquippedTapWeapon = equippedTapWeapon;
    MissionVariables.EquippedLongPressWeapon = equippedLongPressWeapon;
    MissionVariables.EquippedSlideVerticalWeapon = equippedSlideVerticalWeapon;
    MissionVariables.EquippedSlideHorizontalWeapon = equippedSlideHorizontalWeapon;
  }

  /// <summary>
  /// Only removes the two subscriptions made in Awake and clears the flag; it serves both as the
  /// scene-exit handler and as OnDestroy's cleanup.
  /// </summary>
  private void ResetEquippedDoubleLongPressWeapon()
  {
    MenuYeti.switchingStateEvent -= MenuYetiSwitchingStateEvent;
    InGameScene.StartExitInGameSceneEvent -= ResetEquippedDoubleLongPressWeapon;
    this._registeredOnExitScene = false;
  }
}
