// Stand-in for UnityEngine.Collision, ContactPoint, RaycastHit and QueryTriggerInteraction (Unity engine):
// plain data filled by the stand-in physics (PhysicsWorld.cs, Physics.cs).
using System;

namespace UnityEngine
{
	public enum QueryTriggerInteraction
	{
		UseGlobal = 0,
		Ignore = 1,
		Collide = 2
	}

	public struct ContactPoint
	{
		private Vector3 m_point;

		private Vector3 m_normal;

		private Collider m_thisCollider;

		private Collider m_otherCollider;

		private float m_separation;

		internal ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider, float separation)
		{
			m_point = point;
			m_normal = normal;
			m_thisCollider = thisCollider;
			m_otherCollider = otherCollider;
			m_separation = separation;
		}

		public Vector3 point
		{
			get { return m_point; }
		}

		/// <summary>Points from the other collider towards this one.</summary>
		public Vector3 normal
		{
			get { return m_normal; }
		}

		public Collider thisCollider
		{
			get { return m_thisCollider; }
		}

		public Collider otherCollider
		{
			get { return m_otherCollider; }
		}

		public float separation
		{
			get { return m_separation; }
		}
	}

	/// <summary>What a receiver learns about the object it collided with.</summary>
	public class Collision
	{
		private readonly Collider m_collider;

		private readonly Rigidbody m_rigidbody;

		private readonly ContactPoint[] m_contacts;

		private readonly Vector3 m_relativeVelocity;

		internal Collision(Collider other, Rigidbody otherBody, ContactPoint[] contacts, Vector3 relativeVelocity)
		{
			m_collider = other;
			m_rigidbody = otherBody;
			m_contacts = contacts ?? Array.Empty<ContactPoint>();
			m_relativeVelocity = relativeVelocity;
		}

		/// <summary>The other collider.</summary>
		public Collider collider
		{
			get { return m_collider; }
		}

		/// <summary>The other collider's Rigidbody, null for a static collider.</summary>
		public Rigidbody rigidbody
		{
			get { return m_rigidbody; }
		}

		/// <summary>The other object: its Rigidbody's object when it has one, else the collider's.</summary>
		public GameObject gameObject
		{
			get
			{
				if (m_rigidbody != null)
				{
					return m_rigidbody.gameObject;
				}
				return m_collider != null ? m_collider.gameObject : null;
			}
		}

		public Transform transform
		{
			get
			{
				GameObject go = gameObject;
				return go != null ? go.transform : null;
			}
		}

		public ContactPoint[] contacts
		{
			get { return m_contacts; }
		}

		/// <summary>The other body's velocity minus this body's velocity, before the contact was resolved.</summary>
		public Vector3 relativeVelocity
		{
			get { return m_relativeVelocity; }
		}
	}

	public struct RaycastHit
	{
		private Vector3 m_point;

		private Vector3 m_normal;

		private float m_distance;

		private Collider m_collider;

		internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
		{
			m_collider = collider;
			m_point = point;
			m_normal = normal;
			m_distance = distance;
		}

		public Vector3 point
		{
			get { return m_point; }
			set { m_point = value; }
		}

		public Vector3 normal
		{
			get { return m_normal; }
			set { m_normal = value; }
		}

		public float distance
		{
			get { return m_distance; }
			set { m_distance = value; }
		}

		public Collider collider
		{
			get { return m_collider; }
		}

		public Rigidbody rigidbody
		{
			get { return m_collider != null ? m_collider.attachedRigidbody : null; }
		}

		/// <summary>The hit Rigidbody's transform, else the collider's.</summary>
		public Transform transform
		{
			get
			{
				Rigidbody rb = rigidbody;
				if (rb != null)
				{
					return rb.transform;
				}
				return m_collider != null ? m_collider.transform : null;
			}
		}
	}
}
