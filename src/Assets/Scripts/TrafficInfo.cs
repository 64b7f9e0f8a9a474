/*
 * Registers the tile's road type, transform and paths with the traffic manager at start, then
 * destroys its own object.
 */
using UnityEngine;

public class TrafficInfo : MonoBehaviour {
	//Traffic prefab
	public TrafficRoadType m_roadType;
	public TrafficPathCustom[] m_trafficPaths;
	void Start () {
		if (MonoSingleton<TrafficManager>.Instance != null && m_trafficPaths != null) {
			MonoSingleton<TrafficManager>.Instance.RegisterTrafficTile (m_roadType, transform, m_trafficPaths);
		}

		// This runs even when registration is skipped.
		GameObject.Destroy (gameObject);
	}
}
