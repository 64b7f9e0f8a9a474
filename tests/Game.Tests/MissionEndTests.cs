using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// The end of a call in the host: the win tally and its rewards, the fail tally with its paid retry, the way
	// back to the main menu with the progress saved.
	public class MissionEndTests
	{
		// The waypoint call (D1C27) launched the tutorial popup's way and won straight on the avenue.
		private static readonly string[] s_win = { "call DriveMissionManager.ForceDriveMission D1C27 true", "wait 4", "touch 960 100", "wait 4", "release", "wait 6" };

		private static readonly string[] s_backFromWin = { "tap OK", "tap Continue", "wait 2", "screen GatchaAnimationManager", "tap GatchaOK", "wait 2", "screen GatchaAnimationManager", "tap GatchaOK", "wait 5" };

		[Fact]
		public void AWonCallShowsTheTallyAndItsRewardsAreKeptAfterARestart()
		{
			Play play = new Play();
			string output = play.Run(Play.Then(new[] { "wait 5", "tap YesButton", "screen TopBar", "screen Districts/DistrictInfo" }, s_win, "screen WinTally", s_backFromWin,
				"screen TopBar", "screen Districts/DistrictInfo", "screen PinsContainer"));
			Assert.Matches("Money \"500\"[\\s\\S]*RankText \"1\"", Play.At(output, "screen TopBar"));
			Assert.Contains("CrimeRate \"15%\"", Play.At(output, "screen Districts/DistrictInfo"));
			string tally = Play.At(output, "screen WinTally");
			foreach (string line in new[] { "m_currentRank \"1\"", "m_nextRankLabel \"2\"", "m_missionRespect \"80\"", "m_earnedCurrency \"100\"", "m_crimeRateAtStakeText \"5%\"", "m_rewardNameObteined \"MissionReward", "Continue [button]" })
			{
				Assert.Contains(line, tally);
			}
			Assert.Contains("Content \"eRegularBox", Play.At(output, "screen GatchaAnimationManager"));
			Assert.Contains("Content \"eDailyRankUpBox", Play.At(output, "screen GatchaAnimationManager", 1));
			// The call's 100 are credited before the gatchas; their coins come on top.
			MatchCollection coins = Regex.Matches(Play.At(output, "screen GatchaAnimationManager") + Play.At(output, "screen GatchaAnimationManager", 1), "eW: \\d+ (\\d+) > (\\d+)");
			Assert.Equal("600", coins[0].Groups[1].Value);
			string money = coins[coins.Count - 1].Groups[2].Value;
			string menu = Play.At(output, "screen TopBar", 1);
			Assert.Contains("RankText \"2\"", menu);
			Assert.Contains("Money \"" + money + "\"", menu);
			Assert.Contains("CrimeRate \"10%\"", Play.At(output, "screen Districts/DistrictInfo", 1));
			Assert.DoesNotContain("Waypoint(Clone)", Play.At(output, "screen PinsContainer"));
			string restart = play.Run("wait 5", "screen TopBar", "screen Districts/DistrictInfo", "screen PinsContainer");
			Assert.Matches("Money \"" + money + "\"[\\s\\S]*RankText \"2\"", Play.At(restart, "screen TopBar"));
			Assert.Contains("CrimeRate \"10%\"", Play.At(restart, "screen Districts/DistrictInfo"));
			Assert.Contains("(Clone)", Play.At(restart, "screen PinsContainer"));
			Assert.DoesNotContain("Waypoint(Clone)", Play.At(restart, "screen PinsContainer"));
		}

		// Time runs out: Retry (10) restarts the call; the second failure asks 20; going back raises the crime rate by 5.
		[Fact]
		public void ALostCallsRetryChargesTheShownPriceAndRestartsItAndGoingBackRaisesTheCrimeRate()
		{
			string output = new Play().Run("wait 5", "tap YesButton", "call DriveMissionManager.ForceDriveMission D1C27 true", "wait 65", "screen FailTally", "tap Retry", "wait 4",
				"screen HUD", "call PlayerStatsManager.GetCurrencyAmount 0", "wait 65", "screen FailTally", "tap Menu", "wait 5", "screen TopBar", "screen Districts/DistrictInfo");
			string fail = Play.At(output, "screen FailTally");
			Assert.Matches("Retry \\[button\\]\\n *Price \"10\"", fail);
			Assert.Contains("m_crimeRateAtStakeText \"5%\"", fail);
			string restarted = Play.At(output, "screen HUD");
			Assert.Matches("ObjectiveCounter \"0/3\"[\\s\\S]*m_timeLeftText \"0:5\\d\"", restarted);
			Assert.DoesNotContain("FailTally", restarted);
			Assert.Contains("= 490", Play.At(output, "call PlayerStatsManager.GetCurrencyAmount 0"));
			Assert.Matches("Price \"20\"", Play.At(output, "screen FailTally", 1));
			Assert.Contains("Money \"490\"", Play.At(output, "screen TopBar"));
			Assert.Contains("CrimeRate \"20%\"", Play.At(output, "screen Districts/DistrictInfo"));
		}

		// Rules.

		// Each retry doubles the price (10, 20, 40, 80) up to 100; without the money Retry is disabled.
		[Fact]
		public void TheRetryPriceDoublesUpToAHundredAndNeedsTheMoney()
		{
			string[] commands = { "wait 5", "tap YesButton", "call DriveMissionManager.ForceDriveMission D1C27 true", "wait 4" };
			for (int i = 0; i < 5; i++)
			{
				commands = Play.Then(commands, "call HealthController.KillPlayer", "wait 4", "screen FailTally", "tap Retry", "wait 4");
			}
			string output = new Play().Run(Play.Then(commands, "call PlayerStatsManager.AddCurrencyAmount 0 -200", "call HealthController.KillPlayer", "wait 4", "screen FailTally"));
			string[] prices = { "10", "20", "40", "80", "100" };
			for (int i = 0; i < prices.Length; i++)
			{
				Assert.Matches("Retry \\[button\\]\\n *Price \"" + prices[i] + "\"", Play.At(output, "screen FailTally", i));
			}
			Assert.Matches("Retry \\[button, disabled\\]\\n *Price \"100\"", Play.At(output, "screen FailTally", 5));
		}

		// A call pays the experience of its tier (T1 to rank 25, T2 to 50, T3 to 75, T4 beyond; past the list, its last
		// entry), and experience fills the ranks in turn (100 for rank 1, 150 for rank 2).
		[Fact]
		public void ExperienceFollowsTheRankTierAndFillsTheRanksInTurn()
		{
			string[] commands = { "wait 5", "call PlayerStatsManager.AddExperience 249", "call PlayerStatsManager.GetPlayerRank", "call PlayerStatsManager.GetPlayerExp",
				"call PlayerStatsManager.AddExperience 1", "call PlayerStatsManager.GetPlayerRank", "call PlayerStatsManager.GetPlayerExp", "call PlayerStatsManager.GetMissionExperience 0 1" };
			int[] ranks = { 25, 26, 50, 51, 75, 76 };
			foreach (int rank in ranks)
			{
				commands = Play.Then(commands, "call PlayerStatsManager.SetRank " + rank, "call PlayerStatsManager.GetMissionExperience 0 27");
			}
			string output = new Play().Run(commands);
			Assert.Equal(new[] { "2", "149", "3", "0" }, new[] { 0, 1 }.SelectMany(i => new[] { Play.At(output, "call PlayerStatsManager.GetPlayerRank", i), Play.At(output, "call PlayerStatsManager.GetPlayerExp", i) }).Select(Value).ToArray());
			Assert.Equal("40", Value(Play.At(output, "call PlayerStatsManager.GetMissionExperience 0 1")));
			string[] expected = { "80", "100", "100", "120", "120", "140" };
			for (int i = 0; i < ranks.Length; i++)
			{
				Assert.Equal(expected[i], Value(Play.At(output, "call PlayerStatsManager.GetMissionExperience 0 27", i)));
			}
		}

		// A win at 2% leaves 0% (not below); quitting from the pause menu at 98% leaves 100% (not above).
		[Fact]
		public void TheCrimeRateStaysBetweenZeroAndAHundred()
		{
			string output = new Play().Run(Play.Then(new[] { "wait 5", "tap YesButton", "call PlayerStatsManager.AddCrimerate 0 -13", "screen Districts/DistrictInfo" }, s_win, s_backFromWin,
				"screen Districts/DistrictInfo", "call PlayerStatsManager.AddCrimerate 0 98", "call DriveMissionManager.ForceDriveMission D1C27 true", "wait 4", Menu.BackToMenu,
				"screen Districts/DistrictInfo"));
			Assert.Contains("CrimeRate \"2%\"", Play.At(output, "screen Districts/DistrictInfo"));
			Assert.Contains("CrimeRate \"0%\"", Play.At(output, "screen Districts/DistrictInfo", 1));
			Assert.Contains("finish_status=ePauseQuit", output);
			Assert.Contains("CrimeRate \"100%\"", Play.At(output, "screen Districts/DistrictInfo", 2));
		}

		private static string Value(string printed)
		{
			return printed.Trim().Substring(2);
		}
	}

	// The criminal call won once the district's streak is reached: the capture animation, then the new title in the menu.
	[Collection("in-process")]
	public class MissionEndCriminalTests : IDisposable
	{
		public void Dispose()
		{
			Drive.ResetStatics();
		}

		[Fact]
		public void ACapturedCriminalPlaysItsAnimationAndTheNewTitleShowsBackInTheMenu()
		{
			InProcessPlay play = Drive.Boot();
			play.Run("wait 5", "tap YesButton");
			for (int i = 0; i < 5; i++)
			{
				PlayerStatsManager.Instance.GetDistrictStats(0).IncreaseMissionStreak();
			}
			play.Run("call DriveMissionManager.ShowDriveMissions", "call DriveMissionManager.ForceDriveMission D1C03 true", "wait 4");
			Assert.True(Drive.Chase(play, 110f), "the criminal is still running");
			string output = play.Run(Play.Then(new[] { "wait 1", "screen MissionUI", "wait 6", "screen MissionUI" }, "tap OK", "tap Continue", "wait 2", "tap GatchaOK", "wait 2", "tap GatchaOK", "wait 5",
				"screen Pages/NewTitle"));
			Assert.Contains("Gameplay.Mission_Criminal_captured.Criminal.Overall", output);
			Assert.Contains("CriminalCaptured <MenuTransitionerContainer>", Play.At(output, "screen MissionUI"));
			Assert.DoesNotContain("WinTally", Play.At(output, "screen MissionUI"));
			Assert.Contains("WinTally <DriveMissionTallyPage>", Play.At(output, "screen MissionUI", 1));
			string title = Play.At(output, "screen Pages/NewTitle");
			Assert.Contains("OldTitle \"TITLE_Rookie\"", title);
			Assert.Contains("NewTitle \"TITLE_Patrolman\"", title);
		}
	}

	// The star a call hides, taken on the way and paid by the win tally, is one more star on the menu's star bar.
	[Collection("in-process")]
	public class MissionEndStarTests : IDisposable
	{
		public void Dispose()
		{
			Drive.ResetStatics();
		}

		[Fact]
		public void AStarTakenInAWonCallIsOneMoreStarOnTheMenusStarBar()
		{
			InProcessPlay play = Drive.FromPin("TreasureHunt");
			UnityEngine.GameObject star = UnityEngine.Object.FindObjectOfType<MissionPrizeTrigger>().gameObject;
			for (int step = 0; step < 100 && star.activeSelf; step++)
			{
				play.Run(Drive.Toward(star.transform.position), "wait 0.2");
			}
			// The chests, a shortcut: the patrol is put on each in turn.
			for (int chest = 0; chest < 10 && MissionHandler.Instance.IsMissionRunning(); chest++)
			{
				Drive.Teleport(play, MissionHandler.Instance.GetCurrentObjective().GetNearestTarget());
			}
			Drive.Dialogs(play, "wait 6");
			Drive.BackFromWin(play);
			string bar = play.Run("screen TopBar/Stars");
			Assert.Contains("StarsText \"1/10\"", bar);
			Assert.Contains("StarsProgress [fill 0.10]", bar);
		}
	}
}
