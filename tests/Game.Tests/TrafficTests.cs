using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static TrafficManager;

namespace Game.Tests
{
	// The city traffic of a mission launched from the host (the player parked at (44, 10) facing north).
	public class TrafficTests
	{
		[Fact]
		public void TheDistrictRoadsAreBuiltWithARoadblockAndTrafficOnThem()
		{
			string output = new Play().Run(InMission.Launch("D1C26", "screen RoadBlock(Clone)", "call TrafficManager.GetNumberOfVehicles"));
			Assert.Equal("RoadBlock(Clone)\n", Play.At(output, "screen RoadBlock(Clone)"));
			Assert.Equal("= 5\n", Play.At(output, "call TrafficManager.GetNumberOfVehicles"));
		}

		[Fact]
		public void CiviliansDriveOnTheRoadsAndSomeStop()
		{
			string output = new Play().Run(InMission.Launch("D1C26", InMission.Samples(16, "screen", 0.5f)));
			List<InMission.Car> cars = Enumerable.Range(0, 16).SelectMany(i => InMission.Cars(Play.At(output, "screen", i))).Where(c => c.Name.StartsWith("NpcCar")).ToList();
			Assert.All(cars, c => Assert.True(OnRoad(c.At), c.Name + " off the roads at " + c.At));
			Assert.Contains(cars, c => c.Kmh == 0);
			Assert.Contains(cars, c => c.Kmh >= 20);
			Assert.True(cars.Select(c => c.At).Distinct().Count() >= 10, "the civilians do not move:\n" + output);
		}

		[Fact]
		public void CarModelsAreTakenFromThePoolNearThePlayerAndReleasedFarAway()
		{
			string output = new Play().Run(InMission.Launch("D1C26", InMission.Samples(15, "screen")));
			List<List<InMission.Car>> samples = Enumerable.Range(0, 15).Select(i => InMission.Cars(Pooled(Play.At(output, "screen", i)))).ToList();
			Vector3 player = new Vector3(44f, 0f, 10f);
			Assert.All(samples.SelectMany(s => s), c => Assert.True(Vector3.Distance(c.At, player) <= 70f, c.Name + " shown far away at " + c.At));
			Assert.Contains(samples, s => s.Count < 5);
			Assert.Contains(samples, s => s.Count >= 3);
		}

		[Fact]
		public void ThePursuitSuspectIsCreatedAndDrives()
		{
			string output = new Play().Run(InMission.Launch("D1C26", "screen ObjectiveCounter", InMission.Samples(8, "screen Suspect")));
			Assert.Contains("\"0/1\"", Play.At(output, "screen ObjectiveCounter"));
			List<InMission.Car> seen = Enumerable.Range(0, 8).SelectMany(i => InMission.Cars(Play.At(output, "screen Suspect", i))).ToList();
			Assert.True(seen.Count >= 2, "the suspect is not shown:\n" + output);
			Assert.All(seen, s => Assert.True(s.Kmh > 0, "the suspect stands at " + s.At));
			Assert.True(seen.Select(s => s.At).Distinct().Count() >= 2);
		}

		// The objects the pool handed out (at the scene's root, with their PoolInstanceListener).
		private static string Pooled(string screen)
		{
			return string.Join("\n", screen.Split('\n').Where(line => line.Contains("<PoolInstanceListener>")));
		}

		// Inside the city's 100 m square, on a road band (roads run along x and z = 0, 40, 80, 20 m wide).
		private static bool OnRoad(Vector3 p)
		{
			bool Band(float v) => new[] { 0f, 40f, 80f }.Any(c => Mathf.Abs(v - c) <= 10.5f);
			return p.x >= -10.5f && p.x <= 90.5f && p.z >= -10.5f && p.z <= 90.5f && (Band(p.x) || Band(p.z));
		}
	}

	// The rules under the traffic, on the live TrafficManager of a mission launched the same way.
	[Collection("in-process")]
	public class TrafficRuleTests
	{
		private static TrafficManager Traffic => TrafficManager.Instance;

