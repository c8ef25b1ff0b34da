// The tutorial popups' script (TutoManager.DisplayPopup): a tip that pauses the game while shown; OK closes it and
// calls the level's TutoManager back.
using UnityEngine;

public class TutoYetiPopup : AbstractValbezoPopup
{
	[SerializeField]
	private UISprite _sprite;
	[SerializeField]
	private UILabelValbezo _title;
	[SerializeField]
	private UILabelValbezo _desc;

	private bool _wasPausedBeforeShowPopup;

	/// <summary>
	/// args: sprite name, title key, description key (StaticGameData.PopupTuto); without them the popup keeps its own.
	/// </summary>
	public override void ShowPopup(params object[] args)
	{
		if (args != null && args.Length == 3)
		{
			_sprite.spriteName = args[0] as string;
			_title.KeyLoc = args[1] as string;
			_desc.KeyLoc = args[2] as string;
		}
		_wasPausedBeforeShowPopup = InGameScene.IsInGame && InGameScene.Paused;
		if (InGameScene.IsInGame)
		{
			InGameScene.Pause();
		}
	}

	private void OnClickOK()
	{
		if (InGameScene.IsInGame && !_wasPausedBeforeShowPopup)
		{
			InGameScene.Resume();
		}
		OnFinish();
		if (TutoManager.Instance != null)
		{
			TutoManager.Instance.PopupHasDisapeared();
		}
	}

	public override void OnBackActionCalled()
	{
		OnClickOK();
	}
}
