/*
 * Fills one real-money pack row from its shop entry: the coin amount, an optional bonus line and
 * the store price. The entry is looked up by the in-app name given to Init, and Init does all the
 * work; nothing updates the row afterwards.
 */
using Valbezo;
using UnityEngine;


public class DollarPurchaseItem : MonoBehaviour
{
  [SerializeField]
  UILabel _freeAmountLabel;

  [SerializeField]
  UILabel _amountLabel;

  [SerializeField]
  UILabel _realMoneyPrice;

  string _inAppName = string.Empty;

  public void Init(string inAppName)
  {
    _inAppName = inAppName;

    if ((_inAppName == null) || (_inAppName == string.Empty))
    {
      ValbezoDebug.LogError("[DollarPurchaseItem] No entry name : " + _inAppName);
      return;
    }

    ShopEntry item = Shop.Instance.GetShopInApp(_inAppName);

    if (item != null)
    {
      if (item.ItemCount != 1)
      {
        ValbezoDebug.LogError("[DollarPurchaseItem] Bad configuration! A dollar pack has seral items... defaulting to the first one.");
      }
      // Bonus coins from the FreeMoney tag are taken off the title amount, so the title shows the
      // base amount and the subtitle the bonus. For example, quantity 1200 with FreeMoney "200"
      // shows 1000 and 200.
      int amountToDetract = 0;

      if (item.HasTag("FreeMoney"))
      {
        string freeMoneyString = item.GetTagValue("FreeMoney");
        if (int.TryParse(freeMoneyString, out amountToDetract))
        {
          _freeAmountLabel.text = ValbezoLocManager.GetLocalisation("CoinsMenu_Pack_SubTitle").Replace("@Number@", item.GetTagValue("FreeMoney"));
          _freeAmountLabel.gameObject.SetActive(true);
        }
        else
        {
          amountToDetract = 0;//Reset value to 0, conversion isn't right
          _freeAmountLabel.gameObject.SetActive(false);
        }
      }
      else
      {
        _freeAmountLabel.gameObject.SetActive(false);
      }

      // Only the first item is read, even when the pack has several.
      _amountLabel.text = ValbezoLocManager.GetLocalisation("CoinsMenu_Pack_Title").Replace("@Number@", (item.GetItemAt(0).Quantity - amountToDetract).ToString());

      if (_realMoneyPrice != null)
      {
        _realMoneyPrice.text = item.DisplayedPrice;
      }
    }
    else
    {

      ValbezoDebug.LogError("[DollarPurchaseItem] Unable to find the shop in-app " + _inAppName);
    }
  }
}
