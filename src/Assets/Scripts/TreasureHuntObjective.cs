/*
 * Places treasure pickups on random traffic path points when the objective activates, and
 * completes the objective once enough treasure value is collected. OnActivateObjective picks the
 * points and instantiates prefabs, OnUpdate steers the HUD arrow to the nearest remaining
 * treasure, and OnTreasureCollected adds time and value for each pickup. Reaching the required
 * value completes the objective; running out of treasures first fails it.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreasureHuntObjective : TrackableMissionObjective
{
		private const string m_popupTitleText = "OBJ11_Titl"; //Treasure Chest
		private const string m_popupDescriptionText = "OBJ11_Desc"; //Collect all of the treasures

    [System.Serializable]
    public class TreasureInfo
    {
      public TreasurePoint m_treasurePrefab;
      public int m_randomWeight;
    }

    public TreasureInfo[] m_treasureInfoArray = null;

    /// <summary>
    /// Sum of the weights after Start has raised each one to at least 1.
    /// </summary>
    private int m_totalRandomWeight = 0;

    [SerializeField]
    private int m_generatedTreasure = 0;

    [SerializeField]
    private int m_requiredTreasure = 0;

    private int m_treasuresCollected = 0;

    private Vector3 m_nearestTreasurePos;

    private List<GameObject> m_treasurePointList = new List<GameObject>();

    /// <summary>
    /// Normalises inspector values. Each weight becomes at least 1, a negative generated count
    /// becomes 0, and the required count is clamped into 0..generated, so required 12 with 8
    /// generated becomes 8.
    /// </summary>
    void Start()
    {
      m_totalRandomWeight = 0;

      if(m_treasureInfoArray != null && m_treasureInfoArray.Length > 0)
      {
        for(int i = 0; i < m_treasureInfoArray.Length; i++)
        {
          if(m_treasureInfoArray[i].m_randomWeight < 1)
          {
            m_treasureInfoArray[i].m_randomWeight = 1;
          }
          m_totalRandomWeight += m_treasureInfoArray[i].m_randomWeight;
        }
      }

      if(m_generatedTreasure <= 0)
      {
        m_generatedTreasure = 0;
      }
      m_requiredTreasure = Mathf.Clamp(m_requiredTreasure, 0, m_generatedTreasure);
		}

    public override EMissionType GetObjectiveType()
    {
        return EMissionType.eTreasureHunt;
    }

    public override void ShowObjectiveDescription()
    {
        MonoSingleton<HUDManager>.Instance.DescriptionNotification(m_requiredTreasure, 0, false);
        MonoSingleton<MissionObjectiveStartPopUp>.Instance.ShowObjectivePopup(m_popupTitleText, 
                                                                              m_popupDescriptionText,
                                                                              EMissionType.eTreasureHunt,
                                                                              EMissionSubType.eNone);
    }

		public override System.Collections.ArrayList GetAllVehicles()
    {
      return new System.Collections.ArrayList() {
                               EMissionType.eTreasureHunt,
      };
    }	

    public override void OnActivateObjective()
    {
        m_treasuresCollected = 0;

        int treasuresPreffabCount = m_treasureInfoArray.Length;
        if(treasuresPreffabCount <= 0)
        {
            return;
        }

        List<Vector3> pointsList = new List<Vector3>();

        // The traffic manager may return fewer points than requested, and the returned count is
        // the number placed. Required is lowered to match: asking for 10, getting 6, with required
        // 8, leaves 6 and 6.
        int realTreasureToCreate = MonoSingleton<TrafficManager>.Instance.GetRandomPathPoints(m_generatedTreasure, pointsList, 0.0f);

        if(realTreasureToCreate < m_generatedTreasure)
        {
            m_generatedTreasure = realTreasureToCreate;
            if(m_requiredTreasure > m_generatedTreasure)
            {
                m_requiredTreasure = m_generatedTreasure;
            }
        }
        

        int treasures = 0;

        // Prefabs are used in array order, each for as many consecutive treasures as its weight,
        // wrapping around. With weights 2 and 1, five treasures use prefabs 0, 0, 1, 0, 0.
        int randomGalleryIndex = 0;
        int maxRandomWeight = m_treasureInfoArray[randomGalleryIndex].m_randomWeight;

        for(int i = 0; i < realTreasureToCreate; i++)
        {
            TreasurePoint treasurePoint = GameObject.Instantiate(m_treasureInfoArray[randomGalleryIndex].m_treasurePrefab);
            treasurePoint.m_collectedAction += OnTreasureCollected;
            treasurePoint.transform.position = pointsList[i];
            treasurePoint.gameObject.SetActive(true);
            m_treasurePointList.Add(treasurePoint.gameObject);
            ++treasures;
            if(treasures == maxRandomWeight)
            {
                treasures = 0;
                randomGalleryIndex = (randomGalleryIndex+1)%treasuresPreffabCount;
                maxRandomWeight = m_treasureInfoArray[randomGalleryIndex].m_randomWeight;
            }
        }

        m_indexArrow[0] = MonoSingleton<HUDManager>.Instance.InstanciateArrow(VehicleType.EscortMe);
    }

    /// <summary>
    /// Searches active treasures by squared distance; when none are active, the last found position
    /// is kept.
    /// </summary>
    public override void OnUpdate()
    {
        Vector3 playerPosition = MissionHandler.s_playerTransform.position;
        int listCount = m_treasurePointList.Count;
        float distanceToTarget = 0.0f;
        float minorDistance = Mathf.Infinity;
        Vector3 targetPosition;
        for(int i = 0; i < listCount; i++)
        {
            if(!m_treasurePointList[i].gameObject.activeSelf)
            {
                continue;
            }

            targetPosition = m_treasurePointList[i].transform.position;
            distanceToTarget = Vector3.SqrMagnitude(playerPosition-targetPosition);
            if(distanceToTarget < minorDistance)
            {
                minorDistance = distanceToTarget;
                m_nearestTreasurePos = targetPosition;
            }
        }

        MonoSingleton<HUDManager>.Instance.ArrowCalcHudIndicator(m_nearestTreasurePos, m_indexArrow[0]);

        if(MonoSingleton<EnhancerItemStateManager>.Instance.IsActive(EEnhancerItemId.PuInCallHelicopter))
        {
            GetPath(MissionHandler.s_playerTransform.position, m_nearestTreasurePos, 0);
        }
    }

    public override Vector3 GetNearestTarget()
    {
        return m_nearestTreasurePos;
    }

    /// <summary>
    /// Unsubscribes first, so this handler is not called again by the same pickup. Value may be
    /// negative, but the total never drops below zero. Reaching the requirement deletes the arrow,
    /// hides every remaining treasure, caps the shown total at the requirement and completes the
    /// objective.
    /// </summary>
    private void OnTreasureCollected(TreasurePoint collected, int timeBonus, int treasureValue)
    {
        collected.m_collectedAction -= OnTreasureCollected;

        if(timeBonus != 0)
        {
            AddTime(timeBonus);
        }

        if(treasureValue != 0)
        {
            m_treasuresCollected += treasureValue;

            if(m_treasuresCollected < 0)
            {
                m_treasuresCollected = 0;
            }
            else if(m_treasuresCollected >= m_requiredTreasure)
            {
                MonoSingleton<HUDManager>.Instance.DeleteArrow(m_indexArrow[0]);
                m_treasuresCollected = m_requiredTreasure;

                foreach(GameObject treasureGo in m_treasurePointList)
                {
                    treasureGo.gameObject.SetActive(false);
                }
                MonoSingleton<HUDManager>.Instance.DescriptionNotification(m_requiredTreasure, m_treasuresCollected, false);

                m_treasurePointList.Clear();

                OnObjectiveCompleted();
                return;
            }

            MonoSingleton<HUDManager>.Instance.DescriptionNotification(m_requiredTreasure, m_treasuresCollected, false);
        }

        collected.gameObject.SetActive(false);
        // When the last treasure is taken without reaching the requirement, the list empties and
        // the objective fails.
        m_treasurePointList.Remove(collected.gameObject);
        if(m_treasurePointList.Count <= 0)
        {
            OnObjectiveFailed();
        }
    }
}
