// Test hook of the Facebook SDK stand-in (not part of the Facebook SDK): only tests call it. It lets a test
// allow the login, give the answers of Graph queries, and read the calls the game made. The game and the
// host never call it, so the game always runs logged out.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Facebook.Unity
{
	public static class FacebookStandIn
	{
		// One FB call the game made: API(Query, Method, FormData), or ActivateApp (Query "ActivateApp").
		public class Call
		{
			public string Query;
			public HttpMethod? Method;
			public Dictionary<string, string> FormData;
		}

		public const string AppId = "000000000000000";

		private static bool s_loginAllowed;
		private static string s_userId;
		private static string s_userName;
		private static List<string> s_permissions = new List<string>();
		private static readonly Dictionary<string, IDictionary<string, object>> s_graphResults = new Dictionary<string, IDictionary<string, object>>();
		private static readonly List<Call> s_calls = new List<Call>();

		// Tests only: from now on a login succeeds, as this user with these permissions.
		public static void AllowLogin(string userId, string name, params string[] permissions)
		{
			s_loginAllowed = true;
			s_userId = userId;
			s_userName = name;
			s_permissions = (permissions != null) ? permissions.ToList() : new List<string>();
		}

		// Tests only: the Graph query (exactly as the game writes it) answers with this result once logged in.
		// Queries with no result set answer: "/me..." with the allowed user's id and name, others empty.
		public static void SetGraphResult(string query, IDictionary<string, object> result)
		{
			s_graphResults[query] = result;
		}

		// Tests only: back to the start state (logged out, login refused, no results, no calls).
		public static void Reset()
		{
			FB.LogOut();
			s_loginAllowed = false;
			s_userId = null;
			s_userName = null;
			s_permissions = new List<string>();
			s_graphResults.Clear();
			s_calls.Clear();
		}

		// The FB calls the game made, oldest first.
		public static ReadOnlyCollection<Call> Calls
		{
			get { return s_calls.AsReadOnly(); }
		}

		internal static bool LoginAllowed
		{
			get { return s_loginAllowed; }
		}

		internal static string UserId
		{
			get { return s_userId; }
		}

		internal static IEnumerable<string> Permissions
		{
			get { return s_permissions; }
		}

		internal static void Record(string query, HttpMethod? method, IDictionary<string, string> formData)
		{
			s_calls.Add(new Call
			{
				Query = query,
				Method = method,
				FormData = (formData != null) ? new Dictionary<string, string>(formData) : null
			});
		}

		internal static IDictionary<string, object> GraphAnswer(string query)
		{
			IDictionary<string, object> result;
			if (query != null && s_graphResults.TryGetValue(query, out result))
			{
				return result;
			}
			Dictionary<string, object> answer = new Dictionary<string, object>();
			if (query != null && query.StartsWith("/me", System.StringComparison.Ordinal) && !query.StartsWith("/me/", System.StringComparison.Ordinal))
			{
				answer["id"] = s_userId;
				answer["name"] = s_userName;
			}
			return answer;
		}
	}
}
