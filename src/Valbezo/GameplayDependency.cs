// A shop entry dependency on a progress value the game saves (e.g. "playerLevelIndex").
using Valbezo.Game;

namespace Valbezo
{
	public class GameplayDependency : ShopEntryDependency
	{
		private readonly string _saveKey;
		private readonly int _intCompareValue;

		public GameplayDependency(string saveKey, int intCompareValue)
		{
			_saveKey = saveKey;
			_intCompareValue = intCompareValue;
		}

		public string SaveKey
		{
			get { return _saveKey; }
		}

		public int IntCompareValue
		{
			get { return _intCompareValue; }
		}

		public override bool IsGameplayDependency
		{
			get { return true; }
		}

		// Holds once the saved value has passed the compare value: an item unlocked by reaching level index n+1 is
		// written with n, the index it is announced from (StaticGameData.levels[n].itemUnlock), so the shop's
		// "level compare value + 2" text names the level shown when it unlocks. A missing value counts as 0.
		public override bool IsDependencySatisfied()
		{
			int stored;
			if (!UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, _saveKey, out stored))
			{
				stored = 0;
			}
			return stored > _intCompareValue;
		}
	}
}
