/*
 * Picks one candidate gatcha offer by weighted random choice and grants its content, keeping the
 * chosen index for callers such as DailyRewardsManager.
 */
using System.Collections;
using UnityEngine;
using System;
using CardSystem;
using System.Xml.Serialization;

public class Reward
{
	public class RewardCandidate
	{
		public string m_gatchaOfferId;
		public float m_weight;
	}

	public ArrayList m_candidates = new ArrayList();

	int m_selectedRewardCandidateIdx = -1;

	public int GetSelectedRewardCandidateIdx()
	{
		return m_selectedRewardCandidateIdx;
	}

	public CardDefinition[] Grant()
	{
		float totalWeight = 0.0f;
		for (int i = 0; i < m_candidates.Count; i++)
		{
			RewardCandidate rewardCandidate = (RewardCandidate)m_candidates[i];
			totalWeight += rewardCandidate.m_weight;
		}
		// Unity's float Range includes both ends, and the first candidate whose running total
		// reaches the roll wins. Weights 1 and 3 give a total of 4; a roll of 2.5 passes 1 and
		// stops at 4, picking index 1. An empty list finds nothing and leaves -1 with a null
		// result.
		float random = UnityEngine.Random.Range(0.0f, totalWeight);
		float cumulatedWeight = 0.0f;
		for (int i = 0; i < m_candidates.Count; i++)
		{
			RewardCandidate rewardCandidate = (RewardCandidate)m_candidates[i];
			cumulatedWeight += rewardCandidate.m_weight;
			if (cumulatedWeight >= random)
			{
				GatchaOffer gatchaOffer = CardDatabase.Instance.GetGatchaOfferByID(rewardCandidate.m_gatchaOfferId);
				m_selectedRewardCandidateIdx = i;
				return GrantFromGatchaOffer(gatchaOffer);
			}
		}
		m_selectedRewardCandidateIdx = -1;
		return null;
	}

	/// <summary>
	/// DailyReward overrides this to change the purchase place; the base records eFromStar.
	/// </summary>
	public virtual CardDefinition[] GrantFromGatchaOffer(GatchaOffer gatchaOffer)
	{
		return gatchaOffer.GrantContent(SwrveEventsManager.EPurchasePlace.eFromStar, gatchaOffer);
	}
}
