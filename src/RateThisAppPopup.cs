/*
 * Popup asking the user to rate the app; No and back only close it, while Yes also launches rating
 * and records acceptance in user preferences.
 */
using UnityEngine;


public class RateThisAppPopup : AbstractValbezoPopup
{
	private void OnClickNo()
	{
		OnFinish();
	}

	private void OnClickYes()
	{
		OnFinish();
		Valbezo.RateThisApp.Instance.LaunchRateThisApp();
		Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_ENV_USER_PREFERENCES, "AcceptedRateThisApp", true);
	}

	public override void ShowPopup(object[] args)
	{
	}

	public override void OnBackActionCalled()
	{
		OnClickNo();
	}
}
