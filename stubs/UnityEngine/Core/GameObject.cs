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

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> list = InChildren<T>(includeInactive, true);
			return list.Count > 0 ? list[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return InChildren<T>(false, false).ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return InChildren<T>(includeInactive, false).ToArray();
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
	}
}
