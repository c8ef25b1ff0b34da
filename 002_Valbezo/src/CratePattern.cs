using UnityEngine;
using System.Collections.Generic;
using System;

public class CratePattern : ScriptableObject 
{
	/// <summary>
	/// One weight per reward type, in enum order; GetReward reads them as percentages adding up to
	/// 100.
	/// </summary>
	[HideInInspector]
	public List<float> percentagesByRewardType = new List<float>(initListFromRewardEnum());

	private static List<float> initListFromRewardEnum()
	{
		List<float> list = new List<float>();
		// Integer division: 100 / 6 gives 16, so the defaults total 96, not 100.
		float eachPercentage = 100/Enum.GetValues(typeof(ERewardType)).Length;
		for (int i = 0; i < Enum.GetValues(typeof(ERewardType)).Length; ++i)
		{
			list.Add(eachPercentage);
		}
		return list;
	}

	public ERewardType GetReward()
	{
		float rand = UnityEngine.Random.Range(0.0f, 100.0f);
		float total = 0.0f;
		int i;
		// Cumulative pick: the first type whose running total reaches the roll wins.
		for(i = 0 ; i < percentagesByRewardType.Count ; ++i)
		{
			total += percentagesByRewardType[i];
			if(total >= rand)
				break;
		}

		// If the weights total less than the roll, i ends at Count, which is not a valid enum
		// value.
		return (ERewardType)i;
	}

	public int GetRewardAmount(ERewardType eRewardType)
	{
		switch(eRewardType)
		{
		case ERewardType.REWARD_TYPE_DOLLARS:
			return PowerUpManager.Instance.SmallDollarAmout;
		case ERewardType.REWARD_TYPE_BIG_DOLLARS:
			return PowerUpManager.Instance.BigDollarAmout;
		case ERewardType.REWARD_TYPE_MULTIPLIER:
			return 1;
		case ERewardType.REWARD_TYPE_HEALTH:
			return PowerUpManager.Instance.HealAmount;
		case ERewardType.REWARD_TYPE_FRENZY:
			return 1;
		case ERewardType.REWARD_TYPE_COLLECTIBLE:
			return 1;
		}
		return 0;
	}

	public enum ERewardType
	{
		REWARD_TYPE_DOLLARS = 0,
		REWARD_TYPE_BIG_DOLLARS,
		REWARD_TYPE_MULTIPLIER,
		REWARD_TYPE_HEALTH,
		REWARD_TYPE_FRENZY,
		REWARD_TYPE_COLLECTIBLE,
	}
}
