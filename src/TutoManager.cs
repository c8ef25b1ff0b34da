/*
 * Provides the shared base for tutorial scripts in the game scene, covering narrative text,
 * popups, delayed callbacks and per-tutorial completion flags. Awake publishes the component
 * through a static scene accessor so other code can reach it via Instance, and subscribes to the
 * scene's pause, resume and exit events. Update advances the timers queued by Wait only while the
 * game is unpaused, then hands control to ExtraUpdate for subclasses. Each tutorial is tracked as
 * a boolean in user settings: ShouldLaunchTuto reads it and FinishTuto sets it. Popups and
 * narrative text each keep a single current item, and a new request replaces the previous one.
 */
using Valbezo.Game;
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class TutoManager : MonoBehaviour
{
    [SerializeField]
    private NarrativeText _narrativeTextPrefab;
    [HideInInspector]
    public bool shouldHideNarrativeAtPause = true;
    [SerializeField]
    protected GameObject _yetiLike;

    /// <summary>
    /// Static, so Instance gives the same manager to every caller and returns null before Awake has
    /// run or after OnDestroy has cleared it.
    /// </summary>
    private static InGameScene.InGameSceneAccessor _accessor = null;
    private NarrativeText _localNarrativeText;

    private Action _popupDismissedCallback;
    private bool _wasDisplayingNarrative;
    private bool _registeredOnExitScene;
    /// <summary>
    /// Pending delayed callbacks. An entry stays in the list until it fires.
    /// </summary>
    private List<WaitingAction> _waitingActions = new List<WaitingAction>();

	public virtual bool MissionIsNotLoosable { get { return true; } }
    public virtual bool MissionIsScripted { get { return false; } }
    public virtual bool MissionIsATuto { get { return true; } }
    public static bool TutoDeactivated
    {
        get { return false; }
    }

    public static TutoManager Instance
    {
        get
        {
            // Reads the manager through the scene accessor instead of a field of its own, so it
            // returns whatever Awake last stored there.
            return _accessor == null ? null : _accessor.InGameSceneInstance.TutoManagerInstance;
        }
    }

    protected virtual void OnDestroy()
    {
        // Detaches from the scene events if scene exit has not already done it, so a destroyed
        // manager is not called back.
        if (_registeredOnExitScene)
        {
            this.OnStartExitInGameScene();
        }
        _accessor.DismissAccessor();
        _accessor = null;
    }

    void Awake()
    {
        _accessor = InGameScene.GetInGameSceneAccessor();
        _accessor.InGameSceneInstance.TutoManagerInstance = this;
        // Adds to a counter of objects that have woken but not started while the wave manager is
        // missing or not ready. Start removes it again under the same test.
        if (WaveManager.Instance == null || !WaveManager.Instance.SceneIsReady)
        {
            WaveManager.NbDestinationZoneAndSpawnPointAwakenButNotStarted++;
        }
        InGameScene.PauseEvent += OnPause;
        InGameScene.ResumeEvent += OnResume;
        InGameScene.StartExitInGameSceneEvent += OnStartExitInGameScene;
        _registeredOnExitScene = true;
    }

    void Start()
    {
        this.ExtraStart();
        if (WaveManager.Instance == null || !WaveManager.Instance.SceneIsReady)
        {
            WaveManager.NbDestinationZoneAndSpawnPointAwakenButNotStarted--;
        }
    }

    void Update()
    {
        if(!InGameScene.Paused)
        {
            float dt = Time.deltaTime;
            // Each entry returns true once its callback has run, so RemoveAll drops fired timers
            // in the same pass that advances them. Paused frames add no time.
            _waitingActions.RemoveAll(delegate(WaitingAction waitingAction) { return waitingAction.Update(dt); });
        }
        this.ExtraUpdate();
    }

    public bool ShouldLaunchTuto( string tuto)
    {
        bool b;
        // Returns true when the setting is absent or stored as false. If "hasFinishedTutoShop" was
        // never written, GetStoredValue fails and the tutorial launches. Once FinishTuto stores
        // true, it is skipped.
        return ( !TutoDeactivated && (!UserSettings.Instance.GetStoredValue( EEnvDict.E_SETTINGS, tuto, out b) || !b));
    }

    public void FinishTuto( string tuto)
    {
        UserSettings.Instance.SetStoredValue( EEnvDict.E_SETTINGS, tuto, true);
    }

    public void DisplayYetiLike()
    {
        UIAnchor[] childAnchor = InGameYetiScreen.Instance.gameObject.GetComponentsInChildren<UIAnchor>();
        foreach (UIAnchor anchor in childAnchor)
        {
            // One copy of the prefab is added under every anchor with this name, not only the
            // first one found.
            if (anchor.name == "AnchorTopLeft")
            {
                GameObject yetiLike = NGUITools.AddChild(anchor.gameObject, _yetiLike);
                UIPanel panel = yetiLike.transform.GetComponent<UIPanel>();
                panel.transform.localPosition = new Vector3(0, 0, 0);
                // NGUI sends the named method to this object when the tween ends, and that call
                // removes the panel again.
                panel.GetComponentInChildren<TweenPosition>().eventReceiver = this.gameObject;
                panel.GetComponentInChildren<TweenPosition>().callWhenFinished = "YetiLikeHasBeenPlayed";
            }
        }
    }

    protected void YetiLikeHasBeenPlayed()
    {
        UIPanel[] childPanel = InGameYetiScreen.Instance.gameObject.GetComponentsInChildren<UIPanel>();
        foreach (UIPanel panel in childPanel)
        {
            // Unity adds "(Clone)" to the name of an instantiated object, so only spawned copies
            // are matched.
            if (panel.name == "Tuto_Cleared(Clone)")
            {
                Destroy(panel.gameObject);
            }
        }
    }

    protected virtual void ExtraUpdate()
    {
    }

    private void OnPause()
    {
        // Only acts when a narrative is showing. It is hidden during the pause and redisplayed on
        // resume, and the same instance is reused.
        if (shouldHideNarrativeAtPause && _wasDisplayingNarrative)
        {
            _localNarrativeText.Hide();
        }
    }

    private void OnResume()
    {
        if (shouldHideNarrativeAtPause && _wasDisplayingNarrative)
        {
            _localNarrativeText.DisplayText();
        }
    }

    private void OnStartExitInGameScene()
    {
        InGameScene.PauseEvent -= OnPause;
        InGameScene.ResumeEvent -= OnResume;
        InGameScene.StartExitInGameSceneEvent -= OnStartExitInGameScene;
        _registeredOnExitScene = false;
    }

    protected virtual void ExtraStart()
    {
    }

    public virtual void ResultScreenAction()
    {
        LoadingSceneManager.StartLoadingLevel("MainMenu");
    }

    public void Wait(float time, Action waitingCallback)
    {
        // Starts from an elapsed time of zero. A time of 0 fires on the next unpaused Update.
        WaitingAction delayedAction = new WaitingAction(time, waitingCallback);
        _waitingActions.Add(delayedAction);
    }
    
    public void DisplayPopup(AbstractValbezoPopup popup, Transform trans, string[] args, Action popupDismissedCallback)
    {
        if (popup != null)
        {
            // Only one callback is kept, so a second popup request replaces the callback of one
            // that is still open.
            _popupDismissedCallback = popupDismissedCallback;
            NotificationsManager.AskForPopup(popup, trans, args);
        }
        else
        {
            ValbezoDebug.LogWarning("[TutoManager] Null Popup!");
            // With no popup to show, the callback runs at once so the calling tutorial still moves
            // on.
            if (popupDismissedCallback != null)
            {
                popupDismissedCallback();
            }
        }
    }

    protected void DisplayNarrativeText(NarrativeTextInfo info, string debugLogMessage)
    {
        if (info != null)
        {
            if (_wasDisplayingNarrative && _localNarrativeText != null)
            {
                // Only one narrative instance exists at a time: the old one is destroyed before
                // its replacement is spawned.
                Destroy(_localNarrativeText.gameObject);
                _localNarrativeText = null;
            }
            this._wasDisplayingNarrative = true;
            this._localNarrativeText = Instantiate(_narrativeTextPrefab) as NarrativeText;
            string loc = info.locId;
            // With mouse input and the flag set, the mouse-specific id replaces locId. Otherwise
            // locId is used.
            if (info.useSpecificLocAccordingToInput && InputStateMachine.CurrentInputType == InputStateMachine.EInputType.MOUSE)
            {
                loc = info.specificMouseLocId;
            }
            // Chooses the timed overload when the flag is set, passing displayDuration. Otherwise
            // the untimed overload shows the text.
            if (info.duration)
            {
                this._localNarrativeText.DisplayWithText(loc, info.displayDuration);
            }
            else
            {
                this._localNarrativeText.DisplayWithText(loc);
            }
        }
        else
        {
            ValbezoDebug.LogWarning("[TutoManager] No narrative text!");
        }
    }

    protected void HideNarrativeText()
    {
        if (_localNarrativeText != null)
        {
            Destroy(_localNarrativeText.gameObject);
        }
        this._wasDisplayingNarrative = false;
        this._localNarrativeText = null;
    }

    public void PopupHasDisapeared()
    {
        if (_popupDismissedCallback != null)
        {
            // The field is cleared before the call so the callback can open another popup and
            // register a new callback without having it wiped.
            Action popupDismissedCallback = _popupDismissedCallback;
            _popupDismissedCallback = null;
            popupDismissedCallback();
        }
    }

    [Serializable]
    protected class NarrativeTextInfo
    {
        public string locId;
        public bool useSpecificLocAccordingToInput;
        public string specificMouseLocId;
        public bool duration;
        public float displayDuration;
    }

    private class WaitingAction
    {
        float _waitingTimeAccu;
        float _waitingTime;
        Action _waitingCallback;

        public WaitingAction(float time, Action waitingCallback)
        {
            this._waitingTimeAccu = 0;
            this._waitingTime = time;
            this._waitingCallback = waitingCallback;
        }

        public bool Update(float dt)
        {
            this._waitingTimeAccu += dt;
            // The timer fires on the first frame the total reaches the target. With time 1.0 and
            // frames of 0.4, the totals are 0.4, 0.8 and 1.2, so the callback runs on the third
            // frame and the entry is removed.
            if (this._waitingTimeAccu >= this._waitingTime)
            {
                this._waitingTimeAccu = 0;
                this._waitingCallback();
                return true;
            }
            return false;
        }
    }
}
