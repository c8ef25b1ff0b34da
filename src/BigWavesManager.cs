/*
 * Shows banners under a top anchor when special waves start, and removes them once their tweens
 * finish or the game reaches the menu. Three fields track at most one shown object per kind: a
 * large-wave banner, a cleared banner and a power-up banner. Start subscribes to the wave and menu
 * events. largeWaveHasStarted spawns or swaps banners, and SetCallback hooks a spawned banner's
 * last-ending tween to a handler that destroys it. MenuYetiSwitchingState clears every banner once
 * the transition into the menu completes.
 */
using UnityEngine;

public class BigWavesManager : MonoBehaviour 
{
    [SerializeField]
    private UIAnchor _anchorTop;
    [SerializeField]
    private GameObject _bigWaveGreen; 
    [SerializeField]
    private GameObject _bigWaveYellow; 
    [SerializeField]
    private GameObject _bigWaveBlue; 
    [SerializeField]
    private GameObject _bigWaveRed;
	[SerializeField]
	private GameObject _bigWaveMulticolored; 
    [SerializeField]
    private GameObject _bigWaveCleared;
    [SerializeField]
    private GameObject _bigWavePowerUp;

    /// <summary>
    /// Each field holds the instance shown for its kind, or null; handlers set it back to null
    /// after Destroy so the later null checks stay accurate.
    /// </summary>
    private GameObject _currentLargeWaveDisplayed;
    private GameObject _currentClearedWaveDisplayed;
    private GameObject _currentPowerUpWaveDisplayed;

	private void Start () 
    {
        Wave.SpecialWaveHasStarted += largeWaveHasStarted;
        MenuYeti.switchingStateEvent += MenuYetiSwitchingState;
	}

    private void MenuYetiSwitchingState(MenuYeti.EState oldState, MenuYeti.EState newState)
    {
        // Only the GOING_TO_MENU to IN_MENU transition clears banners; other state changes leave
        // them in place.
        if(oldState == MenuYeti.EState.GOING_TO_MENU && newState == MenuYeti.EState.IN_MENU)
        {
            if( _currentLargeWaveDisplayed != null )
            {
                Destroy( _currentLargeWaveDisplayed );
                _currentLargeWaveDisplayed = null;
            }

            if( _currentClearedWaveDisplayed != null )
            {
                Destroy( _currentClearedWaveDisplayed );
                _currentClearedWaveDisplayed = null;
            }

            if( _currentPowerUpWaveDisplayed != null )
            {
                Destroy( _currentPowerUpWaveDisplayed );
                _currentPowerUpWaveDisplayed = null;
            }
        }
    }

    private void largeWaveHasStarted(Wave sender, WaveManager.ELargeWaveType largeWaveType)
	{
        if(_anchorTop == null)
        {
            ValbezoDebug.LogError("[BigWavesManager] No anchor." );
            return;
        }

        switch(largeWaveType)
        {
            // A cleared banner only replaces an existing large-wave banner; if none is shown, the
            // event is logged and nothing is spawned.
            case WaveManager.ELargeWaveType.E_CLEARED:
                if( _currentLargeWaveDisplayed == null )
                {
                    ValbezoDebug.LogError("[BigWavesManager] large wave clear but no previous one." );
                } else {
                    if( _currentClearedWaveDisplayed != null )
                    {
                        ValbezoDebug.LogError("[BigWavesManager] Already a cleared wave displaying." );
                        Destroy( _currentClearedWaveDisplayed );
                    }

                    // The large banner is destroyed and replaced by the cleared banner, which is
                    // destroyed later by its end-of-tween callback.
                    Destroy( _currentLargeWaveDisplayed );
                    _currentLargeWaveDisplayed = null;

                    _currentClearedWaveDisplayed = NGUITools.AddChild(_anchorTop.gameObject, _bigWaveCleared);

                    SetCallback(ClearedWaveHasEnded, _currentClearedWaveDisplayed );
               }
               break;
            case WaveManager.ELargeWaveType.E_POWER_UP:
               // Power-up banners are independent of the large-wave banner; a second power-up
               // event destroys the first before spawning a new one.
               if( _currentPowerUpWaveDisplayed != null )
               {
                    ValbezoDebug.LogError("[BigWavesManager] Already a power-up wave displaying." );
                   Destroy( _currentPowerUpWaveDisplayed );
               }
               _currentPowerUpWaveDisplayed = NGUITools.AddChild(_anchorTop.gameObject, _bigWavePowerUp);
               SetCallback(PowerUpWaveHasEnded, _currentPowerUpWaveDisplayed );
               break;
            case WaveManager.ELargeWaveType.E_CLIMBER:
            case WaveManager.ELargeWaveType.E_FAST_CLIMBER:
            case WaveManager.ELargeWaveType.E_GUNNER:
            case WaveManager.ELargeWaveType.E_TELEPORTER:
            // These types each map to a colored prefab and get no end callback, so the banner
            // stays until a cleared event, another large wave or the menu removes it.
            case WaveManager.ELargeWaveType.E_MULTICOLORED:
               {
                    if( _currentLargeWaveDisplayed != null )
                    {
                        ValbezoDebug.LogError("[BigWavesManager] large wave but previous one has not yet been destroyed." );
                        Destroy( _currentLargeWaveDisplayed );
                        _currentLargeWaveDisplayed = null;
                    }
                    
                    _currentLargeWaveDisplayed = NGUITools.AddChild(_anchorTop.gameObject, PrefabFromLargeWaveType(largeWaveType));
               }
               break;
            
        }
	}
    
