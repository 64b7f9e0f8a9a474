/*
 * Settings menu page that syncs the music and sound toggles with the audio manager and wires the
 * social connect buttons. It saves only when a toggle actually changed something. Toggle handlers
 * set a dirty flag that OnExit checks, so one save covers any number of toggles during a visit.
 * The platform login button's label is refreshed on entry, after authentication completes, and on
 * sign-out.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsPage : AbstractMenuPage
{
	[SerializeField] Toggle m_musicToggle = null;
	[SerializeField] Toggle m_sFXToggle = null;
	[SerializeField] Button m_facebookButton = null;
	[SerializeField] MenuTransitionerContainer m_leaderboardsTransitionerContainer = null;
	[SerializeField] CreditsPage m_creditPage = null;

	Button m_socialPlatformLoginButton;
	Text m_socialPlatformTx;

	bool m_changed = false;

	void Start()
	{
		m_musicToggle.isOn = AudioManager.Instance.GetMusicMuteStatus();
		m_sFXToggle.isOn = AudioManager.Instance.GetSFXMuteStatus();
		InitFacebookConnectButton();
		InitSocialPlatformLoginButton();
		// Cleared after the toggles are set, so the page starts with no pending save.
		m_changed = false;
		m_creditPage.Init();
	}

	public void ToggleMusic()
	{
		AudioManager.Instance.ToggleMusic();
		ChangeWasMade();
	}

	public void ToggleSFX()
	{
		AudioManager.Instance.ToggleSFX();
		ChangeWasMade();
	}

	public void OpenTOS()
	{
		Application.OpenURL("http://www.studio-terms.example/tou/");
	}

	void ChangeWasMade()
	{
		m_changed = true;
	}

	void ResetChangeFlag()
	{
		m_changed = false;
	}

	public void TryToSaveIfChanged()
	{
		if (m_changed)
		{
			PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();
			ResetChangeFlag();
		}
	}

	void InitFacebookConnectButton()
	{
		m_facebookButton.onClick.AddListener(() => PersistentSingletonComponent<FacebookManager>.InstanceDirect.OnFacebookButtonClicked());
	}

	void RefreshSocialPlatformLoginButton(bool isAuthenticated)
	{
		m_socialPlatformTx.text = isAuthenticated ? I2.Loc.ScriptLocalization.Get("socialPlatformDisconnectKey") : I2.Loc.ScriptLocalization.Get("socialPlatformConnectKey");
	}

	/// <summary>
	/// Unsubscribes itself so it runs once per attempt. It reads the live authentication state
	/// rather than isSuccessful.
	/// </summary>
	void OnAuthenticationOutcome(bool isSuccessful)
	{
		AchievementManager.Instance.onAuthenticationOutcomeEvent -= OnAuthenticationOutcome;

		RefreshSocialPlatformLoginButton(Social.localUser.authenticated);
	}

	void InitSocialPlatformLoginButton()
	{
		// The button is found by name under the page's first child and switched on at startup.
		GameObject goButton = transform.GetChild(0).FindChild("Android_PlayStoreLoginButton").gameObject;
		goButton.SetActive(true);
		m_socialPlatformLoginButton = goButton.GetComponent<Button>();
		m_socialPlatformTx = goButton.transform.FindChild("Label").GetComponent<Text>();

		m_socialPlatformLoginButton.onClick.AddListener(() => 
		{
			if (!Social.localUser.authenticated)
			{
				// Removing before adding keeps repeated taps from stacking several handlers.
				AchievementManager.Instance.onAuthenticationOutcomeEvent -= OnAuthenticationOutcome;
				AchievementManager.Instance.onAuthenticationOutcomeEvent += OnAuthenticationOutcome;
				AchievementManager.Instance.Authenticate();
			}
			else
			{
				GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
				// The label is set straight to the disconnected text instead of waiting for an
				// outcome event.
				RefreshSocialPlatformLoginButton(false);
			}
		});
	}

	public override void OnEnter()
	{
		RefreshSocialPlatformLoginButton(Social.localUser.authenticated);

		base.OnEnter();
		
		MainMenuManager.Instance.StackPage(this);
	}
	
	/// <summary>
	/// Hides the page's first child instead of calling the base OnExit.
	/// </summary>
	public override void OnExit()
	{
		TryToSaveIfChanged();
		transform.GetChild(0).gameObject.SetActive(false);
	}

	public void OnBackButtonClicked()
	{
		// Unstacks before OnExit, so the save and hide happen after the menu stack has moved on.
		MainMenuManager.Instance.UnstackPage();
		OnExit();
	}
}
