using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Host.MainMenuScene;
using static Host.MainMenuStore;
using static Host.Wiring;

namespace Host
{
	// The main menu's own pages: criminals and leaderboard tabs; settings, credits and profile overlays (each shows
	// its child 0 "Panel" through its transitioner 0); the new title popup; the daily reward page.
	public static class MainMenuPages
	{
		public static void Build(MainMenuManager menu, Transform pages)
		{
			Criminals(pages);
			Leaderboard(pages);
			CreditsPage credits = Overlay<CreditsPage>(pages, "Credits", 4, panel =>
			{
				MovingPanels scroll = Child<MovingPanels>(panel, "Scroll");
				Transform parent = Named(scroll, "m_panelsParent", "Lines").transform;
				Set(scroll, "m_disposablePanels", new[] { Child<Text>(parent, "Lines1"), Child<Text>(parent, "Lines2"), Child<Text>(parent, "Lines3") });
				Set(scroll, "m_txtToMove", Resources.Load<TextAsset>("Credits"));
				Set(scroll, "m_speed", 300f);
				Set(scroll, "m_maxLineCount", 8);
			});
			Named(credits, "m_scrollingAnimation", "Scrolling");
			Button(credits.transform.GetChild(0), "Back", credits.OnBackButtonClicked);

			SettingsPage settings = Overlay<SettingsPage>(pages, "Settings", 1, panel => Child<Text>(Child<Button>(panel, "Android_PlayStoreLoginButton").transform, "Label"));
			Transform t = settings.transform.GetChild(0);
			foreach (string sound in new[] { "Music", "SFX" })
			{
				Toggle toggle = Part(settings, "m_" + (sound == "Music" ? "music" : "sFX") + "Toggle", sound + "Toggle", t).GetComponent<Toggle>();
				Button tap = toggle.gameObject.AddComponent<Button>();
				tap.onClick.AddListener(() =>
				{
					toggle.SetIsOnWithoutNotify(!toggle.isOn);
					if (sound == "Music")
					{
						settings.ToggleMusic();
					}
					else
					{
						settings.ToggleSFX();
					}
				});
			}
			Part(settings, "m_facebookButton", "FacebookButton", t);
			Set(settings, "m_creditPage", credits);
			Button(t, "Credits", credits.OnEnter);
			Button(t, "Terms", settings.OpenTOS);
			Button(t, "Back", settings.OnBackButtonClicked);

			AvatarPopupHandler profile = Overlay<AvatarPopupHandler>(pages, "Profile", 1, null);
			t = profile.transform.GetChild(0);
			string[][] parts =
			{
				new[] { "m_rank", "Rank" }, new[] { "m_rankImage", "RankBar" }, new[] { "m_playerRankTitleTx", "Title" },
				new[] { "m_gangsCapturedTx", "Gangs" }, new[] { "m_gangsCapturedBar", "GangsBar" }, new[] { "m_totalStarsCollectedTx", "Stars" },
				new[] { "m_favoriteVehicleTx", "FavoriteVehicle" }, new[] { "m_totalVechicleCollectedTx", "Vehicles" },
				new[] { "m_totalVechicleCollectedBar", "VehiclesBar" }, new[] { "m_criminalsCapturedTx", "Criminals" },
				new[] { "m_totalDamageDoneTx", "Damage" }, new[] { "m_vehiclesWreckedTx", "Wrecks" }, new[] { "m_drivingTimeTx", "DrivingTime" },
				new[] { "m_successRatioTx", "SuccessRatio" }, new[] { "m_facebookUserNameText", "FacebookName" }
			};
			foreach (string[] part in parts)
			{
				Part(profile, part[0], part[1], t);
			}
			Part(profile, "m_facebookLoginButton", "FacebookLogin", Child<Transform>(t, "FacebookLoginBox"));
			Part(profile, "m_showAchievementsButton", "Achievements", t).GetComponent<Button>().onClick.AddListener(profile.OnShowAchievementsButtonClicked);
			Button(t, "Back", profile.OnBackButtonClicked);

			UpTitlePopUp title = Child<UpTitlePopUp>(pages, "NewTitle");
			Named(title, "m_oldTitleLabel", "OldTitle");
			Named(title, "m_newTitleLabel", "NewTitle");
			Named(title, "m_playerName", "PlayerName");
			Button(title.transform, "Close", title.OnExit);
			MenuTransitionerContainer mtc = Child<MenuTransitionerContainer>(menu.transform, "NewTitleIn");
			Set(mtc, "m_menuTransitioners", new[] { Transitioner(new[] { Item(0f, title.gameObject, null) }) });
			Set(title, "m_wakeUpTransitioner", mtc);
			title.gameObject.SetActive(false);
			Set(menu, "m_newTitlePopUp", title);

			Transform top = menu.transform.Find("TopBar");
			Button(top, "ProfileButton", profile.OnEnter);
			Button(top, "SettingsButton", settings.OnEnter);
			Set(menu, "m_dailyRewardsPage", BootScene.BuildDailyRewardsPage(pages));
		}

