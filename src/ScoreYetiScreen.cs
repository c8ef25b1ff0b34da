/*
 * Drives the end-of-run score screen. When the panel switch reaches its middle, it finds its child
 * labels by name and resets its state. When the switch finishes, it locks every button except Skip
 * and runs a chain of steps. Missions and finished-collection popups come first, then score,
 * kills, time, gold and experience are counted one after another, each step hooking the end event
 * of the previous counter or fill tween and unhooking it on entry. Level-up, tutorial-shop,
 * rate-this-app and interstitial steps follow, and the chain ends by resuming the scene and
 * re-enabling the buttons.
 */
using Valbezo;
using Valbezo.Game;
using Valbezo.Plugins;
using UnityEngine;

public class ScoreYetiScreen : MonoBehaviour
{
    [SerializeField]
    private int _nbLevels = 100;

    [SerializeField]
    private UIPanel _shop;

    [SerializeField]
    private AbstractValbezoPopup _buyCoinsDoubler;

    [SerializeField]
    private AbstractValbezoPopup _rateThisApp;

    [SerializeField]
    private AbstractValbezoPopup _missions;

    [SerializeField]
    private AbstractValbezoPopup _levelUp;

    [SerializeField]
    private float _countingTime = 2f;

    [SerializeField]
    private UIPanel _displayScore;

    [SerializeField]
    private UIPanel _mainMenu;

    [SerializeField]
    private UIFilledSprite _filledSprite;

    [SerializeField]
    private UISprite _arrowSprite;

    [SerializeField]
    private UILabel _playAgainLabel;

    [SerializeField]
    private UILabel _skipLabel;

    [SerializeField]
    private AbstractValbezoPopup _moreCoinsPopup;

    [SerializeField]
    private AbstractValbezoPopup _premiumPopup;

    [SerializeField]
    private AbstractValbezoPopup _finihCollection;

    [SerializeField]
    private MobileMovieTexture _movieManager;

    [SerializeField]
    private AudioSource _scoreSoundLoopSource;

    [SerializeField]
    private AudioSource _scoreSoundEndSource;

    [SerializeField]
    private AudioClip _scoreSoundLoop;

    [SerializeField]
    private AudioClip _scoreSoundFinish;

    /// <summary>
    /// These four flags are set while the screen is subscribed to the popup-finished event or to
    /// the doubler item's owned-count event, so each matching handler removes itself only once.
    /// </summary>
    private bool _hasSubscribedFinishCollection;
    private bool _hasSubscribedCountingScore;
    private bool _hasSubsribedlevelup;
    private bool _hasSubscribed;
    /// <summary>
    /// Set by ActivateTutoShop and cleared by Init; OnShop raises GoToShopDuringTuto only while it
    /// is set.
    /// </summary>
    private bool _tutoShopOn;
    /// <summary>
    /// Set by Skip; every counting step reached afterwards writes its final value at once instead
    /// of starting a counter.
    /// </summary>
    private bool _skipping;

    /// <summary>
    /// Parents of the doubler labels, found in Init; HandleDisplayCoinsDoubler shows exactly one of
    /// them, depending on whether the coin doubler item is owned.
    /// </summary>
    private GameObject _doublerOn;
    private GameObject _doublerOff;

    private UILabel _scoreLabel;
    private UILabel _moneyDoubler;
    private UILabel _buyDoubler;

    private UILabel _highScoreLabel;
    private UILabel _deathLabel;
    private UILabel _goldLabel;
    private UILabel _timeLabel;

    private UILabel _lvMinLabel;
    private UILabel _lvMaxLabel;
    private UILabel _goldTotalLabel;

    /// <summary>
    /// Scales the speed argument given to counters and the fill tween: a count of 10 gives min(0.07
    /// × 10, 2) = 0.7, a count of 1000 is capped at _countingTime (2), and a count of 0 uses 0.1
    /// instead.
    /// </summary>
    private float _minIncrementInvertSpeedSpeed = 0.07f;

    /// <summary>
    /// Mark which counting step currently has a handler on its counter's end event; each next step
    /// clears the flag and unhooks, and Skip reads them to find the step to finish.
    /// </summary>
    private bool _registeredOnCountingScore;
    private bool _registeredOnCountingDeath;
    private bool _registeredOnCountingTime;
    private bool _registeredOnCountingGold;
    private bool _registeredOnCountingXp;

    /// <summary>
    /// Raised by OnShop when tutorial shop mode was activated.
    /// </summary>
    public static event System.Action GoToShopDuringTuto;

