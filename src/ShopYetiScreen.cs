/*! \file 	 ShopYetiScreen.cs
 *  \brief   Define the Shop screen
 * 
 *  All purpuse of this class to manage the shop screen
 */

using Valbezo;
using UnityEngine;


/**
* Define the Shop screen
* 
*	This classe manage all the shop items ( power, boosts, goods, promotion) and back and offers buttons 
*	This view has POPUPS.
*	This view has TRANSITIONS
*/
public class ShopYetiScreen : MonoBehaviour
{
    /// <summary>
    /// Shared across instances; Instance reads the screen back through this accessor, so it is null
    /// until an Awake has run.
    /// </summary>
    private static InGameScene.InGameSceneAccessor _accessor = null;


    public static ShopYetiScreen Instance
    {
        get { return ( _accessor == null ? null : _accessor.InGameSceneInstance.ShopHUDInstance ); }
    }

    /// <summary>
    /// Registers this component as the scene's shop HUD, which is what Instance returns.
    /// </summary>
    private void Awake()
    {
        _accessor = InGameScene.GetInGameSceneAccessor();
        _accessor.InGameSceneInstance.ShopHUDInstance = this;

    }

    #region interns

    #region TMP

    #endregion

    #region unity

    [SerializeField]
    private UIPanel _shopPanel;

    [SerializeField]
    private UIPanel _mainMenu;

    [SerializeField]
    private UIPanel _offersMenu;

    [SerializeField]
    private UIPanel _powersPanel;

    [SerializeField]
    private UIPanel _boostsPanel;

    [SerializeField]
    private UIPanel _consumsPanel;

    [SerializeField]
    private UIPanel _goldPanel;

    [SerializeField]
    private UIButton _powersButton;

    [SerializeField]
    private UIButton _boostsButton;

    [SerializeField]
    private UIButton _consumsButton;

    [SerializeField]
    private UIButton _goldButton;

    [SerializeField]
    private UILabel _labelMoney;

    /// <summary>
    /// Indexed like shop (0 powers, 1 boosts, 2 consumables, 3 gold) and used as each tab label's
    /// colour while that tab is active.
    /// </summary>
    [SerializeField]
    private Color[] _colorEnableButtons = new Color[4];

    [SerializeField]
    private Color _colorDisableButtons = Color.grey;

    [SerializeField]
    private UILabel[] _buttonNameLabel = new UILabel[4];

    /// <summary>
    /// Lets CheckDesactivateStaticClip turn the powers panel's clipping back on only at the first
    /// tab change after InitEnable.
    /// </summary>
    bool _alreadyDesactivate = false;

    private string[] names = new string[4];
    private string[] spritesNames = new string[4];
    private UIButton[] buttons = new UIButton[4];
    private UIPanel[] shop = new UIPanel[4];
    private float _durationSlide;
    [SerializeField]
    private UISprite[] _spriteButton = new UISprite[4];

    /// <summary>
    /// True until Start has run Init. Unity calls OnEnable before Start, so the first OnEnable must
    /// not call InitEnable before the arrays are filled.
    /// </summary>
    bool _firstGame = true;
    private bool _slideRight;
    /// <summary>
    /// Index into shop, buttons, _spriteButton and _buttonNameLabel of the tab on screen.
    /// </summary>
    private int _currentPanel;
    string _itemToOpenFirst = string.Empty;

    Vector3 _positionOnBegan = new Vector3(0, 0, 0);
    Vector3 _positionOnEnd = new Vector3(0, 0, 0);

    [SerializeField]
    float _durationMaxAuthorisedForSlide = 1.0f;
    /// <summary>
    /// Minimum horizontal-to-vertical ratio for a swipe to count as horizontal.
    /// </summary>
    [SerializeField]
    float _ratioGapAuthorisedOnY = 2.0f;
    [SerializeField]
    float _minimalLengthOnSlide = 10.0f;

    #endregion


    #endregion

    #region events


    /**
    * Define the backward in the navigation manager
    */
    public void OnBack()
    {
        // Ignored while a transition is running.
        if(!NavigationManager.IsSwitching)
            LeavePanel( _mainMenu );
    }

