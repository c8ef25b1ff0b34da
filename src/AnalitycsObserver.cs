/*
 * Turns shop purchase completions into analytics events. Awake subscribes one handler to every
 * shop entry. Each completion is sorted into one of three cases: an in-app purchase, a shop item
 * whose name starts with "Mission", or any other content item. It is then logged under a name
 * built from the entry name, with player level and mission set added by AddGameplayInfos. A
 * persisted count of in-app purchases marks the first one and is reported as a running total.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Valbezo;

public class AnalitycsObserver : MonoBehaviour {
    /// <summary>
    /// Stored in local user settings, so it persists across sessions. Reads as 0 when the key has
    /// never been stored, and ++ on it does a read followed by a write-through.
    /// </summary>
    private int NumberOfIAPBought {
        get {
            int numberOfIAPBought;
            bool keyFound = Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_LOCAL, "numberOfIapBought", out numberOfIAPBought);
            return keyFound ? numberOfIAPBought : 0;
        }
        set {
            Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_LOCAL, "numberOfIapBought", value);
        }
    }

    void Awake() {
        foreach (string inAppName in Shop.Instance.ShopEntryNames) {
            Shop.Instance.GetShopEntry(inAppName).PurchaseCompleted += ShopEntryPurchaseCompleted;
        }
    }

    void ShopEntryPurchaseCompleted(string inAppName, PrivateShopInternalFacade.EPurchaseResult result) {
        ShopEntry shopEntry = Shop.Instance.GetShopEntry(inAppName);
        Dictionary<string, string> eventParam = new Dictionary<string, string>();

        string eventName;
        if (shopEntry.IsShopInApp) {
            // A stored count of 0 marks the first in-app purchase. The main event gets the
            // FirstPurchase flag, and a separate iapUniquePayingUser event is logged before the
            // counter changes.
            if (NumberOfIAPBought == 0) {
                eventParam.Add("FirstPurchase", "true");
                Dictionary<string, string> uniquePayingUserEventParam = new Dictionary<string, string>();
                AddGameplayInfos(ref uniquePayingUserEventParam);
                uniquePayingUserEventParam.Add("NameOfIAPBought", shopEntry.Name);
                Analytics.instance.LogEvent("iapUniquePayingUser", uniquePayingUserEventParam);
            }

            eventName = "iapPurchase" + shopEntry.Name;
            // Incremented before iapPurchaseAny is built, so the reported total includes this
            // purchase: the first one reports "1".
            ++NumberOfIAPBought;
            Dictionary<string, string> purchaseAnyEventParam = new Dictionary<string, string>();
            AddGameplayInfos(ref purchaseAnyEventParam);
            purchaseAnyEventParam.Add("TotalNumberOfIAPPurchases", NumberOfIAPBought.ToString());
            Analytics.instance.LogEvent("iapPurchaseAny", purchaseAnyEventParam);
        } else if (shopEntry.IsShopItem && shopEntry.Name.StartsWith("Mission")) {
            eventParam.Add("MissionIndex", ((int)MissionsManager.IndexFromShopItemName(shopEntry.Name)).ToString());
            eventName = "contentItemPurchaseMissionSet" + MissionsManager.MissionSetFromShopItemName(shopEntry.Name);
        } else {
            eventName = "contentItemPurchase" + shopEntry.Name;
        }

        // Runs after every branch, so these keys are added last. The IAP branch can log up to
        // three events in order: iapUniquePayingUser, iapPurchaseAny, then iapPurchase plus the
        // entry name.
        AddGameplayInfos(ref eventParam);
        Analytics.instance.LogEvent(eventName, eventParam);
    }

    /// <summary>
    /// Uses Dictionary.Add, so the dictionary must not already hold PlayerLevel or
    /// CurrentMissionSet; a second call on the same dictionary throws ArgumentException. The
    /// mission set is reported 1-based: index 0 gives "1".
    /// </summary>
    public static void AddGameplayInfos(ref Dictionary<string, string> dict) {
        dict.Add("PlayerLevel", ScoreManager.GetCurrentLevel().ToString());
        dict.Add("CurrentMissionSet", (MissionsManager.CurrentMissionSetIndex + 1).ToString());
    }



}
