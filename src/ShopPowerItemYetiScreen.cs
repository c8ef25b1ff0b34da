/*
 * Extends the list so that when a watched item's owned count changes, the selected tile is
 * refilled from the other entries sharing that item's TypeName tag. Those entries are kept in
 * _listItemCurrentPower and watched too, and ExtraOnExit detaches them alongside the base cleanup.
 */
using System.Collections.Generic;
using System.Linq;
using Valbezo;
public class ShopPowerItemYetiScreen : ShopItemYetiScreen
{
    protected override void ExtraRefresh(GameItem shopItem)
    {
        if (_listItemCurrentPower.Contains(Shop.Instance.GetShopEntry(shopItem.Name)))
        {
            _listItemCurrentPower.Remove(Shop.Instance.GetShopEntry(shopItem.Name));
        }


        // Collects every entry whose TypeName equals the changed item's. When no entry is found
        // for the item, the list stays empty and nothing is refilled.
        List<ShopEntry> listTypeName = Shop.Instance.GetShopEntriesWithTag("TypeName").ToList();

        List<ShopEntry> listNewForCurrentPower = new List<ShopEntry>();


        ShopEntry entry = Shop.Instance.GetShopItem(shopItem.Name);
        if (entry != null)
        {
            for (int i = 0; i < listTypeName.Count; ++i)
            {
                if (listTypeName[i].HasTag("TypeName") && entry.HasTag("TypeName") && listTypeName[i].GetTagValue("TypeName") == entry.GetTagValue("TypeName"))
                {
                    listNewForCurrentPower.Add(listTypeName[i]);
                }
            }
        }

        // For example, if the changed item's entry is now non-consumable and owned, it drops out
        // here and another entry of that TypeName fills the tile.
        listNewForCurrentPower.RemoveAll(ShouldBeRemoved);


        for (int i = 0; i < listNewForCurrentPower.Count; ++i)
        {

            ShopEntry shopEntry = listNewForCurrentPower[i];
            _listItemCurrentPower.Add(listNewForCurrentPower[i]);

            Shop.Instance.GetGameItem(shopEntry.Name).OwnedCountHasChanged += Refresh;


            // Each remaining entry rewrites the same selected tile, so with several entries the
            // last one's state is what stays shown.
            PromoItem promo = _currentItem.gameObject.GetComponent<PromoItem>();

            InitPromoInfo(shopEntry, promo, shopEntry.Name);

            DisplayAvailability(promo, shopEntry);
        }



    }

    protected override void ExtraOnExit()
    {
        for (int i = 0; _listItemCurrentPower != null && i < _listItemCurrentPower.Count; ++i)
        {
            ShopEntry shopEntry = _listItemCurrentPower[i];
            if (shopEntry.IsShopItem)
            {
                Shop.Instance.GetGameItem(shopEntry.Name).OwnedCountHasChanged -= Refresh;
            }
        }
    }
}
