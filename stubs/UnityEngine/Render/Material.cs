// Stand-in for UnityEngine.Material (Unity engine): nothing is drawn; a material keeps its shader and a
// dictionary of colour property values that can be set and read back.
// HasProperty is true for a property its shader declares or that was set on it (or on the material it copies).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private Shader m_shader;

		private readonly Dictionary<int, Color> m_colors = new Dictionary<int, Color>();

		private readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();

		private readonly Dictionary<int, Texture> m_textures = new Dictionary<int, Texture>();

		private int m_renderQueue = -1;

		private static readonly int s_colorId = Shader.PropertyToID("_Color");

		public Material()
		{
			m_shader = Shader.Find("Standard");
		}

		public Material(Material source)
		{
			CopyFrom(source);
			if (source != null)
			{
				name = source.name;
			}
		}

		private void CopyFrom(Material source)
		{
			if (ReferenceEquals(source, null))
			{
				return;
			}
			m_shader = source.m_shader;
			m_renderQueue = source.m_renderQueue;
			foreach (KeyValuePair<int, Color> kv in source.m_colors)
			{
				m_colors[kv.Key] = kv.Value;
			}
			foreach (KeyValuePair<int, float> kv in source.m_floats)
			{
				m_floats[kv.Key] = kv.Value;
			}
			foreach (KeyValuePair<int, Texture> kv in source.m_textures)
			{
				m_textures[kv.Key] = kv.Value;
			}
		}

		public Shader shader
		{
			get { return m_shader; }
			set { m_shader = value; }
		}

		public bool HasProperty(string propertyName)
		{
			return HasProperty(Shader.PropertyToID(propertyName));
		}

		public bool HasProperty(int nameID)
		{
			if (m_colors.ContainsKey(nameID) || m_floats.ContainsKey(nameID) || m_textures.ContainsKey(nameID))
			{
				return true;
			}
			return !ReferenceEquals(m_shader, null) && m_shader.Declares(nameID);
		}

		public void SetColor(string propertyName, Color value)
		{
			SetColor(Shader.PropertyToID(propertyName), value);
		}

		public void SetColor(int nameID, Color value)
		{
			m_colors[nameID] = value;
		}

		public Color GetColor(string propertyName)
		{
			return GetColor(Shader.PropertyToID(propertyName));
		}

		public Color GetColor(int nameID)
		{
			Color c;
			if (m_colors.TryGetValue(nameID, out c))
			{
				return c;
			}
			return nameID == s_colorId ? Color.white : new Color(0f, 0f, 0f, 0f);
		}
	}
}
