// Stand-in for UnityEngine.Resources, TextAsset, ScriptableObject and JsonUtility (Unity engine). Resources
// reads the game's src/Resources folder copied beside the program: text files as TextAssets, a
// ScriptableObject from "<path>.json" of its serialized fields, a prefab as the host registered it, and
// missing art (sprites, textures, audio) as blank placeholders. JsonUtility uses Newtonsoft.Json restricted to
// the fields Unity serializes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private string m_text = "";

		public TextAsset()
		{
		}

		public TextAsset(string text)
		{
			m_text = text ?? "";
		}

		internal static TextAsset FromFile(string file)
		{
			TextAsset asset = new TextAsset(File.ReadAllText(file));
			asset.name = Path.GetFileNameWithoutExtension(file);
			return asset;
		}

		public string text
		{
			get { return m_text; }
		}

		public override string ToString()
		{
			return m_text;
		}
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			Serializer.ApplyDefaults(so);
			Engine.InvokeMethod(so, "Awake", null);
			Engine.InvokeMethod(so, "OnEnable", null);
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}

	public static class Resources
	{
		private static readonly string[] s_textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };

		private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		internal static void ClearCache()
		{
			s_cache.Clear();
		}

		private static string FindFile(string path, string[] extensions)
		{
			foreach (string ext in extensions)
			{
				string file = Path.Combine(Engine.ResourcesPath, path + ext);
				if (File.Exists(file))
				{
					return file;
				}
			}
			return null;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + ":" + path;
			if (s_cache.TryGetValue(key, out Object cached) && cached != null)
			{
				return cached;
			}
			Object result = LoadUncached(path, systemTypeInstance);
			if (result != null && !(result is GameObject) && !(result is Component))
			{
				s_cache[key] = result;
			}
			return result;
		}

		private static Object LoadUncached(string path, Type type)
		{
			if (type == typeof(Object) || typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = Engine.LoadPrefab(path);
				if (prefab != null)
				{
					return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
				}
				if (type != typeof(Object))
				{
					return null;
				}
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject))
			{
				string json = FindFile(path, new[] { ".json", ".asset" });
				return json == null ? null : LoadScriptableObject(json, type);
			}
			if (type == typeof(Object) || typeof(TextAsset).IsAssignableFrom(type))
			{
				string file = FindFile(path, s_textExtensions);
				return file == null ? null : TextAsset.FromFile(file);
			}
			if (Serializer.IsEngineType(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
			{
				int slash = path.LastIndexOf('/');
				return Serializer.Placeholder(type, slash < 0 ? path : path.Substring(slash + 1), null);
			}
			return null;
		}

		private static ScriptableObject LoadScriptableObject(string file, Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
			so.name = Path.GetFileNameWithoutExtension(file);
			Serializer.ApplyDefaults(so);
			Engine.InvokeMethod(so, "Awake", null);
			Engine.InvokeMethod(so, "OnEnable", null);
			return so;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in LoadAll(path, typeof(T)))
			{
				list.Add((T)o);
			}
			return list.ToArray();
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> list = new List<Object>();
			string prefix = path.TrimEnd('/') + "/";
			foreach (string prefabPath in new List<string>(Engine.PrefabPaths()))
			{
				if (prefabPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
				{
					Object o = Load(prefabPath, systemTypeInstance);
					if (o != null)
					{
						list.Add(o);
					}
				}
			}
			string dir = Path.Combine(Engine.ResourcesPath, path);
			if (Directory.Exists(dir))
			{
				List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
				files.Sort(StringComparer.Ordinal);
				foreach (string file in files)
				{
					string relative = Path.GetRelativePath(Engine.ResourcesPath, file).Replace('\\', '/');
					string assetPath = relative.Substring(0, relative.Length - Path.GetExtension(relative).Length);
					Object o = Load(assetPath, systemTypeInstance);
					if (o != null && systemTypeInstance.IsInstanceOfType(o) && !list.Contains(o))
					{
						list.Add(o);
					}
				}
			}
			return list.ToArray();
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return new List<Object>(Engine.AllObjects(type)).ToArray();
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in Engine.AllObjects(typeof(T)))
			{
				list.Add((T)o);
			}
			return list.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}

	public static class JsonUtility
	{
		private sealed class UnityFieldsResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				List<MemberInfo> members = new List<MemberInfo>();
				if (objectType.IsPrimitive || objectType == typeof(string))
				{
					return members;
				}
				foreach (FieldInfo f in Serializer.SerializedFields(objectType))
				{
					if (!typeof(Object).IsAssignableFrom(f.FieldType) && !IsObjectCollection(f.FieldType))
					{
						members.Add(f);
					}
				}
				return members;
			}

			private static bool IsObjectCollection(Type t)
			{
				Type element = t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : null;
				return element != null && typeof(Object).IsAssignableFrom(element);
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = true;
				property.Writable = true;
				return property;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				JsonObjectContract contract = base.CreateObjectContract(objectType);
				if (contract.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
				{
					contract.DefaultCreator = () => Activator.CreateInstance(objectType, true);
				}
				return contract;
			}
		}

		private static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityFieldsResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore
		};

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			JsonConvert.PopulateObject(json, objectToOverwrite, s_settings);
		}
	}
}
