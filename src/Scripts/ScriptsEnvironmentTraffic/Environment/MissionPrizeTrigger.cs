using UnityEngine;
using PoolSystem;

public class MissionPrizeTrigger : MonoBehaviour
{
	[SerializeField]
	GameObject m_prizeCollectedFX;

	/// <summary>
	/// Any collider triggers this. Deactivating the object at the end stops repeat collection.
	/// </summary>
	void OnTriggerEnter(Collider collider)
	{
		MonoSingleton<MissionHandler>.Instance.m_missionRewardCollected = true;

		// INFO  yellow star always appear because the player failed or win the mission
		GameObject vfxObj = PoolManager.Instance.GetInstance(m_prizeCollectedFX);
		vfxObj.transform.position = gameObject.transform.position;
		vfxObj.SetActive(true);
		vfxObj.GetComponent<PoolInstanceListener>().ReleaseAfterTime(1.0f);

		MonoSingleton<MissionObjectiveStartPopUp>.Instance.ShowStar();
		gameObject.SetActive(false);
	}
}
