/*
 * Shows coin-shop popups and short floating messages on the centre anchor of the UI camera, driven
 * by static events that SerializedPriceEntry raises. Awake stores the scene instance in a static
 * field and subscribes the static display methods, and OnDestroy clears the field and unsubscribes
 * them. Every display path reads its prefabs and localisation keys through that stored instance.
 * DisplayCoinsPopup and DisplayHasWatchVideo check that the instance exists and log an error when
 * it is missing. In premium builds a static flag lets only one premium coins popup be requested at
 * a time.
 */
using Valbezo;
using System;
using UnityEngine;


public class CoinsPopupManager : MonoBehaviour
{
  [SerializeField]
  private AbstractValbezoPopup _coinsPopup;

  [SerializeField]
  private AbstractValbezoPopup _premiumCoinsPopup;

  [SerializeField]
  private SkippableFloatingText _floatingTextPrefab;

  /// <summary>
  /// Static, so every instance shares this guard. It is set just before the premium popup is
  /// requested and cleared by the completion callback handed to AskForPopup, so any request made in
  /// between is logged and dropped.
  /// </summary>
  private static bool _displayingPremiumCoinsPopup;

  /// <summary>
  /// These localisation keys can be edited in the inspector. DisplayShopResultPopup and the busy
  /// and no-shop methods pass them to DisplayFloatingText.
  /// </summary>
  [SerializeField]
  private string _shopSuccessKeyLoc = "Menu_InAppPopup_Success";

  [SerializeField]
  private string _shopCancelKeyLoc = "Menu_InAppPopup_Cancel";

  [SerializeField]
  private string _shopBusyKeyLoc = "Menu_InAppPopup_ErrorBusy";

  [SerializeField]
  private string _shopNoShopKeyLoc = "Menu_InAppPopup_ErrorNoShop";

  [SerializeField]
  private string _shopErrorKeyLoc = "Menu_InAppPopup_ErrorUnknown";

  [SerializeField]
  private string _HasWatchVideoKeyLoc = "Menu_FreeCoinsPopup_Success";

  /// <summary>
  /// Set by the most recent Awake and cleared by OnDestroy; the static display methods reach
  /// prefabs and keys only through it.
  /// </summary>
  private static CoinsPopupManager _instance = null;
  private void Awake()
  {
    _instance = this;

    // The handlers are static methods, so a fresh delegate of the same method in OnDestroy
    // compares equal and detaches the one added here.
    SerializedPriceEntry.needCoinsPopup += new System.Action<int, int>(DisplayCoinsPopup);
    SerializedPriceEntry.needNoShopPopup += new System.Action(DisplayShopNoShopPopup);
    SerializedPriceEntry.needShopBusyPopup += new System.Action(DisplayShopBusyPopup);
    SerializedPriceEntry.needShopResultPopup += new System.Action<Valbezo.PrivateShopInternalFacade.EPurchaseResult>(DisplayShopResultPopup);
  }

  private void OnDestroy()
  {
    _instance = null;

    SerializedPriceEntry.needCoinsPopup -= new System.Action<int, int>(DisplayCoinsPopup);
    SerializedPriceEntry.needNoShopPopup -= new System.Action(DisplayShopNoShopPopup);
    SerializedPriceEntry.needShopBusyPopup -= new System.Action(DisplayShopBusyPopup);
    SerializedPriceEntry.needShopResultPopup -= new System.Action<Valbezo.PrivateShopInternalFacade.EPurchaseResult>(DisplayShopResultPopup);
  }

  /// <summary>
  /// Looks up keyLoc and passes the localised string as the only argument to the floating text
  /// prefab, which is placed under the AnchorCenter found below the main UI camera.
  /// </summary>
  private static void DisplayFloatingText(string keyLoc)
  {
    if (_instance != null)
    {
      if (_instance._floatingTextPrefab != null)
      {
        NotificationsManager.AskForFloatingText(_instance._floatingTextPrefab, UICamera.mainCamera.GetComponentInChildren<AnchorCenter>().transform, new object[] { ValbezoLocManager.GetLocalisation(keyLoc) });
      }
      else
      {

        ValbezoDebug.LogError("[CoinsPopupManager] Cannot display null floating text.");
      }
    }
    else
    {

      ValbezoDebug.LogError("[CoinsPopupManager] Cannot display floating text since the manager is not yet instantiated.");
    }
  }

