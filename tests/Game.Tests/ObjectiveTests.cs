using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Each objective kind, in its call launched the way the tutorial popup launches it (ForceDriveMission), reaches
	// success when its goal is met by driving and fails when its time runs out; the HUD shows the counter and the outcome.
	public class ObjectiveTests
	{
		private static string[] Launch(string mission, params string[] then)
		{
			return Play.Then(new[] { "wait 5", "tap YesButton", "call DriveMissionManager.ForceDriveMission " + mission + " true", "wait 4", "screen HUD" }, then);
		}

		// The three checkpoints lie ahead on the avenue: straight on passes them in turn.
		[Fact]
		public void DrivingThroughTheCheckpointsInTurnWinsTheWaypointCall()
		{
			string output = new Play().Run(Launch("D1C27", "touch 960 100", "wait 2.5", "screen HUD/ObjectiveCounter", "wait 2", "release", "wait 6", "screen HUD/ObjectiveCounter", "screen MissionUI"));
			Assert.Matches("ObjectiveCounter \"0/3\"[\\s\\S]*m_objectivePopupTitleText \"OBJ4_Titl\"", Play.At(output, "screen HUD"));
			Assert.Contains("\"1/3\"", Play.At(output, "screen HUD/ObjectiveCounter"));
			Assert.Contains("\"3/3\"", Play.At(output, "screen HUD/ObjectiveCounter", 1));
			Assert.Contains("WinTally <DriveMissionTallyPage>", Play.At(output, "screen MissionUI"));
		}

		// The first two pickups add 10 s each (40 s in all would leave under 35 s at the end); the whole seconds left when the
		// call is won are paid as respect (multiplier 1; the timer shown may have ticked once more).
		[Fact]
		public void CollectingThePickupsAddsTheirTimeWinsAndPaysTheTimeLeftAsRespect()
		{
			string output = new Play().Run(Launch("D1C28", "touch 960 100", "wait 4", "release", "screen HUD", "wait 6", "screen MissionUI"));
			Assert.Contains("ObjectiveCounter \"0/3\"", Play.At(output, "screen HUD"));
			string end = Play.At(output, "screen HUD", 1);
			Assert.Contains("ObjectiveCounter \"3/3\"", end);
			int seconds = int.Parse(Regex.Match(end, "m_timeLeftText \"0:(\\d\\d)\"").Groups[1].Value);
			Assert.InRange(seconds, 41, 60);
			string tally = Play.At(output, "screen MissionUI");
			int bonus = int.Parse(Regex.Match(tally, "m_earnedRespect \"(\\d+)\"").Groups[1].Value);
			Assert.InRange(bonus, seconds, seconds + 1);
			Assert.Contains("m_missionRespect \"80\"", tally);
			Assert.Contains("m_totalRespect \"" + (80 + bonus) + "\"", tally);
		}

		// After the start dialog, straight on touches the cone, takes the badge and crosses the finish line.
		[Fact]
		public void TrainingIsWonByTheTasksThenTheFinishLine()
		{
			string output = new Play().Run(Launch("D1C25", "tap OK", "touch 960 100", "wait 4", "release", "wait 5", "screen HUD/ObjectiveCounter", "screen MissionUI"));
			string start = Play.At(output, "screen HUD");
			Assert.Contains("ObjectiveCounter \"0/1\"", start);
			Assert.Contains("Title \"TRAINING_START_001_TITLE\"", start);
			Assert.Contains("\"1/1\"", Play.At(output, "screen HUD/ObjectiveCounter"));
			Assert.Contains("WinTally <DriveMissionTallyPage>", Play.At(output, "screen MissionUI"));
		}

		// A call of two objectives in turn. The crate lies ahead of the car, the dumpster beyond it: straight on
		// pushes it in, which starts the second objective, two checkpoints further on; through them the call is won.
		[Fact]
		public void PushingTheCrateIntoTheDumpsterThenDrivingThroughTheCheckpointsWinsTheDisposalCall()
		{
			string output = new Play().Run(Launch("D1C02", "touch 960 100", "wait 3", "screen HUD", "wait 3", "release", "wait 6", "screen HUD/ObjectiveCounter", "screen MissionUI"));
			Assert.Matches("ObjectiveCounter \"0/1\"[\\s\\S]*m_objectivePopupTitleText \"OBJ7_Titl\"", Play.At(output, "screen HUD"));
			Assert.Matches("ObjectiveCounter \"0/2\"[\\s\\S]*m_objectivePopupTitleText \"OBJ4_Titl\"", Play.At(output, "screen HUD", 1));
			Assert.Contains("\"2/2\"", Play.At(output, "screen HUD/ObjectiveCounter"));
			Assert.Contains("WinTally <DriveMissionTallyPage>", Play.At(output, "screen MissionUI"));
		}

		[Fact]
		public void WhenTheTimeRunsOutTheCallFails()
		{
			string output = new Play().Run(Launch("D1C27", "wait 50", "screen MissionUI", "wait 15", "screen HUD"));
			Assert.DoesNotContain("FailTally", Play.At(output, "screen MissionUI"));
			string end = Play.At(output, "screen HUD", 1);
			Assert.Contains("ObjectiveCounter \"0/3\"", end);
			Assert.Contains("m_timeLeftText \"0:00\"", end);
			Assert.Contains("FailTally <DriveMissionFailTallyPage>", end);
			Assert.DoesNotContain("WinTally", end);
			Assert.Contains("finish_status=eLoseByTime", output);
		}
	}

	// The kinds whose goal moves or is placed at random (the suspect, the escorted car, the chests): the test steers by
	// touches toward the target it reads, like the player following the HUD arrow.
	[Collection("in-process")]
	public class ObjectiveDrivingTests : IDisposable
	{
		public void Dispose()
		{
			Drive.ResetStatics();
		}

		// Criminal pursuit (no tutorial limits): road blocks, the prop, a health pickup, the star and traffic are placed;
		// ramming the suspect until its health is gone wins.
		[Fact]
		public void RammingTheSuspectDownWinsThePursuit()
		{
			InProcessPlay play = Drive.Launch("D1C03");
			string start = play.Run("screen");
			foreach (string part in new[] { "Suspect [at (84.0", "RoadBlock(Clone)", "Cones <PoolInstanceListener>", "HealthPickup(Clone) <PlayerBonus>", "NpcCar", "ObjectiveCounter \"0/1\"", "\"OBJ1_Titl\"" })
			{
				Assert.Contains(part, start);
			}
			Assert.True(start.Contains("Star(Clone) <MissionPrizeTrigger>") || MissionHandler.Instance.m_missionRewardCollected, "no star");
			Assert.True(Drive.Chase(play, 110f), "the suspect is still running");
			Assert.Contains("\"1/1\"", play.Run("screen HUD/ObjectiveCounter"));
			Assert.Contains("WinTally", play.Run("wait 5", "screen MissionUI"));
		}

		// The escorted car only moves while the patrol is within 30 m: following it to the corner wins.
		[Fact]
		public void FollowingTheEscortedCarToItsDestinationWins()
		{
			InProcessPlay play = Drive.Launch("D1C29");
			Assert.Contains("\"OBJ3_Titl\"", play.Run("screen HUD"));
			Assert.True(Drive.Chase(play, 100f, 15f), "the escorted car did not arrive");
			Assert.Contains("WinTally", play.Run("wait 5", "screen MissionUI"));
		}

		// Six chests on random road points, three to find: driving to the nearest one in turn wins.
		[Fact]
		public void DrivingToTheChestsWinsTheTreasureHunt()
		{
			InProcessPlay play = Drive.FromPin("TreasureHunt");
			Assert.Contains("ObjectiveCounter \"0/3\"", play.Run("screen HUD"));
			Assert.True(Drive.Chase(play, 80f), "the chests were not found");
			Assert.Contains("\"3/3\"", play.Run("screen HUD/ObjectiveCounter"));
			Assert.Contains("WinTally", play.Run("wait 5", "screen MissionUI"));
		}

		// Rules.

		// With two suspects and one capture to make, the first escape leaves one to catch; the second fails the pursuit.
		[Fact]
		public void ThePursuitFailsOnlyWhenTooFewSuspectsAreLeftToCatch()
		{
			InProcessPlay play = Drive.Boot();
			PursuitObjective prefab = Resources.Load<GameObject>("Missions/Downtown/D1C03").GetComponentInChildren<PursuitObjective>(true);
			PursuitObjective.SuspectSpawnerInfo first = prefab.m_suspectSpawnerList[0];
			HandleCoordinates at = new HandleCoordinates();
			at.HandlePosition = new Vector3(44f, 0f, 60f);
			at.HandleRotation = Quaternion.identity;
			prefab.m_suspectSpawnerList = new[] { first, new PursuitObjective.SuspectSpawnerInfo { m_suspectPrefab = first.m_suspectPrefab, m_suspectConfig = new[] { new PursuitObjective.StructSuspectConfig { m_suspectCoordinates = at, m_useHandleRotation = true } } } };
			play.Run("wait 5", "tap YesButton", "call DriveMissionManager.ForceDriveMission D1C03 true", "wait 3");
			int[] suspects = TrafficManager.Instance.GetSuspectsIndex().Cast<int>().ToArray();
			Assert.Equal(2, suspects.Length);
			((TrafficManager.SuspectVehicleInfo)TrafficManager.Instance.GetVehicleInfo(suspects[0])).OnEscaped();
			play.Run("wait 1");
			Assert.True(MissionHandler.Instance.IsMissionRunning());
			((TrafficManager.SuspectVehicleInfo)TrafficManager.Instance.GetVehicleInfo(suspects[1])).OnEscaped();
			Assert.Contains("FailTally <DriveMissionFailTallyPage>", play.Run("wait 5", "screen MissionUI"));
		}

		// A chest counts its value (1) and adds 5 s; the empty one counts nothing and takes 5 s.
		[Fact]
		public void AChestCountsItsValueAndTimeAndAnEmptyOneOnlyTakesTime()
		{
			InProcessPlay play = Drive.FromPin("TreasureHunt");
			MissionObjective hunt = MissionHandler.Instance.GetCurrentObjective();
			Assert.Equal(90f, hunt.GetMissionTime());
			Drive.Teleport(play, GameObject.Find("EmptyChest(Clone)").transform.position);
			Assert.Contains("\"0/3\"", play.Run("screen HUD/ObjectiveCounter"));
			Assert.Equal(85f, hunt.GetMissionTime());
			Drive.Teleport(play, GameObject.Find("Chest(Clone)").transform.position);
			Assert.Contains("\"1/3\"", play.Run("screen HUD/ObjectiveCounter"));
			Assert.Equal(90f, hunt.GetMissionTime());
		}

		// The finish line does not count before the cone and the badge; the barrier restarts the training from the start.
		[Fact]
		public void TheFinishLineCountsOnlyAfterTheTasksAndTheBarrierRestarts()
		{
			InProcessPlay play = Drive.Launch("D1C25", "tap OK");
			Drive.Teleport(play, new Vector3(44f, 0f, 70f));
			Assert.True(MissionHandler.Instance.IsMissionRunning());
			Assert.Contains("\"0/1\"", play.Run("screen HUD/ObjectiveCounter"));
			Drive.Teleport(play, new Vector3(30f, 0f, 50f));
			string restart = play.Run("wait 2", "screen HUD", "tap OK", "wait 1", "screen PlayerCar");
			Assert.Contains("Title \"TRAINING_RESTART_001_TITLE\"", restart);
			Assert.Contains("PlayerCar [at (44.0, 0.0, 10.0)", restart.Replace("-0.0", "0.0"));
			string drive = play.Run("tap OK", "touch 960 100", "wait 4", "release", "wait 5", "screen HUD/ObjectiveCounter", "screen MissionUI");
			Assert.Contains("\"1/1\"", Play.At(drive, "screen HUD/ObjectiveCounter"));
			Assert.Contains("WinTally", Play.At(drive, "screen MissionUI"));
		}
	}

	// In-process helpers: a clean boot, a launched call, and the touches that steer the car toward a point.
	internal static class Drive
	{
		// Game statics an earlier in-process boot leaves behind (subscribers of destroyed managers, beaten calls, retries).
		public static void ResetStatics()
		{
			MissionHandler.OnMissionCompleted = null;
			MissionHandler.OnMissionFailed = null;
			DriveMissionManager.s_missionsBeaten.Clear();
			typeof(DriveMissionManager).GetField("s_lastPlayed", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			HUDManager.s_failRetryCounter = 0f;
		}

		public static InProcessPlay Boot()
		{
			ResetStatics();
			return new InProcessPlay();
		}

		public static InProcessPlay Launch(string mission, params string[] then)
		{
			InProcessPlay play = Boot();
			play.Run(Play.Then(new[] { "wait 5", "tap YesButton", "call DriveMissionManager.ForceDriveMission " + mission + " true", "wait 4" }, then));
			return play;
		}

		// Types COMMANDS, then closes the dialogs they leave open (a training's, the power-ups in stock, the first reward).
		public static void Dialogs(InProcessPlay play, params string[] commands)
		{
			play.Run(commands);
			for (int i = 0; i < 5 && DialogPopupManager.Instance.IsPopupShown(); i++)
			{
				play.Run("tap OK", "wait 1");
			}
		}

		// From the win tally back to the menu: Continue, then the gatchas it opens.
		public static void BackFromWin(InProcessPlay play)
		{
			play.Run("tap Continue", "wait 2");
			for (int i = 0; i < 5 && UnityEngine.Object.FindObjectOfType<MainMenuManager>() == null; i++)
			{
				play.Run("tap GatchaOK", "wait 2");
			}
			play.Run("wait 3");
		}

		// A district call launched from its PIN on the map, the tutorial calls beaten.
		public static InProcessPlay FromPin(string pin)
		{
			InProcessPlay play = Boot();
			play.Run("wait 5", "tap YesButton");
			DriveMissionManager.s_missionsBeaten.AddRange(GameConstants.s_FTUEMissionsIDs);
			play.Run("call DriveMissionManager.ShowDriveMissions", "tap " + pin + "(Clone)", "tap Confirm", "wait 8");
			return play;
		}

		// The touch that heads the car for TARGET: the car drives away from the ground point under the finger, so the finger
		// goes on the screen line from the car toward the ground behind it, as far as the screen allows (full speed).
		public static string Toward(Vector3 target)
		{
			Vector3 car = MissionHandler.s_playerTransform.position;
			Vector3 away = car - target;
			away.y = 0f;
			Vector3 c = Camera.main.WorldToScreenPoint(car);
			Vector3 b = Camera.main.WorldToScreenPoint(car + away.normalized * 5f) - c;
			Vector2 u = new Vector2(b.x, b.y).normalized;
			float r = 700f;
			r = u.x == 0f ? r : Mathf.Min(r, u.x > 0f ? (1919f - c.x) / u.x : -c.x / u.x);
			r = u.y == 0f ? r : Mathf.Min(r, u.y > 0f ? (1079f - c.y) / u.y : -c.y / u.y);
			return string.Format(CultureInfo.InvariantCulture, "touch {0:0} {1:0}", c.x + u.x * r, c.y + u.y * r);
		}

		// Steers for the objective's nearest target (lifting the finger within STOP metres) until the call ends; false if
		// SECONDS pass first.
		public static bool Chase(InProcessPlay play, float seconds, float stop = 0f)
		{
			for (float t = 0f; t < seconds; t += 0.2f)
			{
				if (!MissionHandler.Instance.IsMissionRunning())
				{
					play.Run("release");
					return true;
				}
				Vector3 target = MissionHandler.Instance.GetCurrentObjective().GetNearestTarget();
				play.Run(Vector3.Distance(MissionHandler.s_playerTransform.position, target) < stop ? "release" : Toward(target), "wait 0.2");
			}
			return false;
		}

		// Puts the stopped car on POSITION (a rule test's shortcut to a trigger).
		public static void Teleport(InProcessPlay play, Vector3 position)
		{
			Rigidbody body = MissionHandler.s_playerTransform.GetComponent<Rigidbody>();
			body.velocity = Vector3.zero;
			body.position = position;
			MissionHandler.s_playerTransform.position = position;
			play.Run("wait 0.5");
		}
	}
}
