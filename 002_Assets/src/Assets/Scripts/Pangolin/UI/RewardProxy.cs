/*
 * Picks, for each reward, the child display set up for its reward type, and fills in that
 * display's ResourceSymbol with the amount or the buff. Set shows the match in place and hides the
 * rest; CloneInner makes a filled copy of it.
 */
using System;
using pelvotro.pangolin.config;
using pelvotro.utils;
using UnityEngine;

/// <summary>
/// Shows a reward with the display its type has (one child display per reward type): in place (Set) or as a
/// copy, from the pool when one is set up (CloneInner).
/// </summary>
public class RewardProxy : MonoBehaviour
{
	[Serializable]
	public class Inner
	{
		public RewardUtil.RewardType rewardType;
		public GameObject display;
	}

	[SerializeField] private Inner[] inners = new Inner[0];

	private GameObjectPool pool;

	public void SetupPool(GameObjectPool pool)
	{
		this.pool = pool;
	}

	public void Set(RewardTemplate rewardTemplate)
	{
		Set(rewardTemplate != null ? rewardTemplate.reward : null);
	}

	public void Set(Reward reward)
	{
		var match = Find(reward);
		// Only the display for the reward's type stays active; a null or unmatched reward hides
		// every display.
		foreach (var inner in inners)
		{
			if (inner.display)
				inner.display.SetActive(inner == match);
		}

		if (match != null && match.display)
			Setup(match.display, reward);
	}

	public GameObject CloneInner(Reward reward)
	{
		var match = Find(reward);
		if (match == null || !match.display)
			return null;

		// This is a pooled copy when SetupPool was called, or a new instance otherwise; either way
		// it is filled in like the display shown in place.
		var clone = pool != null ? pool.TryGet(match.display).gameObject : Instantiate(match.display);
		Setup(clone, reward);
		return clone;
	}

	private Inner Find(Reward reward)
	{
		if (reward == null)
			return null;

		var rewardType = reward.GetRewardType();
		// When several inners share a type, the first one wins.
		return Array.Find(inners, i => i.rewardType == rewardType);
	}

	private static void Setup(GameObject display, Reward reward)
	{
		var symbol = display.GetComponentInChildren<ResourceSymbol>(true);
		if (symbol == null)
			return;

		var currencyReward = reward as CurrencyReward;
		if (currencyReward != null && currencyReward.Currency != null)
			symbol.Set(currencyReward.Currency.type, currencyReward.GetModifiedRewardAmountAtCurrentLevel() * reward.quantity);

		var buffReward = reward as PlayerBuffReward;
		if (buffReward != null && buffReward.PlayerBuff != null)
			symbol.Set(buffReward.PlayerBuff);
	}
}
