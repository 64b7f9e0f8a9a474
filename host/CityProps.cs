using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Object = UnityEngine.Object;
using static Host.Wiring;

namespace Host
{
	// The district's street props (level art), from Resources Traffic/<district>Props, else Traffic/Props: under each
	// component name, trigger boxes ("size", standing on the ground) at "at" (x, z) turned by "yaw", on "layer", with
	// their serialized fields from "set", their effect prefab "fx" and the objects their fields reference.
	public static class CityProps
	{
		public static void Build(string district)
		{
			TextAsset data = Resources.Load<TextAsset>("Traffic/" + district + "Props") ?? Resources.Load<TextAsset>("Traffic/Props");
			Transform root = new GameObject("Props").transform;
			foreach (JProperty kind in JObject.Parse(data.text).Properties())
			{
				Type type = typeof(GripInfo).Assembly.GetType(kind.Name);
				foreach (JObject p in kind.Value)
				{
					Build(root, type, p);
				}
			}
		}

		private static void Build(Transform root, Type type, JObject p)
		{
			GameObject go = new GameObject((string)p["name"]);
			go.transform.SetParent(root, false);
			go.transform.position = new Vector3((float)p["at"][0], 0f, (float)p["at"][1]);
			go.transform.rotation = Quaternion.Euler(0f, (float?)p["yaw"] ?? 0f, 0f);
			if (p["layer"] != null)
			{
				go.layer = LayerMask.NameToLayer((string)p["layer"]);
			}
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3((float)p["size"][0], (float)p["size"][1], (float)p["size"][2]);
			box.center = new Vector3(0f, box.size.y * 0.5f, 0f);
			// A destructible prop registers in its Awake and waits, hidden, for the ActivatorManager to show it near the player.
			Component prop = go.AddComponent(type);
			foreach (JProperty f in ((JObject)p["set"] ?? new JObject()).Properties())
			{
				Set(prop, f.Name, f.Value.ToObject(Get(prop, f.Name).GetType()));
			}
			if (p["fx"] != null)
			{
				GameObject fx;
				using (Engine.PrefabScope())
				{
					fx = new GameObject((string)p["fx"], typeof(ParticleSystem));
				}
				Replace(prop, Array.Find(new[] { "m_VFXBreakable", "m_effectParticleSystemPrefab", "m_Vfx", "m_VFXPrefab", "m_VFX" }, n => HasField(type, n)), fx);
			}
			if (prop is DestructableObject)
			{
				// The mesh gives way to debris and the pieces (a parked car's wreck is pushed away by the player).
				Named(prop, "m_meshObject", "Mesh").AddComponent<MeshRenderer>();
				Named(prop, "m_DebrisObject", "Debris").SetActive(false);
				GameObject pieces = Named(prop, "m_breakableObject", "Pieces");
				pieces.SetActive(false);
				if (go.layer == GameConstants.s_LayerParkedNPC)
				{
					Rigidbody wreck = pieces.AddComponent<Rigidbody>();
					wreck.mass = 1000f;
					wreck.drag = 2f;
					pieces.AddComponent<BoxCollider>().size = box.size;
				}
				Replace(prop, "m_VFXPosition", null);
			}
			else if (prop is SurpriseEnding)
			{
				// The sound group is named by the sound object; the active state holds what lands on the suspect.
				Named(prop, "m_soundFX", (string)p["sfx"]);
				Named(prop, "m_IdleState", "Idle").AddComponent<MeshRenderer>();
				GameObject active = Named(prop, "m_ActiveState", "Active");
				Child<Transform>(active.transform, "BeesOnCar");
				active.SetActive(false);
			}
			else if (prop is LoseControlSurpriseEnding)
			{
				Replace(prop, "m_surpEndingTrigger", root.Find((string)p["target"]).gameObject);
			}
		}

		private static bool HasField(Type type, string field)
		{
			return type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public) != null;
		}

		// Sets a GameObject field in place of the blank placeholder the engine left there.
		private static void Replace(Component prop, string field, GameObject value)
		{
			Object.DestroyImmediate((GameObject)Get(prop, field));
			Set(prop, field, value);
		}
	}
}
