// Stand-in for UnityEngine.Shader (Unity engine): a named shader with the property names it declares;
// nothing is compiled. Find returns one shared shader per name; PropertyToID gives stable ids per name.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, int> s_propertyIds = new Dictionary<string, int>();

		private static readonly List<string> s_propertyNames = new List<string>();

		private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		// The properties of Unity's built-in Standard shader, which a blank material uses.
		private static readonly string[] s_standardProperties =
		{
			"_Color", "_MainTex", "_Cutoff", "_Glossiness", "_Metallic", "_BumpMap", "_EmissionColor", "_EmissionMap"
		};

		private readonly HashSet<int> m_properties = new HashSet<int>();

		public Shader()
		{
		}

		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			Shader shader;
			if (!s_shaders.TryGetValue(name, out shader) || shader == null)
			{
				shader = new Shader();
				shader.name = name;
				if (name == "Standard")
				{
					foreach (string p in s_standardProperties)
					{
						shader.DeclareProperty(p);
					}
				}
				s_shaders[name] = shader;
			}
			return shader;
		}

		public static int PropertyToID(string name)
		{
			if (name == null)
			{
				name = "";
			}
			int id;
			if (!s_propertyIds.TryGetValue(name, out id))
			{
				id = s_propertyNames.Count + 1;
				s_propertyIds[name] = id;
				s_propertyNames.Add(name);
			}
			return id;
		}

		// Makes the shader declare a property, so that Material.HasProperty answers true.
		internal void DeclareProperty(string propertyName)
		{
			m_properties.Add(PropertyToID(propertyName));
		}

		internal bool Declares(int id)
		{
			return m_properties.Contains(id);
		}
	}
}