    /// <summary>
    /// Raised after the experience fill when it has subscribers and at least 40 money is held; it
    /// then replaces the level-up and interstitial steps.
    /// </summary>
    public static event System.Action ShouldDisplayTutoShop;

    /// <summary>
    /// Resolves the screen through the scene accessor captured in Awake, so it is null until some
    /// instance has woken.
    /// </summary>
    public static ScoreYetiScreen Instance
    {
        get
        {
            return _accessor == null ? null : _accessor.InGameSceneInstance.ScoreHUDInstance;
        }
    }

    private static InGameScene.InGameSceneAccessor _accessor = null;

    /// <summary>
    /// Registers this component as the scene's score HUD, which is what Instance returns.
    /// </summary>
    private void Awake()
    {
        _accessor = InGameScene.GetInGameSceneAccessor();
        _accessor.InGameSceneInstance.ScoreHUDInstance = this;
    }

    /// <summary>
    /// First half of the panel switch: Init must run first, because it rebinds the labels and finds
    /// the doubler parents that are toggled next.
    /// </summary>
    private void onSwitchMiddle()
    {
        Init();
        HandleDisplayCoinsDoubler();
    }

    /// <summary>
    /// Once the panel is in place, only Skip stays clickable while popups and counting run;
    /// ContinueAfterInterstitial restores the others.
    /// </summary>
    private void onSwitchFinished()
    {
        HandleDisplayCoinsDoubler();

        EnableAllButtons(false);
        EnableSpecificButton(true, "Button_Skip");

        DisplayMissions();
    }

    /// <summary>
    /// Detaches the doubler purchase handler if a purchase popup was opened and never completed,
    /// then blanks the labels and empties the bar for the next showing.
    /// </summary>
    private void onSwitchStartExit()
    {
        if (_hasSubscribed == true)
            Valbezo.Shop.Instance.GetGameItem("CoinDoublerItem").OwnedCountHasChanged -= BuyCoinsDoubler;

        _scoreLabel.text = string.Empty;
        _highScoreLabel.text = string.Empty;
        _deathLabel.text = string.Empty;
        _goldLabel.text = string.Empty;
        _moneyDoubler.text = string.Empty;
        _timeLabel.text = string.Empty;
        _goldTotalLabel.text = string.Empty;

        _lvMaxLabel.text = "Lv " + (ScoreManager.GetCurrentLevel() + 1);
        _lvMinLabel.text = "Lv " + ScoreManager.GetCurrentLevel();

        _filledSprite.fillAmount = 0f;
    }

    /// <summary>
    /// Swaps the play-again label for the arrow and hides the skip label in either case.
    /// </summary>
    public void EnableArrowSprite(bool state)
    {
        _playAgainLabel.enabled = !state;
        _skipLabel.enabled = false;
        _arrowSprite.enabled = state;
    }

    public void ActivateTutoShop()
    {
        _tutoShopOn = true;
    }

    /// <summary>
    /// Builds whose lower-cased application type variable is "premium" get the premium popup; all
    /// others get the more-coins popup.
    /// </summary>
    public void GetMoreCoins()
    {
        if (BuildConfigVariables.Instance.GetVariable("valbezo.application.type").ToLower() == "premium")
            NotificationsManager.AskForPopup(_premiumPopup);
        else
            NotificationsManager.AskForPopup(_moreCoinsPopup);
    }

    /// <summary>
    /// One-shot handler for the doubler item's owned-count change, hooked by OnBuyCoinsDoubler. It
    /// ignores its arguments and unhooks itself. It then gives the mission's dollars a second time
    /// and shows that amount and the new total.
    /// </summary>
    private void BuyCoinsDoubler(Valbezo.GameItem item, int count, int nb)
    {
        _hasSubscribed = false;

        Valbezo.Shop.Instance.GetGameItem("CoinDoublerItem").OwnedCountHasChanged -= BuyCoinsDoubler;
        ValbezoDebug.LogError("buy");

        Valbezo.Shop.Instance.GetGameItem(Valbezo.Shop.Instance.MoneyName).Give(ScoreManager.Instance.NbDollarsEarnedThisMission);

        _moneyDoubler.text = ScoreManager.Instance.NbDollarsEarnedThisMission.ToString();
        NGUITools.SetActive(_moneyDoubler.gameObject, true);
        _goldTotalLabel.text = Valbezo.Shop.Instance.CurrentMoney.ToString();

        HandleDisplayCoinsDoubler();
    }

