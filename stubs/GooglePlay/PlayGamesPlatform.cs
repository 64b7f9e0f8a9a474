// Stand-in for GooglePlayGames.PlayGamesPlatform (Google Play Games plug-in): no Play Games service here; the
// player is never signed in, so SignOut does nothing.
namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static readonly PlayGamesPlatform s_instance = new PlayGamesPlatform();

		public static PlayGamesPlatform Instance
		{
			get { return s_instance; }
		}

		public void SignOut()
		{
		}
	}
}
