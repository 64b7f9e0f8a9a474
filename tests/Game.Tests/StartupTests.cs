using System.IO;
using Xunit;

namespace Game.Tests
{
	// From scene 0 to the main menu, the save file loaded and written, the game data imported.
	public class StartupTests
	{
		[Fact]
		public void SceneZeroShowsTheSplashItemsInTurnThenTheMainMenu()
		{
			string[] screens = new Play().Run("wait 1", "screen", "wait 1.5", "screen", "wait 3", "screen").Split("> wait");
			Assert.Contains("Splash_Sellaria", screens[1]);
			Assert.DoesNotContain("MainMenu <MainMenuManager>", screens[1]);
			Assert.Contains("Splash_PolicePatrol", screens[2]);
			Assert.DoesNotContain("Splash_Sellaria", screens[2]);
			Assert.DoesNotContain("Splash_", screens[3]);
			Assert.Contains("MainMenu <MainMenuManager>", screens[3]);
			Assert.Contains("Money \"500\"", screens[3]);
			Assert.Contains("RankText \"1\"", screens[3]);
			Assert.Contains("DistrictName \"keyDowntown\"", screens[3]);
		}

		// A second start loads the first one's save (one more session, the money spent, the welcome popup seen);
		// without Save.dat the game starts fresh.
		[Fact]
		public void ASecondStartLoadsTheSaveAndDeletingItStartsFresh()
		{
			Play play = new Play();
			string first = play.Run("wait 5", "call GameManager.get_SessionCounter", "tap YesButton", "tap StoreTab", "wait 1", "tap Helicopter", "wait 1",
				"tap MultiPurchaseConfirm/Confirm", "wait 1", "tap DistrictsTab", "wait 1", "screen TopBar");
			Assert.Contains("= 1", first);
			Assert.Contains("Money \"420\"", first);

			string second = play.Run("wait 5", "call GameManager.get_SessionCounter", "screen");
			Assert.Contains("= 2", second);
			Assert.Contains("Money \"420\"", second);
			Assert.DoesNotContain("TutorialPopup", second);

			File.Delete(Path.Combine(play.DataDir, "Save.dat"));
			string fresh = play.Run("wait 5", "call GameManager.get_SessionCounter", "screen");
			Assert.Contains("= 1", fresh);
			Assert.Contains("Money \"500\"", fresh);
			Assert.Contains("TutorialPopup", fresh);
		}

		// What the player sees of the game definition and economy data: the districts, the profile (title, gangs,
		// patrols to obtain), store prices and offers of the day, and a redeem code opening its gatcha offer.
		[Fact]
		public void TheGameDataIsImported()
		{
			string output = new Play().Run("wait 5", "screen Districts", "tap ProfileButton", "wait 1", "screen Profile", "tap StoreTab", "wait 1",
				"screen Store", "tap EnterCode", "type POLICEPATROL", "tap RedeemCode", "wait 1", "screen GatchaAnimationManager");
			Assert.Contains("DistrictName \"keyDowntown\"", output);
			Assert.Contains("Label \"Suburbs\"", output);
			Assert.Contains("Title \"TITLE_Rookie\"", output);
			Assert.Contains("Gangs \"0/12\"", output);
			Assert.Matches("Vehicles \"\\d/6\"", output);
			Assert.Matches("m_nameText \"APU_Spike\"\\s+m_priceText \"50\"", output);
			Assert.Matches("m_nameText \"PPU_Cleanup\"\\s+m_priceText \"90\"", output);
			Assert.Contains("m_vehicleNameText \"VEH_", output);
			Assert.Contains("m_nameText \"GATCHA_TicketsPack\"", output);
			Assert.Contains("eW: 100 500 > 600", output);
		}
	}
}
