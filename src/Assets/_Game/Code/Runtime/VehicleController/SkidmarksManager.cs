using UnityEngine;

// The skid marks on the road: a ring of mark sections, each joined to the previous one of its strip.
public class SkidmarksManager : MonoSingleton<SkidmarksManager>
{
	private struct MarkSection
	{
		public Vector3 m_position;
		public Vector3 m_normal;
		public float m_intensity;
		public int m_lastIndex;
	}

	[SerializeField] private int m_maxMarks = 1024;
	[SerializeField] private float m_minDistance = 0.25f;

	private MarkSection[] m_marks;
	private int m_markIndex;

	// Adds a section joined to lastIndex (-1 starts a new strip) and returns its index.
	public int AddSkidMark(Vector3 position, Vector3 normal, float intensity, int lastIndex)
	{
		if (m_marks == null)
		{
			m_marks = new MarkSection[m_maxMarks];
		}
		if (lastIndex >= 0 && (position - m_marks[lastIndex].m_position).sqrMagnitude < m_minDistance * m_minDistance)
		{
			return lastIndex;
		}
		int index = m_markIndex;
		m_marks[index] = new MarkSection { m_position = position, m_normal = normal, m_intensity = Mathf.Clamp01(intensity), m_lastIndex = lastIndex };
		m_markIndex = (m_markIndex + 1) % m_marks.Length;
		return index;
	}
}
