// Stand-in for Facebook.Unity.FB (Facebook SDK for Unity): no network. Init succeeds at once; the player is
// never logged in unless a test's own call (FacebookStandIn.AllowLogin) let the login through; Graph calls
// answer with no data ("not logged in") when logged out, else with what a test set. Callbacks are called
// at once, inside the call.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET,
		POST
	}

	public static class FB
	{
		private static bool s_isInitialized;
		private static bool s_isLoggedIn;

		public static bool IsInitialized
		{
			get { return s_isInitialized; }
		}

		public static bool IsLoggedIn
		{
			get { return s_isLoggedIn; }
		}

		public static string AppId
		{
			get { return FacebookStandIn.AppId; }
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			s_isInitialized = true;
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		public static void ActivateApp()
		{
			FacebookStandIn.Record("ActivateApp", null, null);
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn(permissions, callback);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn(permissions, callback);
		}

		public static void LogOut()
		{
			s_isLoggedIn = false;
			AccessToken.CurrentAccessToken = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			FacebookStandIn.Record(query, method, formData);
			GraphResult result;
			if (!s_isLoggedIn)
			{
				result = new GraphResult(null, "not logged in (Facebook is not available in this port)");
			}
			else
			{
				result = new GraphResult(FacebookStandIn.GraphAnswer(query), null);
			}
			if (callback != null)
			{
				callback(result);
			}
		}

		private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			LoginResult result;
			if (FacebookStandIn.LoginAllowed)
			{
				s_isLoggedIn = true;
				AccessToken.CurrentAccessToken = new AccessToken(FacebookStandIn.UserId, FacebookStandIn.Permissions);
				result = new LoginResult(AccessToken.CurrentAccessToken, null);
			}
			else
			{
				result = new LoginResult(null, "login refused: Facebook is not available in this port");
			}
			if (callback != null)
			{
				callback(result);
			}
		}
	}
}
