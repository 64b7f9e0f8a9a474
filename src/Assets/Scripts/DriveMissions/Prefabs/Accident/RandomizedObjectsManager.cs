using UnityEngine;

/// <summary>
/// This class instantiates a randomized list of objects at the beginning of a mission.
/// Useful for adding a random placement to an unknown prefab (directory of random objects, etc.).
/// </summary>
[ExecuteInEditMode]
public class RandomizedObjectsManager : MonoBehaviour
{
    public MissionObject[] m_objectsList;

    void Start ()
    {
        // Training missions get no randomized objects. When no GameManager instance exists, the
        // objects are always created.
        if(GameManager.Instance != null)
        {
            DriveMissionConfig config = GameManager.Instance.GetCurrentMissionConfig();
            if(config != null && config.IsTrainingMissionType())
            {
                return;
            }
        }

        foreach (MissionObject mo in m_objectsList)
        {
            mo.Instatiate(transform);
        }
    }
}
