// A shop entry dependency on owning another item (e.g. the previous level of a power).
namespace Valbezo
{
	public class GameItemDependency : ShopEntryDependency
	{
		private readonly string _itemName;

		public GameItemDependency(string itemName)
		{
			_itemName = itemName;
		}

		public override bool IsGameplayDependency
		{
			get { return false; }
		}

		public override bool IsDependencySatisfied()
		{
			return Shop.Instance.GetGameItem(_itemName).IsOwned;
		}
	}
}
