// Stand-in for Unity's coroutine and yield types (Unity engine): Coroutine, WaitForSeconds (scaled time),
// WaitForSecondsRealtime, WaitForEndOfFrame, WaitUntil, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;

		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();

		internal IEnumerator m_routine;

		internal string m_methodName;

		internal bool m_done;

		internal object m_wait;

		internal float m_resumeAt;

		internal int m_yieldFrame;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private readonly float m_until;

		public WaitForSecondsRealtime(float time)
		{
			m_until = Time.realtimeSinceStartup + time;
		}

		public override bool keepWaiting
		{
			get { return Time.realtimeSinceStartup < m_until; }
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> m_predicate;

		public WaitUntil(Func<bool> predicate)
		{
			m_predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !m_predicate(); }
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_isDone;

		public bool isDone
		{
			get { return m_isDone; }
		}

		public bool allowSceneActivation { get; set; } = true;

		public event Action<AsyncOperation> completed;

		internal void Complete()
		{
			m_isDone = true;
			completed?.Invoke(this);
		}
	}
}
