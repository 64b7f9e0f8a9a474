using UnityEngine;

namespace PoolSystem
{
	// On every pooled instance: gives it back to its pool (deactivates it) once the time asked for has passed; a timer
	// left when it is released some other way is dropped.
	public class PoolInstanceListener : MonoBehaviour
	{
		private float m_releaseTimer = -1.0f;
		private bool m_realTime;

		public void ReleaseAfterTime(float time, bool realTime = false)
		{
			m_releaseTimer = time;
			m_realTime = realTime;
		}

		private void OnDisable()
		{
			if (!gameObject.activeSelf)
			{
				m_releaseTimer = -1.0f;
			}
		}

		private void Update()
		{
			if (m_releaseTimer < 0.0f)
			{
				return;
			}
			m_releaseTimer -= m_realTime ? Time.unscaledDeltaTime : Time.deltaTime;
			if (m_releaseTimer <= 0.0f)
			{
				m_releaseTimer = -1.0f;
				gameObject.SetActive(false);
			}
		}
	}
}
