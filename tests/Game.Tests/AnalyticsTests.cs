using Xunit;

namespace Game.Tests
{
	// The analytics events (SwrveEventsManager through the Swrve stand-in, echoed by the host) of a full session.
	public class AnalyticsTests
	{
		[Fact]
		public void AFullSessionLogsTheEventsOfEachStep()
		{
			string output = new Play().Run("wait 8", "tap YesButton", "tap StoreTab", "wait 1", "tap Helicopter", "tap MultiPurchaseConfirm/Confirm", "tap DistrictsTab", "wait 1",
				"call DriveMissionManager.ForceDriveMission D1C27 true", "wait 8", "wait 55", "tap Menu", "wait 6",
				"call DriveMissionManager.ForceDriveMission D1C27 true", "wait 8", "touch 960 100", "wait 15", "release", "tap Continue", "wait 2", "tap GatchaOK", "wait 3", "tap GatchaOK", "wait 6", "screen TopBar");
			Assert.Contains("[Swrve] FTUE.welcome_tally.step_001", Play.At(output, "tap YesButton"));
			Assert.Matches("\\[Swrve\\] Economy.powerup_obtained_by_hard_currency.Powerup2 \\{.*shields_spent=80.*purchase_place=Store", Play.At(output, "tap MultiPurchaseConfirm/Confirm"));
			Assert.Matches("\\[Swrve\\] Gameplay.Mission_backtoMenu.Overall \\{.*finish_status=eLoseByTime", Play.At(output, "wait 55"));
			Assert.Contains("[Swrve] Gameplay.Mission_lose_leave {mission=D1C27", Play.At(output, "tap Menu"));
			string won = Play.At(output, "wait 15");
			Assert.Contains("[Swrve] Gameplay.Mission_Victory.D1C27 {", won);
			Assert.Matches("\\[Swrve\\] Gameplay.Mission_victory.Overall \\{.*mission=D1C27, mission_type=eWaypoint", won);
			Assert.Contains("[Swrve] Economy.mission_complete_gacha {", Play.At(output, "tap Continue"));
			string rankUp = Play.At(output, "wait 3");
			Assert.Contains("[Swrve] Economy.gacha.rank_complete_gacha {new_rank=2", rankUp);
			Assert.Contains("[Swrve] Economy.powerup_obtained_by_gacha_pack.Powerup", rankUp);
			Assert.Contains("RankText \"2\"", Play.At(output, "screen TopBar"));
		}
	}
}
