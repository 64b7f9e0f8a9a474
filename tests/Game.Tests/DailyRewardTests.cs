using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Game.Tests
{
	// The daily login reward. The first reward waits for the five FTUE drive missions; driving them all by
	// typed commands is impractical, so the save is prepared in-process through the game's own save code.
	[Collection("in-process")]
	public class DailyRewardTests
	{
		[Fact]
		public void FirstEntryGrantsDayOneOnceADayAndADayLaterGrantsDayTwo()
		{
			Play play = new Play();
			Prepare(play, () => DriveMissionManager.s_missionsBeaten.AddRange(GameConstants.s_FTUEMissionsIDs));

			string first = play.Run("wait 5", "screen DailyRewards", "screen TopBar", "tap DailyOK", "wait 1", "screen GatchaAnimationManager");
			Assert.Contains("Day \"DAY 1\"", first);
			Assert.Contains("Money \"600\"", first);
			Assert.Contains("eW: 100 500 > 600", first);

			string again = play.Run("wait 5", "screen DailyRewards", "screen TopBar");
			Assert.DoesNotContain("\"DAY ", again);
			Assert.Contains("Money \"600\"", again);

			Prepare(play, () => SetLastRewardTime(DateTime.Now.AddDays(-1)));
			string next = play.Run("wait 5", "screen DailyRewards", "screen TopBar", "tap DailyOK", "wait 1", "screen GatchaAnimationManager");
			Assert.Contains("Day \"DAY 2\"", next);
			Assert.Contains("Money \"600\"", next);
			Assert.Matches("Content \"eDailyRewardRegular\\\\n\\w+: (\\d) 0 > \\1\"", next);
		}

		// Around the start of the current reward day (the reset hour from the economy data): the day after the last
		// reward continues the count, the same day gives nothing, a missed day starts again at day 1, day 7 wraps.
		[Fact]
		public void TheDayIndexFollowsTheLastRewardTimeAndTheCount()
		{
			new InProcessPlay().Run("wait 5");
			DailyRewardsManager manager = DailyRewardsManager.Instance;
			DailyRewardsTracker tracker = PlayerStatsManager.Instance.GetDailyRewardsTracker();
			int hour = manager.GetRewardDailyResetHour();
			DateTime start = DateTime.Today.AddHours(DateTime.Now.Hour < hour ? hour - 24 : hour);
			Assert.Equal(7, manager.GetNumberOfDailyRewardDays());

			(DateTime last, int count, int day, int countAfter)[] cases =
			{
				(DateTime.MinValue, 3, 1, 0),
				(start.AddSeconds(1), 2, 0, 2),
				(start, 1, 2, 1),
				(start.AddSeconds(-1), 6, 7, 6),
				(start.AddHours(-24).AddSeconds(1), 7, 1, 7),
				(start.AddHours(-24), 3, 1, 0),
				(start.AddDays(-5), 4, 1, 0)
			};
			foreach ((DateTime last, int count, int day, int countAfter) in cases)
			{
				SetLastRewardTime(last);
				tracker.ResetConsecutiveDailyRewards();
				for (int i = 0; i < count; i++)
				{
					tracker.IncrementConsecutiveDailyRewards();
				}
				Assert.Equal((last, count, day), (last, count, manager.GetDailyRewardDayIdx()));
				Assert.Equal(countAfter, tracker.GetConsecutiveDailyRewards());
			}
		}

		// The first reward needs all the FTUE missions beaten; later rewards do not. Day 7 shows the premium pack.
		[Fact]
		public void TheFirstRewardWaitsForTheTutorialMissionsAndDaySevenIsPremium()
		{
			DriveMissionManager.s_missionsBeaten.Clear();
			InProcessPlay game = new InProcessPlay();
			game.Run("wait 5");
			DriveMissionManager.s_missionsBeaten.AddRange(GameConstants.s_FTUEMissionsIDs.GetRange(0, 4));
			try
			{
				Assert.Null(DailyRewardsManager.Instance.TryGrantReward());
				DriveMissionManager.s_missionsBeaten.Add(GameConstants.s_FTUEMissionsIDs[4]);
				Assert.NotEmpty(DailyRewardsManager.Instance.TryGrantReward());
			}
			finally
			{
				DriveMissionManager.s_missionsBeaten.Clear();
			}
			DailyRewardsTracker tracker = PlayerStatsManager.Instance.GetDailyRewardsTracker();
			for (int i = 1; i < 6; i++)
			{
				tracker.IncrementConsecutiveDailyRewards();
			}
			SetLastRewardTime(DateTime.Now.AddDays(-1));
			DailyRewardsPage page = UnityEngine.Resources.FindObjectsOfTypeAll<DailyRewardsPage>()[0];
			page.Setup(DailyRewardsManager.Instance.TryGrantReward());
			page.OnEnter();
			Assert.Contains("Day \"DAY 7\"", game.Run("screen DailyRewards"));
			Assert.NotNull(UnityEngine.GameObject.Find("PremiumPack"));
			Assert.Null(UnityEngine.GameObject.Find("RegularPack"));
		}

		// Boots the game in-process on the save of PLAY, makes CHANGE on the live game and lets the game write its
		// save, which becomes PLAY's save. The static list of beaten missions is left empty, as on a fresh start.
		private static void Prepare(Play play, Action change)
		{
			DriveMissionManager.s_missionsBeaten.Clear();
			InProcessPlay game = new InProcessPlay();
			string save = Path.Combine(play.DataDir, "Save.dat");
			if (File.Exists(save))
			{
				File.Copy(save, Path.Combine(game.DataDir, "Save.dat"));
			}
			game.Run("wait 5");
			change();
			PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();
			game.Run("wait 0.1");
			Directory.CreateDirectory(play.DataDir);
			File.Copy(Path.Combine(game.DataDir, "Save.dat"), save, true);
			DriveMissionManager.s_missionsBeaten.Clear();
		}

		private static void SetLastRewardTime(DateTime time)
		{
			typeof(DailyRewardsTracker).GetField("m_lastDailyRewardedDateTime", BindingFlags.Instance | BindingFlags.NonPublic)
				.SetValue(PlayerStatsManager.Instance.GetDailyRewardsTracker(), time);
		}
	}
}
