using UnityEngine;
using UnityEngine.SceneManagement;

// Loads the scene layers and the player's vehicle scene additively.
public class LoadHelper : MonoSingleton<LoadHelper>
{
	public AsyncOperation LoadLevelAdditiveAsync(string sceneName)
	{
		return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
	}
}
