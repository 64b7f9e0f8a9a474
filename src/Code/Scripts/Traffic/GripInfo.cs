/*
 * Read-only access to grip settings set in the Inspector: a grip factor, whether drift marks are
 * suppressed, and a particle effect prefab with its wheel placement flag and X and Y angles. Each
 * property only returns its serialized field.
 */
using System;
using UnityEngine;

public class GripInfo : MonoBehaviour
{
	#region INSPECTOR PROPERTIES
	[SerializeField] private bool m_disableDriftMarks;
	
	[SerializeField] private GameObject	m_effectParticleSystemPrefab;
	[SerializeField] private bool m_effectInFrontWheels;
	[SerializeField] private float m_effectAngleX;
	[SerializeField] private float m_effectAngleY;
	
	/// <summary>
	/// The Inspector slider runs from 0 to 1, and components left unedited use 1.
	/// </summary>
	[SerializeField] [Range( 0.0f, 1.0f )] private float m_gripFactor = 1.0f;
	#endregion
	

	#region PROPERTIES
	public float GripFactor
	{
		get
		{
			return m_gripFactor;
		}
	}
	
	public bool DisableDriftMarks
	{
		get
		{
			return m_disableDriftMarks;
		}
	}
	
	public GameObject EffectParticleSystemPrefab
	{
		get
		{
			return m_effectParticleSystemPrefab;
		}
	}
	
	public bool EffectInFrontWheels
	{
		get
		{
			return m_effectInFrontWheels;
		}
	}
	
	public float EffectAngleX
	{
		get
		{
			return m_effectAngleX;
		}
	}
	
	public float EffectAngleY
	{
		get
		{
			return m_effectAngleY;
		}
	}

	#endregion
	
}
