/*
 * Holds the card game's definitions in memory and serves them as lists or by ID. The JSON loader's
 * callback passes a data container to ImportNewData, which runs Import on the singleton instance.
 * Import empties and refills the lists and dictionaries and lowercases the redeem code keys. It
 * then counts patrols with no fusion result, records vehicle stat extremes and rebuilds the ID
 * tables, before handing data to the daily rewards, economy and store managers. Lookups such as
 * GetCardByID read the ID tables, so they return null until an import has filled them.
 */
using System;
using System.Linq;
using Sellaria.ExcelGameDataToJson;
using static Reward;
using UnityEngine;
using TaskManagement;
using System.Collections;
using System.Collections.Generic;

namespace CardSystem
{
    public class CardDatabase : MonoSingleton<CardDatabase>
    {
        #region Data lists

        /// <summary>
        /// Import clears and refills these lists in place. A list returned by a getter therefore
        /// stays the same object and always shows the latest imported data.
        /// </summary>
        private ArrayList m_patrolDefs = new ArrayList();
        private ArrayList m_skillCardDefs = new ArrayList();
        private ArrayList m_prizeCardDefs = new ArrayList();
        private ArrayList m_gatchaOffers = new ArrayList();
        /// <summary>
        /// These are null until the first Import. Each Import clears the old dictionary and then
        /// replaces it with a new one, so a reference handed out earlier ends up empty.
        /// </summary>
        private Dictionary<int, List<string>> m_missionRewardIDs;
        private Dictionary<DateTime, List<StoreOffer>> m_storeOffers;
        private Dictionary<string, string> m_redeemCodes;

        /// <summary>
        /// These ID tables are rebuilt from the lists after each import. m_id2CardDef holds patrol,
        /// skill and prize cards together, and a later card replaces an earlier one with the same
        /// ID.
        /// </summary>
        private Hashtable m_id2CardDef = new Hashtable();
        private Hashtable m_id2PatrolDef = new Hashtable();
        private Hashtable m_id2SkillCardDef = new Hashtable();
        private Hashtable m_id2PrizeCardDef = new Hashtable();
        private Hashtable m_id2GatchaOffer = new Hashtable();

        private int m_nbObtainablePatrols;
        #endregion Data lists

        /// <summary>
        /// Maxima start at zero and minima at positive infinity. The first patrol's stats therefore
        /// always replace the minima, while a maximum only moves for values above zero.
        /// </summary>
        private float m_maxHealth;
        private float m_maxSpeed;
        private float m_maxWeight;

        private float m_minHealth = float.PositiveInfinity;
        private float m_minSpeed = float.PositiveInfinity;
        private float m_minWeight = float.PositiveInfinity;

        /// <summary>
        /// Builds a fresh list in the order patrols, skills, prizes, so the database's own lists
        /// cannot be changed through it. It comes back empty only when the patrol list is null.
        /// </summary>
        public ArrayList GetAllCardDefs()
        {
            ArrayList ret = new ArrayList();
            if (m_patrolDefs == null)
                return ret;

            ret.AddRange(m_patrolDefs);
            ret.AddRange(m_skillCardDefs);
            ret.AddRange(m_prizeCardDefs);

            return ret;
        }

        public ArrayList GetPatrolCardDefs()
        {
            return m_patrolDefs;
        }
        public ArrayList GetSkillCardDefs()
        {
            return m_skillCardDefs;
        }
        public ArrayList GetPrizeCardDefs()
        {
            return m_prizeCardDefs;
        }
        public ArrayList GetGatchaOffers()
        {
            return m_gatchaOffers;
        }
        public Dictionary<int, List<string>> GetMissionRewardsIDs()
        {
            return m_missionRewardIDs;
        }
        public Dictionary<DateTime, List<StoreOffer>> GetStoreOffers()
        {
            return m_storeOffers;
        }

        public Dictionary<string, string> GetRedeemCodes()
        {
            return m_redeemCodes;
        }
        /// <summary>
        /// Hashtable indexing gives null for an unknown ID, and the as cast gives null for a value
        /// that is not a card, so callers must handle null. A null ID makes the Hashtable throw.
        /// </summary>
        public CardDefinition GetCardByID(string ID)
        {
            return m_id2CardDef[ID] as CardDefinition;
        }

        public GatchaOffer GetGatchaOfferByID(string ID)
        {
            return m_id2GatchaOffer[ID] as GatchaOffer;
        }

        /// <summary>
        /// This counts the number of obtainable patrols by excluding the upgraded only version of the patrols.
        /// </summary>
        /// <returns></returns>
        public int GetNbObtainablePatrols()
        {
            return m_nbObtainablePatrols;
        }

