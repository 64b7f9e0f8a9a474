/*
 * Defines a 3 by 3 grid of button anchor positions from a top-left point and per-step offsets;
 * SetAlignmentLocalPositions must run before GetAlignmentLocalPosition, as PopupManager.Start
 * does.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

	[Serializable]
	public class PopupButtonLayoutDefaultData : ScriptableObject
	{
		public enum EAlignment
		{
			topLeft,
			topCenter,
			topRight,
			middleLeft,
			middleCenter,
			middleRight,
			bottomLeft,
			bottomCenter,
			bottomRight
		}
		
		private const int EALIGNMENT_LENGTH = 9;
		private const int EALIGNMENT_SIDE_LENGTH = 3;


		public Vector3		m_topLeftPosition;
		public float		m_offsetX;
		public float		m_offsetY;
		
		private Vector3[]	m_alignmentLocalPositions;

		public void SetAlignmentLocalPositions()
		{
			m_alignmentLocalPositions = new Vector3[EALIGNMENT_LENGTH];
			for(int i = 0; i < EALIGNMENT_SIDE_LENGTH; ++i)
			{
				for(int j=0; j < EALIGNMENT_SIDE_LENGTH; ++j)
				{
					// Row i and column j give index i*3+j, matching the enum order; bottomRight is
					// 8, at m_topLeftPosition plus (2*m_offsetX, 2*m_offsetY).
					m_alignmentLocalPositions[i*EALIGNMENT_SIDE_LENGTH + j] = m_topLeftPosition + new Vector3(j*m_offsetX, i*m_offsetY);
				}
			}
		}
		
		public Vector3 GetAlignmentLocalPosition(EAlignment eAlignment)
		{
			return m_alignmentLocalPositions[(int)eAlignment];
		}
	}
