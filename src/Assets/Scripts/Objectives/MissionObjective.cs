/*
 * Base for timed or untimed mission objectives. ActivateObjective resets state and calls the
 * subclass hooks. Unity's Update then drives the countdown and forwards each frame to OnUpdate
 * until time runs out. A mission time above zero turns the timer on; zero or less leaves it off,
 * so the objective never fails by time.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class MissionObjective : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Time in Seconds")]
    private float m_missionTime;

    public float TimeLeft { get; private set; }

    private float m_startTime;

    private bool m_missionUseTime;

    private bool m_missionFailed;

    [SerializeField]
    protected bool m_usePreviousPosition;

    public Action OnObjectiveCompleted;

    public Action OnObjectiveFailed;

    public bool UsePreviousPosition { get { return this.m_usePreviousPosition; } }

    public virtual EMissionSubType GetObjectiveSubType()
    {
        return EMissionSubType.eNone;
    }

    protected void SetFakeTimeLeft(float fakeTimeLeft)
    {
        this.TimeLeft = fakeTimeLeft;
    }

    protected void SetFakeMissionUseTime(bool useTime = false)
    {
        this.m_missionUseTime = useTime;
    }

    /// <summary>
    /// Measures time since activation; for example, m_missionTime 60, a start at 10 and a current
    /// time of 40 give TimeLeft 30 and return true.
    /// </summary>
    private bool CheckTime()
    {
        float elapsed = Time.time - this.m_startTime;
        if (elapsed <= this.m_missionTime)
        {
            this.TimeLeft = this.m_missionTime - elapsed;
            return true;
        }
        this.TimeLeft = 0f;
        return false;
    }

    public float GetMissionTime()
    {
        return this.m_missionTime;
    }

    /// <summary>
    /// The start time is taken after the object is enabled and before the subclass spawns anything,
    /// and the description is shown last.
    /// </summary>
    public void ActivateObjective()
    {
        this.m_missionFailed = false;
        this.TimeLeft = this.m_missionTime;
        this.m_missionUseTime = (this.m_missionTime > 0f);
        base.gameObject.SetActive(true);
        this.m_startTime = Time.time;
        MonoSingleton<HUDManager>.Instance.RegisterCurrentObjective(this);
        this.OnActivateObjective();
        this.ShowObjectiveDescription();
    }

    public abstract void OnActivateObjective();

    public abstract void ShowObjectiveDescription();

    public abstract EMissionType GetObjectiveType();

    public abstract Vector3 GetNearestTarget();

    public abstract ArrayList GetAllVehicles();

    public abstract void OnUpdate();

    private void Update()
    {
        if (!this.m_missionFailed)
        {

            if (m_missionUseTime)
            {
                if (this.CheckTime())
                {
                    OnUpdate();
                }
                else
                {
                    // Failure is reported once, because the flag stops further Update work until
                    // AddTime clears it.
                    MonoSingleton<MissionHandler>.Instance.FinishStatus = EFinishStatus.eLoseByTime;
                    this.OnObjectiveFailed();
                    this.m_missionFailed = true;
                }
            }
            else
            {
                OnUpdate();
            }
        }
    }

    /// <summary>
    /// The start time is not moved, so added time extends the original deadline. For example,
    /// failing at 60 and then calling AddTime(30) sets the limit to 90 and resumes updates with
    /// about 30 left. Negative time lowers the limit, clamped at zero.
    /// </summary>
    public void AddTime(float time)
    {
        if (this.m_missionUseTime)
        {
            this.m_missionTime += time;
            this.m_missionFailed = false;
            if (this.m_missionTime < 0f)
            {
                this.m_missionTime = 0f;
            }
            MonoSingleton<HUDManager>.Instance.PlayAddTimeVFX((time > 0f));
        }
    }

    public virtual void DeactivateLastVehicle() { }

    public virtual void DeactivateObjectiveVehicles() { }
}
