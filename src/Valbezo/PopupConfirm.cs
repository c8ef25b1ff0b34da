/*
 * Yes/no confirmation popup whose texts come from localization keys. A yes answer is sent as a
 * message to a scene object chosen by name. ShowPopup stores the target and method name, and
 * OnClickYes closes the popup before sending.
 */
using UnityEngine;

namespace Valbezo
{
    public class PopupConfirm : AbstractValbezoPopup
    {
        public UILabel titleLabel;
        public UILabel descLabel;
        public UIButtonMessage yesButton;

        // Target associated to yes click.
        public GameObject _target;
        public string _targetFunctionName;

        private void OnClickNo()
        {
            OnFinish();
        }

        private void OnClickYes()
        {
            OnFinish();
            // The popup's own GameObject is passed as the argument, and DontRequireReceiver lets a
            // target without that method pass silently.
            _target.gameObject.SendMessage(_targetFunctionName, base.gameObject, SendMessageOptions.DontRequireReceiver);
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
                ValbezoDebug.Log("I need a title, a desc key loc, a target name, and a function target name.");
            }
            else
            {
                if (titleLabel != null)
                {
                    titleLabel.GetComponent<UILabelValbezo>().KeyLoc = args[0] as string;
                }

                if (descLabel != null)
                {
                    descLabel.GetComponent<UILabelValbezo>().KeyLoc = args[1] as string;
                }

                // args[2] is a scene object name resolved with GameObject.Find, and args[3] is the
                // method sent to it on yes.
                _target = GameObject.Find(args[2] as string);
                _targetFunctionName = (args[3] as string);
            }
        }

        public override void OnBackActionCalled()
        {
            // Back counts as a no answer.
            OnClickNo();
        }
    }
}
