// Stand-in helper for the Unity physics engine (internal to the stand-in): a collider's world-space shape, an
// oriented box or a sphere, with the plain geometry the stand-in physics needs (bounds, closest point,
// overlap with its separation axis).
namespace UnityEngine
{
	internal struct ColliderShape
	{
		public bool m_isSphere;

		public Vector3 m_center;

		public Vector3 m_axisX;

		public Vector3 m_axisY;

		public Vector3 m_axisZ;

		// Box half extents along the axes.
		public Vector3 m_half;

		// Sphere radius.
		public float m_radius;

		public static ColliderShape Of(Collider c)
		{
			ColliderShape s = new ColliderShape();
			Transform t = c.transform;
			c.GetLocalShape(out bool sphere, out Vector3 center, out Vector3 size);
			Quaternion r = t.rotation;
			Vector3 scale = t.lossyScale;
			s.m_center = t.TransformPoint(center);
			s.m_axisX = r * Vector3.right;
			s.m_axisY = r * Vector3.up;
			s.m_axisZ = r * Vector3.forward;
			if (sphere)
			{
				s.m_isSphere = true;
				float maxScale = Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
				s.m_radius = Mathf.Abs(size.x) * maxScale;
				s.m_half = new Vector3(s.m_radius, s.m_radius, s.m_radius);
			}
			else
			{
				s.m_half = new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), Mathf.Abs(size.z * scale.z)) * 0.5f;
			}
			return s;
		}

		/// <summary>Half size of the world axis-aligned box around the shape.</summary>
		public Vector3 Extents
		{
			get
			{
				if (m_isSphere)
				{
					return new Vector3(m_radius, m_radius, m_radius);
				}
				return new Vector3(
					Mathf.Abs(m_axisX.x) * m_half.x + Mathf.Abs(m_axisY.x) * m_half.y + Mathf.Abs(m_axisZ.x) * m_half.z,
					Mathf.Abs(m_axisX.y) * m_half.x + Mathf.Abs(m_axisY.y) * m_half.y + Mathf.Abs(m_axisZ.y) * m_half.z,
					Mathf.Abs(m_axisX.z) * m_half.x + Mathf.Abs(m_axisY.z) * m_half.y + Mathf.Abs(m_axisZ.z) * m_half.z);
			}
		}

		public Bounds ToBounds()
		{
			return new Bounds(m_center, Extents * 2f);
		}

		/// <summary>Radius of the shape projected on a unit axis.</summary>
		public float ProjectRadius(Vector3 axis)
		{
			if (m_isSphere)
			{
				return m_radius;
			}
			return Mathf.Abs(Vector3.Dot(m_axisX, axis)) * m_half.x
				+ Mathf.Abs(Vector3.Dot(m_axisY, axis)) * m_half.y
				+ Mathf.Abs(Vector3.Dot(m_axisZ, axis)) * m_half.z;
		}

		public Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 d = p - m_center;
			if (m_isSphere)
			{
				float dist = d.magnitude;
				return dist <= m_radius ? p : m_center + d * (m_radius / dist);
			}
			float lx = Mathf.Clamp(Vector3.Dot(d, m_axisX), -m_half.x, m_half.x);
			float ly = Mathf.Clamp(Vector3.Dot(d, m_axisY), -m_half.y, m_half.y);
			float lz = Mathf.Clamp(Vector3.Dot(d, m_axisZ), -m_half.z, m_half.z);
			return m_center + m_axisX * lx + m_axisY * ly + m_axisZ * lz;
		}

		public bool OverlapsSphere(Vector3 centre, float radius)
		{
			return (ClosestPoint(centre) - centre).sqrMagnitude <= radius * radius;
		}

		/// <summary>Whether the shapes overlap or lie within margin of each other; normal is the separation axis
		/// pointing from this shape to the other, depth the penetration along it (negative when only near).</summary>
		public static bool Overlap(ref ColliderShape a, ref ColliderShape b, float margin, out Vector3 normal, out float depth)
		{
			if (a.m_isSphere && b.m_isSphere)
			{
				return SphereSphere(ref a, ref b, margin, out normal, out depth);
			}
			if (!a.m_isSphere && b.m_isSphere)
			{
				return BoxSphere(ref a, ref b, margin, out normal, out depth);
			}
			if (a.m_isSphere)
			{
				bool hit = BoxSphere(ref b, ref a, margin, out normal, out depth);
				normal = -normal;
				return hit;
			}
			return BoxBox(ref a, ref b, margin, out normal, out depth);
		}

		private static bool SphereSphere(ref ColliderShape a, ref ColliderShape b, float margin, out Vector3 normal, out float depth)
		{
			Vector3 d = b.m_center - a.m_center;
			float dist = d.magnitude;
			depth = a.m_radius + b.m_radius - dist;
			normal = dist > 1e-6f ? d / dist : Vector3.up;
			return depth >= -margin;
		}

		private static bool BoxSphere(ref ColliderShape box, ref ColliderShape sphere, float margin, out Vector3 normal, out float depth)
		{
			Vector3 q = box.ClosestPoint(sphere.m_center);
			Vector3 diff = sphere.m_center - q;
			float dist = diff.magnitude;
			if (dist > 1e-6f)
			{
				normal = diff / dist;
				depth = sphere.m_radius - dist;
				return depth >= -margin;
			}
			// The sphere's centre is inside the box: leave through the nearest face.
			Vector3 d = sphere.m_center - box.m_center;
			float lx = Vector3.Dot(d, box.m_axisX);
			float ly = Vector3.Dot(d, box.m_axisY);
			float lz = Vector3.Dot(d, box.m_axisZ);
			float px = box.m_half.x - Mathf.Abs(lx);
			float py = box.m_half.y - Mathf.Abs(ly);
			float pz = box.m_half.z - Mathf.Abs(lz);
			if (px <= py && px <= pz)
			{
				normal = box.m_axisX * (lx < 0f ? -1f : 1f);
				depth = px + sphere.m_radius;
			}
			else if (py <= pz)
			{
				normal = box.m_axisY * (ly < 0f ? -1f : 1f);
				depth = py + sphere.m_radius;
			}
			else
			{
				normal = box.m_axisZ * (lz < 0f ? -1f : 1f);
				depth = pz + sphere.m_radius;
			}
			return true;
		}

		private static Vector3 Axis(ref ColliderShape s, int i)
		{
			return i == 0 ? s.m_axisX : (i == 1 ? s.m_axisY : s.m_axisZ);
		}

		// Separating axis test over the 3 + 3 face axes and the 9 edge cross products.
		private static bool BoxBox(ref ColliderShape a, ref ColliderShape b, float margin, out Vector3 normal, out float depth)
		{
			Vector3 d = b.m_center - a.m_center;
			normal = Vector3.up;
			depth = float.MaxValue;
			float best = float.MaxValue;
			for (int i = 0; i < 15; i++)
			{
				Vector3 axis;
				if (i < 3)
				{
					axis = Axis(ref a, i);
				}
				else if (i < 6)
				{
					axis = Axis(ref b, i - 3);
				}
				else
				{
					axis = Vector3.Cross(Axis(ref a, (i - 6) / 3), Axis(ref b, (i - 6) % 3));
					float len2 = axis.sqrMagnitude;
					if (len2 < 1e-6f)
					{
						continue;
					}
					axis /= Mathf.Sqrt(len2);
				}
				float dist = Vector3.Dot(d, axis);
				float overlap = a.ProjectRadius(axis) + b.ProjectRadius(axis) - Mathf.Abs(dist);
				if (overlap < -margin)
				{
					return false;
				}
				// Face axes are preferred over edge axes of nearly the same depth (steadier contacts).
				float score = i < 6 ? overlap : overlap * 1.05f + 1e-4f;
				if (score < best)
				{
					best = score;
					depth = overlap;
					normal = dist < 0f ? -axis : axis;
				}
			}
			return true;
		}

		public void Offset(Vector3 delta)
		{
			m_center += delta;
		}
	}
}