  /// <summary>
  /// Used for the non-premium coins popup, which is shown on the same AnchorCenter with no extra
  /// arguments.
  /// </summary>
  private static void DisplayPopup(AbstractValbezoPopup popup)
  {
    if (popup != null)
    {
      NotificationsManager.AskForPopup(popup, UICamera.mainCamera.GetComponentInChildren<AnchorCenter>().transform, null, true);
    }
    else
    {

      ValbezoDebug.LogError("[CoinsPopupManager] Cannot display null popup.");
    }
  }

  /// <summary>
  /// Overload for callers that have no price context.
  /// </summary>
  public static void DisplayCoinsPopup()
  {
    DisplayCoinsPopup(0, 0);
  }


  /// <summary>
  /// Both arguments are ignored; the no-argument overload passes 0 and 0.
  /// </summary>
  public static void DisplayCoinsPopup(int itemPrice, int differenceWithCurrentMoney)
  {
    if (_instance != null)
    {
      // Differentiate free and normal version
      if (BuildConfigVariables.Instance != null && BuildConfigVariables.Instance.GetVariable("valbezo.application.type") == "premium")
      {
        if ((_instance._premiumCoinsPopup != null) && (!_displayingPremiumCoinsPopup))
        {
          _displayingPremiumCoinsPopup = true;
          // The trailing lambda resets the guard, which is what lets the next premium request
          // through.
          NotificationsManager.AskForPopup(_instance._premiumCoinsPopup, UICamera.mainCamera.GetComponentInChildren<AnchorCenter>().transform, null, true, () => { _displayingPremiumCoinsPopup = false; });
        }
        else
        {
          ValbezoDebug.Log("[CoinsPopupManager] Already in popup coins.");
        }
      }
      else
      {
        DisplayPopup(_instance._coinsPopup);
      }
    }
    else
    {

      ValbezoDebug.LogError("[CoinsPopupManager] Cannot display popup since the manager is not yet instantiated.");
    }
  }


  public static void DisplayShopBusyPopup()
  {
    DisplayFloatingText(_instance._shopBusyKeyLoc);
  }

  public static void DisplayShopNoShopPopup()
  {
    DisplayFloatingText(_instance._shopNoShopKeyLoc);
  }


  /// <summary>
  /// Success and Restored share the success text, and None and FAILED share the error text; any
  /// other result shows nothing.
  /// </summary>
  public static void DisplayShopResultPopup(Valbezo.PrivateShopInternalFacade.EPurchaseResult ePurchaseResult)
  {
    switch (ePurchaseResult)
    {
      case PrivateShopInternalFacade.EPurchaseResult.Success:
      case PrivateShopInternalFacade.EPurchaseResult.Restored:
        DisplayFloatingText(_instance._shopSuccessKeyLoc);
        break;
      case PrivateShopInternalFacade.EPurchaseResult.Cancelled:
        DisplayFloatingText(_instance._shopCancelKeyLoc);
        break;
      case PrivateShopInternalFacade.EPurchaseResult.None:
      case PrivateShopInternalFacade.EPurchaseResult.FAILED:
        DisplayFloatingText(_instance._shopErrorKeyLoc);
        break;
    }
  }

  public static void DisplayHasWatchVideo(int amount)
  {
    if (_instance != null)
    {
      if (_instance._floatingTextPrefab != null)
      {
        // An empty key aborts with an error before any lookup or display happens.
        if (_instance._HasWatchVideoKeyLoc == string.Empty)
        {
          ValbezoDebug.LogError("[CoinsPopupManager] _HasWatchVideoKeyLoc undefined ! ");
          return;
        }

        string locText = ValbezoLocManager.GetLocalisation(_instance._HasWatchVideoKeyLoc);
        // For example, amount 50 turns "@Number@ coins" into "50 coins"; a text without the
        // placeholder is shown unchanged.
        locText = locText.Replace("@Number@", amount.ToString());

        NotificationsManager.AskForFloatingText(_instance._floatingTextPrefab, UICamera.mainCamera.GetComponentInChildren<AnchorCenter>().transform, new object[] { locText });
      }
      else
      {

        ValbezoDebug.LogError("[CoinsPopupManager] Cannot display null floating text.");
      }
    }
    else
    {

      ValbezoDebug.LogError("[CoinsPopupManager] Cannot display floating text since the manager is not yet instantiated.");
    }
  }

}
