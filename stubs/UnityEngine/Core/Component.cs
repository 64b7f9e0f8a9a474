// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine): component lookup, enabled
// state with OnEnable/OnDisable, coroutines and Invoke, run by the stand-in's player loop (StandIn/Engine.cs).
using System.Collections;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		internal bool m_awoken;

		internal bool m_started;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return m_gameObject == null ? null : m_gameObject.transform; }
		}

		public override string name
		{
			get { return m_gameObject == null ? base.name : m_gameObject.name; }
			set
			{
				if (m_gameObject != null)
				{
					m_gameObject.name = value;
				}
				else
				{
					base.name = value;
				}
			}
		}

		public string tag
		{
			get { return m_gameObject.tag; }
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_gameObject.GetComponentInChildren<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return m_gameObject.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_gameObject.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return m_gameObject.GetComponentInParent<T>();
		}
	}

	public class Behaviour : Component
	{
		private bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
				{
					return;
				}
				m_enabled = value;
				Engine.OnBehaviourEnabledChanged(this);
			}
		}

		internal void SetEnabledSilently(bool value)
		{
			m_enabled = value;
		}

		public bool isActiveAndEnabled
		{
			get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = Engine.InvokeMethod(this, methodName, value) as IEnumerator;
			return routine == null ? null : Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(Coroutine routine)
		{
			Engine.StopCoroutine(this, routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Engine.StopCoroutine(this, routine);
		}

		public void StopCoroutine(string methodName)
		{
			Engine.StopCoroutine(this, methodName);
		}

		public void Invoke(string methodName, float time)
		{
			Engine.Invoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.Invoke(this, methodName, time, repeatRate);
		}
	}
}
