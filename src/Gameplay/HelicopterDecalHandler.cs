/*
 * Moves an object along a straight path above a player transform and starts a new random pass once
 * the timer for the current pass runs out and its renderer is not visible. PlayAnimation supplies
 * the player transform and the renderer that Init and LateUpdate use. Awake hides the object until
 * PlayAnimation runs.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class HelicopterDecalHandler : MonoBehaviour {
	[SerializeField]
	private string m_helicopterSFX = null;
	[SerializeField]
	private float m_animTime = 2.5f;

	private bool m_play=false;
	private float m_time=0f;
	private float m_totaltime=0f;

	private Transform m_playerT;

	private Vector3 m_initialPos;
	private Vector3 m_finalPos;
	private Quaternion m_initialRot;
	private Renderer m_renderer;

	public void PlayAnimation(Transform player){
		m_play = true;
		gameObject.SetActive (true);
		m_playerT = player;
		m_renderer = GetComponentInChildren<Renderer>();
		Init ();
	}

	void Awake(){
		gameObject.SetActive (false);
	}
	
	// Update is called once per frame
	void LateUpdate () {

		if (!m_play)
			return;

		m_time -= Time.deltaTime;

		// The fraction is elapsed time over m_animTime and is unclamped, so the object keeps
		// moving past the end point. With animTime 2.5, after 5 seconds t is 2, which places it 80
		// units along the path.
		transform.position =Vector3.LerpUnclamped(m_initialPos, m_finalPos, (m_totaltime - m_time)/ m_animTime);
		transform.rotation = m_initialRot;
		// A new pass starts only when no camera sees the renderer, so the jump back to the start
		// point is not seen.
		if (m_time <= 0 && !m_renderer.isVisible) {
			Init();
		}
	}


	void Init(){
		m_time = m_totaltime = Random.Range(10f, 15f);

		// The start point is 20 units behind the player and 15 units up, along a direction within
		// 45 degrees of the player's forward. The end point is 40 units further along that
		// direction, so the path passes over the player.
		Vector3 dir = Quaternion.Euler(0, Random.Range(-45f, 45f), 0) * m_playerT.forward;
		m_initialPos = m_playerT.position - dir * 20+m_playerT.up*15;
		m_finalPos = m_initialPos + dir * 40;
		m_initialRot = Quaternion.LookRotation(dir);

		if (!string.IsNullOrEmpty(m_helicopterSFX)) {
			// Stopping the sound first leaves one copy of it following the object after each
			// restart.
			MasterAudio.StopAllOfSound (m_helicopterSFX);
			MasterAudio.PlaySound3DFollowTransform (m_helicopterSFX,transform);
		}
	}
}