    private void HandleDisplayCoinsDoubler()
    {
        if (_doublerOff != null)
            NGUITools.SetActive(_doublerOff, !Valbezo.Shop.Instance.GetGameItem("CoinDoublerItem").IsOwned);

        if (_doublerOn != null)
            NGUITools.SetActive(_doublerOn, Valbezo.Shop.Instance.GetGameItem("CoinDoublerItem").IsOwned);
    }

    /// <summary>
    /// Hooks BuyCoinsDoubler before requesting the purchase popup so a completed purchase is
    /// noticed; the flag lets onSwitchStartExit unhook it if no purchase happens.
    /// </summary>
    private void OnBuyCoinsDoubler()
    {
        _hasSubscribed = true;

        Valbezo.Shop.Instance.GetGameItem("CoinDoublerItem").OwnedCountHasChanged += BuyCoinsDoubler;

        NotificationsManager.AskForPopup(_buyCoinsDoubler, new string[2] { "CoinDoubler", "Y_Icon_CoinDoubler" }, true);
    }

    /// <summary>
    /// Looks up the child labels by object name on every showing and blanks the counters to a
    /// single space; a label that is not found keeps its previous field value, null at first. Level
    /// labels account for a promotion already applied: at current level 5, a promotion this mission
    /// shows Lvl 4 to Lvl 5, otherwise Lvl 5 to Lvl 6. The bar starts at the previous level's
    /// progression, or at 0 when there is no previous info.
    /// </summary>
    private void Init()
    {
        EnableAllButtons(false);
        _skipping = false;
        _arrowSprite.enabled = false;
        _playAgainLabel.enabled = false;
        _skipLabel.enabled = true;
        _tutoShopOn = false;
        _hasSubscribed = false;
        _filledSprite.fillAmount = ScoreManager.Instance.PreviousLevelInfo == null ? 0f : ScoreManager.Instance.PreviousLevelInfo.Progression;

        UILabel[] labels = GetComponentsInChildren<UILabel>();
        for (int i = 0; i < labels.Length; ++i)
        {
            if (labels[i].name.Equals("Label_ScoreCount"))
            {
                _scoreLabel = labels[i];
                _scoreLabel.text = " ";
            }
            else if (labels[i].name.Equals("Label_TimeSpent"))
            {
                _timeLabel = labels[i];
                _timeLabel.text = " ";
            }
            else if (labels[i].name.Equals("Label_Money"))
            {
                _goldLabel = labels[i];
                _goldLabel.text = " ";
            }
            else if (labels[i].name.Equals("Label_MoneyTotal"))
            {
                _goldTotalLabel = labels[i];
                _goldTotalLabel.text = " ";
            }
            else if (labels[i].name.Equals("Label_MoneyDoubler"))
            {
                _moneyDoubler = labels[i];
                _moneyDoubler.text = " ";
                _moneyDoubler.gameObject.SetActive(false);
                _doublerOn = _moneyDoubler.transform.parent.gameObject;
            }
            else if (labels[i].name.Equals("Label_BuyDoubler"))
            {
                _buyDoubler = labels[i];
                _doublerOff = _buyDoubler.transform.parent.gameObject;
            }
            else if (labels[i].name.Equals("Label_Death"))
            {
                _deathLabel = labels[i];
                _deathLabel.text = " ";
            }
            else if (labels[i].name.Equals("Label_LvMin"))
            {
                _lvMinLabel = labels[i];
                _lvMinLabel.text = "Lvl " + (ScoreManager.GetCurrentLevel() - (ScoreManager.Instance.HasBeenPromotedThisMission ? 1 : 0));
            }
            else if (labels[i].name.Equals("Label_LvMax"))
            {
                _lvMaxLabel = labels[i];
                _lvMaxLabel.text = "Lvl " + (ScoreManager.GetCurrentLevel() + (ScoreManager.Instance.HasBeenPromotedThisMission ? 0 : 1));
            }
            else if (labels[i].name.Equals("Label_Record"))
            {
                _highScoreLabel = labels[i];
                if (ScoreManager.Instance.IsHighScore)
                    _highScoreLabel.enabled = true;
                else
                    _highScoreLabel.enabled = false;
            }
        }
    }

