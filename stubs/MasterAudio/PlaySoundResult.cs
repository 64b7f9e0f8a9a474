// Stand-in for DarkTonic.MasterAudio.PlaySoundResult (Master Audio plug-in): the answer of a play call.
namespace DarkTonic.MasterAudio
{
	public class PlaySoundResult
	{
		private readonly bool m_soundPlayed;

		public PlaySoundResult(bool soundPlayed)
		{
			m_soundPlayed = soundPlayed;
		}

		public bool SoundPlayed
		{
			get { return m_soundPlayed; }
		}
	}
}
