using System.Collections;
using UnityEngine;

// The boot scene's start: keeps the boot scene's managers and loading screen through the game, sets up the economy data,
// the game data loader, the save (loaded before GameManager counts the session) and Facebook, then shows the splash items in turn.
public class BootManager : MonoSingleton<BootManager>
{
	public delegate void SplashFinishedHandler();

	[SerializeField]
	private SplashScreenSequenceItem[] m_splashScreenSequence;

	[SerializeField]
	private GameObject m_loadingCanvas;

	public event SplashFinishedHandler OnSplashFinished;

	protected override void OnAwake()
	{
		foreach (GameObject root in gameObject.scene.GetRootGameObjects())
		{
			DontDestroyOnLoad(root);
		}
		GameManager.SetLoadingCanvas(m_loadingCanvas);
		GameManager.ShowLoadingScreen(true);
	}

	public IEnumerator ExecuteSplashScreenSequence()
	{
		EconomyDataMgr economyDataMgr = PersistentSingletonComponent<EconomyDataMgr>.InstanceLazy;
		economyDataMgr.Init();
		economyDataMgr.Load();
		CardSystem.DataJsonLoader.Init();
		PersistentSingletonComponent<SaveDataManager>.InstanceLazy.SetupSaveSystem();
		PersistentSingletonComponent<FacebookManager>.InstanceLazy.FBInit();
		foreach (SplashScreenSequenceItem item in m_splashScreenSequence)
		{
			item.m_objectToActivate.SetActive(true);
			yield return new WaitForSeconds(item.m_timeToDisplay);
			item.m_objectToActivate.SetActive(false);
		}
		if (OnSplashFinished != null)
		{
			OnSplashFinished();
		}
	}
}
