/*
 * Runs an escort objective: one escort vehicle, picked at random from configured prefabs and start
 * points, must reach a target point while attacker vehicles spawn from randomly picked configs.
 * SelectConfig fixes the random picks. GetAllVehicles and OnActivateObjective call it only when no
 * picks exist yet, so the vehicle previewed and the vehicle spawned match. Activation asks the
 * traffic manager to create the escort and each attacker, and records their indices for later
 * cleanup. The escort receives OnReachedTarget and the failure callback, and OnReachedTarget
 * removes the marker and arrow before reporting completion.
 */
using PoolSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EscortObjective : TrackableMissionObjective
{
    private const string m_popupTitleText = "OBJ3_Titl";
    private const string m_popupDescriptionText = "OBJ3_Desc";

    [SerializeField]
    private GameObject[] m_prefabEscort;

    /// <summary>
    /// Designer-set pool for one attacker slot: a list of prefabs and a list of placement and
    /// tuning configs. SelectConfig draws from each list independently.
    /// </summary>
    [Serializable]
    public struct StructAttackEscort
    {
        public GameObject[] m_prefabAttacker;
        public StructAttackEscortConfig[] m_attackerConfig;
    }

    [Serializable]
    public struct StructAttackEscortConfig
    {
        public HandleCoordinates m_attackerPosition;
        public AttackEscortConfig m_attackerConfig;
    }

    [SerializeField]
    public HandleCoordinates[] m_EscortPosition;

    [SerializeField]
    private float m_nearPlayerRadius;

    [SerializeField]
    private float m_reachTargetRadius;

    [SerializeField]
    private float m_maxSpeed;

    [SerializeField]
    private int m_startingHealth;

    [SerializeField]
    private GameObject m_TargetPrefab;

    [SerializeField]
    private GameObject m_TargetReachedPrefab;

    /// <summary>
    /// Traffic-manager indices of the escort and every attacker spawned by OnActivateObjective;
    /// DeactivateObjectiveVehicles uses them and then empties the list.
    /// </summary>
    private List<int> m_objectiveSpecialVehicles = new List<int>();

    [SerializeField]
    public HandleCoordinates m_TargetPosition;

    private int m_indexEscortPrefab;

    private int m_indexEscortPosition;

    private int m_indexAtackerPrefab;

    private int m_indexAtackerConfig;

    /// <summary>
    /// One chosen prefab and one chosen config per attacker slot. It is null until SelectConfig
    /// runs, and callers test for null to know whether picks are still pending.
    /// </summary>
    private StructAttackEscort[] m_AttackEscortRandom;

    public StructAttackEscort[] m_attackEscort;

    private GameObject targetPoint;

    /// <summary>
    /// Places the target marker in world space from the handle, relative to this transform;
    /// OnReachedTarget later reads its position and destroys it.
    /// </summary>
    public void Start()
    {
        this.targetPoint = UnityEngine.Object.Instantiate<GameObject>(this.m_TargetPrefab);
        this.targetPoint.transform.position = this.m_TargetPosition.GetWorldPosition(base.transform);
        this.targetPoint.transform.rotation = this.m_TargetPosition.HandleRotation;
    }

    public override EMissionType GetObjectiveType()
    {
        return EMissionType.eEscort;
    }

    public override void ShowObjectiveDescription()
    {
        // The pair 1, 0 shows the single escort as not yet delivered; OnReachedTarget sends 1, 1.
        MonoSingleton<HUDManager>.Instance.DescriptionNotification(1, 0, false);
        MonoSingleton<MissionObjectiveStartPopUp>.Instance.ShowObjectivePopup(m_popupTitleText, m_popupDescriptionText, EMissionType.eEscort, EMissionSubType.eNone);
    }

    public override ArrayList GetAllVehicles()
    {
        if (this.m_AttackEscortRandom == null)
        {
            this.SelectConfig();
        }
        // Only the position is converted to world space; the rotation is taken from the handle as
        // is.
        HandleCoordinates escortCoordinates = new HandleCoordinates();
        escortCoordinates.HandlePosition = this.m_EscortPosition[this.m_indexEscortPosition].GetWorldPosition(base.transform);
        escortCoordinates.HandleRotation = this.m_EscortPosition[this.m_indexEscortPosition].GetRotation();
        return new ArrayList
        {
            EMissionType.eEscort,
            this.m_prefabEscort[this.m_indexEscortPrefab],
            escortCoordinates
        };
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so with three escort prefabs the
    /// index is 0, 1 or 2. Each source array needs at least one entry for the index lookups below
    /// to succeed.
    /// </summary>
    public void SelectConfig()
    {
        this.m_indexEscortPrefab = UnityEngine.Random.Range(0, this.m_prefabEscort.Length);
        this.m_indexEscortPosition = UnityEngine.Random.Range(0, this.m_EscortPosition.Length);
        this.m_AttackEscortRandom = new StructAttackEscort[this.m_attackEscort.Length];
        for (int i = 0; i < this.m_attackEscort.Length; i++)
        {
            this.m_AttackEscortRandom[i].m_prefabAttacker = new GameObject[1];
            this.m_AttackEscortRandom[i].m_attackerConfig = new StructAttackEscortConfig[1];
            this.m_indexAtackerConfig = UnityEngine.Random.Range(0, this.m_attackEscort[i].m_attackerConfig.Length);
            this.m_indexAtackerPrefab = UnityEngine.Random.Range(0, this.m_attackEscort[i].m_prefabAttacker.Length);
            // A null prefab entry is skipped, which leaves that slot's chosen prefab null while
            // its config is still copied.
            if (this.m_attackEscort[i].m_prefabAttacker[this.m_indexAtackerPrefab] != null)
            {
                this.m_AttackEscortRandom[i].m_prefabAttacker[0] = this.m_attackEscort[i].m_prefabAttacker[this.m_indexAtackerPrefab];
            }
            this.m_AttackEscortRandom[i].m_attackerConfig[0] = this.m_attackEscort[i].m_attackerConfig[this.m_indexAtackerConfig];
        }
    }

    public override void OnActivateObjective()
    {
        if (this.m_AttackEscortRandom == null)
        {
            this.SelectConfig();
        }

        // With m_usePreviousPosition the escort starts where the mission handler last recorded a
        // position, but its rotation still comes from the chosen start handle.
        Vector3 escortPosition = (this.m_usePreviousPosition) ?
            MonoSingleton<MissionHandler>.Instance.LastPosition :
            this.m_EscortPosition[this.m_indexEscortPosition].GetWorldPosition(base.transform);

        MonoSingleton<TrafficManager>.Instance.CreateEscortVehicle(
            escortPosition,
            this.m_EscortPosition[this.m_indexEscortPosition].GetRotation(),
            false,
            VehicleType.EscortMe,
            this.m_maxSpeed,
            this.m_startingHealth,
            this.m_prefabEscort[this.m_indexEscortPrefab],
            this.m_nearPlayerRadius,
            this.m_reachTargetRadius,
            this.m_TargetPosition.GetWorldPosition(base.transform),
            this.OnObjectiveFailed,
            new Action(this.OnReachedTarget),
            100);

        // The new vehicle's index is read as count minus one right after creation, so no other
        // vehicle may be added between these two calls.
        int lastVehicleIndex = MonoSingleton<TrafficManager>.Instance.GetNumberOfVehicles() - 1;
        this.m_objectiveSpecialVehicles.Add(lastVehicleIndex);

        for (int i = 0; i < this.m_AttackEscortRandom.Length; i++)
        {
            // Each attacker uses the single prefab and config chosen for its slot, and every
            // tuning value comes from that config.
            MonoSingleton<TrafficManager>.Instance.CreateEscortAttackerVehicle(
                this.m_AttackEscortRandom[i].m_attackerConfig[0].m_attackerPosition.GetWorldPosition(base.transform),
                this.m_AttackEscortRandom[i].m_attackerConfig[0].m_attackerPosition.GetRotation(),
                false,
                VehicleType.AttackEscort,
                this.m_AttackEscortRandom[i].m_attackerConfig[0].m_attackerConfig.m_maxSpeed,
                this.m_AttackEscortRandom[i].m_attackerConfig[0].m_attackerConfig.m_startingHealth,
                this.m_AttackEscortRandom[i].m_attackerConfig[0].m_attackerConfig.m_attackEscortRadius,
                this.m_AttackEscortRandom[i].m_attackerConfig[0].m_attackerConfig.m_hitEscortStopTime,
                this.m_AttackEscortRandom[i].m_attackerConfig[0].m_attackerConfig.m_hitEscortDamage,
                this.m_AttackEscortRandom[i].m_prefabAttacker[0],
                null,
                this.m_AttackEscortRandom[i].m_attackerConfig[0].m_attackerConfig.m_activationTime,
                this.m_AttackEscortRandom[i].m_attackerConfig[0].m_attackerConfig.m_nearPlayerRadius,
                100);

            lastVehicleIndex = MonoSingleton<TrafficManager>.Instance.GetNumberOfVehicles() - 1;
            this.m_objectiveSpecialVehicles.Add(lastVehicleIndex);
        }

        // The arrow is created only for an active escort that is not already ending. It is keyed
        // by the escort index so that OnUpdate and OnReachedTarget can find it.
        TrafficManager.TrafficVehicleInfo vehicleInfo = MonoSingleton<TrafficManager>.Instance.GetVehicleInfo(
            MonoSingleton<TrafficManager>.Instance.GetEscortIndex());
        if (vehicleInfo.isActive && !vehicleInfo.delayedEnding)
        {
            this.m_indexArrow[MonoSingleton<TrafficManager>.Instance.GetEscortIndex()] = MonoSingleton<HUDManager>
                .Instance.InstanciateArrow(VehicleType.EscortMe);
        }
    }

    public override void OnUpdate()
    {
        // Without an arrow for the current escort index, nothing is tracked this frame.
        if (this.m_indexArrow.ContainsKey(MonoSingleton<TrafficManager>.Instance.GetEscortIndex()))
        {
            MonoSingleton<HUDManager>.Instance.ArrowCalcHudIndicator(
                MonoSingleton<TrafficManager>.Instance.getEscortPosition(),
                this.m_indexArrow[MonoSingleton<TrafficManager>.Instance.GetEscortIndex()]);

            // While the helicopter enhancer is active, a path to the escort is also requested
            // every frame.
            if (MonoSingleton<EnhancerItemStateManager>.Instance.IsActive(EEnhancerItemId.PuInCallHelicopter))
            {
                this.GetPath(MonoSingleton<TrafficManager>.Instance.GetEscortIndex());
            }
        }
    }

    /// <summary>
    /// Passed to the escort vehicle at creation as its arrival callback.
    /// </summary>
    public void OnReachedTarget()
    {
        GameObject go = null;
        // The pooled effect copies the marker position before the marker is destroyed below, and
        // it returns to the pool after 5 seconds.
        if (this.m_TargetReachedPrefab != null)
        {
            go = MonoSingleton<PoolManager>.Instance.GetInstance(this.m_TargetReachedPrefab);
            go.transform.position = this.targetPoint.transform.position;
            go.GetComponent<PoolInstanceListener>().ReleaseAfterTime(5f, false);
        }
        UnityEngine.Object.Destroy(this.targetPoint);
        MonoSingleton<HUDManager>.Instance.DescriptionNotification(1, 1, false);
        if (this.m_indexArrow.ContainsKey(MonoSingleton<TrafficManager>.Instance.GetEscortIndex()))
        {
            MonoSingleton<HUDManager>.Instance.DeleteArrow(this.m_indexArrow[MonoSingleton<TrafficManager>.Instance.GetEscortIndex()]);

        }

        // Completion is reported last, after the marker, the HUD counter and the arrow are
        // settled.
        this.OnObjectiveCompleted();
    }

    public override Vector3 GetNearestTarget()
    {
        return MonoSingleton<TrafficManager>.Instance.getEscortPosition();
    }

    /// <summary>
    /// Only the escort is deactivated here; attackers are left to DeactivateObjectiveVehicles.
    /// </summary>
    public override void DeactivateLastVehicle()
    {
        TrafficManager.TrafficVehicleInfo vehicleInfo = MonoSingleton<TrafficManager>.Instance.GetVehicleInfo(
            MonoSingleton<TrafficManager>.Instance.GetEscortIndex());
        MonoSingleton<TrafficManager>.Instance.DeactivateVehicle(vehicleInfo, true);
    }

    public override void DeactivateObjectiveVehicles()
    {
        // Each recorded vehicle is set to end with a delay rather than removed at once. The list
        // is then cleared, so a second call does nothing.
        for (int i = 0; i < this.m_objectiveSpecialVehicles.Count; i++)
        {
            int index = this.m_objectiveSpecialVehicles[i];
            MonoSingleton<TrafficManager>.Instance.SetVehicleDelayedEnding(index);
        }
        this.m_objectiveSpecialVehicles.Clear();
    }
}
