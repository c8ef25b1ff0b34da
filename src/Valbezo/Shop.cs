// The game's economy: the owned items and the shop catalogue (Resources/ShopCatalogue), loaded at first use.
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Valbezo
{
	public class Shop
	{
		private const string CatalogueResource = "ShopCatalogue";
		private const string Money = "Dollars";

		private static Shop _instance;

		private readonly Dictionary<string, GameItem> _items = new Dictionary<string, GameItem>();
		private readonly Dictionary<string, ShopEntry> _entries = new Dictionary<string, ShopEntry>();
		private readonly List<ShopEntry> _entryList = new List<ShopEntry>();
		private readonly List<string> _entryNames = new List<string>();

		// The new amount, raised on every change of the money item.
		public event Action<int> moneyHasChangedEvent;

		public static Shop Instance
		{
			get
			{
				if (_instance == null)
				{
					Shop shop = new Shop();
					shop.Load();
					_instance = shop;
				}
				return _instance;
			}
		}

		public string MoneyName
		{
			get { return Money; }
		}

		public int CurrentMoney
		{
			get { return GetGameItem(Money).OwnedCount; }
		}

		public List<string> ShopEntryNames
		{
			get { return _entryNames; }
		}

		public bool InAppsCanBeRestored
		{
			get { return PrivateShopInternalFacade.Instance.CanRestore; }
		}

		// The store answers a restore at once, Restored for each non-consumable it sold: its entry gives the items.
		public void RestoreNonConsumable()
		{
			PrivateShopInternalFacade.Instance.PurchaseCompleted += Restored;
			PrivateShopInternalFacade.Instance.RestoreNonConsumable();
			PrivateShopInternalFacade.Instance.PurchaseCompleted -= Restored;
		}

		private void Restored(string entryName, PrivateShopInternalFacade.EPurchaseResult result)
		{
			ShopEntry entry = GetShopEntry(entryName);
			if (entry != null && result == PrivateShopInternalFacade.EPurchaseResult.Restored)
			{
				entry.Price.PurchaseCompleted(entryName, result);
			}
		}

		// Null for a name the catalogue does not hold.
		public GameItem GetGameItem(string name)
		{
			GameItem item;
			if (name != null && _items.TryGetValue(name, out item))
			{
				return item;
			}
			return null;
		}

		public ShopEntry GetShopEntry(string name)
		{
			ShopEntry entry;
			if (name != null && _entries.TryGetValue(name, out entry))
			{
				return entry;
			}
			return null;
		}

		// An entry paid with coins, else null.
		public ShopEntry GetShopItem(string name)
		{
			ShopEntry entry = GetShopEntry(name);
			return entry != null && entry.IsShopItem ? entry : null;
		}

		// An entry paid through the app store, else null.
		public ShopEntry GetShopInApp(string name)
		{
			ShopEntry entry = GetShopEntry(name);
			return entry != null && entry.IsShopInApp ? entry : null;
		}

		// In catalogue order.
		public List<ShopEntry> GetShopEntriesWithTag(string tag)
		{
			return _entryList.FindAll(entry => entry.HasTag(tag));
		}

		private void MoneyHasChanged(GameItem money, int oldCount, int newCount)
		{
			Action<int> handler = moneyHasChangedEvent;
			if (handler != null)
			{
				handler(newCount);
			}
		}

		// The catalogue is JSON text: {"entries": [{"name", "coins" (a coin price) or "storePrice" (an in-app),
		// "nonConsumable", "items": [{"item", "quantity"}], "tags": {name: value}, "dependencies": [...]}]}; a dependency
		// is {"item"} (owning it), {"saveKey", "value"} (a saved progress value) or {"or": [dependencies]}.
		private void Load()
		{
			AddItem(Money).OwnedCountHasChanged += MoneyHasChanged;

			TextAsset catalogue = Resources.Load(CatalogueResource) as TextAsset;
			if (catalogue == null)
			{
				ValbezoDebug.LogError("[Shop] No shop catalogue at Resources/" + CatalogueResource);
				return;
			}
			JsonData entries = JsonMapper.ToObject(catalogue.text)["entries"];
			for (int i = 0; i < entries.Count; i++)
			{
				AddEntry(entries[i]);
			}
			ValbezoDebug.Log("[Shop] Catalogue loaded: " + _entryList.Count + " entries, " + _items.Count + " items.");
		}

		private GameItem AddItem(string name)
		{
			GameItem item = GetGameItem(name);
			if (item == null)
			{
				item = new GameItem(name);
				_items.Add(name, item);
			}
			return item;
		}

		private void AddEntry(JsonData data)
		{
			string name = (string)data["name"];
			Price price;
			if (data.ContainsKey("coins"))
			{
				price = new CoinPrice(name, (int)data["coins"]);
			}
			else
			{
				price = new InAppPrice(name);
			}
			bool nonConsumable = data.ContainsKey("nonConsumable") && (bool)data["nonConsumable"];

			List<ShopEntryItem> items = new List<ShopEntryItem>();
			JsonData itemList = data["items"];
			for (int i = 0; i < itemList.Count; i++)
			{
				string itemName = (string)itemList[i]["item"];
				AddItem(itemName);
				items.Add(new ShopEntryItem(itemName, (int)itemList[i]["quantity"]));
			}

			Dictionary<string, string> tags = new Dictionary<string, string>();
			if (data.ContainsKey("tags"))
			{
				JsonData tagData = data["tags"];
				foreach (string tag in tagData.Keys)
				{
					tags[tag] = (string)tagData[tag];
				}
			}

			ShopEntry entry = new ShopEntry(name, price, nonConsumable, items, tags, ReadDependencies(data, "dependencies"));
			_entries.Add(name, entry);
			_entryList.Add(entry);
			_entryNames.Add(name);
		}

		private List<ShopEntryDependency> ReadDependencies(JsonData data, string key)
		{
			List<ShopEntryDependency> dependencies = new List<ShopEntryDependency>();
			if (data.ContainsKey(key))
			{
				JsonData list = data[key];
				for (int i = 0; i < list.Count; i++)
				{
					dependencies.Add(ReadDependency(list[i]));
				}
			}
			return dependencies;
		}

		private ShopEntryDependency ReadDependency(JsonData data)
		{
			if (data.ContainsKey("or"))
			{
				return new OrDependency(ReadDependencies(data, "or"));
			}
			if (data.ContainsKey("saveKey"))
			{
				return new GameplayDependency((string)data["saveKey"], (int)data["value"]);
			}
			string itemName = (string)data["item"];
			AddItem(itemName);
			return new GameItemDependency(itemName);
		}
	}
}
