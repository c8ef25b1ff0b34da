// One thing the shop sells: its price (coins or the app store), the items it gives, its tags and dependencies.
using System;
using System.Collections.Generic;

namespace Valbezo
{
	public class ShopEntry
	{
		private readonly string _name;
		private readonly Price _price;
		private readonly bool _nonConsumable;
		private readonly List<ShopEntryItem> _items;
		private readonly Dictionary<string, string> _tags;
		private readonly List<ShopEntryDependency> _dependencies;

		// (entry name, result): Success or Restored once the items are given.
		public event Action<string, PrivateShopInternalFacade.EPurchaseResult> PurchaseCompleted;

		// (entry name, result): an in-app purchase the store refused or that failed; a coin purchase that cannot be paid
		// raises nothing.
		public event Action<string, PrivateShopInternalFacade.EPurchaseResult> PurchaseRefused;

		public ShopEntry(string name, Price price, bool nonConsumable, List<ShopEntryItem> items, Dictionary<string, string> tags, List<ShopEntryDependency> dependencies)
		{
			_name = name;
			_price = price;
			_nonConsumable = nonConsumable;
			_items = items;
			_tags = tags;
			_dependencies = dependencies;
			_price.PurchaseCompleted = PriceCompleted;
		}

		public string Name
		{
			get { return _name; }
		}

		public Price Price
		{
			get { return _price; }
		}

		public bool IsShopItem
		{
			get { return _price is CoinPrice; }
		}

		public bool IsShopInApp
		{
			get { return _price is InAppPrice; }
		}

		public string DisplayedPrice
		{
			get { return _price.DisplayedPrice(null); }
		}

		public int ItemCount
		{
			get { return _items.Count; }
		}

		public ShopEntryItem GetItemAt(int index)
		{
			return _items[index];
		}

		public bool HasTag(string tag)
		{
			return _tags.ContainsKey(tag);
		}

		// Null when the entry does not have the tag.
		public string GetTagValue(string tag)
		{
			string value;
			return _tags.TryGetValue(tag, out value) ? value : null;
		}

		public bool NonConsumableAndOwned
		{
			get
			{
				if (!_nonConsumable || _items.Count == 0)
				{
					return false;
				}
				foreach (ShopEntryItem item in _items)
				{
					if (!Shop.Instance.GetGameItem(item.ItemName).IsOwned)
					{
						return false;
					}
				}
				return true;
			}
		}

		public List<ShopEntryDependency> Dependencies
		{
			get { return _dependencies; }
		}

		public bool DependenciesAreSatisfied()
		{
			return _dependencies.TrueForAll(dependency => dependency.IsDependencySatisfied());
		}

		public ShopEntryDependency FindDependency(Predicate<ShopEntryDependency> match)
		{
			return _dependencies.Find(match);
		}

		// Pays the price; the items are given when the payment completes (at once for coins, when the store answers for
		// an in-app). False when nothing was bought: missingMoney then tells how many coins are lacking (0 when the
		// entry cannot be bought at all: a dependency not met or a non-consumable already owned).
		public bool Buy(out int missingMoney)
		{
			missingMoney = 0;
			if (NonConsumableAndOwned || !DependenciesAreSatisfied())
			{
				ValbezoDebug.LogWarning("[Shop] " + _name + " cannot be bought now.");
				return false;
			}
			if (IsShopItem && !_price.CanBeSpent())
			{
				missingMoney = ((CoinPrice)_price).Amount - Shop.Instance.CurrentMoney;
				return false;
			}
			return _price.Spend();
		}

		private void PriceCompleted(string entryName, PrivateShopInternalFacade.EPurchaseResult result)
		{
			bool paid = result == PrivateShopInternalFacade.EPurchaseResult.Success || result == PrivateShopInternalFacade.EPurchaseResult.Restored;
			if (!paid && IsShopItem)
			{
				return;
			}
			if (paid)
			{
				foreach (ShopEntryItem item in _items)
				{
					Shop.Instance.GetGameItem(item.ItemName).Give(item.Quantity);
				}
			}
			ValbezoDebug.Log("[Shop] " + _name + ": " + result);
			Action<string, PrivateShopInternalFacade.EPurchaseResult> handler = paid ? PurchaseCompleted : PurchaseRefused;
			if (handler != null)
			{
				handler(_name, result);
			}
		}
	}

	// One item a shop entry gives, with how many.
	public class ShopEntryItem
	{
		private readonly string _itemName;
		private readonly int _quantity;

		public ShopEntryItem(string itemName, int quantity)
		{
			_itemName = itemName;
			_quantity = quantity;
		}

		public string ItemName
		{
			get { return _itemName; }
		}

		public int Quantity
		{
			get { return _quantity; }
		}
	}
}
