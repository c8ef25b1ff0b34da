/*
 * Shows the five-day daily gift popup and grants the current day's gift. When the popup opens,
 * Init searches the child sprites and labels by name. It hides the five day checks and fills each
 * day's icon and localisation key from StaticGameData.DailyGift. GiveDailyGift then ticks the
 * checks up to DailyGiftManager's current day, grants that day's item or opens the lottery popup,
 * and shows it as today's gift. Init must run first, because GiveDailyGift reads the arrays and
 * the sprite that Init fills.
 */
using System;
using UnityEngine;
using Valbezo;


/// <summary>
/// Handle DailyGiftScreen.
/// </summary>
public class DailyGiftYetiScreen : AbstractValbezoPopup 
{
	/// <summary>
	/// Opened instead of granting the item directly when today's gift is a lottery.
	/// </summary>
	[SerializeField]
	private AbstractValbezoPopup _lotteryPopup;
	[SerializeField]
	private UILabel _todayGiftLabel;
	
	/// <summary>
	/// Found by name in Init; it shows today's gift icon.
	/// </summary>
	private UISprite _dailyGiftSprite;

	private ItemWinnable[] _dailyGiftInfos;

	/// <summary>
	/// Index i holds the check sprite for day i+1, one slot for each Sprite_CheckDay name that Init
	/// looks for.
	/// </summary>
	private UISprite[] checks = new UISprite[5];
	private UISprite[] spritesGift = new UISprite[5];
	
	#region Exit method
	public void ExitPopup()
	{
		OnFinish();
	}
	
	/// Callback use on Back button.
	public override void OnBackActionCalled()
	{
		ExitPopup();
	}
	#endregion
	
	/// Init the menu behaviour by settings the callbacks.
	private void Init()
	{
		_dailyGiftInfos = StaticGameData.DailyGift;
		
		// Children are matched by exact name, so a renamed sprite leaves its slot null.
		// Sprite_GiftN takes its icon from entry N-1 of the gift table, so the table needs at
		// least five entries.
		UISprite[] spritesUsed = gameObject.GetComponentsInChildren<UISprite>();
		for (int i = 0; i < spritesUsed.Length; i++)
		{
			if(spritesUsed[i].name.Equals("Sprite_CheckDay1"))
			{
				checks[0] = spritesUsed[i];
				checks[0].enabled = false;
			}
			else if(spritesUsed[i].name.Equals("Sprite_CheckDay2"))
			{
				checks[1] = spritesUsed[i];
				checks[1].enabled = false;
			}
			else if(spritesUsed[i].name.Equals("Sprite_CheckDay3"))
			{
				checks[2] = spritesUsed[i];
				checks[2].enabled = false;
			}
			else if(spritesUsed[i].name.Equals("Sprite_CheckDay4"))
			{
				checks[3] = spritesUsed[i];
				checks[3].enabled = false;
			}
			else if(spritesUsed[i].name.Equals("Sprite_CheckDay5"))
			{
				checks[4] = spritesUsed[i];
				checks[4].enabled = false;		
			}
			else if(spritesUsed[i].name.Equals("Sprite_GiftDay"))
			{
				_dailyGiftSprite = spritesUsed[i];
			}
			else if(spritesUsed[i].name.Equals("Sprite_Gift1"))
			{
				spritesGift[0] = spritesUsed[i];
				spritesGift[0].spriteName = _dailyGiftInfos[0].SpriteName;
				spritesGift[0].MakePixelPerfect();
			}
			else if(spritesUsed[i].name.Equals("Sprite_Gift2"))
			{
				spritesGift[1] = spritesUsed[i];
				spritesGift[1].spriteName = _dailyGiftInfos[1].SpriteName;
				spritesGift[1].MakePixelPerfect();
			}
			else if(spritesUsed[i].name.Equals("Sprite_Gift3"))
			{
				spritesGift[2] = spritesUsed[i];
				spritesGift[2].spriteName = _dailyGiftInfos[2].SpriteName;
				spritesGift[2].MakePixelPerfect();
			}
			else if(spritesUsed[i].name.Equals("Sprite_Gift4"))
			{
				spritesGift[3] = spritesUsed[i];
				spritesGift[3].spriteName = _dailyGiftInfos[3].SpriteName;
				spritesGift[3].MakePixelPerfect();
			}
			else if(spritesUsed[i].name.Equals("Sprite_Gift5"))
			{
				spritesGift[4] = spritesUsed[i];
				spritesGift[4].spriteName = _dailyGiftInfos[4].SpriteName;
				spritesGift[4].MakePixelPerfect();
			}
		}
		
		// Each Label_GiftN must carry a UILabelValbezo, whose KeyLoc is set to that day's SubTitle
		// so the text is localised by key.
		UILabel[] labelUsed = gameObject.GetComponentsInChildren<UILabel>();
		for (int j = 0; j < labelUsed.Length; j++)
		{
			if(labelUsed[j].name.Equals("Label_Gift1"))
			{
				labelUsed[j].GetComponent<UILabelValbezo>().KeyLoc = _dailyGiftInfos[0].SubTitle;
			}			
			
			else if(labelUsed[j].name.Equals("Label_Gift2"))
			{
				labelUsed[j].GetComponent<UILabelValbezo>().KeyLoc = _dailyGiftInfos[1].SubTitle;
			}
			
			else if(labelUsed[j].name.Equals("Label_Gift3"))
			{
				labelUsed[j].GetComponent<UILabelValbezo>().KeyLoc = _dailyGiftInfos[2].SubTitle;
			}
			
			else if(labelUsed[j].name.Equals("Label_Gift4"))
			{
				labelUsed[j].GetComponent<UILabelValbezo>().KeyLoc = _dailyGiftInfos[3].SubTitle;
			}
			
			else if(labelUsed[j].name.Equals("Label_Gift5"))
			{
				labelUsed[j].GetComponent<UILabelValbezo>().KeyLoc = _dailyGiftInfos[4].SubTitle;
			}
		}
	}
	
	/// Callback called after this panel is set on the top of the NGUI panel list, Called just after screen open. 
	public override void ShowPopup(object[] args)
	{
		Init();
		GiveDailyGift();
	}
	
	private void GiveDailyGift()
	{
		// CurrentDay is one-based and must be 1 to 5. For day 3, the loop shows checks[0] to
		// checks[2] and the gift is entry 2.
		int currentDay = DailyGiftManager.Instance.CurrentDay;
		
		for(int i =0; i < currentDay; i++)
		{
			checks[i].enabled = true;
		}
		
		ItemWinnable curreDayGift = _dailyGiftInfos[currentDay - 1];
		
		// A lottery gift is not granted here; the lottery popup is queued instead.
		if(curreDayGift.Type == ItemWinnable.ItemWinnableType.E_CONSUM_LOTTERY)
		{
			NotificationsManager.AskForPopup(_lotteryPopup, null, false); 
		}
		else
		{
			curreDayGift.WinItem();
		}
		
		_dailyGiftSprite.spriteName = curreDayGift.SpriteName;
		_dailyGiftSprite.MakePixelPerfect();
		
		// The localised subtitle may hold @Number@, which is replaced by the gift's Nombre, so
		// with Nombre 50 it reads 50.
		_todayGiftLabel.text = ValbezoLocManager.GetLocalisation(curreDayGift.SubTitle).Replace("@Number@", curreDayGift.Nombre.ToString());
	}
}
