using System;
using UnityEngine;

/// <summary>
/// Hosts the Google billing controller's coroutine and watches the app leaving for the background during a
/// purchase: back with no answer from the billing service, the purchase is cancelled; after a long pause the
/// service is bound again.
/// </summary>
public class GoogleIABExtendManager : MonoBehaviour
{
	private const float c_cancelDelay = 1f;
	private const float c_unbindPauseDuration = 300f;

	private static GoogleIABExtendManager s_instance;

	public event Action CancelAfterPausedEvent;
	public event Action UnbindAfterPausedEvent;

	private DateTime m_pauseStart;

	public static GoogleIABExtendManager Instance
	{
		get { return s_instance; }
	}

	public bool IsPurchaseProcessing { get; set; }

	private void Awake()
	{
		s_instance = this;
	}

	private void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			m_pauseStart = DateTime.Now;
		}
		else if ((DateTime.Now - m_pauseStart).TotalSeconds > c_unbindPauseDuration && UnbindAfterPausedEvent != null)
		{
			UnbindAfterPausedEvent();
		}
		else if (IsPurchaseProcessing)
		{
			Invoke("CancelIfNoAnswer", c_cancelDelay);
		}
	}

	private void CancelIfNoAnswer()
	{
		if (IsPurchaseProcessing && CancelAfterPausedEvent != null)
		{
			CancelAfterPausedEvent();
		}
	}
}
