using System;
using TimeManagement;

namespace TaskManagement
{
	// A task that completes once the game clock reaches its end time, also after a restart (then offline).
	[Serializable]
	public abstract class TaskDispatcher
	{
		public TimeUnit StartTime { get; private set; }

		public TimeUnit EndTime { get; private set; }

		public bool Finished { get; private set; }

		public void StartTask(TimeUnit duration)
		{
			StartTime = PersistentSingletonComponent<TimeMgr>.InstanceLazy.CurrentTime;
			EndTime = StartTime + duration;
			Finished = false;
			PersistentSingletonComponent<TaskManager>.InstanceLazy.AddTask(this);
		}

		public void Complete(bool online)
		{
			Finished = true;
			OnTaskCompleted(online);
		}

		protected abstract void OnTaskCompleted(bool online);
	}
}
