/*
 * Base for what a shop entry costs: subclasses decide how it is paid, checked and shown, and the
 * overloads without parameters pass a null promo.
 */
namespace Valbezo {

public abstract class Price {

	public Valbezo.PrivateShopInternalFacade.PurchaseCompleteEvent PurchaseCompleted;
	protected string _entryName;
	
	public Price(string entryName)
	{
		_entryName = entryName;
	}
	
	public bool Spend()
	{
		return Spend(null);
	}
	
	public abstract bool Spend(PricePromo promo);
	
	public bool CanBeSpent()
	{
		return CanBeSpent(null);
	}
	
	public abstract bool CanBeSpent(PricePromo promo);
	
	public abstract string DisplayedPrice(PricePromo promo);
}
}
