// Stand-in for DarkTonic.MasterAudio.MasterAudio (Dark Tonic's Master Audio plug-in): state only, no sound is
// made. Every call is recorded so a test can see what the game played, stopped and pitched.
using System;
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
		private static readonly List<string> s_soundsStopped = new List<string>();
		private static readonly List<string> s_playlistsStopped = new List<string>();
		private static readonly Dictionary<string, float> s_busPitches = new Dictionary<string, float>();
		private static readonly Dictionary<string, float> s_variationPitches = new Dictionary<string, float>();

		// The bus names as Master Audio lists them: two built-in entries, then the mixer buses.
		private List<string> m_busNames = new List<string> { "[None]", "[Type In]" };

		// The sound group names played, oldest first (stand-in record, read by tests).
		public static ReadOnlyCollection<string> SoundsPlayed
		{
			get { return s_soundsPlayed.AsReadOnly(); }
		}

		// The sound group names passed to StopAllOfSound, oldest first (stand-in record).
		public static ReadOnlyCollection<string> SoundsStopped
		{
			get { return s_soundsStopped.AsReadOnly(); }
		}

		// The playlist controller names passed to StopPlaylist, oldest first (stand-in record).
		public static ReadOnlyCollection<string> PlaylistsStopped
		{
			get { return s_playlistsStopped.AsReadOnly(); }
		}

		// The last pitch set per bus by ChangeBusPitch (stand-in record).
		public static IReadOnlyDictionary<string, float> BusPitches
		{
			get { return s_busPitches; }
		}

		// The last pitch set per sound group by ChangeVariationPitch (stand-in record).
		public static IReadOnlyDictionary<string, float> VariationPitches
		{
			get { return s_variationPitches; }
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
			s_soundsStopped.Add(sType);
			Trim(s_soundsStopped);
		}

		public static void StopPlaylist(string playlistControllerName)
		{
			s_playlistsStopped.Add(playlistControllerName);
			Trim(s_playlistsStopped);
		}

		public static void ChangeBusPitch(string busName, float pitch)
		{
			if (busName != null)
			{
				s_busPitches[busName] = pitch;
			}
		}

		public static void ChangeVariationPitch(string sType, bool changeAllVariations, string variationName, float pitch)
		{
			if (sType != null)
			{
				s_variationPitches[sType] = pitch;
			}
		}

		// Empties the records above (for tests).
		public static void ClearRecords()
		{
			s_soundsPlayed.Clear();
			s_soundsStopped.Clear();
			s_playlistsStopped.Clear();
			s_busPitches.Clear();
			s_variationPitches.Clear();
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
