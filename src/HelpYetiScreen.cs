using UnityEngine;

/// <summary>
/// Help GUI.
/// </summary>
public class HelpYetiScreen : MonoBehaviour
{
	/// Options main panel.
	[SerializeField]
	private UIPanel _optionsPanel;

	/// Help main panel.
	[SerializeField]
	private UIPanel _panelHelp;

	public void Back()
	{
		NavigationManager.LaunchSwitchStatic(_panelHelp,_optionsPanel,ETransitionType.ETT_ANIM_PANEL_NEXT_MIDDLE);
	}

	/// <summary>
	/// Runs on the panel switch so input-dependent elements refresh each time help is shown.
	/// </summary>
	private void onSwitchMiddle()
	{
		foreach(InputDependantElement idElem in GetComponentsInChildren<InputDependantElement>())
		{
			idElem.Init();
		}
	}
}
