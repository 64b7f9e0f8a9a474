/*
 * Describes one popup by id and priority and fills a popup instance: the title text in child 2,
 * the description in child 1, and one button per layout item. Title and description come from
 * their keys, or from a parsed copy once SetTitle or SetDescription has run, and button callbacks
 * are set per request before Configure.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

	public class PopupConfigData : ScriptableObject
	{
		private const int TITLE_GO_HIERARCHY_CHILD_POS = 2;
		private const int DESCRIPTION_GO_HIERARCHY_CHILD_POS = 1;

		[Serializable]
		private class ButtonConfigData
		{
			[SerializeField]
			private string	m_labelKey;
			
			public void ConfigureButton(GameObject button, UnityAction call)
			{
				Text buttonText = button.GetComponentInChildren<Text>();
				// The label key itself becomes the button text; a null call adds no listener.
				buttonText.text = m_labelKey;
				if(call != null)
				{
					button.GetComponent<Button>().onClick.AddListener(call);
				}
			}
		}
		
		public string			m_popupId;
		public double			m_priority;
		
		public string			m_titleKey;
		/// <summary>
		/// Set by SetTitle and kept on this asset afterward, so GetTitle prefers it over the key on
		/// later shows.
		/// </summary>
		private string			m_title;
		
		public string			m_descriptionKey;
		private string			m_description;
		
		[SerializeField]
		private PopupButtonLayoutConfigData		m_popupButtonLayoutConfigData;

		[SerializeField]
		private ButtonConfigData[]				m_buttonConfigDataItems;

		private UnityEngine.Events.UnityAction[]				m_buttonCallbacks;
		
		public PopupButtonLayoutConfigDataItem[] GetButtonLayoutConfigDataItems()
		{
			if(m_popupButtonLayoutConfigData == null)
			{
				return null;
			}
			return m_popupButtonLayoutConfigData.GetButtonLayoutConfigDataItems();
		}

		public void SetButtonCallbacks(UnityEngine.Events.UnityAction[] buttonCallbacks)
		{
			m_buttonCallbacks = buttonCallbacks;
		}

		private GameObject GetPopupButton(GameObject prefab)
		{
			return Instantiate(prefab);
		}
		
		private void ConfigureButtons(PopupButtonLayoutDefaultData pbldd, Transform parentT)
		{
			if(GetButtonLayoutConfigDataItems() == null)
			{
				return;
			}
			GameObject popupButtonPrefab = PopupManager.Instance.GetPopupButtonPrefab();
			PopupButtonLayoutConfigDataItem[] aItem = GetButtonLayoutConfigDataItems();
			// Layout item i, button config i and callback i belong to the same button; callbacks
			// missing past the array's end become null.
			for(int i=0; i<aItem.Length; ++i)
			{
				GameObject popupButton = GetPopupButton(popupButtonPrefab);
				GetButtonLayoutConfigDataItems()[i].ConfigureButtonLayout(pbldd, parentT, popupButton);
				m_buttonConfigDataItems[i].ConfigureButton(popupButton, m_buttonCallbacks==null || i>=m_buttonCallbacks.Length ? null : m_buttonCallbacks[i]);
			}
		}
		
		private string GetLocalizedTitle()
		{
			return m_titleKey;
		}
		
		private string GetTitle()
		{
			return m_title != null ? m_title : GetLocalizedTitle();
		}
		
		private string GetLocalizedDescription()
		{
			return m_descriptionKey;
		}
		
		private string GetDescription()
		{
			return m_description != null ? m_description : GetLocalizedDescription();
		}

		/// <summary>
		/// Replaces {0}, {1} and so on in order, stopping at the first index with no placeholder or
		/// no substitute; "{0} and {2}" with three substitutes gets only {0} replaced, since {1} is
		/// absent. Null substitutes return the template unchanged.
		/// </summary>
		private string GetParsedString(string template, string[] substitutes)
		{
			string copy = template;

			int iSubstituteIndex = 0;
			string substitutePlaceHolder = "{"+iSubstituteIndex+"}";
			int placeHolderIndex = copy.IndexOf(substitutePlaceHolder); 
			
			while(placeHolderIndex > -1 && substitutes != null && iSubstituteIndex < substitutes.Length)
			{
				copy = copy.Replace(substitutePlaceHolder, substitutes[iSubstituteIndex]);
				iSubstituteIndex++;
				substitutePlaceHolder = "{"+iSubstituteIndex+"}";
				placeHolderIndex = copy.IndexOf(substitutePlaceHolder); 
			}
			return copy;
		}
		
		public void SetTitle(string[] substitutes)
		{
			m_title = GetParsedString(GetLocalizedTitle(), substitutes);
		}
		
		public void SetDescription(string[] substitutes)
		{
			m_description = GetParsedString(GetLocalizedDescription(), substitutes);
		}

        /// <summary>
        /// The popup prefab must have Text components at children 1 and 2; buttons are added after
        /// the texts.
        /// </summary>
        public void Configure(PopupButtonLayoutDefaultData pbldd, GameObject popup)
        {
            Transform popupT = popup.transform;
            // TITLE
            popupT.GetChild(TITLE_GO_HIERARCHY_CHILD_POS).GetComponent<Text>().text = GetTitle();
            // DESCRIPTION
            popupT.GetChild(DESCRIPTION_GO_HIERARCHY_CHILD_POS).GetComponent<Text>().text = GetDescription();

            ConfigureButtons(pbldd, popupT);
        }
	}
