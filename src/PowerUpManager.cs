/*
 * Tracks timed power-ups earned from crates, frenzy and a score multiplier, and the passive levels
 * bought in the shop that lengthen frenzy, raise the multiplier and increase dollar rewards. Awake
 * publishes the instance and subscribes to crate rewards and mission end. Start reads the owned
 * shop items and listens for changes, Update advances both timers while unpaused, and OnDestroy
 * removes these subscriptions. Each timer is -1 while inactive; otherwise it counts up to an end
 * time that each further reward extends.
 */
using UnityEngine;
using Valbezo;
using Valbezo.Extensions;

public class PowerUpManager : MonoBehaviour
{
	[SerializeField]
	private float _orbTime = 5f;
	public float OrbTime
	{
		get{ return _orbTime;}
	}
	[SerializeField]
	private int _healAmount = 1;
	public int HealAmount
	{
		get{ return _healAmount;}
	}
	/// <summary>
	/// Elapsed frenzy time at which frenzy ends; each frenzy reward adds FrenzyTime to it.
	/// </summary>
	private float _currentFrenzyEndTimer;
	
	private int _frenzyPassiveLevel;
	[SerializeField]
	private float  _baseFrenzyTime = 10f;
	[SerializeField]
	private float _frenzyTimeIncreasePerPassiveLevel = 2f;
	
	/// <summary>
	/// Example: base 10 and +2 per level at passive level 3 give 16 seconds.
	/// </summary>
	private float FrenzyTime {
		get{ return _baseFrenzyTime + _frenzyPassiveLevel * _frenzyTimeIncreasePerPassiveLevel; } 
	}
	
	[SerializeField]
	private float _frenzyDamageMultiplier = 2;

	/// <summary>
	/// -1 while inactive; otherwise seconds since the frenzy started.
	/// </summary>
	private float _currentFrenzyTimer = -1;
	private float _currentMultiplierEndTimer;
	
	private int _multiplierPassiveLevel;
	[SerializeField]
	private float _multiplierTime = 2f;
	[SerializeField]
	private int _baseMultiplier = 1;
	[SerializeField]
	private int _multiplierIncreasePerPassiveLevel = 1;

	private float _currentMultiplierTimer = -1;

	private int _dollarPassiveLevel;
	[SerializeField]
	private int _smallDollarBaseAmout = 1;
	[SerializeField]
	private int _smallDollarIncreasePerPassiveLevel = 1;
	[SerializeField]
	private int _bigDollarBaseAmout = 10;
	[SerializeField]
	private int _bigDollarIncreasePerPassiveLevel = 10;
	
	private static PowerUpManager _instance = null;
	public static PowerUpManager Instance
	{
		get {return _instance;}
	}
	
	public bool IsFrenzy
	{
		get{ return _currentFrenzyTimer >= 0; }
	}

	public float FrenzyTimeRatio {
        get { 
			// Time left divided by one reward's length, clamped to 0..1. Example: end 20 and
			// FrenzyTime 10 give 1 at elapsed 5 (1.5 clamped) and 0.5 at elapsed 15.
			return IsFrenzy ? Mathf.Clamp01( (_currentFrenzyEndTimer- _currentFrenzyTimer)  / FrenzyTime ): 0; 

		}

	}


	
	public float FrenzyMultiplier
	{
		get{ return IsFrenzy ? _frenzyDamageMultiplier : 1;	}
	}
	
	
	private int MultiplierMissionObjectivesLevel
	{
		get{ return MissionsManager.CurrentMissionSetIndex + 1;	}
	}
	
	public bool IsInMultiplier
	{
		get{ return _currentMultiplierTimer >= 0; }
	}
	
	public int Multiplier
	{
		// Outside a multiplier it is the mission set index plus 1. Example with index 2, base 1,
		// +1 per level and passive level 2: 3 outside a multiplier, 3 + 1 + 2 = 6 inside one.
		get{ return IsInMultiplier ? MultiplierMissionObjectivesLevel + _baseMultiplier + _multiplierPassiveLevel * _multiplierIncreasePerPassiveLevel
				                   : MultiplierMissionObjectivesLevel; }
	}
	
	public int MultiplerPassiveLevel
	{
		get{ return _multiplierPassiveLevel; }
	}
		
	
	public int SmallDollarAmout
	{
		// Example: base 1 and +1 per level at passive level 2 give 3 small dollars; with the
		// defaults, big dollars are 10 + 2 * 10 = 30.
		get{ return _smallDollarBaseAmout + _dollarPassiveLevel * _smallDollarIncreasePerPassiveLevel; }
	} 
	
	public int BigDollarAmout
	{
		get{ return _bigDollarBaseAmout + _dollarPassiveLevel * _bigDollarIncreasePerPassiveLevel; }
	} 
	
	
	// Use this for initialization
	void Awake()
	{
		_instance = this;

        WaveManager.MissionHasReallyFinishedEvent += MissionHasReallyFinishedEvent;
        Crate.RewardHasBeenEarnedEvent += RewardHasBeenEarned;
	}
	
