using System.Linq;
using System.Text.RegularExpressions;
using CardSystem;
using TaskManagement;
using TimeManagement;
using Xunit;

namespace Game.Tests
{
	// The precinct tab (owned patrols, patrol details, upgrade, get more, repair) and car healing, from the host's
	// start. A damaged patrol comes from a mission (30 damage, then failing it); its health shows on the next mission's HUD.
	public class PrecinctTests
	{
		internal static readonly string[] Damage =
		{
			"call DriveMissionManager.ForceDriveMission D1C27 true", "wait 8", "call HealthController.ApplyDamage 30", "call MissionHandler.MissionFailed", "wait 2",
			"tap Menu", "wait 8"
		};

		internal static readonly string[] Health = { "call DriveMissionManager.ForceDriveMission D1C27 true", "wait 8", "screen HUD/m_healthBarBlue" };

		[Fact]
		public void ThePrecinctListsOwnedAndLockedPatrolsAndLeavingClearsTheNewFlags()
		{
			Play play = new Play();
			string output = play.Run("wait 5", "tap YesButton", "tap PrecinctTab", "wait 1", "screen Precinct", "screen Frame_Blocked", "screen m_newLabel",
				"tap DistrictsTab", "wait 1", "tap PrecinctTab", "wait 1", "screen m_newLabel");
			string precinct = Play.At(output, "screen Precinct");
			Assert.Matches("Grid\\s+PatrolBanner\\(Clone\\) \\[button\\] <PatrolBannerButton>\\s+m_vehicleName \"VEH_Cruiser\"\\s+m_vehicleLevel \"1\"\\s+m_updBar \\[fill 0.33\\]\\s+m_updText \"1 / 3\"", precinct);
			foreach (string locked in new[] { "Sedan", "Interceptor", "Undercover", "SWAT", "Special" })
			{
				Assert.Matches("m_vehicleName \"VEH_" + locked + "\"\\s+m_vehicleLevel \"1\"\\s+m_textType", precinct);
			}
			Assert.Contains("m_nbCollectedVehicles \"Vehicles 1/6\"", precinct);
			Assert.Equal(string.Concat(Enumerable.Repeat("Frame_Blocked\n", 5)), Play.At(output, "screen Frame_Blocked"));
			Assert.Equal("m_newLabel\n", Play.At(output, "screen m_newLabel"));
			Assert.Equal("", Play.At(output, "screen m_newLabel", 1));

			string restart = play.Run("wait 5", "tap PrecinctTab", "wait 1", "screen m_newLabel", "screen Precinct");
			Assert.Equal("", Play.At(restart, "screen m_newLabel"));
			Assert.Contains("m_nbCollectedVehicles \"Vehicles 1/6\"", restart);
		}

		// Get more asks for one card of the material on the confirm page; confirming spends that price and grants the card.
		[Fact]
		public void GetMoreBuysOneCardOfTheMaterial()
		{
			Play play = new Play();
			string output = play.Run("wait 5", "tap YesButton", "tap PrecinctTab", "wait 1", "tap PatrolBanner(Clone)", "wait 1", "tap GetMore", "wait 1",
				"screen MultiPurchaseConfirm", "tap MultiPurchaseConfirm/Confirm", "wait 1", "tap MultiPurchaseConfirm/Back", "wait 1", "screen PatrolDetails", "screen TopBar");
			int price = StoreSteps.Number(Play.At(output, "screen MultiPurchaseConfirm"), "Price");
			Assert.Contains("m_productName \"VEH_Cruiser\"", Play.At(output, "screen MultiPurchaseConfirm"));
			Assert.Contains("purchase_place=eFromMotorpool, vehicle_name=Cruiser, vehicle_card_amt=2", output);
			Assert.Contains("m_upgradeText \"motorpool_Upgrade 2 / 3\"", Play.At(output, "screen PatrolDetails"));
			Assert.Contains("Money \"" + (500 - price) + "\"", Play.At(output, "screen TopBar"));

			string restart = play.Run("wait 5", "tap PrecinctTab", "wait 1", "screen Precinct", "screen TopBar");
			Assert.Contains("m_updText \"2 / 3\"", restart);
			Assert.Contains("Money \"" + (500 - price) + "\"", restart);
		}

