using System.Collections.Generic;
using UnityEngine;

namespace PoolSystem
{
	// The instances of one prefab: a free (inactive) one is reused, else a new one is made at the scene's root.
	public class PoolHandler
	{
		private GameObject m_prefab;
		private List<GameObject> m_instances = new List<GameObject>();

		public PoolHandler(GameObject prefab)
		{
			m_prefab = prefab;
		}

		public GameObject GetInstance()
		{
			GameObject instance = null;
			for (int i = m_instances.Count - 1; i >= 0; i--)
			{
				if (m_instances[i] == null)
				{
					m_instances.RemoveAt(i);
				}
				else if (!m_instances[i].activeSelf)
				{
					instance = m_instances[i];
					break;
				}
			}
			if (instance == null)
			{
				instance = Object.Instantiate(m_prefab);
				instance.name = m_prefab.name;
				if (instance.GetComponent<PoolInstanceListener>() == null)
				{
					instance.AddComponent<PoolInstanceListener>();
				}
				m_instances.Add(instance);
			}
			instance.SetActive(true);
			return instance;
		}
	}
}
