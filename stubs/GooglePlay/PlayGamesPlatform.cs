// Stand-in for GooglePlayGames.PlayGamesPlatform (Google Play Games plug-in): no Play Games service here; the
// player is never signed in, so SignOut only records that it was asked.
namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static readonly PlayGamesPlatform s_instance = new PlayGamesPlatform();

		private int m_signOutCount;

		public static PlayGamesPlatform Instance
		{
			get { return s_instance; }
		}

		// How many times SignOut was called (stand-in record, for tests).
		public int SignOutCount
		{
			get { return m_signOutCount; }
		}

		public void SignOut()
		{
			m_signOutCount++;
		}
	}
}
