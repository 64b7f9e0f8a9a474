using System.Collections.Generic;
using TaskManagement;
using TimeManagement;

/// <summary>
/// Which power-ups are in use: a power-up is registered active for a mission when chosen and switched off after;
/// a boost is in use while its BoostTask runs.
/// </summary>
public class EnhancerItemStateManager : MonoSingleton<EnhancerItemStateManager>
{
	private Dictionary<EEnhancerItemId, bool> m_states = new Dictionary<EEnhancerItemId, bool>();

	public void Register(EEnhancerItemId itemId, bool isActive)
	{
		m_states[itemId] = isActive;
	}

	public bool IsRegistered(EEnhancerItemId itemId)
	{
		return m_states.ContainsKey(itemId);
	}

	public void SetActive(EEnhancerItemId itemId, bool isActive)
	{
		m_states[itemId] = isActive;
	}

	public bool IsActive(EEnhancerItemId itemId)
	{
		bool isActive;
		return (m_states.TryGetValue(itemId, out isActive) && isActive) || IsBoostRunning(itemId);
	}

	// A power-up can be used when one is held and it is not already in use.
	public bool CanBeActivated(EEnhancerItemId itemId)
	{
		return !IsActive(itemId) && MonoSingleton<EnhancerItemStock>.Instance.GetAmount(itemId) >= 1f;
	}

	private bool IsBoostRunning(EEnhancerItemId itemId)
	{
		foreach (BoostTask task in TaskManager.InstanceDirect.GetTasksOfType<BoostTask>())
		{
			if (task.Type == itemId && !task.Finished && (task.EndTime - TimeMgr.InstanceDirect.CurrentTime).Time > 0.0)
			{
				return true;
			}
		}
		return false;
	}
}
