// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvent with runtime listeners.
// Listeners are plain delegates kept in a list (no persistent, inspector-wired calls), invoked in the order added;
// as in Unity, a listener whose target is a destroyed engine object (e.g. a component of an unloaded scene) is skipped.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		private List<Delegate> m_calls = new List<Delegate>();

		protected void AddCall(Delegate call)
		{
			if (call == null)
			{
				return;
			}
			if (m_calls == null)
			{
				m_calls = new List<Delegate>();
			}
			m_calls.Add(call);
		}

		protected Delegate[] GetCalls()
		{
			return m_calls == null ? new Delegate[0] : m_calls.FindAll(call => !(call.Target is Object target) || target != null).ToArray();
		}

		public void RemoveAllListeners()
		{
			if (m_calls != null)
			{
				m_calls.Clear();
			}
		}

		public override string ToString()
		{
			return base.ToString() + " " + GetType().FullName;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			AddCall(call);
		}

		public void Invoke()
		{
			foreach (Delegate call in GetCalls())
			{
				((UnityAction)call)();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			AddCall(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (Delegate call in GetCalls())
			{
				((UnityAction<T0>)call)(arg0);
			}
		}
	}
}
