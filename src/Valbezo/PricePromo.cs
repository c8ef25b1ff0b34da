// A promotion that a price may be asked to apply; no caller makes one, so it carries nothing.
namespace Valbezo
{
	public class PricePromo
	{
	}
}
