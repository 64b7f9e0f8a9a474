/*
 * Runs a move-to-goal objective: movable elements must arrive in goal areas until a set number
 * have arrived. Activation runs Init, which subscribes to each element's arrival event and counts
 * elements and goals. The objective only runs with at least one element, at least one goal, and no
 * fewer elements than it needs. Each frame, optional HUD arrows point at the nearest active
 * element and the nearest goal. Each arrival updates the HUD counter and checks for completion.
 */
using System.Collections;
using UnityEngine;

public class MoveObjective : TrackableMissionObjective
{
    private const string m_popupTitleText = "OBJ7_Titl";

    private const string m_popupDescriptionText = "OBJ7_Desc";

    public MoveToGoalElement[] m_moveToGoalObjects;

    public GoalElement[] m_goalObjects;

    public bool m_showNearElementArrow;

    public bool m_showNearGoalArrow;

    /// <summary>
    /// Set by Init only when the scene setup can satisfy m_elementsToWin; while it is false,
    /// OnActivateObjective and OnUpdate do nothing.
    /// </summary>
    private bool m_objectiveDefined;

    /// <summary>
    /// Last nearest-element position found by UpdateArrows; it stays the zero vector until the
    /// element arrow has been updated once.
    /// </summary>
    private Vector3 m_nearestElementPos;

    private Vector3 m_nearestGoalPos;

    private int m_moveToGoalElements;

    private int m_goalElements;

    private bool m_objectiveComplete;

    public int m_elementsToWin;

    private int m_elementsInGoalCounter;

    private void Start()
    {
    }

    public override EMissionType GetObjectiveType()
    {
        return EMissionType.eMoveToGoal;
    }

    public override void ShowObjectiveDescription()
    {
        MonoSingleton<HUDManager>.Instance.DescriptionNotification(this.m_elementsToWin, 0, false);
        MonoSingleton<MissionObjectiveStartPopUp>.Instance.ShowObjectivePopup(m_popupTitleText, m_popupDescriptionText, EMissionType.eMoveToGoal, EMissionSubType.eNone);
    }

    public override ArrayList GetAllVehicles()
    {
        return new ArrayList
        {
            EMissionType.eMoveToGoal
        };
    }

    /// <summary>
    /// Null entries are skipped for both subscription and counting. For example, 4 elements, 2
    /// goals and m_elementsToWin 3 define the objective; with m_elementsToWin 5 it stays undefined.
    /// </summary>
    private void Init()
    {
        if (this.m_moveToGoalObjects == null
            || this.m_moveToGoalObjects.Length <= 0)
        {
            return;
        }

        if (this.m_goalObjects == null
            || this.m_goalObjects.Length <= 0)
        {
            return;
        }

        this.m_elementsInGoalCounter = 0;

        bool areObjectsDefined = false;

        for (int i = 0; i < m_moveToGoalObjects.Length; i++)
        {
            if (this.m_moveToGoalObjects[i] == null)
            {
                continue;
            }
            this.m_moveToGoalObjects[i].m_reachedGoalAction += OnReachedGoal;
            this.m_moveToGoalElements++;
        }

        for (int i = 0; i < this.m_goalObjects.Length; i++)
        {
            if (this.m_goalObjects[i] == null)
            {
                continue;
            }
            this.m_goalElements++;
        }

        areObjectsDefined = (this.m_moveToGoalElements > 0
            && this.m_moveToGoalElements >= this.m_elementsToWin
            && this.m_goalElements > 0);

        if (areObjectsDefined)
        {
            this.m_objectiveDefined = true;
        }
    }

    public override void OnActivateObjective()
    {
        this.Init();

        if (!this.m_objectiveDefined)
        {
            return;
        }

        // Arrow slot 0 tracks the nearest element and slot 1 the nearest goal; UpdateArrows and
        // CheckObjectiveCompleted rely on these keys.
        if (this.m_showNearElementArrow)
        {
            m_indexArrow[0] = MonoSingleton<HUDManager>.Instance.InstanciateArrow(
                    VehicleType.Suspect);
        }

        if (this.m_showNearGoalArrow)
        {
            m_indexArrow[1] = MonoSingleton<HUDManager>.Instance.InstanciateArrow(
                    VehicleType.EscortMe);
        }
    }

