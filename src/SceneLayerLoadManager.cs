/*
 * SceneLayerLoadManager assembles a mission scene. It additively loads the selected patrol's
 * vehicle scene, then each configured layer scene in order. It can reparent each layer's root
 * object under a named parent. After two extra frames it marks loading finished and raises
 * OnSceneFinishedLoadingEvent, which GameManager uses to start the mission.
 */
using System;
using System.Collections;
using UnityEngine;

public class SceneLayerLoadManager : MonoSingleton<SceneLayerLoadManager>
{
	[Serializable]
	public class LayerLoadInfo
	{
		public string m_layerSceneName;

		public string m_layerName;

		/// <summary>
		/// Optional; when empty the layer's objects stay where the loaded scene put them.
		/// </summary>
		public string m_parentGameObjectName;
	}

	public delegate void OnSceneFinishedLoadingHander();

	public const string SCENE_LAYER_LOAD_INFO = "_SceneLayerLoadInfo_";

	[SerializeField]
	private SceneLayerLoadManager.LayerLoadInfo[] m_layerLoadInfos;

	/// <summary>
	/// Caches objects by name across layers so repeated GameObject.Find calls are avoided; rebuilt
	/// on each LoadSceneLayers.
	/// </summary>
	private Hashtable layerName2GameObject;

	private bool m_loadFinished;

	public bool HasLoadFinished
	{
		get
		{
			return this.m_loadFinished;
		}
	}

	public event SceneLayerLoadManager.OnSceneFinishedLoadingHander OnSceneFinishedLoadingEvent;

	/// <summary>
	/// The player vehicle loads first, before any layer. The two empty frames let the loaded
	/// scenes' own startup run before listeners are told loading finished.
	/// </summary>
	protected IEnumerator Start()
	{
		yield return base.StartCoroutine(this.LoadPlayer());
		yield return base.StartCoroutine(this.LoadSceneLayers());
		yield return null;
		yield return null;
		this.OnSceneFinishedLoading();
		yield break;
	}

	public static GameObject GetSceneLayerLoadInfoGameObject()
	{
		return GameObject.Find(SCENE_LAYER_LOAD_INFO);
	}

	public SceneLayerLoadManager.LayerLoadInfo[] GetLayerLoadInfos()
	{
		return this.m_layerLoadInfos;
	}

	public void SetLayerLoadInfos(SceneLayerLoadManager.LayerLoadInfo[] layerLoadInfos)
	{
		this.m_layerLoadInfos = layerLoadInfos;
	}

	/// <summary>
	/// Looks up the layer root and its parent by name, first in the cache and then with
	/// GameObject.Find. A name missing from the loaded scenes leaves a null that the final reparent
	/// line dereferences.
	/// </summary>
	private void ReattachGameObject(SceneLayerLoadManager.LayerLoadInfo lli)
	{
		GameObject layerGameObject = null;
		if (this.layerName2GameObject.ContainsKey(lli.m_layerName))
		{
			layerGameObject = (GameObject)this.layerName2GameObject[lli.m_layerName];
		}
		else
		{
			layerGameObject = GameObject.Find(lli.m_layerName);
			if (layerGameObject != null)
			{
				this.layerName2GameObject[lli.m_layerName] = layerGameObject;
			}
		}
		GameObject parentGameObject = null;
		if (this.layerName2GameObject.ContainsKey(lli.m_parentGameObjectName))
		{
			parentGameObject = (GameObject)this.layerName2GameObject[lli.m_parentGameObjectName];
		}
		else
		{
			parentGameObject = GameObject.Find(lli.m_parentGameObjectName);
			if (parentGameObject != null)
			{
				this.layerName2GameObject[lli.m_parentGameObjectName] = parentGameObject;
			}
		}
		layerGameObject.transform.parent = parentGameObject.transform;
	}

	private IEnumerator LoadSceneLayers()
	{
		this.layerName2GameObject = new Hashtable();
		SceneLayerLoadManager.LayerLoadInfo[] array = this.m_layerLoadInfos;
		for (int i = 0; i < array.Length; i++)
		{
			SceneLayerLoadManager.LayerLoadInfo lli = array[i];
			// Without a LoadHelper the remaining layers are skipped, and Start still goes on to
			// raise the finished event.
			if (MonoSingleton<LoadHelper>.Instance == null)
			{
				yield break;
			}
			yield return MonoSingleton<LoadHelper>.Instance.LoadLevelAdditiveAsync(lli.m_layerSceneName);
			if (!string.IsNullOrEmpty(lli.m_parentGameObjectName))
			{
				this.ReattachGameObject(lli);
			}
		}
		yield break;
	}

	private IEnumerator LoadPlayer()
	{
		// Reads the vehicle scene path from the selected patrol in GameManager's mission context,
		// so StartDriveMission must have run.
		string carPath = ((CardSystem.PatrolCardDef)MonoSingleton<GameManager>.Instance.GetSelectedPatrol().GetDefinition()).PatrolVehicle.VehiclePrefabPath;
		yield return MonoSingleton<LoadHelper>.Instance.LoadLevelAdditiveAsync(carPath);
		yield break;
	}

	private void OnSceneFinishedLoading()
	{
		this.m_loadFinished = true;
		if (this.OnSceneFinishedLoadingEvent != null)
		{
			this.OnSceneFinishedLoadingEvent();
		}
	}
}
