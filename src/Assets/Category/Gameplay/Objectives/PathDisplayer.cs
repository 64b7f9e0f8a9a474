using UnityEngine;

// Helicopter route guide: a flat ribbon mesh over the centres of the tiles of a found path, start to target.
public class PathDisplayer : MonoSingleton<PathDisplayer>
{
	private const float c_halfWidth = 1.5f;

	private const float c_height = 0.1f;

	public void BuildFoundPathMesh(TrafficManager.PathfindResult path)
	{
		int count = path.tileIdList.Count + 2;
		Vector3[] points = new Vector3[count];
		points[0] = path.startPos;
		for (int i = 0; i < path.tileIdList.Count; i++)
		{
			points[i + 1] = MonoSingleton<TrafficManager>.Instance.GetTrafficTileInfo(path.tileIdList[i]).bounds.center;
		}
		points[count - 1] = path.targetPos;

		Vector3[] vertices = new Vector3[count * 2];
		int[] triangles = new int[(count - 1) * 6];
		for (int i = 0; i < count; i++)
		{
			Vector3 dir = points[Mathf.Min(i + 1, count - 1)] - points[Mathf.Max(i - 1, 0)];
			dir.y = 0f;
			Vector3 side = new Vector3(dir.z, 0f, -dir.x).normalized * c_halfWidth;
			points[i].y = c_height;
			vertices[i * 2] = points[i] - side;
			vertices[i * 2 + 1] = points[i] + side;
			if (i < count - 1)
			{
				int t = i * 6;
				int v = i * 2;
				triangles[t] = v;
				triangles[t + 1] = v + 2;
				triangles[t + 2] = v + 1;
				triangles[t + 3] = v + 1;
				triangles[t + 4] = v + 2;
				triangles[t + 5] = v + 3;
			}
		}

		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter == null)
		{
			filter = gameObject.AddComponent<MeshFilter>();
		}
		Mesh mesh = filter.mesh;
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.triangles = triangles;
	}
}
