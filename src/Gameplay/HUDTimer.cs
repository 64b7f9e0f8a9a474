/*
 * Formats a count of seconds into a minutes:seconds label and switches a low-time alert on or off,
 * showing the timer object on the first update and hiding it on reset. A bonus-time effect is
 * switched on and then turned off two seconds later by a coroutine.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HUDTimer : MonoBehaviour {

	[SerializeField]
	private GameObject m_earnTimeFX = null;
	[SerializeField]
	public Text m_timeLeftText = null;
	[SerializeField]
	private GameObject m_alertTimeLight = null;

	private Vector3 m_sizeTextTimer;

	/// <summary>
	/// Records whether the alert is on, so the light and enlarge steps run only when the
	/// running-out flag changes, not on every update.
	/// </summary>
	private bool m_isMinTimeActivated = false;
	// Use this for initialization
	void Start () {
		m_sizeTextTimer = m_timeLeftText.transform.localScale;
	}
	
	public void UpdateTimer(int currentTime, bool timeRunningOut) {
		if (!this.gameObject.activeSelf){
			this.gameObject.SetActive(true);
		}
		// Example: 125 gives 2 and 5, shown as "2:05"; seconds are padded to two digits but
		// minutes are not.
		int minutes = currentTime / 60;
		int seconds = currentTime % 60;
		
		string currentTimeString = string.Format("{0}:{1:00}", minutes, seconds);
		m_timeLeftText.text = currentTimeString;
		if (timeRunningOut && !m_isMinTimeActivated){
			m_alertTimeLight.SetActive(true);
			// Scales the text's parent to 1.25 times the scale read from the text in Start, so
			// (1,1,1) becomes (1.25,1.25,1.25).
			m_timeLeftText.transform.parent.localScale = new Vector3(m_sizeTextTimer.x* 1.25f, m_sizeTextTimer.y* 1.25f, m_sizeTextTimer.z* 1.25f);
			m_isMinTimeActivated = true;
		} else if (!timeRunningOut && m_isMinTimeActivated) {
			m_alertTimeLight.SetActive(false);			
			m_isMinTimeActivated = false;
		}
	}

	public void ResetTimer(){
		this.gameObject.SetActive(false);
		m_alertTimeLight.SetActive(false);
		m_isMinTimeActivated = false;
	}

	public void PlayIncreaseTimeVFX() {
		// While the effect is showing, a second call starts no new coroutine and does not extend
		// the two seconds.
		if (!m_earnTimeFX.activeSelf){
			m_earnTimeFX.SetActive (true);
			StartCoroutine (DeactivateEarnVFX (2.0f));
		}
	}

	IEnumerator DeactivateEarnVFX(float waitTime){
		yield return RealTime.WaitForSeconds(waitTime);
		m_earnTimeFX.SetActive (false);
	}
}
