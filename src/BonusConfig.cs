using System;
using UnityEngine;

// A respect bonus (or penalty): its points and the localization key of its HUD label.
[Serializable]
public class BonusConfig
{
	[SerializeField] private float m_bonusPoints;
	[SerializeField] private string m_bonusKey;

	public float BonusPoints
	{
		get { return m_bonusPoints; }
		set { m_bonusPoints = value; }
	}

	public string BonusKey
	{
		get { return m_bonusKey; }
		set { m_bonusKey = value; }
	}
}
