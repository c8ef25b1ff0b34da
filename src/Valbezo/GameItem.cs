// An item the player owns some number of (coins, a power level, a consumable); its count is kept in the save store.
using System;
using Valbezo.Game;

namespace Valbezo
{
	public class GameItem
	{
		private const string SaveKeyPrefix = "ShopItem_";

		private readonly string _name;
		private int _ownedCount;

		// (item, old count, new count), raised on every change of the count.
		public event Action<GameItem, int, int> OwnedCountHasChanged;

		public GameItem(string name)
		{
			_name = name;
			int stored;
			if (UserSettings.Instance.GetStoredValue(EEnvDict.E_LOCAL, SaveKeyPrefix + name, out stored))
			{
				_ownedCount = stored;
			}
		}

		public string Name
		{
			get { return _name; }
		}

		public int OwnedCount
		{
			get { return _ownedCount; }
		}

		public bool IsOwned
		{
			get { return _ownedCount > 0; }
		}

		public bool Give(int count)
		{
			SetOwnedCount(_ownedCount + count);
			return true;
		}

		public void SetOwnedCount(int count)
		{
			int oldCount = _ownedCount;
			if (count == oldCount)
			{
				return;
			}
			_ownedCount = count;
			UserSettings.Instance.SetStoredValue(EEnvDict.E_LOCAL, SaveKeyPrefix + _name, count);

			// The copy keeps every handler of this change, even one another handler removes meanwhile.
			Action<GameItem, int, int> handler = OwnedCountHasChanged;
			if (handler != null)
			{
				handler(this, oldCount, count);
			}
		}
	}
}
