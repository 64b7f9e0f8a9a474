/*
 * Fills an officer button from a Patrol. Setup keeps the patrol for subclasses, writes its name,
 * uses the definition's small banner sprite when there is one, and shows the localized name of the
 * definition's vehicle.
 */
using CardSystem;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class BasicOfficerButton : MonoBehaviour
{
    [SerializeField]
    private Text m_nameLabel;

    [SerializeField]
    private Image m_officerIconImage;

    [SerializeField]
    private Text m_vehicleName;

    [SerializeField]
    private Image m_vehicleIconImage;

    [SerializeField]
    private Text[] m_statsCountLabelArray;

    protected Patrol m_patrol;

    public void Setup(Patrol p)
    {
        this.m_patrol = p;
        this.m_nameLabel.text = p.GetName();
        Sprite spriteBannerSmall = ((PatrolCardDef)p.GetDefinition()).GetSpriteBannerSmall();
        // A null sprite leaves the icon the button already shows.
        if (spriteBannerSmall != null)
        {
            this.m_officerIconImage.sprite = spriteBannerSmall;
        }
        this.m_vehicleName.text = ScriptLocalization.Get(((PatrolCardDef)p.GetDefinition()).PatrolVehicle.NameKey, false);
    }

}
