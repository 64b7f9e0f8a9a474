using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using PoolSystem;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
	// The city a mission is played in: road tiles built from the district's data, and the traffic vehicle prefabs.
	public static class TrafficCity
	{
		// Prefabs missions can name (Resources.Load<GameObject>): civilian cars, a suspect, an escorted car, its attacker.
		public const string c_suspect = "Traffic/Suspect";
		public const string c_escort = "Traffic/Escort";
		public const string c_attacker = "Traffic/Attacker";
		public const string c_spikeStrip = "Traffic/SpikeStrip";
		private const string c_npc = "Traffic/NpcCar";
		private const string c_vfx = "Traffic/Vfx";
		private const string c_healthBar = "Traffic/HealthBar";
		private const string c_intimidateDecal = "Traffic/IntimidateDecal";
		private const int c_npcModels = 3;

		public static void Register()
		{
			for (int i = 0; i < c_npcModels; i++)
			{
				Engine.RegisterPrefab(c_npc + i, car => BuildCar(car, typeof(TrafficGameObject)));
			}
			Engine.RegisterPrefab(c_suspect, BuildSuspect);
			Engine.RegisterPrefab(c_escort, car => BuildCar(car, typeof(EscortTrafficGameObject)));
			Engine.RegisterPrefab(c_attacker, car => BuildCar(car, typeof(TrafficGameObject)));
			Engine.RegisterPrefab(c_vfx, vfx => { });
			Engine.RegisterPrefab(c_healthBar, BuildHealthBar);
			Engine.RegisterPrefab(c_spikeStrip, BuildSpikeStrip);
			Engine.RegisterPrefab(c_intimidateDecal, decal => new GameObject("RingSmall").transform.SetParent(decal.transform, false));
		}

		// The district's roads (Resources Traffic/<district>, else Traffic/City), with the TrafficManager and
		// PathFindManager of this mission and a PoolManager if the scene has none. Call it from a scene builder:
		// each tile's TrafficInfo registers on its first frame, before the mission handler starts the traffic. The tiles'
		// root is "Roads" (the layer name the district bootstrap reattaches).
		public static void BuildCity(string district)
		{
			TextAsset data = Resources.Load<TextAsset>("Traffic/" + district) ?? Resources.Load<TextAsset>("Traffic/City");
			JObject city = JObject.Parse(data.text);
			BuildManagers();
			GameObject roads = new GameObject("Roads");
			foreach (JArray t in city["tiles"])
			{
				string type = (string)t[0];
				GameObject tile = new GameObject(type);
				tile.transform.SetParent(roads.transform, false);
				tile.transform.position = new Vector3((float)t[1], 0f, (float)t[2]);
				tile.transform.rotation = Quaternion.Euler(0f, (float)t[3], 0f);
				tile.transform.localScale = new Vector3(20f, 0.1f, 20f);
				tile.AddComponent<MeshRenderer>();
				GameObject infoObject = new GameObject("TrafficInfo");
				infoObject.transform.SetParent(tile.transform, false);
				List<TrafficPathCustom> paths = new List<TrafficPathCustom>();
				foreach (JObject p in city["kinds"][type])
				{
					TrafficPathCustom path = infoObject.AddComponent<TrafficPathCustom>();
					path.m_numberOfLanes = (int)p["lanes"];
					path.m_distanceBetweenLanes = (float)p["gap"];
					List<TrafficPathNode> nodes = new List<TrafficPathNode>();
					foreach (JArray n in p["nodes"])
					{
						nodes.Add(new TrafficPathNode
						{
							m_position = new Vector3((float)n[0], 0f, (float)n[1]),
							m_forward = new Vector3((float)n[2], 0f, (float)n[3]),
							m_type = (NodeType)(int)n[4],
							m_isRoadLink = (int)n[5] != 0
						});
					}
					path.m_pathNodes = nodes.ToArray();
					paths.Add(path);
				}
				TrafficInfo info = infoObject.AddComponent<TrafficInfo>();
				info.m_roadType = Enum.Parse<TrafficRoadType>(type);
				info.m_trafficPaths = paths.ToArray();
			}
			CityProps.Build(district);
		}

		private static void BuildManagers()
		{
			TrafficManager traffic = new GameObject("TrafficManager").AddComponent<TrafficManager>();
			traffic.m_NpcPrefabs = new GameObject[c_npcModels];
			for (int i = 0; i < c_npcModels; i++)
			{
				traffic.m_NpcPrefabs[i] = Resources.Load<GameObject>(c_npc + i);
			}
			GameObject bar = Resources.Load<GameObject>(c_healthBar);
			traffic.m_pursuitHealthBarPrefab = Replace(traffic.m_pursuitHealthBarPrefab, bar);
			traffic.m_intimidateHealthBarPrefab = Replace(traffic.m_intimidateHealthBarPrefab, bar);
			traffic.m_escortHealthBarPrefab = Replace(traffic.m_escortHealthBarPrefab, bar);
			traffic.m_intimidateDecalPrefab = Replace(traffic.m_intimidateDecalPrefab, Resources.Load<GameObject>(c_intimidateDecal));
			new GameObject("PathFindManager").AddComponent<PathFindManager>();
			if (PoolManager.Instance == null)
			{
				new GameObject("PoolManager").AddComponent<PoolManager>();
			}
		}

		private static GameObject Replace(GameObject placeholder, GameObject prefab)
		{
			Object.DestroyImmediate(placeholder);
			return prefab;
		}

		// A special vehicle's health bar: child 1 is the Image the health fills.
		private static void BuildHealthBar(GameObject bar)
		{
			new GameObject("Background").transform.SetParent(bar.transform, false);
			GameObject fill = new GameObject("Fill");
			fill.transform.SetParent(bar.transform, false);
			fill.AddComponent<Image>().type = Image.Type.Filled;
		}

		// The spike strip LaunchSpike lays before the suspect: its trigger child slows the suspect down and releases the strip.
		private static void BuildSpikeStrip(GameObject strip)
		{
			GameObject spikes = new GameObject("Spikes");
			spikes.transform.SetParent(strip.transform, false);
			BoxCollider box = spikes.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.center = new Vector3(0f, 0.5f, 0f);
			box.size = new Vector3(8f, 1f, 1f);
			spikes.AddComponent<TriggerSpike>();
		}

		// A traffic car: a body turned only by MoveRotation, its box collider (the model size), a renderer and its
		// traffic behaviour.
		private static void BuildCar(GameObject car, Type behaviour)
		{
			Rigidbody body = car.AddComponent<Rigidbody>();
			body.mass = 1200f;
			body.constraints = RigidbodyConstraints.FreezeRotation;
			BoxCollider box = car.AddComponent<BoxCollider>();
			box.center = new Vector3(0f, 0.75f, 0f);
			box.size = new Vector3(2f, 1.5f, 4.5f);
			GameObject model = new GameObject("Body");
			model.transform.SetParent(car.transform, false);
			model.AddComponent<MeshRenderer>();
			car.AddComponent(behaviour);
		}

		private static void BuildSuspect(GameObject car)
		{
			BuildCar(car, typeof(SuspectTrafficGameObject));
			SuspectBehaviourConfig config = Resources.Load<SuspectBehaviourConfig>("Traffic/SuspectBehaviour");
			GameObject vfx = Resources.Load<GameObject>(c_vfx);
			config.m_shotAtPlayerFVX = vfx;
			config.m_bombLaunchVFX = vfx;
			config.m_bombImpactVFX = vfx;
			config.m_shotInTheAirFVX = vfx;
			car.GetComponent<SuspectTrafficGameObject>().m_suspectBehavior = config;
		}
	}
}
