/*
 * Shows a temporary icon for a surprise ending. showSignalSurpriseEnding picks one of five icon
 * prefabs by ending type, and InstanceSignal clones it under this object and removes it after
 * m_iconScreenTime seconds. Values without a case show nothing, and repeated calls stack separate
 * icons.
 */
using UnityEngine;

public class SurpriseEndingContainer : MonoSingleton<SurpriseEndingContainer> {

    #region PUBLIC METHODS
    [SerializeField] private GameObject m_iconSurEndFireHydrant;
    [SerializeField] private GameObject m_iconSurEndManureTruck;
    [SerializeField] private GameObject m_iconSurEndWaterTile;
    [SerializeField] private GameObject m_iconSurEndTree;
    [SerializeField] private GameObject m_iconSurEndCarTransporter;
    [SerializeField] private float m_iconScreenTime = 5;



    public void showSignalSurpriseEnding(IdSurpiseEnding typeSurpiseEnding)
    {
        switch (typeSurpiseEnding)
        {
            case IdSurpiseEnding.CarTransporter:
                InstanceSignal(m_iconSurEndCarTransporter);
                break;
            case IdSurpiseEnding.FireHydrant:
                InstanceSignal(m_iconSurEndFireHydrant);
                break;
            case IdSurpiseEnding.ManureTruck:
                InstanceSignal(m_iconSurEndManureTruck);
                break;
            case IdSurpiseEnding.Pool_WaterTile:
                InstanceSignal(m_iconSurEndWaterTile);
                break;
            case IdSurpiseEnding.tree:
                InstanceSignal(m_iconSurEndTree);
                break;
        }
    }
    private void InstanceSignal(GameObject goSignal)
    {
        GameObject objectSignal = Instantiate(goSignal);
        // SetParent keeps the world position by default, so the local position is reset afterwards
        // to centre the icon on this object.
        objectSignal.transform.SetParent(this.transform);
        objectSignal.transform.localPosition = Vector3.zero;
        // The removal is scheduled at clone time, after 5 seconds unless the Inspector value is
        // changed.
        Destroy(objectSignal, m_iconScreenTime);
    }

        #endregion
}
