using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Driving the patrol car in a mission launched from the host. D1C01 is the treasure hunt (90 s, no traffic,
	// a star); the car starts at (44, 10) facing north, and the finger behind the car (low on the screen) drives it ahead.
	public class DrivingTests
	{
		[Fact]
		public void TouchDrivesAndSteersTheCarAndLiftingTheFingerBrakes()
		{
			string output = new Play().Run(InMission.Launch("D1C01", "touch 960 200", "wait 2", "screen PlayerCar", "screen m_speedometer",
				"touch 400 300", "wait 1", "screen PlayerCar", "release", "wait 3", "screen PlayerCar"));
			InMission.Car ahead = InMission.Cars(Play.At(output, "screen PlayerCar")).Single();
			Assert.True(ahead.At.z > 25f && Mathf.Abs(ahead.At.x - 44f) < 1f && ahead.Kmh > 50, "not driven ahead: " + ahead.At + " " + ahead.Kmh);
			Assert.DoesNotContain("\"0\"", Play.At(output, "screen m_speedometer"));
			InMission.Car turned = InMission.Cars(Play.At(output, "screen PlayerCar", 1)).Single();
			Assert.True(Mathf.Abs(turned.At.x - ahead.At.x) > 3f, "not turned: " + turned.At);
			Assert.Equal(0, InMission.Cars(Play.At(output, "screen PlayerCar", 2)).Single().Kmh);
		}

		[Fact]
		public void DamageEmptiesTheHealthBarAndDeathEndsTheMission()
		{
			string output = new Play().Run(InMission.Launch("D1C01", "call TrafficManager.PlayerHitObstacle 0.5 30", "screen m_healthBarBlue",
				"call TrafficManager.PlayerHitKillTrigger", "wait 4", "screen FailTally", "touch 960 200", "wait 1", "screen PlayerCar"));
			Assert.Equal("m_healthBarBlue [fill 0.63]\n", Play.At(output, "screen m_healthBarBlue"));
			string fail = Play.At(output, "screen FailTally");
			Assert.Contains("Retry [button]", fail);
			Assert.Contains("Menu [button]", fail);
			Assert.Equal(0, InMission.Cars(Play.At(output, "screen PlayerCar")).Single().Kmh);
		}

		[Fact]
		public void DrivingFastEarnsARespectBonus()
		{
			string output = new Play().Run(InMission.Launch("D1C01", "touch 960 200", "wait 7", "screen HUD"));
			string hud = Play.At(output, "screen HUD");
			Assert.Contains("m_respectPoints \"5\"", hud);
			Assert.Contains("Text \"+ 5\"", hud);
			Assert.Contains("Label \"BONUS_HighSpeed\"", hud);
		}

		[Fact]
		public void TheHudShowsTheMissionAndPauseResumesOrAsksBeforeQuitting()
		{
			string output = new Play().Run(InMission.Launch("D1C01", "screen HUD", "touch 960 200", "wait 1", "tap ButtonPAUSE", "screen PauseMenu", "screen PlayerCar", "wait 1",
				"screen PlayerCar", "tap ResumeButton", "wait 1", "screen PlayerCar", "tap ButtonPAUSE", "tap QuitButton", "screen QuitConfirmation", "tap NoButton",
				"screen QuitConfirmation", "tap QuitButton", "tap QuitConfirmation/YesButton", "wait 5", "screen HUD", "screen DriveMissionManager"));
			string hud = Play.At(output, "screen HUD");
			Assert.Contains("m_speedometer \"0\"", hud);
			Assert.Contains("m_timeLeftText \"1:2", hud);
			Assert.Contains("ObjectiveCounter \"0/3\"", hud);
			Assert.Contains("ButtonPAUSE [button]", hud);
			Assert.Contains("ResumeButton [button]", Play.At(output, "screen PauseMenu"));
			Vector3 paused = InMission.Cars(Play.At(output, "screen PlayerCar")).Single().At;
			Assert.Equal(paused, InMission.Cars(Play.At(output, "screen PlayerCar", 1)).Single().At);
			Assert.True(InMission.Cars(Play.At(output, "screen PlayerCar", 2)).Single().At.z > paused.z + 5f);
			Assert.Contains("NoButton [button]", Play.At(output, "screen QuitConfirmation"));
			Assert.Equal("", Play.At(output, "screen QuitConfirmation", 1));
			Assert.Contains("finish_status=ePauseQuit", Play.At(output, "tap QuitConfirmation/YesButton") + Play.At(output, "wait 5"));
			Assert.Equal("", Play.At(output, "screen HUD", 1));
			Assert.StartsWith("DriveMissionManager", Play.At(output, "screen DriveMissionManager"));
		}

		[Fact]
		public void AGoldWatchInStockAddsAMinuteOnce()
		{
			string output = new Play().Run(InMission.LaunchFromMenu(new[] { "call EnhancerItemStock.Add 6 1" }, "D1C01", "tap OK", "screen Timer", "tap GoldWatchButton", "wait 1",
				"screen Timer", "screen SoftPause", "call EnhancerItemStock.GetAmount PuPreCallGoldWatch", "tap GoldWatchButton"));
			Assert.InRange(Seconds(Play.At(output, "screen Timer", 1)) - Seconds(Play.At(output, "screen Timer")), 58, 60);
			Assert.DoesNotContain("GoldWatchButton", Play.At(output, "screen SoftPause"));
			Assert.Equal("= 0\n", Play.At(output, "call EnhancerItemStock.GetAmount PuPreCallGoldWatch"));
			Assert.Contains("no active button GoldWatchButton", Play.At(output, "tap GoldWatchButton", 1));
		}

		// Rules.

		[Fact]
		public void HighSpeedPaysEveryFiveSecondsAboveSeventyKmhAndSlowingDownRestartsTheCount()
		{
			// From a standing start the car passes 19 m/s after about 1.6 s.
			string[] points = { "screen m_respectPoints" };
			string output = new Play().Run(InMission.Launch("D1C01", "touch 960 200", "wait 6", points, "wait 1.5", points, "wait 5", points,
				"wait 1.5", "release", "wait 4", "touch 960 200", "wait 5", points, "wait 2.5", points));
			string[] expected = { "0", "5", "10", "10", "15" };
			for (int i = 0; i < expected.Length; i++)
			{
				Assert.Equal("m_respectPoints \"" + expected[i] + "\"\n", Play.At(output, "screen m_respectPoints", i));
			}
		}

		private static int Seconds(string timer)
		{
			string[] parts = timer.Split('"')[1].Split(':');
			return int.Parse(parts[0]) * 60 + int.Parse(parts[1]);
		}
	}

	// The jobs and rules that need the live car, camera and pickups (positions the screen does not print).
	[Collection("in-process")]
	public class DrivingRuleTests
	{
		private static Transform Car => GameObject.FindWithTag("Player").transform;

		private static HealthController Health => Car.GetComponent<HealthController>();

		[Fact]
		public void TheCameraFollowsTheCarFromBehindSwingsToATargetAndBackAndHidesTheLoadingScreen()
		{
			InMission.InProcess("D1C01");
			Assert.Equal("", InMission.Wait("screen Loading").Split('\n', 2)[1]);
			AssertCameraFollows();
			InMission.Wait("touch 960 200", "wait 2", "release");
			AssertCameraFollows();
			// The swing (0.3 s there, 0.7 s on the target, 0.4 s back) runs in slow motion.
			Vector3 target = Car.position + new Vector3(40f, 0f, 0f);
			Car.GetComponent<CarUserControl>().StartCameraSurpriseState(target);
			Transform camera = Camera.main.transform;
			bool looked = false;
			for (int step = 0; step < 40; step++)
			{
				InMission.Wait("wait 0.25");
				looked |= Vector3.Angle(camera.forward, target - camera.position) < 5f;
				Assert.True(step > 20 || Time.timeScale < 1f, "no slow motion during the swing");
			}
			Assert.True(looked, "the camera does not look at the target");
			Assert.Equal(1f, Time.timeScale);
			AssertCameraFollows();
		}

		[Fact]
		public void DrivingIntoTheStarOrAHealthPickupTriggersIt()
		{
			InMission.InProcess("D1C01");
			GameObject star = UnityEngine.Object.FindObjectOfType<MissionPrizeTrigger>().gameObject;
			Assert.True(DriveTo(star.transform.position, () => !star.activeSelf), "the star at " + star.transform.position + " was not taken");
			Assert.True(MissionHandler.Instance.m_missionRewardCollected);

			InMission.InProcess("D1C26");
			GameObject pickup = UnityEngine.Object.FindObjectOfType<PlayerBonus>().gameObject;
			InMission.Wait("call TrafficManager.PlayerHitByVehicle 30");
			Assert.Equal(50, Health.GetCurrentHealth());
			Assert.True(DriveTo(pickup.transform.position, () => !pickup.activeSelf), "the health at " + pickup.transform.position + " was not taken");
			Assert.Equal(75, Health.GetCurrentHealth());
		}

		[Fact]
		public void InputIsBlockedAtTheStartInADialogWhilePausedAndDuringACameraSwing()
		{
			// A gold watch in stock: its explanation dialog opens when the start delay (2.5 s) ends.
			InMission.Start("call Random.InitState 11", "wait 8", "tap YesButton", "call EnhancerItemStock.Add 6 1", "call DriveMissionManager.ForceDriveMission D1C01 true");
			for (int step = 0; step < 200 && (MissionHandler.Instance == null || !MissionHandler.Instance.IsMissionRunning()); step++)
			{
				InMission.Wait("wait 0.1");
			}
			Vector3 start = Car.position;
			InMission.Wait("touch 960 200", "wait 1.5");
			AssertStill(start);
			Assert.Contains("ExplainGoldWatchPU_001_Text", InMission.Wait("wait 2", "screen Description"));
			AssertStill(start);
			InMission.Wait("release", "tap OK", "touch 960 200", "wait 1");
			Assert.True(Car.position.z > start.z + 3f, "the car does not drive after the dialog");

			InMission.Wait("tap ButtonPAUSE");
			Vector3 paused = Car.position;
			InMission.Wait("release", "touch 1800 540", "wait 1");
			AssertStill(paused);
			InMission.Wait("tap ResumeButton", "release", "touch 960 200", "wait 1");
			Assert.True(Car.position.z > paused.z + 3f, "the car does not drive after resuming");

			float heading = Car.eulerAngles.y;
			Car.GetComponent<CarUserControl>().StartCameraSurpriseState(Car.position + new Vector3(40f, 0f, 0f));
			InMission.Wait("release", "touch 1800 540", "wait 4");
			Assert.True(Mathf.Abs(Mathf.DeltaAngle(heading, Car.eulerAngles.y)) < 1f, "the car turns during the swing");
			InMission.Wait("wait 4", "release", "touch 1800 540", "wait 1");
			Assert.True(Mathf.Abs(Mathf.DeltaAngle(heading, Car.eulerAngles.y)) > 20f, "the car does not turn after the swing");
		}

		[Fact]
		public void TheArmourStopsDamageForTenSecondsAndHealthStaysWithinItsBounds()
		{
			InMission.InProcess("D1C01", "call EnhancerItemStock.Add 4 1");
			Assert.Equal(80, Health.GetCurrentHealth());
			InMission.Wait("call TrafficManager.PlayerHitByVehicle 30", "call HealthController.AddHealth 100");
			Assert.Equal(80, Health.GetCurrentHealth());
			// The FTUE patrol does not list the armour, so its (hidden) button is pressed the way the HUD wires it.
			UnityEngine.Object.FindObjectOfType<SoftPauseManager>().transform.Find("HonorArmorButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			InMission.Wait("wait 0.1", "call TrafficManager.PlayerHitByVehicle 30");
			Assert.Equal(80, Health.GetCurrentHealth());
			Assert.NotNull(Car.Find("InvincibleFX(Clone)"));
			Assert.Equal("= 0\n", InMission.Wait("call EnhancerItemStock.GetAmount PuPreHonorArmour").Split('\n', 2)[1]);
			InMission.Wait("wait 9.5", "call TrafficManager.PlayerHitByVehicle 30");
			Assert.Equal(80, Health.GetCurrentHealth());
			InMission.Wait("wait 0.6", "call TrafficManager.PlayerHitByVehicle 30");
			Assert.Equal(50, Health.GetCurrentHealth());
			Assert.Null(Car.Find("InvincibleFX(Clone)"));
			InMission.Wait("call TrafficManager.PlayerHitByVehicle 60", "call HealthController.AddHealth 50", "wait 3");
			Assert.Equal(0, Health.GetCurrentHealth());
			Assert.Contains("Retry [button]", InMission.Wait("screen FailTally"));
		}

		[Fact]
		public void ASkidOfTwoSecondsPaysALongSkidAndOfFourADoughnut()
		{
			InMission.InProcess("D1C01");
			// Off the city to the south first, away from the chests.
			InMission.Wait("touch 960 900", "wait 3");
			Assert.Empty(Skid(1f));
			Assert.Equal(new[] { "BONUS_LongSkid" }, Skid(3f));
			Assert.Equal(new[] { "BONUS_Doughnut" }, Skid(5f));
		}

		// Turns the finger round the car for SECONDS (the car keeps turning fast: a skid), then drives straight on: the
		// respect popups the end of the skid shows (high speed ones left out).
		private static string[] Skid(float seconds)
		{
			float angle = Car.eulerAngles.y;
			for (float t = 0f; t < seconds; t += 0.1f)
			{
				angle += 15f;
				Touch(Car.position - Quaternion.Euler(0f, angle, 0f) * Vector3.forward * 8f);
			}
			Touch(Car.position - Car.forward * 8f);
			string popups = InMission.Wait("screen m_respectPoolContainer");
			for (int step = 0; step < 10; step++)
			{
				Touch(Car.position - Car.forward * 8f);
			}
			return System.Text.RegularExpressions.Regex.Matches(popups, "Label \"(BONUS_\\w+)\"").Select(m => m.Groups[1].Value).Where(l => l != "BONUS_HighSpeed").ToArray();
		}

		// A finger on the screen where the world POINT is, for 0.1 s.
		private static void Touch(Vector3 point)
		{
			Vector3 finger = Camera.main.WorldToScreenPoint(point);
			InMission.Wait(string.Format(CultureInfo.InvariantCulture, "touch {0:0} {1:0}", Mathf.Clamp(finger.x, 0f, 1919f), Mathf.Clamp(finger.y, 0f, 1079f)), "wait 0.1");
		}

		private static void AssertStill(Vector3 at)
		{
			Assert.True(Vector3.Distance(at, Car.position) < 0.1f, "the car moved from " + at + " to " + Car.position);
		}

		private static void AssertCameraFollows()
		{
			Transform camera = Camera.main.transform;
			Vector3 back = Car.position - camera.position;
			Assert.True(camera.position.y >= 22f && camera.position.y <= 37f && back.z > 5f && back.z < 20f && Mathf.Abs(back.x) < 3f, "camera at " + camera.position + " for the car at " + Car.position);
			Assert.True(Vector3.Angle(camera.forward, back) < 15f, "the camera does not look at the car");
		}

		// Drives to TARGET the way a player would: the finger on the screen behind the car, on the far side from the target.
		private static bool DriveTo(Vector3 target, Func<bool> reached)
		{
			for (int step = 0; step < 150 && !reached(); step++)
			{
				Vector3 away = Car.position - target;
				away.y = 0f;
				Touch(Car.position + away.normalized * 8f);
			}
			InMission.Wait("release");
			return reached();
		}
	}
}
