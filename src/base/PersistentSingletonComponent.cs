using UnityEngine;

// Base of the game's managers that live through the whole game: kept across scene loads.
public class PersistentSingletonComponent<T> : MonoBehaviour where T : PersistentSingletonComponent<T>
{
	private static T s_instance;

	// The existing instance, or null.
	public static T InstanceDirect
	{
		get { return s_instance; }
	}

	// The existing instance, created on a persistent object when there is none.
	public static T InstanceLazy
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<T>();
			}
			return s_instance;
		}
	}

	private void Awake()
	{
		if (s_instance != null && s_instance != this)
		{
			Destroy(this);
			return;
		}
		s_instance = (T)this;
		DontDestroyOnLoad(gameObject);
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}
}
