using UnityEngine;
using Valbezo;
/// <summary>
/// Weighted draw: each item's chance is its Probability divided by the sum over items still
/// eligible.
/// </summary>
public class Lottery : MonoBehaviour {
	[SerializeField] ItemWinnable[] _lotteryItems = new ItemWinnable[1];

    public ItemWinnable[] LotteryItems { set { _lotteryItems = value; } }

    public ItemWinnable ReceiveLottery()
    {
		float totalProbability = 0.0f;
		
		foreach(ItemWinnable item in _lotteryItems)
		{
			// Collection items drop out of the pool once every collection is complete, so they add
			// no weight.
			if(item.Type != ItemWinnable.ItemWinnableType.E_COLLECTION || !CollectionManager.HasCompletedAllCollections)
			{
				totalProbability += item.Probability;
			}
		}
		
		// An empty array also reaches this check, with a total of zero.
		if( totalProbability <= 0.0f )
		{
			// only unavailable collection items in the lottery!
			ValbezoDebug.LogError("[Lottery] Attempting to give collections item but all the collections are completed.");
			return null;
		}
		
		float random = Random.Range(0.0f, totalProbability);
		int index = -1;
		float accu = 0;
		// Walks the cumulative weights until they pass the roll, e.g. weights 1, 3 and a roll of
		// 2.5 stop on the second item. Excluded items add nothing, so the roll never lands on
		// them. The roll may equal the total, so the walk also stops once the total is reached.
		while(accu <= random && accu < totalProbability)
		{
			++index;
			if(_lotteryItems[index].Type != ItemWinnable.ItemWinnableType.E_COLLECTION || !CollectionManager.HasCompletedAllCollections)
			{
				accu += _lotteryItems[index].Probability;
			}
		}
        // Grants the reward before returning it, so callers only display it.
        _lotteryItems[index].WinItem();
        return _lotteryItems[index];
    }
}
