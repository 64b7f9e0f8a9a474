using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Facebook.Unity;
using Xunit;

namespace Game.Tests
{
	// The criminals tab and its gang rewards, the captures, the Facebook leaderboard (logged out) from the host.
	public class CriminalsTests
	{
		[Fact]
		public void TheCriminalsTabListsTheFirstGangOfTheChosenDistrict()
		{
			string output = new Play().Run("wait 5", "tap YesButton", "tap DistrictRight", "tap CriminalsTab", "wait 1", "screen Criminals", "screen Boss", "screen Captured", "screen SuburbsA5(Clone)",
				"tap NextDistrict", "screen Criminals", "screen IndustrialA1(Clone)", "screen SuburbsA1(Clone)");
			string suburbs = Play.At(output, "screen Criminals");
			Assert.Contains("DistrictName \"keySuburbs\"", suburbs);
			Assert.Contains("GangsCounter \"PROFILE_GANGSCAPTURED 0/12\"", suburbs);
			Assert.Single(Regex.Matches(suburbs, "Gang\\(Clone\\)"));
			Assert.Contains("GangName \"criminals_D2G1\"", suburbs);
			Assert.Equal(5, Regex.Matches(suburbs, "Suspect\\(Clone\\) <CriminalConfig>").Count);
			Assert.Contains("Counter \"0/5\"", suburbs);
			Assert.Contains("Claim [button, disabled]", suburbs);
			Assert.Equal("Boss\n", Play.At(output, "screen Boss"));
			Assert.Equal("", Play.At(output, "screen Captured"));
			Assert.Equal("SuburbsA5(Clone)\n", Play.At(output, "screen SuburbsA5(Clone)"));
			Assert.Contains("DistrictName \"keyIndustrial\"", Play.At(output, "screen Criminals", 1));
			Assert.Equal("IndustrialA1(Clone)\n", Play.At(output, "screen IndustrialA1(Clone)"));
			Assert.Equal("", Play.At(output, "screen SuburbsA1(Clone)"));
		}

		[Fact]
		public void ACaptureInAMissionMarksTheCriminalCountsItAndSetsTheBadge()
		{
			string output = new Play().Run(Play.Then(Menu.LaunchCall, "call GameManager.CaptureCriminal Criminals/DowntownA1", Menu.BackToMenu, "screen CriminalBadge", "tap Close",
				"tap CriminalsTab", "wait 1", "screen Criminals", "screen Captured", "tap ProfileButton", "screen Profile"));
			Assert.Contains("[Swrve] Gameplay.Mission_Criminal_captured.Criminal.Overall", Play.At(output, "call GameManager.CaptureCriminal Criminals/DowntownA1"));
			Assert.Equal("CriminalBadge\n", Play.At(output, "screen CriminalBadge"));
			Assert.Contains("Counter \"1/5\"", Play.At(output, "screen Criminals"));
			Assert.Equal("Captured\n", Play.At(output, "screen Captured"));
			string profile = Play.At(output, "screen Profile");
			Assert.Contains("Criminals \"1\"", profile);
			Assert.Contains("Title \"TITLE_Patrolman\"", profile);
		}

		[Fact]
		public void LoggedOutTheLeaderboardShowsTheOfflineNoticeAndItsLoginIsRefused()
		{
			string output = new Play().Run("wait 5", "tap YesButton", "tap SocialTab", "wait 1", "screen Leaderboard", "tap OfflineNotice/FacebookLogin", "wait 1", "screen Leaderboard", "screen StorePopup");
			string notice = Play.At(output, "screen Leaderboard");
			Assert.Contains("Message \"LeaderboardOfflineKey\"", notice);
			Assert.Contains("FacebookLogin [button]", notice);
			Assert.DoesNotContain("Top1", notice);
			Assert.Contains("OfflineNotice", Play.At(output, "screen Leaderboard", 1));
			Assert.Equal("", Play.At(output, "screen StorePopup"));
		}

		// Rules.

		[Fact]
		public void ACompleteGangIsClaimedOnceForItsBoxAndTheNextGangShows()
		{
			Play play = new Play();
			string[] captures = new[] { "A1", "A2", "A3", "A4", "A5", "B1" }.Select(c => "call GameManager.CaptureCriminal Criminals/Downtown" + c).ToArray();
			string output = play.Run(Play.Then(Menu.LaunchCall, captures, Menu.BackToMenu, "tap Close", "tap CriminalsTab", "wait 1", "screen Gangs", "screen Reward/Claimable", "screen Reward/Locked",
				"tap Claim", "screen GatchaAnimationManager", "tap GatchaOK", "screen Gangs", "screen Reward/Collected", "tap Claim", "screen TopBar"));
			string[] gangs = Regex.Split(Play.At(output, "screen Gangs"), "Gang\\(Clone\\)").Skip(1).ToArray();
			Assert.Equal(2, gangs.Length);
			Assert.Contains("Counter \"5/5\"", gangs[0]);
			Assert.Contains("Claim [button]", gangs[0]);
			Assert.Contains("Counter \"1/5\"", gangs[1]);
			Assert.Contains("Claim [button, disabled]", gangs[1]);
			Assert.Equal("Claimable\n", Play.At(output, "screen Reward/Claimable"));
			Assert.Equal("Locked\n", Play.At(output, "screen Reward/Locked"));
			Assert.Contains("[Swrve] Economy.gacha.ganglist_complete_gacha", Play.At(output, "tap Claim"));
			Assert.Contains("eCriminalBox", Play.At(output, "screen GatchaAnimationManager"));
			Assert.DoesNotContain("Claim [button]", Play.At(output, "screen Gangs", 1));
			Assert.Equal("Collected\n", Play.At(output, "screen Reward/Collected"));
			Assert.Contains("no active button Claim", Play.At(output, "tap Claim", 1));
			Assert.Contains("Money \"1000\"", Play.At(output, "screen TopBar"));
			string restart = play.Run("wait 5", "tap CriminalsTab", "wait 1", "screen Reward/Collected", "tap Claim", "screen TopBar");
			Assert.Equal("Collected\n", Play.At(restart, "screen Reward/Collected"));
			Assert.Contains("no active button Claim", restart);
			Assert.Contains("Money \"1000\"", Play.At(restart, "screen TopBar"));
		}

