using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Sellaria
{
	// Reflection helpers of the persistence and console code.
	public static class ReflectionUtils
	{
		// Every field of the type and of its base types, private ones included.
		public static IEnumerable<FieldInfo> GetAllFieldInfos(Type type)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					yield return fi;
				}
			}
		}

		// The live instances of the singleton types among the given types (MonoSingleton, PersistentSingletonComponent).
		public static ArrayList TryGetSingletonInstances(ICollection types)
		{
			ArrayList instances = new ArrayList();
			foreach (Type type in types)
			{
				if (!typeof(MonoBehaviour).IsAssignableFrom(type))
				{
					continue;
				}
				for (Type t = type; t != null; t = t.BaseType)
				{
					if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(MonoSingleton<>) || t.GetGenericTypeDefinition() == typeof(PersistentSingletonComponent<>)))
					{
						PropertyInfo pi = t.GetProperty(t.GetGenericTypeDefinition() == typeof(MonoSingleton<>) ? "Instance" : "InstanceDirect", BindingFlags.Static | BindingFlags.Public);
						object instance = pi.GetValue(null);
						if (instance is UnityEngine.Object o && o != null)
						{
							instances.Add(instance);
						}
						break;
					}
				}
			}
			return instances;
		}

		public static PropertyInfo GetStaticPropertyInfo(Type type, string name)
		{
			return type.GetProperty(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase | BindingFlags.FlattenHierarchy);
		}
	}
}
