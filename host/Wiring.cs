using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
	// What the scene builders wire by hand, as a scene file would: children, prefabs, and the serialized fields.
	internal static class Wiring
	{
		// A prefab (outside the scenes, for Instantiate): a Button with the component T.
		internal static GameObject Prefab<T>(string name) where T : Component
		{
			using (Engine.PrefabScope())
			{
				GameObject go = new GameObject(name);
				go.AddComponent<Button>();
				go.AddComponent<T>();
				return go;
			}
		}

		internal static T Child<T>(Transform parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent, false);
			return go.AddComponent<T>();
		}

		// Inactive children (frames, icons) of the given object.
		internal static void Inactive(GameObject parent, params string[] names)
		{
			foreach (string name in names)
			{
				Child<Transform>(parent.transform, name).gameObject.SetActive(false);
			}
		}

		// The placeholder the serializer made for a field, renamed and, given a box name, put inside a new box object.
		internal static GameObject Named(object owner, string field, string name, string box = null)
		{
			object value = Get(owner, field);
			GameObject go = value as GameObject ?? ((Component)value).gameObject;
			go.name = name;
			if (box != null)
			{
				Transform boxT = Child<Transform>(go.transform.parent, box);
				go.transform.SetParent(boxT, false);
			}
			return go;
		}

		internal static object Get(object target, string field)
		{
			return Field(target, field).GetValue(target);
		}

		internal static void Set(object target, string field, object value)
		{
			Field(target, field).SetValue(target, value);
		}

		private static FieldInfo Field(object target, string name)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					return f;
				}
			}
			throw new MissingFieldException(target.GetType().Name, name);
		}
	}
}
