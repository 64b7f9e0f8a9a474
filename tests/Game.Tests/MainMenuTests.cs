using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// The main menu, from the host's start (the welcome popup's Yes first, as the player does).
	public class MainMenuTests
	{
		[Fact]
		public void ATabButtonPlaysItsTransitionsAndOpensItsPage()
		{
			string output = new Play().Run("wait 5", "tap YesButton", "tap PrecinctTab", "wait 1", "screen Pages", "screen BottomBar", "tap DistrictsTab", "wait 1", "screen Pages");
			string precinct = Play.At(output, "screen Pages");
			Assert.Contains("Precinct <PrecintMenuPage>", precinct);
			Assert.DoesNotContain("DistrictLeft", precinct);
			Assert.Contains("PrecinctTab [button, disabled]", Play.At(output, "screen BottomBar"));
			string home = Play.At(output, "screen Pages", 1);
			Assert.Contains("DistrictLeft [button]", home);
			Assert.DoesNotContain("PrecintMenuPage", home);
		}

		[Fact]
		public void BackClosesTheOverlayThenAsksToQuitAndOkQuits()
		{
			string output = new Play().Run("wait 5", "tap YesButton", "tap SettingsButton", "key Escape", "screen Settings", "key Escape", "screen StorePopup", "tap OK");
			Assert.DoesNotContain("Panel", Play.At(output, "screen Settings"));
			Assert.Contains("Description \"AppQuitConfirmationDescriptionKey\"", Play.At(output, "screen StorePopup"));
			Assert.Contains("Application.Quit", Play.At(output, "tap OK"));
		}

		[Fact]
		public void TheArrowsBrowseTheDistrictsAndALockedOneShowsItsRankAndPrice()
		{
			string output = new Play().Run("wait 5", "tap YesButton", "screen Districts", "tap DistrictRight", "screen Districts", "tap DistrictLeft", "tap DistrictLeft", "screen Districts");
			string downtown = Play.At(output, "screen Districts");
			Assert.Contains("DistrictName \"keyDowntown\"", downtown);
			Assert.Contains("CrimeRate \"15%\"", downtown);
			Assert.Matches("DistrictLeft \\[button\\]\\n *Label \"Port\"\\n *DistrictRight \\[button\\]\\n *Label \"Suburbs\"", downtown);
			Assert.DoesNotContain("LockScreen", downtown);
			string suburbs = Play.At(output, "screen Districts", 1);
			Assert.Contains("DistrictName \"keySuburbs\"", suburbs);
			Assert.Contains("RankRequired \"5\"", suburbs);
			Assert.Contains("UnlockPrice \"1000\"", suburbs);
			Assert.DoesNotContain("CrimeRate", suburbs);
			string port = Play.At(output, "screen Districts", 2);
			Assert.Contains("LockedName \"keyPort\"", port);
			Assert.Contains("RankRequired \"15\"", port);
			Assert.Contains("UnlockPrice \"5000\"", port);
		}

		[Fact]
		public void TenStarsShowThePrizeButtonWhichGrantsTheStarBoxAndTakesThem()
		{
			string output = new Play().Run("wait 5", "tap YesButton", "call PlayerStatsManager.AddCurrencyAmount 2 10", "screen TopBar", "tap ClaimStars", "screen GatchaAnimationManager", "tap GatchaOK", "screen TopBar");
			string full = Play.At(output, "screen TopBar");
			Assert.Contains("Money \"500\"", full);
			Assert.Contains("StarsText \"10/10\"", full);
			Assert.Contains("ClaimStars [button]", full);
			Assert.Contains("[Swrve] Achievement.success.CityStar", Play.At(output, "tap ClaimStars"));
			Assert.Contains("Content \"eStarRewardBox", Play.At(output, "screen GatchaAnimationManager"));
			string after = Play.At(output, "screen TopBar", 1);
			Assert.Contains("StarsText \"0/10\"", after);
			Assert.Contains("StarsProgress [fill 0.00]", after);
			Assert.DoesNotContain("ClaimStars", after);
		}

		[Fact]
		public void BadgesFollowTheNewPatrolAndTheDistrictUnlockedByRankAndTheTickerScrolls()
		{
			string output = new Play().Run(Play.Then(Menu.LaunchCall, Menu.BackToMenu, "screen PrecintBadge", "screen DistrictBadge", "call PlayerStatsManager.AddExperience 700",
				"screen DistrictBadge", "tap DistrictRight", "screen DistrictBadge", "screen Ticker", "wait 12", "screen Ticker"));
			Assert.Equal("PrecintBadge\n", Play.At(output, "screen PrecintBadge"));
			Assert.Equal("", Play.At(output, "screen DistrictBadge"));
			Assert.Equal("DistrictBadge\n", Play.At(output, "screen DistrictBadge", 1));
			Assert.Equal("", Play.At(output, "screen DistrictBadge", 2));
			// The two ticker lines take turns to leave the screen and take a new message: one of them does within 12 s.
			string before = string.Join(",", Regex.Matches(Play.At(output, "screen Ticker"), "Line[12] \"(TCKR_\\w+)\"").Select(m => m.Groups[1].Value));
			string after = string.Join(",", Regex.Matches(Play.At(output, "screen Ticker", 1), "Line[12] \"(TCKR_\\w+)\"").Select(m => m.Groups[1].Value));
			Assert.Matches("^TCKR_\\w+,TCKR_\\w+$", before);
			Assert.Matches("^TCKR_\\w+,TCKR_\\w+$", after);
			Assert.NotEqual(before, after);
		}

		[Fact]
		public void ANewTitleShowsItsPopupOnceBackInTheMenu()
		{
			Play play = new Play();
			string output = play.Run(Play.Then(Menu.LaunchCall, "call GameManager.CaptureCriminal Criminals/DowntownA1", Menu.BackToMenu, "screen Pages/NewTitle", "tap Close", "wait 1", "screen Pages/NewTitle"));
			string popup = Play.At(output, "screen Pages/NewTitle");
			Assert.Contains("OldTitle \"TITLE_Rookie\"", popup);
			Assert.Contains("NewTitle \"TITLE_Patrolman\"", popup);
			Assert.Equal("", Play.At(output, "screen Pages/NewTitle", 1));
			Assert.Equal("", Play.At(play.Run("wait 5", "screen Pages/NewTitle"), "screen Pages/NewTitle"));
		}

		[Fact]
		public void SettingsTogglesAreKeptAfterARestartAndTheTermsPageOpens()
		{
			Play play = new Play();
			string output = play.Run("wait 5", "tap YesButton", "tap SettingsButton", "tap MusicToggle", "tap Terms", "tap Android_PlayStoreLoginButton", "screen Settings", "tap Panel/Back");
			Assert.Contains("Application.OpenURL http://www.studio-terms.example/tou/", output);
			string settings = Play.At(output, "screen Settings");
			Assert.Contains("Label \"socialPlatformConnectKey\"", settings);
			Assert.Contains("MusicToggle [toggle on]", settings);
			string restart = Play.At(play.Run("wait 5", "tap SettingsButton", "screen Settings"), "screen Settings");
			Assert.Contains("MusicToggle [toggle on]", restart);
			Assert.Contains("SFXToggle [toggle off]", restart);
		}

		[Fact]
		public void TheCreditsScrollTheShippedTextAndCloseThemselves()
		{
			string output = new Play().Run("wait 5", "tap YesButton", "tap SettingsButton", "tap Panel/Credits", "wait 3", "screen Pages/Credits", "wait 10", "screen Pages/Credits", "screen Settings");
			Assert.Contains("POLICE PATROL", Play.At(output, "screen Pages/Credits"));
			Assert.DoesNotContain("Panel", Play.At(output, "screen Pages/Credits", 1));
			Assert.Contains("MusicToggle", Play.At(output, "screen Settings"));
		}

		[Fact]
		public void TheProfileShowsThePlayersStats()
		{
			string output = new Play().Run(Play.Then(Menu.LaunchCall, Menu.BackToMenu, "tap ProfileButton", "screen Profile", "tap Achievements", "tap Panel/Back", "screen Profile"));
			string profile = Play.At(output, "screen Profile");
			foreach (string line in new[] { "Rank \"1\"", "Title \"TITLE_Rookie\"", "Gangs \"0/12\"", "Stars \"0\"", "FavoriteVehicle \"VEH_Cruiser\"", "Vehicles \"1/6\"", "Criminals \"0\"", "Damage \"0\"", "Wrecks \"0\"", "SuccessRatio \"0%\"", "FacebookName \"-\"", "Achievements [button]" })
			{
				Assert.Contains(line, profile);
			}
			Assert.DoesNotContain("error", Play.At(output, "tap Achievements"));
			Assert.DoesNotContain("Panel", Play.At(output, "screen Profile", 1));
		}

		[Fact]
		public void ALongPressShowsTheTooltipUntilTheNextTouch()
		{
			string output = new Play().Run("wait 5", "tap YesButton", "touch 960 860", "wait 1", "release", "wait 1", "screen TooltipMessage(Clone)", "touch 100 100", "release", "wait 1", "screen TooltipMessage(Clone)");
			Assert.Contains("Message \"Tooltip_CrimeRate\"", Play.At(output, "screen TooltipMessage(Clone)"));
			Assert.Equal("", Play.At(output, "screen TooltipMessage(Clone)", 1));
		}

		[Fact]
		public void HomePageVisitsAreCountedAndSaved()
		{
			Play play = new Play();
			string output = play.Run("wait 5", "tap YesButton", "tap StoreTab", "wait 1", "tap DistrictsTab", "wait 1", "call MenuPageCountTracker.GetVisitCount DistrictsMenuPage");
			Assert.Contains("= 2", Play.At(output, "call MenuPageCountTracker.GetVisitCount DistrictsMenuPage"));
			Assert.Contains("= 3", Play.At(play.Run("wait 5", "call MenuPageCountTracker.GetVisitCount DistrictsMenuPage"), "call MenuPageCountTracker.GetVisitCount DistrictsMenuPage"));
		}

		// Rules.

		[Fact]
		public void ALockedDistrictUnlocksEarlyOnlyWithItsPriceAndStaysUnlocked()
		{
			Play play = new Play();
			string output = play.Run("wait 5", "tap YesButton", "tap DistrictRight", "tap Unlock", "screen StorePopup", "tap OK", "screen Districts",
				"call PlayerStatsManager.AddCurrencyAmount 0 600", "tap Unlock", "screen PurchaseConfirm", "tap PurchaseConfirm/Confirm", "screen Districts", "screen TopBar");
			Assert.Contains("Title \"NotEnoughMoneyTitleKey\"", Play.At(output, "screen StorePopup"));
			Assert.Contains("LockScreen", Play.At(output, "screen Districts"));
			Assert.Contains("Price \"1000\"", Play.At(output, "screen PurchaseConfirm"));
			Assert.Contains("[Swrve] Achievement.success.CrazyNeighbourhood", Play.At(output, "tap PurchaseConfirm/Confirm"));
			string unlocked = Play.At(output, "screen Districts", 1);
			Assert.Contains("DistrictName \"keySuburbs\"", unlocked);
			Assert.Contains("CrimeRate", unlocked);
			Assert.DoesNotContain("LockScreen", unlocked);
			Assert.Contains("Money \"100\"", Play.At(output, "screen TopBar"));
			string restart = play.Run("wait 5", "tap DistrictRight", "screen Districts", "screen TopBar");
			Assert.DoesNotContain("LockScreen", Play.At(restart, "screen Districts"));
			Assert.Contains("Money \"100\"", Play.At(restart, "screen TopBar"));
		}

		[Fact]
		public void ThePrizeNeedsTenStarsAndTakesExactlyTen()
		{
			string output = new Play().Run(Play.Then(new[] { "wait 5", "tap YesButton" }, "call PlayerStatsManager.AddCurrencyAmount 2 9", "screen Stars", "tap ClaimStars",
				"call PlayerStatsManager.AddCurrencyAmount 2 3", "tap ClaimStars", "screen Stars"));
			string nine = Play.At(output, "screen Stars");
			Assert.Contains("StarsProgress [fill 0.90]", nine);
			Assert.DoesNotContain("ClaimStars", nine);
			Assert.Contains("no active button ClaimStars", Play.At(output, "tap ClaimStars"));
			Assert.Contains("StarsText \"2/10\"", Play.At(output, "screen Stars", 1));
		}

		[Fact]
		public void BackClosesThePopupThenTheStackedPageThenTheTabThenAsksToQuit()
		{
			string output = new Play().Run("wait 5", "tap YesButton", "tap DistrictRight", "tap Unlock", "key Escape", "screen StorePopup",
				"tap StoreTab", "wait 1", "tap PowerUps/GoldWatch", "screen MultiPurchaseConfirm", "key Escape", "screen Pages", "key Escape", "wait 1", "screen Pages",
				"key Escape", "screen StorePopup", "key Escape", "screen StorePopup");
			Assert.Equal("", Play.At(output, "screen StorePopup"));
			Assert.Contains("Confirm [button]", Play.At(output, "screen MultiPurchaseConfirm"));
			string store = Play.At(output, "screen Pages");
			Assert.DoesNotContain("MultiPurchaseConfirm", store);
			Assert.Contains("Store <StorePage>", store);
			string home = Play.At(output, "screen Pages", 1);
			Assert.DoesNotContain("Store <StorePage>", home);
			Assert.Contains("DistrictName \"keySuburbs\"", home);
			Assert.Contains("AppQuitConfirmationDescriptionKey", Play.At(output, "screen StorePopup", 1));
			Assert.Equal("", Play.At(output, "screen StorePopup", 2));
			Assert.DoesNotContain("Application.Quit", output);
		}
	}

	// The real flow the menu tests start from: the welcome popup's Yes, then a tutorial call launched from its pin and
	// briefing (the map shows three of the five tutorial calls at random: each pin present is pressed, the last wins) and
	// the way back to the menu from the mission's pause menu.
	internal static class Menu
	{
		public static readonly string[] LaunchCall =
		{
			"wait 5", "tap YesButton", "wait 1", "tap Training(Clone)", "tap Pursuit(Clone)", "tap Waypoint(Clone)", "tap Collect(Clone)", "tap Escort(Clone)",
			"wait 1", "tap Confirm", "wait 8"
		};

		public static readonly string[] BackToMenu = { "tap ButtonPAUSE", "tap QuitButton", "wait 1", "tap QuitConfirmation/YesButton", "wait 5" };

	}
}
