using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Host.Wiring;

namespace Host
{
	// The "MainMenu" scene: MainMenuManager with the district map, lock screen, currency bar and rank, the news
	// ticker, the bottom-bar tab buttons with their MenuTransitionerContainers, the pages (MainMenuPages) and the
	// tutorial popups (MainMenuPopups).
	public static class MainMenuScene
	{
		private static readonly string[] s_maps = { "Map_Downtown", "Map_Suburbs", "Map_Industrial", "Map_Port" };

		public static void Build()
		{
			Transform pages = new GameObject("Pages").transform;
			MainMenuStore.Build(pages);
			MainMenuPrecinct.Build(pages);
			MainMenuMissions.Build(pages);
			if (Object.FindObjectOfType<EventSystem>() == null)
			{
				new GameObject("EventSystem").AddComponent<EventSystem>();
			}
			MainMenuManager menu = new GameObject("MainMenu").AddComponent<MainMenuManager>();
			DistrictsMenuPage home = Districts(menu, pages);
			TopBar(menu);
			Ticker();
			using (Engine.PrefabScope())
			{
				Swap(menu, "m_screenTouchInhibitorPrefab", new GameObject("ScreenTouchInhibitor", typeof(Image)));
			}

			MainMenuPages.Build(menu, pages);
			// The criminals page is active at load (its Start runs first, as its Refresh expects); the home page's entry hides it.
			GameObject criminals = pages.Find("Criminals").gameObject;
			criminals.SetActive(true);
			Set(home.GetWakeUpTransitioner(), "m_transitionItems", new[] { Item(0.2f, null, criminals) });
			BottomBar(menu, home, pages);
			MainMenuPopups.Build(menu, home);
			Engine.RegisterPrefab("TooltipMessage", go => Child<Text>(Child<Image>(go.transform, "Background").transform, "Message"));
		}

		// The districts tab (the home page): district name, map and arrows, crime rate, lock screen.
		private static DistrictsMenuPage Districts(MainMenuManager menu, Transform pages)
		{
			DistrictsMenuPage page = Child<DistrictsMenuPage>(pages, "Districts");
			MenuTransitionerContainer mtc = page.gameObject.AddComponent<MenuTransitionerContainer>();
			Set(mtc, "m_menuTransitioners", new[] { Transitioner(new TransitionItem[0]), Transitioner(new TransitionItem[0]) });
			Set(page, "m_wakeUpTransitioner", mtc);
			Transform t = page.transform;
			Part(menu, "m_currentDistrictName", "DistrictName", t);
			Part(menu, "m_currentDistrictSprite", "DistrictSprite", t);
			Part(menu, "m_bgMap", "Map", t);
			Sprite[] maps = new Sprite[s_maps.Length];
			for (int i = 0; i < maps.Length; i++)
			{
				maps[i] = new Sprite();
				maps[i].name = s_maps[i];
			}
			Set(menu, "m_distrcitsMaps", maps);
			Part(menu, "m_districtLeftButton", "Label", Button(t, "DistrictLeft", () => menu.SwitchDistrict(-1)).transform);
			Part(menu, "m_districtRightButton", "Label", Button(t, "DistrictRight", () => menu.SwitchDistrict(1)).transform);

			Transform info = Part(menu, "m_districtInfo", "DistrictInfo", t).transform;
			Image crimeRate = Part(menu, "m_crimeRateProgressBar", "CrimeRateBar", info).GetComponent<Image>();
			Part(menu, "m_crimeRate", "CrimeRate", crimeRate.transform);
			Part(menu, "m_crimeRateBackgroundColor", "CrimeRateBG", info);
			Tooltip(crimeRate.gameObject, "Tooltip_CrimeRate", new Vector2(960f, 860f));
			Part(menu, "m_missionPanel", "MissionPanel", info);
			Set(menu, "m_crimeRateColorCurveR", AnimationCurve.Linear(0f, 0.2f, 1f, 1f));
			Set(menu, "m_crimeRateColorCurveG", AnimationCurve.Linear(0f, 1f, 1f, 0.2f));
			Set(menu, "m_crimeRateColorCurveB", AnimationCurve.Constant(0f, 1f, 0.2f));
			Set(menu, "m_crimeRateColor", new[]
			{
				new MainMenuManager.CrimeRateColors { m_crimeRateRange = "Low", m_color = Color.green },
				new MainMenuManager.CrimeRateColors { m_crimeRateRange = "Medium", m_color = Color.yellow },
				new MainMenuManager.CrimeRateColors { m_crimeRateRange = "High", m_color = Color.red }
			});

			Transform locked = Part(menu, "m_lockDistrictScreen", "LockScreen", t).transform;
			locked.gameObject.SetActive(false);
			Part(menu, "m_lockDistrictName", "LockedName", locked);
			Part(menu, "m_lockDistrictRankReq", "RankRequired", locked);
			Part(menu, "m_lockDistrictPriceUnlock", "UnlockPrice", locked);
			Button(locked, "Unlock", menu.EarlyUnlockDistrict);
			return page;
		}

