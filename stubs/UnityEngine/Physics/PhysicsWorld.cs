// Stand-in for the Unity physics engine's simulation step (internal to the stand-in), run by
// Physics.Simulate once per fixed step after FixedUpdate. Plain, not PhysX:
// - every active, awake, non-kinematic Rigidbody gets gravity, its accumulated forces and impulses, drag and
//   its constraints, then moves and turns (about its centre of mass) and writes its transform; a pending
//   MoveRotation is applied first (kinematic bodies only take that);
// - the world has a ground plane at y = 0 (this port has no ground meshes): a dynamic body whose lowest
//   non-trigger collider point is below 0 is lifted to 0 and loses its downward velocity; the ground sends
//   no messages and queries do not hit it;
// - live colliders (enabled, on active objects) are tested pairwise (boxes, spheres) with a 0.01 contact
//   margin, skipping pairs on the same Rigidbody, pairs with no Rigidbody and pairs whose layers the layer
//   collision matrix ignores (Physics.IgnoreLayerCollision);
//   a pair with a trigger sends OnTriggerEnter/Stay/Exit(Collider), otherwise (at least one non-kinematic
//   body) the bodies are pushed apart along the separation axis, the approaching velocity is removed (no
//   bounce, no friction) and OnCollisionEnter/Stay/Exit(Collision) are sent. Messages go to the collider's
//   object and, when different, its Rigidbody's object, after the step. As in Unity, a collider that is
//   disabled, deactivated or destroyed while touching gets no Exit message.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class PhysicsWorld
	{
		private const float c_contactMargin = 0.01f;

		private const int c_enter = 0;

		private const int c_stay = 1;

		private const int c_exit = 2;

		private static readonly string[] s_triggerMessages = { "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit" };

		private static readonly string[] s_collisionMessages = { "OnCollisionEnter", "OnCollisionStay", "OnCollisionExit" };

		private sealed class PairState
		{
			public Collider m_a;

			public Collider m_b;

			public bool m_trigger;

			public int m_lastStep;
		}

		private struct ContactEvent
		{
			public Collider m_a;

			public Collider m_b;

			public Rigidbody m_bodyA;

			public Rigidbody m_bodyB;

			public int m_phase;

			public bool m_trigger;

			public Vector3 m_point;

			// Velocity of b minus velocity of a, before resolution.
			public Vector3 m_relative;
		}

		// Every Collider and Rigidbody ever constructed (they register themselves); destroyed ones are dropped
		// each step. Cheaper than walking the scenes with FindObjectsOfType several times per step.
		private static readonly List<Collider> s_allColliders = new List<Collider>();

		private static readonly List<Rigidbody> s_allBodies = new List<Rigidbody>();

		private static readonly List<Rigidbody> s_bodies = new List<Rigidbody>();

		// The live colliders of the current step.
		private static readonly List<Collider> s_colliders = new List<Collider>();

		private static Rigidbody[] s_owners = new Rigidbody[64];

		private static ColliderShape[] s_shapes = new ColliderShape[64];

		private static Vector3[] s_extents = new Vector3[64];

		private static readonly Dictionary<long, PairState> s_pairs = new Dictionary<long, PairState>();

		private static readonly List<int> s_withBody = new List<int>();

		private static readonly List<long> s_ended = new List<long>();

		private static readonly List<ContactEvent> s_events = new List<ContactEvent>();

		private static readonly Dictionary<(Type, string), bool> s_declares = new Dictionary<(Type, string), bool>();

		private static readonly List<Component> s_components = new List<Component>();

		private static int s_step;

		private static long PairKey(Collider a, Collider b)
		{
			int ia = a.GetInstanceID();
			int ib = b.GetInstanceID();
			if (ia > ib)
			{
				int swap = ia;
				ia = ib;
				ib = swap;
			}
			return ((long)ia << 32) | (uint)ib;
		}

		// ---- registry -----------------------------------------------------------------------------------------

		internal static void Register(Collider c)
		{
			s_allColliders.Add(c);
		}

		internal static void Register(Rigidbody rb)
		{
			s_allBodies.Add(rb);
		}

		private static void Prune<T>(List<T> list) where T : Component
		{
			int kept = 0;
			for (int i = 0; i < list.Count; i++)
			{
				T c = list[i];
				if (!c.m_destroyed)
				{
					list[kept++] = c;
				}
			}
			if (kept < list.Count)
			{
				list.RemoveRange(kept, list.Count - kept);
			}
		}

		/// <summary>On an active scene object (not a prefab template) and not destroyed.</summary>
		internal static bool InWorld(Component c)
		{
			if (c.m_destroyed)
			{
				return false;
			}
			GameObject go = c.m_gameObject;
			return !ReferenceEquals(go, null) && !go.m_isPrefab && go.activeInHierarchy;
		}

		/// <summary>The registered colliders, for the queries (callers filter with Collider.IsLive).</summary>
		internal static List<Collider> AllColliders
		{
			get { return s_allColliders; }
		}

		// ---- the step -----------------------------------------------------------------------------------------

		public static void Step(float dt)
		{
			if (dt <= 0f)
			{
				return;
			}
			s_step++;
			Prune(s_allBodies);
			Prune(s_allColliders);
			s_bodies.Clear();
			foreach (Rigidbody rb in s_allBodies)
			{
				if (InWorld(rb))
				{
					s_bodies.Add(rb);
				}
			}
			foreach (Rigidbody rb in s_bodies)
			{
				rb.m_stepOffset = Vector3.zero;
				Integrate(rb, dt);
			}
			GatherShapes();
			UpdateBodiesFromColliders(s_bodies);
			DetectContacts();
			FindEndedPairs();
			Dispatch();
		}

		private static void Integrate(Rigidbody rb, float dt)
		{
			Transform t = rb.transform;
			if (rb.m_hasMoveRotation)
			{
				rb.m_hasMoveRotation = false;
				t.rotation = rb.m_moveRotation;
			}
			if (rb.isKinematic || rb.sleeping)
			{
				rb.ClearForces();
				return;
			}
			float invMass = 1f / rb.mass;
			Vector3 v = rb.velocity;
			Vector3 w = rb.angularVelocity;
			if (rb.useGravity)
			{
				v += Physics.gravity * dt;
			}
			if (rb.m_hasForces)
			{
				v += rb.m_force * (invMass * dt) + rb.m_acceleration * dt + rb.m_impulse * invMass + rb.m_velocityChange;
				Vector3 angularImpulse = rb.m_torque * dt + rb.m_angularImpulse;
				if (angularImpulse.sqrMagnitude > 0f)
				{
					Quaternion rot = t.rotation;
					Vector3 local = Quaternion.Inverse(rot) * angularImpulse;
					Vector3 inertia = rb.m_inertiaPerMass * rb.mass;
					local = new Vector3(local.x / inertia.x, local.y / inertia.y, local.z / inertia.z);
					w += rot * local;
				}
				w += rb.m_angularAcceleration * dt + rb.m_angularVelocityChange;
				rb.ClearForces();
			}
			v *= Mathf.Clamp01(1f - rb.drag * dt);
			w *= Mathf.Clamp01(1f - rb.angularDrag * dt);
			float maxW = rb.maxAngularVelocity;
			if (w.sqrMagnitude > maxW * maxW)
			{
				w = w.normalized * maxW;
			}
			RigidbodyConstraints c = rb.constraints;
			if (c != RigidbodyConstraints.None)
			{
				v = FreezePosition(c, v);
				if ((c & RigidbodyConstraints.FreezeRotationX) != 0)
				{
					w.x = 0f;
				}
				if ((c & RigidbodyConstraints.FreezeRotationY) != 0)
				{
					w.y = 0f;
				}
				if ((c & RigidbodyConstraints.FreezeRotationZ) != 0)
				{
					w.z = 0f;
				}
			}
			rb.SetVelocityInternal(v, w);
			float w2 = w.sqrMagnitude;
			if (w2 > 0f)
			{
				// Turn about the centre of mass.
				float speed = Mathf.Sqrt(w2);
				Quaternion delta = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed);
				Vector3 pos = t.position;
				Vector3 com = rb.worldCenterOfMass;
				t.rotation = delta * t.rotation;
				t.position = com + delta * (pos - com) + v * dt;
			}
			else if (v.sqrMagnitude > 0f)
			{
				t.position += v * dt;
			}
		}

		private static Vector3 FreezePosition(RigidbodyConstraints c, Vector3 v)
		{
			if ((c & RigidbodyConstraints.FreezePositionX) != 0)
			{
				v.x = 0f;
			}
			if ((c & RigidbodyConstraints.FreezePositionY) != 0)
			{
				v.y = 0f;
			}
			if ((c & RigidbodyConstraints.FreezePositionZ) != 0)
			{
				v.z = 0f;
			}
			return v;
		}

		private static void GatherShapes()
		{
			s_colliders.Clear();
			foreach (Collider c in s_allColliders)
			{
				if (c.enabled && InWorld(c))
				{
					s_colliders.Add(c);
				}
			}
			int n = s_colliders.Count;
			if (s_shapes.Length < n)
			{
				int size = Math.Max(n, s_shapes.Length * 2);
				s_shapes = new ColliderShape[size];
				s_owners = new Rigidbody[size];
				s_extents = new Vector3[size];
			}
			for (int i = 0; i < n; i++)
			{
				Collider c = s_colliders[i];
				s_owners[i] = c.attachedRigidbody;
				s_shapes[i] = ColliderShape.Of(c);
				s_extents[i] = s_shapes[i].Extents;
			}
			for (int i = n; i < s_owners.Length && s_owners[i] != null; i++)
			{
				s_owners[i] = null;
			}
		}

		// Centre of mass and inertia from the attached non-trigger colliders, then the ground.
		private static void UpdateBodiesFromColliders(List<Rigidbody> bodies)
		{
			foreach (Rigidbody rb in bodies)
			{
				rb.m_shapeCount = 0;
				rb.m_shapeSum = Vector3.zero;
				rb.m_lowest = float.PositiveInfinity;
			}
			int n = s_colliders.Count;
			for (int i = 0; i < n; i++)
			{
				Rigidbody rb = s_owners[i];
				if (ReferenceEquals(rb, null) || s_colliders[i].isTrigger)
				{
					continue;
				}
				ColliderShape s = s_shapes[i];
				Transform t = rb.transform;
				Quaternion rot = t.rotation;
				Vector3 localCentre = Quaternion.Inverse(rot) * (s.m_center - t.position);
				Vector3 half = new Vector3(s.ProjectRadius(rot * Vector3.right), s.ProjectRadius(rot * Vector3.up), s.ProjectRadius(rot * Vector3.forward));
				if (rb.m_shapeCount == 0)
				{
					rb.m_shapeMin = localCentre - half;
					rb.m_shapeMax = localCentre + half;
				}
				else
				{
					rb.m_shapeMin = Vector3.Min(rb.m_shapeMin, localCentre - half);
					rb.m_shapeMax = Vector3.Max(rb.m_shapeMax, localCentre + half);
				}
				rb.m_shapeSum += localCentre;
				rb.m_shapeCount++;
				rb.m_lowest = Mathf.Min(rb.m_lowest, s.m_center.y - s_extents[i].y);
			}
			foreach (Rigidbody rb in bodies)
			{
				float lowest = rb.m_lowest;
				if (rb.m_shapeCount > 0)
				{
					rb.m_autoCenterOfMass = rb.m_shapeSum / rb.m_shapeCount;
					Vector3 size = rb.m_shapeMax - rb.m_shapeMin;
					float x2 = size.x * size.x;
					float y2 = size.y * size.y;
					float z2 = size.z * size.z;
					rb.m_inertiaPerMass = new Vector3(
						Mathf.Max((y2 + z2) / 12f, 1e-4f),
						Mathf.Max((x2 + z2) / 12f, 1e-4f),
						Mathf.Max((x2 + y2) / 12f, 1e-4f));
				}
				else
				{
					lowest = rb.transform.position.y;
				}
				if (!rb.isKinematic && !rb.sleeping && lowest < 0f)
				{
					MoveBody(rb, new Vector3(0f, -lowest, 0f));
					Vector3 v = rb.velocity;
					if (v.y < 0f)
					{
						v.y = 0f;
						rb.SetVelocityInternal(v, rb.angularVelocity);
					}
				}
			}
		}

		private static void MoveBody(Rigidbody rb, Vector3 delta)
		{
			rb.m_stepOffset += delta;
			rb.transform.position += delta;
		}

		private static ColliderShape ShapeAt(int i)
		{
			ColliderShape s = s_shapes[i];
			Rigidbody owner = s_owners[i];
			if (!ReferenceEquals(owner, null))
			{
				s.Offset(owner.m_stepOffset);
			}
			return s;
		}

		private static bool IsDynamic(Rigidbody rb)
		{
			return !ReferenceEquals(rb, null) && !rb.isKinematic;
		}

		private static void DetectContacts()
		{
			s_events.Clear();
			int n = s_colliders.Count;
			s_withBody.Clear();
			for (int i = 0; i < n; i++)
			{
				if (!ReferenceEquals(s_owners[i], null))
				{
					s_withBody.Add(i);
				}
			}
			// Every pair has at least one body: pair each collider on a body with every other collider once.
			foreach (int i in s_withBody)
			{
				Collider ci = s_colliders[i];
				Rigidbody oi = s_owners[i];
				Vector3 ei = s_extents[i];
				for (int j = 0; j < n; j++)
				{
					Rigidbody oj = s_owners[j];
					if (j == i || ReferenceEquals(oi, oj) || (j < i && !ReferenceEquals(oj, null)))
					{
						continue;
					}
					Collider cj = s_colliders[j];
					if (Physics.GetIgnoreLayerCollision(ci.m_gameObject.layer, cj.m_gameObject.layer))
					{
						continue;
					}
					bool trigger = ci.isTrigger || cj.isTrigger;
					if (!trigger && !IsDynamic(oi) && !IsDynamic(oj))
					{
						continue;
					}
					// Broad phase on the world boxes (bodies may have moved during this step).
					Vector3 pi = s_shapes[i].m_center + oi.m_stepOffset;
					Vector3 pj = s_shapes[j].m_center;
					if (!ReferenceEquals(oj, null))
					{
						pj += oj.m_stepOffset;
					}
					Vector3 ej = s_extents[j];
					if (Mathf.Abs(pi.x - pj.x) > ei.x + ej.x + c_contactMargin
						|| Mathf.Abs(pi.y - pj.y) > ei.y + ej.y + c_contactMargin
						|| Mathf.Abs(pi.z - pj.z) > ei.z + ej.z + c_contactMargin)
					{
						continue;
					}
					// Order each pair by instance id so that every step sees it the same way round.
					bool swap = ci.GetInstanceID() > cj.GetInstanceID();
					int ia = swap ? j : i;
					int ib = swap ? i : j;
					ColliderShape sa = ShapeAt(ia);
					ColliderShape sb = ShapeAt(ib);
					if (!ColliderShape.Overlap(ref sa, ref sb, trigger ? 0f : c_contactMargin, out Vector3 normal, out float depth))
					{
						continue;
					}
					Contact(s_colliders[ia], s_colliders[ib], s_owners[ia], s_owners[ib], ref sa, ref sb, trigger, normal, depth);
				}
			}
		}

		private static void Contact(Collider a, Collider b, Rigidbody ra, Rigidbody rb, ref ColliderShape sa, ref ColliderShape sb, bool trigger, Vector3 normal, float depth)
		{
			long key = PairKey(a, b);
			int phase = c_stay;
			if (!s_pairs.TryGetValue(key, out PairState state))
			{
				state = new PairState { m_a = a, m_b = b, m_trigger = trigger };
				s_pairs[key] = state;
				phase = c_enter;
			}
			else if (state.m_trigger != trigger)
			{
				// The pair changed between trigger and solid: end the old kind, begin the new.
				s_events.Add(new ContactEvent { m_a = a, m_b = b, m_bodyA = ra, m_bodyB = rb, m_phase = c_exit, m_trigger = state.m_trigger });
				state.m_trigger = trigger;
				phase = c_enter;
			}
			state.m_lastStep = s_step;
			ContactEvent e = new ContactEvent
			{
				m_a = a,
				m_b = b,
				m_bodyA = ra,
				m_bodyB = rb,
				m_phase = phase,
				m_trigger = trigger
			};
			if (!trigger)
			{
				Vector3 va = ReferenceEquals(ra, null) ? Vector3.zero : ra.velocity;
				Vector3 vb = ReferenceEquals(rb, null) ? Vector3.zero : rb.velocity;
				e.m_point = (sa.ClosestPoint(sb.m_center) + sb.ClosestPoint(sa.m_center)) * 0.5f;
				e.m_relative = vb - va;
				Resolve(ra, rb, normal, depth, va, vb);
			}
			s_events.Add(e);
		}

		// Pushes the dynamic bodies apart along normal (a -> b) and removes their approaching velocity.
		private static void Resolve(Rigidbody ra, Rigidbody rb, Vector3 normal, float depth, Vector3 va, Vector3 vb)
		{
			float invA = IsDynamic(ra) ? 1f / ra.mass : 0f;
			float invB = IsDynamic(rb) ? 1f / rb.mass : 0f;
			float invSum = invA + invB;
			if (invSum <= 0f)
			{
				return;
			}
			if (depth > 0f)
			{
				if (invA > 0f)
				{
					MoveBody(ra, FreezePosition(ra.constraints, normal * (-depth * invA / invSum)));
				}
				if (invB > 0f)
				{
					MoveBody(rb, FreezePosition(rb.constraints, normal * (depth * invB / invSum)));
				}
			}
			float approach = Vector3.Dot(va - vb, normal);
			if (approach <= 0f)
			{
				return;
			}
			float impulse = approach / invSum;
			if (invA > 0f)
			{
				ra.SetVelocityInternal(va - FreezePosition(ra.constraints, normal * (impulse * invA)), ra.angularVelocity);
				ra.WakeUp();
			}
			if (invB > 0f)
			{
				rb.SetVelocityInternal(vb + FreezePosition(rb.constraints, normal * (impulse * invB)), rb.angularVelocity);
				rb.WakeUp();
			}
		}

		private static void FindEndedPairs()
		{
			s_ended.Clear();
			foreach (KeyValuePair<long, PairState> entry in s_pairs)
			{
				if (entry.Value.m_lastStep != s_step)
				{
					s_ended.Add(entry.Key);
				}
			}
			foreach (long key in s_ended)
			{
				PairState state = s_pairs[key];
				s_pairs.Remove(key);
				// Unity sends no Exit when a collider was disabled, deactivated or destroyed while touching.
				if (!state.m_a.IsLive() || !state.m_b.IsLive())
				{
					continue;
				}
				Rigidbody ra = state.m_a.attachedRigidbody;
				Rigidbody rb = state.m_b.attachedRigidbody;
				Vector3 va = ReferenceEquals(ra, null) ? Vector3.zero : ra.velocity;
				Vector3 vb = ReferenceEquals(rb, null) ? Vector3.zero : rb.velocity;
				s_events.Add(new ContactEvent
				{
					m_a = state.m_a,
					m_b = state.m_b,
					m_bodyA = ra,
					m_bodyB = rb,
					m_phase = c_exit,
					m_trigger = state.m_trigger,
					m_relative = vb - va
				});
			}
		}

		// ---- messages -----------------------------------------------------------------------------------------

		private static void Dispatch()
		{
			if (s_events.Count == 0)
			{
				return;
			}
			ContactEvent[] events = s_events.ToArray();
			s_events.Clear();
			foreach (ContactEvent e in events)
			{
				string message = e.m_trigger ? s_triggerMessages[e.m_phase] : s_collisionMessages[e.m_phase];
				Send(e.m_a, e.m_bodyA, e.m_b, e.m_bodyB, message, e, e.m_relative);
				Send(e.m_b, e.m_bodyB, e.m_a, e.m_bodyA, message, e, -e.m_relative);
			}
		}

		private static void Send(Collider self, Rigidbody selfBody, Collider other, Rigidbody otherBody, string message, ContactEvent e, Vector3 relative)
		{
			if (self == null)
			{
				return;
			}
			GameObject first = self.gameObject;
			GameObject second = selfBody != null && selfBody.gameObject != first ? selfBody.gameObject : null;
			bool toFirst = Declares(first, message);
			bool toSecond = Declares(second, message);
			if (!toFirst && !toSecond)
			{
				return;
			}
			object arg;
			if (e.m_trigger)
			{
				arg = other;
			}
			else
			{
				ContactPoint[] contacts = e.m_phase == c_exit
					? Array.Empty<ContactPoint>()
					: new[] { new ContactPoint(e.m_point) };
				arg = new Collision(other, otherBody, contacts, relative);
			}
			if (toFirst)
			{
				first.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			}
			if (toSecond && second != null)
			{
				second.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			}
		}

		// Whether a component on the active object declares the message (Unity calls it even when disabled).
		private static bool Declares(GameObject go, string message)
		{
			if (go == null || !go.activeInHierarchy)
			{
				return false;
			}
			go.GetComponents(s_components);
			bool found = false;
			foreach (Component c in s_components)
			{
				if (c != null && !(c is Transform) && DeclaresMethod(c.GetType(), message))
				{
					found = true;
					break;
				}
			}
			s_components.Clear();
			return found;
		}

		private static bool DeclaresMethod(Type type, string message)
		{
			if (s_declares.TryGetValue((type, message), out bool found))
			{
				return found;
			}
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(Component) && !found; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(flags))
				{
					if (m.Name == message && m.GetParameters().Length <= 1)
					{
						found = true;
						break;
					}
				}
			}
			s_declares[(type, message)] = found;
			return found;
		}
	}
}
