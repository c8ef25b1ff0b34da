/*
 * Drives a profile screen with two sub-panels (stats and collections), switched through
 * NavigationManager transitions, plus a slide-out back to the main menu. Start fills the panel and
 * sprite arrays, then each later enable resets the screen to the collections panel. _currentPanel
 * indexes the _profil, _sprite and _dragPanels arrays in step, so the three must stay aligned.
 * Going back tweens both panels sideways, and the menu tween's finish callback deactivates this
 * screen.
 */
using UnityEngine;



public class ProfilYetiScreen : MonoBehaviour {

	[SerializeField]
	private UIPanel _profilPanel = null;
	
	[SerializeField]
	private UIPanel _mainMenu	 = null;

	[SerializeField]
	private UIPanel _statsPanel	 = null;
	
	[SerializeField]
	private UIPanel _collectionsPanel = null;

	private UIPanel[] _profil = new UIPanel[4];

	[SerializeField]
	private UIDraggablePanel[] _dragPanels = new UIDraggablePanel[2];
	
	[SerializeField]
	private UISprite _statsSprite = null;
	
	[SerializeField]
	private UISprite _collectionsSprite = null;

	private UISprite[] _sprite = new UISprite[2];

	/// <summary>
	/// Stays true until Start runs, so the first OnEnable, which Unity calls before Start, skips
	/// InitEnable while the arrays are still empty.
	/// </summary>
	private bool _firstGame = true;

	private int _currentPanel = (int)Profil_Yeti.COLLECTION;
	
	/// <summary>
	/// Makes sure the collections panel's static clipping is switched back on only at the first tab
	/// switch after each enable.
	/// </summary>
	private bool _alreadyDesactivate = false;

	public void	OnBack()
	{
		if ( NavigationManager.IsSwitching )
			return;
		// Clipping on the leaving panel is suspended for the transition and restored in
		// FinishTransition.
		_profil[_currentPanel].GetComponent<StaticClippingDuringTransitions>().Desactivate = true;
		NavigationManager.LaunchSwitchStatic( _profil[_currentPanel] , null, ETransitionType.ETT_ANIM_PANEL_NEXT_MIDDLE);
		NavigationManager.SetActiveState(_mainMenu.transform, true);
		_mainMenu.SendMessage("onSwitchMiddle");
		// The slide below must follow the state changes above, since its finish callback hides
		// this screen.
		MovePanelShop();
	}

	/// <summary>
	/// Invoked by name from the main menu tween in MovePanelShop, so renaming it silently breaks
	/// the hide step.
	/// </summary>
	private void FinishTransition()
	{
		NavigationManager.SetActiveState( _profilPanel.transform , false );
		_profil[_currentPanel].GetComponent<StaticClippingDuringTransitions>().Desactivate = false;
	}

	/// <summary>
	/// Both panels move by one screen width, scale times aspect; with activeHeight 768 and aspect
	/// 1.5 the menu slides in from x=1152 to 0 while the profile panel slides from 0 to -1152.
	/// </summary>
	private void MovePanelShop()
	{			

		UIRoot mRoot 			= (UIRoot)FindObjectOfType(typeof(UIRoot));
		int scale				= mRoot.activeHeight;
		Vector3 menuFrom		= new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 menuTo 			= new Vector3(0.0f, 0.0f, 0.0f);
		
		Vector3 profilFrom 		= new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 profilTo 		= new Vector3(0.0f, 0.0f, 0.0f);

		float aspect 			= Camera.allCameras[0].aspect;
		menuFrom.Set(scale * aspect, 0 , 0.0f);
		profilTo.Set	(-scale * aspect, 0.0f , 0.0f);
		
		float time				= 0.5f;
		
		UITweener.Method method = UITweener.Method.EaseOut;

		_mainMenu.transform.localPosition = new Vector3(0,-scale,0); // in order to avoid clipping
		TweenPosition tweenBack		= _mainMenu.gameObject.AddComponent<TweenPosition>();
		tweenBack.duration 			= time;
		tweenBack.from 				= menuFrom;
		tweenBack.to 				= menuTo;
		tweenBack.eventReceiver 	= gameObject;
		tweenBack.callWhenFinished	= "FinishTransition";//ne pas renommer

		// The easing method is assigned after Play; both tweens share the same 0.5 second
		// duration.
		tweenBack.Play (true);
		tweenBack.method = method;
		
		TweenPosition tweenPanel	= _profilPanel.gameObject.AddComponent<TweenPosition>();
		tweenPanel.duration 		= time;
		tweenPanel.from 			= profilFrom;
		tweenPanel.to 				= profilTo;
		
		tweenPanel.Play (true);
		tweenPanel.method = method;
	}

	private void		Init	()
	{
		_profil[(int)Profil_Yeti.STATS] = _statsPanel;
		_profil[(int)Profil_Yeti.COLLECTION] = _collectionsPanel;

		_sprite[(int)Profil_Yeti.STATS] = _statsSprite;
		_sprite[(int)Profil_Yeti.COLLECTION] = _collectionsSprite;
		InitEnable();
	}

	private void		Start	()
	{
		Init();
		_firstGame = false;
	}

	private void OnEnable()
	{			
		if (!_firstGame)
			InitEnable();
	}

	/// <summary>
	/// Always resets to the collections tab and plays its entry transition, with static clipping
	/// suspended until the first tab switch.
	/// </summary>
	private void		InitEnable	()
	{
		_currentPanel = (int)Profil_Yeti.COLLECTION;
		_sprite[(int)Profil_Yeti.STATS].enabled = false;
		_sprite[(int)Profil_Yeti.COLLECTION].enabled = true;

		_alreadyDesactivate = false;
		_collectionsPanel.GetComponent<StaticClippingDuringTransitions>().Desactivate = true;
		NavigationManager.LaunchSwitchStatic( null , _collectionsPanel , ETransitionType.ETT_ANIM_PANEL_NEXT_MIDDLE);
	}

	private void		CheckDesactivateStaticClip()
	{
		if (!_alreadyDesactivate)
		{
			_collectionsPanel.GetComponent<StaticClippingDuringTransitions>().Desactivate = false;
			_alreadyDesactivate = true;
		}
	}

	private void		EnablePanels	( int nextPanel )
	{
		// Runs before the IsSwitching guard, so clipping is restored even when the switch itself
		// is refused.
		CheckDesactivateStaticClip();
		if ( NavigationManager.IsSwitching )
			return;
		_dragPanels[_currentPanel].RestrictWithinBounds(true);
		// Moving to an equal or higher index plays the "next" animation, and a lower index plays
		// "previous".
		if ( _currentPanel <= nextPanel )
			NavigationManager.LaunchSwitchStatic( _profil[_currentPanel] , _profil[nextPanel] , ETransitionType.ETT_ANIM_PANEL_NEXT_MIDDLE);
		else
			NavigationManager.LaunchSwitchStatic( _profil[_currentPanel] , _profil[nextPanel] , ETransitionType.ETT_ANIM_PANEL_PREVIOUS_MIDDLE);
		_sprite[_currentPanel].enabled = false;
		_sprite[nextPanel].enabled = true;
		_currentPanel = nextPanel;
	}

	private void		OnSwitchProfil	( int state )
	{
		// Ignores a request for the tab already shown or any index outside 0 to 1.
		if (_currentPanel != state && state > -1 && state < 2)
		{
			EnablePanels( state );
		}
	}

	public void OnStats()
	{
		OnSwitchProfil((int)Profil_Yeti.STATS);
	}

	public void OnCollection()
	{
		OnSwitchProfil( (int)Profil_Yeti.COLLECTION);
	}
}
