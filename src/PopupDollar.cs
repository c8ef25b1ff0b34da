/**
 *	Manual shop for dollar.
 *  Display depending on the build type:
 *	- If the build has in-apps, the in-app shop is shown
 *	- If it's the premium build, the no in-app content is shown instead
 */
using UnityEngine;
using Valbezo;
using Valbezo.Game;

public class PopupDollar : AbstractValbezoPopup
{
    private bool _wasPausedBeforeShowPopup;

    [SerializeField] GameObject _inAppGameObject;
    [SerializeField] GameObject _noInAppGameObject;


    /// <summary>
    /// A build counts as having in-apps unless the build variable is present and equals "premium";
    /// a missing variable means in-apps are shown.
    /// </summary>
    public override void ShowPopup(params object[] args)
    {
        bool hasInApps = true;
        if (BuildConfigVariables.Instance.ContainsVariable("valbezo.application.type"))
        {
            hasInApps = !BuildConfigVariables.Instance["valbezo.application.type"].Equals("premium");
        }

        //Show the in-app shop if the build has in-apps, the no in-app content otherwise
        if (_inAppGameObject != null)
        {
            _inAppGameObject.SetActive(hasInApps);
        }

        if (_noInAppGameObject != null)
        {
            _noInAppGameObject.SetActive(!hasInApps);
        }

        //Pause
        _wasPausedBeforeShowPopup = ((InGameScene.IsInGame) && (InGameScene.Paused));
        if (InGameScene.IsInGame)
        {
            InGameScene.Pause();
        }
    }

    /// <summary>
    /// Shared by the exit button and the back action; resumes only a game this popup paused itself.
    /// </summary>
    private void OnExit()
    {
        OnFinish();

        //resume game only if it was not paused at creation of this popup
        if ((InGameScene.IsInGame) && (!_wasPausedBeforeShowPopup))
        {
            InGameScene.Resume();
        }
    }

    public override void OnBackActionCalled()
    {
        OnExit();
    }
}
