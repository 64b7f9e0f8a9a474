/*
 * Defines currency prize cards. Granting one adds its amount of the chosen currency and queues the
 * before and after totals for the grant animation.
 */
using System.Collections.Generic;

namespace CardSystem
{
    /// <summary>
    /// eSoftCurrency and eHardCurrency are aliases of eW, so all three cast to 0.
    /// </summary>
    public enum ECurrencyType
    {
        eW = 0,
        eSW = SaveDataConstants.SW_ID,
        eT = 3,
        eSoftCurrency = eW,
        eHardCurrency = eW
    }

    public class PrizeDef : CardDefinition
    {
        public ECurrencyType Currency;
        public int Amount;

        public override CardInstance Grant(List<CardDefinition> result, SwrveEventsManager.EPurchasePlace place, GatchaOffer gatcha = null)
        {
            var oldAmount = (int)PlayerStatsManager.Instance.GetCurrencyAmount((int)Currency);
            PlayerStatsManager.Instance.AddCurrencyAmount((int)Currency, Amount);
            var newAmount = (int)PlayerStatsManager.Instance.GetCurrencyAmount((int)Currency);

            MonoSingleton<GatchaAnimationManager>.Instance.AddToListContent(this, oldAmount, newAmount);

            result.Add(this);
            return null;
        }

    }
}
