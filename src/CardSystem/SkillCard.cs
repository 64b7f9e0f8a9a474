/*
 * Defines enhancer item cards. Grant adds Amount of the item with SkillID to the enhancer stock,
 * records the old and new counts for the grant animation and appends the card to result, which
 * must not be null.
 */
using System.Collections.Generic;

namespace CardSystem
{
    public class SkillCard : CardDefinition
    {
        public int SkillID;
        public int Amount;

        public override CardInstance Grant(List<CardDefinition> result, SwrveEventsManager.EPurchasePlace place, GatchaOffer gatcha = null)
        {
            var oldAmount = (int)EnhancerItemStock.Instance.GetAmount((EEnhancerItemId)SkillID);
            EnhancerItemStock.Instance.Add(SkillID, Amount);
            var newAmount = (int)EnhancerItemStock.Instance.GetAmount((EEnhancerItemId)SkillID);

            MonoSingleton<GatchaAnimationManager>.Instance.AddToListContent(this, oldAmount, newAmount);

            result.Add(this);
            return null;
        }

        public EEnhancerItemId GetSkillID()
        {
            return (EEnhancerItemId)SkillID;
        }
    }
}
