/*
 * Places one popup button by parenting it under the popup and setting its local position to the
 * chosen alignment's grid point plus m_offset.
 */
using UnityEngine;
using UnityEngine.UI;

	public class PopupButtonLayoutConfigDataItem : ScriptableObject
	{
		public PopupButtonLayoutDefaultData.EAlignment	m_alignment;
		public Vector3									m_offset;

        public void ConfigureButtonLayout(PopupButtonLayoutDefaultData pbldd, Transform popupT, GameObject popupButton)
        {
            Transform buttonT = popupButton.transform;
            buttonT.SetParent(popupT, true);
            buttonT.localPosition = pbldd.GetAlignmentLocalPosition(m_alignment) + m_offset;
        }
	}
