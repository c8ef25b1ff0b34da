/*
 * A weighted table that picks a crate reward type and maps each type to a reward amount.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CratePattern : ScriptableObject 
{
	/// <summary>
	/// One weight per enum member, indexed by the enum's integer value. The defaults give each of
	/// the six types 100/6 ≈ 16.67.
	/// </summary>
	[HideInInspector]
	public List<float> percentagesByRewardType = new List<float>(initListFromRewardEnum());

	private static List<float> initListFromRewardEnum()
	{
		List<float> list = new List<float>();
		float eachPercentage = 100f/Enum.GetValues(typeof(ERewardType)).Length;
		for (int i = 0; i < Enum.GetValues(typeof(ERewardType)).Length; ++i)
		{
			list.Add(eachPercentage);
		}
		return list;
	}

	public ERewardType GetReward()
	{
		// The roll stays within the weights' total, so a type is always picked.
		float sum = 0.0f;
		foreach (float percentage in percentagesByRewardType)
			sum += percentage;
		float rand = UnityEngine.Random.Range(0.0f, sum);
		float total = 0.0f;
		int i;
		// Walks the running total until it reaches the roll. With weights 50, 30 and 20 and a roll
		// of 60, the totals go 50 then 80, so index 1 is returned.
		for(i = 0 ; i < percentagesByRewardType.Count ; ++i)
		{
			total += percentagesByRewardType[i];
			if(total >= rand)
				break;
		}

		return (ERewardType)i;
	}

	/// <summary>
	/// Dollar and health amounts come from the power-up manager. The other listed types give 1, and
	/// an unlisted value gives 0.
	/// </summary>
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