    /// <summary>
    /// Slides dest in from the right while the score panel slides out to the left, over 0.5 s with
    /// ease-out. The offset is the UI root's active height times the first camera's aspect. For
    /// example, 640 × 1.5 = 960, so dest tweens from x 960 to 0 and the score panel from 0 to -960.
    /// New tween components are added on each call, and dest's tween sends FinishTransition to this
    /// object when it ends.
    /// </summary>
    private void MovePanelFromRight(UIPanel dest)
    {
        UIRoot root = (UIRoot)FindObjectOfType(typeof(UIRoot));
        int screenHeight = root.activeHeight;

        // set the start and end position
        Vector3 startPos = new Vector3(0, 0, 0);
        Vector3 finishPos = new Vector3(0, 0, 0);
        Vector3 startScorePos = new Vector3(0, 0, 0);
        Vector3 finishScorePos = new Vector3(0, 0, 0);

        float aspectRatio = Camera.allCameras[0].aspect;

        startPos.Set(screenHeight * aspectRatio, 0, 0);
        finishScorePos.Set(-screenHeight * aspectRatio, 0, 0);

        float duration = 0.5f;

        UITweener.Method method = UITweener.Method.EaseOut;

        dest.transform.localPosition.Set(0, -screenHeight, 0);

        UITweener t = dest.gameObject.AddComponent<TweenPosition>();
        t.duration = duration;
        (t as TweenPosition).from = startPos;
        (t as TweenPosition).to = finishPos;
        t.eventReceiver = this.gameObject;
        t.callWhenFinished = "FinishTransition";

        t.Play(true);
        t.method = method;

        UITweener scoreTween = _displayScore.gameObject.AddComponent<TweenPosition>();
        scoreTween.duration = duration;
        (scoreTween as TweenPosition).from = startScorePos;
        (scoreTween as TweenPosition).to = finishScorePos;
        scoreTween.Play(true);
        scoreTween.method = method;
    }

    /// <summary>
    /// Deactivates the score panel once the incoming panel's tween ends.
    /// </summary>
    private void FinishTransition()
    {
        NavigationManager.SetActiveState(_displayScore.transform, false);
    }

    /// <summary>
    /// When a missions popup is due, the finished-collection popups wait until all popups are done;
    /// otherwise they follow at once.
    /// </summary>
    private void DisplayMissions()
    {
        if (MissionsManager.Instance.ShouldDisplayPopup())
        {
            NotificationsManager.AskForPopup(_missions);
            NotificationsManager.AllPopupAreFinished += DisplayFinishCollection;
            _hasSubscribedFinishCollection = true;
        }

        if (_hasSubscribedFinishCollection == false)
            DisplayFinishCollection();
    }

    /// <summary>
    /// Entered directly or from the popup-finished event, so it first unhooks itself when that
    /// event brought it here. The finished list is cleared last, after its count has chosen the
    /// path.
    /// </summary>
    private void DisplayFinishCollection()
    {
        if (_hasSubscribedFinishCollection == true)
        {
            _hasSubscribedFinishCollection = false;
            NotificationsManager.AllPopupAreFinished -= DisplayFinishCollection;
        }

        // One popup per finished collection; the count waits for them all, subscribed once.
        foreach (CollectionManager.CollectionInfo info in CollectionManager.Instance.CollectionFinishedDuringGame)
        {
            NotificationsManager.AskForPopup(_finihCollection, new string[1] { info.Name }, false);
        }
        if (CollectionManager.Instance.CollectionFinishedDuringGame.Count > 0)
        {
            NotificationsManager.AllPopupAreFinished += StartCountingScore;
            _hasSubscribedCountingScore = true;
        }

        if (CollectionManager.Instance.CollectionFinishedDuringGame.Count == 0)
            StartCountingScore();

        CollectionManager.Instance.ResetCollectionFinishedDuringGame();
    }

    /// <summary>
    /// Volume comes from the stored SoundVolume setting, or 1 when none is stored; the loop runs
    /// until the next step calls StopLoopSound.
    /// </summary>
    private void PlayLoopSound()
    {
        float volume;

        if (Valbezo.Game.UserSettings.Instance.GetStoredValue(EEnvDict.E_SETTINGS, "SoundVolume", out volume) == false)
            volume = 1.0f;

        _scoreSoundLoopSource.volume = volume;
        _scoreSoundLoopSource.clip = _scoreSoundLoop;
        _scoreSoundLoopSource.loop = true;

        if (_scoreSoundLoopSource.isPlaying)
            ValbezoDebug.LogError("should not be here");

        _scoreSoundLoopSource.Play();
    }

