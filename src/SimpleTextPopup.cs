using UnityEngine;

/// <summary>
/// Simple text popup.
/// </summary>
public class SimpleTextPopup : AbstractValbezoPopup
{
    public UILabel titleLabel;
    public UILabel descLabel;

    // To manage the pause of the game if the popup was launched in an active game
    private bool _wasPausedBeforeShowPopup = false;

    /// <summary>
    /// Closing also resumes the game, but only if it was running when the popup opened, so an
    /// earlier pause is kept.
    /// </summary>
    private void OnClickOK()
    {
        OnFinish();

        //if the popup is used in game and the game was not paused before then resume the game
        if ((InGameScene.IsInGame) && (!_wasPausedBeforeShowPopup))
        {
            InGameScene.Resume();
        }
    }

    /// <summary>
    /// Expects exactly a title key and a description key; with any other count the labels stay as
    /// they were and the game is not paused.
    /// </summary>
    public override void ShowPopup(params object[] args)
    {
        if (args == null)
        {
            return;
        }

        //check arguments
        if (args.Length != 2)
        {
            ValbezoDebug.Log("I need a title and desc key loc");
        }
        else
        {
            titleLabel.GetComponent<UILabelValbezo>().KeyLoc = args[0] as string;
            descLabel.GetComponent<UILabelValbezo>().KeyLoc = args[1] as string;


            //if the popup is used in game, then pause the game if it was not already paused
            _wasPausedBeforeShowPopup = ((InGameScene.IsInGame) && (InGameScene.Paused));
            if (InGameScene.IsInGame)
            {
                InGameScene.Pause();
            }
        }
    }

    public override void OnBackActionCalled()
    {
        OnClickOK();
    }
}
