/*
 * Shows one popup at a time from configured PopupConfigData assets looked up by id. A request with
 * a lower m_priority value than the active popup relegates the active one, keeping its GameObject,
 * and shows the new one; otherwise the request waits in the priority queue. Closing the active
 * popup destroys it and dequeues the next, reusing a relegated GameObject when there is one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

    using UnityEngine.UI;
	
	public class PopupManager : MonoSingleton<PopupManager>
	{	
		[SerializeField]
		private GameObject							m_popupPrefab;
		
		[SerializeField]
		private GameObject							m_popupButtonPrefab;
		
		[SerializeField]
		private	PopupButtonLayoutDefaultData		m_pbldd;
		
		[SerializeField]
		private PopupConfigData[]					m_popupConfigDataItems;
		
		private Hashtable							m_id2PopupConfigData;
		private PriorityQueue<PopupConfigData>		m_popupConfigDataPriorityQueue;
		
		private PopupConfigData						m_activePopupConfigData;
		private GameObject							m_activePopup;
		
		private Hashtable							m_relegatedPopupConfigData2GO;
		
		protected void Start ()
		{
			m_popupConfigDataPriorityQueue = new PriorityQueue<PopupConfigData>();
			// Grid positions must exist before any popup is configured.
			m_pbldd.SetAlignmentLocalPositions();
			InitId2PopupConfigData();
			m_relegatedPopupConfigData2GO = new Hashtable();
		}
		
		private void InitId2PopupConfigData()
		{
			m_id2PopupConfigData = new Hashtable();
			for(int i=0; i<m_popupConfigDataItems.Length; ++i)
			{
				// Hashtable.Add throws on a duplicate popup id.
				m_id2PopupConfigData.Add(m_popupConfigDataItems[i].m_popupId, m_popupConfigDataItems[i]);
			}
		}
		
		public GameObject GetPopupButtonPrefab()
		{
			return m_popupButtonPrefab;
		}
		
		private GameObject InstantiatePopupAndSetActive(PopupConfigData pcd)
		{
			m_activePopup = Instantiate(m_popupPrefab);
			pcd.Configure(m_pbldd, m_activePopup);
			return m_activePopup;
		}
		
		private void DequeueAndGetPopup()
		{
			if(m_popupConfigDataPriorityQueue.Count == 0)
			{
				return;
			}
			PopupConfigData pcd = m_popupConfigDataPriorityQueue.Dequeue();
			m_activePopupConfigData = pcd;
			// A relegated popup gets its kept GameObject back instead of a new instance.
			if(m_relegatedPopupConfigData2GO.Contains(pcd))
			{
				m_activePopup = (GameObject)m_relegatedPopupConfigData2GO[pcd];
				m_relegatedPopupConfigData2GO.Remove(pcd);
				return;
			}
			InstantiatePopupAndSetActive(pcd);
		}
		
		private PopupConfigData GetPopupConfigData(string popupId)
		{
			return (PopupConfigData)m_id2PopupConfigData[popupId];
		}
		
		private void SetPopupConfigDataPriorityOrder(PopupConfigData pcd)
		{
			if(m_activePopupConfigData != null)
			{
				// Example: with active priority 2, a request at 3 or 2 is queued, while a request
				// at 1 relegates the active popup into the queue and becomes active.
				if(m_activePopupConfigData.m_priority <= pcd.m_priority)
				{
					m_popupConfigDataPriorityQueue.Enqueue(pcd, pcd.m_priority);
					return;
				}
				m_popupConfigDataPriorityQueue.Enqueue(m_activePopupConfigData, m_activePopupConfigData.m_priority);
				m_relegatedPopupConfigData2GO[m_activePopupConfigData] = m_activePopup;
			}
			m_activePopupConfigData = pcd;
		}
		
		public void RequestPopup(string popupId, UnityAction[] buttonCallbacks)
		{
			PopupConfigData pcd = GetPopupConfigData(popupId);
			// A request for the popup already active or queued is ignored, so its callbacks are
			// not replaced.
			if(m_activePopupConfigData == pcd) 
			{
				return;
			}
			if(m_popupConfigDataPriorityQueue.Contains(pcd))
			{
				return;
			}
			pcd.SetButtonCallbacks(buttonCallbacks);
			SetPopupConfigDataPriorityOrder(pcd);
			// Only a request that became active is instantiated now; a queued one is built when it
			// is dequeued.
			if(m_activePopupConfigData == pcd)
			{
				InstantiatePopupAndSetActive(pcd);
			}
		}

		public void RequestPopup(string popupId, string[] titleSubstitutes, string[] descriptionSubstitutes, UnityAction[] buttonCallbacks)
		{
			PopupConfigData pcd = GetPopupConfigData(popupId);
			if(m_activePopupConfigData == pcd) 
			{
				return;
			}
			if(m_popupConfigDataPriorityQueue.Contains(pcd))
			{
				return;
			}
			// Substitutes are applied before ordering, so a queued popup shows them when dequeued.
			pcd.SetTitle(titleSubstitutes);
			pcd.SetDescription(descriptionSubstitutes);
			pcd.SetButtonCallbacks(buttonCallbacks);
			SetPopupConfigDataPriorityOrder(pcd);
			if(m_activePopupConfigData == pcd)
			{
				InstantiatePopupAndSetActive(pcd);
			}
		}
		
		/// <summary>
		/// Drains the queue and re-enqueues every other item with its own priority.
		/// </summary>
		private void RemoveFromPriorityQueue(PopupConfigData pcd)
		{
			List<PopupConfigData> remaining = new List<PopupConfigData>();
			while(m_popupConfigDataPriorityQueue.Count > 0)
			{
				PopupConfigData item = m_popupConfigDataPriorityQueue.Dequeue();
				if(item != pcd)
				{
					remaining.Add(item);
				}
			}
			for(int i=0; i<remaining.Count; ++i)
			{
				m_popupConfigDataPriorityQueue.Enqueue(remaining[i], remaining[i].m_priority);
			}
		}
		
		private void CloseActivePopup()
		{
			Destroy(m_activePopup);
			m_activePopupConfigData = null;
			DequeueAndGetPopup();
		}
		
		public void ClosePopup(string popupId)
		{
			if(m_activePopupConfigData != null && popupId == m_activePopupConfigData.m_popupId)
			{
				CloseActivePopup();
				return;
			}
			// An unknown id yields null from the Hashtable and is ignored; a queued one is removed
			// and any kept GameObject destroyed.
			PopupConfigData pcd = (PopupConfigData)m_id2PopupConfigData[popupId];
			if(pcd == null)
			{
				return;
			}
			RemoveFromPriorityQueue(pcd);
			if(m_relegatedPopupConfigData2GO.ContainsKey(pcd) == false)
			{
				return;
			}
			Destroy((GameObject)m_relegatedPopupConfigData2GO[pcd]);
			m_relegatedPopupConfigData2GO.Remove(pcd);
		}
	}
