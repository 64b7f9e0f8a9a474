/*
 * Editor-configured asset that names which popup group set is filtered and which group set
 * supplies its prerequisites. For each main-menu group, it lists the in-mission dialog groups that
 * group depends on. Init turns that list into a table from main-menu group number to an int array
 * of prerequisite group numbers, which PopupDisplayManager reads through
 * GetMainMenuGroup2GroupTypePrerequisites.
 */
using UnityEngine;
using System.Collections;

public class PopupGroupPrerequisiteConfig : ScriptableObject
{
	[System.Serializable]
	public class PopupGroupPrerequisite
	{
		public MainMenuGroupType m_mainMenuGroupType;
		public DialogGroupType[] m_inMissionGroupTypePrerequisites;
	}
	
	[SerializeField] string m_groupSetId;
	[SerializeField] string m_prerequisiteGroupSetId;
	[SerializeField] PopupGroupPrerequisite[] m_popupGroupTypePrerequisites = null;
	
	Hashtable m_mainMenuGroupType2GroupTypePrerequisites = null;
	
	/// <summary>
	/// Must run before the table is read, since the getter returns null until then. If two entries
	/// name the same main-menu group, the later one overwrites the earlier.
	/// </summary>
	public void Init()
	{
		m_mainMenuGroupType2GroupTypePrerequisites = new Hashtable();
		
		for (int i = 0; i < m_popupGroupTypePrerequisites.Length; i++)
		{
			DialogGroupType[] groupTypePrerequisites = m_popupGroupTypePrerequisites[i].m_inMissionGroupTypePrerequisites;
			int[] groupTypePrerequisitesInt = new int[groupTypePrerequisites.Length];
			
			for (int j = 0; j < groupTypePrerequisitesInt.Length; j++)
			{
				groupTypePrerequisitesInt[j] = (int)groupTypePrerequisites[j];
			}
			
			m_mainMenuGroupType2GroupTypePrerequisites[(int)(m_popupGroupTypePrerequisites[i].m_mainMenuGroupType)] = groupTypePrerequisitesInt;
		}
	}
	
	public string GetGroupSetId()
	{
		return m_groupSetId;
	}
	
	public string GetPrerequisiteGroupSetId()
	{
		return m_prerequisiteGroupSetId;
	}
	
	public Hashtable GetMainMenuGroup2GroupTypePrerequisites()
	{
		return m_mainMenuGroupType2GroupTypePrerequisites;
	}
	
	/// <summary>
	/// Returns null when the main-menu group has no entry.
	/// </summary>
	public ArrayList GetPrerequisites(MainMenuGroupType mainMenuGroupType)
	{
		return GetMainMenuGroup2GroupTypePrerequisites().ContainsKey((int)mainMenuGroupType) ? new ArrayList((DialogGroupType[])GetMainMenuGroup2GroupTypePrerequisites()[(int)mainMenuGroupType]) : null;
	}
}
