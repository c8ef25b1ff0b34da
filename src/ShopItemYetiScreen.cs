/*
 * Builds and maintains a scrollable list of shop tiles for the entries carrying the tag named by
 * _appear. onSwitchMiddle, also reached through Init, filters the entries with ShouldBeRemoved and
 * sorts them by the integer value of that tag. It then creates one PromoItem per entry under the
 * table and subscribes Refresh to each shop item's owned-count event; onSwitchFinishExit destroys
 * those tiles and drops the subscriptions, so the two run as a pair. When _hasTween is set,
 * Update, ItemHasBeenSelect and EnableAllTween share _currentItem and _itemSelectable so that one
 * tile at a time is selected, with a short cooldown between selections. Subclasses extend refresh
 * and exit through ExtraRefresh and ExtraOnExit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valbezo;
using Valbezo.Extensions;
using UnityEngine;

public class ShopItemYetiScreen : MonoBehaviour
{
    #region events 

    /// <summary>
    /// Name of the entry whose tile becomes the current item on the next build; empty means the
    /// first sorted entry. It is cleared on exit.
    /// </summary>
    string mItemToOpenFirst = string.Empty;
    public string ItemToOpenFirst
    {
        set { mItemToOpenFirst = value; }
    }

    /// <summary>
    /// Forwards to the owning shop screen, which records its source panel and slides to the offers
    /// menu.
    /// </summary>
    void OnOffers()
    {
        _offerPannel.OnOffers();
    }

    #endregion

    #region interns

    [SerializeField]
    private UITable _tablePannel;

    [SerializeField]
    private ShopYetiScreen _offerPannel;

    [SerializeField]
    private PromoItem _promoItemPrefab;

    [SerializeField]
    private bool _hasTween;

    /// <summary>
    /// Tag that selects which shop entries appear in this list; its value also gives each entry's
    /// sort position.
    /// </summary>
    [SerializeField]
    private string _appear = "AppearInOffersMenu";

    [SerializeField]
    private AbstractValbezoPopup _lotteryPopup;

    /// <summary>
    /// Seconds of cooldown after a selection before another is accepted; reset to 0.1 each time it
    /// elapses.
    /// </summary>
    float _waitBeforeNewSelection = 0.1f;
    bool _itemSelectable = false;

    protected List<ShopEntry> _listShopEntries;
    protected List<ShopEntry> _listItemCurrentPower;
    protected EnablePromoItem _currentItem;

    /// <summary>
    /// Applies the same filter as onSwitchMiddle without building tiles, so a caller can tell
    /// whether this list would be empty.
    /// </summary>
    public bool HasAtLeastOneOffer()
    {
        return Shop.Instance.GetShopEntriesWithTag(_appear).ToList().Any(shopEntry => !ShouldBeRemoved(shopEntry));
    }

    /// <summary>
    /// The countdown only runs while selection is locked. Once it elapses, _itemSelectable stays
    /// true and the timer sits at 0.1, so nothing repeats until ItemHasBeenSelect locks selection
    /// again. Since _itemSelectable starts false, tiles become selectable and get their tweens back
    /// about 0.1 s after updates begin.
    /// </summary>
    private void Update()
    {
        if (_hasTween)
        {
            if (!_itemSelectable)
            {
                _waitBeforeNewSelection -= Time.deltaTime;
            }
            if (_waitBeforeNewSelection <= 0)
            {
                _itemSelectable = true;
                _waitBeforeNewSelection = 0.1f;
                EnableAllTween(true);
            }
        }
    }

    /// <summary>
    /// Tears down what onSwitchMiddle built: it clears the pending first item, destroys every
    /// PromoItem under this object and detaches Refresh from each listed shop item before the
    /// subclass hook runs.
    /// </summary>
    private void onSwitchFinishExit()
    {
        mItemToOpenFirst = string.Empty;
        PromoItem[] promoItems = GetComponentsInChildren<PromoItem>();
        foreach (PromoItem promoItem in promoItems)
        {
            Destroy(promoItem.gameObject);
        }

        for (int i = 0; _listShopEntries != null && i < _listShopEntries.Count; ++i)
        {
            ShopEntry shopEntry = _listShopEntries[i];
            if (shopEntry.IsShopItem)
            {
                Shop.Instance.GetGameItem(shopEntry.Name).OwnedCountHasChanged -= Refresh;
            }
        }

        ExtraOnExit();
    }

    protected virtual void ExtraOnExit()
    {
    }

    /// <summary>
    /// Drops entries whose non-gameplay dependencies are not all met, and entries that are
    /// non-consumable and already owned. The exception is an owned entry whose Upgrade tag is
    /// exactly "6", which is kept so its completed state can be shown. Gameplay dependencies are
    /// ignored here and decide the lock display in DisplayAvailability instead.
    /// </summary>
    protected bool ShouldBeRemoved(ShopEntry shopEntry)
    {
        bool isOwnedMaxLevel = shopEntry.HasTag("Upgrade") && shopEntry.GetTagValue("Upgrade") == "6" && shopEntry.NonConsumableAndOwned;
        if (isOwnedMaxLevel) return false;

        bool isUnlocked = true;
        foreach (var dep in shopEntry.Dependencies)
        {
            if (!dep.IsGameplayDependency)
                isUnlocked = isUnlocked && dep.IsDependencySatisfied();
        }
        return shopEntry.NonConsumableAndOwned || !isUnlocked;
    }

    /// <summary>
    /// Walks the tile's direct children by name: LinkOffer and Label_Desc under "Tween", plus the
    /// Sprite_Lock sprite. Children with other names are left untouched.
    /// </summary>
    protected void DisplayAvailability(PromoItem promoItem, ShopEntry shopEntry)
    {
        bool finishTutoShop;
        // True only when the setting is found and stored as true; a missing setting counts as not
        // finished.
        finishTutoShop = Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_SETTINGS, "hasFinishedTutoShop", out finishTutoShop) && finishTutoShop;

        // Unlike ShouldBeRemoved, only gameplay dependencies count here; an entry with no
        // dependencies is unlocked.
        bool isUnlocked = shopEntry.Dependencies.All(dep => !dep.IsGameplayDependency || dep.IsDependencySatisfied());

        foreach (Transform childForLock in promoItem.transform)
        {
            if (childForLock.name == "Tween")
            {
                foreach (Transform child in childForLock.transform)
                {
                    if (child.name == "LinkOffer")
                    {
                        // The offers link appears only on locked tiles, and only once the shop
                        // tutorial has been finished.
                        NGUITools.SetActive(child.gameObject, !isUnlocked && finishTutoShop);
                        foreach (Transform link in child.transform)
                        {
                            if (link.name == "Button_Offers")
                            {
                                // Directs the button's message to this object rather than to the
                                // tile.
                                link.GetComponent<UIButtonMessage>().target = this.gameObject;
                            }
                        }
                    }
                    else if (child.name == "Label_Desc" && child.GetComponent<UILabelValbezo>() != null)
                    {
						if ( !isUnlocked )
						{
							// The level requirement is looked for as a GameplayDependency with
							// SaveKey "playerLevelIndex" inside the entry's OR dependency. If
							// either is missing, the description keeps its current text.
							OrDependency levelDependency = ((OrDependency) shopEntry.FindDependency(dep => dep.GetType().IsDerivedFromType<OrDependency>()));
							
							GameplayDependency levelSubDep = null;
							if (levelDependency != null)
							{
								levelSubDep = ((GameplayDependency) levelDependency.SubDependencies.Find(subDep => subDep.GetType().IsDerivedFromType<GameplayDependency>() && ((GameplayDependency)subDep).SaveKey == "playerLevelIndex"));

								if (levelSubDep != null)
								{
									// The number shown is the dependency's compare value plus two;
									// for example, an IntCompareValue of 3 puts "5" in place of
									// @Number@.
									child.GetComponent<UILabelValbezo>().text =  ValbezoLocManager.GetLocalisation("ItemLocked_Desc").Replace("@Number@", (levelSubDep.IntCompareValue + 2).ToString());									
								}
							}
						}
					}
                    else
                    {

                    }
                }
            }
            else if (childForLock.name == "Sprite_Lock" && childForLock.GetComponent<UISprite>() != null)
            {
                // The lock sprite follows isUnlocked alone, so it is shown on locked tiles whether
                // or not the tutorial is done.
                childForLock.GetComponent<UISprite>().enabled = !isUnlocked;
            }
            else
            {

            }

        }
    }


    /// <summary>
    /// Ignored during the cooldown. Switching to a different tile gives the old one its tween back
    /// and disables it, while the new one loses its tween; reselecting the current tile only
    /// restarts the cooldown.
    /// </summary>
    public void ItemHasBeenSelect(EnablePromoItem item)
    {
        if (_itemSelectable)
        {
            if (_currentItem != null && _currentItem != item)
            {
                _currentItem.EnableTween(true);
                _currentItem.DisableItem();
                item.EnableTween(false);
            }
            _itemSelectable = false;
            _currentItem = item;
        }
    }

    /// <summary>
    /// Enabling skips _currentItem, so the selected tile keeps its tween off; disabling applies to
    /// every tile.
    /// </summary>
    public void EnableAllTween(bool enable)
    {
        foreach (EnablePromoItem itemTween in GetComponentsInChildren<EnablePromoItem>())
        {
            if (!(enable && itemTween == _currentItem))
            {
                itemTween.EnableTween(enable);
            }
        }
    }

    /// <summary>
    /// When a switch finishes, plays the selected tile's UIButtonTweens forward and turns its tween
    /// off, so the current item starts out opened.
    /// </summary>
    void onSwitchFinished()
    {
        if (_hasTween && _currentItem != null)
        {
            foreach (UIButtonTween tween in _currentItem.GetComponentsInChildren<UIButtonTween>())
            {
                tween.Play(true);
            }
            _currentItem.EnableTween(false);
        }
    }

    /// <summary>
    /// Handler for OwnedCountHasChanged. For "LotteryBox" with a popup assigned, it takes one off
    /// the owned count and asks for the lottery popup; detaching around SetOwnedCount keeps any
    /// event raised by that change from reaching this handler. Every other item detaches the
    /// handler for good, so it reacts to a single change. ExtraRefresh runs in both cases.
    /// </summary>
    protected void Refresh(GameItem shopItem, int oldCount, int newCount)
    {
        if(shopItem.Name == "LotteryBox" && _lotteryPopup != null )
        {
            shopItem.OwnedCountHasChanged -= Refresh;
            shopItem.SetOwnedCount( shopItem.OwnedCount - 1 );
            NotificationsManager.AskForPopup(_lotteryPopup );
            shopItem.OwnedCountHasChanged += Refresh;
        }else
        {
            shopItem.OwnedCountHasChanged -= Refresh;
        }


        ExtraRefresh(shopItem);
    }

    protected virtual void ExtraRefresh(GameItem shopItem)
    {
    }


    /// <summary>
    /// Upgrade is 0 when the tag is missing or is not an integer.
    /// </summary>
    protected void InitPromoInfo(ShopEntry shopEntry, PromoItem promoItem, string shopEntryName)
    {
        PromoItem.PromoInfo promo = PromoItem.PromoInfo.FromShopEntryName(shopEntryName);
        int upgrade;
        if (!shopEntry.HasTag("Upgrade") || !int.TryParse(shopEntry.GetTagValue("Upgrade"), out upgrade))
        {
            upgrade = 0;
        }


        // Same test as the first line of ShouldBeRemoved: an owned entry whose Upgrade tag is "6".
        bool dependencyMaxLevel = shopEntry.HasTag("Upgrade") && shopEntry.GetTagValue("Upgrade") == "6" && shopEntry.NonConsumableAndOwned;

        foreach (Transform childForLock in promoItem.transform)
        {
            if (childForLock.name == "Sprite_Level_Complete" && childForLock.GetComponent<UISprite>() != null)
            {
				childForLock.gameObject.SetActive(dependencyMaxLevel);
            }
			else if (childForLock.name == "Label_Max" && childForLock.GetComponent<UILabel>() != null)
			{
				childForLock.gameObject.SetActive(dependencyMaxLevel);
			}
			else if (childForLock.name == "Sprite_Level_Fill" && childForLock.GetComponent<UIFilledSprite>() != null)
			{
				// Fill is (upgrade - 1) / 6, so an Upgrade tag of 4 gives 0.5; the completed entry
				// is always full.
				if ( !dependencyMaxLevel ) 
					 childForLock.GetComponent<UIFilledSprite>().fillAmount = ( upgrade - 1 ) / 6.0f;
				else
				 childForLock.GetComponent<UIFilledSprite>().fillAmount =1.0f;
			}
            else
            {

            }

        }

        promoItem.Init(0,0,promo);

        // Only the completed entry switches its description key.
        if (dependencyMaxLevel)
        {
            ChangeDescAtLevelMax(promoItem);
        }

    }

    /// <summary>
    /// Appends "_Max" to the localisation key of the first Label_Desc found under each "Tween"
    /// child.
    /// </summary>
    private void ChangeDescAtLevelMax(PromoItem promoItem)
    {
        foreach (Transform childForLock in promoItem.transform)
        {
            if (childForLock.name == "Tween")
            {
                foreach (Transform child in childForLock.transform)
                {
                    if (child.name == "Label_Desc" && child.GetComponent<UILabelValbezo>() != null)
                    {
                        child.GetComponent<UILabelValbezo>().KeyLoc = child.GetComponent<UILabelValbezo>().KeyLoc +"_Max";
                        break;
                    }
                }
            }
            else
            {

            }
        }
    }

    
    #endregion

    #region public


    #endregion

    #region const


    #endregion

    public void Init()
    {
        onSwitchMiddle();
    }

    /// <summary>
    /// Only logs when the table or the prefab is missing. Otherwise the order matters: entries are
    /// filtered before sorting. Each tile is created, filled by InitPromoInfo and only then given
    /// its lock state by DisplayAvailability. Drag and clipping links are made after all tiles
    /// exist, so the new ones are included before Reposition lays them out.
    /// </summary>
    void onSwitchMiddle()
    {
        if (_tablePannel == null || _promoItemPrefab == null)
        {
            ValbezoDebug.LogError("[PromoMenuScreen] You should fill the inspector correctly.");
        }
        else
        {
            _listShopEntries = Shop.Instance.GetShopEntriesWithTag(_appear).ToList();
            // Emptied on every build; only the subclass fills it.
            _listItemCurrentPower = new List<ShopEntry>();

            _listShopEntries.RemoveAll(ShouldBeRemoved);

            // Numeric tag values sort ascending as numbers, so "3" comes before "10".
            _listShopEntries.Sort((x, y) =>
            {
                int resultATOI = 0;
                // Entries whose tag value isn't an integer sort after numeric ones, and two such
                // entries compare equal.
                if (!int.TryParse(x.GetTagValue(_appear), out resultATOI))
                {
                    //Something is weird...
                    return int.TryParse(y.GetTagValue(_appear), out resultATOI) ? 1 : 0;
                }
                int yATOI = 0;
                if (!int.TryParse(y.GetTagValue(_appear), out yATOI))
                {
                    //Something is weird...
                    return -1;
                }
                return resultATOI < yATOI ? -1 : (resultATOI == yATOI ? 0 : 1);
            });


            for (int i = 0; i < _listShopEntries.Count; ++i)
            {
                ShopEntry shopEntry = _listShopEntries[i];
                if (shopEntry.IsShopItem)
                {
                    // Each listed shop item is watched so Refresh can react when its owned count
                    // changes; onSwitchFinishExit detaches these.
                    Shop.Instance.GetGameItem(shopEntry.Name).OwnedCountHasChanged += Refresh;
                }

                PromoItem promo = null;
                promo = NGUITools.AddChild(_tablePannel.gameObject, _promoItemPrefab.gameObject).GetComponent<PromoItem>();
                promo.transform.localPosition = new Vector3(0, 0, 0);
                promo.transform.localScale = Vector3.one;

                InitPromoInfo(shopEntry, promo, shopEntry.Name);

                if (_hasTween)
                {
                    // Tiles get their EnablePromoItem linked back to this screen only when
                    // _hasTween is set.
                    promo.gameObject.GetComponent<EnablePromoItem>().Init(this);                    
                }
                
                if (promo.GetComponent<DollarPurchaseItem>() != null )
                {
                    promo.GetComponent<DollarPurchaseItem>().Init(shopEntry.Name);                    
                }


                // With no pending name, the first sorted tile becomes current. With a name, only
                // its matching tile does, so a name not in the list leaves _currentItem unassigned
                // in this pass.
                bool isFirstElement = ( mItemToOpenFirst != string.Empty && shopEntry.Name == mItemToOpenFirst )
                ||  ( mItemToOpenFirst == string.Empty && i==0 );

                if(  isFirstElement
                     && _hasTween )
                {                    
                    _currentItem = promo.gameObject.GetComponent<EnablePromoItem>();
                }
                
                DisplayAvailability(promo, shopEntry);
            }
			
            UIDraggablePanel dragPannel = GetComponentInChildren<UIDraggablePanel>();
            // Gives every drag-contents component under this screen the first draggable panel
            // found, so dragging any tile scrolls the list.
            foreach (UIDragPanelContents dragContent in GetComponentsInChildren<UIDragPanelContents>())
            {
                dragContent.draggablePanel = dragPannel;
            }

            UIPanel clipPannel = dragPannel.GetComponent<UIPanel>();
            // Clipping controllers that already have a sliding panel keep it.
            foreach (UIPanelWithinSlidingPanelClippingController clip in GetComponentsInChildren<UIPanelWithinSlidingPanelClippingController>())
            {
                if (clip.SlidingPanel == null)
                {
                    clip.SlidingPanel = clipPannel;
                }
            }

            _tablePannel.Reposition();

        }
    }

    #region INTERN
    #endregion
}
