/*
 * Component that attaches one public integer identifier to its GameObject.
 */
using UnityEngine;

public class GoalElement : MonoBehaviour
{
	public int m_goalElementId;
}
