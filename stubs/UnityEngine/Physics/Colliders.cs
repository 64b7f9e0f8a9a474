// Stand-in for UnityEngine.Collider, BoxCollider and SphereCollider (Unity engine): plain shapes for the
// stand-in physics. A box is oriented by the transform's rotation and scaled by its lossy scale; a sphere
// takes the largest scale axis; a bare Collider (no shape information) is a unit box at the transform.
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
		private float m_radius = 0.5f;

		public float radius
		{
			get { return m_radius; }
			set { m_radius = value; }
		}

		internal override void GetLocalShape(out bool sphere, out Vector3 center, out Vector3 size)
		{
			sphere = true;
			center = Vector3.zero;
			size = new Vector3(m_radius, m_radius, m_radius);
		}
	}
}
