/*
 * Shows a queue of popups one at a time on one shared popup object, and remembers which popups and
 * groups have been shown. On Start, InitPopupSystem indexes the derived class's info list by popup
 * type into m_popupDictionary. Each entry's shown flag comes from the stored state of its group.
 * AddPopup either shows a popup at once or queues it, then queues the chain of next popups that
 * follows it. ClosePopup and UpdatePopups move the current popup through enter, shown and exit
 * states timed in real seconds, then show the next queued type or reset. Completing a group marks
 * the group and its popups as shown and saves.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using I2.Loc;
using System;

/// <summary>
/// Each derived manager passes itself as T, so every concrete manager has its own singleton
/// instance.
/// </summary>
public abstract class AbstractPopupManager<T> : MonoSingleton<T> where T: AbstractPopupManager<T> 
{
	[SerializeField] protected FTUEPopupConfig m_popupConfigPrefab;
	
	/// <summary>
	/// One entry per popup type: infoArrayIndex points into GetPopupList(), and a true shownState
	/// makes AddPopup reject that type.
	/// </summary>
	public class PopupItem 
	{
		public int infoArrayIndex;
		public bool shownState;
	}
	
	protected abstract System.Collections.ArrayList GetPopupList ();
	/// <summary>
	/// AddPopup and ClosePopup test IsPopupValid(m_currentPopupType) to decide whether a popup is
	/// on screen. After InvalidateCurrentPopup it has to report false, or new popups are only
	/// queued and never shown.
	/// </summary>
	protected abstract bool IsPopupValid (int popupType);
	protected abstract void InvalidateCurrentPopup ();
	protected abstract string GetGroupSetId ();
	/// <summary>
	/// Indexed by GetPopupGroupType(). SetPopupGroupState writes straight into the returned array,
	/// so a completed group is only remembered if that array is the stored one.
	/// </summary>
	protected abstract bool[] GetPopupGroupStateList();
	
	/// <summary>
	/// Keyed by popup type. If the list holds the same type twice, the first index wins.
	/// </summary>
	protected Dictionary<int , PopupItem> m_popupDictionary = new Dictionary<int , PopupItem> ();
	/// <summary>
	/// Popup types waiting to be shown, in order. The next one to show is always taken from index
	/// 0.
	/// </summary>
	protected List<int> m_popupQueue = new List<int> ();
	
	/// <summary>
	/// Set only when GetPopupList() is non-null at Start. Until then AddPopup returns false and
	/// ClosePopup and PressPopupButton do nothing.
	/// </summary>
	private bool m_popupSystemActive = false;
	
	/// <summary>
	/// Created on the first GetPopup call and then reused for every popup; DisposePopup only
	/// deactivates it.
	/// </summary>
	protected GameObject m_currentPopup;
	
	private MenuTransitionerContainer m_popupMTC;
	
	protected int m_currentPopupType = 0;
	private PopupState m_currentPopupState = PopupState.None;
	/// <summary>
	/// A realtimeSinceStartup deadline for leaving the current state.
	/// </summary>
	private float m_initialPopupTimer = 0;
	/// <summary>
	/// Zero keeps a popup in the shown state until it is closed. A positive value is the number of
	/// seconds before it exits on its own.
	/// </summary>
	private float m_currentPopupLifeTime = 0;
	/// <summary>
	/// Records a close request that arrived during the enter delay, so the popup goes straight to
	/// exit when the delay ends.
	/// </summary>
	private bool m_closeCurrentPopupFlag = false;
	
	[System.Serializable]
	public abstract class AbstractPopupInfo
	{
		/// <summary>
		/// Closing this popup marks its whole group, and every popup in that group, as shown, then
		/// saves.
		/// </summary>
		public bool completePopupGroup;
		public string popupTitleKeyText;
		public string popupKeyText;
		public bool showPopupNextButton;
		public bool showPopupCloseButton;
		
		/// <summary>
		/// Clears the queue when this popup is added and closes the current popup, so this one
		/// comes next.
		/// </summary>
		public bool abortPreviousPopups;
		
		public Sprite m_speakerSprite;
		
		public abstract int GetPopupType ();
		/// <summary>
		/// AddPopup follows this chain, for up to 20 steps, to queue the popups that come after.
		/// </summary>
		public abstract int GetNextPopupType ();
		public abstract int GetPopupGroupType ();
		
	}

	private void Start ()
	{
		InitPopupSystem ();
	}

	private void Update ()
	{
		UpdatePopups();
	}
	
	/// <summary>
	/// Throws KeyNotFoundException for a type that InitPopupSystem did not register.
	/// </summary>
	protected AbstractPopupInfo GetPopupInfo (int popupType)
	{
		int popupInfoIndex = m_popupDictionary [popupType].infoArrayIndex;
		return (AbstractPopupInfo)GetPopupList () [popupInfoIndex];
	}
	
	
	/// <summary>
	/// Only the first call fetches the shared instance and hooks up its Yes and Back buttons, so
	/// the listeners are never added twice. Every call then refills the title, text, speaker and
	/// button visibility for popupType. Both buttons lead to ClosePopup through PressPopupButton.
	/// </summary>
	protected virtual GameObject GetPopup (int popupType)
	{
		if(m_currentPopup == null)
		{
			m_currentPopup = MonoSingleton<PopupDisplayManager>.Instance.GetPopupInstance();
			
			Transform currentPopupTransform = m_currentPopup.transform;
			
			currentPopupTransform.Find("YesButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(
				
				delegate {
					
					MonoSingleton<MainMenuManager>.Instance.UnstackPopupHandler();
					PressPopupButton(true);
				}
			);

			currentPopupTransform.Find("BackButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(
				
				delegate {
					
					MonoSingleton<MainMenuManager>.Instance.UnstackPopupHandler();
					PressPopupButton(false);
				}
			);
		}
		AbstractPopupInfo popupInfo = GetPopupInfo (popupType);

		MonoSingleton<PopupDisplayManager>.Instance.GetPopupTitleText().text = ScriptLocalization.Get(popupInfo.popupTitleKeyText).ToUpper();
		MonoSingleton<PopupDisplayManager>.Instance.GetPopupText().text = ScriptLocalization.Get(popupInfo.popupKeyText);
		
		MonoSingleton<PopupDisplayManager>.Instance.SetPopupSpeakerSprite(popupInfo.m_speakerSprite);

		MonoSingleton<PopupDisplayManager>.Instance.GetPopupNextButton().SetActive(popupInfo.showPopupNextButton);
		MonoSingleton<PopupDisplayManager>.Instance.GetPopupCloseButton().SetActive(popupInfo.showPopupCloseButton);
		
		return m_currentPopup;
	}

	/// <summary>
	/// If the list is null, the system stays inactive. For a list [type 3 in group 1, null, type
	/// 3], index 0 is registered for type 3 with shownState from the group-1 flag. The null entry
	/// and the second type 3 are skipped.
	/// </summary>
	private void InitPopupSystem () 
	{
		if (GetPopupList () == null) 
		{
			return;
		}
		
		m_popupSystemActive = true;
		
		bool[] grupList = GetPopupGroupStateList();

		ArrayList popupInfoList = GetPopupList ();
		for (int i = 0; i < popupInfoList.Count; i++) 
		{
			if (popupInfoList [i] == null) 
			{
				continue;
			}
			int cPopupType = ((AbstractPopupInfo)popupInfoList [i]).GetPopupType ();
			if (m_popupDictionary.ContainsKey (cPopupType)) 
			{
				continue;
			}
			m_popupDictionary [cPopupType] = new PopupItem ();
			m_popupDictionary [cPopupType].infoArrayIndex = i;

			int cPopupGroupType = ((AbstractPopupInfo)popupInfoList [i]).GetPopupGroupType ();
			// Every group type must be a valid index into the group state array, or this line
			// throws.
			m_popupDictionary [cPopupType].shownState = grupList [cPopupGroupType];

		}
	}
	
	/// <summary>
	/// Returns the stored flags for this set id. If none are stored, it registers an array with one
	/// slot per enum value. If the stored array is shorter, it grows it: stored length 4 with a
	/// 6-value enum grows to 6.
	/// </summary>
	protected bool[] GetPopupGroupStateList (System.Type popupEnumType)
	{
		string setId = GetGroupSetId ();
		bool[] currentPopupGrupList = MonoSingleton<PopupDisplayManager>.Instance.GetPopupGroupState (setId);
		if (currentPopupGrupList == null) 
		{
			return MonoSingleton<PopupDisplayManager>.Instance.RegisterPopupGroupState ( setId, 
			                                                                     Enum.GetValues (popupEnumType).Length);
		}
		int size = Enum.GetValues (popupEnumType).Length;
		if (currentPopupGrupList.Length < size) 
		{
			currentPopupGrupList = MonoSingleton<PopupDisplayManager>.Instance.GrowPopupGroupState ( setId, 
			                                                                                    size);
		}
		return currentPopupGrupList;
	}

	/// <summary>
	/// Ignores an out-of-range group. Otherwise it sets the group flag and marks every registered
	/// popup in that group as shown, so AddPopup will refuse them, and then saves.
	/// </summary>
	private void SetPopupGroupState (int groupIndex)
	{
		if (groupIndex < 0 || groupIndex >= GetPopupGroupStateList ().Length) 
		{
			return;
		}
		GetPopupGroupStateList () [groupIndex] = true;
		foreach (KeyValuePair<int, PopupItem> kvp in m_popupDictionary) 
		{
			int cPopupInfoIndex = m_popupDictionary [kvp.Key].infoArrayIndex;
			int cPopupGroupType = ((AbstractPopupInfo)GetPopupList () [cPopupInfoIndex]).GetPopupGroupType ();
			if (cPopupGroupType == groupIndex) 
			{
				m_popupDictionary [kvp.Key].shownState = true;
			}
		}
		PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save ();
	}

	/// <summary>
	/// Enter and exit each last 0.05 real seconds. The shown state lasts m_currentPopupLifeTime.
	/// Every setter clears the pending close request.
	/// </summary>
	private void SetPopupEnterState ()
	{
		m_currentPopupState = PopupState.PopupEnterState;
		m_initialPopupTimer = Time.realtimeSinceStartup + 0.05f;
		m_closeCurrentPopupFlag = false;
	}
	
	private void SetPopupShownState ()
	{
		m_currentPopupState = PopupState.PopupShownState;
		m_initialPopupTimer = Time.realtimeSinceStartup + m_currentPopupLifeTime;
		m_closeCurrentPopupFlag = false;
	}
	
	private void SetPopupExitState ()
	{
		m_currentPopupState = PopupState.PopupExitState;
		m_initialPopupTimer = Time.realtimeSinceStartup + 0.05f;
		m_closeCurrentPopupFlag = false;
	}

	/// <summary>
	/// Runs each frame on real time, so timeScale does not affect it. Enter moves to shown, or to
	/// exit if a close was requested. Shown moves to exit only when the lifetime is positive. Exit
	/// calls ClosePopup once its deadline has passed, which performs the real close.
	/// </summary>
	private void UpdatePopups () 
	{
		switch(m_currentPopupState)
		{
		case PopupState.PopupEnterState:

			if(m_initialPopupTimer <= Time.realtimeSinceStartup)
			{
				if(m_closeCurrentPopupFlag)
				{
					SetPopupExitState();
				}
				else
				{
					SetPopupShownState();
				}
			}
			break;
			
		case PopupState.PopupShownState:

			if(m_currentPopupLifeTime > 0.0f)
			{
				if(m_initialPopupTimer <= Time.realtimeSinceStartup)
				{
					SetPopupExitState();
				}
			}
			break;
			
		case PopupState.PopupExitState:

			if(m_initialPopupTimer <= Time.realtimeSinceStartup)
			{
				ClosePopup();
			}
			break;
		}
	}
	
	/// <summary>
	/// Returns false when the system is inactive, the type is unknown or the type was already
	/// shown. If a popup is up, the new type is queued; otherwise it is shown at once. Then it
	/// queues the chain of next types. For A→B→C where C was shown, AddPopup(A) queues B only.
	/// </summary>
	public bool AddPopup (int popupType) 
	{
		if (!m_popupSystemActive) 
		{
			return false;
		}
		if (!m_popupDictionary.ContainsKey (popupType)) 
		{
			return false;
		}
		if (m_popupDictionary [popupType].shownState) 
		{
			return false;
		}
		int popupInfoIndex = m_popupDictionary [popupType].infoArrayIndex;
		bool abortPreviousPopups = ((AbstractPopupInfo)GetPopupList () [popupInfoIndex]).abortPreviousPopups;
		if (abortPreviousPopups) 
		{
			m_popupQueue.Clear ();
		}
		
		if (IsPopupValid (m_currentPopupType)) 
		{
			m_popupQueue.Add (popupType);
			if (abortPreviousPopups) 
			{
				// Starts the exit of the current popup. When it finishes, ClosePopup shows this
				// popup, which is now at the head of the cleared queue.
				ClosePopup ();
			}
		} else 
		{
			ShowPopup (popupType);
		}
		int numOfLoops = 0;
		int numOfLoopsLimit = 20;
		int nextPopupType = ((AbstractPopupInfo)GetPopupList () [popupInfoIndex]).GetNextPopupType ();
		while (IsPopupValid (nextPopupType) && 
		       m_popupDictionary.ContainsKey (nextPopupType) && 
		       !m_popupDictionary [nextPopupType].shownState && 
		       numOfLoops < numOfLoopsLimit) 
		{
			m_popupQueue.Add (nextPopupType);
			popupInfoIndex = m_popupDictionary [nextPopupType].infoArrayIndex;
			nextPopupType = ((AbstractPopupInfo)GetPopupList () [popupInfoIndex]).GetNextPopupType ();
			++numOfLoops;
		}
		return true;
	}
	
	/// <summary>
	/// idx must be a valid group index; there is no bounds check.
	/// </summary>
	public bool GetPopupGroupState (int idx)
	{
		return GetPopupGroupStateList () [idx];
	}

	/// <summary>
	/// Passing false for updateShownState shows the popup without marking it shown, so AddPopup can
	/// accept that type again later.
	/// </summary>
	protected virtual void ShowPopup (int popupType, bool updateShownState = true)
	{				
		m_popupDictionary [popupType].shownState = updateShownState;	
		GetPopup (popupType).SetActive (true);
		m_currentPopupType = popupType;
		
		SetPopupEnterState();
	}

	/// <summary>
	/// Hides the next and close buttons with the popup, so they start hidden until GetPopup sets
	/// them for the next popup.
	/// </summary>
	protected virtual void DisposePopup ()
	{	
		if (m_currentPopup) 
		{	
			MonoSingleton<PopupDisplayManager>.Instance.GetPopupNextButton().SetActive (false);
			MonoSingleton<PopupDisplayManager>.Instance.GetPopupCloseButton().SetActive (false);
			m_currentPopup.SetActive (false);
		}
	}

	/// <summary>
	/// Closing happens in stages. During enter it only records the request. During shown it starts
	/// the 0.05 s exit. During exit it waits for the deadline. Only after that, or in state None,
	/// does it really close.
	/// </summary>
	public virtual void ClosePopup ()
	{
		if (!m_popupSystemActive) 
		{
			return;
		}
		if (!IsPopupValid (m_currentPopupType)) 
		{
			return;
		}
		
		if(m_currentPopupState == PopupState.PopupEnterState)
		{
			m_closeCurrentPopupFlag = true;
			return;
		}
		
		if(m_currentPopupState == PopupState.PopupShownState)
		{
			SetPopupExitState();
			return;
		}
		
		if(m_currentPopupState == PopupState.PopupExitState)
		{
			if(m_initialPopupTimer > Time.realtimeSinceStartup)
			{
				return;
			}
		}

		AbstractPopupInfo popupInfo = GetPopupInfo (m_currentPopupType);
		// Group completion is saved only on the real close, not when the exit starts.
		if (popupInfo.completePopupGroup) 
		{
			SetPopupGroupState (popupInfo.GetPopupGroupType ());
		}

		if (m_popupQueue.Count > 0) 
		{
			int nextPopup = m_popupQueue [0];
			m_popupQueue.RemoveAt (0);
			DisposePopup ();
			// ShowPopup puts the shared popup back into the enter state for the next type.
			ShowPopup (nextPopup);
		} else 
		{
			// With nothing queued, everything goes back to idle, so the next AddPopup shows
			// immediately.
			InvalidateCurrentPopup ();
			m_currentPopupState = PopupState.None;
			m_initialPopupTimer = Time.realtimeSinceStartup;
			m_currentPopupLifeTime = 0;
			DisposePopup ();
			m_closeCurrentPopupFlag = false;
		}
	}

	public virtual void PressPopupButton (bool wasSuccessful)
	{
		if (!m_popupSystemActive) 
		{
			return;
		}
		
		ClosePopup ();
	}
	
	/// <summary>
	/// Back counts as a positive press and closes the current popup.
	/// </summary>
	public void OnBack()
	{
		PressPopupButton(true);
	}
}
