/*
 * Turns pointer presses on this UI object into two timed events. Update raises OnHold once while a
 * press lasts past the trigger time, and OnPointerUp raises OnLongClick on release after that
 * time. Leaving the object cancels both.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class TouchListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
	/// <summary>
	/// Stays 0 until SetTimeToTrigger is called, so OnHold fires on the first Update after a press.
	/// </summary>
	private float m_timeToTrigger;

	public Action<GameObject> OnLongClick;
	public Action<GameObject> OnHold;

	private float m_touchTimestamp;
	private bool m_waitingHold = false;
	private bool m_waitingLongClick = false;
	private GameObject m_lastSelectedObj = null;

	public void OnPointerDown(PointerEventData eventData) 
	{
		m_touchTimestamp = Time.time;
		m_waitingHold = true;
		m_waitingLongClick = true;
		m_lastSelectedObj = eventData.selectedObject;
	}

	public void OnPointerUp(PointerEventData eventData) 
	{
		// Example with 0.5 s: a press at 10.0 and release at 10.6 raises OnLongClick, while a
		// release at 10.3 raises nothing. OnHold may already have fired for the same press.
		if(m_waitingLongClick && Time.time >= m_touchTimestamp + m_timeToTrigger && OnLongClick != null)
		{
			OnLongClick(m_lastSelectedObj);
		}

		m_waitingHold = false;
		m_waitingLongClick = false;
	}

	public void OnPointerExit(PointerEventData eventData) 
	{
		m_waitingHold = false;
		m_waitingLongClick = false;
	}

	void Update()
	{
		if(m_waitingHold && Time.time >= m_touchTimestamp + m_timeToTrigger)
		{
			if(OnHold != null)
			{
				OnHold(m_lastSelectedObj);
			}

			m_waitingHold = false;
		}
	}

	public void SetTimeToTrigger(float newTimeToTrigger)
	{
		m_timeToTrigger = newTimeToTrigger;
	}
}
