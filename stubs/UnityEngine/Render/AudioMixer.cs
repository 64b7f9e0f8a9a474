// Stand-in for UnityEngine.Audio.AudioMixer, AudioMixerGroup and AudioMixerSnapshot (Unity engine): state only.
// A mixer keeps the exposed parameter values set on it (GetFloat reads them back), its groups and snapshots
// (made on demand by name) and the snapshot last transitioned to.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		private readonly Dictionary<string, float> m_parameters = new Dictionary<string, float>();

		private readonly List<AudioMixerGroup> m_groups = new List<AudioMixerGroup>();

		private readonly List<AudioMixerSnapshot> m_snapshots = new List<AudioMixerSnapshot>();

		private AudioMixerSnapshot m_currentSnapshot;

		private AudioMixerGroup m_outputAudioMixerGroup;

		public AudioMixer()
		{
		}

		public AudioMixerGroup outputAudioMixerGroup
		{
			get { return m_outputAudioMixerGroup; }
			set { m_outputAudioMixerGroup = value; }
		}

		// The snapshot last transitioned to (null before any).
		internal AudioMixerSnapshot currentSnapshot
		{
			get { return m_currentSnapshot; }
		}

		public bool SetFloat(string name, float value)
		{
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}
			m_parameters[name] = value;
			return true;
		}

		/// <summary>False (and 0) for a parameter never set on this mixer.</summary>
		public bool GetFloat(string name, out float value)
		{
			if (name != null && m_parameters.TryGetValue(name, out value))
			{
				return true;
			}
			value = 0f;
			return false;
		}

		public AudioMixerSnapshot FindSnapshot(string name)
		{
			foreach (AudioMixerSnapshot s in m_snapshots)
			{
				if (s.name == name)
				{
					return s;
				}
			}
			AudioMixerSnapshot snapshot = new AudioMixerSnapshot();
			snapshot.name = name ?? "";
			snapshot.m_audioMixer = this;
			m_snapshots.Add(snapshot);
			return snapshot;
		}

		/// <summary>The groups whose path contains the sub path ("" or null: all; the Master group is made on demand).</summary>
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			if (m_groups.Count == 0)
			{
				AudioMixerGroup master = new AudioMixerGroup();
				master.name = "Master";
				master.m_audioMixer = this;
				m_groups.Add(master);
			}
			List<AudioMixerGroup> found = new List<AudioMixerGroup>();
			foreach (AudioMixerGroup g in m_groups)
			{
				if (string.IsNullOrEmpty(subPath) || g.name.IndexOf(subPath, System.StringComparison.OrdinalIgnoreCase) >= 0)
				{
					found.Add(g);
				}
			}
			return found.ToArray();
		}

		/// <summary>State only: the snapshot of greatest weight becomes the current one at once.</summary>
		public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
		{
			if (snapshots == null || snapshots.Length == 0)
			{
				return;
			}
			int best = 0;
			for (int i = 1; i < snapshots.Length; i++)
			{
				if (weights != null && i < weights.Length && weights[i] > (best < weights.Length ? weights[best] : 0f))
				{
					best = i;
				}
			}
			m_currentSnapshot = snapshots[best];
		}

		internal void SetCurrentSnapshot(AudioMixerSnapshot snapshot)
		{
			m_currentSnapshot = snapshot;
		}
	}

	public class AudioMixerGroup : Object
	{
		internal AudioMixer m_audioMixer;

		public AudioMixerGroup()
		{
		}

		public AudioMixer audioMixer
		{
			get { return m_audioMixer; }
		}
	}

	public class AudioMixerSnapshot : Object
	{
		internal AudioMixer m_audioMixer;

		public AudioMixerSnapshot()
		{
		}

		public AudioMixer audioMixer
		{
			get { return m_audioMixer; }
		}

		/// <summary>State only: the mixer's current snapshot becomes this one at once.</summary>
		public void TransitionTo(float timeToReach)
		{
			if (m_audioMixer != null)
			{
				m_audioMixer.SetCurrentSnapshot(this);
			}
		}
	}
}
