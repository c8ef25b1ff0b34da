// A condition a shop entry needs before it can be bought.
namespace Valbezo
{
	public abstract class ShopEntryDependency
	{
		// True for a condition on the player's progress (the shop shows the entry locked until it holds).
		public abstract bool IsGameplayDependency { get; }

		public abstract bool IsDependencySatisfied();
	}
}
