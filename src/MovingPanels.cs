/*
 * Scrolls a column of Text panels upward through a text asset, moving each panel to the bottom of
 * the column and filling it with the next chunk of lines once it passes the top. OnEnable rebuilds
 * the text and the column, and OnEnd fires when the second empty panel is filled.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class MovingPanels : MonoBehaviour
{
	[SerializeField] protected Text[] m_disposablePanels;
	[SerializeField] protected int m_panelHeight = 300;
	[SerializeField] protected int m_panelWidth = 300;
	[SerializeField] protected Transform m_panelsParent;
	[SerializeField] protected float m_speed;
	[SerializeField] protected int m_maxLineCount = 50;
	[SerializeField] protected TextAsset m_txtToMove;
	int m_currentIndex;
	string m_txt;
	bool m_shouldStop;
	int m_emptyPanelCount;

	public Action OnEnd;

	void Update()
	{
		if (m_panelsParent == null || !m_panelsParent.gameObject.activeSelf)
		{
			return;
		}

		// The parent rises by m_speed units per second and is pinned to x 0.
		m_panelsParent.localPosition = new Vector3(0, m_panelsParent.localPosition.y + m_speed * Time.deltaTime,
		                                         m_panelsParent.localPosition.z);
		for (int i = 0; i < m_disposablePanels.Length; i++)
		{
			// With m_panelHeight 300 and three panels, the panel at 0 is recycled once the parent
			// passes 450, moves to -900, and recycles again past 1350.
			if (m_panelsParent.localPosition.y > -m_disposablePanels[i].transform.localPosition.y + m_panelHeight * 1.5f)
			{
				m_disposablePanels[i].transform.localPosition = new Vector3(
					0,
					m_disposablePanels[i].transform.localPosition.y - m_panelHeight * m_disposablePanels.Length,
					m_disposablePanels[i].transform.localPosition.z
				);

				m_disposablePanels[i].text = GetTextForPanel(m_currentIndex++, m_disposablePanels[i]);
				// The first empty panel only sets m_shouldStop; OnEnd runs when the empty count is
				// exactly 2.
				if (m_disposablePanels[i].text.Equals(string.Empty))
				{
					m_emptyPanelCount++;
					if (m_shouldStop)
					{
						if (OnEnd != null && m_emptyPanelCount == 2)
						{
							m_shouldStop = false;
							OnEnd();
						}
					}
					else
					{
						m_shouldStop = true;
					}
				}
			}
		}
	}

	void Reset()
	{
		// A run of leading newlines makes the first panels blank before the asset text appears.
		m_txt = "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n" + m_txtToMove.text;
		m_panelsParent.transform.localPosition = new Vector3(
			0,
			0,
			m_panelsParent.transform.localPosition.z
		);
		m_currentIndex = 0;
		for (int i = 0; i < m_disposablePanels.Length; i++)
		{
			m_disposablePanels[i].transform.localPosition = new Vector3(0, -i * m_panelHeight);
			m_disposablePanels[i].text = GetTextForPanel(m_currentIndex++, m_disposablePanels[i]);
		}
	}

	void OnEnable()
	{
		Reset();
		m_emptyPanelCount = 0; 
	}

	/// <summary>
	/// Takes up to m_maxLineCount lines, each with its newline, from the front of m_txt, or the
	/// whole remainder when no newline is left; once m_txt is empty this returns the empty string
	/// Update watches for. A trailing newline on the last line is dropped.
	/// </summary>
	string GetTextForPanel(int panelIndex, Text panel)
	{
		StringBuilder sb = new StringBuilder();
		string line = string.Empty;
		for (int i = 0; i < m_maxLineCount; i++)
		{
			int lineBreakIndex = m_txt.IndexOf("\n");
			if (lineBreakIndex < 0)
			{
				lineBreakIndex = m_txt.Length - 1;
			}
			line = m_txt.Substring(0, lineBreakIndex + 1);
			m_txt = m_txt.Remove(0, line.Length);
			sb.Append(line);
		}
		int lastLineBreakIndex = line.IndexOf("\n");
		if (lastLineBreakIndex != -1 && lastLineBreakIndex == line.Length - 1)
		{
			sb.Remove(sb.Length - 1, 1);
		}
		return sb.ToString();
	}
}
