// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider and CapsuleCollider (Unity engine): plain
// shapes for the stand-in physics. A box is oriented by the transform's rotation and scaled by its lossy
// scale; a sphere takes the largest scale axis; a capsule is treated as the box around it; a bare Collider
// (no shape information) is a unit box at the transform.
namespace UnityEngine
{
	public class Collider : Component
	{
		private bool m_enabled = true;

		private bool m_isTrigger;

		public Collider()
		{
			PhysicsWorld.Register(this);
		}

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		public bool isTrigger
		{
			get { return m_isTrigger; }
			set { m_isTrigger = value; }
		}

		/// <summary>The Rigidbody on this object or the nearest parent, as Unity attaches it.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null)
					{
						return rb;
					}
				}
				return null;
			}
		}

		/// <summary>World-space axis-aligned box around the collider.</summary>
		public Bounds bounds
		{
			get { return ColliderShape.Of(this).ToBounds(); }
		}

		/// <summary>The point on the collider nearest to position (position itself when inside).</summary>
		public Vector3 ClosestPoint(Vector3 position)
		{
			return ColliderShape.Of(this).ClosestPoint(position);
		}

		/// <summary>Local shape: a box (center, size) or, when sphere is true, a sphere (center, size.x = radius).</summary>
		internal virtual void GetLocalShape(out bool sphere, out Vector3 center, out Vector3 size)
		{
			sphere = false;
			center = Vector3.zero;
			size = Vector3.one;
		}

		internal bool IsLive()
		{
			return m_enabled && PhysicsWorld.InWorld(this);
		}
	}

	public class BoxCollider : Collider
	{
		private Vector3 m_center;

		private Vector3 m_size = Vector3.one;

		public Vector3 center
		{
			get { return m_center; }
			set { m_center = value; }
		}

		public Vector3 size
		{
			get { return m_size; }
			set { m_size = value; }
		}

		internal override void GetLocalShape(out bool sphere, out Vector3 center, out Vector3 size)
		{
			sphere = false;
			center = m_center;
			size = m_size;
		}
	}

	public class SphereCollider : Collider
	{
		private Vector3 m_center;

		private float m_radius = 0.5f;

		public Vector3 center
		{
			get { return m_center; }
			set { m_center = value; }
		}

		public float radius
		{
			get { return m_radius; }
			set { m_radius = value; }
		}

		internal override void GetLocalShape(out bool sphere, out Vector3 center, out Vector3 size)
		{
			sphere = true;
			center = m_center;
			size = new Vector3(m_radius, m_radius, m_radius);
		}
	}

	public class CapsuleCollider : Collider
	{
		private Vector3 m_center;

		private float m_radius = 0.5f;

		private float m_height = 2f;

		private int m_direction = 1;

		public Vector3 center
		{
			get { return m_center; }
			set { m_center = value; }
		}

		public float radius
		{
			get { return m_radius; }
			set { m_radius = value; }
		}

		public float height
		{
			get { return m_height; }
			set { m_height = value; }
		}

		/// <summary>0 = X, 1 = Y, 2 = Z.</summary>
		public int direction
		{
			get { return m_direction; }
			set { m_direction = value; }
		}

		internal override void GetLocalShape(out bool sphere, out Vector3 center, out Vector3 size)
		{
			sphere = false;
			center = m_center;
			float width = 2f * m_radius;
			float length = Mathf.Max(m_height, width);
			size = new Vector3(width, width, width);
			size[Mathf.Clamp(m_direction, 0, 2)] = length;
		}
	}
}
