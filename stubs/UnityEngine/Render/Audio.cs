// Stand-in for UnityEngine.AudioClip, AudioSource and AudioListener (Unity engine): state only, no sound is
// made. A source plays from Play until its clip's length has elapsed (unscaled time, as audio ignores timeScale;
// a looping source keeps playing); a blank clip has length 0 and so ends on the next frame. playOnAwake plays the
// clip whenever the source is enabled on an active object.
using UnityEngine.Audio;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private int m_samples;

		private int m_channels = 1;

		private int m_frequency = 44100;

		public AudioClip()
		{
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_samples = Mathf.Max(0, lengthSamples);
			clip.m_channels = Mathf.Max(1, channels);
			clip.m_frequency = Mathf.Max(1, frequency);
			return clip;
		}

		/// <summary>Seconds: samples / frequency (0 for a blank placeholder).</summary>
		public float length
		{
			get { return m_frequency > 0 ? (float)m_samples / m_frequency : 0f; }
		}

		public int samples
		{
			get { return m_samples; }
		}

		public int channels
		{
			get { return m_channels; }
		}

		public int frequency
		{
			get { return m_frequency; }
		}
	}

	public sealed class AudioSource : Behaviour
	{
		private AudioClip m_clip;

		private float m_volume = 1f;

		private float m_pitch = 1f;

		private bool m_loop;

		private bool m_mute;

		private bool m_playOnAwake = true;

		private AudioMixerGroup m_outputAudioMixerGroup;

		private bool m_playing;

		private bool m_paused;

		private float m_time;

		// One-shots keep the source busy (isPlaying) until the longest of them has elapsed.
		private float m_oneShotRemaining;

		private int m_startFrame = -1;

		public AudioClip clip
		{
			get { return m_clip; }
			set { m_clip = value; }
		}

		public float volume
		{
			get { return m_volume; }
			set { m_volume = Mathf.Clamp01(value); }
		}

		public float pitch
		{
			get { return m_pitch; }
			set { m_pitch = value; }
		}

		public bool loop
		{
			get { return m_loop; }
			set { m_loop = value; }
		}

		public bool mute
		{
			get { return m_mute; }
			set { m_mute = value; }
		}

		public bool playOnAwake
		{
			get { return m_playOnAwake; }
			set { m_playOnAwake = value; }
		}

		public AudioMixerGroup outputAudioMixerGroup
		{
			get { return m_outputAudioMixerGroup; }
			set { m_outputAudioMixerGroup = value; }
		}

		public bool isPlaying
		{
			get { return (m_playing && !m_paused) || m_oneShotRemaining > 0f; }
		}

		/// <summary>Playback position in seconds within the clip.</summary>
		public float time
		{
			get { return m_time; }
			set { m_time = Mathf.Max(0f, value); }
		}

		public void Play()
		{
			if (m_clip == null)
			{
				return;
			}
			if (!m_paused)
			{
				m_time = 0f;
			}
			m_playing = true;
			m_paused = false;
			m_startFrame = Time.frameCount;
		}

		public void Stop()
		{
			m_playing = false;
			m_paused = false;
			m_time = 0f;
			m_oneShotRemaining = 0f;
		}

		public void Pause()
		{
			if (m_playing)
			{
				m_paused = true;
			}
		}

		public void UnPause()
		{
			m_paused = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null)
			{
				return;
			}
			m_oneShotRemaining = Mathf.Max(m_oneShotRemaining, clip.length / Mathf.Max(0.01f, Mathf.Abs(m_pitch)));
			if (m_oneShotRemaining <= 0f)
			{
				m_oneShotRemaining = 1e-6f;
			}
			m_startFrame = Time.frameCount;
		}

		private void OnEnable()
		{
			if (m_playOnAwake && m_clip != null && !m_playing)
			{
				Play();
			}
		}

		private void OnDisable()
		{
			Stop();
		}

		private void Update()
		{
			if (m_startFrame == Time.frameCount || AudioListener.pause)
			{
				return;
			}
			float dt = Time.unscaledDeltaTime;
			if (m_oneShotRemaining > 0f)
			{
				m_oneShotRemaining = Mathf.Max(0f, m_oneShotRemaining - dt);
			}
			if (!m_playing || m_paused)
			{
				return;
			}
			float length = m_clip != null ? m_clip.length : 0f;
			m_time += dt * Mathf.Abs(m_pitch);
			if (m_time >= length)
			{
				if (m_loop)
				{
					m_time = length > 0f ? m_time % length : 0f;
				}
				else
				{
					m_playing = false;
					m_time = 0f;
				}
			}
		}
	}

	public sealed class AudioListener : Behaviour
	{
		private static float s_volume = 1f;

		public static float volume
		{
			get { return s_volume; }
			set { s_volume = Mathf.Clamp01(value); }
		}

		public static bool pause { get; set; }
	}
}
