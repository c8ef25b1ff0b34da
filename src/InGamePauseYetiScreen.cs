/*
 * Drives the in-game pause screen for the Yeti: it shows the three current missions with their
 * check marks, progress bar, set multipliers and coin total, and lets the player resume, go back
 * to the menu, buy coins or buy a mission skip. When the panel switch reaches its middle, Init
 * finds the child widgets by name and subscribes to money changes, and the view is then registered
 * with MissionsManager, which calls RefreshMissions, WinMission and SwitchMissionSet. Mission
 * animations are counted in _tweenerCount, and calls arriving while tweens run are queued in
 * _doAfterTween and replayed by OnTweenerDone once the count drops to zero. Leaving the screen
 * unsubscribes the handlers and dismisses the view.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Valbezo;

/// <summary>
/// This script is the controller for the pause menu of the Yeti in game.
/// </summary>
public class InGamePauseYetiScreen : MonoBehaviour, IMissionsView {
    /// <summary>
    /// Per-slot arrays below are indexed by mission slot 0 to 2, and Init fills them from child
    /// objects whose names end in 1, 2 or 3.
    /// </summary>
    [SerializeField] private string[] _serializedPriceEntryNames = new string[3];
    private SerializedPriceEntry[] _priceEntries = new SerializedPriceEntry[3];
    private UILabel[] _missionLabel = new UILabel[3];
    private UIPanel[] _checkPanel = new UIPanel[3];
    private UISprite[] _checkSprite = new UISprite[3];
    private GameObject[] _missionsItem = new GameObject[3];
    private bool[] _missionSucceded = new bool[3];

    /// <summary>
    /// Deferred calls replayed in order by OnTweenerDone once no counted tween is running.
    /// </summary>
    private Queue<System.Action> _doAfterTween = new Queue<System.Action>();
    private int _internalTweenerCount = 0;
    private bool IsTweening
    {
        get
        {
            return _tweenerCount > 0;
        }
    }

    private int _tweenerCount
    {
        get
        {
            return _internalTweenerCount;
        }

        set
        {
            _internalTweenerCount = value;
        }
    }

    [SerializeField]
    private UIPanel _menuPause;
    [SerializeField]
    private UIPanel _panelMenu;
    [SerializeField]
    private UIPanel _mainMenu;
    [SerializeField]
    private AbstractValbezoPopup _moreCoinsPopup;
    [SerializeField]
    private AbstractValbezoPopup _premiumPopup;
    [SerializeField]
    private UIFilledSprite _filledSprite;

    private UILabel _labelMoney;
    private UILabel _multiplier1;
    private UILabel _multiplier2;

    private void OnResume()
    {
        // Unpausing is deferred to onSwitchFinishExit, so the game stays paused until the slide
        // transition has finished.
        _shouldResumeAtSwitchFinish = true;
        NavigationManager.LaunchSwitchStatic(_menuPause, _panelMenu, ETransitionType.SlideHorizontal);
    }

    public void BackToMenu()
    {
        if (InterstitialManager.Instance != null)
        {
            // The interstitial flag is only set when an InterstitialManager instance exists; the
            // menu switch happens either way.
            InterstitialManager.Instance.ShouldTryToLaunchInMenu = true;
        }

        MenuYeti.Instance.GoToMenu();
        NavigationManager.LaunchSwitchStatic(_menuPause, _mainMenu);
    }

    public void GetMoreCoins()
    {
        // The build variable is lowercased before comparing, so "Premium" or "PREMIUM" also choose
        // the premium popup.
        if(BuildConfigVariables.Instance.GetVariable("valbezo.application.type").ToLower() == "premium") {
            NotificationsManager.AskForPopup(_premiumPopup);
        }
        else {
            NotificationsManager.AskForPopup(_moreCoinsPopup);
        }
    }

    public void MoneyTotalHasChanged(int newMoney)
    {
        _labelMoney.text = newMoney.ToString();
    }

    private void onSwitchMiddle()
    {
        // Prices start hidden each time the screen opens, so the check panels show first.
        _displayPrices = false;
        // Init must run before the view is branched, because it fills the widget arrays and the
        // money label that the refresh calls write to.
        Init();

        MissionsManager.Instance.BranchView(this);
    }
    private void onSwitchStartExit()
    {
        // Removes the purchase handlers added in RefreshMissions so that, once the screen is
        // closed, shop changes no longer trigger mission purchases.
        for(int i = 0; i < _serializedPriceEntryNames.Length; i++) {
            GameItem item = Valbezo.Shop.Instance.GetGameItem(_priceEntries[i].ShopEntryName);
            item.OwnedCountHasChanged -= BuyMission;
        }

        // Matches the subscription made in Init; without it every reopening would add another
        // handler.
        Valbezo.Shop.Instance.moneyHasChangedEvent -= MoneyTotalHasChanged;

        MissionsManager.Instance.DismissView();
    }

    private bool _shouldResumeAtSwitchFinish = false;

    [SerializeField]
    private AudioClip _winMissionSound;
    [SerializeField]
    private AudioClip _winSetSound;

    private void onSwitchFinishExit()
    {
        if (_shouldResumeAtSwitchFinish == true)
        {
            _shouldResumeAtSwitchFinish = false;
            InGameScene.Paused = false;
        }
    }

    private void BuyMission(Valbezo.GameItem item, int oldCount, int newCount)
    {
        // The handler detaches itself first, so a later owned-count change for the same item does
        // not purchase the mission again.
        item.OwnedCountHasChanged -= BuyMission;

        // The item name, such as "Mission2Set1", is turned back into a mission index for the
        // purchase.
        MissionsManager.Instance.PurchaseMission(MissionsManager.IndexFromShopItemName(item.Name));
    }

    private void Init()
    {
        _filledSprite.fillAmount = 0.0f;

        // GetComponentsInChildren without an argument skips inactive children, and if two children
        // share a name, the one found last is kept.
        UILabel[] labels = GetComponentsInChildren<UILabel>();
        for (int i = 0; i < labels.Length; i++)
        {
            if (labels[i].name.Equals("Label_Mission1"))
            {
                _missionLabel[0] = labels[i];
            }
            else if (labels[i].name.Equals("Label_Mission2"))
            {
                _missionLabel[1] = labels[i];
            }
            else if (labels[i].name.Equals("Label_Mission3"))
            {
                _missionLabel[2] = labels[i];
            }
            else if (labels[i].name.Equals("Label_MoneyTop"))
            {
                _labelMoney = labels[i];
            }
            else if (labels[i].name.Equals("Label_Multiplier1"))
            {
                _multiplier1 = labels[i];
            }
            else if (labels[i].name.Equals("Label_Multiplier2"))
            {
                _multiplier2 = labels[i];
            }
        }

        SerializedPriceEntry[] priceEntries = GetComponentsInChildren<SerializedPriceEntry>();
        for (int i = 0; i < priceEntries.Length; i++)
        {
            if (priceEntries[i].gameObject.name.Equals("SerializedPriceEntryYeti1"))
            {
                _priceEntries[0] = priceEntries[i];
            }
            else if (priceEntries[i].gameObject.name.Equals("SerializedPriceEntryYeti2"))
            {
                _priceEntries[1] = priceEntries[i];
            }
            else if (priceEntries[i].gameObject.name.Equals("SerializedPriceEntryYeti3"))
            {
                _priceEntries[2] = priceEntries[i];
            }
        }

        UIPanel[] checkPanels = GetComponentsInChildren<UIPanel>();
        for (int i = 0; i < checkPanels.Length; i++)
        {
            if (checkPanels[i].name.Equals("Check1"))
            {
                _checkPanel[0] = checkPanels[i];
            }
            else if (checkPanels[i].name.Equals("Check2"))
            {
                _checkPanel[1] = checkPanels[i];
            }
            else if (checkPanels[i].name.Equals("Check3"))
            {
                _checkPanel[2] = checkPanels[i];
            }
        }

        UISprite[] checkSprites = GetComponentsInChildren<UISprite>();
        for (int i = 0; i < checkSprites.Length; i++)
        {
            if (checkSprites[i].name.Equals("Sprite_Check1"))
            {
                _checkSprite[0] = checkSprites[i];
            }
            else if (checkSprites[i].name.Equals("Sprite_Check2"))
            {
                _checkSprite[1] = checkSprites[i];
            }
            else if (checkSprites[i].name.Equals("Sprite_Check3"))
            {
                _checkSprite[2] = checkSprites[i];
            }
        }

        // Only direct children of this transform are searched here, unlike the component lookups
        // above.
        foreach (Transform item in transform)
        {
            if (item.name == "Mission1")
            {
                _missionsItem[0] = item.gameObject;
            }
            if (item.name == "Mission2")
            {
                _missionsItem[1] = item.gameObject;
            }
            if (item.name == "Mission3")
            {
                _missionsItem[2] = item.gameObject;
            }
        }

        // Needs a child named Label_MoneyTop, since the label is written to right away.
        _labelMoney.text = Valbezo.Shop.Instance.CurrentMoney.ToString();
        Valbezo.Shop.Instance.moneyHasChangedEvent += MoneyTotalHasChanged;
    }

    private bool _displayPrices = false;

    public void RefreshMissions(KeyValuePair<MissionsManager.EMissionIndex, MissionsManager.MissionInfoForMissionView>[] newMissionsInfo, float progress)
    {
        // The multipliers show the current set and the next one: for set index 0 they read "x1"
        // and "x2".
        _multiplier1.text = "x" + (MissionsManager.CurrentMissionSetIndex + 1).ToString();
        _multiplier2.text = "x" + (MissionsManager.CurrentMissionSetIndex + 2).ToString();

        for (int i = 0; i < newMissionsInfo.Length; i++)
        {
            // Slot order comes from the mission key, not from the array position.
            int labelIndex = MissionsManager.MissionIndex(newMissionsInfo[i].Key);
            MissionsManager.MissionInfoForMissionView info = newMissionsInfo[i].Value;

            _checkSprite[labelIndex].enabled = info.Achieved;

            // The handler is detached from the entry's previous shop item before the entry is
            // renamed, so one price entry never keeps handlers on two items.
            GameItem oldItem = Valbezo.Shop.Instance.GetGameItem(_priceEntries[i].ShopEntryName);
            if (oldItem != null)
            {
                oldItem.OwnedCountHasChanged -= BuyMission;
            }

            // Builds the shop key from slot and set: slot index 1 in set index 0 gives
            // "Mission2Set1".
            string shopEntryName = "Mission" + (labelIndex + 1).ToString() + "Set" + (MissionsManager.CurrentMissionSetIndex + 1).ToString();
            _priceEntries[i].ShopEntryName = shopEntryName;

            GameItem item = Valbezo.Shop.Instance.GetGameItem(_priceEntries[i].ShopEntryName);
            if (item != null)
            {
                item.OwnedCountHasChanged += BuyMission;
            }

            // Clearing KeyLoc keeps the localised label from replacing the text built below.
            _missionLabel[labelIndex].GetComponent<UILabelValbezo>().KeyLoc = string.Empty;
            string newText = ValbezoLocManager.GetLocalisation(MissionsManager.missionTypeInfos[(int)info.MissionType].locKey);

            newText = newText.Replace("@Power@", info.PowerParamToString);
            newText = newText.Replace("@UnitType@", info.UnitParamToString);
            newText = newText.Replace("@CollectibleType@", info.LootParamToString);
            int nbr = info.Param;
            // Clamped at zero so an overshoot never shows a negative count.
            int remainingCount = Mathf.Max(nbr - info.CurrentParam, 0);
            // Param is taken as seconds: 125 gives "2:05", with the seconds padded to two digits.
            newText = newText.Replace("@Time@", (nbr / 60).ToString() + ":" + (nbr % 60).ToString("00"));
            newText = newText.Replace("@Number@", nbr.ToString());
            newText = newText.Replace("@Remaining@", remainingCount.ToString());
            newText = newText.Replace("@RemainingTime@", (remainingCount / 60).ToString() + ":" + (remainingCount % 60).ToString("00"));
            _missionLabel[labelIndex].text = newText;

            // The price entry and the check panel are exact opposites: the price shows only while
            // prices are displayed and the mission is not achieved.
            NGUITools.SetActive(_priceEntries[labelIndex].gameObject, _displayPrices && !info.Achieved);
            NGUITools.SetActive(_checkPanel[labelIndex].gameObject, !_displayPrices || info.Achieved);
        }

        _filledSprite.fillAmount = progress;
    }

    public void WinMission(MissionsManager.EMissionIndex eIndex, float progress)
    {
        // While any counted tween runs, the call is replayed later with the same arguments instead
        // of restarting the animations.
        if (IsTweening)
        {
            _doAfterTween.Enqueue(delegate() { WinMission(eIndex, progress); });
            return;
        }

        int labelIndex = MissionsManager.MissionIndex(eIndex);

        NGUITools.SetActive(_priceEntries[labelIndex].gameObject, false);
        NGUITools.SetActive(_checkPanel[labelIndex].gameObject, true);

        AudioManager.Instance.PlaySoundAtPos(_winMissionSound, transform.position);

        _checkSprite[labelIndex].enabled = true;
        // Tween components are reused if present, so repeated wins do not stack new tweens on the
        // sprite.
        TweenAlpha tween = GetOrAddComponent<TweenAlpha>(_checkSprite[labelIndex].gameObject);
        tween.duration = 0.1f;
        tween.from = 0.0f;
        tween.to = 1.0f;
        tween.Reset();
        // The fade and the bounce each add one to the count, so both must finish before queued
        // work runs; the fill tween is not counted.
        _tweenerCount++;
        tween.onFinished = OnTweenerDone;
        tween.Play(true);

        Vector3 end = _checkSprite[labelIndex].transform.localScale;
        TweenScale scale = GetOrAddComponent<TweenScale>(_checkSprite[labelIndex].gameObject);
        scale.duration = 0.5f;
        // Starts at five times the resting scale and bounces down to it.
        scale.from = 5.0f * end;
        scale.to = end;
        scale.method = UITweener.Method.BounceIn;
        scale.Reset();
        _tweenerCount++;
        scale.onFinished = OnTweenerDone;
        scale.Play(true);

        FillTween filling = GetOrAddComponent<FillTween>(_filledSprite.gameObject);
        filling.StartFilling(_filledSprite.fillAmount, progress, 0.99f);
    }

    public void SwitchMissionSet(KeyValuePair<MissionsManager.EMissionIndex, MissionsManager.MissionInfoForMissionView>[] newMissionsInfo, float progress)
    {
        if (IsTweening)
        {
            _doAfterTween.Enqueue(delegate() { SwitchMissionSet(newMissionsInfo, progress); });
            return;
        }

        AudioManager.Instance.PlaySoundAtPos(_winSetSound, transform.position);

        for (int labelIndex = 0; labelIndex < _missionsItem.Length; labelIndex++)
        {
            TweenScale tween = GetOrAddComponent<TweenScale>(_missionsItem[labelIndex]);
            tween.Reset();
            tween.duration = 0.5f;
            tween.from = Vector3.one;
            // Squashes each mission row vertically to (1, 0.01, 1), almost flat but not zero.
            tween.to = Vector3.one - 0.99f * Vector3.up;
            _tweenerCount++;
            tween.onFinished = OnTweenerDone;
            tween.Play(true);
        }

        // Queued after the shrink tweens start, so it runs only when all three have finished and
        // the count is back to zero.
        _doAfterTween.Enqueue(delegate()
        {
            ActuallySwitchAndScaleUp(newMissionsInfo, progress);
        });
    }

    private void ActuallySwitchAndScaleUp(KeyValuePair<MissionsManager.EMissionIndex, MissionsManager.MissionInfoForMissionView>[] newMissionsInfo, float progress)
    {
        // Prices are hidden again so the new set shows check panels first.
        _displayPrices = false;
        // The texts are swapped while the rows are flat, then the rows grow back to full scale.
        RefreshMissions(newMissionsInfo, progress);

        for (int labelIndex = 0; labelIndex < _missionsItem.Length; labelIndex++)
        {
            TweenScale tween = GetOrAddComponent<TweenScale>(_missionsItem[labelIndex]);
            tween.Reset();
            tween.duration = 0.5f;
            tween.from = Vector3.one - 0.99f * Vector3.up;
            tween.to = Vector3.one;
            _tweenerCount++;
            tween.onFinished = OnTweenerDone;
            tween.Play(true);
        }
    }

    /// <summary>
    /// With three shrink tweens the count goes 3, 2, 1, 0; at zero the queued switch runs and
    /// starts three grow tweens, raising the count to 3, which stops the loop so any other queued
    /// calls wait for those to finish.
    /// </summary>
    private void OnTweenerDone(UITweener tween)
    {
        // Keeps this method set as the tween's finish callback.
        tween.onFinished = OnTweenerDone;
        _tweenerCount--;

        while (_tweenerCount == 0 && _doAfterTween.Count > 0)
        {
            System.Action action = _doAfterTween.Dequeue();
            action.Invoke();
        }
    }

    private T GetOrAddComponent<T>(GameObject go) where T : Component
    {
        if (go.GetComponent<T>())
        {
            return go.GetComponent<T>();
        }

        return go.AddComponent<T>();
    }

    private void OnSkipMissions()
    {
        // Each call flips between showing prices and showing check panels for all three slots.
        _displayPrices = !_displayPrices;
        for(int i = 0; i < _priceEntries.Length; ++i) {
            NGUITools.SetActive(_priceEntries[i].gameObject, _displayPrices);
            _priceEntries[i].ShopEntryName = _priceEntries[i].ShopEntryName;
            // A check panel stays visible while prices show only if the slot's shop item is
            // already owned.
            NGUITools.SetActive(_checkPanel[i].gameObject, !_displayPrices || Valbezo.Shop.Instance.GetGameItem(_priceEntries[i].ShopEntryName).IsOwned);
        }
    }
}
