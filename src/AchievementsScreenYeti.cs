/*
 * Builds a scrollable grid of achievement entries when the screen switches in, and removes them
 * when it switches out. onSwitchMiddle fills the grid, and onSwitchFinishExit destroys every
 * AchievementItem under this object, so each visit starts from an empty grid.
 */
using UnityEngine;

public class AchievementsScreenYeti : MonoBehaviour {
	
    [SerializeField] private UIGrid _gridPannel;
    [SerializeField] private UIPanel _profilPanel;
	
    [SerializeField] private AchievementItem _achievementItemPrefab;

	private void onSwitchFinishExit()
	{
        AchievementItem[] achievementItems = GetComponentsInChildren<AchievementItem>();
        foreach (AchievementItem achievementItem in achievementItems)
        {
            Destroy(achievementItem.gameObject);
        }

	}
	private void onSwitchMiddle()
	{
        if (_gridPannel == null || _achievementItemPrefab == null)
        {
            ValbezoDebug.LogError("[PromoMenuScreen] You should fill the inspector correctly.");
            return;
        }

		// Creates twelve entries and passes indices 1 through 12 to Init.
		for(int i = 1; i <= 12; ++i)
		{
			AchievementItem item = null;
			item = NGUITools.AddChild(_gridPannel.gameObject, _achievementItemPrefab.gameObject).GetComponent<AchievementItem>();
			item.transform.localPosition = new Vector3(0, 0, 0);
			item.transform.localScale = Vector3.one;
			item.Init(i);
		}
        UIDraggablePanel draggablePanel = GetComponentInChildren<UIDraggablePanel>();

        // Each new entry's drag contents are pointed at the one draggable panel, so dragging any
        // entry scrolls the list; Reposition then lays the children out in the grid.
        UIDragPanelContents[] contents = GetComponentsInChildren<UIDragPanelContents>();
        foreach (UIDragPanelContents content in contents)
        {
            content.draggablePanel = draggablePanel;
        }
		_gridPannel.Reposition ();

	}
    public void OnBack()
    {
        NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), _profilPanel, ETransitionType.E_NONE);
    }

}
