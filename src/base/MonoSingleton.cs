using UnityEngine;

// Base of the game's scene singletons: Instance is the live component or null, never created on demand.
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
	private static T s_instance;

	public static T Instance
	{
		get { return s_instance; }
	}

	private void Awake()
	{
		s_instance = (T)this;
		OnAwake();
	}

	protected virtual void OnAwake()
	{
	}

	private void OnDestroy()
	{
		DoOnDestroy();
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	protected virtual void DoOnDestroy()
	{
	}
}