		// 30 damage leaves 50 of 80 (the HUD's bar at 0.63); one point comes back per 6 minutes of game time.
		[Fact]
		public void ADamagedPatrolHealsAsGameTimePasses()
		{
			string output = new Play().Run(Play.Then(new[] { "wait 5", "tap YesButton", "call DriveMissionManager.ForceDriveMission D1C27 true", "wait 8",
				"call HealthController.ApplyDamage 30", "screen HUD/m_healthBarBlue", "call MissionHandler.MissionFailed", "wait 2", "tap Menu", "wait 8", "wait 365" }, Health));
			Assert.Equal("m_healthBarBlue [fill 0.63]\n", Play.At(output, "screen HUD/m_healthBarBlue"));
			Assert.Equal("m_healthBarBlue [fill 0.64]\n", Play.At(output, "screen HUD/m_healthBarBlue", 1));
		}

		// Closed with a damaged patrol, started again an hour of game time later: the saved healing task completes offline.
		[Fact]
		public void HealingIsKeptAcrossARestart()
		{
			Play play = new Play();
			play.Run(Play.Then(new[] { "wait 5", "tap YesButton" }, Damage));
			string restart = play.Run(Play.Then(new[] { "wait 1", "call TimeMgr._SkipHour", "wait 6" }, Health));
			Assert.Equal("m_healthBarBlue [fill 0.75]\n", Play.At(restart, "screen HUD/m_healthBarBlue"));
		}

		// A damaged patrol taken on a call and quit from the pause menu keeps its damage and goes on healing.
		[Fact]
		public void AfterAPauseQuitTheDamagedPatrolGoesOnHealing()
		{
			Play play = new Play();
			play.Run(Play.Then(new[] { "wait 5", "tap YesButton" }, Damage, "call DriveMissionManager.ForceDriveMission D1C27 true", "wait 8", Menu.BackToMenu));
			string restart = play.Run(Play.Then(new[] { "wait 1", "call TimeMgr._SkipHour", "wait 6" }, Health));
			Assert.Equal("m_healthBarBlue [fill 0.75]\n", Play.At(restart, "screen HUD/m_healthBarBlue"));
		}
	}

	// The jobs and rules that need patrols, cards, tickets or a boost no typed path gives at the start: the save
	// is prepared in-process through the game's own card grants (what packs hold), then typed into.
	[Collection("in-process")]
	public class PrecinctInProcessTests
	{
		[Fact]
		public void TheDetailsShowRarityEvolutionStatsTypesAndPowerUps()
		{
			Play play = StoreSteps.Prepared(() =>
			{
				StoreSteps.Grant("Undercover");
				StoreSteps.Grant("SWAT");
				StoreSteps.Grant("Special");
				StoreSteps.Grant("Skill_GoldWatch");
			});
			string[] commands = { "wait 5", "tap PrecinctTab", "wait 1" };
			for (int i = 1; i <= 4; i++)
			{
				commands = Play.Then(commands, "tap PatrolBanner(Clone)#" + i, "wait 1", "screen PatrolDetails", "screen m_framesContainer/Bronze", "screen m_framesContainer/Silver",
					"screen m_framesContainer/Gold", "screen PatrolDetails/m_undercoverVehicleType",
					"screen PatrolDetails/m_bulletproofVehicleType", "screen PatrolDetails/m_specialVehicleType", "tap PatrolDetails/Back", "wait 1");
			}
			string output = play.Run(commands);
			(string name, string frame, string stats, string type, string icons)[] patrols =
			{
				("Cruiser", "Bronze", "0.14 0.12 0.15", null, "Watch 1"),
				("Undercover", "Silver", "0.44 0.12 0.19", "undercover", "Watch 1"),
				("SWAT", "Gold", "0.20 0.95 0.83", "bulletproof", "Watch 1 Pit 0 Shield 0"),
				("Special", "Gold", "0.88 0.22 0.40", "special", "Watch 1 Pit 0 Shield 0")
			};
			for (int i = 0; i < patrols.Length; i++)
			{
				string details = Play.At(output, "screen PatrolDetails", i);
				Assert.Contains("m_vehicleNameText \"VEH_" + patrols[i].name + "\"\n  m_evolutionLevelText \"1\"", details);
				string[] fills = patrols[i].stats.Split(' ');
				Assert.Matches("m_speedBarImage \\[fill " + fills[0] + "\\]\\s+m_weightBarImage \\[fill " + fills[1] + "\\]\\s+m_healthBarImage \\[fill " + fills[2] + "\\]", details);
				Assert.Equal(patrols[i].icons, string.Join(" ", Regex.Matches(details, "\\n  (Watch|Pit|Shield|Spike)\\n    Counter\\n      Label \"(\\d)\"").Select(m => m.Groups[1].Value + " " + m.Groups[2].Value)));
				foreach (string frame in new[] { "Bronze", "Silver", "Gold" })
				{
					Assert.Equal(frame == patrols[i].frame ? frame + "\n" : "", Play.At(output, "screen m_framesContainer/" + frame, i));
				}
				foreach (string type in new[] { "undercover", "bulletproof", "special" })
				{
					Assert.Equal(type == patrols[i].type ? "m_" + type + "VehicleType\n" : "", Play.At(output, "screen PatrolDetails/m_" + type + "VehicleType", i));
				}
			}
		}

