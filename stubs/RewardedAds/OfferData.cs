// Stand-in for the rewarded-ads SDK's reward record: coins earned, and an error text (empty when none).
public class OfferData
{
	public OfferData(int amount)
	{
		Amount = amount;
		ErrorString = string.Empty;
	}

	public int Amount { get; private set; }
	public string ErrorString { get; private set; }
}
