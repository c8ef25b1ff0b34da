/*
 * Fills the UILabel on the same object with one value read from the Game settings under
 * _saveEntry, formatted according to _format. The label changes only when Init is called. Each
 * format writes its own fallback text and returns early when the lookup fails.
 */
using UnityEngine;
using LitJson;
using Valbezo.Game;

public class StatsFormater : MonoBehaviour
{
    /// <summary>
    /// Format.
    /// </summary>
    private enum EFormat
    {
        E_MONEY, //dollard symbol will be added
        E_INT, //formaation with a simple int (e.g. "123" for "123" )
        E_TIME, //add zero if needed and a ":" info
        E_TEXT, //no formattation, just text
        E_PLUSONE, //same as E_INT, but with the value +1 ("124" for "123" )
    }

    /// <summary>
    /// Save entry which contains the data
    /// </summary>
    [SerializeField]
    private string _saveEntry;

    /// <summary>
    /// Format.
    /// </summary>
    [SerializeField]
    private EFormat _format = EFormat.E_TEXT;

    public void Init()
    {
        int value = 0;
        string text = string.Empty;
        float time = 0f;

        switch (_format)
        {
            case EFormat.E_MONEY:
                value = 0;

                // A failed lookup shows 0$; a stored 250 becomes 250$.
                if (!UserSettings.Instance.GetStoredValue(EEnvDict.Game, _saveEntry, out value))
                {
                    GetComponent<UILabel>().text = "0$";
                    return;
                }

                GetComponent<UILabel>().text = value + "$";
                break;

            case EFormat.E_INT:
                value = 0;

                if (!UserSettings.Instance.GetStoredValue(EEnvDict.Game, _saveEntry, out value))
                {
                    GetComponent<UILabel>().text = "0";
                    return;
                }

                GetComponent<UILabel>().text = value.ToString();
                break;

            case EFormat.E_PLUSONE:
                // Plus one
                value = 0;

                // A failed lookup counts as 0 and so shows 1; a stored 4 shows 5.
                if (!UserSettings.Instance.GetStoredValue(EEnvDict.Game, _saveEntry, out value))
                {
                    GetComponent<UILabel>().text = "1";
                    return;
                }

                GetComponent<UILabel>().text = (value + 1).ToString();
                break;

            case EFormat.E_TEXT:
                text = string.Empty;

                // A failed lookup clears the label instead of leaving its previous text.
                if (!UserSettings.Instance.GetStoredValue(EEnvDict.Game, _saveEntry, out text))
                {
                    GetComponent<UILabel>().text = string.Empty;
                    return;
                }

                GetComponent<UILabel>().text = text;
                break;

            case EFormat.E_TIME:
                time = 0f;

                if (!UserSettings.Instance.GetStoredValue(EEnvDict.Game, _saveEntry, out time))
                {
                    GetComponent<UILabel>().text = "0:00";
                    return;
                }

                // Minutes are the floor of time/60 and seconds the floored time modulo 60, each
                // padded to two digits. For example, 125.7 gives 02:05, and 3725 gives 62:05
                // because minutes are not folded into hours.
                GetComponent<UILabel>().text = string.Format("{0:00}:{1:00}", Mathf.Floor(time / 60), Mathf.Floor(time) % 60);
                break;

            // Nothing

            default:
                // Any other format value leaves the label unchanged.
                break;
        }
    }
}
