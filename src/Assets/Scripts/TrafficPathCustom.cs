/*
 * Scene-placed traffic path data: lane count and lane spacing, a priority, and an ordered array of
 * serializable nodes.
 */
using UnityEngine;

[System.Serializable]
public class TrafficPathNode
{
	public Vector3	m_position;
	public Vector3 	m_forward;
	public NodeType m_type;
	public bool 	m_isRoadLink;
}

public class TrafficPathCustom : MonoBehaviour {
	
	public int 					m_numberOfLanes;
	public float 				m_distanceBetweenLanes;
	public int					m_pathPriority;

	public TrafficPathNode [] 	m_pathNodes;
}
