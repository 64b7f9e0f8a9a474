/*
 * Builds one shared popup view on demand and keeps persisted popup state as bool arrays keyed by a
 * group set id string. GetPopupInstance instantiates the container prefab the first time it is
 * needed and caches the title, message, buttons and speaker image. Each other getter builds the
 * view through that same call if its cached reference is missing. State arrays are created by
 * RegisterPopupGroupState, resized by GrowPopupGroupState and read by GetPopupGroupState, which
 * filters the configured group set through ApplyPrerequisites. The prerequisite config must have
 * run Init in Start before any filtered read.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System.Collections;

public class PopupDisplayManager : MonoSingleton<PopupDisplayManager>
{
	[SerializeField] PopupGroupPrerequisiteConfig m_prerequisiteConfig = null;

	// Shared popup view
	[SerializeField] GameObject m_popupContainerPrefab = null;
	GameObject m_popupInstance;
	Text m_popupTitleText;
	Text m_popupText;
	GameObject m_popupNextButton;
	GameObject m_popupCloseButton;
	Image m_popupSpeakerImage;

	/// <summary>
	/// Maps a group set id to its bool[] of popup group states. GetId2PopupGroupState creates it
	/// lazily, so reads before any registration find an empty table.
	/// </summary>
	[SaveData] Hashtable m_id2PopupGroupState; 

	void Start()
	{
		m_prerequisiteConfig.Init();
	}

	public GameObject GetPopupInstance()
	{
		// This check also passes after the instance is destroyed, since Unity treats destroyed
		// objects as null. In that case a fresh container is built and every cached reference is
		// replaced.
		if (m_popupInstance == null)
		{
			Transform containerTransform = (Instantiate(m_popupContainerPrefab) as GameObject).transform;
			// Passing false keeps the prefab's local layout instead of preserving its world
			// position under this object.
			containerTransform.SetParent(this.gameObject.transform, false);

			// The popup itself is the container's first child. The named children looked up below
			// must exist under it.
			Transform popupTransform = containerTransform.GetChild(0);
			m_popupInstance = popupTransform.gameObject;

			m_popupTitleText = popupTransform.FindChild("TitleText").GetComponent<Text>();
			m_popupText = popupTransform.FindChild("MessageText").GetComponent<Text>();
			m_popupNextButton = popupTransform.FindChild("YesButton").gameObject;
			m_popupCloseButton = popupTransform.FindChild("BackButton").gameObject;
			m_popupSpeakerImage = popupTransform.FindChild("Character").GetComponentInChildren<Image>();
		}

		return m_popupInstance;
	}

	public Text GetPopupTitleText()
	{
		if (m_popupTitleText == null)
		{
			GetPopupInstance();
		}
		
		return m_popupTitleText;
	}

	public Text GetPopupText()
	{
		if (m_popupText == null)
		{
			GetPopupInstance();
		}

		return m_popupText;
	}

	public GameObject GetPopupNextButton()
	{
		if (m_popupNextButton == null)
		{
			GetPopupInstance();
		}
		
		return m_popupNextButton;
	}

	public GameObject GetPopupCloseButton()
	{
		if (m_popupCloseButton == null)
		{
			GetPopupInstance();
		}
		
		return m_popupCloseButton;
	}

	/// <summary>
	/// A null sprite leaves the current speaker image in place. The image reference is only set by
	/// GetPopupInstance, so that must have run first.
	/// </summary>
	public void SetPopupSpeakerSprite(Sprite speakerSprite)
	{
		if (speakerSprite != null)
		{
			m_popupSpeakerImage.sprite = speakerSprite;
		}
	}

	public void TryDisplayDialogPopup(int popupType)
	{
		DialogPopupManager.Instance.AddPopup(popupType);
	}

	Hashtable GetId2PopupGroupState()
	{
		if (m_id2PopupGroupState == null)
		{
			m_id2PopupGroupState = new Hashtable();
		}

		return m_id2PopupGroupState;
	}

	/// <summary>
	/// Clears, in the given array itself, each main-menu group whose prerequisite in-mission groups
	/// are not all set in the prerequisite group set, and returns that same array. Example:
	/// prerequisite states [true, false, true] and group 2 requiring [0, 1] find index 1 false, so
	/// popupGroupStates[2] becomes false.
	/// </summary>
	public bool[] ApplyPrerequisites(bool[] popupGroupStates)
	{
		Hashtable id2PopupGroupState = GetId2PopupGroupState();
		string prerequisiteGroupSetId = m_prerequisiteConfig.GetPrerequisiteGroupSetId();
		
		// With no prerequisite set id configured, or before that set is registered, the states
		// come back unchanged.
		if (!string.IsNullOrEmpty(prerequisiteGroupSetId) && id2PopupGroupState.ContainsKey(prerequisiteGroupSetId))
		{
			bool[] prerequisiteGroupStates = (bool[])id2PopupGroupState[prerequisiteGroupSetId];
			Hashtable popupMainM2GroupTypePrerequisites = m_prerequisiteConfig.GetMainMenuGroup2GroupTypePrerequisites();
			
			foreach (int mainMenuGroupType in popupMainM2GroupTypePrerequisites.Keys)
			{
				int[] groupTypePrerequisites = (int[])popupMainM2GroupTypePrerequisites[mainMenuGroupType];
				
				for (int i = 0; i < groupTypePrerequisites.Length; i++)
				{
					if (prerequisiteGroupStates[groupTypePrerequisites[i]] == false)
					{
						popupGroupStates[mainMenuGroupType] = false;
						
						break;
					}
				}  
			}  
		}
		
		return popupGroupStates;
	}

	public bool[] GetPopupGroupState(string groupSetId)
	{
		Hashtable id2PopupGroupState = GetId2PopupGroupState();

		// Returns null for an id that was never registered.
		if (!id2PopupGroupState.ContainsKey(groupSetId))
		{
			return null;
		}
		else
		{
			bool[] popupGroupStates = (bool[])id2PopupGroupState[groupSetId];

			// Only the group set named by the config is filtered through prerequisites.
			if (groupSetId == m_prerequisiteConfig.GetGroupSetId())
			{
				return ApplyPrerequisites(popupGroupStates);
			}

			return popupGroupStates;
		}
	}

	/// <summary>
	/// Replaces any existing array for the id with a new all-false one of the given length, and
	/// saves immediately.
	/// </summary>
	public bool[] RegisterPopupGroupState(string groupId, int length)
	{
		bool[] newPopupGroupState = new bool[length];
		GetId2PopupGroupState()[groupId] = newPopupGroupState;
		PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();

		return newPopupGroupState;
	}

	/// <summary>
	/// Copies the current states into a new array of the given length, leaving the added entries
	/// false, then stores and saves it. For example, 3 old entries grown to 5 keep indices 0 to 2
	/// and add two false ones.
	/// </summary>
	public bool[] GrowPopupGroupState(string groupId, int length)
	{
		bool[] newPopupGroupState = new bool[length];
		bool[] oldPopupGroupState = GetPopupGroupState(groupId);

		for (int i = 0; i < oldPopupGroupState.Length; i++)
		{
			newPopupGroupState[i] = oldPopupGroupState[i];
		}

		GetId2PopupGroupState()[groupId] = newPopupGroupState;
		PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();

		return newPopupGroupState;
	}
}