        private void PutToId2CardDef(ArrayList cardDefs)
        {
            for (int i = 0; i < cardDefs.Count; i++)
            {
                var cardDef = (CardDefinition)cardDefs[i];

                m_id2CardDef[cardDef.ID] = cardDef;
                if (cardDef is PatrolCardDef)
                {
                    m_id2PatrolDef[cardDef.ID] = cardDef;
                }
                else if (cardDef is SkillCard)
                {
                    m_id2SkillCardDef[cardDef.ID] = cardDef;
                }
            }
        }

        private void PutToId2CardDef(ArrayList cardDefs, Hashtable specificId2CardDefTable)
        {
            for (int i = 0; i < cardDefs.Count; i++)
            {
                var cardDef = (CardDefinition)cardDefs[i];

                m_id2CardDef[cardDef.ID] = cardDef;
                specificId2CardDefTable[cardDef.ID] = cardDef;
            }
        }

        /// <summary>
        /// Counts the patrol definitions whose FusionResult is null, which are the last steps of
        /// their fusion chains. Example: a chain A to B to C plus a lone D skips A and B and counts
        /// C and D, giving 2.
        /// </summary>
        private void CalculateNbObtainablePatrols(ArrayList patrolDefs)
        {
            m_nbObtainablePatrols = 0;
            for (int i = 0; i < patrolDefs.Count; i++)
            {
                //Add to nbObtainable only if patrol def doesn't have a upgrade result patrol.
                if(((PatrolCardDef)patrolDefs[i]).FusionResult == null)
                (m_nbObtainablePatrols)++;
            }
        }



        private void RefreshId2CardDef()
        {
            m_id2CardDef.Clear();
            m_id2PatrolDef.Clear();
            m_id2SkillCardDef.Clear();

            // Each card goes into the shared table and into its type-specific one. An ID that
            // appears in more than one list keeps the card from the list filled later.
            PutToId2CardDef(m_patrolDefs, m_id2PatrolDef);
            PutToId2CardDef(m_skillCardDefs, m_id2SkillCardDef);
            PutToId2CardDef(m_prizeCardDefs, m_id2PrizeCardDef);
        }

        private void RefreshId2GatchaOffer()
        {
            m_id2GatchaOffer.Clear();
            for (int i = 0; i < m_gatchaOffers.Count; i++)
            {
                var gatchaOffer = (GatchaOffer)m_gatchaOffers[i];

                m_id2GatchaOffer[gatchaOffer.ID] = gatchaOffer;
            }
        }

        /// <summary>
        /// The order matters here. The lists must be filled before the counts, stat extremes and ID
        /// tables are derived from them.
        /// </summary>
        void Import(BaseDataContainer dataContainer)
        {
            // If the container is not a DataContainer, data is null and the first field read below
            // throws.
            var data = dataContainer as DataContainer;

            m_patrolDefs.Clear();
            m_skillCardDefs.Clear();
            m_prizeCardDefs.Clear();
            m_gatchaOffers.Clear();

            if (m_missionRewardIDs != null)
                m_missionRewardIDs.Clear();

            if(m_storeOffers != null)
                m_storeOffers.Clear();

            if(m_redeemCodes != null)
                m_redeemCodes.Clear();

            m_patrolDefs.AddRange(data.PatrolCards);
            m_skillCardDefs.AddRange(data.SkillCards);
            m_prizeCardDefs.AddRange(data.PrizeCards);
            m_gatchaOffers.AddRange(data.GatchaOffers);

            // The copy constructor copies the entries, but the List values stay shared with the
            // container.
            m_missionRewardIDs = new Dictionary<int, List<string>>(data.MissionRewardsIDs);
            m_storeOffers = new Dictionary<DateTime, List<StoreOffer>>(data.StoreOffersList);

            m_redeemCodes = new Dictionary<string, string>();
            // Keys are stored lowercased, so lookups must lowercase too. Two codes that differ
            // only in case make Add throw an ArgumentException and stop the import here.
            foreach (var keyValuePair in data.RedeemCodesList)
            {
                m_redeemCodes.Add(keyValuePair.Key.ToLower(), keyValuePair.Value);
            }
            CalculateNbObtainablePatrols(m_patrolDefs); 
            CalculateMaxStats(m_patrolDefs);
            RefreshId2CardDef();
            RefreshId2GatchaOffer();
            MonoSingleton<DailyRewardsManager>.Instance.Import(data);

            MainMenuManager.s_reward = data.StarReward;

            EconomyDataMgr.InstanceDirect.Load(data.EconomyEntries);

            //Query the IAP offers for the gatcha.
            StoreManager.Instance.QueryIAPGatchaOffers();
            
        }

