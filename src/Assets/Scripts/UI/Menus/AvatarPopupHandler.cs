/*
 * Fills a player profile page with rank, progress and statistics on every entry, and keeps a
 * Facebook section in step with login state. OnEnter subscribes RefreshFacebook to the
 * login-success event, calls Refresh, then stacks the page on the main menu; OnExit and OnDestroy
 * remove that handler. The achievements button shows the platform achievements UI and goes through
 * AchievementManager authentication with a one-shot callback.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AvatarPopupHandler : AbstractMenuPage 
{
    [SerializeField] private Text m_rank;
    [SerializeField] private Image m_rankImage;

    [SerializeField] private Text m_gangsCapturedTx;
    [SerializeField] private Image m_gangsCapturedBar;

    [SerializeField] private Text m_totalStarsCollectedTx;
    [SerializeField] private Text m_favoriteVehicleTx;

    [SerializeField] private Text m_totalVechicleCollectedTx;
    [SerializeField] private Image m_totalVechicleCollectedBar;

    [SerializeField] private Text m_criminalsCapturedTx;

    [SerializeField] private Text m_totalDamageDoneTx;
    [SerializeField] private Text m_vehiclesWreckedTx;

    [SerializeField] private Text m_drivingTimeTx;
    [SerializeField] private Text m_successRatioTx;

    [SerializeField] private Text m_playerRankTitleTx;

    [SerializeField] private Button m_showAchievementsButton;

    [SerializeField] private Text m_facebookUserNameText;
    [SerializeField] private Button m_facebookLoginButton;

    /// <summary>
    /// Shown in place of the user name when GetUserName returns null.
    /// </summary>
    private const string m_cFacebookDefaultName = "-";

    private void Start()
    {
        InitFacebookConnectButtonCallback();
    }

    private void InitFacebookConnectButtonCallback()
    {
        // Added once from Start; clicks go straight to FacebookManager.
        m_facebookLoginButton.onClick.AddListener(() =>
        {
            FacebookManager.InstanceDirect.OnFacebookButtonClicked();
        });
    }

    public override void OnEnter()
    {
        // Removing before adding keeps at most one subscription from this page however often it is
        // entered.
        FacebookManager.InstanceDirect.OnFBLoginSuccessful -= RefreshFacebook;
        FacebookManager.InstanceDirect.OnFBLoginSuccessful += RefreshFacebook;

        Refresh();

        base.OnEnter();

        MainMenuManager.Instance.StackPage(this);
    }

    private void RefreshFacebook()
    {
        // The login button's parent container is hidden while logged in and shown otherwise.
        m_facebookLoginButton.transform.parent.gameObject.SetActive(!FacebookManager.InstanceDirect.IsFBLoggedIn());
        string userName = FacebookManager.InstanceDirect.GetUserName();
        m_facebookUserNameText.text = (userName != null) ? userName : m_cFacebookDefaultName;
    }

    public override void Refresh()
    {
        PlayerStatsManager statsManager = PlayerStatsManager.Instance;
        PlayerStatsData data = statsManager.PlayerStatsData;

        // Rank & Exp
        m_rank.text = statsManager.GetPlayerRank().ToString();
        // Fill is current experience over the experience required at the current rank.
        m_rankImage.fillAmount = statsManager.GetPlayerExp() / statsManager.GetExpToNextRank(statsManager.GetPlayerRank());
        // The rank title is a localization key chosen from the captured-criminal count.
        m_playerRankTitleTx.text = I2.Loc.ScriptLocalization.Get(GameManager.Instance.GetRankByCapturedCriminals(GameManager.Instance.CapturedCriminals));

        // Gangs Captured
        UpdateGangByDistrictInfo();

        // Stars Collected
        m_totalStarsCollectedTx.text = data.m_totalStarsCollected.ToString();

        // Vehicules Used
        m_favoriteVehicleTx.text = GetFavoriteVehicle();

        // Vehicule Collected
        UpdateLabeledBar(RosterManager.InstanceDirect.GetAllPatrols().Count, CardSystem.CardDatabase.Instance.GetNbObtainablePatrols(),
                         m_totalVechicleCollectedTx, m_totalVechicleCollectedBar);

        // Criminals Captured
        m_criminalsCapturedTx.text = GameManager.Instance.CapturedCriminals.ToString();

        // Total Damage Done
        m_totalDamageDoneTx.text = data.m_totalDamageDone.ToString();

        // Vehicles wrecked
        m_vehiclesWreckedTx.text = data.m_vehiclesWrecked.ToString();

        // Driving Time
        TimeManagement.TimeUnit drivingTime = new TimeManagement.TimeUnit(data.m_drivingTime);
        // Driving time is wrapped in a TimeUnit and printed in the dotted format.
        m_drivingTimeTx.text = drivingTime.GetTimeAsString(TimeManagement.ETimeFormat.Dotted);

        // Success Ratio
        float playedMissios = Mathf.Max(data.m_playedMissions, 1);
        float successRatio = data.m_completedMissions / playedMissios;
        m_successRatioTx.text = (successRatio * 100f).ToString() + "%";

        RefreshFacebook();
    }

    /// <summary>
    /// One-shot handler: unsubscribes itself, then shows the achievements UI only on a successful
    /// outcome.
    /// </summary>
    private void OnAuthenticationOutcome(bool isSuccessful)
    {
        AchievementManager.Instance.onAuthenticationOutcomeEvent -= OnAuthenticationOutcome;
        if(isSuccessful)
        {
            Social.ShowAchievementsUI();
        }
    }

    public void OnShowAchievementsButtonClicked()
    {
        if(Social.localUser.authenticated)
        {
            Social.ShowAchievementsUI();
        }

        //--------------------------------------
        // Authenticate if necessary
        //--------------------------------------
        AchievementManager.Instance.onAuthenticationOutcomeEvent -= OnAuthenticationOutcome;
        AchievementManager.Instance.onAuthenticationOutcomeEvent += OnAuthenticationOutcome;
        AchievementManager.Instance.Authenticate();
    }

    private void UpdateLabeledBar(int current, int max, Text label, Image bar)
    {
        // E.g. 3 of 12 writes "3/12" and sets fill to 0.25.
        label.text = current + "/" + max;
        bar.fillAmount = ((float)current / (float)max);
    }

    private void UpdateGangByDistrictInfo()
    {
        int nbCaptured = 0;
        int nbTotal = 0;

        GameManager.Instance.GetGangsInfo(out nbCaptured, out nbTotal);

        UpdateLabeledBar(nbCaptured, nbTotal, m_gangsCapturedTx, m_gangsCapturedBar);
    }

    private string GetFavoriteVehicle()
    {
        // Counts each non-empty patrol id in the recent-play list, then picks the id with the
        // highest count.
        System.Collections.Generic.List<string> lastPlayedPatrols = PlayerStatsManager.Instance.LastPlayedPatrols;
        System.Collections.Hashtable patrolMostOftenUsed = new System.Collections.Hashtable();

		// Add each occurences
		for(int i=0; i < lastPlayedPatrols.Count; ++i)
		{
			if(String.IsNullOrEmpty(lastPlayedPatrols[i]))
			{
				continue;
			}

			if(patrolMostOftenUsed.ContainsKey(lastPlayedPatrols[i]))
			{
				int value = (int)patrolMostOftenUsed[lastPlayedPatrols[i]];
				++value;
				patrolMostOftenUsed[lastPlayedPatrols[i]] = value;
			}
			else
			{
				patrolMostOftenUsed.Add(lastPlayedPatrols[i], 1);
			}
		}

        // Get the max
        int max = -1;
        string favoriteVehicle = "---";
        foreach (string key in patrolMostOftenUsed.Keys)
        {
            if ((int)patrolMostOftenUsed[key] > max)
            {
                max = (int)patrolMostOftenUsed[key];
                favoriteVehicle = key;
            }
        }

		return favoriteVehicle;
	}

    public override void OnExit()
    {
        FacebookManager.InstanceDirect.OnFBLoginSuccessful -= RefreshFacebook;

        // Hides the page's first child rather than the page object itself.
        transform.GetChild(0).gameObject.SetActive(false);
    }

    public void OnBackButtonClicked()
    {
        // Unstacks from the main menu before running the exit steps.
        MainMenuManager.Instance.UnstackPage();
        OnExit();
    }

    private void OnDestroy()
    {
        FacebookManager.InstanceDirect.OnFBLoginSuccessful -= RefreshFacebook;
    }
}