		[Fact]
		public void AnUpgradeReplacesThePatrolSpendingTheMaterialAndThePrice()
		{
			Play play = StoreSteps.Prepared(() => StoreSteps.Grant("Cruiser", 2));
			string output = play.Run("wait 5", "tap PrecinctTab", "wait 1", "tap PatrolBanner(Clone)", "wait 1", "screen PatrolDetails", "tap Upgrade", "wait 1",
				"screen PatrolDetails", "screen TopBar");
			string before = Play.At(output, "screen PatrolDetails");
			Assert.Contains("m_upgradeText \"motorpool_Upgrade 3 / 3\"", before);
			Assert.Matches("Upgrade \\[button\\]\\s+Price_Label\\s+Price_Label \"100\"", before);
			string after = Play.At(output, "screen PatrolDetails", 1);
			Assert.Contains("m_vehicleNameText \"VEH_Cruiser\"\n  m_evolutionLevelText \"2\"\n  m_upgradeText \"motorpool_Upgrade 0 / 6\"", after);
			Assert.Contains("m_speedBarImage [fill 0.26]", after);
			Assert.Contains("Money \"400\"", Play.At(output, "screen TopBar"));

			string restart = play.Run("wait 5", "screen TopBar", "tap PrecinctTab", "wait 1", "screen Precinct");
			Assert.Contains("Money \"400\"", restart);
			Assert.Matches("m_vehicleName \"VEH_Cruiser\"\\s+m_vehicleLevel \"2\"\\s+m_updBar \\[fill 0.00\\]\\s+m_updText \"0 / 6\"", restart);
			Assert.Contains("Vehicles 1/6", restart);
		}

		// 40 repair tickets (four ticket packs' cards) for 30 missing points: 30 spent, the patrol whole again.
		[Fact]
		public void RepairSpendsOneTicketPerMissingPoint()
		{
			Play play = StoreSteps.Prepared(() => StoreSteps.Grant("Tickets_10", 4));
			string output = play.Run(Play.Then(Play.Then(new[] { "wait 5" }, PrecinctTests.Damage), Play.Then(new[] { "tap PrecinctTab", "wait 1", "tap PatrolBanner(Clone)",
				"wait 1", "tap Repair", "call PlayerStatsManager.GetCurrencyAmount 3", "tap PatrolDetails/Back", "wait 1", "tap DistrictsTab", "wait 1" }, PrecinctTests.Health)));
			Assert.Contains("= 10", Play.At(output, "call PlayerStatsManager.GetCurrencyAmount 3"));
			Assert.Equal("m_healthBarBlue\n", Play.At(output, "screen HUD/m_healthBarBlue"));
			Assert.Contains("= 10", play.Run("wait 5", "call PlayerStatsManager.GetCurrencyAmount 3"));
		}