    /// <summary>
    /// Clearing the clip leaves the source for PlayLoopSound to reassign.
    /// </summary>
    private void StopLoopSound()
    {
        _scoreSoundLoopSource.Stop();
        _scoreSoundLoopSource.clip = null;

    }

    /// <summary>
    /// Restarts the finish clip if a previous one is still playing, so each step's finish sound
    /// starts from the beginning.
    /// </summary>
    private void PlayEndSound()
    {
        float volume;

        if (Valbezo.Game.UserSettings.Instance.GetStoredValue(EEnvDict.E_SETTINGS, "SoundVolume", out volume) == false)
            volume = 1.0f;

        _scoreSoundEndSource.volume = volume;
        _scoreSoundEndSource.clip = _scoreSoundFinish;
        _scoreSoundEndSource.loop = false;
        if (_scoreSoundEndSource.isPlaying)
            _scoreSoundEndSource.Stop();
        _scoreSoundEndSource.Play();
    }

    /// <summary>
    /// First counter in the chain; its end event leads to StartCountingDeath. When skipping, the
    /// final score is written and the chain advances immediately.
    /// </summary>
    private void StartCountingScore()
    {
        if (_hasSubscribedCountingScore == true)
        {
            _hasSubscribedCountingScore = false;
            NotificationsManager.AllPopupAreFinished -= StartCountingScore;
        }

        if (_skipping)
        {
            _scoreLabel.text = ScoreManager.Instance.NbPoints.ToString();

            StartCountingDeath();
        }
        else
        {
            TextCounter counter = _scoreLabel.GetComponent<TextCounter>();
            counter.EndTextCounting += StartCountingDeath;

            PlayLoopSound();

            int nbDigitsMax = int.MaxValue;
            float numberToDisplay = ScoreManager.Instance.NbPoints;
            float incrementInvertSpeed = numberToDisplay == 0f ? 0.1f : Mathf.Min(_minIncrementInvertSpeedSpeed * numberToDisplay, _countingTime);
            counter.StartCounting(0, ScoreManager.Instance.NbPoints, incrementInvertSpeed, nbDigitsMax);

            _registeredOnCountingScore = true;
        }
    }

    /// <summary>
    /// Runs the score step's cleanup only when its flag shows the counter was hooked, swapping the
    /// loop sound for the finish sound. It then counts kills the same way, leading on to
    /// StartCountingTimeSpent.
    /// </summary>
    private void StartCountingDeath()
    {
        if (_registeredOnCountingScore == true)
        {
            _registeredOnCountingScore = false;
            TextCounter counter = _scoreLabel.GetComponent<TextCounter>();
            counter.EndTextCounting -= StartCountingDeath;

            StopLoopSound();
            PlayEndSound();
        }

        if (_skipping)
        {
            _deathLabel.text = ScoreManager.Instance.NbKilledThisMission.ToString();

            StartCountingTimeSpent();
        }
        else
        {
            TextCounter counter = _deathLabel.GetComponent<TextCounter>();
            counter.EndTextCounting += StartCountingTimeSpent;

            PlayLoopSound();

            int nbDigitsMax = int.MaxValue;
            float numberToDisplay = ScoreManager.Instance.NbKilledThisMission;
            float incrementInvertSpeed = numberToDisplay == 0f ? 0.1f : Mathf.Min(_minIncrementInvertSpeedSpeed * numberToDisplay, _countingTime);
            counter.StartCounting(0, ScoreManager.Instance.NbKilledThisMission, incrementInvertSpeed, nbDigitsMax);

            _registeredOnCountingDeath = true;
        }
    }

    /// <summary>
    /// Time is counted in whole seconds with TextCounter's time formatter, so a mission time of
    /// 83.7 is counted to 83; the skip path formats the same truncated value.
    /// </summary>
    private void StartCountingTimeSpent()
    {
        if (_registeredOnCountingDeath == true)
        {
            _registeredOnCountingDeath = false;
            var counter = _deathLabel.GetComponent<TextCounter>();
            counter.EndTextCounting -= StartCountingTimeSpent;

            StopLoopSound();
            PlayEndSound();
        }

        if (_skipping)
        {
            TextCounter.TimeFormatter tf = new TextCounter.TimeFormatter();
            _timeLabel.text = tf.Format((int)(ScoreManager.Instance.MissionTime));

            StartCountingGold();
        }
        else
        {
            TextCounter counter = _timeLabel.GetComponent<TextCounter>();
            counter.EndTextCounting += StartCountingGold;

            PlayLoopSound();

            int nbDigitsMax = int.MaxValue;
            float numberToDisplay = ScoreManager.Instance.MissionTime;
            float incrementInvertSpeed = numberToDisplay == 0f ? 0.1f : Mathf.Min(_minIncrementInvertSpeedSpeed * numberToDisplay, _countingTime);
            counter.StartCounting(0, (int)ScoreManager.Instance.MissionTime, incrementInvertSpeed, nbDigitsMax, new TextCounter.TimeFormatter());

            _registeredOnCountingTime = true;
        }
    }

