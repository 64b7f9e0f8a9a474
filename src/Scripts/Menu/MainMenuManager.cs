/*
 * Drives the main menu screen. On startup it imports game data and may offer a daily reward. It
 * then resets pause state, picks the current district and fills the district, crime rate, rank and
 * currency widgets from PlayerStatsManager. Navigation is kept in two shared structures: a list of
 * pages and a stack of popup handlers. Slot 0 of the list holds the base page chosen by the bottom
 * buttons, and later entries are pages stacked over it. The Escape key walks back through popups
 * first, then stacked pages, then the base page, while district switching wraps around the
 * district count and shows either the district info or a locked screen with its unlock price.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DarkTonic.MasterAudio;

public class MainMenuManager : MonoSingleton<MainMenuManager>
{
	#region Public Fields

	/// <summary>
	/// Set in OnAwake from a scene object named PinsContainer; if no such object exists, reading
	/// transform on the null result throws.
	/// </summary>
	public Transform	PinsContainerTransform { get; private set; }

	#endregion Public Fields

	#region Serialized Fields

	[SerializeField]
	private Text[] m_currencyTexts;
	/// <summary>
	/// Stars (currency index 2) needed to claim the star prize; it is both the denominator of the
	/// star bar and the amount StarsToPrize subtracts.
	/// </summary>
	public int	m_amountStarsToPrize				= 10;				// Max stars to consume
	[SerializeField] 
	float						m_maxCrimeRateVariation 		= 20;				// Max crime rate to apply the color on the progress bar

	[SerializeField]
	Text                        m_districtLeftButton;
	[SerializeField]
	Text                        m_districtRightButton;
	[SerializeField]
	Text						m_currentDistrictName;
	[SerializeField]
	Image						m_currentDistrictSprite;

	[SerializeField]
	Text						m_crimeRate;

	[SerializeField]
	Image						m_crimeRateProgressBar;
	[SerializeField]
	Image						m_crimeRateBackgroundColor;
	[SerializeField]
	AnimationCurve				m_crimeRateColorCurveR;
	[SerializeField]
	AnimationCurve				m_crimeRateColorCurveG;
	[SerializeField]
	AnimationCurve				m_crimeRateColorCurveB;

	[SerializeField]
	Text						m_playerRank;

	/// <summary>
	/// Read once in Start; every district index is wrapped modulo this value, so it must be above
	/// zero before UpdateDistrictLabels or SwitchDistrict run.
	/// </summary>
	int							m_districtCount;                            // Maximun number of districts to manage between them
	int							m_oldDirection;

	string						m_keyDistrict;                              // Key to use in the store about unlocking

	[SerializeField]
	GameObject					m_missionPanel;

	[SerializeField]
	GameObject					m_lockDistrictScreen;                       // Screen viewd when we go to LockedDistrict()
	[SerializeField]
	Text						m_lockDistrictName;                         // Name to show in the LockedScreen
	[SerializeField]
	Text						m_lockDistrictRankReq;                      // Req rank to show in the LockedScreen
	[SerializeField]
	Text						m_lockDistrictPriceUnlock;                  // Price to unlock to show in the LockedScreen

	[SerializeField]
	GameObject					m_districtInfo;

	[SerializeField]
	DailyRewardsPage			m_dailyRewardsPage;
	
	[SerializeField]
	Image						m_barStars;

	[SerializeField]
	Transform							 m_bottomButtonGridT;
	/// <summary>
	/// Built by InitBottomButtons from the active children of m_bottomButtonGridT; this array and
	/// m_bottomButtonMTCs are parallel, so index i of one matches index i of the other.
	/// </summary>
	UnityEngine.UI.Button[]				 m_bottomButtons;
	MenuTransitionerContainer[]			 m_bottomButtonMTCs;
	BottomMenuNotifications				 m_menuNotifications;
	/// <summary>
	/// True only when a BottomMenuNotifications component was found; SetDistrictNotification checks
	/// it, while SetPrecintNotification and SetCriminalNotification expect the component to be
	/// present.
	/// </summary>
	bool                                 m_menuNotificationsDefined;

	#endregion Serialized Fields

	[SerializeField]
	GameObject					m_screenTouchInhibitorPrefab;

	[SerializeField]
	Image						m_bgMap;
	[SerializeField]
	Sprite[]					m_distrcitsMaps;

	#region Private Fields

	GameObjectHighlighter		m_gameObjectHighlighter;
	/// <summary>
	/// Colour bands picked by GetCrimerateColor, ordered from the lowest variation to the highest.
	/// </summary>
	[SerializeField]
	CrimeRateColors[]			m_crimeRateColor;

	/// <summary>
	/// Static reward consumed by StarsToPrize; it must be assigned before that method runs.
	/// </summary>
	public static Reward		s_reward;

	[SerializeField] 
	private UpTitlePopUp		m_newTitlePopUp;

	[SerializeField]
	private AbstractMenuPage			m_defaultActivePage;

	/// <summary>
	/// Index 0 is the base page that EnterPage replaces; entries after it are pages stacked on top,
	/// removed newest first by UnstackPage.
	/// </summary>
	List<AbstractMenuPage>				m_activePages;
	/// <summary>
	/// Popups closed by the back key in last-in first-out order, always before any page is touched.
	/// </summary>
	Stack<IDismissablePopupHandler>		m_stackedPopupHandlers;

	#endregion Private Fields

	#region SFXs

	[SerializeField]
	private string							m_onBackSFXName;

	#endregion SFXs

	public int CurrentDistrictID
	{
		get;
		set;
	}

	protected override void OnAwake()
	{
		PinsContainerTransform = GameObject.Find("PinsContainer").transform;

		// The navigation collections must exist before SetDefaultActivePage, StackPage or
		// StackPopupHandler are called.
		m_activePages = new List<AbstractMenuPage>();
		m_stackedPopupHandlers = new Stack<IDismissablePopupHandler>();

		UpdateGlobalDynamicSystems();
	}

	void Start()
	{
		// START MISSION CHECKING
		PersistentSingletonComponent<TaskManagement.TaskManager>.InstanceDirect.StartCheckingTasks();


		MonoSingleton<PauseManager>.Instance.SetPauseStatus(false);
		MonoSingleton<SwrveEventsManager>.Instance.ResetPowerupsCounters();

		// The district count is read before CurrentDistrictID is used by UpdateDistrictLabels,
		// because that method wraps neighbour indices modulo this count.
		m_districtCount = MonoSingleton<PlayerStatsManager>.Instance.GetDistrictCount();

		CurrentDistrictID = MonoSingleton<GameManager>.Instance.GetCurrentDriveMissionDistrict();

		UpdateDistrictLabels();

		RefreshAll();

		MonoSingleton<DriveMissionManager>.Instance.ShowDriveMissions();
		HUDManager.s_failRetryCounter = 0f;

		Resources.UnloadUnusedAssets();

		// Runs after CurrentDistrictID is set because it reads that district's unlock flags for
		// the district badge.
		InitBottomButtons();

		CheckForNewTitle();
	}

	public void CheckForNewTitle()
	{
		var playerStatsManager = MonoSingleton<PlayerStatsManager>.Instance;
		// The popup is filled with the previous and the current title and opened, and only after
		// that is UpdateTitle called on the stats manager.
		if (playerStatsManager.HasObtainedNewTitle)
		{
			m_newTitlePopUp.Refresh(playerStatsManager.LastTitle, playerStatsManager.Title);
			m_newTitlePopUp.OnEnter();
			playerStatsManager.UpdateTitle();
		}
	}

	void Update()
	{
		// Unity also reports the Android back button as Escape, so both route to OnBack.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnBack();
		}
	}

	void InitBottomButtons()
	{
		List<UnityEngine.UI.Button>					visibleButtons		= new List<UnityEngine.UI.Button>();
		List<MenuTransitionerContainer>				visibleButtonsMTCs	= new List<MenuTransitionerContainer>();

		foreach (Transform child in m_bottomButtonGridT)
		{
			// Inactive children are skipped so button indices cover only the buttons the player
			// can see.
			if (child.gameObject.activeSelf == false) continue;

			visibleButtons.		Add(child.GetComponent<UnityEngine.UI.Button>());
			visibleButtonsMTCs.	Add(child.GetComponent<MenuTransitionerContainer>());
		}

		m_bottomButtons		= visibleButtons.		ToArray();
		m_bottomButtonMTCs	= visibleButtonsMTCs.	ToArray();

		// The notifications component is looked for on the grid's parent; when it is missing, no
		// badge is set and m_menuNotificationsDefined stays false.
		m_menuNotifications = m_bottomButtonGridT.parent.GetComponent<BottomMenuNotifications>();
		if (m_menuNotifications != null)
		{
            m_menuNotificationsDefined = true;
			SetPrecintNotification(true);
			SetCriminalNotification(true);
			SetDistrictNotification(MonoSingleton<PlayerStatsManager>.Instance.IsAnyUnlockFlagSet(CurrentDistrictID));
		}
		else
		{
        }
	}

	public void SetPrecintNotification(bool trySet)
	{
		// Hidden first so it ends up shown only when some patrol qualifies; with trySet false or
		// an empty roster it stays hidden.
		m_menuNotifications.m_precintNotification.SetActive(false);

		if(trySet)
		{
			List<CardSystem.Patrol> listOfPatrolsInRoster = PersistentSingletonComponent<RosterManager>.InstanceDirect.GetAllPatrols();
			for (int i = 0; i < listOfPatrolsInRoster.Count; ++i)
			{
                CardSystem.PatrolCardDef pcd = (CardSystem.PatrolCardDef)listOfPatrolsInRoster[i].GetDefinition();
				// A patrol qualifies if it is new or its card definition holds at least
				// FusionAmountNeeded copies, e.g. 5 held and 5 needed shows the badge; the first
				// match ends the search.
				if ( listOfPatrolsInRoster[i].IsNew || pcd.GetCurrentAmount() >= pcd.FusionAmountNeeded)
				{
					m_menuNotifications.m_precintNotification.SetActive(true);
					break;
				}
			}
		}
	}

    public void SetDistrictNotification (bool districtNotification)
    {
        // Does nothing until InitBottomButtons has found the component and that component has a
        // district badge, so UpdateDistrictLabels can call this during Start before
        // InitBottomButtons has run.
        if (m_menuNotificationsDefined)
        {
            if (m_menuNotifications.m_districtNotification != null)
            {
				m_menuNotifications.m_districtNotification.SetActive(districtNotification);
            }
            else
            {
			}
        }
        else
        {
		}
    }

	public void SetCriminalNotification(bool trySet)
    {
		// The badge is shown once per capture: the stats flag is cleared as soon as it has been
		// turned into a visible badge.
		m_menuNotifications.m_criminalNotification.SetActive(false);

        if (trySet && MonoSingleton<PlayerStatsManager>.Instance.JustCapturedFlagForCriminal) 
		{
			m_menuNotifications.m_criminalNotification.SetActive (true);
			MonoSingleton<PlayerStatsManager>.Instance.JustCapturedFlagForCriminal = false;
		}
	}

	private void UpdateGlobalDynamicSystems()
	{
		// Game data is imported before the daily reward check runs.
		Sellaria.ExcelGameDataToJson.BaseDataJsonLoader.Import();
		CardSystem.CardDefinition[] dailyRewards = MonoSingleton<DailyRewardsManager>.Instance.TryGrantReward();
		// A null result means no reward is granted now, so the daily rewards page stays closed.
		if (dailyRewards != null)
		{
			m_dailyRewardsPage.Setup(dailyRewards);
			m_dailyRewardsPage.OnEnter();
		}
	}

	/// <summary>
	/// With the page list empty, the page lands in slot 0, which EnterPage and OnBack read.
	/// </summary>
	public void SetDefaultActivePage(AbstractMenuPage page)
	{
		m_defaultActivePage = page;
		m_activePages.Add(page);
	}

	/// <summary>
	/// Swaps the base page in slot 0: the old page gets OnExit, the new one is refreshed before it
	/// is activated and entered, and stacked pages above it are left as they are. Slot 0 must
	/// already exist, so SetDefaultActivePage has to have run first.
	/// </summary>
	public void EnterPage(AbstractMenuPage page)
	{
		{
			var oldPageForScreen = m_activePages[0];
			if (oldPageForScreen != null)
			{
				oldPageForScreen.OnExit();
			}
		}

		m_activePages[0] = page;
		page.Refresh();
		page.gameObject.SetActive(true);
		page.OnEnter();
	}

	public void OnButtonClicked(UnityEngine.UI.Button button)
	{
		// IndexOf returns -1 for a button not in the array; then every button stays interactable
		// and every transitioner gets state 1.
		int index = Array.IndexOf(m_bottomButtons, button);
		for (int child = 0; child < m_bottomButtons.Length; ++child)
		{
			// The clicked button's transitioner gets state 0 and all others state 1.
			m_bottomButtonMTCs[child].OnEnter(child == index ? 0 : 1);
			m_bottomButtons[child].interactable = (child != index); //Also inhibits calling a page many times
		}
	}

	public void StackPopupHandler(IDismissablePopupHandler dph)
	{
		m_stackedPopupHandlers.Push(dph);
	}

	public IDismissablePopupHandler UnstackPopupHandler()
	{
		// Stack.Pop throws InvalidOperationException when empty; OnBack checks the count before
		// calling this.
		return m_stackedPopupHandlers.Pop();
	}

	public void StackPage(AbstractMenuPage page)
	{
		m_activePages.Add(page);
	}

	public AbstractMenuPage UnstackPage()
	{
		if (m_activePages.Count <= 1) return null; // don't remove the base page

		var result = m_activePages[m_activePages.Count - 1];
		m_activePages.Remove(result);
		return result;
	}

	void OnBack()
	{
		// Back order: newest popup, then newest stacked page, then the base page; every branch
		// plays the back sound except the quit prompt.
		if (m_stackedPopupHandlers.Count > 0)
		{
			var popupToClose = UnstackPopupHandler();
			MasterAudio.PlaySoundAndForget(m_onBackSFXName);
			popupToClose.OnBack();
			return;
		}

		var pageToClose = UnstackPage();
		if (pageToClose != null)
		{
			MasterAudio.PlaySoundAndForget(m_onBackSFXName);
			pageToClose.OnExit();
		}
		else
		{
			// on the default page with no stacked pages, the back button asks to quit the application
			if(m_activePages[0] == m_defaultActivePage)
			{
				MonoSingleton<StoreManager>.Instance.ShowAppQuitConfirmationPopup();
				return;
			}
			MasterAudio.PlaySoundAndForget(m_onBackSFXName);
			// On any other base page, back acts as a click on the first visible bottom button, so
			// at least one must exist.
			OnButtonClicked(m_bottomButtons[0]);
		}
	}

	public void RefreshCurrencyTexts()
	{
		// Currency i is written to m_currencyTexts[i], so the array order must follow
		// PlayerStatsManager's currency indices.
		for (int i = 0; i < m_currencyTexts.Length; i++)
		{
			float amount = MonoSingleton<PlayerStatsManager>.Instance.GetCurrencyAmount(i);
			// Index 2 is shown against m_amountStarsToPrize: 7 stars with a goal of 10 reads
			// "7/10" and fills the bar to 0.7.
			if (i == 2)
			{
				m_currencyTexts[i].text = amount.ToString() + "/" + m_amountStarsToPrize;
				m_barStars.fillAmount = amount/m_amountStarsToPrize;
				// At or above the goal, sibling 2 of the text's parent replaces sibling 0, and
				// below it the reverse, so that child order must be kept in the layout.
				if(amount >= m_amountStarsToPrize)
				{
					m_currencyTexts[i].transform.parent.GetChild (0).gameObject.SetActive (false);
					m_currencyTexts[i].transform.parent.GetChild (2).gameObject.SetActive (true);
				}
				else
				{
					m_currencyTexts[i].transform.parent.GetChild (0).gameObject.SetActive (true);
					m_currencyTexts[i].transform.parent.GetChild (2).gameObject.SetActive (false);
				}
			}
			else
			{
				m_currencyTexts[i].text = amount.ToString();
			}
		}
	}

	void RefreshPlayerRank()
	{
		var playerStatsManager = MonoSingleton<PlayerStatsManager>.Instance;
		int playerRank = playerStatsManager.GetPlayerRank();
		
		m_playerRank.text = playerRank.ToString();
		// The rank ring fills by current experience over the experience needed for the next rank,
		// using the nearest Image on the text's parents.
		m_playerRank.GetComponentInParent<Image>().fillAmount = playerStatsManager.GetPlayerExp() / playerStatsManager.GetExpToNextRank(playerStatsManager.GetPlayerRank());
	}

	public void RefreshCrimeRate()
	{
		float crimeRate = MonoSingleton<PlayerStatsManager>.Instance.GetCrimeRate(CurrentDistrictID);
		// The rate is a percentage: 45 becomes 0.45, which sets the bar fill and the point where
		// each colour curve is sampled.
		float crimeRateNorm = crimeRate / 100.0f;

		// REFRESH UI
		m_crimeRate.text = crimeRate + "%";
		m_crimeRateProgressBar.fillAmount = crimeRateNorm;

		// UPDATE COLOR
		Color newColor = new Color(
			m_crimeRateColorCurveR.Evaluate(crimeRateNorm),
			m_crimeRateColorCurveG.Evaluate(crimeRateNorm),
			m_crimeRateColorCurveB.Evaluate(crimeRateNorm));
		
		// The same colour tints the bar and its background.
		m_crimeRateProgressBar.color = newColor;
		m_crimeRateBackgroundColor.color = newColor;
	}

	public void StarsToPrize()
	{
		// Grant runs first; the candidate index read afterwards supplies the gatcha offer id sent
		// with the event.
		MonoSingleton<GatchaAnimationManager>.Instance.GrantGatchaOfferContent(s_reward.Grant(), GatchaAnimationManager.GatchaType.eStarRewardBox);

		// Spends exactly m_amountStarsToPrize stars and keeps any surplus; 12 stars with a goal of
		// 10 leaves 2.
		MonoSingleton<PlayerStatsManager>.Instance.AddCurrencyAmount(EShopItemCost.e3BitStar, -m_amountStarsToPrize);

		int idx = s_reward.GetSelectedRewardCandidateIdx();
		Reward.RewardCandidate rewardCandidate = s_reward.m_candidates[idx] as Reward.RewardCandidate;

		MonoSingleton<AchievementManager>.Instance.AddProgress(EAchievementType.eOpen1StarPack, 1);

		MonoSingleton<SwrveEventsManager>.Instance.StarCompleteGatchaEvent(rewardCandidate.m_gatchaOfferId);
	}

	public void RefreshAll()
	{
		RefreshCrimeRate();
		RefreshPlayerRank();
		RefreshCurrencyTexts();
	}

	public void SwitchDistrict(int direction)
	{

		int lastDistrict = CurrentDistrictID +1;
		MonoSingleton<PlayerStatsManager>.Instance.SetUnlockFlagForDistrict(lastDistrict, false);

		// Wraps both ways: with 4 districts, -1 from 0 gives (0 - 1 + 4) % 4 = 3, and +1 from 3
		// gives 0; this holds for steps of -1 and +1.
		CurrentDistrictID = (CurrentDistrictID + direction + m_districtCount) % m_districtCount;

		// The store key is rebuilt from the district name on every switch; LockedDistrict and
		// EarlyUnlockDistrict read it afterwards.
		m_keyDistrict = "keyDistrictUnlock_" + MonoSingleton<PlayerStatsManager>.Instance.GetDistrictName(CurrentDistrictID);

		// An open district gets its info panel and missions; a blocked one gets labels and the
		// locked screen with rank requirement and price.
		if (!MonoSingleton<PlayerStatsManager>.Instance.IsDistrictBlocked(CurrentDistrictID))
		{
			showDistrict();
		}
		else 
		{
			UpdateDistrictLabels();
			LockedDistrict ();
		}
	}
	private void showDistrict()
	{
		// Also the success callback of an early unlock, so it must leave the locked screen hidden
		// and the info, crime rate and missions current.
		m_lockDistrictScreen.SetActive (false);
		m_districtInfo.SetActive (true);
		UpdateDistrictLabels();
		RefreshCrimeRate();
		MonoSingleton<DriveMissionManager>.Instance.ShowDriveMissions();
	}
	string GetDistrictName()
	{
		// The localization key is "key" followed by the raw district name.
		return I2.Loc.ScriptLocalization.Get ("key" + MonoSingleton<PlayerStatsManager>.Instance.GetDistrictName(CurrentDistrictID));
	}

	private void LockedDistrict()
	{
		m_lockDistrictScreen.SetActive (true);
		m_districtInfo.SetActive (false);
		m_lockDistrictName.text = GetDistrictName();
		m_lockDistrictRankReq.text = MonoSingleton<PlayerStatsManager>.Instance.GetDistrictRankNeedesById (CurrentDistrictID).ToString();
		// The price uses the key set in SwitchDistrict and turns red when it exceeds currency 0,
		// e.g. 500 against 300 owned.
		float priceDistrict = StoreManager.GetPrice(m_keyDistrict, 0);
		m_lockDistrictPriceUnlock.text = priceDistrict.ToString();
		Color clr = (priceDistrict > MonoSingleton<PlayerStatsManager>.Instance.GetCurrencyAmount (0)) ? Color.red : Color.white;
		m_lockDistrictPriceUnlock.color = clr;
	}
	public void EarlyUnlockDistrict()
	{
		string firstDistrictSecureString = MonoSingleton<PlayerStatsManager>.Instance.GetDistrictName (0);
		string firstDistrictKey = "keyDistrictUnlock_" + firstDistrictSecureString;

		// The first district's key is never sent to the store; for any other, a successful
		// purchase unblocks the district, saves, and shows it.
		if (m_keyDistrict != firstDistrictKey)
		{
            MonoSingleton<StoreManager>.Instance.TryToPurchase(m_keyDistrict, 0, GetDistrictName (), () =>
			{
					MonoSingleton<PlayerStatsManager>.Instance.SetBlockStatus(CurrentDistrictID, false);
					PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();
					showDistrict();
			});
		}
	}

	private void UpdateDistrictLabels()
	{
		// This switches the info panel on, so LockedDistrict must run after it to hide the panel
		// again, as SwitchDistrict does.
		if (!m_districtInfo.activeInHierarchy) m_districtInfo.SetActive(true);

		// Neighbours wrap like SwitchDistrict: with 4 districts and district 0 current, left is 3
		// and right is 1.
		int leftDistrict 		= (CurrentDistrictID - 1 + m_districtCount) % m_districtCount;
		int rightDistrict		= (CurrentDistrictID + 1) % m_districtCount;

		m_currentDistrictName.		text	= GetDistrictName();
		m_currentDistrictSprite.	sprite	= MonoSingleton<PlayerStatsManager>.Instance.GetDistrcitSprite(CurrentDistrictID);
		m_districtLeftButton.		text	= MonoSingleton<PlayerStatsManager>.Instance.GetDistrictName(leftDistrict);
		m_districtRightButton.		text	= MonoSingleton<PlayerStatsManager>.Instance.GetDistrictName(rightDistrict);

		// Indexed by district ID, so it needs one map per district.
		m_bgMap.sprite = m_distrcitsMaps[CurrentDistrictID];
        SetDistrictNotification(MonoSingleton<PlayerStatsManager>.Instance.IsAnyUnlockFlagSet(CurrentDistrictID));
    }

	public GameObjectHighlighter GetGameObjectHighlighter()
	{
		// Built once, on first request, from the touch inhibitor prefab and this transform, then
		// reused.
		if (m_gameObjectHighlighter == null)
		{
			m_gameObjectHighlighter = new GameObjectHighlighter(m_screenTouchInhibitorPrefab, transform);
		}

		return m_gameObjectHighlighter;
	}
	// Get color depending the value of the crime rate variation
	public Color GetCrimerateColor(float missionCrimeRateVariation)
	{
		if (missionCrimeRateVariation > m_maxCrimeRateVariation) return Color.white;

		// Splits 0 to max plus one into equal bands: with max 20 and 3 colours each band is 7
		// wide, so 15 maps to index 2 and 6 to index 0; the plus one keeps 20 itself at 20 / 7 ≈
		// 2.86, inside the last band.
		float zoneRange = (m_maxCrimeRateVariation + 1) / m_crimeRateColor.Length;
		int colorIdx = (int)(missionCrimeRateVariation / zoneRange);

		return m_crimeRateColor[colorIdx].m_color;
	}

	[System.Serializable]
	public struct CrimeRateColors
	{
		public string m_crimeRateRange;
		public Color m_color;
	}
}
