using System;
using TaskManagement;

/// <summary>
/// A boost in use: its effect lasts until the task's end time (EnhancerItemStateManager.IsActive).
/// </summary>
[Serializable]
public class BoostTask : TaskDispatcher
{
	private EEnhancerItemId m_type;

	public BoostTask(EEnhancerItemId type)
	{
		m_type = type;
	}

	public EEnhancerItemId Type
	{
		get { return m_type; }
	}

	protected override void OnTaskCompleted(bool online)
	{
	}
}