    public override void OnUpdate()
    {
        if (!this.m_objectiveDefined)
        {
            return;
        }

        this.UpdateArrows();
    }

    private void UpdateArrows()
    {
        Vector3 playerPos = MissionHandler.s_playerTransform.position;
        Vector3 objPos;
        float distance;

        // Squared distances are compared, which keeps the same ordering without a square root.
        float minDistance = float.PositiveInfinity;
        bool found = false;

        if (this.m_showNearElementArrow)
        {
            for (int i = 0; i < m_moveToGoalObjects.Length; i++)
            {
                if (m_moveToGoalObjects[i] == null
                    || !m_moveToGoalObjects[i].IsActive)
                {
                    continue;
                }

                found = true;

                objPos = this.m_moveToGoalObjects[i].transform.position;
                distance = (playerPos - objPos).sqrMagnitude;
                if (distance < minDistance)
                {
                    minDistance = distance;
                    this.m_nearestElementPos = objPos;
                }
            }

            // When no active element remains, the arrow is deleted and its flag cleared, so later
            // frames and CheckObjectiveCompleted skip slot 0.
            if (!found)
            {
                this.m_showNearElementArrow = false;
                MonoSingleton<HUDManager>.Instance.DeleteArrow(m_indexArrow[0]);
            }
            else
            {
                MonoSingleton<HUDManager>.Instance.ArrowCalcHudIndicator(m_nearestElementPos,
                    m_indexArrow[0]);

                // While the helicopter enhancer is active, a path from the player to the nearest
                // element is requested, passing 0.
                if (MonoSingleton<EnhancerItemStateManager>.Instance.IsActive(EEnhancerItemId.PuInCallHelicopter))
                {
                    GetPath(MissionHandler.s_playerTransform.position, m_nearestElementPos, 0);
                }
            }
        }

        minDistance = float.PositiveInfinity;
        found = false;

        if (this.m_showNearGoalArrow)
        {
            // Goals are filtered only for null, whereas elements must also be active.
            for (int i = 0; i < m_goalObjects.Length; i++)
            {
                if (m_goalObjects[i] == null)
                {
                    continue;
                }

                found = true;

                objPos = this.m_goalObjects[i].transform.position;
                distance = (playerPos - objPos).sqrMagnitude;
                if (distance < minDistance)
                {
                    minDistance = distance;
                    this.m_nearestGoalPos = objPos;
                }
            }

            if (!found)
            {
                this.m_showNearGoalArrow = false;
                MonoSingleton<HUDManager>.Instance.DeleteArrow(m_indexArrow[1]);
            }
            else
            {
                MonoSingleton<HUDManager>.Instance.ArrowCalcHudIndicator(m_nearestGoalPos,
                    m_indexArrow[1]);
            }
        }
    }

    private void CheckObjectiveCompleted()
    {
        // The completion callback fires before m_objectiveComplete is set. Arrows are deleted only
        // if their flags show they still exist.
        if (m_elementsInGoalCounter >= m_elementsToWin)
        {
            this.OnObjectiveCompleted();
            m_objectiveComplete = true;

            if (this.m_showNearElementArrow)
            {
                MonoSingleton<HUDManager>.Instance.DeleteArrow(m_indexArrow[0]);
            }

            if (this.m_showNearGoalArrow)
            {
                MonoSingleton<HUDManager>.Instance.DeleteArrow(m_indexArrow[1]);
            }
        }
    }

    /// <summary>
    /// Returns the cached nearest element, not the nearest goal.
    /// </summary>
    public override Vector3 GetNearestTarget()
    {
        return this.m_nearestElementPos;
    }

    private void OnReachedGoal(MoveToGoalElement element)
    {
        // Arrivals after completion are ignored, so the counter stops and the completion callback
        // fires at most once.
        if (m_objectiveComplete)
        {
            return;
        }

        m_elementsInGoalCounter++;
        // The HUD shows progress as the total needed and the count so far, for example 3 and 1
        // after the first arrival.
        MonoSingleton<HUDManager>.Instance.DescriptionNotification(this.m_elementsToWin,
            this.m_elementsInGoalCounter, false);

        this.CheckObjectiveCompleted();
    }
}
