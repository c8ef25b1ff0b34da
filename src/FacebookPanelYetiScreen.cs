/*
 * Runs the Facebook panel: a connect/disconnect button, two page-like boxes and a one-time coin
 * bonus for each liked page. Like state is requested when the panel is enabled, when the app
 * resumes or when a login succeeds. _isAskingLike guards these three triggers so only one request
 * runs at a time. LikesConfirmation records which pages are liked, pays any unpaid bonus and
 * refreshes the UI. FacebookManager login and logout events are subscribed in Start and removed in
 * OnDestroy.
 */
using System;
using UnityEngine;
using Valbezo;
using Valbezo.Game;

public class FacebookPanelYetiScreen : MonoBehaviour
{
	/// <summary>
	/// Page IDs passed to RequestLikes and IsLiked, opened by the like buttons, and used as
	/// prefixes for the stored bonus flags.
	/// </summary>
	private const string ValbezoID = "MAKER_FACEBOOK_PAGE_ID"; 
	private const string AMAID = "PARTNER_FACEBOOK_PAGE_ID";
		
	[SerializeField]
	private AbstractValbezoPopup _popupConfirmPrefab;

	[SerializeField]
	private UIPanel _facebookPanel;

	[SerializeField]
	private UIPanel _mainMenuPanel;
	
	[SerializeField]
	private GameObject[] _likeSubBoxes;
	
	private UIButton _connectButton;
	private bool _isValbezoPageLiked;
	private bool _isAMAPageLiked;
	/// <summary>
	/// Set while a like request from OnEnable, OnApplicationPause or OnFacebookLogin is pending,
	/// and cleared by LikesConfirmation.
	/// </summary>
	private bool _isAskingLike;
	
	/// <summary>
	/// Coins paid once per liked page; the field is serialized, so an inspector value replaces 100.
	/// </summary>
	[SerializeField]
	private int GivenBonusDollar = 100;

	#region Init Method
	// The first opening's onSwitchMiddle comes before Start: the connect button is found on waking.
	private void Awake()
	{
		Init();
	}

	private void Start()
	{
		// These are static events, and the matching removal in OnDestroy stops them calling into a
		// destroyed panel.
		FacebookManager.loginSucceededEvent += OnFacebookLogin;
		FacebookManager.loggedOutEvent += OnFacebookLogout;
		
		updateUI();
	}
	
	private void OnDestroy()
	{
		FacebookManager.loginSucceededEvent -= OnFacebookLogin;
		FacebookManager.loggedOutEvent -= OnFacebookLogout;
	}
	
	private void OnEnable()
	{
		if (Facebook.Instance.IsSessionValid() && Facebook.Instance.IsPermissionAvailable ("user_likes") && ! _isAskingLike) 
		{
			_isAskingLike = true;
			ValbezoDebug.Log ("OnEnable RequestLikes");
			Facebook.Instance.RequestLikes(LikesConfirmation,AMAID,ValbezoID);
		}
	}
	
	private void onSwitchMiddle ()
	{
		updateUI ();
	}
	#endregion
	
	#region Callback Methods
	public void OnExit()
	{
		NavigationManager.LaunchSwitchStatic(_facebookPanel,_mainMenuPanel,ETransitionType.ETT_ANIM_PANEL_NEXT_MIDDLE);
	}

	private void Init()
	{
		UIButton[] buttons = GetComponentsInChildren<UIButton>();
		for (int i = 0; i < buttons.Length; i++) 
		{
			if(buttons[i].name.Equals("Button_Connect"))
			{
				_connectButton = buttons[i];
			}
		}
	}
	
	private void OnApplicationPause(bool bPause)
	{
		// Runs only on resume, when bPause is false, with the same checks as OnEnable.
		if (!bPause && Facebook.Instance.IsSessionValid() && Facebook.Instance.IsPermissionAvailable ("user_likes") && ! _isAskingLike) 
		{
			ValbezoDebug.Log ("[FacebookPanel] OnApplicationPause RequestLikes");
			_isAskingLike = true;
			Facebook.Instance.RequestLikes(LikesConfirmation, AMAID, ValbezoID);
		}
	}
	#endregion
	
