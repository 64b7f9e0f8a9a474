// Stand-in for UnityEngine.Camera (Unity engine): nothing is drawn; the projection maths (perspective from the
// vertical fieldOfView) is real, taken from the camera's transform and the stand-in Screen size.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private float m_fieldOfView = 60f;

		private float m_nearClipPlane = 0.3f;

		private float m_aspect = -1f;

		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in EnabledCameras())
				{
					if (c.gameObject.CompareTag("MainCamera"))
					{
						return c;
					}
					if (first == null)
					{
						first = c;
					}
				}
				return first;
			}
		}

		private static List<Camera> EnabledCameras()
		{
			List<Camera> list = new List<Camera>();
			foreach (Camera c in FindObjectsOfType<Camera>())
			{
				if (c != null && c.isActiveAndEnabled)
				{
					list.Add(c);
				}
			}
			return list;
		}

		public float fieldOfView
		{
			get { return m_fieldOfView; }
			set { m_fieldOfView = Mathf.Clamp(value, 0.00001f, 179f); }
		}

		/// <summary>Screen.width / Screen.height unless set.</summary>
		public float aspect
		{
			get
			{
				if (m_aspect > 0f)
				{
					return m_aspect;
				}
				return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;
			}
			set { m_aspect = value; }
		}

		public int pixelWidth
		{
			get { return Screen.width; }
		}

		public int pixelHeight
		{
			get { return Screen.height; }
		}

		// Camera space is right handed: x right, y up, looking down -z (as Unity's).
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Vector3 r = transform.right;
				Vector3 u = transform.up;
				Vector3 f = transform.forward;
				Vector3 p = transform.position;
				Matrix4x4 m = Matrix4x4.identity;
				m.m00 = r.x; m.m01 = r.y; m.m02 = r.z; m.m03 = -Vector3.Dot(r, p);
				m.m10 = u.x; m.m11 = u.y; m.m12 = u.z; m.m13 = -Vector3.Dot(u, p);
				m.m20 = -f.x; m.m21 = -f.y; m.m22 = -f.z; m.m23 = Vector3.Dot(f, p);
				m.m30 = 0f; m.m31 = 0f; m.m32 = 0f; m.m33 = 1f;
				return m;
			}
		}

		private float HalfHeightAt(float distance)
		{
			return Mathf.Tan(m_fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 d = position - transform.position;
			float x = Vector3.Dot(d, transform.right);
			float y = Vector3.Dot(d, transform.up);
			float z = Vector3.Dot(d, transform.forward);
			float halfH = HalfHeightAt(z);
			float halfW = halfH * aspect;
			if (Mathf.Abs(halfH) < 1e-12f || Mathf.Abs(halfW) < 1e-12f)
			{
				return new Vector3(0.5f, 0.5f, z);
			}
			return new Vector3(0.5f + 0.5f * x / halfW, 0.5f + 0.5f * y / halfH, z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			float w = Mathf.Max(1, pixelWidth);
			float h = Mathf.Max(1, pixelHeight);
			return new Vector3(position.x / w, position.y / h, position.z);
		}

		/// <summary>A ray from the near clip plane through the viewport point.</summary>
		public Ray ViewportPointToRay(Vector3 position)
		{
			float tanHalf = Mathf.Tan(m_fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 forward = transform.forward;
			Vector3 direction = (forward
				+ transform.right * ((position.x * 2f - 1f) * tanHalf * aspect)
				+ transform.up * ((position.y * 2f - 1f) * tanHalf)).normalized;
			float along = Vector3.Dot(direction, forward);
			Vector3 origin = transform.position + direction * (along > 1e-6f ? m_nearClipPlane / along : 0f);
			return new Ray(origin, direction);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}
}
