/*
 * Rating prompt. Yes closes the popup, starts the app-rating flow and stores RateDone as true in
 * the Game settings. No and back only close it.
 */
using UnityEngine;
using Valbezo.Game;

namespace Valbezo
{
    public class RaterPopupBFF : AbstractValbezoPopup
    {
        private void OnClickNo()
        {
            OnFinish();
        }

        private void OnClickYes()
        {
            OnFinish();
            Valbezo.RateThisApp.Instance.LaunchRateThisApp();
            UserSettings.Instance.SetStoredValue(EEnvDict.Game, "RateDone", true);
        }

        public override void ShowPopup(params object[] args)
        {
        }

        public override void OnBackActionCalled()
        {
            OnClickNo();
        }
    }
}
