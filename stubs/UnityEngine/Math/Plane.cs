// Stand-in for UnityEngine.Plane (Unity engine): plane as unit normal and distance (dot(n, p) + d == 0),
// and Raycast.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Plane
	{
		private Vector3 m_Normal;

		private float m_Distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			m_Normal = inNormal.normalized;
			m_Distance = -Vector3.Dot(m_Normal, inPoint);
		}

		// enter is the distance along the ray to the plane; false when the ray is parallel or points away
		// (then enter is 0 when parallel, negative when the plane is behind).
		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, m_Normal);
			float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
			if (Mathf.Approximately(vdot, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}

		public override string ToString()
		{
			return "(normal:" + m_Normal.ToString() + ", distance:" + m_Distance.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) + ")";
		}
	}
}
