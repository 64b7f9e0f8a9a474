// Stand-in for UnityEngine.MaterialPropertyBlock (Unity engine): per-renderer property overrides kept as
// values that can be set, read back, copied into a Renderer (SetPropertyBlock) and out again (GetPropertyBlock).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class MaterialPropertyBlock
	{
		private readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();

		private readonly Dictionary<int, Color> m_colors = new Dictionary<int, Color>();

		public bool isEmpty
		{
			get { return m_floats.Count == 0 && m_colors.Count == 0; }
		}

		public void Clear()
		{
			m_floats.Clear();
			m_colors.Clear();
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(Shader.PropertyToID(name), value);
		}

		public void SetFloat(int nameID, float value)
		{
			m_floats[nameID] = value;
		}

		public float GetFloat(string name)
		{
			return GetFloat(Shader.PropertyToID(name));
		}

		public float GetFloat(int nameID)
		{
			float f;
			return m_floats.TryGetValue(nameID, out f) ? f : 0f;
		}

		public void SetColor(string name, Color value)
		{
			SetColor(Shader.PropertyToID(name), value);
		}

		public void SetColor(int nameID, Color value)
		{
			m_colors[nameID] = value;
		}

		public Color GetColor(string name)
		{
			return GetColor(Shader.PropertyToID(name));
		}

		public Color GetColor(int nameID)
		{
			Color c;
			return m_colors.TryGetValue(nameID, out c) ? c : new Color(0f, 0f, 0f, 0f);
		}

		internal void CopyTo(MaterialPropertyBlock target)
		{
			target.Clear();
			foreach (KeyValuePair<int, float> kv in m_floats)
			{
				target.m_floats[kv.Key] = kv.Value;
			}
			foreach (KeyValuePair<int, Color> kv in m_colors)
			{
				target.m_colors[kv.Key] = kv.Value;
			}
		}
	}
}