		[Fact]
		public void LightsCycleWithOppositeEntriesGreenAndCivilianCarsWaitAtRed()
		{
			InMission.InProcess("D1C26");
			TrafficTileInfo junction = Field<TrafficTileInfo[]>("m_trafficTileArray").First(t => t.roadType == TrafficRoadType.JunctionX);
			int first = Field<TrafficPathInfo[]>("m_trafficPathArray")[junction.pathId1].firstPointId;
			List<int> states = new List<int>();
			bool waitedAtRed = false;
			Dictionary<int, int> lastPoint = new Dictionary<int, int>();
			for (int step = 0; step < 210; step++)
			{
				TrafficPointInfo[] points = Field<TrafficPointInfo[]>("m_trafficPointGlobalArray");
				object light = Field<Array>("m_trafficLightArray").GetValue(junction.trafficLightId);
				int state = Convert.ToInt32(light.GetType().GetField("stateIndex").GetValue(light));
				states.Add(state);
				int[] green = new[] { 0, 2, 4, 6 }.Where(e => !points[first + e].blockedByTrafficLight).ToArray();
				if (state % 2 == 1)
				{
					Assert.Empty(green);
				}
				else
				{
					Assert.Equal(2, green.Length);
					Assert.True(Vector3.Dot(points[first + green[0]].forward, points[first + green[1]].forward) < -0.99f, "green entries not opposite in state " + state);
				}
				for (int id = 0; id < Traffic.GetNumberOfVehicles(); id++)
				{
					TrafficVehicleInfo car = Traffic.GetVehicleInfo(id);
					if (car.type != VehicleType.Normal)
					{
						continue;
					}
					waitedAtRed |= car.waitForTrafficLight && car.currentSpeed == 0f && points[car.targetPointId].blockedByTrafficLight;
					bool entered = lastPoint.TryGetValue(id, out int before) && before != car.currentPointId && points[car.currentPointId].pointType == NodeType.EnterJunction;
					Assert.False(entered && points[car.currentPointId].blockedByTrafficLight, "car " + id + " entered a junction on red at " + car.position);
					lastPoint[id] = car.currentPointId;
				}
				InMission.Wait("wait 0.1");
			}
			Assert.True(waitedAtRed, "no civilian stopped at a red light");
			// Complete runs of a state (0.1 s samples): 8 s green for one axis, 2 s all red, in turn.
			List<(int State, int Length)> runs = Runs(states);
			Assert.True(runs.Count >= 5);
			for (int i = 1; i < runs.Count - 1; i++)
			{
				Assert.Equal((runs[i - 1].State + 1) % 4, runs[i].State);
				Assert.InRange(runs[i].Length, runs[i].State % 2 == 0 ? 79 : 19, runs[i].State % 2 == 0 ? 81 : 21);
			}
		}

		[Fact]
		public void JunctionExitsLeaveByAnotherSideOnlyOnGreenAndAvoidBlockedRoads()
		{
			InMission.InProcess("D1C26");
			TrafficTileInfo[] tiles = Field<TrafficTileInfo[]>("m_trafficTileArray").Take(21).ToArray();
			TrafficPathInfo[] paths = Field<TrafficPathInfo[]>("m_trafficPathArray");
			TrafficPointInfo[] points = Field<TrafficPointInfo[]>("m_trafficPointGlobalArray");
			int blockedJunctions = 0;
			for (int tile = 0; tile < tiles.Length; tile++)
			{
				TrafficRoadType type = tiles[tile].roadType;
				if (!IsJunction(type))
				{
					continue;
				}
				int first = paths[tiles[tile].pathId1].firstPointId;
				int states = Call<int>("GetTrafficLightMaxStates", type);
				bool blocked = tiles[tile].blockedExits > 0;
				blockedJunctions += blocked ? 1 : 0;
				for (int state = 0; state < states; state++)
				{
					for (int entry = 0; entry < paths[tiles[tile].pathId1].numberOfPoints; entry += 2)
					{
						for (int lane = 0; lane < 2; lane++)
						{
							int exitLane = Call<int>("GetJunctionExitPoint", tile, type, state, lane, entry);
							bool red = Call<bool>("GetTrafficLightBlockState", type, state, entry);
							if (red && !blocked)
							{
								Assert.Equal(-1, exitLane);
								continue;
							}
							Assert.True(exitLane >= 0, type + " entry " + entry + " lane " + lane + " has no exit in state " + state);
							int exit = exitLane / 10;
							TrafficPointInfo from = points[first + entry], to = points[first + exit];
							Assert.Equal(NodeType.ExitJunction, to.pointType);
							Assert.True(exit != entry + 1 && Vector3.Dot(from.forward, to.forward) > -0.5f, type + " entry " + entry + " turns back");
							Assert.True(to.isLinked && !to.isBlocked, type + " entry " + entry + " leads to a closed road");
						}
					}
				}
			}
			Assert.True(blockedJunctions >= 1);
		}

