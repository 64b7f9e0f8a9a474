// Stand-in for SwrveComponent (Swrve analytics SDK for Unity): no network. Its SDK logs every event with
// UnityEngine.Debug.Log as "[Swrve] name {key=value, ...}".
// Instance is the component of the scene, or one made (kept across scene loads) when there is none.
using UnityEngine;

public class SwrveComponent : MonoBehaviour
{
	private static SwrveComponent s_instance;

	public SwrveSDK SDK = new SwrveSDK();

	public static SwrveComponent Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = FindObjectOfType<SwrveComponent>();
				if (s_instance == null)
				{
					GameObject go = new GameObject("SwrveComponent");
					DontDestroyOnLoad(go);
					s_instance = go.AddComponent<SwrveComponent>();
				}
			}
			return s_instance;
		}
	}

	private void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}
}