    /// <summary>
    /// The current tab's static clipping is turned off for the slide. FinishTransition restores it,
    /// called by the destination's tween when that tween ends.
    /// </summary>
    private void LeavePanel(UIPanel dest)
    {
        shop[_currentPanel].GetComponent<StaticClippingDuringTransitions>().Desactivate = true;
        NavigationManager.LaunchSwitchStatic( shop[_currentPanel], dest, ETransitionType.ETT_ANIM_PANEL_NEXT_MIDDLE );
        MovePanelShop( dest );
    }

    /**
    \brief  To access to the offers menu
   * 
   * Define the forward in the navigation manager
   */
    public void OnOffers()
    {
        // Records this panel on the offers screen before sliding to it.
        _offersMenu.GetComponent<OffersYetiScreen>().SourcePanel = gameObject.GetComponent<UIPanel>();
        LeavePanel( _offersMenu );
    }

    /// <summary>
    /// Runs when the destination's tween finishes: it hides the shop panel, restores the current
    /// tab's clipping and clears every tab highlight, so InitEnable must set them again when the
    /// shop reopens.
    /// </summary>
    private void FinishTransition()
    {
        NavigationManager.SetActiveState( _shopPanel.transform, false );

        shop[_currentPanel].GetComponent<StaticClippingDuringTransitions>().Desactivate = false;

        for(int i = 0; i < shop.Length; ++i)
        {
            _spriteButton[i].enabled = false;
            _buttonNameLabel[i].color = _colorDisableButtons;
        }
    }


    /// <summary>
    /// Both tweens last 0.5 s with EaseOut and move by one screen width, activeHeight times the
    /// first camera's aspect. With activeHeight 640 and aspect 1.5, the destination enters from x =
    /// 960 to 0 while the shop leaves from 0 to -960.
    /// </summary>
    private void MovePanelShop(UIPanel dest)
    {
        UIRoot root = ((UIRoot)GameObject.FindObjectOfType(typeof( UIRoot ) ) );
        float height = root.activeHeight;
        Vector3 from = new Vector3(0, 0, 0);
        Vector3 to = new Vector3(0, 0, 0);
        Vector3 shopFrom = new Vector3(0, 0, 0);
        Vector3 shopTo = new Vector3(0, 0, 0 );


        float aspect = Camera.allCameras[0].aspect;
        from.Set( height* aspect, 0, 0 );
        shopTo.Set( -height*aspect, 0, 0 );
        float duration = 0.500f;
        UITweener.Method method = UITweener.Method.EaseOut;
        dest.transform.localPosition.Set(0, ( -height ), 0 );
        UITweener tween = dest.gameObject.AddComponent<TweenPosition>();
        tween.duration = duration;
        (( TweenPosition ) tween ).from = from;
        ( ( TweenPosition ) tween ).to = to;
        // Only the destination tween reports back, so FinishTransition runs once per move.
        tween.eventReceiver = this.gameObject;
        tween.callWhenFinished = "FinishTransition";
        tween.Play( true );
        tween.method = method;

        UITweener shopTween = _shopPanel.gameObject.AddComponent<TweenPosition>();
        shopTween.duration = duration;
        ( ( TweenPosition ) shopTween ).from = shopFrom;
        ( ( TweenPosition ) shopTween ).to = shopTo;
        shopTween.Play( true );
        shopTween.method = method;
    }

    /**
    \brief Initialize the shop objects 
    */
    private void Init()
    {
        // The index order here must match OnPowers (0), OnBoosts (1), OnConsums (2) and OnGold
        // (3), and the inspector arrays must be filled in that same order.
        shop[0] = _powersPanel;
        shop[1] = _boostsPanel;
        shop[2] = _consumsPanel;
        shop[3] = _goldPanel;
        names[0] = "Powers";
        names[1] = "Boosts";
        names[2] = "Consumable";
        names[3] = "Gold";
        buttons[0] = _powersButton;
        buttons[1] = _boostsButton;
        buttons[2] = _consumsButton;
        buttons[3] = _goldButton;

        spritesNames[0] = "Y_Infos_Powers";
        spritesNames[1] = "Y_Infos_Boosts";
        spritesNames[2] = "Y_Infos_Goods";
        spritesNames[3] = "Y_Infos_Promos";

        InitEnable();


    }

