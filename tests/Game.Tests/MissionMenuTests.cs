using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// Drive missions from the menu (pins, briefing, patrol choice, pre-call power-ups, launch), from the host's start.
	public class MissionMenuTests
	{
		// The tutorial calls and the pin each one gets (D1C25..D1C29); the map shows three of them at random at rank 1.
		private static readonly string[] s_pins = { "Training", "Pursuit", "Waypoint", "Collect", "Escort" };

		private static readonly string[] s_openBriefing = { "wait 5", "tap YesButton", "wait 1", "screen PinsContainer", "tap Training(Clone)", "tap Pursuit(Clone)", "tap Waypoint(Clone)", "tap Collect(Clone)", "tap Escort(Clone)", "wait 1" };

		private static string[] Pins(string screen)
		{
			return Regex.Matches(screen, "^  (\\w+)\\(Clone\\) <MenuTransitionerContainer> <DriveMissionButton> \\[button\\]$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
		}

		[Fact]
		public void TheMapShowsAPinForThreeOfTheTutorialCallsAtRankOne()
		{
			string[] pins = Pins(Play.At(new Play().Run("wait 5", "tap YesButton", "wait 1", "screen PinsContainer"), "screen PinsContainer"));
			Assert.Equal(3, pins.Distinct().Count());
			Assert.All(pins, p => Assert.Contains(p, s_pins));
		}

		[Fact]
		public void APinOpensTheBriefingOfItsCall()
		{
			string output = new Play().Run(s_openBriefing.Concat(new[] { "screen MissionBriefing" }).ToArray());
			string id = "D1C" + (25 + System.Array.IndexOf(s_pins, Pins(Play.At(output, "screen PinsContainer")).OrderBy(p => System.Array.IndexOf(s_pins, p)).Last()));
			string briefing = Play.At(output, "screen MissionBriefing");
			Assert.Contains("m_titleLabel \"" + id + "_Titl\"", briefing);
			Assert.Contains("m_missionDetail \"" + id + "_Desc\"", briefing);
			Assert.Contains("m_crimeRateAtStakeText \"5%\"", briefing);
			Assert.Contains("m_textType \"KeyAnyVehicle\"", briefing);
			Assert.Matches("SelectedPatrol <DriveMissionSelectedVehicleButton> \\[button\\]\\n *m_evoLevel \"1\"\\n *m_name \"VEH_Cruiser\"", briefing);
			Assert.Matches("Helicopter \\[button\\]\\n *Counter \"0\"", briefing);
			Assert.Matches("Spike\\n *Counter\\n *Label \"0\"", briefing);
		}

		// With every patrol owned (the game's grant-all call), the list shows them and picking the fifth shows the SWAT.
		[Fact]
		public void ThePatrolListOffersTheOwnedPatrolsAndThePickedOneShowsOnTheBriefing()
		{
			string output = new Play().Run(Play.Then(new[] { "wait 5", "tap YesButton", "call CardDatabase.GrantAllVehicles" }, s_openBriefing.Skip(2).ToArray(), "screen MissionBriefing/SelectedPatrol",
				"tap SelectedPatrol", "wait 1", "screen PatrolSelection", "tap PatrolBanner(Clone)#5", "wait 1", "screen MissionBriefing/SelectedPatrol", "screen PatrolSelection"));
			Assert.Contains("m_name \"VEH_Cruiser\"", Play.At(output, "screen MissionBriefing/SelectedPatrol"));
			string[] listed = Regex.Matches(Play.At(output, "screen PatrolSelection"), "m_vehicleName \"(\\w+)\"").Select(m => m.Groups[1].Value).ToArray();
			Assert.Equal(new[] { "VEH_Cruiser", "VEH_Sedan", "VEH_Interceptor", "VEH_Undercover", "VEH_SWAT", "VEH_Special" }, listed);
			Assert.Contains("m_name \"VEH_SWAT\"", Play.At(output, "screen MissionBriefing/SelectedPatrol", 1));
			Assert.Equal("", Play.At(output, "screen PatrolSelection", 1));
		}

		// Out of stock the traffic hack is bought (80 spent, stock 1, saved); in stock a tap arms it instead of buying.
		[Fact]
		public void APowerUpOutOfStockIsBoughtAndKeptThenArmedWithoutBuying()
		{
			Play play = new Play();
			string output = play.Run(Play.Then(s_openBriefing, "tap TrafficHack", "screen MultiPurchaseConfirm", "tap MultiPurchaseConfirm/Confirm", "tap MultiPurchaseConfirm/Back", "wait 1",
				"screen MissionBriefing/TrafficHack", "tap TrafficHack", "screen MultiPurchaseConfirm", "screen TopBar/Money"));
			Assert.Matches("m_productName \"PPU_TrafficLight\"[\\s\\S]*Price \"80\"", Play.At(output, "screen MultiPurchaseConfirm"));
			Assert.Contains("Counter \"1\"", Play.At(output, "screen MissionBriefing/TrafficHack"));
			Assert.Equal("", Play.At(output, "screen MultiPurchaseConfirm", 1));
			Assert.Contains("Money \"420\"", Play.At(output, "screen TopBar/Money"));
			string restart = play.Run(Play.Then(new[] { "wait 5" }, s_openBriefing.Skip(3).ToArray(), "screen MissionBriefing/TrafficHack", "screen TopBar/Money"));
			Assert.Contains("Counter \"1\"", Play.At(restart, "screen MissionBriefing/TrafficHack"));
			Assert.Contains("Money \"420\"", Play.At(restart, "screen TopBar/Money"));
		}

		[Fact]
		public void ConfirmLaunchesTheCallIntoTheDistrictWithTheArmedPowerUp()
		{
			string output = new Play().Run(Play.Then(s_openBriefing, "tap Helicopter", "tap MultiPurchaseConfirm/Confirm", "tap MultiPurchaseConfirm/Back", "tap Helicopter",
				"tap MissionBriefing/Confirm", "wait 8", "screen", "call EnhancerItemStateManager.IsActive PuInCallHelicopter", "call EnhancerItemStock.GetAmount PuInCallHelicopter"));
			string world = Play.At(output, "screen");
			foreach (string part in new[] { "World\n  PathDisplayer <PathDisplayer>", "SceneLayerLoadManager <SceneLayerLoadManager>", "TrafficManager <TrafficManager>", "HUD <HUDManager>",
				"ObjectiveStartPopup <MissionObjectiveStartPopUp>", "HelicopterDecal(Clone) <HelicopterDecalHandler>", "PlayerCar [at (44.0" })
			{
				Assert.Contains(part, world);
			}
			Assert.Matches("D1C2[5-9]\\(Clone\\) <MissionHandler>", world);
			Assert.DoesNotContain("MainMenu <MainMenuManager>", world);
			Assert.Contains("Gameplay.PassivePowerUp_selected.PuInCallHelicopter", output);
			Assert.Contains("= True", Play.At(output, "call EnhancerItemStateManager.IsActive PuInCallHelicopter"));
			Assert.Contains("= 0", Play.At(output, "call EnhancerItemStock.GetAmount PuInCallHelicopter"));
		}

		// Rules.

		// The tutorial popup's road (ForceDriveMission, best patrol) for a call requiring a heavy patrol: the patrol at hand
		// while none is owned, the first heavy one (SWAT) once all are.
		[Fact]
		public void AForcedCallTakesAPatrolOfTheRequiredTypeWhenOneIsOwned()
		{
			string[] launch = { "call DriveMissionManager.ForceDriveMission D1C02 true", "wait 4" };
			string output = new Play().Run(Play.Then(new[] { "wait 5", "tap YesButton" }, launch, Menu.BackToMenu, "call CardDatabase.GrantAllVehicles", launch));
			string[] used = Regex.Matches(output, "Gameplay.Mission_start.D1C02 \\{rank=1, vehicle_name=(\\w+)").Select(m => m.Groups[1].Value).ToArray();
			Assert.Equal(new[] { "Cruiser", "SWAT" }, used);
		}
	}

	// The pin filter on the live map: tutorial calls until all five are beaten, then the district's calls the rank allows.
	// The five tutorial calls won by driving open the district's calls.
	[Collection("in-process")]
	public class MissionMenuRuleTests : System.IDisposable
	{
		public void Dispose()
		{
			Drive.ResetStatics();
		}

		private static string Pins(InProcessPlay play)
		{
			play.Run("call DriveMissionManager.ShowDriveMissions");
			return string.Join(" ", UnityEngine.Object.FindObjectsOfType<DriveMissionButton>().Select(b => ((DriveMissionConfig)b.GetConfig()).GetLocKeyBase()).OrderBy(k => k));
		}

		[Fact]
		public void PinsFollowTheTutorialCallsBeatenAndTheRank()
		{
			InProcessPlay play = Drive.Boot();
			play.Run("wait 5", "tap YesButton", "wait 1");
			string[] first = Pins(play).Split(' ');
			Assert.Equal(3, first.Length);
			Assert.All(first, k => Assert.Matches("D1C2[5-9]", k));
			DriveMissionManager.s_missionsBeaten.AddRange(new[] { "D1C25", "D1C26", "D1C27" });
			Assert.Equal("D1C28 D1C29", Pins(play));
			DriveMissionManager.s_missionsBeaten.AddRange(new[] { "D1C28", "D1C29" });
			Assert.Equal("D1C01 D1C02", Pins(play));
			play.Run("call PlayerStatsManager.SetRank 3");
			Assert.Equal("D1C01 D1C02 D1C03", Pins(play));
		}

		// The tutorial's way: the training from its pin, the pursuit from the calls tutorial its win opens (its suspect
		// chased into the river bend), the others from their pins; each won by driving, back through the tally. Then D1C01
		// launches from its pin.
		[Fact]
		public void TheFiveTutorialCallsWonByDrivingOpenTheDistrictsCalls()
		{
			InProcessPlay play = Drive.Boot();
			play.Run("wait 5", "tap YesButton", "wait 1");
			for (int i = 0; i < 30 && UnityEngine.GameObject.Find("Training(Clone)") == null; i++)
			{
				play.Run("call DriveMissionManager.ShowDriveMissions");
			}
			string[][] launches = { new[] { "tap Training(Clone)", "tap Confirm" }, new[] { "tap YesButton", "wait 1", "tap YesButton" }, new[] { "tap Waypoint(Clone)", "tap Confirm" },
				new[] { "tap Collect(Clone)", "tap Confirm" }, new[] { "tap Escort(Clone)", "tap Confirm" } };
			for (int call = 0; call < 5; call++)
			{
				Drive.Dialogs(play, Play.Then(launches[call], "wait 8"));
				Assert.Equal("D1C" + (25 + call), GameManager.Instance.GetCurrentMissionConfig().GetLocKeyBase());
				// The pursuit and the escort move: the patrol follows them; the others lie ahead.
				if (call % 3 == 1)
				{
					Assert.True(Drive.Chase(play, 110f, call == 4 ? 15f : 0f), "call " + call + " still running");
				}
				else
				{
					play.Run("touch 960 100", "wait 4", "release");
				}
				Drive.Dialogs(play, "wait 6");
				Assert.Contains("WinTally", play.Run("screen MissionUI"));
				Drive.BackFromWin(play);
			}
			Assert.Equal("D1C01 D1C02 D1C03", Pins(play));
			play.Run("tap TreasureHunt(Clone)", "tap Confirm", "wait 8");
			Assert.Equal("D1C01", GameManager.Instance.GetCurrentMissionConfig().GetLocKeyBase());
			Assert.True(MissionHandler.Instance.IsMissionRunning());
		}
	}
}
