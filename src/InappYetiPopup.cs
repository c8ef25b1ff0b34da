/*
 * Configures a shop-entry popup: the first argument is the shop entry name, from which title and
 * description keys and the price entry are derived. The second argument is the sprite name.
 */
using UnityEngine;

public class InappYetiPopup : AbstractValbezoPopup
{
    public override void ShowPopup(object[] args)
    {
        _shopEntry = args[0] as string;
        _sprite.spriteName = args[1] as string;
		_title.GetComponent<UILabelValbezo>().KeyLoc = _shopEntry + "_Title";
		_desc.GetComponent<UILabelValbezo>().KeyLoc = _shopEntry + "_Desc";
		GetComponentInChildren<SerializedPriceEntry>().ShopEntryName = _shopEntry;
    }

	public override void	OnBackActionCalled()
	{
		// The back action closes the popup the same way as its exit button.
		ExitPopup();
	}

	public void ExitPopup()
	{
		OnFinish();
	}

	[SerializeField]
	private UILabel _title;
	[SerializeField]
	private UISprite _sprite;
	[SerializeField]
	private UILabel _desc;
	[SerializeField]
	private string _shopEntry = string.Empty;
}