    private void ClearedWaveHasEnded(UITweener tweener ) 
    {
        // The handler unsubscribes itself from the tweener before destroying the banner, so the
        // delegate is not left on that tweener.
        tweener.onFinished -= ClearedWaveHasEnded;
        Destroy(_currentClearedWaveDisplayed);
        _currentClearedWaveDisplayed = null;
    }

    private void PowerUpWaveHasEnded(UITweener tweener ) 
    {
        tweener.onFinished -= PowerUpWaveHasEnded;
        Destroy(_currentPowerUpWaveDisplayed);
        _currentPowerUpWaveDisplayed = null;
    }

    private GameObject PrefabFromLargeWaveType(WaveManager.ELargeWaveType largeWaveType )
    {
        switch(largeWaveType)
        {
            case WaveManager.ELargeWaveType.E_CLIMBER: 
                return _bigWaveGreen;
            case WaveManager.ELargeWaveType.E_FAST_CLIMBER :
                return _bigWaveYellow;
            case WaveManager.ELargeWaveType.E_TELEPORTER : 
                return _bigWaveBlue;
            case WaveManager.ELargeWaveType.E_GUNNER : 
                return _bigWaveRed;
			case WaveManager.ELargeWaveType.E_MULTICOLORED :
				return _bigWaveMulticolored;
            // E_CLEARED and E_POWER_UP would land here, but largeWaveHasStarted handles them
            // before ever calling this method.
            default: 
                ValbezoDebug.LogError("[BigWavesManager] Should not be here" );
                return null;

        }
    }

    /// <summary>
    /// Attaches the callback to the tweener that ends last, where the end is delay plus duration.
    /// Example: tweens with delay 0 and duration 1, and with delay 0.5 and duration 1, end at 1 and
    /// 1.5, so the second one gets the callback. The comparison is strict, so on a tie the first
    /// one found is kept. With no tweeners, nothing is attached and the banner stays until it is
    /// replaced or the menu clears it.
    /// </summary>
    private static void SetCallback(UITweener.OnFinished function, GameObject tweenedObject)
    {
        if( tweenedObject == null )
        {
            ValbezoDebug.LogError("[BigWavesManager] null tweened object." );
            return;
        }
        UITweener latestTweener = null;
        UITweener[] tweeners = tweenedObject.GetComponentsInChildren<UITweener>();

        foreach( UITweener tweener in tweeners )
        {
            if( latestTweener == null || tweener.delay + tweener.duration > latestTweener.delay + latestTweener.duration )
            {
                latestTweener = tweener;
            }
        }

        if( latestTweener != null )
        {
            latestTweener.onFinished += function;
        }
    }
}
