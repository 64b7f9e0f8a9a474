/*
 * Stores tunable power-up values in a ScriptableObject asset: activation and fill-bar distances
 * for spike and PIT maneuver, plus two time factors. The distance getters return squares, so
 * callers compare against squared distances without taking a square root. The time factors are
 * returned as stored.
 */
using UnityEngine;

public class PowerUpConfig : ScriptableObject
{
    [SerializeField]
    [Tooltip("Distance between suspect and player inside which the button becomes clickable.")]
    private float m_puSpike;

    [SerializeField]
    [Tooltip("Distance between suspect and player inside which the button (fill bar) starts to be seen.")]
    private float m_puSpikeShowFillBarRadius;

    [SerializeField]
    [Tooltip("Distance between suspect and player inside which the button becomes clickable.")]
    private float m_puPITManeuver;

    [SerializeField]
    [Tooltip("Distance between suspect and player inside which the button (fill bar) starts to be seen.")]
    private float m_puPITManeuverShowFillBarRadius;

    [SerializeField]
    [Range(0f, 1f)]
    [Tooltip("Time factor to be multiplcated for the time left, betwen 0 and 1.")]
    private float m_puTimeFactorMission;

    /// <summary>
    /// Range limits only the inspector slider. Values set any other way are not clamped here.
    /// </summary>
    [SerializeField]
    [Range(1f, 10f)]
    [Tooltip("Time factor of the intimidate time, had to be more than 1 less than 10, 10 will be 10 time mas faster intimidate the suspect")]
    private float m_puTimeFactorIntimidate;

    public float GetPUSpikeSqrDistance()
    {
        // The distance is stored plain and squared on each call, so a spike distance of 5 returns
        // 25.
        return this.m_puSpike * this.m_puSpike;
    }

    public float GetPUSpikeShowFillBarSqrRadius()
    {
        return this.m_puSpikeShowFillBarRadius * this.m_puSpikeShowFillBarRadius;
    }

    public float GetPUPITManeuverSqrDistance()
    {
        return this.m_puPITManeuver * this.m_puPITManeuver;
    }

    public float GetPUPitManeuverShowFillBarSqrRadius()
    {
        return this.m_puPITManeuverShowFillBarRadius * this.m_puPITManeuverShowFillBarRadius;
    }

    public float GetTimeFactorMission()
    {
        return this.m_puTimeFactorMission;
    }

    public float GetTimeFactorIntimidate()
    {
        return this.m_puTimeFactorIntimidate;
    }

}
