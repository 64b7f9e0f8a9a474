// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (Unity engine): the social platform API
// (only the members the game uses). The plain platform (SocialPlatforms.Local) has no service behind it: its
// user is not authenticated and Authenticate answers false, unless a test has set grantAuthentication;
// ShowAchievementsUI is counted. Social.Active may be replaced (GooglePlayGames does).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		private static ISocialPlatform s_active;

		public static ISocialPlatform Active
		{
			get
			{
				if (s_active == null)
				{
					s_active = new Local();
				}
				return s_active;
			}
			set { s_active = value; }
		}

		public static ILocalUser localUser
		{
			get { return Active.localUser; }
		}

		public static void ShowAchievementsUI()
		{
			Active.ShowAchievementsUI();
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Active.ReportProgress(achievementID, progress, callback);
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }

		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }

		void ShowAchievementsUI();

		void ReportProgress(string achievementID, double progress, Action<bool> callback);
	}

	/// <summary>The plain platform: no service, so nothing authenticates unless a test grants it.</summary>
	public class Local : ISocialPlatform
	{
		private sealed class LocalUser : ILocalUser
		{
			private readonly Local m_platform;

			internal bool m_authenticated;

			internal LocalUser(Local platform)
			{
				m_platform = platform;
			}

			public bool authenticated
			{
				get { return m_authenticated; }
			}

			public void Authenticate(Action<bool> callback)
			{
				m_authenticated = m_platform.grantAuthentication;
				if (callback != null)
				{
					callback(m_authenticated);
				}
			}
		}

		private readonly LocalUser m_localUser;

		public Local()
		{
			m_localUser = new LocalUser(this);
		}

		/// <summary>Stand-in control for tests: when true, the user's next Authenticate succeeds.</summary>
		public bool grantAuthentication { get; set; }

		/// <summary>Stand-in record: how many times the achievements UI was asked for.</summary>
		public int achievementsUIShown { get; private set; }

		public ILocalUser localUser
		{
			get { return m_localUser; }
		}

		public void ShowAchievementsUI()
		{
			achievementsUIShown++;
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			bool ok = m_localUser.m_authenticated && !string.IsNullOrEmpty(achievementID);
			if (callback != null)
			{
				callback(ok);
			}
		}
	}
}
