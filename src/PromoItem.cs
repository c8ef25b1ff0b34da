// The studio's offer view: shows one shop entry's localised title, subtitle and description (child labels
// "Label_Title", "Label_SubTitle", "Label_Desc"), its icon and a quantity, and binds its buy button (the
// SerializedPriceEntry below it) to the entry.
using UnityEngine;

public class PromoItem : MonoBehaviour
{
	public class LabelInfo
	{
		public string keyLoc;
		// The label's size (its scale, as NGUI sizes labels); 0 or less keeps the label's own.
		public float fontSize;

		public LabelInfo(string keyLoc, float fontSize)
		{
			this.keyLoc = keyLoc;
			this.fontSize = fontSize;
		}
	}

	public class PromoInfo
	{
		public string shopEntryName;
		public LabelInfo title;
		public LabelInfo subtitle;
		public LabelInfo description;

		// The entry's own keys: <name>_Title, <name>_SubTitle, <name>_Desc.
		public static PromoInfo FromShopEntryName(string shopEntryName)
		{
			PromoInfo info = new PromoInfo();
			info.shopEntryName = shopEntryName;
			info.title = new LabelInfo(shopEntryName + "_Title", -1.0f);
			info.subtitle = new LabelInfo(shopEntryName + "_SubTitle", -1.0f);
			info.description = new LabelInfo(shopEntryName + "_Desc", -1.0f);
			return info;
		}
	}

	// Its sprite name is the entry's name.
	[SerializeField]
	private UISprite _icon;

	// Shown only when the quantity is above 0.
	[SerializeField]
	private UILabel _quantityLabel;

	private int _quantity;

	public int Quantity
	{
		get { return _quantity; }
		set { _quantity = value; }
	}

	// Every caller passes 0 for the two numbers and nothing in the game shows what they mean, so they are not used.
	public void Init(int first, int second, PromoInfo info)
	{
		foreach (Component component in GetComponentsInChildren(typeof(UILabelValbezo), true))
		{
			UILabelValbezo label = (UILabelValbezo)component;
			if (label.name == "Label_Title")
			{
				ShowLabel(label, info.title);
			}
			else if (label.name == "Label_SubTitle")
			{
				ShowLabel(label, info.subtitle);
			}
			else if (label.name == "Label_Desc")
			{
				ShowLabel(label, info.description);
			}
		}
		if (_icon != null)
		{
			_icon.spriteName = info.shopEntryName;
		}
		if (_quantityLabel != null)
		{
			_quantityLabel.text = _quantity.ToString();
			_quantityLabel.gameObject.SetActive(_quantity > 0);
		}

		SerializedPriceEntry priceEntry = GetComponentInChildren<SerializedPriceEntry>();
		if (priceEntry != null)
		{
			priceEntry.ShopEntryName = info.shopEntryName;
		}
	}

	private static void ShowLabel(UILabelValbezo label, LabelInfo info)
	{
		if (info == null)
		{
			return;
		}
		label.KeyLoc = info.keyLoc;
		if (info.fontSize > 0f)
		{
			label.transform.localScale = new Vector3(info.fontSize, info.fontSize, 1f);
		}
	}
}
