using System;
using System.Globalization;
using System.Reflection;
using CardSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The district's street props (src/Resources/Traffic/Props.json) the car drives into, in a mission
	// launched from the host (D1C01: no traffic; the car starts at (44, 10) facing north).
	[Collection("in-process")]
	public class WorldPropsTests
	{
		private static Transform Car => GameObject.FindWithTag("Player").transform;

		private static int Health => Car.GetComponent<HealthController>().GetCurrentHealth();

		[Fact]
		public void ADestructiblePropBreaksIntoDebrisHurtsTheCarAndIsCounted()
		{
			InMission.InProcess("D1C01");
			Transform bin = Prop("Bin");
			Assert.True(bin.gameObject.activeSelf, "the ActivatorManager does not show the bin near the car");
			Assert.True(DriveTo(bin, () => !bin.GetComponent<Collider>().enabled), "the bin was not hit");
			Assert.False(bin.Find("Mesh").gameObject.activeSelf);
			Assert.True(bin.Find("Debris").gameObject.activeSelf);
			Assert.Equal(1f, MissionHandler.Instance.m_damageObjectsCounter);
			Assert.Equal(75, Health);
		}

		[Fact]
		public void TheRiverKillsTheCarAndEndsTheMission()
		{
			InMission.InProcess("D1C01");
			Assert.True(DriveTo(Prop("River"), () => Health == 0), "the river did not kill the car");
			Assert.Contains("Retry [button]", InMission.Wait("wait 4", "screen FailTally"));
		}

		// The bank frees the car's body (it may tumble) and defeats a suspect pushed onto it.
		[Fact]
		public void TheRiverBankFreesTheCarsBodyAndDefeatsASuspectPushedOntoIt()
		{
			InMission.InProcess("D1C26");
			SuspectTrafficGameObject suspect = UnityEngine.Object.FindObjectOfType<SuspectTrafficGameObject>();
			suspect.GetComponent<Rigidbody>().position = new Vector3(-19f, 0f, 20f);
			InMission.Wait("wait 0.1");
			Assert.True(TrafficManager.Instance.GetVehicleInfo(suspect.GetInfoId()).wasCrashed, "the suspect on the bank is not defeated");
			Assert.Equal(GameConstants.s_LayerSuspectDead, suspect.gameObject.layer);

			InMission.InProcess("D1C01");
			Rigidbody body = Car.GetComponent<Rigidbody>();
			Assert.Equal(RigidbodyConstraints.FreezeRotation, body.constraints);
			Assert.True(DriveTo(Prop("RiverBank"), () => body.constraints == RigidbodyConstraints.None), "the bank did not free the car");
		}

		[Fact]
		public void AGripZoneSetsTheWheelsGripAndShowsItsEffectUnderTheCar()
		{
			InMission.InProcess("D1C01");
			float[] grip = (float[])typeof(CarController).GetField("m_wheelGrip", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Car.GetComponent<CarController>());
			Assert.True(DriveTo(Prop("Grass"), () => Array.TrueForAll(grip, g => g == 0.6f)), "the car is not on the grass");
			Assert.NotNull(Car.Find("GrassFX"));
			// Sliding on past the zone, the wheels get their full grip back.
			InMission.Wait("release", "wait 2");
			Assert.Equal(new[] { 1f, 1f, 1f, 1f }, grip);
		}

		[Fact]
		public void AVfxPropPlaysItsEffectWhereItStands()
		{
			InMission.InProcess("D1C01");
			Transform bush = Prop("Bush");
			Assert.True(DriveTo(bush, () => GameObject.Find("LeavesFX") != null), "the bush played nothing");
			Assert.Equal(bush.position, GameObject.Find("LeavesFX").transform.position);
		}

		[Fact]
		public void TheFireHydrantBurstsWhenTheCarHitsIt()
		{
			InMission.InProcess("D1C01");
			Transform hydrant = Prop("FireHydrant");
			Assert.True(DriveTo(hydrant, () => hydrant.Find("Active").gameObject.activeSelf), "the hydrant did not burst");
			Assert.False(hydrant.Find("Idle").gameObject.activeSelf);
			Assert.Contains("HydrantBurst", DarkTonic.MasterAudio.MasterAudio.SoundsPlayed);
			Assert.NotNull(GameObject.Find("WaterFX"));
		}

		// A Special patrol, and a suspect beaten below a quarter of its health driving past the bend: it swerves into the tree.
		[Fact]
		public void ABeatenSuspectLosesControlAtTheBendAndEndsInTheTree()
		{
			InMission.Start("call Random.InitState 11", "wait 8", "tap YesButton", "call CardDatabase.GrantAllVehicles");
			RosterManager roster = RosterManager.InstanceDirect;
			roster.LastSelectedPatrol = roster.GetAllPatrols().Find(p => p.PatrolVehicleInstance.GetDefinition().IsOfType(EVehicleType.eSpecial));
			// The granted stock's power-up explanations come first.
			InMission.Wait("call DriveMissionManager.ForceDriveMission D1C26 false", "wait 8", "tap OK", "wait 1", "tap OK", "wait 1", "tap OK", "wait 1", "tap OK");
			TrafficManager.TrafficVehicleInfo suspect = TrafficManager.Instance.GetVehicleInfo((int)TrafficManager.Instance.GetSuspectsIndex()[0]);
			suspect.vehicleHealth = 1;
			for (int step = 0; step < 60 && MissionHandler.Instance.m_surpriseEndingAmount == 0; step++)
			{
				InMission.Wait("wait 0.5");
			}
			Assert.Equal(1, MissionHandler.Instance.m_surpriseEndingAmount);
			Assert.True(suspect.wasCrashed);
			Transform tree = Prop("Tree");
			Assert.True(tree.Find("Active").gameObject.activeSelf);
			Assert.Equal(suspect.vehicleInstance.transform, GameObject.Find("BeesOnCar").transform.parent);
			Assert.NotNull(GameObject.Find("m_iconSurEndTree(Clone)"));
		}

		private static Transform Prop(string name)
		{
			return GameObject.Find("Props").transform.Find(name);
		}

		// Drives to the prop the way a player would: the finger on the screen behind the car, on the far side from it.
		private static bool DriveTo(Transform prop, Func<bool> reached)
		{
			for (int step = 0; step < 150 && !reached(); step++)
			{
				Vector3 away = Car.position - prop.position;
				away.y = 0f;
				Vector3 finger = Camera.main.WorldToScreenPoint(Car.position + away.normalized * 8f);
				InMission.Wait(string.Format(CultureInfo.InvariantCulture, "touch {0:0} {1:0}", Mathf.Clamp(finger.x, 0f, 1919f), Mathf.Clamp(finger.y, 0f, 1079f)), "wait 0.1");
			}
			return reached();
		}
	}
}