    /// <summary>
    /// Counts the mission's gold from 0. With the same speed argument, it also counts the running
    /// total from CurrentMoney minus that gold up to CurrentMoney: with 500 held and 120 earned,
    /// the total goes from 380 to 500. Only the total counter's end event leads on to
    /// StartCountingXp.
    /// </summary>
    private void StartCountingGold()
    {
        if (_registeredOnCountingTime == true)
        {
            _registeredOnCountingTime = false;
            TextCounter counter = _timeLabel.GetComponent<TextCounter>();
            counter.EndTextCounting -= StartCountingGold;

            StopLoopSound();
            PlayEndSound();
        }

        if (_skipping)
        {
            _goldLabel.text = ScoreManager.Instance.NbDollarsEarnedThisMission.ToString();
            _goldTotalLabel.text = Valbezo.Shop.Instance.CurrentMoney.ToString();

            StartCountingXp();
        }
        else
        {
            TextCounter goldCounter = _goldLabel.GetComponent<TextCounter>();
            TextCounter goldTotalCounter = _goldTotalLabel.GetComponent<TextCounter>();
            goldTotalCounter.EndTextCounting += StartCountingXp;

            PlayLoopSound();

            int nbDigitsMax = int.MaxValue;
            float numberToDisplay = ScoreManager.Instance.NbDollarsEarnedThisMission;
            float incrementInvertSpeed = numberToDisplay == 0f ? 0.1f : Mathf.Min(_minIncrementInvertSpeedSpeed * numberToDisplay, _countingTime);
            goldCounter.StartCounting(0, ScoreManager.Instance.NbDollarsEarnedThisMission, incrementInvertSpeed, nbDigitsMax);
            goldTotalCounter.StartCounting(Valbezo.Shop.Instance.CurrentMoney - ScoreManager.Instance.NbDollarsEarnedThisMission, Valbezo.Shop.Instance.CurrentMoney, incrementInvertSpeed, nbDigitsMax);
            _registeredOnCountingGold = true;
        }
    }

    /// <summary>
    /// Adds the earned experience to the bar as a share of the previous level's requirement: 30 XP
    /// of a 120 XP level adds 0.25 to the fill. The fill tween's end event leads to
    /// LevelUpOrTutoShop; skipping adds the share directly.
    /// </summary>
    private void StartCountingXp()
    {
        if (_registeredOnCountingGold == true)
        {
            _registeredOnCountingGold = false;
            TextCounter counter = _goldTotalLabel.GetComponent<TextCounter>();
            counter.EndTextCounting -= StartCountingXp;

            StopLoopSound();
            PlayEndSound();
        }

        // With the coin doubler owned, the mission's dollars are given again on top of the counted
        // total, which is why the doubler label appears with that amount.
        if (Valbezo.Shop.Instance.GetGameItem("CoinDoublerItem").IsOwned)
        {
            Valbezo.Shop.Instance.GetGameItem(Valbezo.Shop.Instance.MoneyName).Give(ScoreManager.Instance.NbDollarsEarnedThisMission);

            _moneyDoubler.text = ScoreManager.Instance.NbDollarsEarnedThisMission.ToString();
            NGUITools.SetActive(_moneyDoubler.gameObject, true);
            _goldTotalLabel.text = Valbezo.Shop.Instance.CurrentMoney.ToString();
        }

        float progression = (float)ScoreManager.Instance.NbXpEarned / (float)ScoreManager.Instance.PreviousLevelInfo.nextLevelXp;

        if (_skipping)
        {
            _filledSprite.fillAmount += progression;
            LevelUpOrTutoShop();
        }
        else
        {
            FillTween tween = _filledSprite.GetComponent<FillTween>();
            tween.EndFillingEvent += LevelUpOrTutoShop;

            PlayLoopSound();

            float numberToDisplay = ScoreManager.Instance.NbXpEarned;
            float incrementInvertSpeed = numberToDisplay == 0f ? 0.1f : Mathf.Min(_minIncrementInvertSpeedSpeed * numberToDisplay, _countingTime);
            tween.StartFilling(_filledSprite.fillAmount, _filledSprite.fillAmount + progression, incrementInvertSpeed);
            _registeredOnCountingXp = true;
        }
    }

