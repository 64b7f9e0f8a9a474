// Stand-in for UnityEngine.Physics (Unity engine): gravity, the layer collision matrix (the project's physics
// settings), Simulate (called by the stand-in's player loop once per fixed step, see PhysicsWorld.cs) and a plain
// OverlapSphere query over the same box/sphere collider shapes.
// It filters by layer mask (1 << gameObject.layer) and trigger interaction (UseGlobal hits triggers, as Unity's
// default queriesHitTriggers does); it finds colliders only, never the y = 0 ground of the simulation.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public const int AllLayers = -1;

		private static Vector3 s_gravity = new Vector3(0f, -9.81f, 0f);

		public static Vector3 gravity
		{
			get { return s_gravity; }
			set { s_gravity = value; }
		}

		// Per layer, the layers its colliders neither touch nor send trigger messages to.
		private static readonly int[] s_ignoredLayers = new int[32];

		public static void IgnoreLayerCollision(int layer1, int layer2)
		{
			s_ignoredLayers[layer1] |= 1 << layer2;
			s_ignoredLayers[layer2] |= 1 << layer1;
		}

		internal static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			return (s_ignoredLayers[layer1] & (1 << layer2)) != 0;
		}

		/// <summary>Advances the stand-in simulation by step seconds and sends the trigger/collision messages.</summary>
		public static void Simulate(float step)
		{
			PhysicsWorld.Step(step);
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
				return query == QueryTriggerInteraction.Collide || query == QueryTriggerInteraction.UseGlobal;
			}
			return true;
		}
	}
}
