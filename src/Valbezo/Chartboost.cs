/*
 * Wraps an optional Chartboost driver behind a lazily created singleton and forwards interstitial
 * ad calls to it. The constructor creates the Android driver only when the platform bridge reports
 * the plugin enabled. Without a driver, calls log an error and report failure by returning false
 * or passing false to the callback. Null locations become empty strings before forwarding.
 */
using UnityEngine;
using System;

namespace Valbezo
{
/// <summary>
/// Chartboost.cs
/// 
/// Main class for interacting with the Chartboost API
/// </summary>
/// 
public class Chartboost : IAdsInterstitialProvider
{
    // PRIVATE MEMBERS
	private ChartboostDriver _driver = null;

    public Chartboost()
	{
        // The driver is chosen once here, so a disabled plugin leaves it null for this instance's
        // lifetime.
        if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.chartboost"))
        {
        	_driver = new ChartboostAndroid();
        }

		if (_driver == null)
			ValbezoDebug.LogError("[Chartboost] Chartboost is DISABLED.");
	}
    
    // PUBLIC METHODS

	private static Chartboost _instance = null;
	public static Chartboost Instance
	{
		get
		{
			// Created on first access and reused afterwards.
			if (_instance == null)
			{
				_instance = new Chartboost();
			}

			return _instance;
		}
	}
    
	public void Initialize()
	{
		if (_driver != null)
		{
			_driver.Initialize();
		}
		else 
		{
			ValbezoDebug.LogError("[Chartboost] Chartboost driver not found!");
		}
	}

	/// <summary>
	/// Without a driver this does nothing and, unlike the other calls, logs nothing.
	/// </summary>
	public void OnBackPressed()
	{
		if (_driver != null)
		{
			_driver.OnBackPressed();
		}
	}
	
	public bool IsInterstitialCached(string sLocation)
	{
		if (_driver != null)
		{
            // The driver never receives a null location.
            if (sLocation == null)
                sLocation = string.Empty;
			return _driver.IsInterstitialCached(sLocation);
		}

		ValbezoDebug.LogError("[Chartboost] Chartboost driver not found!");
		return false;
	}

	public void ShowInterstitial(string sLocation, Action<bool> completionAction)
	{
		if (_driver != null)
		{
            if (sLocation == null)
                sLocation = string.Empty;
			_driver.ShowInterstitial(sLocation, completionAction);
		}
		else 
		{
            if (completionAction != null)
            {
                // The callback is invoked at once with false so callers waiting on it still
                // finish.
                completionAction(false);
            }

			ValbezoDebug.LogError("[Chartboost] Chartboost driver not found!");
		}
	}

	public void CacheInterstitial(string sLocation, Action<bool> completionAction)
	{
		if (_driver != null)
		{
            if (sLocation == null)
                sLocation = string.Empty;
			_driver.CacheInterstitial(sLocation, completionAction);
		}
		else 
		{
            if (completionAction != null)
            {
                completionAction(false);
            }

			ValbezoDebug.LogError("[Chartboost] Chartboost driver not found!");
		}
	}
}
}
