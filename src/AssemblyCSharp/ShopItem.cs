/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace AssemblyCSharp
{
	public class ShopItem
	{
		public ShopItem ()
		{
		}
	}
}
