using System.Collections.Generic;

namespace CardSystem
{
	// A pack of cards: each entry draws Amount cards from its bucket. Sold for Currency (eHardCurrency = an IAP product), or granted as a reward.
	public class GatchaOffer
	{
		public class Entry
		{
			public GatchaBucket Bucket;
			public int Amount = 1;
		}

		public string ID;
		public string TitleKey;
		public ECurrencyType Currency;
		public float CurrencyAmount;
		public string IapSKU;
		public string BannerPrefab;
		public int DisplayOrder = -1;
		public Entry[] EntryList = new Entry[] { };

		public string GetTitle()
		{
			return I2.Loc.ScriptLocalization.Get(TitleKey);
		}

		// Every card the pack can hold.
		public CardDefinition[] GetCardsPack()
		{
			List<CardDefinition> cards = new List<CardDefinition>();
			foreach (Entry entry in EntryList)
			{
				foreach (GatchaGroupCandidate candidate in entry.Bucket.BucketContent)
				{
					foreach (GatchaGroup group in candidate.PossibleGroups)
					{
						cards.AddRange(group.CardsList);
					}
				}
			}
			return cards.ToArray();
		}

		// Draws the cards of every entry and grants them; returns what was granted.
		public CardDefinition[] GrantContent(SwrveEventsManager.EPurchasePlace place, GatchaOffer gatcha = null)
		{
			List<CardDefinition> result = new List<CardDefinition>();
			foreach (Entry entry in EntryList)
			{
				foreach (CardDefinition card in entry.Bucket.GetCards(entry.Amount))
				{
					CardInstance instance = card.Grant(result, place, gatcha);
					// Vehicles send their own event in PatrolCardDef.Grant; a power-up's is sent here, where the pack and the card meet.
					if (gatcha != null && card is SkillCard)
					{
						MonoSingleton<SwrveEventsManager>.Instance.SkillObteinedByGachaEvent(gatcha, (SkillCard)card, instance);
					}
				}
			}
			return result.ToArray();
		}
	}
}