		// Without the material the Upgrade button is not there; with it but without the price, it shows not enough money.
		[Fact]
		public void AnUpgradeIsRefusedWithoutMaterialOrMoney()
		{
			string fresh = new Play().Run("wait 5", "tap YesButton", "tap PrecinctTab", "wait 1", "tap PatrolBanner(Clone)", "wait 1", "screen PatrolDetails", "tap Upgrade");
			Assert.Contains("GetMore [button]", fresh);
			Assert.Contains("no active button Upgrade", Play.At(fresh, "tap Upgrade"));

			Play play = StoreSteps.Prepared(() => StoreSteps.Grant("Cruiser", 2));
			string[] commands = { "wait 5", "tap StoreTab", "wait 1", "tap Helicopter", "wait 1" };
			for (int i = 0; i < 6; i++)
			{
				commands = Play.Then(commands, "tap MultiPurchaseConfirm/Confirm");
			}
			string poor = play.Run(Play.Then(commands, "tap MultiPurchaseConfirm/Back", "wait 1", "tap PrecinctTab", "wait 1", "tap PatrolBanner(Clone)", "wait 1", "tap Upgrade",
				"wait 1", "screen StorePopup", "tap OK", "screen PatrolDetails", "screen TopBar"));
			Assert.Contains("Title \"NotEnoughMoneyTitleKey\"", Play.At(poor, "screen StorePopup"));
			Assert.Contains("m_evolutionLevelText \"1\"\n  m_upgradeText \"motorpool_Upgrade 3 / 3\"", Play.At(poor, "screen PatrolDetails"));
			Assert.Contains("Money \"20\"", Play.At(poor, "screen TopBar"));
		}

		// 10 tickets for 30 missing points: all 10 spent for 10 points; with none left a repair does nothing.
		[Fact]
		public void RepairWithTooFewTicketsRepairsWhatTheyPayFor()
		{
			Play play = StoreSteps.Prepared(() => StoreSteps.Grant("Tickets_10"));
			string output = play.Run(Play.Then(Play.Then(new[] { "wait 5" }, PrecinctTests.Damage), Play.Then(new[] { "tap PrecinctTab", "wait 1", "tap PatrolBanner(Clone)",
				"wait 1", "tap Repair", "call PlayerStatsManager.GetCurrencyAmount 3", "tap Repair", "tap PatrolDetails/Back", "wait 1", "tap DistrictsTab", "wait 1" }, PrecinctTests.Health)));
			Assert.Contains("= 0", Play.At(output, "call PlayerStatsManager.GetCurrencyAmount 3"));
			Assert.Equal("m_healthBarBlue [fill 0.75]\n", Play.At(output, "screen HUD/m_healthBarBlue"));
		}

		// One point per 6 minutes of game time (RepairTimeFactor 1), counted when the healing task completes; two per
		// period while the repair boost runs.
		[Fact]
		public void HealingPeriodsAreSixMinutesAndTheRepairBoostDoublesThem()
		{
			DriveMissionManager.s_missionsBeaten.Clear();
			InProcessPlay game = new InProcessPlay();
			game.Run(Play.Then(new[] { "wait 5", "tap YesButton" }, PrecinctTests.Damage));
			VehicleInstance car = PersistentSingletonComponent<RosterManager>.InstanceDirect.GetAllPatrols()[0].PatrolVehicleInstance;
			double left = (TaskManager.InstanceDirect.GetTasksOfType<CarHealing>()[0].EndTime - TimeMgr.InstanceDirect.CurrentTime).Time;
			Assert.InRange(left, 340.0, 360.0);
			Assert.Equal(50f, car.GetCurrentHealth());
			game.Run("wait " + (int)(left - 1));
			Assert.Equal(50f, car.GetCurrentHealth());
			game.Run("wait 2");
			Assert.Equal(51f, car.GetCurrentHealth());
			game.Run("wait 360");
			Assert.Equal(52f, car.GetCurrentHealth());

			StoreSteps.Grant("Boost_GoodHealth");
			game.Run("tap StoreTab", "wait 1", "tap BoostsButton", "wait 1", "tap Repair/ActivateButton");
			Assert.True(EnhancerItemStateManager.Instance.IsActive(EEnhancerItemId.BstGoodHealth));
			game.Run("wait 360");
			Assert.Equal(54f, car.GetCurrentHealth());
			game.Run("call TimeMgr._SkipHour", "wait 1");
			Assert.False(EnhancerItemStateManager.Instance.IsActive(EEnhancerItemId.BstGoodHealth));
			Assert.Equal(64f, car.GetCurrentHealth());
			DriveMissionManager.s_missionsBeaten.Clear();
		}

	}
}
