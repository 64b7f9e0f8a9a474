/*
 * Defines the abstract base for every card: an ID, a rarity, an optional small banner sprite and a
 * Grant method that each card type implements to hand itself to the player. NamedCardDefinition
 * adds a name that is looked up by key in the localization table.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CardSystem
{
    public abstract class CardDefinition
    {
        public string ID;
        public int Rarity;

        protected CardDefinition() { }
        public virtual Sprite GetSpriteBannerSmall()
        {
            return null;
        }

        public abstract CardInstance Grant(List<CardDefinition> result, SwrveEventsManager.EPurchasePlace place, GatchaOffer gatcha = null);

        /// <summary>
        /// Checks for a named card first, so a named subclass uses its localized name. Skill cards
        /// show the enhancer enum name and amount, and prizes show the currency and amount, for
        /// example "eW: 50".
        /// </summary>
        public string GetDefName()
        {
            if (this is NamedCardDefinition)
            {
                return ((NamedCardDefinition)this).GetName();
            }
            else if (this is PatrolCardDef)
            {
                return ((PatrolCardDef)this).PatrolVehicle.GetName();
            }
            else if (this is SkillCard)
            {
                var skillId = ((EEnhancerItemId)((SkillCard)this).SkillID).ToString();
                return skillId + ": " + ((SkillCard)this).Amount;
            }
            else if (this is PrizeDef)
            {
                var prize = this as PrizeDef;
                return prize.Currency + ": " + prize.Amount;
            }
            return "<empty>";
        }
    }

    public abstract class NamedCardDefinition : CardDefinition
    {
        public string NameKey;
        protected NamedCardDefinition() { }

        public string GetName()
        {
            return I2.Loc.ScriptLocalization.Get(NameKey);
        }
    }
}