		[Fact]
		public void ARoadblockClosesItsRoadBackToTheJunctionAndCiviliansKeepOff()
		{
			InMission.InProcess("D1C26");
			TrafficTileInfo[] tiles = Field<TrafficTileInfo[]>("m_trafficTileArray");
			TrafficPathInfo[] paths = Field<TrafficPathInfo[]>("m_trafficPathArray");
			TrafficPointInfo[] points = Field<TrafficPointInfo[]>("m_trafficPointGlobalArray");
			GameObject block = UnityEngine.Object.FindObjectsOfType<Transform>().First(t => t.name == "RoadBlock(Clone)").gameObject;
			TrafficTileInfo blockTile = tiles[Traffic.GetTileAtPos(block.transform.position)];
			Assert.Equal(TrafficRoadType.Straight, blockTile.roadType);
			int path = new int[] { blockTile.pathId1, blockTile.pathId2 }.Single(p => paths[p].hasBlockObject && paths[p].isBlocked);
			HashSet<int> closed = new HashSet<int>();
			int firstClosed = path;
			while (!IsJunction(tiles[paths[path].trafficTileId].roadType))
			{
				Assert.True(paths[path].isBlocked, "the road behind the block is open at path " + path);
				closed.Add(firstClosed = path);
				path = paths[path].previousPathId;
			}
			TrafficTileInfo junction = tiles[paths[path].trafficTileId];
			Assert.True(junction.blockedExits >= 1);
			object light = Field<Array>("m_trafficLightArray").GetValue(junction.trafficLightId);
			Assert.False((bool)light.GetType().GetField("isActive").GetValue(light));
			Assert.True(points[points[paths[firstClosed].firstPointId].linkPointId].isBlocked, "the junction exit into the closed road is open");
			for (int step = 0; step < 30; step++)
			{
				for (int id = 0; id < Traffic.GetNumberOfVehicles(); id++)
				{
					TrafficVehicleInfo car = Traffic.GetVehicleInfo(id);
					Assert.False(car.type == VehicleType.Normal && closed.Contains(car.pathId), "civilian " + id + " on the closed road at " + car.position);
				}
				InMission.Wait("wait 0.5");
			}
		}

		[Fact]
		public void RammingDamagesTheSuspectUntilItIsDefeatedExceptInTheFirstPursuit()
		{
			InMission.InProcess("D1C03");
			int suspect = (int)Traffic.GetSuspectsIndex()[0];
			TrafficVehicleInfo info = Traffic.GetVehicleInfo(suspect);
			// The player's car, 6 m behind the (waiting) suspect at 15 m/s, rams it.
			Rigidbody player = GameObject.FindWithTag("Player").GetComponent<Rigidbody>();
			player.position = info.position - info.forward * 6f;
			player.velocity = info.forward * 15f;
			InMission.Wait("wait 0.3");
			Assert.InRange(info.vehicleHealth, 1, 99);
			Assert.False(info.wasCrashed);
			int civilian = Enumerable.Range(0, Traffic.GetNumberOfVehicles()).First(id => Traffic.GetVehicleInfo(id).type == VehicleType.Normal);
			Traffic.CrashVehicle(civilian, 10, Vector3.zero);
			Traffic.CrashVehicle(suspect, 1000, Vector3.zero);
			string output = InMission.Wait("wait 3", "screen ObjectiveCounter", "screen WinTally");
			Assert.True(Traffic.IsVehicleCrashed(civilian) && Traffic.GetVehicleInfo(civilian).currentSpeed == 0f);
			Assert.True(info.wasCrashed);
			Assert.Empty(Traffic.GetSuspectsIndex());
			Assert.Contains("\"1/1\"", Play.At(output, "screen ObjectiveCounter"));
			Assert.Contains("WinTally", Play.At(output, "screen WinTally"));

			// District 0's mission 26 (the first pursuit) keeps its suspect alive at 1.
			InMission.InProcess("D1C26");
			suspect = (int)Traffic.GetSuspectsIndex()[0];
			Traffic.CrashVehicle(suspect, 1000, Vector3.zero);
			Assert.Equal(1, Traffic.GetVehicleInfo(suspect).vehicleHealth);
			Assert.False(Traffic.IsVehicleCrashed(suspect));
			Assert.Contains("\"0/1\"", Play.At(InMission.Wait("wait 1", "screen ObjectiveCounter"), "screen ObjectiveCounter"));
		}

