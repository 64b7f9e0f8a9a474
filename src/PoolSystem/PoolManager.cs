using System.Collections.Generic;
using UnityEngine;

namespace PoolSystem
{
	// The scene's object pools, one per prefab: an instance is handed out active and goes back when it is deactivated.
	public class PoolManager : MonoSingleton<PoolManager>
	{
		private Dictionary<GameObject, PoolHandler> m_pools = new Dictionary<GameObject, PoolHandler>();

		public PoolHandler GetPoolHandler(GameObject prefab)
		{
			PoolHandler handler;
			if (!m_pools.TryGetValue(prefab, out handler))
			{
				handler = new PoolHandler(prefab);
				m_pools[prefab] = handler;
			}
			return handler;
		}

		public GameObject GetInstance(GameObject prefab)
		{
			return GetPoolHandler(prefab).GetInstance();
		}
	}
}
