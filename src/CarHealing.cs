/*
 * Repairs a patrol's vehicle in timed rounds. CarToRepair must run first to store the patrol ID,
 * which every later call resolves again through the roster. StartTask schedules a round lasting
 * GetRepairTime, and each completion adds health for the whole periods elapsed, then restarts
 * while health is below maximum.
 */
using System;
using CardSystem;
using TimeManagement;
using UnityEngine;

[Serializable]
public class CarHealing : TaskManagement.TaskDispatcher
{
    private static float s_secondsPerPoint = 360.0f;

    private Guid m_patrolGuid;

    public void CarToRepair(Patrol patrol)
    {
        m_patrolGuid = patrol.ID;
    }

    private Patrol GetPatrol()
    {
        return PersistentSingletonComponent<RosterManager>.InstanceDirect.GetPatrol(m_patrolGuid);
    }

    public void StartTask()
    {
        StartTask(new TimeUnit(GetRepairTime()));
    }

    protected override void OnTaskCompleted(bool online)
    {
	    Patrol patrol = GetPatrol();
	    double time = (PersistentSingletonComponent<TimeMgr>.InstanceDirect.CurrentTime - StartTime).Time;
	    // Whole repair periods since StartTime, truncated: with RepairTimeFactor 1 the period is
	    // 360, so 800 elapsed gives 2 points and the extra 80 is dropped.
	    int num = (int)(time / GetRepairTime());

	    if (MonoSingleton<EnhancerItemStateManager>.Instance.IsActive(EEnhancerItemId.BstGoodHealth))
	    {
		    num *= 2;
	    }

	    patrol.PatrolVehicleInstance.AddHealth(num);

	    if (patrol.PatrolVehicleInstance.GetCurrentHealth() < patrol.PatrolVehicleInstance.GetMaxHealth())
	    {
		    StartTask();
	    }
    }

    public float GetRepairTime()
    {
        Patrol patrol = GetPatrol();
        return ((PatrolCardDef)patrol.GetDefinition()).PatrolVehicle.RepairTimeFactor * s_secondsPerPoint;
    }
}
