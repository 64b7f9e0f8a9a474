using System.Collections.Generic;
using TimeManagement;

namespace TaskManagement
{
	// Keeps the running tasks (in the save) and completes those whose end time the game clock has reached.
	public class TaskManager : PersistentSingletonComponent<TaskManager>
	{
		[SaveData]
		private List<TaskDispatcher> m_tasks = new List<TaskDispatcher>();

		private bool m_checking;

		private bool m_online;

		public void AddTask(TaskDispatcher task)
		{
			m_tasks.Add(task);
		}

		public void CancelTask(TaskDispatcher task)
		{
			m_tasks.Remove(task);
		}

		public List<T> GetTasksOfType<T>() where T : TaskDispatcher
		{
			List<T> result = new List<T>();
			foreach (TaskDispatcher task in m_tasks)
			{
				if (task is T typed)
				{
					result.Add(typed);
				}
			}
			return result;
		}

		public void StartCheckingTasks()
		{
			m_checking = true;
		}

		public void StopCheckingTasks()
		{
			m_checking = false;
		}

		private void Update()
		{
			if (!m_checking)
			{
				return;
			}
			double now = PersistentSingletonComponent<TimeMgr>.InstanceLazy.CurrentTime.Time;
			foreach (TaskDispatcher task in m_tasks.ToArray())
			{
				if (task.EndTime.Time <= now)
				{
					m_tasks.Remove(task);
					task.Complete(m_online);
				}
			}
			m_online = true;
		}
	}
}
