// Stand-in for UnityEngine.Gizmos (Unity engine, editor drawing): nothing is drawn; color keeps its value,
// the Draw calls do nothing.
namespace UnityEngine
{
	public static class Gizmos
	{
		private static Color s_color = Color.white;

		public static Color color
		{
			get { return s_color; }
			set { s_color = value; }
		}

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawRay(Vector3 from, Vector3 direction)
		{
		}

		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}

		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale)
		{
		}
	}
}
