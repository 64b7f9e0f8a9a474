/*
 * Sets up one portrait slot: instantiates a portrait prefab from Resources under the portrait
 * holder and toggles the captured and boss markers.
 */
using UnityEngine;

public class CriminalConfig : MonoBehaviour 
{
    [SerializeField] private GameObject m_criminalPortrait;
    [SerializeField] private GameObject m_criminalStatus;
    [SerializeField] private GameObject m_bossIcon;

    public void SetCriminalPortrait(string criminalPath)
    {        
        // A null path leaves the slot without a portrait.
        if(criminalPath == null)
        {
            return;
        }

        GameObject criminalPrefab = (GameObject)Resources.Load(criminalPath);
        GameObject criminal = Instantiate(criminalPrefab);
        criminal.transform.SetParent(m_criminalPortrait.transform);
        // After parenting, the portrait is placed at the holder's origin with unit scale.
        criminal.transform.localPosition = Vector3.zero;
        criminal.transform.localScale = Vector3.one;
    }
	
    public void SetCriminalStatus(bool isCaptured)
    {
        if(isCaptured)
        {
            m_criminalStatus.SetActive(true);
        }
        else
        {
            m_criminalStatus.SetActive(false);
        }
    }

    public void SetBossStatus(bool isBoss)
    {
        m_bossIcon.SetActive(isBoss);
    }
}
