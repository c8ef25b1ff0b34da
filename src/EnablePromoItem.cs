/*
 * One selectable offer in a promo list. Clicks are reported to the ShopItemYetiScreen passed to
 * Init, so Init must run before any click.
 */
using UnityEngine;
using Valbezo;

/// <summary>
/// EnablePromoItem.
/// Panel in the many offer list.
/// EnablePromo item.
/// </summary>
public class EnablePromoItem : MonoBehaviour
{
	private ShopItemYetiScreen shopItem;
	
	/// DarkenSprite.
	[SerializeField]
	private UISprite _spriteButton;
	
	#region Init method
	public void Init(ShopItemYetiScreen parent)
	{
		shopItem = parent;
	}
	
	private void OnClickButton()
	{
		shopItem.ItemHasBeenSelect(this); 
	}
	
	public void DisableItem()
	{
		// Play(false) runs each button tween backwards.
		foreach(UIButtonTween tweenPosScale in GetComponentsInChildren<UIButtonTween>())
		{
			tweenPosScale.Play(false);
		}
	}
	
	public void EnableTween(bool enable)
	{
		foreach(UIButtonTween tweenPosScale in GetComponentsInChildren<UIButtonTween>())
		{
			tweenPosScale.enabled = enable;
		}
		
		// The tweens and the button sprite are switched on or off together.
		_spriteButton.enabled = enable;
	}
	#endregion
}
