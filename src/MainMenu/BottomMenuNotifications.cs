/*
 * Holds Inspector-assigned notification objects for five bottom-menu sections.
 */
using UnityEngine;

public class BottomMenuNotifications : MonoBehaviour {
	public GameObject m_districtNotification;
	public GameObject m_precintNotification;
	public GameObject m_storeNotification;
	public GameObject m_criminalNotification;
	public GameObject m_socialNotification;

}