    /// <summary>
    /// Picks one outcome after the bar fills: the tutorial-shop event, a level-up popup that defers
    /// the interstitial until all popups finish, or the interstitial at once. On promotion, the bar
    /// empties and the labels move to the new level, e.g. Lvl 6 to Lvl 7.
    /// </summary>
    private void LevelUpOrTutoShop()
    {
        if (_registeredOnCountingXp == true)
        {
            _registeredOnCountingXp = false;
            FillTween tween = _filledSprite.GetComponent<FillTween>();
            tween.EndFillingEvent -= LevelUpOrTutoShop;

            StopLoopSound();
            PlayEndSound();
        }

        _lvMinLabel.text = "Lvl " + ScoreManager.GetCurrentLevel().ToString();

        if (ShouldDisplayTutoShop != null && Valbezo.Shop.Instance.CurrentMoney >= 40)
            ShouldDisplayTutoShop();
        else if (ScoreManager.Instance.HasBeenPromotedThisMission)
        {
            int currentLevelIndex = ScoreManager.GetCurrentLevel();
            object[] parameters = new object[] { ScoreManager.Instance.PreviousLevelInfo.spriteName, ScoreManager.Instance.PreviousLevelInfo.keyLoc, currentLevelIndex.ToString(), _shop, ScoreManager.Instance.PreviousLevelInfo.ItemUnlock };
            NotificationsManager.AskForPopup(_levelUp, transform.parent.transform, parameters);
            _hasSubsribedlevelup = true;
            NotificationsManager.AllPopupAreFinished += ShowInterstitial;

            _filledSprite.fillAmount = 0f;
            _lvMinLabel.text = "Lvl " + currentLevelIndex;
            _lvMaxLabel.text = "Lvl " + (currentLevelIndex + 1);
        }
        else
        {
            _hasSubsribedlevelup = false;
            ShowInterstitial();
        }
    }

    /// <summary>
    /// Entered directly or from the popup-finished event after a level-up; it unhooks itself first
    /// in the latter case.
    /// </summary>
    private void ShowInterstitial()
    {
        if (_hasSubsribedlevelup == true)
        {
            _hasSubsribedlevelup = false;
            NotificationsManager.AllPopupAreFinished -= ShowInterstitial;
        }

        // The ad is tried here only when it is not already set to launch from the menu; either
        // way the screen goes on.
        if (InterstitialManager.Instance.ShouldTryToLaunchInMenu == false)
        {
            InterstitialManager.Instance.ShouldTryToLaunchInMenu = false;

            // A rate-this-app prompt takes the place of the ad; the interstitial callback
            // continues whatever its result.
            if (TryToShowRateThisApp() == false)
                InterstitialManager.Instance.ShowInterstitial((bool res) => { ContinueAfterInterstitial(); });
            else
                ContinueAfterInterstitial();
        }
        else
            ContinueAfterInterstitial();
    }

    /// <summary>
    /// Ends the chain: resumes the scene and enables every button except Skip.
    /// </summary>
    private void ContinueAfterInterstitial()
    {
        InGameScene.Resume();
        EnableAllButtons(true);
        EnableSpecificButton(false, "Button_Skip");
        _playAgainLabel.enabled = true;
        _skipLabel.enabled = false;
    }

    /// <summary>
    /// Short-circuits, so at most one prompt is shown per call, starting with the lowest threshold
    /// not yet recorded.
    /// </summary>
    private bool TryToShowRateThisApp()
    {
        return HasShownOneRateThisApp("FirstRateThisApp", 750, true) ||
                HasShownOneRateThisApp("SecondRateThisApp", 2000, true) ||
                HasShownOneRateThisApp("ThirdRateThisApp", 5000, true);
    }

    /// <summary>
    /// Makes the same checks as TryToShowRateThisApp without showing or recording anything; returns
    /// the first eligible key, or an empty string when none is eligible.
    /// </summary>
    public string ShouldShownRateThisApp()
    {
        if (HasShownOneRateThisApp("FirstRateThisApp", 750, false))
            return "FirstRateThisApp";
        if (HasShownOneRateThisApp("SecondRateThisApp", 2000, false))
            return "SecondRateThisApp";
        if (HasShownOneRateThisApp("ThirdRateThisApp", 5000, false))
            return "ThirdRateThisApp";
        
        return string.Empty;
    }

