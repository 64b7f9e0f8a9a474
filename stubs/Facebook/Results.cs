// Stand-in for the Facebook SDK for Unity result types (Facebook.Unity.IResult, IGraphResult,
// ILoginResult and AccessToken): plain data holders filled by the FB stand-in.
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }

		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface IGraphResult : IResult
	{
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public class AccessToken
	{
		private readonly string m_userId;
		private readonly List<string> m_permissions;

		public AccessToken(string userId, IEnumerable<string> permissions)
		{
			m_userId = userId;
			m_permissions = (permissions != null) ? permissions.ToList() : new List<string>();
		}

		// The token of the logged-in player; null when logged out.
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string UserId
		{
			get { return m_userId; }
		}

		public IEnumerable<string> Permissions
		{
			get { return m_permissions; }
		}
	}

	internal class GraphResult : IGraphResult
	{
		private readonly IDictionary<string, object> m_result;
		private readonly string m_error;

		public GraphResult(IDictionary<string, object> result, string error)
		{
			m_result = result ?? new Dictionary<string, object>();
			m_error = error;
		}

		public string Error
		{
			get { return m_error; }
		}

		// Empty (never null) when there is no data.
		public IDictionary<string, object> ResultDictionary
		{
			get { return m_result; }
		}
	}

	internal class LoginResult : ILoginResult
	{
		private readonly AccessToken m_accessToken;
		private readonly string m_error;

		public LoginResult(AccessToken accessToken, string error)
		{
			m_accessToken = accessToken;
			m_error = error;
		}

		public AccessToken AccessToken
		{
			get { return m_accessToken; }
		}

		public string Error
		{
			get { return m_error; }
		}

		public IDictionary<string, object> ResultDictionary
		{
			get
			{
				Dictionary<string, object> result = new Dictionary<string, object>();
				if (m_accessToken != null)
				{
					result["user_id"] = m_accessToken.UserId;
				}
				return result;
			}
		}
	}
}