        /// <summary>
        /// The JSON loader is given this static method as its import callback, and it forwards the
        /// container to Import on the singleton instance.
        /// </summary>
        public static void ImportNewData(BaseDataContainer dataContainer)
        {
            MonoSingleton<CardDatabase>.Instance.Import(dataContainer as DataContainer);
        }


        /// <summary>
        /// Tracks the highest and lowest top speed, health and mass across all patrol vehicles.
        /// Example: health values 150, 90 and 300 leave m_maxHealth at 300 and m_minHealth at 90.
        /// </summary>
        private void CalculateMaxStats(ArrayList patrolDefs)
        {
            for (int i = 0; i < patrolDefs.Count; i++)
            {
                //Find maximum stat in patrolDefs.
                if (((PatrolCardDef)patrolDefs[i]).PatrolVehicle.GetStat(EVehicleStat.eTopSpeed) > m_maxSpeed)
                {
                    m_maxSpeed = ((PatrolCardDef)patrolDefs[i]).PatrolVehicle.GetStat(EVehicleStat.eTopSpeed);
                }
                if (((PatrolCardDef)patrolDefs[i]).PatrolVehicle.GetStat(EVehicleStat.eHealth) > m_maxHealth)
                {
                    m_maxHealth = ((PatrolCardDef)patrolDefs[i]).PatrolVehicle.GetStat(EVehicleStat.eHealth);
                }
                if (((PatrolCardDef)patrolDefs[i]).PatrolVehicle.GetStat(EVehicleStat.eMass) > m_maxWeight)
                {
                    m_maxWeight = ((PatrolCardDef)patrolDefs[i]).PatrolVehicle.GetStat(EVehicleStat.eMass);
                }
                //Find minimum values in patrolDefs.
                if (((PatrolCardDef)patrolDefs[i]).PatrolVehicle.GetStat(EVehicleStat.eTopSpeed) < m_minSpeed)
                {
                    m_minSpeed = ((PatrolCardDef)patrolDefs[i]).PatrolVehicle.GetStat(EVehicleStat.eTopSpeed);
                }
                if (((PatrolCardDef)patrolDefs[i]).PatrolVehicle.GetStat(EVehicleStat.eHealth) < m_minHealth)
                {
                    m_minHealth = ((PatrolCardDef)patrolDefs[i]).PatrolVehicle.GetStat(EVehicleStat.eHealth);
                }
                if (((PatrolCardDef)patrolDefs[i]).PatrolVehicle.GetStat(EVehicleStat.eMass) < m_minWeight)
                {
                    m_minWeight = ((PatrolCardDef)patrolDefs[i]).PatrolVehicle.GetStat(EVehicleStat.eMass);
                }
            }
        }

        public float GetMaxCarHealth()
        {
            return m_maxHealth;
        }
        public float GetMaxCarSpeed()
        {
            return m_maxSpeed;
        }
        public float GetMaxCarWeight()
        {
            return m_maxWeight;
        }

        //The minimum value is 10% smaller than the actually smallest stat from the cars avaible from the patrol defs
        public float GetMinCarHealth()
        {
            // Each minimum getter returns 90 percent of the smallest stat found, so a smallest
            // health of 90 gives 81. Before any import the minimum is still infinity, and so is
            // the result.
            return m_minHealth * 0.9f;
        }
        public float GetMinCarSpeed()
        {
            return m_minSpeed * 0.9f;
        }
        public float GetMinCarWeight()
        {
            return m_minWeight * 0.9f;
        }

        /// <summary>
        /// Give all available vehicles to the user for testing purpose
        /// </summary>
        public void GrantAllVehicles()
        {
            //Number of times each vehicle is granted
            const int amount = 100;
            //Loop through all available vehicle definitions, grant an amount of each base vehicle definition we don't currently own
            foreach (PatrolCardDef vehicleDef in m_patrolDefs)
            {
                // Only base definitions at Evolution 1 that are not yet in the roster are granted.
                // The first Grant adds the patrol to the roster, and later grants add stock until
                // IsStockAtMax holds. After that, Grant hands out the maxed vehicle bundle
                // instead.
                if (PersistentSingletonComponent<RosterManager>.InstanceDirect.GetPatrol(vehicleDef) == null && vehicleDef.Evolution == 1)
                {
					for (int i = 0; i < amount; i++)
		            { 
						// PatrolCardDef.Grant checks result for null before adding to it, so
						// passing null here is accepted.
						vehicleDef.Grant(null, SwrveEventsManager.EPurchasePlace.eFromMotorpool, null); 
					}
                }
            }
            // make sure to clear the animation list for when the user buys more vehicles
            MonoSingleton<GatchaAnimationManager>.Instance.m_contentList.Clear();
        }
    }
}
