using UnityEngine;

/// <summary>
/// Specific extension of OperationButton for Drive Missions.
/// </summary>
public class DriveMissionButton : OperationButton
{
    /// <summary>
    /// Updates the context of the Manager with the configuration for the mission.
    /// </summary>
    public override void UpdateContext()
    {
        // Overwrites any config already stored under this key, so the last button to update its
        // context wins.
        DriveMissionManager.Instance.DriveMissionContext[EDriveMissionContextData.eDriveMissionConfig] = m_config;
    }
}
