using System.Collections.Generic;
using UnityEngine;

// Calls DoUpdate(deltaTime) on every enabled UpdateManagerBehaviour once a frame; created with the first one.
public class UpdateManager : MonoBehaviour
{
	private static UpdateManager s_instance;

	private readonly List<UpdateManagerBehaviour> m_behaviours = new List<UpdateManagerBehaviour>();

	public static void Register(UpdateManagerBehaviour behaviour)
	{
		if (s_instance == null)
		{
			GameObject go = new GameObject("UpdateManager");
			DontDestroyOnLoad(go);
			s_instance = go.AddComponent<UpdateManager>();
		}
		if (!s_instance.m_behaviours.Contains(behaviour))
		{
			s_instance.m_behaviours.Add(behaviour);
		}
	}

	public static void Unregister(UpdateManagerBehaviour behaviour)
	{
		if (s_instance != null)
		{
			s_instance.m_behaviours.Remove(behaviour);
		}
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;
		foreach (UpdateManagerBehaviour behaviour in m_behaviours.ToArray())
		{
			if (behaviour != null && behaviour.isActiveAndEnabled)
			{
				behaviour.DoUpdate(deltaTime);
			}
		}
	}
}
