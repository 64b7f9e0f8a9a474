// Stand-in for UnityEngine.MaterialPropertyBlock (Unity engine): per-renderer property overrides kept as values
// (isEmpty until one is set); a Renderer takes them (SetPropertyBlock) and, drawing nothing, ignores them.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class MaterialPropertyBlock
	{
		private readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();

		public bool isEmpty
		{
			get { return m_floats.Count == 0; }
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(Shader.PropertyToID(name), value);
		}

		public void SetFloat(int nameID, float value)
		{
			m_floats[nameID] = value;
		}
	}
}
