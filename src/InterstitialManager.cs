/*
 * Decides whether to show an interstitial ad and passes its result to a caller. ShowInterstitial
 * shows one only when interstitials are enabled and the mission counter, raised by BackFromInGame,
 * is even; otherwise the caller gets false at once. While the ad is up, Android back navigation is
 * routed to the ad handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Valbezo;


[Serializable]
public class InterstitialCondition
{
  public UIPanel 	sourceMenu;
  public UIPanel 	destinationMenu;
  public int 			countMenuBetweenAds;
  public bool			seeingTheMenuResetTheCounter;
  public string  	interstitialName = string.Empty;
}

public class InterstitialManager : MonoBehaviour
{
  [SerializeField] 
  const float DelayBetweenAds = 300f;

  /// <summary>
  /// Set by the latest Awake; an earlier instance only triggers an error log.
  /// </summary>
  private static InterstitialManager _instance;

  static bool _bInterstitialActivated = true;

  public static InterstitialManager Instance
  {
    get
    {
      return _instance;
    }
  }

  public static bool ActivateInterstitials
  {
    get
    {
      return _bInterstitialActivated;
    }

    set
    {
      _bInterstitialActivated = value;
    }
  }

  private bool _shouldTryToLaunchInMenu = false;

  public bool ShouldTryToLaunchInMenu
  {
    get 
    { 
      return _shouldTryToLaunchInMenu; 
    }
    set
    {
      _shouldTryToLaunchInMenu = value; 
    }
  }

  [SerializeField]
  private List<InterstitialCondition>	_interstitialAdsConditions	= new List<InterstitialCondition>();

  bool 	_tutoHasEnded = false;
  int		menuCount = 0;
  int		_missionCount = 0;
  Action<bool> onShowInterstitial = null;

  void Awake()
  {
    if (_instance != null)
    {

      ValbezoDebug.LogError("There is multiple instance of the Interstitial Manager!!!!");
    }

    _instance = this;
  }

  private bool CheckEndedTuto()
  {
    return true;
  }
  private bool CheckMissionCount()
  {
    // A counter of 0 shows an ad. After one BackFromInGame it is 1 and skips, and after two it
    // shows again.
    return _missionCount % 2 == 0;
  }


  public void ShowInterstitial(Action<bool> completionAction)
  {
    if (_bInterstitialActivated && CheckEndedTuto() && CheckMissionCount())
    {
      onShowInterstitial = completionAction;
      NavigationManager.Instance.BackNavigationAndroidHandler = Ads.Instance.BackNavigationAndroidHandler;
      // On completion the back handler is cleared, the next interstitial is cached, and the stored
      // callback, if any, receives the result.
      Ads.Instance.ShowInterstitial(string.Empty, (bool res) =>
      {
        NavigationManager.Instance.BackNavigationAndroidHandler = null;
        Ads.Instance.CacheInterstitial(string.Empty, null);
        if (onShowInterstitial != null)
          onShowInterstitial(res);
      });
    }
    else if (completionAction != null)
    {
      completionAction(false);
    }
  }

  public void BackFromInGame()
  {
    ValbezoDebug.Log("[InterstitialManager] BackFromInGame: " + _missionCount);
    _missionCount++;
  }
}
