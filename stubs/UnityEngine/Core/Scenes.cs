// Stand-in for UnityEngine.SceneManagement (Unity engine): no scene files exist; a scene is built by the builder
// the host registered under its name (StandIn/Engine.RegisterScene). Single mode destroys what is not
// DontDestroyOnLoad; additive mode adds. Loads take effect at the start of the next frame.
using System;
using System.Collections.Generic;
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

		public string name
		{
			get { return m_data == null ? null : m_data.m_name; }
		}

		public string path
		{
			get { return m_data == null ? null : "Assets/Scenes/" + m_data.m_name + ".unity"; }
		}

		public int buildIndex
		{
			get { return m_data == null ? -1 : m_data.m_buildIndex; }
		}

		public bool isLoaded
		{
			get { return m_data != null && m_data.m_isLoaded; }
		}

		public int handle
		{
			get { return m_data == null ? 0 : m_data.m_handle; }
		}

		public int rootCount
		{
			get { return m_data == null ? 0 : m_data.m_roots.Count; }
		}

		public bool IsValid()
		{
			return m_data != null;
		}

		public GameObject[] GetRootGameObjects()
		{
			return m_data == null ? new GameObject[0] : m_data.m_roots.ToArray();
		}

		public static bool operator ==(Scene a, Scene b)
		{
			return a.m_data == b.m_data;
		}

		public static bool operator !=(Scene a, Scene b)
		{
			return a.m_data != b.m_data;
		}

		public override bool Equals(object other)
		{
			return other is Scene s && s.m_data == m_data;
		}

		public override int GetHashCode()
		{
			return handle;
		}
	}

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static event Action<Scene> sceneUnloaded;

		public static int sceneCount
		{
			get { return Engine.s_scenes.FindAll(s => s != Engine.s_ddolScene).Count; }
		}

		public static int sceneCountInBuildSettings
		{
			get { return Engine.SceneCountInBuildSettings; }
		}

		internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			sceneLoaded?.Invoke(scene, mode);
		}

		public static Scene GetActiveScene()
		{
			return new Scene(Engine.s_activeScene);
		}

		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded)
			{
				return false;
			}
			Engine.s_activeScene = scene.m_data;
			return true;
		}

		public static Scene GetSceneAt(int index)
		{
			List<SceneData> scenes = Engine.s_scenes.FindAll(s => s != Engine.s_ddolScene);
			return new Scene(scenes[index]);
		}

		public static Scene GetSceneByName(string name)
		{
			return new Scene(Engine.s_scenes.Find(s => s.m_name == name));
		}

		public static Scene GetSceneByBuildIndex(int buildIndex)
		{
			return new Scene(Engine.s_scenes.Find(s => s.m_buildIndex == buildIndex && s != Engine.s_ddolScene));
		}

		public static void LoadScene(string sceneName)
		{
			Engine.QueueLoad(sceneName, -1, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Engine.QueueLoad(sceneName, -1, mode);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			Engine.QueueLoad(null, sceneBuildIndex, LoadSceneMode.Single);
		}

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
		{
			Engine.QueueLoad(null, sceneBuildIndex, mode);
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

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
		{
			return Engine.QueueLoad(null, sceneBuildIndex, mode, true);
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			return UnloadSceneAsync(GetSceneByName(sceneName));
		}

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			AsyncOperation op = new AsyncOperation();
			if (scene.IsValid())
			{
				Engine.UnloadScene(scene.m_data);
				sceneUnloaded?.Invoke(scene);
			}
			op.Complete();
			return op;
		}

		public static void MoveGameObjectToScene(GameObject go, Scene scene)
		{
			if (go.transform.parent != null || !scene.IsValid())
			{
				return;
			}
			go.m_scene?.m_roots.Remove(go);
			scene.m_data.m_roots.Add(go);
			foreach (Transform t in Engine.Subtree(go.transform))
			{
				t.gameObject.m_scene = scene.m_data;
			}
		}
	}
}
