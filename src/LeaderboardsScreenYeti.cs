/*
 * Fills a scrolling grid with leaderboard rows from the game centre, one page of iSize rows at a
 * time. onSwitchMiddle sets the title and rebuilds the grid: it clears old rows, adds a loading
 * row, and requests up to iSize pages in a row. Each answer creates rows at fixed 100-unit steps
 * and moves the loading row below the last one. Update asks for another page once the panel is
 * scrolled past half its content height and no request is pending. A nextPageToLoad of -1 stops
 * all loading.
 */
using UnityEngine;
using System;

using Valbezo;

using System.Security.Cryptography;

public class LeaderboardsScreenYeti : MonoBehaviour
{

	[SerializeField]
	private GameObject _LeaderboardsMenuPrefab;
	[SerializeField]
	private UIPanel _profilPanel;
	[SerializeField]
	private GameObject _SlidingPanel;
	[SerializeField]
	private UILabel _Title;
	[SerializeField]
	private UIGrid _UIGrid;
	
	private GameObject _loading;
	
	private ELeaderboardsYeti _difficulty;
	private int nextPageToLoad = 1;
	/// <summary>
	/// Rows per page, and also the cap on pages that UpdateDatas requests at once.
	/// </summary>
	private int iSize;
	// Page requests sent and not yet answered; Update asks for no more while one is pending.
	private int _pendingPages = 0;
	
	public LeaderboardsScreenYeti()
	{
		iSize = 10;
	}

	private void UpdateDatas()
	{
		// First: destroy all existing leaderboards items
		for (int i = _UIGrid.transform.GetChildCount() - 1; i >= 0; --i)
		{
			GameObject go = _UIGrid.transform.GetChild(i).gameObject;
			NGUITools.Destroy(go);
		}
		
		// Create the first leaderboard item, aka loading
		_loading = CreateLeaderboardItem(new Vector3(0,0,0), "Loading...", string.Empty, string.Empty);
		_loading.name = "loadingItem";
		// Reset to 0 so that the first increment in the loop asks for page 1.
		nextPageToLoad = 0;
		
		// Stops early when LoadMoreDatas sets -1; with an uninitialised game centre, only the
		// first call is made.
		for (int i = 0; i < iSize && nextPageToLoad != -1; ++i)
		{
			nextPageToLoad++;
			LoadMoreDatas();
		}
	}
	
	GameObject CreateLeaderboardItem(Vector3 position, string username, string rank, string rating)
	{
		// Create the leaderboard item
		GameObject leaderboardItem = (GameObject)Instantiate(_LeaderboardsMenuPrefab, _UIGrid.transform.position, Quaternion.identity);
		leaderboardItem.transform.parent = _UIGrid.transform;
		leaderboardItem.transform.localPosition = position;
		leaderboardItem.transform.localScale = Vector3.one;
		leaderboardItem.SetActive(true);
		
		// Setup all its labels
		UILabel[] labelsComponents = leaderboardItem.GetComponentsInChildren<UILabel>();
		foreach(UILabel label in labelsComponents)
		{
			label.GetComponent<UILabelValbezo>().KeyLoc = string.Empty;
			if (label.cachedTransform.name.Equals("Label_Gamer"))
			{
				label.text = username;
			}
			else if (label.cachedTransform.name.Equals("Label_Rank"))
			{
				label.text = rank;
			}
			else if (label.cachedTransform.name.Equals("Label_Score"))
			{
				label.text = rating;
			}
			else
			{
				ValbezoDebug.Log("[LeaderboardsScreen]No such label in LeaderboardItem: " + label.cachedTransform.name);
			}
		}
		
		return leaderboardItem;
	}
	
	void ShowLoading(bool visible)
	{
		_loading.SetActive(visible);
		// Hiding also moves the loading row far off to x -10000, keeping its y.
		_loading.transform.localPosition = new Vector3(visible ? 0 : -10000, _loading.transform.localPosition.y, 0);
	}
	
	private void LoadMoreDatas()
	{
		if (!UserGameCenter.Instance.IsInitialized())
		{
			nextPageToLoad = -1;
			return;
		}
		ShowLoading(true);
		// The page number is captured so the callback reads the rows of the page it asked for,
		// even after nextPageToLoad moves on.
		int page = nextPageToLoad;
		_pendingPages++;
		UserGameCenter.Instance.ReadRankingPage
		((int)_difficulty, ERankingPopulationFilter.E_NONE, iSize, page, 
		 delegate(EUserGameCenterResult result)
		{
			_pendingPages--;
			ValbezoDebug.Log("[LeaderboardsScreen] Tried to load page " + page +": " + result);
			if (result == EUserGameCenterResult.E_USER_GAME_CENTER_RESULT_OK)
			{
				for (int i = 0; i < iSize; ++i)
				{
					// Ranks are 1-based: page 2 with iSize 10 reads ranks 11 to 20, and rank 11 is
					// placed at y -1000.
					RankingRow? rr = UserGameCenter.Instance.GetRankingAt((page - 1) * iSize + i + 1);
					if (rr != null)
					{
						RankingRow row = (RankingRow)rr;
						CreateLeaderboardItem(new Vector3(0, -((page - 1) * iSize + i) * 100, 0), row.username, row.rank.ToString(), row.rating);
					}
				}
				// The child count includes the loading row itself, hence the -1: one loading row
				// plus 10 rows gives 11 children, so the loading row goes to y -1000, just below
				// the last row at -900.
				_loading.transform.localPosition = new Vector3(0, -(_UIGrid.transform.GetChildCount() - 1) * 100, 0);
			}
			else
			{
				// Any failed answer ends loading for this screen until the next rebuild.
				nextPageToLoad = -1;
			}
			ShowLoading(false);
		});
	}
	
	private void onSwitchMiddle()
	{
		_Title.GetComponent<UILabelValbezo>().KeyLoc = "ProfileMenu_Title";
		UpdateDatas();
	}
	
	private void Update()
	{
		if (nextPageToLoad != -1 && _pendingPages == 0)
		{
			// Do some maths to calculate the current position of the panel divided by its height
			UIDraggablePanel drag = _SlidingPanel.GetComponent<UIDraggablePanel>();
			// Ratio of the panel's scroll offset to its content height; an empty content height
			// counts as 1. An offset of 600 over a height of 1000 gives 0.6, so the next page
			// loads.
			double posPanelDraggablePercentage = drag.bounds.size.y != 0 ? _SlidingPanel.transform.localPosition.y / drag.bounds.size.y : 1;
			
			// When the calc is at 50% or more, launch the loading of the next page!
			if (posPanelDraggablePercentage > 0.5)
			{
				// Loading new datas!
				ValbezoDebug.Log("[LeaderboardsScreen]Loading new scores..." + posPanelDraggablePercentage);
				nextPageToLoad++;
				LoadMoreDatas();
			}
		}
	}
	
	public void OnBack()
	{
		NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), _profilPanel, ETransitionType.ETT_ANIM_PANEL_NEXT_MIDDLE);
	}
}
