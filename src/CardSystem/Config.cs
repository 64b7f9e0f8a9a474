/*
 * Describes the shape of the game definition data and registers how it is loaded.
 * DataJsonLoader.Init hands the base loader the JSON file name, the KnownTypesBinder for type
 * lookup, DataContainer as the target type and CardDatabase.ImportNewData as the callback that
 * receives each loaded container.
 */
using Sellaria.ExcelGameDataToJson;
using static Reward;
using System.Collections.Generic;

namespace CardSystem
{
    public class DataContainer : BaseDataContainer
    {
        public Reward StarReward;
		
        [ExportAsCsharpData(Key = "ID", Name = "Cars")]
        public VehicleDef[] Cars = new VehicleDef[] { };

        [ExportAsCsharpData(Key = "ID", Name = "Gatcha_GatchaGroups")]
        public GatchaGroup[] GatchaGroups = new GatchaGroup[]{};
        [ExportAsCsharpData(Key = "ID", Name = "Gatcha_GatchaBuckets")]
        public GatchaBucket[] GatchaBuckets = new GatchaBucket[]{};
        [ExportAsCsharpData(Key = "ID", Name = "Gatcha_GatchaOffers")]
        public GatchaOffer[] GatchaOffers = new GatchaOffer[]{};
        public DailyReward[] DailyRewards = new DailyReward[] { };

		//Key is the Type of Mission
		//List of Strings represent the IDs of rewards.
        [ExportAsCsharpData(Key = "MissionType", Name = "MissionRewards")]
        public Dictionary<int, List<string>> MissionRewardsIDs = new Dictionary<int, List<string>>();

		//The sting is the point in time of the dawn of the week.
        [ExportAsCsharpData(Key = "DawnOfTheWeek", Name = "WeeklyStoreOffers")]
		public Dictionary<System.DateTime, List<StoreOffer>> StoreOffersList = new Dictionary<System.DateTime, List<StoreOffer>>();

        /// <summary>
        /// CardDatabase lowercases these codes on import, so two codes that differ only in case
        /// make the import throw.
        /// </summary>
        [ExportAsCsharpData(Key = "RedeemCode", Name = "RedeemCodes")]
		public Dictionary<string, string> RedeemCodesList = new Dictionary<string, string> ();

        /// <summary>
        /// CardDatabase.Import copies these three arrays into its card lists. Every field starts as
        /// an empty collection rather than null.
        /// </summary>
        public PatrolCardDef[] PatrolCards = new PatrolCardDef[] { };
        public SkillCard[] SkillCards = new SkillCard[] { };
        public PrizeDef[] PrizeCards = new PrizeDef[] { };
        public Dictionary<string, object> EconomyEntries = new Dictionary<string, object>();
    }

    internal class DataJsonLoader : BaseDataJsonLoader
    {
        private const string cDefaultJsonFileName = "[--XPromotional(ignore)--]cardgame_gamedefinition.json";

        public static void Init()
        {
            BaseDataJsonLoader.Init(DataJsonLoader.cDefaultJsonFileName, 
                new KnownTypesBinder(),
                typeof(DataContainer),
                null,
                new BaseDataJsonLoader.ImportNewDataCallback(CardDatabase.ImportNewData));
        }
    }
}