		// The mission star is the player's alone; a civilian car driving through it leaves it in place.
		[Fact]
		public void ACivilianCarLeavesTheMissionStarThePlayersCarTakesIt()
		{
			InMission.InProcess("D1C03");
			MissionPrizeTrigger prize = UnityEngine.Object.FindObjectOfType<MissionPrizeTrigger>();
			Assert.True(prize != null, "the star was taken before the player came near");
			Transform star = prize.transform;
			TrafficVehicleInfo civilian = Enumerable.Range(0, Traffic.GetNumberOfVehicles()).Select(Traffic.GetVehicleInfo)
				.First(car => car.type == VehicleType.Normal && car.hasModel && car.currentSpeed > 0f);
			star.position = civilian.vehicleInstance.transform.position + civilian.forward * 3f;
			InMission.Wait("wait 1");
			Assert.True(Vector3.Dot(civilian.position - star.position, civilian.forward) > 2f, "the civilian did not drive through the star");
			Assert.True(star.gameObject.activeSelf && !MissionHandler.Instance.m_missionRewardCollected, "the civilian took the star");
			GameObject.FindWithTag("Player").GetComponent<Rigidbody>().position = star.position;
			InMission.Wait("wait 0.2");
			Assert.False(star.gameObject.activeSelf);
			Assert.True(MissionHandler.Instance.m_missionRewardCollected);
		}

		private static bool IsJunction(TrafficRoadType type)
		{
			return type == TrafficRoadType.JunctionT || type == TrafficRoadType.JunctionX || type == TrafficRoadType.ShorcutJunctionT;
		}

		private static List<(int State, int Length)> Runs(List<int> values)
		{
			List<(int State, int Length)> runs = new List<(int State, int Length)>();
			foreach (int value in values)
			{
				if (runs.Count > 0 && runs[runs.Count - 1].State == value)
				{
					runs[runs.Count - 1] = (value, runs[runs.Count - 1].Length + 1);
				}
				else
				{
					runs.Add((value, 1));
				}
			}
			return runs;
		}

		private static T Field<T>(string name)
		{
			return (T)typeof(TrafficManager).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Traffic);
		}

		// A private rule of the TrafficManager, by its parameter types.
		private static T Call<T>(string name, params object[] args)
		{
			MethodInfo method = typeof(TrafficManager).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
				.Single(m => m.Name == name && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(args.Select(a => a.GetType())));
			return (T)method.Invoke(Traffic, args);
		}
	}

	// Launching a mission from the main menu (random stream fixed, so that a run repeats),
	// and reading the host's screen.
	internal static class InMission
	{
		public sealed class Car
		{
			public string Name;
			public Vector3 At;
			public int Kmh;
		}

		private static InProcessPlay s_play;

		public static string[] Launch(string mission, params object[] then)
		{
			return LaunchFromMenu(new string[0], mission, then);
		}

		// Types MENU in the main menu first (e.g. a power-up put in stock).
		public static string[] LaunchFromMenu(string[] menu, string mission, params object[] then)
		{
			string[] launch = { "call Random.InitState 11", "wait 8", "tap YesButton" };
			string[] start = { "call DriveMissionManager.ForceDriveMission " + mission + " true", "wait 8" };
			return launch.Concat(menu).Concat(start).Concat(then.SelectMany(t => t as string[] ?? new[] { (string)t })).ToArray();
		}

		public static string[] Samples(int count, string command, float seconds = 1f)
		{
			return Enumerable.Range(0, count).SelectMany(i => new[] { "wait " + seconds.ToString(CultureInfo.InvariantCulture), command }).ToArray();
		}

		// Boots the game in the test process and launches MISSION (typing MENU in the main menu first).
		public static InProcessPlay InProcess(string mission, params string[] menu)
		{
			return Start(LaunchFromMenu(menu, mission));
		}

		// Boots the game in the test process and types the COMMANDS.
		public static InProcessPlay Start(params string[] commands)
		{
			s_play = new InProcessPlay();
			s_play.Run(commands);
			return s_play;
		}

		public static string Wait(params string[] commands)
		{
			return s_play.Run(commands);
		}

		// The objects with a Rigidbody in a screen listing: name, position and speed.
		public static List<Car> Cars(string screen)
		{
			return Regex.Matches(screen, @"^ *(\S+) \[at \((\S+), (\S+), (\S+)\), (\d+) km/h\]", RegexOptions.Multiline)
				.Select(m => new Car { Name = m.Groups[1].Value, At = new Vector3(F(m.Groups[2].Value), F(m.Groups[3].Value), F(m.Groups[4].Value)), Kmh = int.Parse(m.Groups[5].Value) }).ToList();
		}

		private static float F(string text)
		{
			return float.Parse(text, CultureInfo.InvariantCulture);
		}
	}
}
