using System;
using UnityEngine;
using UnityEngine.StandIn;
using static Host.Wiring;

namespace Host
{
	// The mission handler prefabs ("Missions/<district>/<config name>"): MissionHandler with one objectives group, its
	// objectives (played in turn) on children with their settings and positions (HandleCoordinates local to the root),
	// in TrafficCity's grid (roads along x and z = 0, 40, 80; the player starts northbound at (44, 10)).
	public static class MissionPrefabs
	{
		public static void Register()
		{
			Mission("D1C25", 0, Training);
			Mission("D1C26", 4, root => RiverBend(Pursuit(root, new Vector3(44f, 0f, 60f))));
			Mission("D1C27", 0, root => Waypoint(root, 30f, 60f, 85f));
			Mission("D1C28", 0, Collect);
			Mission("D1C29", 4, Escort);
			Mission("D1C01", 0, TreasureHunt);
			Mission("D1C02", 0, MoveToGoal, root => Waypoint(root, 60f, 85f));
			Mission("D1C03", 4, root => Pursuit(root, new Vector3(84f, 0f, 60f)));
		}

		// District 1 (Downtown) missions; TRAFFIC is the number of traffic vehicles (0 leaves the streets to the mission).
		private static void Mission(string name, int traffic, params Func<GameObject, MissionObjective>[] objectives)
		{
			Engine.RegisterPrefab("Missions/Downtown/" + name, root =>
			{
				MissionHandler handler = root.AddComponent<MissionHandler>();
				handler.m_objectivesGroups = new[]
				{
					new MissionHandler.ObjectivesGroups { name = "Group0", m_objectivesList2 = Array.ConvertAll(objectives, objective => objective(root)), m_playerSpawnPos2 = new[] { At(44f, 10f, 0f) } }
				};
				Set(handler, "m_useTrafficVehiclesHint", true);
				Set(handler, "m_numberOfTrafficVehiclesHint", traffic);
				Set(handler, "m_numberOfHealthObjects", traffic > 0 ? 1 : 0);
			});
		}

		private static HandleCoordinates At(float x, float z, float yaw)
		{
			HandleCoordinates at = new HandleCoordinates();
			at.HandlePosition = new Vector3(x, 0f, z);
			at.HandleRotation = Quaternion.Euler(0f, yaw, 0f);
			return at;
		}

		private static T Objective<T>(GameObject root, float seconds) where T : MissionObjective
		{
			T objective = Child<T>(root.transform, typeof(T).Name);
			Set(objective, "m_missionTime", seconds);
			return objective;
		}

