// Stand-in for UnityEngine.Renderer and MeshRenderer (Unity engine): nothing is drawn. A renderer keeps its
// materials (material hands out a per-renderer instance of the shared ones, as Unity does); bounds come from the
// mesh (if any) or the transform's position and lossyScale; isVisible is true while it is on an active object.
namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] m_sharedMaterials = new Material[0];

		// Instance id of the renderer whose material instances m_sharedMaterials holds (0: none). A clone made by
		// Instantiate has another id, so it instantiates its own materials on first access, as in Unity.
		private int m_instancedFor;

		public bool isVisible
		{
			get { return gameObject != null && gameObject.activeInHierarchy; }
		}

		public Material sharedMaterial
		{
			get { return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null; }
			set
			{
				Material[] mats = (Material[])m_sharedMaterials.Clone();
				if (mats.Length == 0)
				{
					mats = new Material[1];
				}
				mats[0] = value;
				m_sharedMaterials = mats;
				m_instancedFor = 0;
			}
		}

		public Material material
		{
			get
			{
				InstantiateMaterials();
				return m_sharedMaterials[0];
			}
			set
			{
				sharedMaterial = value;
				m_instancedFor = GetInstanceID();
			}
		}

		private void InstantiateMaterials()
		{
			if (m_instancedFor == GetInstanceID() && m_sharedMaterials.Length > 0)
			{
				return;
			}
			Material[] mats = new Material[m_sharedMaterials.Length > 0 ? m_sharedMaterials.Length : 1];
			for (int i = 0; i < mats.Length; i++)
			{
				Material shared = i < m_sharedMaterials.Length ? m_sharedMaterials[i] : null;
				Material instance = shared != null ? new Material(shared) : new Material();
				instance.name = (shared != null ? shared.name : "Default-Material") + " (Instance)";
				mats[i] = instance;
			}
			m_sharedMaterials = mats;
			m_instancedFor = GetInstanceID();
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
		}

		internal virtual Mesh BoundsMesh
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				return filter != null ? filter.sharedMesh : null;
			}
		}

		/// <summary>World axis-aligned box: the mesh bounds through the transform, else position and lossyScale.</summary>
		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				if (t == null)
				{
					return new Bounds(Vector3.zero, Vector3.zero);
				}
				Mesh mesh = BoundsMesh;
				if (mesh != null && mesh.bounds.size != Vector3.zero)
				{
					Bounds local = mesh.bounds;
					Vector3 min = local.min;
					Vector3 max = local.max;
					Bounds world = new Bounds(t.TransformPoint(min), Vector3.zero);
					for (int i = 1; i < 8; i++)
					{
						Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
						world.Encapsulate(t.TransformPoint(corner));
					}
					return world;
				}
				Vector3 s = t.lossyScale;
				return new Bounds(t.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}
}
