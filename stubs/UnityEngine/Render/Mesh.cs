// Stand-in for UnityEngine.Mesh and MeshFilter (Unity engine): geometry kept as data (vertices, triangles,
// bounds), nothing is uploaded or drawn. MeshFilter.mesh hands out a per-filter copy, as Unity does.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		private Vector3[] m_vertices = new Vector3[0];

		private int[] m_triangles = new int[0];

		private Bounds m_bounds;

		public Mesh()
		{
		}

		internal Mesh Copy()
		{
			Mesh copy = new Mesh();
			copy.name = name;
			copy.m_vertices = (Vector3[])m_vertices.Clone();
			copy.m_triangles = (int[])m_triangles.Clone();
			copy.m_bounds = m_bounds;
			return copy;
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_vertices.Clone(); }
			set
			{
				m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
				RecalculateBounds();
			}
		}

		public int[] triangles
		{
			get { return (int[])m_triangles.Clone(); }
			set { m_triangles = value == null ? new int[0] : (int[])value.Clone(); }
		}

		public Bounds bounds
		{
			get { return m_bounds; }
			set { m_bounds = value; }
		}

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0)
			{
				m_bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Bounds b = new Bounds(m_vertices[0], Vector3.zero);
			for (int i = 1; i < m_vertices.Length; i++)
			{
				b.Encapsulate(m_vertices[i]);
			}
			m_bounds = b;
		}

		public void Clear()
		{
			m_vertices = new Vector3[0];
			m_triangles = new int[0];
			m_bounds = new Bounds(Vector3.zero, Vector3.zero);
		}
	}

	public sealed class MeshFilter : Component
	{
		private Mesh m_sharedMesh;

		// Instance id of the filter for which m_sharedMesh is its own copy (0: none), so a clone copies again.
		private int m_instancedFor;

		public Mesh sharedMesh
		{
			get { return m_sharedMesh; }
			set
			{
				m_sharedMesh = value;
				m_instancedFor = 0;
			}
		}

		public Mesh mesh
		{
			get
			{
				if (m_instancedFor != GetInstanceID())
				{
					Mesh copy = m_sharedMesh != null ? m_sharedMesh.Copy() : new Mesh();
					if (m_sharedMesh != null)
					{
						copy.name = m_sharedMesh.name + " Instance";
					}
					m_sharedMesh = copy;
					m_instancedFor = GetInstanceID();
				}
				return m_sharedMesh;
			}
			set
			{
				m_sharedMesh = value;
				m_instancedFor = GetInstanceID();
			}
		}
	}
}
