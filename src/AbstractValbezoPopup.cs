// Base of the studio's popups: NotificationsManager shows them and sends them the back key; OnFinish closes them.
using UnityEngine;

public abstract class AbstractValbezoPopup : MonoBehaviour
{
	/// <summary>
	/// Runs once the popup is active on screen, with the arguments given to AskForPopup.
	/// </summary>
	public virtual void ShowPopup(params object[] args)
	{
	}

	public virtual void OnBackActionCalled()
	{
		OnFinish();
	}

	/// <summary>
	/// Deactivates the popup (or destroys the copy NotificationsManager made of it), calls its
	/// dismissal callback and lets the next waiting popup show.
	/// </summary>
	protected void OnFinish()
	{
		NotificationsManager.PopupHasFinished(this);
	}
}
