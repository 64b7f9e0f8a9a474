/*
 * Serializable pair of an object to activate and how long to display it.
 */
using UnityEngine;

[System.Serializable]
public class SplashScreenSequenceItem
{
    public GameObject m_objectToActivate;
    public float m_timeToDisplay;
}
