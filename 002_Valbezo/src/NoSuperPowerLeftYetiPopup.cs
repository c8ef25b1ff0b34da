// In-game popup offering to buy a super power the player has none of (InGameYetiScreen.OnTriangle / OnSneeze).
using UnityEngine;

public class NoSuperPowerLeftYetiPopup : AbstractValbezoPopup
{
	[SerializeField]
	private UILabel _title;

	/// <summary>
	/// args[0] is the power's shop entry name ("Triangle" or "Sneeze"); the price entry below buys
	/// it, and InGameYetiScreen launches it once bought.
	/// </summary>
	public override void ShowPopup(params object[] args)
	{
		string shopEntry = args[0] as string;
		_title.GetComponent<UILabelValbezo>().KeyLoc = shopEntry + "_Title";
		GetComponentInChildren<SerializedPriceEntry>().ShopEntryName = shopEntry;
	}

	public override void OnBackActionCalled()
	{
		ExitPopup();
	}

	/// <summary>
	/// InGameYetiScreen paused the game before asking for this popup; closing it resumes.
	/// </summary>
	public void ExitPopup()
	{
		OnFinish();
		InGameScene.Paused = false;
	}
}
