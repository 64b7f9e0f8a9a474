/*
 * Persistent singleton that polls the current touch-screen keyboard each frame. A cancel drops the
 * keyboard and callback. On done, the text, or an empty string for null or empty input, becomes
 * GetText's value and is passed to the callback.
 */
using UnityEngine;

public class KeyboardHandler : PersistentSingletonComponent<KeyboardHandler> {

	private TouchScreenKeyboard m_keyboard;
	private string m_lastText;

	System.Action<string> m_afterSuccess;

	public KeyboardHandler() 
	{
	}

	public void SetKeyboard(TouchScreenKeyboard newKeyboard, System.Action<string> afterSuccess = null)
	{
		m_lastText = null;
		m_keyboard = newKeyboard;
		m_afterSuccess = afterSuccess;
	}

	public bool IsActive()
	{
		return m_keyboard != null && m_keyboard.active;
	}

	public string GetText()
	{
		return m_lastText;
	}

	void Update () 
	{
		if (m_keyboard != null 
		    && !m_keyboard.active)
		{
			// A closed keyboard that is neither cancelled nor done stays held and is checked again
			// next frame.
			if(m_keyboard.wasCanceled)
			{
				SetKeyboard(null, null);
				return;
			}
			if(m_keyboard.done)
			{
				m_lastText = string.IsNullOrEmpty (m_keyboard.text) ? string.Empty : m_keyboard.text;
				m_keyboard = null;

				if(m_afterSuccess != null)
					m_afterSuccess(m_lastText);
			}
		}
	}
}