		// The currency bar (money, premium, stars n/10 with the prize button), the rank and its exp bar.
		private static void TopBar(MainMenuManager menu)
		{
			Transform bar = Child<Transform>(menu.transform, "TopBar");
			Text[] texts = { Child<Text>(bar, "Money"), Child<Text>(bar, "Premium"), null };
			Transform stars = Child<Transform>(bar, "Stars");
			Part(menu, "m_barStars", "StarsProgress", Child<Transform>(stars, "StarsCounter"));
			texts[2] = Child<Text>(stars, "StarsText");
			Button(stars, "ClaimStars", menu.StarsToPrize);
			Set(menu, "m_currencyTexts", texts);
			Part(menu, "m_playerRank", "RankText", Child<Image>(bar, "Rank").transform);
		}

		// The news ticker: two labels scrolling right to left.
		private static void Ticker()
		{
			CGManager ticker = new GameObject("Ticker").AddComponent<CGManager>();
			for (int i = 1; i <= 2; i++)
			{
				Text label = Named(ticker, "m_infoLineLabel" + i, "Line" + i).GetComponent<Text>();
				label.rectTransform.sizeDelta = new Vector2(1920f, 60f);
				label.rectTransform.anchoredPosition = new Vector2(i * 1920f - 960f, 0f);
			}
			Named(ticker, "m_infoLineLabel3", "Line3");
		}

		// The bottom bar: one button per tab, each with its transitioners (0: press and enter the tab, 1: release),
		// and the badges.
		private static void BottomBar(MainMenuManager menu, DistrictsMenuPage home, Transform pages)
		{
			BottomMenuNotifications badges = new GameObject("BottomBar").AddComponent<BottomMenuNotifications>();
			foreach (string badge in new[] { "District", "Precint", "Store", "Criminal", "Social" })
			{
				Named(badges, "m_" + badge.ToLower() + "Notification", badge + "Badge").SetActive(false);
			}
			Transform grid = Child<Transform>(badges.transform, "Buttons");
			Swap(menu, "m_bottomButtonGridT", grid);
			GameObject sfx = new GameObject("TabSFX");
			sfx.transform.SetParent(badges.transform, false);
			sfx.AddComponent<DynamicSoundGroup>();
			AbstractMenuPage[] tabs =
			{
				home, pages.Find("Precinct").GetComponent<AbstractMenuPage>(), pages.Find("Store").GetComponent<AbstractMenuPage>(),
				pages.Find("Criminals").GetComponent<AbstractMenuPage>(), pages.Find("Leaderboard").GetComponent<AbstractMenuPage>()
			};
			string[] names = { "DistrictsTab", "PrecinctTab", "StoreTab", "CriminalsTab", "SocialTab" };
			for (int i = 0; i < tabs.Length; i++)
			{
				Button button = Child<Button>(grid, names[i]);
				button.gameObject.AddComponent<Animation>();
				button.onClick.AddListener(() => menu.OnButtonClicked(button));
				TransitionItem press = Tween(button.gameObject, "scale", "v(1.2,1.2,1)", 0.15f);
				Set(press, "m_transitionSFX", sfx.GetComponent<DynamicSoundGroup>());
				TransitionItem glow = Item(0f, null, null);
				Set(glow, "m_transitionType", TransitionItem.ETransitionType.animated);
				Set(glow, "m_animation", button.GetComponent<Animation>());
				Set(glow, "m_animationName", "TabSelected");
				Set(glow, "m_animationTransitionMode", TransitionItem.EAnimationTransitionMode.play);
				MenuTransitionerContainer mtc = button.gameObject.AddComponent<MenuTransitionerContainer>();
				Set(mtc, "m_menuTransitioners", new[]
				{
					Transitioner(new[] { press, glow }, tabs[i]),
					Transitioner(new[] { Tween(button.gameObject, "scale", "v(1,1,1)", 0.1f) })
				});
			}
		}

