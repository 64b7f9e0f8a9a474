using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Utilities
{
	// A bit mask of any length, kept in the save file.
	[Serializable]
	public class ExtendedBitMask
	{
		private List<int> m_words = new List<int>();

		// The value of every bit past the stored words.
		private int m_fill;

		public void SetBit(int index, int value)
		{
			while (m_words.Count <= index / 32)
			{
				m_words.Add(m_fill != 0 ? -1 : 0);
			}
			if (value != 0)
			{
				m_words[index / 32] |= 1 << (index % 32);
			}
			else
			{
				m_words[index / 32] &= ~(1 << (index % 32));
			}
		}

		public int GetBit(int index)
		{
			if (index / 32 >= m_words.Count)
			{
				return m_fill;
			}
			return (m_words[index / 32] & (1 << (index % 32))) != 0 ? 1 : 0;
		}

		public void FillMask(int value)
		{
			m_fill = value != 0 ? 1 : 0;
			m_words.Clear();
		}
	}

	public static bool TryGetValue<T>(IDictionary<string, object> dictionary, string key, out T value)
	{
		object found;
		if (dictionary != null && dictionary.TryGetValue(key, out found) && found is T)
		{
			value = (T)found;
			return true;
		}
		value = default(T);
		return false;
	}

	// Fills a stat bar by where the value stands between the database's min and max.
	public static void UpdateSpeedWeight(float min, float max, float value, Image bar)
	{
		bar.fillAmount = max > min ? Mathf.Clamp01((value - min) / (max - min)) : 1f;
	}

	public static float GetApproxParticlesDuration(ParticleSystem particleSystem)
	{
		float duration = 0f;
		foreach (ParticleSystem system in particleSystem.GetComponentsInChildren<ParticleSystem>(true))
		{
			duration = Mathf.Max(duration, system.main.duration + system.main.startLifetime.constantMax);
		}
		return duration;
	}
}
