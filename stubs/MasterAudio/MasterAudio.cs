// Stand-in for DarkTonic.MasterAudio.MasterAudio (Dark Tonic's Master Audio plug-in): state only, no sound is
// made. The sounds played are recorded so a test can see what the game played.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class MasterAudio : MonoBehaviour
	{
		// The number of played sounds kept in SoundsPlayed (the oldest are dropped first).
		public const int MaxRecordedSounds = 256;

		private static MasterAudio s_instance;
		private static readonly List<string> s_soundsPlayed = new List<string>();

		// The bus names as Master Audio lists them: two built-in entries, then the mixer buses.
		private List<string> m_busNames = new List<string> { "[None]", "[Type In]" };

		// The sound group names played, oldest first (stand-in record, read by tests).
		public static ReadOnlyCollection<string> SoundsPlayed
		{
			get { return s_soundsPlayed.AsReadOnly(); }
		}

		// The live Master Audio object; one is made (kept across scene loads) when the scene has none.
		public static MasterAudio Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = FindObjectOfType<MasterAudio>();
					if (s_instance == null)
					{
						GameObject go = new GameObject("MasterAudio");
						DontDestroyOnLoad(go);
						s_instance = go.AddComponent<MasterAudio>();
					}
				}
				return s_instance;
			}
		}

		public List<string> BusNames
		{
			get { return m_busNames; }
		}

		private void Awake()
		{
			if (s_instance == null)
			{
				s_instance = this;
			}
		}

		private void OnDestroy()
		{
			if (s_instance == this)
			{
				s_instance = null;
			}
		}

		public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null)
		{
			Record(sType);
			return new PlaySoundResult(true);
		}

		public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null)
		{
			Record(sType);
			return true;
		}

		public static bool PlaySound3DAndForget(string sType, float volumePercentage = 1f, float? pitch = null)
		{
			Record(sType);
			return true;
		}

		public static PlaySoundResult PlaySound3DFollowTransform(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null)
		{
			Record(sType);
			return new PlaySoundResult(true);
		}

		public static void StopAllOfSound(string sType)
		{
		}

		public static void StopPlaylist(string playlistControllerName)
		{
		}

		public static void ChangeBusPitch(string busName, float pitch)
		{
		}

		public static void ChangeVariationPitch(string sType, bool changeAllVariations, string variationName, float pitch)
		{
		}

		private static void Record(string sType)
		{
			s_soundsPlayed.Add(sType);
			Trim(s_soundsPlayed);
		}

		private static void Trim(List<string> list)
		{
			if (list.Count > MaxRecordedSounds)
			{
				list.RemoveRange(0, list.Count - MaxRecordedSounds);
			}
		}
	}
}
