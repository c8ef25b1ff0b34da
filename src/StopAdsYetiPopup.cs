using UnityEngine;

/// <summary>
/// A popup that does no setup when shown; the back action and the exit button both close it through
/// OnFinish.
/// </summary>
public class StopAdsYetiPopup : AbstractValbezoPopup 
{
	#region MonoBehaviors and IValbezoPopupMethods Methods
	public override void ShowPopup(params object[] args)
	{
		
	}

    #region back
    public override void OnBackActionCalled()
    {
        ExitPopup();
    }
    #endregion

    #region button actions
    public void ExitPopup()
	{
		OnFinish();
	}
	#endregion
	#endregion
}
