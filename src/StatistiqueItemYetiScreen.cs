/*
 * Builds and tears down the profile statistics list and routes the achievements and leaderboard
 * buttons. onSwitchMiddle removes the achievement and leaderboard buttons and creates one
 * StatistiqueItem under the grid for each key in StaticGameData.Statistiques. It then attaches
 * every drag-contents component to the draggable panel and lays out the grid. onSwitchFinishExit
 * destroys the tracked rows and empties the list. OnAchievements and OnLeaderboard open the
 * platform's own UI when it exists and otherwise switch from the profile panel to the matching
 * in-game panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatistiqueItemYetiScreen : MonoBehaviour 
{
	/// <summary>
	/// When false, the grid is moved to a fixed position once layout is done.
	/// </summary>
	[SerializeField] private bool _hasAchievementsAndLeaderboard;
	
	[SerializeField] private UIGrid _gridPannel;
	[SerializeField] private GameObject _statsItemPrefab;
	[SerializeField] private UIPanel _profilPanel;
	
	[SerializeField] private UIPanel _achievementsPanel;
	[SerializeField] private GameObject _achievementsBtn;
	
	[SerializeField] private GameObject _leaderboardsBtn;
	[SerializeField] private UIPanel _leaderboardsPanel;


	/// <summary>
	/// Holds the rows built by onSwitchMiddle so that onSwitchFinishExit can destroy them.
	/// </summary>
	private List<StatistiqueItem> statsItem = new List<StatistiqueItem>();

	private void onSwitchFinishExit()
	{
		foreach (StatistiqueItem item in statsItem) 
		{
			// Skips entries whose objects Unity has already destroyed, so Destroy is never called
			// on them.
			if(item != null && item.gameObject != null)
			{
				Destroy(item.gameObject);
			}
		}
		
		statsItem.Clear();
	}
	
	private void TmpDestroyAchievementLeaderboard()
	{
		if(_achievementsBtn != null && _achievementsBtn.gameObject != null)
		{
			Destroy(_achievementsBtn.gameObject);
		}
		if(_leaderboardsBtn != null && _leaderboardsBtn.gameObject != null)
		{
			Destroy(_leaderboardsBtn.gameObject);
		}
	}
	
	private void onSwitchMiddle()
	{
		TmpDestroyAchievementLeaderboard();

		statsItem = new List<StatistiqueItem>();

		// Without both references, the method returns before building any row, and the list stays
		// empty.
		if(_gridPannel == null || _statsItemPrefab == null)
		{
			ValbezoDebug.LogError("[Stats] You should fill the inspector correctly.");
			return;
		}

		foreach (var statKey in StaticGameData.Statistiques) 
		{
			StatistiqueItem item = null;
			
			item = NGUITools.AddChild(_gridPannel.gameObject, _statsItemPrefab.gameObject).GetComponent<StatistiqueItem>();
			
			// Resets the offset and scale on each new child so that the grid's Reposition alone
			// decides where the row sits.
			item.transform.localPosition = new Vector3(0,0,0);
			item.transform.localScale = Vector3.one;
			
			item.Init(statKey);
			
			statsItem.Add(item);
		}
		
		// This must run after the rows are added, so that GetComponentsInChildren also finds their
		// drag-contents components and dragging a row scrolls the panel.
		UIDraggablePanel draggablePanel = GetComponentInChildren<UIDraggablePanel>();
		foreach(UIDragPanelContents dragContent in GetComponentsInChildren<UIDragPanelContents>())
		{
			dragContent.draggablePanel = draggablePanel;
		}
		
		// Lays out the grid only after every row exists, so one pass positions them all.
		_gridPannel.Reposition();

		if(!_hasAchievementsAndLeaderboard)
		{
			// This moves the grid itself, not its rows, and comes after Reposition, so the row
			// layout is kept.
			_gridPannel.transform.localPosition = new Vector3 (-260, 480, -1);
		}
	}
	
	public void OnAchievements()
	{	
		if(Valbezo.UserGameCenter.Instance.HasExternalSystemUI(Valbezo.EUserGameCenterSytemUI.E_USER_GAME_CENTER_SYSTEM_UI_ACHIEVEMENTS) == true )
        {
            Valbezo.UserGameCenter.Instance.ShowAchievementsUI();
        }
        else
        {
			NavigationManager.LaunchSwitchStatic(_profilPanel, _achievementsPanel);
        }
	}
	
	public void OnLeaderboard()
	{
		if(Valbezo.UserGameCenter.Instance.HasExternalSystemUI(Valbezo.EUserGameCenterSytemUI.E_USER_GAME_CENTER_SYSTEM_UI_LEADERBOARDS) == true )
        {
			Valbezo.UserGameCenter.Instance.ShowAllLeaderboardsUI();
		}
		else
		{
			NavigationManager.LaunchSwitchStatic(_profilPanel, _leaderboardsPanel);
		}

	}
}
