/*
 * Asks whether to quit the application. Yes tells InGameScene that the scene is being left and
 * then quits. No, like the back action, closes the popup and messages a named target. ShowPopup
 * takes exactly four arguments: the title key, the description key, the target's name and the no
 * method.
 */
using UnityEngine;

namespace Valbezo
{
    public class PopupConfirmExitGame : AbstractValbezoPopup
    {
        public UILabel titleLabel;
        public UILabel descLabel;

        public GameObject _target;
        public string _targetYesFunctionName;

        public string _targetNoFunctionName;

        private void OnClickNo()
        {
            OnFinish();
            // The popup object is the argument; DontRequireReceiver lets a target without that
            // method pass silently.
            _target.gameObject.SendMessage(_targetNoFunctionName, base.gameObject, SendMessageOptions.DontRequireReceiver);
        }

        private void OnClickYes()
        {
            ValbezoDebug.Log("[Menu] we quit");
            // InGameScene is told before Application.Quit, which does nothing when run in the
            // editor.
            InGameScene.WillExitInGameScene();

            Application.Quit();
        }

        public override void ShowPopup(params object[] args)
        {
            if (args == null)
            {
                return;
            }

            //check arguments
            if (args.Length != 4)
            {
                ValbezoDebug.Log("I need a title, a desc key loc, a target name and a no function target name.");
            }
            else
            {
                titleLabel.GetComponent<UILabelValbezo>().KeyLoc = args[0] as string;
                descLabel.GetComponent<UILabelValbezo>().KeyLoc = args[1] as string;
                _target = GameObject.Find(args[2] as string);
                _targetNoFunctionName = (args[3] as string);
            }
        }

        public override void OnBackActionCalled()
        {
            OnClickNo();
        }
    }
}
