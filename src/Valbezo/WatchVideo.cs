/*
 * Runs a free-coins button that shows a rewarded ad or offer wall and credits the coins it
 * reports. On the first click a tutorial popup may come first, with its confirm hooked to
 * OnTutoOkClick, which marks the tutorial as seen and starts the ad. After a successful ad,
 * CallbackToCheckCoins asks for the reward list. CallbackToSaveCoins then gives each positive
 * amount as money, updates running totals and analytics, saves, and marks the rewards spent only
 * after a successful save. OnEnable hides a linked object when no free-coins reward is available
 * or the menu is not active.
 */
namespace Valbezo
{
    using System.Collections.Generic;
    using Valbezo.Game;
    using UnityEngine;

    public class WatchVideo : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Selects the offer wall instead of a rewarded video for every ad this button starts.
        /// </summary>
        [SerializeField]
        bool _offerWall;

        //to fill only if the popup tutorial for the first watch should appear
        [SerializeField]
        private AbstractValbezoPopup _tutoFree;

        [SerializeField]
        private GameObject _toBeSetInactiveIfNoFreeCoins;

        #endregion

        #region Methods

        private void OnWatchVideoClick()
        {
            bool hasAlreadyWatchTutoFreeCoins;

            // The tutorial is due when the flag is missing or false.
            if (!UserSettings.Instance.GetStoredValue(EEnvDict.Game, "HasAlreadyWatchFreeCoinsTuto", out hasAlreadyWatchTutoFreeCoins) || !hasAlreadyWatchTutoFreeCoins)
            {
                if (_tutoFree != null)
                {
                    // The arguments are the title and description keys, this object's full name
                    // and the name of its OnTutoOkClick method.
                    object[] _infos = { "FreeCoinsTuto_Title", "FreeCoinsTuto_Desc", gameObject.GetFullName(), "OnTutoOkClick" };

                    NotificationsManager.AskForPopup(_tutoFree, _infos, true);
                }
                else
                {
                    // Without a tutorial popup the flag is set anyway, so this branch runs only
                    // once, and the ad starts straight away.
                    UserSettings.Instance.SetStoredValue(EEnvDict.Game, "HasAlreadyWatchFreeCoinsTuto", true);
                    ValbezoDebug.LogError("[WatchVideo] It's the first time user clicks the free button but _tutoFree is null");
                    // nexgen checking for reward availability
                    if (_offerWall)
                    {
                        Ads.Instance.ShowRewardedAds(ERewardedAdsType.Offerwall, true, CallbackToCheckCoins);
                    }
                    else
                    {
                        Ads.Instance.ShowRewardedAds(ERewardedAdsType.RewardedVideo, true, CallbackToCheckCoins);
                    }
                }
            }
            else
            {
                // nexgen checking for reward availability
                if (_offerWall)
                {
                    Ads.Instance.ShowRewardedAds(ERewardedAdsType.Offerwall, true, CallbackToCheckCoins);
                }
                else
                {
                    Ads.Instance.ShowRewardedAds(ERewardedAdsType.RewardedVideo, true, CallbackToCheckCoins);
                }
            }
        }

        void OnEnable()
        {
            // Both an available free-coins reward and an active menu are needed; this method only
            // ever deactivates the object and never reactivates it.
            bool available = Ads.Instance.IsRewardedAdsAvailable(ERewardedAdsType.E_TYPE_WEBVIDEO_FREECOINS) && MenuYeti.Instance.InMenu;

            if ((_toBeSetInactiveIfNoFreeCoins != null) && (!available))
            {
                _toBeSetInactiveIfNoFreeCoins.SetActive(false);
            }
        }

        private void OnTutoOkClick()
        {
            UserSettings.Instance.SetStoredValue(EEnvDict.Game, "HasAlreadyWatchFreeCoinsTuto", true);

            // nexgen checking for reward availability
            if (_offerWall)
            {
                Ads.Instance.ShowRewardedAds(ERewardedAdsType.Offerwall, true, CallbackToCheckCoins);
            }
            else
            {
                Ads.Instance.ShowRewardedAds(ERewardedAdsType.RewardedVideo, true, CallbackToCheckCoins);
            }
        }

        //next gen callback to check if ads have worked. if yes, we check for available coins
        void CallbackToCheckCoins(bool result)
        {
            // A false result ends the flow without any coin check.
            if (result)
            {
                Ads.Instance.CheckRewardedCoinsOnAds(ERewardedAdsType.E_TYPE_WEBVIDEO_FREECOINS, CallbackToSaveCoins);
            }
        }

        public static void CallbackToSaveCoins(List<OfferData> list)
        {
            foreach (OfferData data in list)
            {
                // Entries with a zero or negative amount give nothing and are not counted, but
                // their error text is still logged.
                if (data.Amount > 0)
                {
                    Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give(data.Amount);

                    int totalFreeTransactions;
                    int totalFreeCoins;

                    // Missing totals start from zero. For example, 3 earlier transactions worth
                    // 150 coins plus a 50-coin reward store 4 and 200.
                    if (!UserSettings.Instance.GetStoredValue(EEnvDict.Game, "totalNumberOfFreeTransactions", out totalFreeTransactions))
                    {
                        totalFreeTransactions = 0;
                    }
                    if (!UserSettings.Instance.GetStoredValue(EEnvDict.Game, "totalNumberOfCoinsEarnedInFreeTransactions", out totalFreeCoins))
                    {
                        totalFreeCoins = 0;
                    }

                    totalFreeTransactions++;
                    totalFreeCoins += data.Amount;

                    UserSettings.Instance.SetStoredValue(EEnvDict.Game, "totalNumberOfFreeTransactions", totalFreeTransactions);
                    UserSettings.Instance.SetStoredValue(EEnvDict.Game, "totalNumberOfCoinsEarnedInFreeTransactions", totalFreeCoins);

                    var infos = new Dictionary<string, string>();
                    infos.Add("CoinsEarned", data.Amount.ToString());
                    // Gameplay fields are merged in before the running totals are added to the
                    // same dictionary.
                    AnalitycsObserver.AddGameplayInfos(ref infos);

                    infos.Add("TotalNumberOfFreeTransactions", totalFreeTransactions.ToString());
                    infos.Add("TotalNumberOfCoinsEarnedInFreeTransactions", totalFreeCoins.ToString());

                    Analytics.instance.LogEvent("iapFreeCoinOfferPurchase", infos);

                    CoinsPopupManager.DisplayHasWatchVideo(data.Amount);

                }

                if (data.ErrorString.Length > 0)
                {
                    ValbezoDebug.Log("AdsOfferwall: error = " + data.ErrorString);
                }
            }

            // SpendRewardCoins runs only when the settings save returns NoError; any other result
            // skips it.
            ESaveValbezoError error = UserSettings.Instance.Synchronize();

            if (error == ESaveValbezoError.NoError)
            {
                Ads.Instance.SpendRewardCoins(list);
            }
        }
        #endregion
    }
}
