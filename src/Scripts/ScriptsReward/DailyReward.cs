/*
 * Reward whose gatcha grants are recorded with the daily-offer purchase place.
 */
using CardSystem;

public class DailyReward : Reward
{
	public int m_dayIdx;

	public override CardDefinition[] GrantFromGatchaOffer(GatchaOffer gatchaOffer)
	{
		return gatchaOffer.GrantContent(SwrveEventsManager.EPurchasePlace.eFromDailyOffer, gatchaOffer);
	}
}
