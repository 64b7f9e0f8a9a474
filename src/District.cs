/*
 * Serializable description of one district, its mission count and required rank.
 */
using System;
using UnityEngine;

[Serializable]
public class District
{
	public string m_districtName;
	public string m_districtBootstrapName;
	public int m_districtMissions;
	public int m_rankRequired;
	public Sprite m_imageDistrictMainMenu;
}