		// An overlay page on an active object: its child 0 "Panel" (filled by FILL) shows with transitioner 0 and hides
		// with the last one.
		private static T Overlay<T>(Transform pages, string name, int transitioners, System.Action<Transform> fill) where T : AbstractMenuPage
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(pages, false);
			Transform panel = Child<Transform>(go.transform, "Panel");
			if (fill != null)
			{
				fill(panel);
			}
			T page = go.AddComponent<T>();
			MenuTransitionerContainer.MenuTransitioner[] list = new MenuTransitionerContainer.MenuTransitioner[transitioners];
			for (int i = 0; i < transitioners; i++)
			{
				list[i] = Transitioner(new[] { i == 0 ? Item(0f, panel.gameObject, null) : Item(0f, null, panel.gameObject) });
			}
			Set(go.AddComponent<MenuTransitionerContainer>(), "m_menuTransitioners", list);
			Set(page, "m_wakeUpTransitioner", go.GetComponent<MenuTransitionerContainer>());
			panel.gameObject.SetActive(false);
			return page;
		}

		// The criminals tab: the gangs of the district shown, five suspects each, with the gang reward.
		private static void Criminals(Transform pages)
		{
			CriminalListPage page = Page<CriminalListPage>(pages, "Criminals");
			Named(page, "m_gangsCounter", "GangsCounter");
			Named(page, "m_districtName", "DistrictName");
			Named(page, "m_districtSprite", "DistrictSprite");
			Named(page, "m_containerParent", "Gangs");
			Button(page.transform, "PrevDistrict", () => page.ChangeDistrict(-1));
			Button(page.transform, "NextDistrict", () => page.ChangeDistrict(1));
			using (Engine.PrefabScope())
			{
				CriminalConfig suspect = new GameObject("Suspect").AddComponent<CriminalConfig>();
				Named(suspect, "m_criminalPortrait", "Portrait");
				Named(suspect, "m_criminalStatus", "Captured");
				Named(suspect, "m_bossIcon", "Boss");
				CriminalContainer gang = new GameObject("Gang").AddComponent<CriminalContainer>();
				Named(gang, "m_gangName", "GangName");
				Named(gang, "m_portraitsContainer", "Suspects");
				Set(gang, "m_prefabPortrait", suspect);
				RewardCriminal reward = Child<RewardCriminal>(gang.transform, "Reward");
				Named(reward, "m_GatchaOfferName", "Offer");
				Named(reward, "m_counterLabel", "Counter");
				Named(reward, "m_counterBar", "CounterBar");
				Named(reward, "m_rewardButton", "Claim");
				foreach (string[] state in new[] { new[] { "m_rewardActive", "Claimable" }, new[] { "m_rewardNotActive", "Locked" }, new[] { "m_rewardCollected", "Collected" } })
				{
					Named(reward, state[0], state[1]).SetActive(false);
				}
				Set(gang, "m_gangButton", reward);
				Set(page, "m_criminalContainerPrefab", gang);
			}
			// The suspects' portraits (blank), one prefab per path of the districts' criminal lists.
			foreach (string district in new[] { "Downtown", "Suburbs", "Industrial", "Port" })
			{
				foreach (string path in Resources.Load<TextAsset>("Boot/Criminals_" + district).text.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries))
				{
					Engine.RegisterPrefab(path, go => go.AddComponent<Image>());
				}
			}
		}

		// The Facebook friends leaderboard tab: top three rows, the rows below, the block around the player and the
		// offline notice with its login button.
		private static void Leaderboard(Transform pages)
		{
			LeaderboardPage page = Page<LeaderboardPage>(pages, "Leaderboard");
			Transform leaders = Named(page, "m_gridLeadersContainerT", "Leaders").transform;
			LeaderboardRowHandler[] top = new LeaderboardRowHandler[3];
			for (int i = 0; i < top.Length; i++)
			{
				top[i] = Row(leaders, "Top" + (i + 1));
				top[i].gameObject.SetActive(false);
			}
			Set(page, "m_topThreeRowHandlers", top);
			GameObject block = Named(page, "m_gridLeadersPlayer", "PlayerBlock");
			block.SetActive(false);
			Part(page, "m_gridAroundPlayerContainerT", "AroundPlayer", block.transform);
			GameObject offline = Named(page, "m_offlineNotification", "OfflineNotice");
			Child<Text>(offline.transform, "Message").text = "LeaderboardOfflineKey";
			Child<Button>(offline.transform, "FacebookLogin");
			using (Engine.PrefabScope())
			{
				Swap(page, "m_leaderboardRowPrefab", Row(null, "Row").gameObject);
			}
		}

		private static LeaderboardRowHandler Row(Transform parent, string name)
		{
			LeaderboardRowHandler row = parent == null ? new GameObject(name).AddComponent<LeaderboardRowHandler>() : Child<LeaderboardRowHandler>(parent, name);
			Named(row, "m_userPositionText", "Position");
			Named(row, "m_userNameText", "Name");
			Named(row, "m_userScoreText", "Score");
			Named(row, "m_userScoreRankText", "RankTitle");
			Named(row, "m_playerFrame", "PlayerFrame").SetActive(false);
			return row;
		}
	}
}
