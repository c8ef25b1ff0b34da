// A shop entry dependency met when any of its sub-dependencies is.
using System.Collections.Generic;

namespace Valbezo
{
	public class OrDependency : ShopEntryDependency
	{
		private readonly List<ShopEntryDependency> _subDependencies;

		/// <summary>
		/// The list is kept as given, not copied, so later changes by its owner show here.
		/// </summary>
		public OrDependency(List<ShopEntryDependency> subDependencies)
		{
			_subDependencies = subDependencies;
		}

		public List<ShopEntryDependency> SubDependencies
		{
			get { return _subDependencies; }
		}

		public override bool IsGameplayDependency
		{
			get { return _subDependencies.Exists(dependency => dependency.IsGameplayDependency); }
		}

		public override bool IsDependencySatisfied()
		{
			// Stops at the first satisfied sub-dependency; an empty list is never satisfied and
			// never a gameplay dependency.
			return _subDependencies.Exists(dependency => dependency.IsDependencySatisfied());
		}
	}
}