		// A MenuTransitioner playing the given items, then entering its destination pages.
		internal static MenuTransitionerContainer.MenuTransitioner Transitioner(TransitionItem[] items, params AbstractMenuPage[] destPages)
		{
			MenuTransitionerContainer.MenuTransitioner mt = new MenuTransitionerContainer.MenuTransitioner();
			Set(mt, "m_destPages", new List<AbstractMenuPage>(destPages));
			Set(mt, "m_transitionItems", items);
			return mt;
		}

		// A simple TransitionItem: activates and deactivates objects, done after FINISH seconds of real time.
		internal static TransitionItem Item(float finish, GameObject activate, GameObject deactivate)
		{
			TransitionItem item = new TransitionItem();
			Set(item, "m_finishInterval", finish);
			Set(item, "m_GameObjectsToActivate", activate == null ? new GameObject[0] : new[] { activate });
			Set(item, "m_GameObjectsToDeactivate", deactivate == null ? new GameObject[0] : new[] { deactivate });
			return item;
		}

		// An iTween TransitionItem: "TYPE to" on the target with one additional argument, e.g. scale v(1,1,1).
		private static TransitionItem Tween(GameObject target, string type, string value, float time)
		{
			TransitionItem item = Item(0f, null, null);
			Set(item, "m_transitionType", TransitionItem.ETransitionType.tweened);
			Set(item, "m_iTTargetGO", target);
			Set(item, "m_iTType", type);
			Set(item, "m_iTMethod", "to");
			Set(item, "m_iTEaseType", iTween.EaseType.easeOutQuad);
			Set(item, "m_iTTime", time);
			Set(item, "m_iTAdditionalArgs", type + "," + value);
			return item;
		}

		// Sets FIELD to VALUE in place of the placeholder object the serializer made for it.
		internal static void Swap(object owner, string field, Object value)
		{
			object old = Get(owner, field);
			Object.DestroyImmediate(old as GameObject ?? ((Component)old).gameObject);
			Set(owner, field, value);
		}

		// The placeholder the serializer made for FIELD, renamed NAME and moved under PARENT.
		internal static GameObject Part(object owner, string field, string name, Transform parent)
		{
			GameObject go = Named(owner, field, name);
			go.transform.SetParent(parent, false);
			return go;
		}

		internal static Button Button(Transform parent, string name, UnityAction action)
		{
			Button button = Child<Button>(parent, name);
			button.onClick.AddListener(action);
			return button;
		}

		// A long-press tooltip on GO (an Image laid at POSITION on the screen), showing the text of KEY.
		internal static void Tooltip(GameObject go, string key, Vector2 position)
		{
			RectTransform rt = (RectTransform)go.transform;
			rt.position = position;
			rt.sizeDelta = new Vector2(400f, 80f);
			Tooltip tooltip = go.AddComponent<Tooltip>();
			Set(tooltip, "m_textKey", key);
			Set(tooltip, "m_delay", 0.5f);
		}
	}
}
