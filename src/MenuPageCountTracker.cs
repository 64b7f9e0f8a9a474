/*
 * Counts visits per menu page name in a table saved through SaveDataManager, and after each
 * increment calls the one callback registered for that name with the new count.
 */
using System.Collections;
using UnityEngine;

public class MenuPageCountTracker : PersistentSingletonComponent<MenuPageCountTracker>
{
	public delegate void OnPageVisited(string menuPageTypeName, uint visitCount);
	/// <summary>
	/// Created on first use by GetMenuPageType2OnPageVisitedCallback; each name maps to at most one
	/// OnPageVisited, since RegisterCallback overwrites any earlier one.
	/// </summary>
	public Hashtable menuPageTypeName2OnPageVisitedCallback;

	[SaveData]
	private Hashtable m_menuPageTypeName2Count = new Hashtable();
	
	private Hashtable GetMenuPageType2OnPageVisitedCallback()
	{
		if(menuPageTypeName2OnPageVisitedCallback == null)
		{
			menuPageTypeName2OnPageVisitedCallback = new Hashtable();
		}
		
		return menuPageTypeName2OnPageVisitedCallback;
	}
	
	/// <summary>
	/// Counts are stored as boxed uint so the casts below can unbox them; a first visit stores 1, a
	/// second gives 2, and the save runs before the callback receives that count.
	/// </summary>
	public void IncrementVisitCount(string menuPageTypeName)
	{
		if(m_menuPageTypeName2Count.ContainsKey(menuPageTypeName) == false)
		{
			m_menuPageTypeName2Count[menuPageTypeName] = (uint)1;
		}
		else
		{
			m_menuPageTypeName2Count[menuPageTypeName] = (uint)m_menuPageTypeName2Count[menuPageTypeName] + 1;
		}
	
		SaveDataManager.InstanceDirect.Save();
	
		if(GetMenuPageType2OnPageVisitedCallback().ContainsKey(menuPageTypeName))
		{
			((OnPageVisited)menuPageTypeName2OnPageVisitedCallback[menuPageTypeName])(menuPageTypeName, (uint)m_menuPageTypeName2Count[menuPageTypeName]);
		}
	}
	
	public uint GetVisitCount(string menuPageTypeName)
	{
		return m_menuPageTypeName2Count.ContainsKey(menuPageTypeName) ? (uint)m_menuPageTypeName2Count[menuPageTypeName] : 0;
	}
	
	public void RegisterCallback(string menuPageTypeName, OnPageVisited onPageVisitedCallback)
	{
		GetMenuPageType2OnPageVisitedCallback()[menuPageTypeName] = onPageVisitedCallback;
	}
}
