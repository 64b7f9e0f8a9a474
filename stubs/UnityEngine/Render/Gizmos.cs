// Stand-in for UnityEngine.Gizmos (Unity engine, editor drawing): nothing is drawn; color and matrix keep
// their values, the Draw calls do nothing.
namespace UnityEngine
{
	public static class Gizmos
	{
		private static Color s_color = Color.white;

		private static Matrix4x4 s_matrix = Matrix4x4.identity;

		public static Color color
		{
			get { return s_color; }
			set { s_color = value; }
		}

		public static Matrix4x4 matrix
		{
			get { return s_matrix; }
			set { s_matrix = value; }
		}

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawRay(Vector3 from, Vector3 direction)
		{
		}

		public static void DrawRay(Ray r)
		{
		}

		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}

		public static void DrawMesh(Mesh mesh)
		{
		}

		public static void DrawMesh(Mesh mesh, Vector3 position)
		{
		}

		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation)
		{
		}

		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale)
		{
		}

		public static void DrawIcon(Vector3 center, string name)
		{
		}

		public static void DrawIcon(Vector3 center, string name, bool allowScaling)
		{
		}
	}
}