		// A trigger box (pickups, goals, training tasks), on LAYER if given.
		private static GameObject Box(Transform parent, string name, Vector3 position, Vector3 size, string layer = null)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent, false);
			go.transform.localPosition = position;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = size;
			if (layer != null)
			{
				go.layer = LayerMask.NameToLayer(layer);
			}
			return go;
		}

		private static CheckPoint CheckPointPrefab(string name)
		{
			using (Engine.PrefabScope())
			{
				return Box(null, name, Vector3.zero, new Vector3(8f, 4f, 4f), BootScene.c_playerTriggerLayer).AddComponent<CheckPoint>();
			}
		}

		// Touch the cone, take the badge, cross the finish line; the barrier off the road restarts the task; a
		// dialog trigger at the start.
		private static MissionObjective Training(GameObject root)
		{
			TrainingObjective training = Objective<TrainingObjective>(root, 60f);
			string[] names = { "TouchCone", "CollectBadge", "FinishLine", "FailBarrier" };
			TrainingElementType[] types = { TrainingElementType.touchElement, TrainingElementType.collectElement, TrainingElementType.finishElement, TrainingElementType.failElement };
			Vector3[] positions = { new Vector3(44f, 0f, 30f), new Vector3(44f, 0f, 50f), new Vector3(44f, 0f, 70f), new Vector3(30f, 0f, 50f) };
			training.m_trainingObjects = new TrainingElement[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				TrainingElement element = Box(training.transform, names[i], positions[i], new Vector3(8f, 4f, 4f)).AddComponent<TrainingElement>();
				element.m_elementType = types[i];
				element.m_restartElement = true;
				training.m_trainingObjects[i] = element;
			}
			DialogPopupTrigger dialog = Box(training.transform, "StartDialog", new Vector3(44f, 0f, 15f), new Vector3(8f, 4f, 2f)).AddComponent<DialogPopupTrigger>();
			Set(dialog, "m_showDialogOnEnter", true);
			training.m_dialogTriggers = new[] { dialog };
			training.m_startTrainingDialogPopup = DialogPopupType.Training_Start_001;
			training.m_restartTrainingDialogPopup = DialogPopupType.Training_Restart_001;
			return training;
		}

		// One suspect to stop; random road blocks and a prop off the road (inside a block).
		private static MissionObjective Pursuit(GameObject root, Vector3 suspectAt)
		{
			PursuitObjective pursuit = Objective<PursuitObjective>(root, 120f);
			pursuit.m_suspectSpawnerList = new[]
			{
				new PursuitObjective.SuspectSpawnerInfo
				{
					m_suspectPrefab = new[] { Resources.Load<GameObject>(TrafficCity.c_suspect) },
					m_suspectConfig = new[] { new PursuitObjective.StructSuspectConfig { m_suspectCoordinates = At(suspectAt.x, suspectAt.z, 0f), m_useHandleRotation = true } }
				}
			};
			CrimeRateBlockPrefabConfig blocks = ScriptableObject.CreateInstance<CrimeRateBlockPrefabConfig>();
			blocks.m_blockPrefabs = new[] { new BlockPrefabInfo { blockPrefab = Prop("RoadBlock", "BlockTraffic"), blockTrafficPath = true, randomWeight = 1 } };
			blocks.m_blockPrefabListPerCrimeRate = new CrimeRateBlockPrefabConfig.BlockGroups[0];
			blocks.m_minSoftBlocks = 1;
			blocks.m_maxSoftBlocks = 2;
			Set(root.GetComponent<MissionHandler>(), "m_crimeRateBlockConfig", blocks);
			MissionObject prop = new MissionObject();
			Set(prop, "m_objectPrefab", Prop("Cones", "Untagged"));
			prop.m_objectCoordinates = At(20f, 60f, 0f);
			Child<RandomizedObjectsManager>(root.transform, "RandomProps").m_objectsList = new[] { prop };
			return pursuit;
		}

		// The first pursuit's suspect is never wrecked (TrafficManager.CrashVehicle keeps it at 1) and the surprise endings
		// want a Special patrol, which the tutorial's is not: its chase ends where it loses control (LoseCarControl defeats
		// the suspect that enters), in the north-west bend by the river. The bend lies over 70 m from the start and
		// TrafficManager gives a car its body only within 70 m of the player: the suspect reaches it chased.
		private static MissionObjective RiverBend(MissionObjective pursuit)
		{
			Box(pursuit.transform, "RiverBend", new Vector3(0f, 0f, 82.5f), new Vector3(20f, 4f, 15f)).AddComponent<LoseCarControl>();
			return pursuit;
		}

		private static GameObject Prop(string name, string tag)
		{
			using (Engine.PrefabScope())
			{
				GameObject go = new GameObject(name);
				go.AddComponent<BoxCollider>().size = new Vector3(6f, 1f, 1f);
				go.tag = tag;
				return go;
			}
		}

		// Checkpoints along the avenue at Z, in order.
		private static MissionObjective Waypoint(GameObject root, params float[] z)
		{
			CheckPointObjective waypoint = Objective<CheckPointObjective>(root, 60f);
			Set(waypoint, "m_prefabCheckPoint", CheckPointPrefab("Checkpoint"));
			waypoint.m_checkPointConfig = Array.ConvertAll(z, at => At(44f, at, 0f));
			waypoint.m_suspectSpawnerList = new CheckPointObjective.SuspectSpawnerInfo[0];
			return waypoint;
		}

		// Three collectibles; the first two add 10 s.
		private static MissionObjective Collect(GameObject root)
		{
			CollectorObjective collect = Objective<CollectorObjective>(root, 40f);
			CheckPoint prefab = CheckPointPrefab("Collectible");
			collect.m_collectibles = new[]
			{
				new CollectorObjective.Collectible { m_prefabCollectible = prefab, m_timeToAdd = 10f, m_collectiblePosition = At(44f, 30f, 0f) },
				new CollectorObjective.Collectible { m_prefabCollectible = prefab, m_timeToAdd = 10f, m_collectiblePosition = At(44f, 55f, 0f) },
				new CollectorObjective.Collectible { m_prefabCollectible = prefab, m_timeToAdd = 0f, m_collectiblePosition = At(44f, 80f, 0f) }
			};
			return collect;
		}

		// The escorted car drives from the avenue to the north-east corner; one attacker comes from the north.
		private static MissionObjective Escort(GameObject root)
		{
			EscortObjective escort = Objective<EscortObjective>(root, 120f);
			Set(escort, "m_prefabEscort", new[] { Resources.Load<GameObject>(TrafficCity.c_escort) });
			escort.m_EscortPosition = new[] { At(44f, 20f, 0f) };
			escort.m_TargetPosition = At(76f, 76f, 90f);
			Set(escort, "m_nearPlayerRadius", 30f);
			Set(escort, "m_reachTargetRadius", 8f);
			Set(escort, "m_maxSpeed", 8f);
			Set(escort, "m_startingHealth", 100);
			AttackEscortConfig attacker = ScriptableObject.CreateInstance<AttackEscortConfig>();
			attacker.m_maxSpeed = 10f;
			attacker.m_startingHealth = 50;
			attacker.m_nearPlayerRadius = 40f;
			attacker.m_activationTime = 5f;
			attacker.m_attackEscortRadius = 30f;
			attacker.m_hitEscortStopTime = 2f;
			attacker.m_hitEscortDamage = 10;
			escort.m_attackEscort = new[]
			{
				new EscortObjective.StructAttackEscort
				{
					m_prefabAttacker = new[] { Resources.Load<GameObject>(TrafficCity.c_attacker) },
					m_attackerConfig = new[] { new EscortObjective.StructAttackEscortConfig { m_attackerPosition = At(36f, 60f, 180f), m_attackerConfig = attacker } }
				}
			};
			return escort;
		}

		// Six chests on the roads, three to find (a chest is worth 1, adds 5 s and 10 respect; the empty one takes 5 s).
		private static MissionObjective TreasureHunt(GameObject root)
		{
			TreasureHuntObjective hunt = Objective<TreasureHuntObjective>(root, 90f);
			Set(hunt, "m_generatedTreasure", 6);
			Set(hunt, "m_requiredTreasure", 3);
			hunt.m_treasureInfoArray = new[]
			{
				new TreasureHuntObjective.TreasureInfo { m_treasurePrefab = Treasure("Chest", 1, 5, 10f), m_randomWeight = 2 },
				new TreasureHuntObjective.TreasureInfo { m_treasurePrefab = Treasure("EmptyChest", 0, -5, -5f), m_randomWeight = 1 }
			};
			return hunt;
		}

		private static TreasurePoint Treasure(string name, int value, int seconds, float respect)
		{
			using (Engine.PrefabScope())
			{
				TreasurePoint point = Box(null, name, Vector3.zero, new Vector3(4f, 4f, 4f), BootScene.c_playerTriggerLayer).AddComponent<TreasurePoint>();
				Set(point, "m_treasureValue", value);
				Set(point, "m_timeBonus", seconds);
				((BonusConfig)Get(point, "m_respectBonus")).BonusPoints = respect;
				return point;
			}
		}

		// Push the crate into the dumpster ahead.
		private static MissionObjective MoveToGoal(GameObject root)
		{
			MoveObjective move = Objective<MoveObjective>(root, 60f);
			GameObject crate = new GameObject("Crate");
			crate.transform.SetParent(move.transform, false);
			crate.transform.localPosition = new Vector3(44f, 0f, 25f);
			crate.layer = LayerMask.NameToLayer(GameConstants.c_LayerMoveToGoalElement);
			crate.AddComponent<Rigidbody>().mass = 100f;
			crate.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
			MoveToGoalElement element = crate.AddComponent<MoveToGoalElement>();
			element.m_explosionForce = 20f;
			GoalElement goal = Box(move.transform, "Dumpster", new Vector3(44f, 0f, 40f), new Vector3(12f, 4f, 6f), GameConstants.c_LayerGoalElement).AddComponent<GoalElement>();
			move.m_moveToGoalObjects = new[] { element };
			move.m_goalObjects = new[] { goal };
			move.m_elementsToWin = 1;
			move.m_showNearElementArrow = true;
			move.m_showNearGoalArrow = true;
			return move;
		}
	}
}
