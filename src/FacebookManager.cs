/*
 * Wraps the Facebook SDK for initialisation, read-permission login, logout, a publish_actions
 * request and fetching the user's id and name. Login paths end in a Graph /me request whose
 * callback stores the name and then raises OnFBLoginSuccessful. Publish requests report through
 * FBNotifyCanPublishActionsEvent. OnFacebookButtonClicked drives the UI toggle and shows a popup
 * once login or logout completes. OnHideUnity pauses the game while the SDK covers it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Facebook.Unity;

using UnityEngine.UI;

public class FacebookManager : PersistentSingletonComponent<FacebookManager>
{	
	// delegates
	public delegate void FBLoginCompleted();
	public delegate void FBNotifyCanPublishActions( bool canPublish );
	
	// Events
	public event FBLoginCompleted OnFBLoginSuccessful;
	public event FBNotifyCanPublishActions FBNotifyCanPublishActionsEvent;
	
	// User data
	private string 	m_userId;
	private string 	m_userName;
	
	/// <summary>
	/// Set only when this class paused the game, so a game the player had already paused stays
	/// paused when the SDK view closes.
	/// </summary>
	private bool	m_mustUnpause;
	
	public bool CanPublishActions
	{
		get
		{
			foreach( string permission in AccessToken.CurrentAccessToken.Permissions )
			{
				if( permission == "publish_actions" )
				{
					return true;
				}
			}
			return false;
		}
	}
	
	public string GetUserId()
	{
		return m_userId;
	}
	
	public string GetUserName()
	{
		return m_userName;
	}

	private void RequestNameCallback(IGraphResult result)
	{
		if ( result.Error != null )
		{
			// Leave the name unset; it is requested again on the next login or init
			return;
		}
		// The id from login is kept. The id field fills it only while it is still unset, as when
		// init finds an existing session.
		if( m_userId == null && result.ResultDictionary.ContainsKey("id") )
		{
			m_userId = (string)result.ResultDictionary["id"];
		}
		// The success event fires only once a name arrives, so listeners can read GetUserName
		// straight away.
		if( result.ResultDictionary.ContainsKey("name") )
		{
			m_userName = (string)result.ResultDictionary["name"];
			if( OnFBLoginSuccessful != null )
				OnFBLoginSuccessful();
		}
	}

	// Called when an user get logged in successfully
	protected void OnLoggedIn( string userId )
	{
		m_userId = userId;

		// Only the name is requested here because the id already came with the login token.
		FB.API("/me?fields=name", HttpMethod.GET, RequestNameCallback );
	}

	protected void LoginCallback(ILoginResult result)
	{
	   if (FB.IsLoggedIn)
	   {
			OnLoggedIn( result.AccessToken.UserId );
		}
	}
	
	
	public bool IsFBLoggedIn()
	{
	      return FB.IsLoggedIn;
	}
	
	
	/// <summary>
	/// Skips the request when both id and name are already known.
	/// </summary>
	private void RetrieveNameIfLoggedIn()
	{
		if( !FB.IsLoggedIn )
		{
			return;
		}
		if( m_userId == null || m_userName == null )
		{
			FB.API("/me?fields=id,name", HttpMethod.GET, RequestNameCallback );
		}
	}

	public void FBLogIn()
	{
		if (FB.IsLoggedIn)
		{
			RetrieveNameIfLoggedIn();
			return;
		}

	    FB.LogInWithReadPermissions(new List<string>() {"public_profile", "user_friends"}, LoginCallback);
	}
	
	public void FBLogOut()
	{
		if( !FB.IsLoggedIn )
		{
			return;
		}

		FB.LogOut();
		// Clearing both lets the next login or init fetch them again, and makes GetUserName return
		// null for callers such as the title popup.
		m_userId = null;
		m_userName = null;

		return;
	}

	private void OnInitComplete()
	{
		if (FB.IsInitialized)
		{
		    FB.ActivateApp();
			RetrieveNameIfLoggedIn();
		}
		else
		{
		   return;
		}
	}

	private void OnHideUnity(bool isGameShown)
	{
		if ( ! isGameShown )
		{
			// Pause the game - we will need to hide
			if( !MonoSingleton<PauseManager>.Instance.IsPaused )
			{
				MonoSingleton<PauseManager>.Instance.SetPauseStatus( true );
				m_mustUnpause = true;
			}
		}
		else if( m_mustUnpause )
		{
			// Resume the game - we're getting focus again
			m_mustUnpause = false;
			MonoSingleton<PauseManager>.Instance.SetPauseStatus( false );
		}
	}
	
	public void FBInit()
	{
		if (!FB.IsInitialized)
		{
		    FB.Init(OnInitComplete, OnHideUnity );
		}
		else
		{
		    FB.ActivateApp();
			RetrieveNameIfLoggedIn();
		}
	}

	public void LoginForPublishActions()
	{
		if ( CanPublishActions )
		{
			// We can post - be done
			if( FBNotifyCanPublishActionsEvent != null )
			{
				FBNotifyCanPublishActionsEvent( true );
			}
			return;
		}

		// Request access to be able to post to Facebook (open a new window asking)
		FB.LogInWithPublishPermissions(new List<string>() {"publish_actions"}, LoginForPublishActionsCallback);
	}

	protected void LoginForPublishActionsCallback(ILoginResult result)
	{
		if (result.AccessToken == null)
		{
			// The user cancelled or there was an error - cancel the update process and notify it
			if( FBNotifyCanPublishActionsEvent != null )
			{
				FBNotifyCanPublishActionsEvent( false );
			}
		} 
		else 
		{
			// User approved publish_actions permission
			// We need to notify a successful request 
			if( FBNotifyCanPublishActionsEvent != null )
			{
				// Reports whether the returned token now holds publish_actions, instead of
				// assuming it does.
				FBNotifyCanPublishActionsEvent( CanPublishActions );
			}
		}
	}

	private void OnFacebookLoginSuccessful()
	{
		// Unsubscribes itself, so the popup and the leaderboard report happen once per button
		// click.
		OnFBLoginSuccessful -= OnFacebookLoginSuccessful;
		MonoSingleton<StoreManager>.Instance.ShowGenericOkPopup( "FacebookLoggedInTitleKey", "FacebookLoggedInDescriptionKey" );
		MonoSingleton<GameManager>.Instance.ReportLeaderboardScore();
	}

	private IEnumerator OnFacebookLoggingOut()
	{
		while( IsFBLoggedIn() )
		{
			// Polls every 0.1 s until the SDK reports logged out, then shows the popup.
			yield return new WaitForSeconds( 0.1f );
		}
		MonoSingleton<StoreManager>.Instance.ShowGenericOkPopup("FacebookLoggedOutTitleKey", "FacebookLoggedOutDescriptionKey" );
	}

	public void OnFacebookButtonClicked()
	{
		if( IsFBLoggedIn() )
		{
			FBLogOut();
			StartCoroutine( OnFacebookLoggingOut() );
		}
		else
		{
			// Removing the handler first stops repeated clicks from attaching it twice.
			OnFBLoginSuccessful -= OnFacebookLoginSuccessful;
			OnFBLoginSuccessful += OnFacebookLoginSuccessful;
			FBLogIn();
		}
	}
}