    /// <summary>
    /// A prompt is eligible when rating is enabled, neither the given key nor AcceptedRateThisApp
    /// can be read from the user preferences, and the score is strictly above the threshold.
    /// Showing a prompt stores its key as true, so each prompt appears once. With 2500 points the
    /// first prompt shows, and a later run with more than 2000 points gets the second.
    /// </summary>
    private bool HasShownOneRateThisApp(string name, int scoreThreshold, bool displayPopup)
    {
        bool hasShown = false;
        bool hasAccepted = false;
        if (Valbezo.RateThisApp.Instance.IsEnable() && Valbezo.Game.UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, name, out hasShown) == false && Valbezo.Game.UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "AcceptedRateThisApp", out hasAccepted) == false && ScoreManager.Instance.NbPoints > scoreThreshold)
        {
            if (displayPopup)
            {
                Valbezo.Game.UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, name, true);
                NotificationsManager.AskForPopup(_rateThisApp);
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Passing an empty name switches every button whose name is not empty.
    /// </summary>
    public void EnableAllButtons(bool enable)
    {
        EnableAllButtonsExceptParam(enable, string.Empty);
    }

    private void EnableAllButtonsExceptParam(bool enable, string buttonOn)
    {
        UIButton[] allButtons = GetComponentsInChildren<UIButton>();

        foreach (UIButton button in allButtons)
        {
            if (button.name != buttonOn)
                button.isEnabled = enable;
        }
    }

    /// <summary>
    /// Switches every child button whose object name matches, leaving the rest untouched.
    /// </summary>
    public void EnableSpecificButton(bool enable, string buttonOn)
    {
        UIButton[] allButtons = GetComponentsInChildren<UIButton>();

        foreach (UIButton button in allButtons)
        {
            if (button.name == buttonOn)
                button.isEnabled = enable;
        }
    }

    /// <summary>
    /// Formats seconds as minutes and two-digit seconds: 125 gives 2'05.
    /// </summary>
    private string WriteTimeInSecond(float time)
    {
        return string.Format("{0:0}'{1:00}", Mathf.Floor(time / 60), Mathf.Floor(time) % 60);
    }

    /// <summary>
    /// Switches away from the score panel with no target panel and starts a new game through the
    /// menu controller.
    /// </summary>
    public void PlayAgain()
    {
        NavigationManager.LaunchSwitchStatic(_displayScore, null, ETransitionType.DEFAULT);
        YetiAnimator.Instance.PlaySpecificAnimation(YetiAnimator.EYetiAnimation.DEFEAT_TO_IDLE);
        MenuYeti.Instance.GoToGame();
    }

    public void BackToMenu()
    {
        YetiAnimator.Instance.PlaySpecificAnimation(YetiAnimator.EYetiAnimation.DEFEAT_TO_IDLE);
        NavigationManager.LaunchSwitchStatic(_displayScore, _mainMenu, ETransitionType.DEFAULT);
    }

    /// <summary>
    /// Slides the shop in, activates it, and notifies a tutorial listener when tutorial shop mode
    /// is on.
    /// </summary>
    public void OnShop()
    {
        YetiAnimator.Instance.PlaySpecificAnimation(YetiAnimator.EYetiAnimation.DEFEAT_TO_IDLE);

        MovePanelFromRight(_shop);
        NavigationManager.SetActiveState(_shop.transform, true);

        if (_tutoShopOn && GoToShopDuringTuto != null)
            GoToShopDuringTuto();
    }

    /// <summary>
    /// Finishes only the first hooked step, checked in the order score, death, time, gold, XP; with
    /// _skipping set, the later steps write their final values directly.
    /// </summary>
    private void Skip()
    {
        _skipping = true;
        _skipLabel.enabled = false;
        if (_registeredOnCountingScore)
            _scoreLabel.GetComponent<TextCounter>().FinishCounting();
        else if (_registeredOnCountingDeath)
            _deathLabel.GetComponent<TextCounter>().FinishCounting();
        else if (_registeredOnCountingTime)
            _timeLabel.GetComponent<TextCounter>().FinishCounting();
        else if (_registeredOnCountingGold)
        {
            _goldLabel.GetComponent<TextCounter>().FinishCounting();
            _goldTotalLabel.GetComponent<TextCounter>().FinishCounting();
        }
        else if (_registeredOnCountingXp)
            _filledSprite.GetComponent<FillTween>().FinishFilling();        
    }
}
