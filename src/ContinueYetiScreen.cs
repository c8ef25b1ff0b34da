/*
 * Defeat screen that offers to spend continues before a countdown runs out. onSwitchMiddle resets
 * the flags, subscribes to the timer-end event, starts the timer and shows the owned and needed
 * counts, and Update drives the fill sprite from the timer ratio. OnContinue either spends
 * continues directly or stops the timer and opens the purchase popup. The timer ending, or
 * OnSurrender, leads to Surrender, which shows the result screen.
 */
using UnityEngine;
using Valbezo;

public class ContinueYetiScreen : MonoBehaviour 
{
	[SerializeField]
	private UIPanel _inGamePanel;
	[SerializeField]
	private UIPanel _menuDefeatPanel;
	[SerializeField]
	private UIPanel _resultScreen;
	
	[SerializeField]
	private AbstractValbezoPopup _moreCoinsPopup;
	[SerializeField]
	private AbstractValbezoPopup _buyContinuesPopup;
	
	[SerializeField]
	private UIFilledSprite _filledSprite;
	private GameItem _continueItem;
	
	/// <summary>
	/// _continueHasBeenUsed keeps Surrender from going to the menu after a continue; _hasSurrended
	/// tells onSwitchStartExit the event is already unsubscribed.
	/// </summary>
	private bool _continueHasBeenUsed = false;
	private bool _hasSurrended = false;
	private int _nbContinueNeeded = 0;

	private void onSwitchMiddle()
	{
		_hasSurrended = false;
		_continueHasBeenUsed = false;
		
		WaveManager.RescueTeamHasFinishedEvent += TimerContinueHasFinishedEvent;
		WaveManager.Instance.LaunchTimerContinue();
		
		_continueItem = Shop.Instance.GetGameItem("Continue");
		CountContinues();
		
		_filledSprite.fillAmount = 0.0f;
	}
	
	private void Update()
	{
		// The ratio is clamped to 0..1 so the fill amount stays in range.
		_filledSprite.fillAmount = Mathf.Clamp01(WaveManager.Instance.RescueTeamTimerRatio);
	}
	
	private void TimerContinueHasFinishedEvent(bool _victory, WaveManager.MissionDescription _currentMission)
	{
		Surrender();
	}
	
	private void OnSurrender()
	{
		WaveManager.Instance.SurrenderMission();
		Surrender();
	}

	private void Surrender()
	{
		if(!_continueHasBeenUsed)
		{
			MenuYeti.Instance.GoToMenu();
		}
		_hasSurrended = true;
		WaveManager.RescueTeamHasFinishedEvent-=TimerContinueHasFinishedEvent;
		NavigationManager.LaunchSwitchStatic(_menuDefeatPanel, _resultScreen, ETransitionType.E_LAYER);
	}

	public void GetMoreCoins()
	{
		NotificationsManager.AskForPopup(_moreCoinsPopup);
	}
	
	private void onSwitchStartExit()
	{
		if(!_hasSurrended)
		{
			WaveManager.RescueTeamHasFinishedEvent-=TimerContinueHasFinishedEvent;
		}
	}
	
	private void CountContinues()
	{
		UILabel[] labels = GetComponentsInChildren<UILabel>();
		for(int i = 0; i < labels.Length; ++i)
		{
			if(labels[i].name.Equals("Label_NbContinues"))
			{
				labels[i].text = ValbezoLocManager.GetLocalisation("ContinueMenu_TotalOwned").Replace("@Number@", _continueItem.OwnedCount.ToString());
			}
			else
			if(labels[i].name.Equals("Label_NbContinuesNeed"))
			{
				// The needed count is stored only while filling this label, and OnContinue
				// compares against it.
				_nbContinueNeeded = WaveManager.Instance.NbContinueshasNeeded;
				labels[i].text = ValbezoLocManager.GetLocalisation("ContinueMenu_NeededToContinue").Replace("@Number@", _nbContinueNeeded.ToString());
			}
			else
			{

			}
		}
	}

	public void OnContinue()
	{	
		// Example: owning 2 while needing 3 takes the purchase-popup path.
		if(_continueItem.OwnedCount >= _nbContinueNeeded)
		{
			Continue();
		}
		else
		{
			// The timer is stopped so it cannot surrender while the popup is open; the popup args
			// follow the order BuyContinuesPopup reads them.
			WaveManager.Instance.StopContinueTimerAndSubscribe();
			NotificationsManager.AskForPopup(_buyContinuesPopup, new object[] {_nbContinueNeeded.ToString(), _inGamePanel, _resultScreen}, false);
			NavigationManager.LaunchSwitchStatic(_menuDefeatPanel, null, ETransitionType.E_NONE);
		}
	}

	private void Continue()
	{
		_continueHasBeenUsed = true;
		_continueItem.SetOwnedCount(_continueItem.OwnedCount - _nbContinueNeeded);
		
		WaveManager.Instance.Continue();
		
		NavigationManager.LaunchSwitchStatic(_menuDefeatPanel, _inGamePanel, ETransitionType.E_LAYER);
	}
}
