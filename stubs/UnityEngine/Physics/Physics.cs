// Stand-in for UnityEngine.Physics (Unity engine): gravity, the collision-ignore settings, Simulate (called by
// the stand-in's player loop once per fixed step, see PhysicsWorld.cs) and plain scene queries over the same
// box/sphere collider shapes. Queries filter by layer mask (1 << gameObject.layer) and trigger interaction
// (UseGlobal follows queriesHitTriggers, true by default); a ray starting inside a collider does not hit it;
// queries hit colliders only, never the y = 0 ground of the simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;

		public const int DefaultRaycastLayers = -5;

		public const int AllLayers = -1;

		private static Vector3 s_gravity = new Vector3(0f, -9.81f, 0f);

		private static bool s_queriesHitTriggers = true;

		public static Vector3 gravity
		{
			get { return s_gravity; }
			set { s_gravity = value; }
		}

		public static bool queriesHitTriggers
		{
			get { return s_queriesHitTriggers; }
			set { s_queriesHitTriggers = value; }
		}

		/// <summary>Advances the stand-in simulation by step seconds and sends the trigger/collision messages.</summary>
		public static void Simulate(float step)
		{
			PhysicsWorld.Step(step);
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			PhysicsWorld.IgnoreCollision(collider1, collider2, ignore);
		}

		public static bool GetIgnoreCollision(Collider collider1, Collider collider2)
		{
			return PhysicsWorld.GetIgnoreCollision(collider1, collider2);
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			PhysicsWorld.IgnoreLayerCollision(layer1, layer2, ignore);
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			return PhysicsWorld.GetIgnoreLayerCollision(layer1, layer2);
		}

		// ---- overlap ------------------------------------------------------------------------------------------

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in PhysicsWorld.AllColliders)
			{
				if (Accept(c, layerMask, queryTriggerInteraction) && ColliderShape.Of(c).OverlapsSphere(position, radius))
				{
					found.Add(c);
				}
			}
			return found.ToArray();
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			foreach (Collider c in PhysicsWorld.AllColliders)
			{
				if (Accept(c, layerMask, queryTriggerInteraction) && ColliderShape.Of(c).OverlapsSphere(position, radius))
				{
					return true;
				}
			}
			return false;
		}

		// ---- rays ---------------------------------------------------------------------------------------------

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out RaycastHit _);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
		}

		public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out RaycastHit _);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return CastAll(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return CastAll(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			Vector3 d = end - start;
			return Cast(start, d, 0f, d.magnitude, layerMask, queryTriggerInteraction, out RaycastHit _);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			Vector3 d = end - start;
			return Cast(start, d, 0f, d.magnitude, layerMask, queryTriggerInteraction, out hitInfo);
		}

		/// <summary>Swept sphere, plain: the ray against each shape grown by radius (box corners are square).</summary>
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
		}

		public static bool SphereCast(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction, out RaycastHit _);
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
		}

		// ---- shared -------------------------------------------------------------------------------------------

		private static bool Accept(Collider c, int layerMask, QueryTriggerInteraction query)
		{
			if (!c.IsLive())
			{
				return false;
			}
			int layer = c.gameObject.layer;
			if (layer < 0 || layer > 31 || (layerMask & (1 << layer)) == 0)
			{
				return false;
			}
			if (c.isTrigger)
			{
				return query == QueryTriggerInteraction.Collide || (query == QueryTriggerInteraction.UseGlobal && s_queriesHitTriggers);
			}
			return true;
		}

		private static bool Hit(Collider c, Vector3 origin, Vector3 direction, float radius, float maxDistance, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			ColliderShape shape = ColliderShape.Of(c);
			if (!shape.Raycast(origin, direction, maxDistance, radius, out float distance, out Vector3 normal))
			{
				return false;
			}
			Vector3 point = origin + direction * distance;
			if (radius > 0f)
			{
				point = shape.ClosestPoint(point);
			}
			hit = new RaycastHit(c, point, normal, distance);
			return true;
		}

		private static bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction query, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			float length = direction.magnitude;
			if (length < 1e-9f)
			{
				return false;
			}
			direction /= length;
			bool any = false;
			foreach (Collider c in PhysicsWorld.AllColliders)
			{
				if (Accept(c, layerMask, query) && Hit(c, origin, direction, radius, maxDistance, out RaycastHit hit) && (!any || hit.distance < hitInfo.distance))
				{
					hitInfo = hit;
					any = true;
				}
			}
			return any;
		}

		private static RaycastHit[] CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction query)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			float length = direction.magnitude;
			if (length < 1e-9f)
			{
				return hits.ToArray();
			}
			direction /= length;
			foreach (Collider c in PhysicsWorld.AllColliders)
			{
				if (Accept(c, layerMask, query) && Hit(c, origin, direction, radius, maxDistance, out RaycastHit hit))
				{
					hits.Add(hit);
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
	}
}
