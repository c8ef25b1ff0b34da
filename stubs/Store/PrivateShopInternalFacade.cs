// Stand-in for the app store behind the shop: nobody can pay here, so a purchase ends Cancelled at once (never
// Success) unless a test's own call set the answer; prices are the shop catalogue's store prices. Restoring is offered
// on iOS: the store account gives back each non-consumable it sold.
using System.Collections.Specialized;
using LitJson;
using UnityEngine;

namespace Valbezo
{
	public class PrivateShopInternalFacade
	{
		public enum EPurchaseResult
		{
			None,
			Success,
			Restored,
			Cancelled,
			FAILED,
		}

		public delegate void PurchaseCompleteEvent(string entryName, EPurchaseResult result);

		private static PrivateShopInternalFacade _instance;

		// The store account's non-consumables sold: the account is not the app's, so a relaunch of the app keeps it.
		private static readonly StringCollection _soldNonConsumables = new StringCollection();

		private bool _hasNextResult;
		private EPurchaseResult _nextResult;

		public event PurchaseCompleteEvent PurchaseCompleted;

		public static PrivateShopInternalFacade Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new PrivateShopInternalFacade();
				}
				return _instance;
			}
		}

		public bool Enabled
		{
			get { return true; }
		}

		// A purchase is answered at once, so none is ever pending.
		public bool Buying
		{
			get { return false; }
		}

		public bool CanRestore
		{
			get { return Application.platform == RuntimePlatform.IPhonePlayer; }
		}

		// Host only: the answer the next BuyItem gives (then back to Cancelled).
		public void SetNextResult(EPurchaseResult result)
		{
			_nextResult = result;
			_hasNextResult = true;
		}

		public bool BuyItem(string name)
		{
			EPurchaseResult result = _hasNextResult ? _nextResult : EPurchaseResult.Cancelled;
			_hasNextResult = false;
			Debug.Log("[Store] Purchase of " + name + ": " + result);
			JsonData entry = CatalogueEntry(name);
			if (result == EPurchaseResult.Success && entry != null && entry.ContainsKey("nonConsumable") && (bool)entry["nonConsumable"] && !_soldNonConsumables.Contains(name))
			{
				_soldNonConsumables.Add(name);
			}
			Answer(name, result);
			return true;
		}

		public void RestoreNonConsumable()
		{
			Debug.Log("[Store] Restoring " + _soldNonConsumables.Count + " purchase(s).");
			foreach (string name in _soldNonConsumables)
			{
				Answer(name, EPurchaseResult.Restored);
			}
		}

		private void Answer(string name, EPurchaseResult result)
		{
			PurchaseCompleteEvent handler = PurchaseCompleted;
			if (handler != null)
			{
				handler(name, result);
			}
		}

		// The "storePrice" of the catalogue entry of that name; empty when there is none.
		public string GetItemPriceAsString(string name)
		{
			JsonData entry = CatalogueEntry(name);
			return entry != null && entry.ContainsKey("storePrice") ? (string)entry["storePrice"] : string.Empty;
		}

		private static JsonData CatalogueEntry(string name)
		{
			TextAsset catalogue = Resources.Load("ShopCatalogue") as TextAsset;
			if (catalogue == null)
			{
				return null;
			}
			JsonData entries = JsonMapper.ToObject(catalogue.text)["entries"];
			for (int i = 0; i < entries.Count; i++)
			{
				if ((string)entries[i]["name"] == name)
				{
					return entries[i];
				}
			}
			return null;
		}
	}
}
