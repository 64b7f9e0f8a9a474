/*
 * Asset holding the ordered button layout items for a popup; PopupConfigData matches them to
 * buttons by index.
 */
using UnityEngine;
using UnityEngine.Events;

	public class PopupButtonLayoutConfigData : ScriptableObject
	{
		[SerializeField]
		private PopupButtonLayoutConfigDataItem[]	m_buttonLayoutConfigDataItems;

		public PopupButtonLayoutConfigDataItem[] GetButtonLayoutConfigDataItems()
		{
			return m_buttonLayoutConfigDataItems;
		}
	}