	void Start()
	{
		InGameInputController.Instance.weaponDoubleLongPressTapEvents.tap += CollectCrate;
		
		
		// check if passive level is already defined (game loaded with passive upgrade) 
		for( int i=1; i <= 6; ++i)
		{

			// For each of the three item families, levels 1 to 6 are checked: the highest owned
			// level wins, and every item reports later count changes to ShopItemHasChanged.
			Valbezo.GameItem item = Valbezo.Shop.Instance.GetGameItem("FrenzyLevel"+i);
            item.OwnedCountHasChanged += ShopItemHasChanged;
            if ( _frenzyPassiveLevel < i && item.IsOwned)
			{
				_frenzyPassiveLevel = i;
			} 

			item = Valbezo.Shop.Instance.GetGameItem("MultiplierLevel"+i);
			item.OwnedCountHasChanged += ShopItemHasChanged;
			if ( _multiplierPassiveLevel < i && item.IsOwned)
			{
				_multiplierPassiveLevel = i;
			}

		    item = Valbezo.Shop.Instance.GetGameItem("TreasureLevel"+i);
			item.OwnedCountHasChanged += ShopItemHasChanged;
			if ( _dollarPassiveLevel < i && item.IsOwned)
			{
				_dollarPassiveLevel = i;
			}
		}
	}
	
	void OnDestroy()
	{
		// Mirrors the subscriptions made in Awake and Start, so no event keeps calling a destroyed
		// manager.
		_instance = null;
		for( int i=1; i <= 6; ++i)
		{

			Valbezo.GameItem item = Valbezo.Shop.Instance.GetGameItem("FrenzyLevel"+i);
            item.OwnedCountHasChanged -= ShopItemHasChanged;

		    item = Valbezo.Shop.Instance.GetGameItem("MultiplierLevel"+i);
			item.OwnedCountHasChanged -= ShopItemHasChanged;

		    item = Valbezo.Shop.Instance.GetGameItem("TreasureLevel"+i);
			item.OwnedCountHasChanged -= ShopItemHasChanged;
		}
		
		InGameInputController.Instance.weaponDoubleLongPressTapEvents.tap -= CollectCrate;
		Crate.RewardHasBeenEarnedEvent -= RewardHasBeenEarned;
        WaveManager.MissionHasReallyFinishedEvent -= MissionHasReallyFinishedEvent;
	}
	
	void Update () 
	{
		if( InGameScene.Paused)
			return;
		
		if ( _currentFrenzyTimer >= 0)
		{
			_currentFrenzyTimer+=Time.deltaTime;
			// At the end time the timer goes back to -1 and the end time to 0, so the next reward
			// starts a fresh period.
			if ( _currentFrenzyTimer >= _currentFrenzyEndTimer)
			{
				_currentFrenzyTimer = -1;
				_currentFrenzyEndTimer = 0;
			}
		}
		
		if ( _currentMultiplierTimer >= 0)
		{
			_currentMultiplierTimer += Time.deltaTime;
			if ( _currentMultiplierTimer >= _currentMultiplierEndTimer)
			{
				_currentMultiplierTimer = -1;
				_currentMultiplierEndTimer = 0;
			}
		}
	}
	
	/// <summary>
	/// A reward during an active period extends its end instead of restarting it. Example: a frenzy
	/// reward at rest gives end 10; a second one at elapsed 4 gives end 20, leaving 16 seconds.
	/// </summary>
	private void RewardHasBeenEarned(Crate sender, CratePattern.ERewardType eReward, int rewardAmount)
	{
		if ( eReward == CratePattern.ERewardType.REWARD_TYPE_FRENZY)
		{
			_currentFrenzyEndTimer += FrenzyTime;
			if ( _currentFrenzyTimer < 0)
			{
				_currentFrenzyTimer = 0;
			}
		}
		else if ( eReward == CratePattern.ERewardType.REWARD_TYPE_MULTIPLIER)
		{
			_currentMultiplierEndTimer += _multiplierTime;	
			if ( _currentMultiplierTimer < 0)
			{
				_currentMultiplierTimer = 0;
			}
		}
	}
	
	private void MissionHasReallyFinishedEvent(bool bVictory, WaveManager.MissionDescription missionDescription)
	{
		// A finished mission cancels both power-ups at once.
		_currentMultiplierTimer = -1;
		_currentMultiplierEndTimer = 0;
		_currentFrenzyTimer = -1;
		_currentFrenzyEndTimer = 0;
	}
	/// <summary>
	/// A tap hits the contextual power under the cursor with building damage; taps are ignored
	/// while paused.
	/// </summary>
	private void CollectCrate()
	{
		if(InGameScene.Paused)
			return;
		
		InGameCursor cursor = InGameCursor.Instance;
		if(cursor.IsOnContextualPower)
		{
			cursor.ClosestContextualPower.Hit(DamageProperties.buildingDamages);
		}		
	}
	
    /// <summary>
    /// The level is parsed from the text after the prefix, and Mathf.Max keeps the highest level
    /// seen, so a count that drops does not lower it. A failed parse yields 0, which leaves the
    /// level unchanged.
    /// </summary>
    private void ShopItemHasChanged(GameItem passiveItem, int oldCount, int newCount)
	{
		if ( newCount > 0)
		{
			string itemName = passiveItem.Name;
			if ( itemName.Contains("MultiplierLevel"))
			{
				int level;
				string prefix =  "MultiplierLevel";
				int.TryParse(itemName.Substring(prefix.Length) , out level);
				_multiplierPassiveLevel = Mathf.Max(level, _multiplierPassiveLevel);
			}
			else if ( itemName.Contains("FrenzyLevel"))
			{
				int level;
				string prefix =  "FrenzyLevel";
				int.TryParse(itemName.Substring(prefix.Length) , out level);
				_frenzyPassiveLevel = Mathf.Max(level, _frenzyPassiveLevel);
			}
			else if ( itemName.Contains("TreasureLevel"))
			{
				int level;
				string prefix =  "TreasureLevel";
				int.TryParse(itemName.Substring(prefix.Length) , out level);
				_dollarPassiveLevel = Mathf.Max(level, _dollarPassiveLevel);
			}
		}
	}
}
