/*
 * Describes one optional mission prop. It is spawned from a pool at a handle position only when
 * the player's rank and the current district's crime rate meet the minimums and a random roll
 * passes the probability. Its tagged child colliders are then registered with the traffic manager
 * as blocking points.
 */
using UnityEngine;
using PoolSystem;
using System;

[System.Serializable]
public class MissionObject
{
	[SerializeField] private GameObject m_objectPrefab;
	public HandleCoordinates m_objectCoordinates;
	[SerializeField] private float m_minPlayerRank;
	[SerializeField] [Range(0, 100)] private float m_minCrimeRate;
	public Color m_handleColor = Color.magenta;
	[Range(0, 1)][SerializeField] private float m_probability = 1;

	public void Instatiate(Transform root) 
	{
		float crimerate = PlayerStatsManager.Instance.GetCrimeRate(GameManager.Instance.GetCurrentDriveMissionDistrict());
		float playerrank = PlayerStatsManager.Instance.GetPlayerRank();

		if (playerrank >= m_minPlayerRank &&
			crimerate >= m_minCrimeRate && UnityEngine.Random.value <= m_probability)
		{
			GameObject obj = PoolManager.Instance.GetInstance(m_objectPrefab);
			obj.transform.position = m_objectCoordinates.GetWorldPosition(root);
			obj.transform.rotation = m_objectCoordinates.GetRotation();
			// add to traffic blocking points as needed for roadblocks
			Collider[] blockpoints = obj.GetComponentsInChildren<Collider>();
			if (blockpoints != null)
			{
				Bounds blockzone = new Bounds();
				int blockzonecount = 0;
				for (int c = 0; c < blockpoints.Length; ++c) {
					if (blockpoints[c].tag != "BlockTraffic")
						continue;
					// The first tagged collider seeds the bounds, since encapsulating into a
					// default Bounds would also pull in the world origin.
					if (blockzonecount == 0) {
						blockzone = blockpoints[c].bounds;
						++blockzonecount;
					}
					else {
						blockzone.Encapsulate(blockpoints[c].bounds);
						++blockzonecount;
					}
				}
				// create a block area out of all of the child objects
				if (blockzonecount > 0) {
					Vector3 blockpos = blockzone.center;
					MonoSingleton<TrafficManager>.Instance.AddFullTileBlockPoint(blockpos, obj);
				}
				// special case for half tile blocks
				for (int c = 0; c < blockpoints.Length; ++c) {
					if (blockpoints[c].tag != "BlockTrafficHalf")
						continue;
					Vector3 blockpos = blockpoints[c].bounds.center;
					MonoSingleton<TrafficManager>.Instance.AddHalfTileBlockPoint(blockpos, obj);
					break;
				}
			}
		}
	}
}
