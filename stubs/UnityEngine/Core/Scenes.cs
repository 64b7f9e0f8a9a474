// Stand-in for UnityEngine.SceneManagement (Unity engine): no scene files exist; a scene is built by the builder
// the host registered under its name (StandIn/Engine.RegisterScene). Single mode destroys what is not
// DontDestroyOnLoad; additive mode adds. Loads take effect at the start of the next frame.
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		internal readonly SceneData m_data;

		internal Scene(SceneData data)
		{
			m_data = data;
		}

		public GameObject[] GetRootGameObjects()
		{
			return m_data == null ? new GameObject[0] : m_data.m_roots.ToArray();
		}
	}

	public static class SceneManager
	{
		public static int sceneCount
		{
			get { return Engine.s_scenes.FindAll(s => s != Engine.s_ddolScene).Count; }
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			Engine.QueueLoad(null, sceneBuildIndex, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return Engine.QueueLoad(sceneName, -1, LoadSceneMode.Single, true);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			return Engine.QueueLoad(sceneName, -1, mode, true);
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			return Engine.QueueLoad(null, sceneBuildIndex, LoadSceneMode.Single, true);
		}
	}
}
