/*
 * A districts menu page that, one frame after starting, registers itself as the main menu's
 * default page and enters, querying the store's IAP gatcha offers before the base enter logic
 * runs.
 */
using CardSystem;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

[AddComponentMenu("PagesUI/Districts Menu Page")]
public class DistrictsMenuPage : VisitCounterMenuPage
{
	// Use this for initialization
	IEnumerator Start () 
	{
		yield return null;
		MonoSingleton<MainMenuManager>.Instance.SetDefaultActivePage(this);
		OnEnter();
	}

	public override void OnEnter()
	{
		MonoSingleton<StoreManager>.Instance.QueryIAPGatchaOffers();

		base.OnEnter();
	}
}
