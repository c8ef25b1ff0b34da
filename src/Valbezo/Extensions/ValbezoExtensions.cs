// The studio's extension methods.
using System;

namespace Valbezo.Extensions
{
	public static class ValbezoExtensions
	{
		// True when the type is T, derives from it or (T an interface, as MissionsManager asks) implements it.
		public static bool IsDerivedFromType<T>(this Type type)
		{
			return typeof(T).IsAssignableFrom(type);
		}
	}
}
