// Stand-in for UnityEngine.Collision, ContactPoint and QueryTriggerInteraction (Unity engine):
// plain data filled by the stand-in physics (PhysicsWorld.cs, Physics.cs).
using System;

namespace UnityEngine
{
	public enum QueryTriggerInteraction
	{
		UseGlobal = 0,
		Collide = 2
	}

	public struct ContactPoint
	{
		private Vector3 m_point;

		internal ContactPoint(Vector3 point)
		{
			m_point = point;
		}

		public Vector3 point
		{
			get { return m_point; }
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
}
