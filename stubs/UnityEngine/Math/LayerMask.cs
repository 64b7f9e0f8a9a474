// Stand-in for UnityEngine.LayerMask (Unity engine): the project's layer names, from a static table the engine
// fills with SetLayerName (Unity's built-in layers preset), looked up by NameToLayer.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		private static readonly string[] s_layerNames = CreateDefaultNames();

		private static string[] CreateDefaultNames()
		{
			string[] names = new string[32];
			for (int i = 0; i < names.Length; i++)
			{
				names[i] = "";
			}
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			return names;
		}

		// Names layer (0..31); an empty or null name clears it.
		public static void SetLayerName(int layer, string name)
		{
			if (layer < 0 || layer >= s_layerNames.Length)
			{
				throw new ArgumentOutOfRangeException("layer", "Layer numbers run from 0 to 31.");
			}
			lock (s_layerNames)
			{
				s_layerNames[layer] = name ?? "";
			}
		}

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			lock (s_layerNames)
			{
				for (int i = 0; i < s_layerNames.Length; i++)
				{
					if (s_layerNames[i] == layerName)
					{
						return i;
					}
				}
			}
			return -1;
		}
	}
}
