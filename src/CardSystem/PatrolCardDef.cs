using Sellaria.ExcelGameDataToJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CardSystem
{
    public enum EVehicleType
    {
        eNormal                 = 1 << 0,
        eFast                   = 1 << 1,
        eHeavy                  = 1 << 2,
        eTileAdaption           = 1 << 3,
        eBulletproof            = 1 << 4,
        eUndercover             = 1 << 5,
        eSpecial                = 1 << 7,
        eFollowsMouse           = 1 << 6,

        eNormalTile             = eNormal|eTileAdaption,
        eNormalSliding          = eNormal,

        eFastTile               = eFast|eTileAdaption,
        eFastSliding            = eFast,
        eFastFollowsMouseTile   = eFast|eTileAdaption|eFollowsMouse,
        eFastFollowsMouseSliding= eFast|eFollowsMouse,

        eHeavyTile              = eHeavy|eTileAdaption,
        eHeavySliding           = eHeavy,
    }

    public class PatrolCardDef : CardDefinition
    {
        public int Evolution;
        public CardDefinition FusionMaterial;
        public CardDefinition FusionResult;
        public int FusionAmountNeeded;
        public int FusionPrice;
        public VehicleDef PatrolVehicle;
        public int FirstPurchasePrice;
        public int LaterPurchasePrice;

        private static ArrayList m_allBasePatrolDefs;

        public int GetCurrentAmount()
        {
            if (FusionMaterial == null)
                return 0;

            return (int)PatrolCardStock.Instance.GetAmount(FusionMaterial);
        }

        public int GetRemainingAchievableStock()
        {
            var myPatrol = RosterManager.InstanceDirect.GetPatrol(this);
            PatrolCardDef curPatrolDef = myPatrol == null ? this : (PatrolCardDef)myPatrol.GetDefinition();

            int myAmount = GetCurrentAmount();
            int fusionStockNeededMax = curPatrolDef.FusionAmountNeeded; // needed fusions on current card level
            while (curPatrolDef.FusionResult != null)
            {
                // if patrol is already in the roster, calculate how much stock still has to come in to bring it to the maximum evolution.
                // When patrol still has to be obtained (not in roster) calculate also the amount of the cards to max level.
                curPatrolDef = (PatrolCardDef)curPatrolDef.FusionResult;
                fusionStockNeededMax += curPatrolDef.FusionAmountNeeded;
            }

            return fusionStockNeededMax - myAmount;
        }

        public PatrolCardDef GetAchievablePatrolDefByUpgrading()
        {
            //Get the current patrol.
            var myPatrol = RosterManager.InstanceDirect.GetPatrol(this);
            //Return current patrol def, if the  patrol isn't in the roster.
            if (myPatrol == null)
                return this;
            //Get current Patrol Def.
            var myClonedPatrolDef = (PatrolCardDef)myPatrol.GetDefinition();

            int myAmount = GetCurrentAmount();
            int fusionStockNeeded = myClonedPatrolDef.FusionAmountNeeded; // needed fusions on current card level until next upgrade
            while (fusionStockNeeded <= myAmount && myClonedPatrolDef.FusionResult != null)
            {
                //Simulate the buying and upgrading by saving into patrol clone.
                myClonedPatrolDef = (PatrolCardDef)myClonedPatrolDef.FusionResult;
                fusionStockNeeded += myClonedPatrolDef.FusionAmountNeeded;
            }

            return myClonedPatrolDef;
        }

        public bool IsStockAtMax()
        {
            return GetAchievablePatrolDefByUpgrading().FusionMaterial == null;
        }

        public override CardInstance Grant(List<CardDefinition> result, SwrveEventsManager.EPurchasePlace place, GatchaOffer gatcha = null)
        {
            var patrolDef = ID.EndsWith("_FTUE") ? 
                (PatrolCardDef)MonoSingleton<CardDatabase>.Instance.GetCardByID(ID.Substring(0, ID.IndexOf("_FTUE"))) : this;
                
            //We have to check if we own the patrol already
            //If so, we will send him to the stock
            //If not we will add him to the roster

            
            var existingPatrol = RosterManager.InstanceDirect.GetPatrol(patrolDef);
            var amount = 0;
            var newAmount = 0;

            if (existingPatrol == null)
            {
                amount = 0;
                //We don't own this patrol so we add it to our roster and create the card stock.
                //any new vehicles will be the base level to start with
                existingPatrol = new Patrol(patrolDef);
                RosterManager.InstanceDirect.AddPatrol(existingPatrol);
                PatrolCardStock.Instance.Add(patrolDef.ID, 1);
                newAmount = (int)PatrolCardStock.Instance.GetAmount(patrolDef);

                MonoSingleton<GatchaAnimationManager>.Instance.AddToListContent(
                    patrolDef, amount, newAmount);
				
                if (result != null)
                    result.Add(patrolDef);

                return existingPatrol;
            }

            // Send it to the stock...
            if (!((PatrolCardDef)existingPatrol.GetDefinition()).IsStockAtMax())
            {
                amount = (int)PatrolCardStock.Instance.GetAmount(patrolDef);
                PatrolCardStock.Instance.Add(patrolDef.ID, 1);
                newAmount = (int)PatrolCardStock.Instance.GetAmount(patrolDef);
                MonoSingleton<GatchaAnimationManager>.Instance.AddToListContent(
                    patrolDef, amount, newAmount);

                // broadcast the purchased vehicle
                MonoSingleton<SwrveEventsManager>.Instance.VehicleObtainedByGachaEvent(gatcha, patrolDef, place);

				if (result != null)
                    result.Add(patrolDef);

                return existingPatrol;
            }
            else
            {
                //Grants the MaxedVehicle-bundle matching the vehicle tier.
                //At last return all bundle items for the maxed vehicles.
                CardDefinition[] maxedVehicleContent = null;
                if (patrolDef.Rarity == (int)ECardRarity.eGold)
                {
                    maxedVehicleContent = MonoSingleton<CardDatabase>.Instance.
                                    GetGatchaOfferByID("MaxedGoldVehicle").GrantContent(place, null);
                }
                else if (patrolDef.Rarity == (int)ECardRarity.eBronze ||
                         patrolDef.Rarity == (int)ECardRarity.eSilver)
                {
                    maxedVehicleContent = MonoSingleton<CardDatabase>.Instance.
                                    GetGatchaOfferByID("MaxedBronzeSilverVehicle").GrantContent(place, null);
                }
                else 
                {
                    maxedVehicleContent = new CardDefinition[0];
                }

                if (result != null)
                {
                    foreach (var content in maxedVehicleContent)
                    {
                        result.Add(content);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true when there are enough cards and enough cash to evolve and the material card isn't null.
        /// </summary>
        /// <returns></returns>
        public bool CanUpgrade()
        {
            return FusionMaterial != null &&  
                    FusionAmountNeeded <= ((PatrolCardDef)FusionMaterial).GetCurrentAmount() && 
                       FusionPrice <= PlayerStatsManager.Instance.GetCurrencyAmount((int)ECurrencyType.eW);
        }

        /// <summary>
        /// Upgrade the patrol.
        /// </summary>
        /// <param name="p"></param>
        public CardInstance Upgrade(Patrol p)
        {
                //Create the new Patrol with the upgraded def.
                var newP = new Patrol((PatrolCardDef)FusionResult);

                //Keep the patrol on the same position in roster.
                var rosterPosition = RosterManager.InstanceDirect.DiscardPatrol(p);
                RosterManager.InstanceDirect.AddPatrol(newP, rosterPosition);

                //Discard the material.
                PatrolCardStock.Instance.Collect(FusionMaterial, -FusionAmountNeeded);
                //Subtract fusion price after the evolution.
                PlayerStatsManager.Instance.AddCurrencyAmount((int)ECurrencyType.eW, -FusionPrice);
                SaveDataManager.InstanceDirect.Save();

                //Return the patrol instance.
                return newP;
        }

        /// <summary>
        /// get purchase price for given patrol only considers price for first card of a evolution
        /// </summary>
        /// <returns></returns>
        public int GetPurchasePrice()
        {
            return IsInRoster() ? LaterPurchasePrice : FirstPurchasePrice;
        }

        public bool IsInRoster()
        {
            return RosterManager.InstanceDirect.GetPatrol(this) != null;
        }

        /// <summary>
        /// Returns a list of all root patrol cards. Root card is the first card at Evolution 1
        /// </summary>
        /// <returns></returns>
        public static ArrayList GetAllBasePatrolDefs()
        {
            //Caching base Patrol card def once, because this data should'n change during runtime and we don't need to calculate it again.
            if (m_allBasePatrolDefs != null)
                return m_allBasePatrolDefs;

            //Get all PatrolDefs from the card database.
            var allPatrolDefs = CardDatabase.Instance.GetPatrolCardDefs();
            var removablePatrolDefs = new ArrayList();
            //Find all PatrolCardDefs which are evolved or the FTUE patrols. This are the base patrols we want to remove.
            //This models a set of patrols -> set = allMinusUpgradedPatrols, set1 = allPatrols;
            for (int i = 0; i < allPatrolDefs.Count; i++)
            {
                //Case when the item should be removed
                var patrolDef = (PatrolCardDef)allPatrolDefs[i];

                //Case FTUE
                if(patrolDef.ID.EndsWith("_FTUE"))
                {
                    removablePatrolDefs.Add(patrolDef);
                    continue;
                }

				//Case when the item has an evolution
                if (patrolDef.FusionResult != null)
                    removablePatrolDefs.Add(patrolDef.FusionResult);
            }
            //Create a copy from allPatrolDefs
            var allMinusRemovablePatrolDefs = new ArrayList(allPatrolDefs);
            for (int i = 0; i < removablePatrolDefs.Count; i++)
            {
                allMinusRemovablePatrolDefs.Remove(removablePatrolDefs[i]);
            }

            m_allBasePatrolDefs = allMinusRemovablePatrolDefs;

            return allMinusRemovablePatrolDefs;
        }
    }
}
