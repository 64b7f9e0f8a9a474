// Stand-in for UnityEngine.Object (Unity engine): names, instance ids, Instantiate as a deep clone,
// Destroy at the end of the frame, DontDestroyOnLoad, FindObjectOfType, and a destroyed object comparing == null.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum HideFlags
	{
		HideInHierarchy = 1,
		HideAndDontSave = 61
	}

	public class Object
	{
		private static int s_nextInstanceId = 1;

		private string m_name = "";

		private readonly int m_instanceId = s_nextInstanceId++;

		internal bool m_destroyed;

		public HideFlags hideFlags { get; set; }

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value ?? ""; }
		}

		public int GetInstanceID()
		{
			return m_instanceId;
		}

		public override int GetHashCode()
		{
			return m_instanceId;
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && ReferenceEquals(o, null))
			{
				return false;
			}
			return this == o;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		private static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Serializer.Clone(original, null, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Serializer.Clone(original, parent, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Serializer.Clone(original, null, position, rotation);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
			{
				return;
			}
			Engine.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyImmediate(obj, false);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj))
			{
				return;
			}
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component c)
			{
				go = c.gameObject;
			}
			if (go != null)
			{
				Engine.MarkDontDestroyOnLoad(go.transform.root.gameObject);
			}
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.FindObjects(type))
			{
				return o;
			}
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in Engine.FindObjects(typeof(T)))
			{
				list.Add((T)o);
			}
			return list.ToArray();
		}
	}
}