    /// <summary>
    /// Init ends with InitEnable, so the first showing is set up here and later ones in OnEnable.
    /// </summary>
    void Start()
    {
        Init();
        _firstGame = false;
    }

    void OnEnable()
    {
        if(!_firstGame)
        {
            InitEnable();
        }
        // The money label follows Shop changes only while enabled; InitEnable reads the current
        // total to cover changes made while disabled.
        Shop.Instance.moneyHasChangedEvent += MoneyTotalHasChanged;
    }

    void OnDisable()
    {
        Shop.Instance.moneyHasChangedEvent -= MoneyTotalHasChanged;
    }


    /**
	* It's the method called when the money has changed
    */
    public void MoneyTotalHasChanged(int newMoney)
    {
        _labelMoney.text = newMoney.ToString();
    }

    #endregion

    #region public

    public string ItemToOpenFirst
    {
        set { _itemToOpenFirst = value; }
    }

    /// <summary>
    /// Returns the powers panel's list whichever tab is current.
    /// </summary>
    public ShopItemYetiScreen GetCurrentShopItemScreen()
    {
        return _powersPanel.GetComponent<ShopItemYetiScreen>();
    }

    /// <summary>
    /// Resets the shop to the powers tab each time it opens. The pending ItemToOpenFirst is handed
    /// to the powers list once and cleared, and that panel's static clipping stays off until the
    /// first tab change.
    /// </summary>
    private void InitEnable()
    {
        _labelMoney.text = Shop.Instance.CurrentMoney.ToString();

        _currentPanel = 0;
        _alreadyDesactivate = false;

        _powersPanel.GetComponent<StaticClippingDuringTransitions>().Desactivate = true;
        _powersPanel.GetComponent<ShopItemYetiScreen>().ItemToOpenFirst = _itemToOpenFirst;
        _itemToOpenFirst = string.Empty;

        // A null source makes this a plain entry into the powers panel with no outgoing panel.
        NavigationManager.LaunchSwitchStatic( null, _powersPanel, ETransitionType.ETT_ANIM_PANEL_NEXT_MIDDLE );

        _buttonNameLabel[0].color = _colorEnableButtons[0];
        _spriteButton[0].enabled = true;
        // Index 0 is the powers tab, so only its highlight stays on and only its button stays off.
        for(int i = 1; i < shop.Length; ++i)
        {
            _spriteButton[i].enabled = false;
            buttons[i].enabled = true;
        }
        buttons[0].enabled = false;
    }

    private void CheckDesactivateStaticClip()
    {
        if(!_alreadyDesactivate)
        {
            _powersPanel.GetComponent<StaticClippingDuringTransitions>().Desactivate = false;
            _alreadyDesactivate = true;
        }
    }

    #endregion

    #region const


    #endregion


    #region INTERN

    #region TMP

    /// <summary>
    /// Matches buttons by GameObject name; every other UIButton under this screen has its collider,
    /// component and colour switched together.
    /// </summary>
    public void EnableAllButtonsExceptParam(bool enable, string buttonOn)
    {
        UIButton[] allButtons = GetComponentsInChildren<UIButton>();
        foreach(UIButton button in allButtons)
        {
            if(button.name != buttonOn)
            {
                button.collider.enabled = enable;
                button.enabled = enable;
                button.UpdateColor(enable, true);
            }
        }
    }

    #endregion

    #region intern function

    void EnablePanels(int nextPanel)
    {

        // The first tab change after InitEnable turns the powers panel's clipping back on.
        CheckDesactivateStaticClip();
        if(!NavigationManager.IsSwitching)
        {
            // Moving to a higher index slides to the next panel and to a lower one to the previous;
            // a switch already running ignores the request.
            if(_currentPanel <= nextPanel)
                NavigationManager.LaunchSwitchStatic( shop[_currentPanel], shop[nextPanel], ETransitionType.ETT_ANIM_PANEL_NEXT_MIDDLE );
            else
                NavigationManager.LaunchSwitchStatic( shop[_currentPanel], shop[nextPanel], ETransitionType.ETT_ANIM_PANEL_PREVIOUS_MIDDLE );

            _currentPanel = nextPanel;
        }


    }

