// Stand-in for UnityEngine.Rigidbody, ForceMode and RigidbodyConstraints (Unity engine): a plain rigid body.
// Forces and impulses accumulate until the next Physics.Simulate step, which integrates velocity, angular
// velocity (rad/s), drag and constraints and writes the result to the transform (see PhysicsWorld.cs).
using System;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezeRotation = 112
	}

	public class Rigidbody : Component
	{
		private const float c_minMass = 1e-7f;

		private Vector3 m_velocity;

		private Vector3 m_angularVelocity;

		private float m_mass = 1f;

		private float m_drag;

		private float m_angularDrag = 0.05f;

		private bool m_useGravity = true;

		private bool m_isKinematic;

		private RigidbodyConstraints m_constraints;

		private Vector3 m_centerOfMass;

		private bool m_centerOfMassSet;

		private float m_maxAngularVelocity = 7f;

		private bool m_sleeping;

		// Filled by the simulation from the attached colliders (rotation-local, unscaled offsets).
		internal Vector3 m_autoCenterOfMass;

		// Diagonal inertia per unit mass in the body's rotation frame (unit cube until colliders are seen).
		internal Vector3 m_inertiaPerMass = new Vector3(1f / 6f, 1f / 6f, 1f / 6f);

		// Accumulated since the last step, in world space.
		internal Vector3 m_force;

		internal Vector3 m_acceleration;

		internal Vector3 m_impulse;

		internal Vector3 m_velocityChange;

		internal Vector3 m_torque;

		internal Vector3 m_angularAcceleration;

		internal Vector3 m_angularImpulse;

		internal Vector3 m_angularVelocityChange;

		internal bool m_hasForces;

		internal bool m_hasMoveRotation;

		internal Quaternion m_moveRotation = Quaternion.identity;

		// Per-step sums over the attached colliders (PhysicsWorld.UpdateBodiesFromColliders).
		internal int m_shapeCount;

		internal Vector3 m_shapeSum;

		internal Vector3 m_shapeMin;

		internal Vector3 m_shapeMax;

		internal float m_lowest;

		// Displacement given by the ground and contact resolution during the current step.
		internal Vector3 m_stepOffset;

		public Rigidbody()
		{
			PhysicsWorld.Register(this);
		}

		public Vector3 velocity
		{
			get { return m_velocity; }
			set
			{
				m_velocity = value;
				m_sleeping = false;
			}
		}

		public Vector3 angularVelocity
		{
			get { return m_angularVelocity; }
			set
			{
				m_angularVelocity = value;
				m_sleeping = false;
			}
		}

		public float mass
		{
			get { return m_mass; }
			set { m_mass = Mathf.Max(value, c_minMass); }
		}

		public float drag
		{
			get { return m_drag; }
			set { m_drag = Mathf.Max(value, 0f); }
		}

		public float angularDrag
		{
			get { return m_angularDrag; }
			set { m_angularDrag = Mathf.Max(value, 0f); }
		}

		public bool useGravity
		{
			get { return m_useGravity; }
			set { m_useGravity = value; }
		}

		public bool isKinematic
		{
			get { return m_isKinematic; }
			set { m_isKinematic = value; }
		}

		public RigidbodyConstraints constraints
		{
			get { return m_constraints; }
			set { m_constraints = value; }
		}

		public float maxAngularVelocity
		{
			get { return m_maxAngularVelocity; }
			set { m_maxAngularVelocity = Mathf.Max(value, 0f); }
		}

		/// <summary>Local offset (rotation frame, unscaled); computed from the colliders until set.</summary>
		public Vector3 centerOfMass
		{
			get { return m_centerOfMassSet ? m_centerOfMass : m_autoCenterOfMass; }
			set
			{
				m_centerOfMass = value;
				m_centerOfMassSet = true;
			}
		}

		public Vector3 worldCenterOfMass
		{
			get
			{
				Transform t = transform;
				return t.position + t.rotation * centerOfMass;
			}
		}

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force:
					m_force += force;
					break;
				case ForceMode.Acceleration:
					m_acceleration += force;
					break;
				case ForceMode.Impulse:
					m_impulse += force;
					break;
				default:
					m_velocityChange += force;
					break;
			}
			m_hasForces = true;
			m_sleeping = false;
		}

		/// <summary>The force acts on the centre of mass plus the torque (position - centre of mass) x force.</summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			AddForce(force, mode);
			Vector3 torque = Vector3.Cross(position - worldCenterOfMass, force);
			switch (mode)
			{
				case ForceMode.Force:
					m_torque += torque;
					break;
				case ForceMode.Acceleration:
					m_torque += torque * m_mass;
					break;
				case ForceMode.Impulse:
					m_angularImpulse += torque;
					break;
				default:
					m_angularImpulse += torque * m_mass;
					break;
			}
		}

		/// <summary>Pushes the centre of mass away from the explosion (moved down by upwardsModifier); the force
		/// falls off linearly to zero at explosionRadius, and a radius of 0 means no falloff.</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			Vector3 centre = worldCenterOfMass;
			Vector3 origin = explosionPosition - new Vector3(0f, upwardsModifier, 0f);
			Vector3 away = centre - origin;
			float distance = away.magnitude;
			float scale = 1f;
			if (explosionRadius > 0f)
			{
				if (distance > explosionRadius)
				{
					return;
				}
				scale = 1f - distance / explosionRadius;
			}
			Vector3 direction = distance > 1e-6f ? away / distance : Vector3.up;
			AddForce(direction * (explosionForce * scale), mode);
		}

		/// <summary>Turns the body to the rotation at the next physics step.</summary>
		public void MoveRotation(Quaternion rot)
		{
			m_moveRotation = rot;
			m_hasMoveRotation = true;
			m_sleeping = false;
		}

		public void WakeUp()
		{
			m_sleeping = false;
		}

		internal bool sleeping
		{
			get { return m_sleeping; }
		}

		internal void ClearForces()
		{
			if (!m_hasForces)
			{
				return;
			}
			m_force = Vector3.zero;
			m_acceleration = Vector3.zero;
			m_impulse = Vector3.zero;
			m_velocityChange = Vector3.zero;
			m_torque = Vector3.zero;
			m_angularAcceleration = Vector3.zero;
			m_angularImpulse = Vector3.zero;
			m_angularVelocityChange = Vector3.zero;
			m_hasForces = false;
		}

		internal void SetVelocityInternal(Vector3 v, Vector3 w)
		{
			m_velocity = v;
			m_angularVelocity = w;
		}
	}
}