		[Fact]
		public void TheRankTitleFollowsTheCapturedCriminalRanges()
		{
			long[] counts = { 0, 1, 2, 3, 5, 6, 9, 10, 59, 60, 1000 };
			string[] titles = { "Rookie", "Patrolman", "Patrolman", "Officer", "Officer", "Corporal", "Corporal", "Sergeant", "Chief", "Commissioner", "Commissioner" };
			string output = new Play().Run(new[] { "wait 5" }.Concat(counts.Select(c => "call GameManager.GetRankByCapturedCriminals " + c)).ToArray());
			for (int i = 0; i < counts.Length; i++)
			{
				Assert.Equal("= TITLE_" + titles[i] + "\n", Play.At(output, "call GameManager.GetRankByCapturedCriminals " + counts[i]));
			}
		}
	}

	// The logged-in Facebook jobs: only a test's own call lets the Facebook stand-in log in.
	[Collection("in-process")]
	public class CriminalsFacebookTests
	{
		[Fact]
		public void LoggedInTheLeaderboardListsTheFriendsScoresAndThePlayer()
		{
			FacebookStandIn.Reset();
			try
			{
				InProcessPlay play = new InProcessPlay();
				FacebookStandIn.AllowLogin("7", "Me", "public_profile", "user_friends", "publish_actions");
				FacebookStandIn.SetGraphResult("/" + FacebookStandIn.AppId + "/scores", new Dictionary<string, object> { ["data"] = new List<object> { Row("1", "Ann", 12L), Row("2", "Bob", 3L) } });
				string output = play.Run("wait 5", "tap YesButton", "tap SocialTab", "wait 1", "tap OfflineNotice/FacebookLogin", "wait 1", "screen Leaders", "screen PlayerFrame");
				string rows = Play.At(output, "screen Leaders");
				Assert.Equal("PlayerFrame\n", Play.At(output, "screen PlayerFrame"));
				Assert.Matches("Top1 <LeaderboardRowHandler>\\n *Position \"1\"\\n *Name \"Ann\"\\n *Score \"12\"\\n *RankTitle \"TITLE_Sergeant\"", rows);
				Assert.Matches("Top2 <LeaderboardRowHandler>\\n *Position \"2\"\\n *Name \"Bob\"\\n *Score \"3\"\\n *RankTitle \"TITLE_Officer\"", rows);
				Assert.Matches("Top3 <LeaderboardRowHandler>\\n *Position \"3\"\\n *Name \"Me\"\\n *Score \"0\"\\n *RankTitle \"TITLE_Rookie\"", rows);
				Assert.DoesNotContain("OfflineNotice", play.Run("screen Leaderboard"));
				Assert.Contains(FacebookStandIn.Calls, c => c.Query == "/me/scores" && c.Method == HttpMethod.POST && c.FormData["score"] == "0");
			}
			finally
			{
				FacebookStandIn.Reset();
			}
		}

		[Fact]
		public void FacebookStartsAtBootAndLogsInFromTheProfileAndOutFromTheSettings()
		{
			FacebookStandIn.Reset();
			try
			{
				InProcessPlay play = new InProcessPlay();
				play.Run("wait 5");
				Assert.Contains(FacebookStandIn.Calls, c => c.Query == "ActivateApp");
				FacebookStandIn.AllowLogin("7", "Me");
				string output = play.Run("tap YesButton", "tap ProfileButton", "tap FacebookLogin", "wait 1", "screen StorePopup", "tap OK", "screen Profile", "tap Panel/Back",
					"tap SettingsButton", "tap FacebookButton", "wait 1", "screen StorePopup", "tap OK", "tap Panel/Back", "tap ProfileButton", "screen Profile");
				Assert.Contains("Title \"FacebookLoggedInTitleKey\"", Play.At(output, "screen StorePopup"));
				string profile = Play.At(output, "screen Profile");
				Assert.Contains("FacebookName \"Me\"", profile);
				Assert.DoesNotContain("FacebookLoginBox", profile);
				Assert.Contains("Title \"FacebookLoggedOutTitleKey\"", Play.At(output, "screen StorePopup", 1));
				string loggedOut = Play.At(output, "screen Profile", 1);
				Assert.Contains("FacebookName \"-\"", loggedOut);
				Assert.Contains("FacebookLogin [button]", loggedOut);
			}
			finally
			{
				FacebookStandIn.Reset();
			}
		}

		private static Dictionary<string, object> Row(string id, string name, long score)
		{
			return new Dictionary<string, object> { ["user"] = new Dictionary<string, object> { ["id"] = id, ["name"] = name }, ["score"] = score };
		}
	}
}