    /// <summary>
    /// The chosen tab is highlighted and its button disabled, so pressing it again does nothing;
    /// the old tab gets its button back.
    /// </summary>
    private void OnSwitchShop(int nextPanel)
    {
        // Out-of-range indices from swipes past either end are ignored, as are the current tab and
        // any request while a switch is running.
        if(_currentPanel != nextPanel && nextPanel > -1 && nextPanel < shop.Length && !NavigationManager.IsSwitching)
        {
            _spriteButton[nextPanel].enabled = true;
            _buttonNameLabel[nextPanel].color = _colorEnableButtons[nextPanel];
            buttons[nextPanel].enabled = false;

            _spriteButton[_currentPanel].enabled = false;
            _buttonNameLabel[_currentPanel].color = _colorDisableButtons;
            buttons[_currentPanel].enabled = true;

            EnablePanels( nextPanel );
        }
    }

    public void OnPowers()
    {
        OnSwitchShop( 0 );
    }

    public void OnBoosts()
    {
        OnSwitchShop( 1 );
    }

    public void OnConsums()
    {
        OnSwitchShop( 2 );
    }

    public void OnGold()
    {
        // In a build whose application type is "premium", the gold tab is replaced by the offers
        // menu.
        if (BuildConfigVariables.Instance != null
            && BuildConfigVariables.Instance.GetVariable("valbezo.application.type") == "premium")
        {
            OnOffers();
        }
        else
        {
            OnSwitchShop( 3 );
        }
    }

    /// <summary>
    /// Makes the same choice as OnGold.
    /// </summary>
    public void GetMoreCoins()
    {
        if (BuildConfigVariables.Instance != null 
            && BuildConfigVariables.Instance.GetVariable("valbezo.application.type") == "premium")
        {
            OnOffers();
        }
        else
        {
            OnSwitchShop( 3 );
        }
    }

    /// <summary>
    /// A swipe whose end lies left of its start moves to the next tab, and the reverse to the
    /// previous one; OnSwitchShop ignores -1 or 4.
    /// </summary>
    void SlidePanel()
    {
        if(CheckSlideHorizontal() && TimeForSlideNotTooLong())
        {
            if(_slideRight)
            {
                OnSwitchShop( _currentPanel + 1 );
            }
            else
            {
                OnSwitchShop( _currentPanel - 1 );
            }
            ValbezoDebug.LogError( "Slide horizontal !" );
        }
    }

    /// <summary>
    /// The limit defaults to 1.0.
    /// </summary>
    bool TimeForSlideNotTooLong()
    {
        return _durationSlide <= _durationMaxAuthorisedForSlide;
    }

    /// <summary>
    /// A swipe needs more than _minimalLengthOnSlide horizontally and a horizontal-to-vertical gap
    /// ratio of at least _ratioGapAuthorisedOnY. With the defaults, a gap of 30 by 10 gives 3 and
    /// passes, while 30 by 20 gives 1.5 and fails.
    /// </summary>
    bool CheckSlideHorizontal()
    {
        InGameCursor touch = InGameCursor.Instance;
        _positionOnEnd = touch.PositionOnClosestGround;
        float gapOnX = System.Math.Abs( _positionOnBegan.x - _positionOnEnd.x );
        _slideRight = false;
        // A start to the right of the end means a right-to-left movement.
        if(_positionOnBegan.x > _positionOnEnd.x)
        {
            _slideRight = true;
        }

        if(gapOnX > _minimalLengthOnSlide)
        {
            float gapOnY = System.Math.Abs( _positionOnBegan.y - _positionOnEnd.y );
            float ratio = float.MaxValue;
            // A purely horizontal swipe (no vertical gap) is the most horizontal one and passes the ratio test.
            if(gapOnY != 0)
            {
                ratio = gapOnX / gapOnY;
            }

            if(ratio >= _ratioGapAuthorisedOnY)
            {
                return true;
            }

        }
        return false;

    }

    public void OnFreeCoins()
    {
     
    }

    #endregion

    #endregion

}