	#region Bonus
	private void GiveBonusMoneyOnce(string page)
	{
		int givenFlag;

		// The flag key is the page ID plus Given. A missing flag means the bonus is unpaid, and
		// storing 1 afterwards stops any further payment for that page.
		if (!UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, page+"Given", out givenFlag))
		{
			Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give (GivenBonusDollar);

			UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, page+"Given", 1);
		}
	}
	#endregion
	
	#region Facebook Methods
	private void OnConnectClick()
	{
		ValbezoDebug.Log ("[FacebookPanel] OnConnectClick");

		Facebook facebook = Facebook.Instance;
		if (facebook != null) {
			if (facebook.IsSessionValid()) {

				// The confirm popup receives the title and description keys, this object's name
				// and the name of YesConfirm, the method that logs out.
				object[] args = new string[] { "FacebookMenu_DisconnectConfirmTitle", "FacebookMenu_DisconnectConfirmDesc", name, "YesConfirm" };
				NotificationsManager.AskForPopup (_popupConfirmPrefab, transform.parent.transform, args, true);
			} else {
				facebook.Login();		
			}
		}
	}
	
	private void YesConfirm()
	{
		// Logging out also clears both like flags, so both free-coin boxes show again.
		if (Facebook.Instance != null) {
			Facebook.Instance.Logout();
			_isAMAPageLiked = false;
			_isValbezoPageLiked = false;
			updateUI();
		}
	}
	
	private void OnLikeClick(string ID)
	{
		// Without a session, or with user_likes already granted, the page opens at once. Otherwise
		// likes are requested first, and the page opens only if that request succeeds.
		if (!Facebook.Instance.IsSessionValid() || (Facebook.Instance.IsPermissionAvailable ("user_likes")))
		{
			Application.OpenURL("https://www.facebook.com/"+ID);
		}
		else
		{
			Facebook.Instance.RequestLikes((bool res) => {
				LikesConfirmation(res);

				if (res)
				{
					Application.OpenURL("https://www.facebook.com/"+ID);
				}
			},AMAID, ValbezoID);
		}
	}
	
	private void OnAMALikeClick()
	{
		OnLikeClick(AMAID);
	}
	
	private void OnValbezoLikeClick()
	{
		OnLikeClick(ValbezoID);
	}
	
	private void updateUI()
	{
		// Boxes are matched by name substring, and a box is hidden once its page is liked. Any
		// other name only logs a warning.
		foreach(GameObject subBox in _likeSubBoxes)
		{
			if(subBox.name.Contains("FreeCoins_AMA"))
			{
				subBox.SetActive(!_isAMAPageLiked);
			}
			else if(subBox.name.Contains("FreeCoins_Valbezo"))
			{
				subBox.SetActive(!_isValbezoPageLiked);
			}
			else
			{
				Debug.LogWarning ("[FacebookPanel] Couldn't handle sub box '" + subBox.name + "'");
			}
		}

		if(Facebook.Instance.IsSessionValid())
		{
			_connectButton.GetComponentInChildren<UILabelValbezo>().KeyLoc = "FacebookMenu_Connected";
		}
		else
		{
			_connectButton.GetComponentInChildren<UILabelValbezo>().KeyLoc = "FacebookMenu_Connect";
		}
	}
	
	private void LikesConfirmation(bool success)
	{
		Facebook facebook = Facebook.Instance;
		// On failure the like flags keep their old values, but the UI is still refreshed and
		// _isAskingLike is cleared so a later trigger can ask again.
		if(success)
		{
			_isAMAPageLiked = facebook.IsLiked(AMAID);
			_isValbezoPageLiked = facebook.IsLiked(ValbezoID);
			
			if(_isAMAPageLiked)
			{
				GiveBonusMoneyOnce(AMAID);
			}
			if(_isValbezoPageLiked)
			{
				GiveBonusMoneyOnce(ValbezoID);
			}
		}
		updateUI ();
		_isAskingLike = false;
	}
	
	private void OnFacebookLogin ()
	{
		if (! _isAskingLike && Facebook.Instance.IsPermissionAvailable ("user_likes")) 
		{
			_isAskingLike = true;
			ValbezoDebug.Log ("OnFacebookLogin RequestLikes");
			Facebook.Instance.RequestLikes(LikesConfirmation,AMAID,ValbezoID);
		}
		
		updateUI();
	}
	
	private void OnFacebookLogout ()
	{
		updateUI();
	}
	#endregion
}
