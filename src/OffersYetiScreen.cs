// The offers screen: opened from the main menu or the shop, which set SourcePanel to come back to.
using UnityEngine;

public class OffersYetiScreen : MonoBehaviour
{
	private UIPanel _sourcePanel;

	public UIPanel SourcePanel
	{
		get { return _sourcePanel; }
		set { _sourcePanel = value; }
	}

	public void OnBack()
	{
		NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), _sourcePanel, ETransitionType.ETT_ANIM_PANEL_NEXT_MIDDLE);
	}
}
