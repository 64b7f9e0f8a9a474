// Stand-in for UnityEngine.GameObject (Unity engine): active state, tag, layer, components (added with Unity's
// lifecycle and serialization defaults), Find/FindWithTag and SendMessage.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();

		internal RectTransform m_transform;

		internal bool m_activeSelf = true;

		internal bool m_isPrefab;

		internal SceneData m_scene;

		private string m_tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, Type.EmptyTypes)
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_transform = new RectTransform();
			Engine.AttachComponent(this, m_transform);
			Engine.RegisterGameObject(this);
			foreach (Type t in components)
			{
				if (!typeof(Transform).IsAssignableFrom(t))
				{
					AddComponent(t);
				}
			}
		}

		internal GameObject(string name, bool internalClone)
		{
			this.name = name;
			m_transform = new RectTransform();
			Engine.AttachComponent(this, m_transform);
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent)
				{
					if (!t.m_gameObject.m_activeSelf)
					{
						return false;
					}
				}
				return !m_destroyed;
			}
		}

		public string tag
		{
			get { return m_tag; }
			set { m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public int layer { get; set; }

		public bool isStatic { get; set; }

		public Scene scene
		{
			get { return new Scene(m_scene); }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			m_activeSelf = value;
			Engine.OnActiveChanged(this, wasActive);
		}

		public bool CompareTag(string t)
		{
			return m_tag == t;
		}

		public Component AddComponent(Type componentType)
		{
			return Engine.AddComponent(this, componentType);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)Engine.AddComponent(this, typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
			{
				if (c.GetType().Name == type || c.GetType().FullName == type)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components)
			{
				if (c is T t)
				{
					return t;
				}
			}
			return default(T);
		}

		public Component[] GetComponents(Type type)
		{
			return m_components.FindAll(type.IsInstanceOfType).ToArray();
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			GetComponents(list);
			return list.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in m_components)
			{
				if (c is T t)
				{
					results.Add(t);
				}
			}
		}

		private void Collect<T>(Transform t, bool includeInactive, List<T> results, bool firstOnly)
		{
			GameObject go = t.m_gameObject;
			if (!includeInactive && !go.m_activeSelf)
			{
				return;
			}
			foreach (Component c in go.m_components)
			{
				if (c is T found)
				{
					results.Add(found);
					if (firstOnly)
					{
						return;
					}
				}
			}
			foreach (Transform child in t.m_children)
			{
				if (firstOnly && results.Count > 0)
				{
					return;
				}
				Collect(child, includeInactive, results, firstOnly);
			}
		}

		private List<T> InChildren<T>(bool includeInactive, bool firstOnly)
		{
			List<T> list = new List<T>();
			if (includeInactive || activeInHierarchy)
			{
				Collect(m_transform, includeInactive, list, firstOnly);
			}
			return list;
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			foreach (Component c in InChildren<Component>(includeInactive, false))
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> list = InChildren<T>(includeInactive, true);
			return list.Count > 0 ? list[0] : default(T);
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			return InChildren<Component>(includeInactive, false).FindAll(type.IsInstanceOfType).ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return InChildren<T>(false, false).ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return InChildren<T>(includeInactive, false).ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			results.AddRange(InChildren<T>(includeInactive, false));
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				Component c = t.m_gameObject.GetComponent(type);
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				T c = t.m_gameObject.GetComponent<T>();
				if (c != null)
				{
					return c;
				}
			}
			return default(T);
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				if (includeInactive || t.m_gameObject.activeInHierarchy)
				{
					list.AddRange(t.m_gameObject.GetComponents<T>());
				}
			}
			return list.ToArray();
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Engine.SendMessageTo(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
			}
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				received |= Engine.SendMessageTo(t.m_gameObject, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver on " + name);
			}
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = false;
			foreach (Transform t in Engine.Subtree(m_transform))
			{
				received |= Engine.SendMessageTo(t.m_gameObject, methodName, parameter);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver on " + name);
			}
		}

		public static GameObject Find(string name)
		{
			return Engine.FindGameObject(name);
		}

		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in Engine.ActiveGameObjects())
			{
				if (go.m_tag == tag)
				{
					return go;
				}
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindWithTag(tag);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.ActiveGameObjects())
			{
				if (go.m_tag == tag)
				{
					list.Add(go);
				}
			}
			return list.ToArray();
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			return go;
		}
	}

	public enum PrimitiveType
	{
		Sphere = 0,
		Capsule = 1,
		Cylinder = 2,
		Cube = 3,
		Plane = 4,
		Quad = 5
	}
}
