// Stand-in for UnityEngine.ParticleSystem (Unity engine): state only, no particles are simulated or drawn.
// Play/Stop/Pause/Clear keep the playing state; playOnAwake starts it when the object becomes active; its time
// follows Time.time and a system that does not loop stops by itself after startDelay + duration + startLifetime.
using System;

namespace UnityEngine
{
	public enum ParticleSystemCurveMode
	{
		Constant = 0,
		Curve = 1,
		TwoCurves = 2,
		TwoConstants = 3
	}

	public enum ParticleSystemStopBehavior
	{
		StopEmittingAndClear = 0,
		StopEmitting = 1
	}

	public class ParticleSystem : Component
	{
		/// <summary>A value or a range of values (constants only in this stand-in).</summary>
		[Serializable]
		public struct MinMaxCurve
		{
			private ParticleSystemCurveMode m_mode;

			private float m_constantMin;

			private float m_constantMax;

			public MinMaxCurve(float constant)
			{
				m_mode = ParticleSystemCurveMode.Constant;
				m_constantMin = constant;
				m_constantMax = constant;
			}

			public MinMaxCurve(float min, float max)
			{
				m_mode = ParticleSystemCurveMode.TwoConstants;
				m_constantMin = min;
				m_constantMax = max;
			}

			public ParticleSystemCurveMode mode
			{
				get { return m_mode; }
				set { m_mode = value; }
			}

			public float constant
			{
				get { return m_constantMax; }
				set
				{
					m_constantMin = value;
					m_constantMax = value;
				}
			}

			public float constantMin
			{
				get { return m_constantMin; }
				set { m_constantMin = value; }
			}

			public float constantMax
			{
				get { return m_constantMax; }
				set { m_constantMax = value; }
			}

			public float Evaluate(float time)
			{
				return m_constantMax;
			}

			public static implicit operator MinMaxCurve(float constant)
			{
				return new MinMaxCurve(constant);
			}
		}

		/// <summary>A colour (constant only in this stand-in).</summary>
		[Serializable]
		public struct MinMaxGradient
		{
			private Color m_color;

			public MinMaxGradient(Color color)
			{
				m_color = color;
			}

			public Color color
			{
				get { return m_color; }
				set { m_color = value; }
			}

			public static implicit operator MinMaxGradient(Color color)
			{
				return new MinMaxGradient(color);
			}
		}

		// The modules are views on their system, as in Unity: setting a property through a copy changes the system.
		public struct MainModule
		{
			private readonly ParticleSystem m_system;

			internal MainModule(ParticleSystem system)
			{
				m_system = system;
			}

			public float duration
			{
				get { return m_system.m_duration; }
				set { m_system.m_duration = Mathf.Max(0.05f, value); }
			}

			public bool loop
			{
				get { return m_system.m_loop; }
				set { m_system.m_loop = value; }
			}

			public bool playOnAwake
			{
				get { return m_system.m_playOnAwake; }
				set { m_system.m_playOnAwake = value; }
			}

			public MinMaxCurve startDelay
			{
				get { return m_system.m_startDelay; }
				set { m_system.m_startDelay = value; }
			}

			public MinMaxCurve startLifetime
			{
				get { return m_system.m_startLifetime; }
				set { m_system.m_startLifetime = value; }
			}

			public MinMaxCurve startSpeed
			{
				get { return m_system.m_startSpeed; }
				set { m_system.m_startSpeed = value; }
			}

			public MinMaxCurve startSize
			{
				get { return m_system.m_startSize; }
				set { m_system.m_startSize = value; }
			}

			public MinMaxGradient startColor
			{
				get { return m_system.m_startColor; }
				set { m_system.m_startColor = value; }
			}

			public float simulationSpeed
			{
				get { return m_system.m_simulationSpeed; }
				set { m_system.m_simulationSpeed = value; }
			}

			public int maxParticles
			{
				get { return m_system.m_maxParticles; }
				set { m_system.m_maxParticles = value; }
			}
		}

		public struct EmissionModule
		{
			private readonly ParticleSystem m_system;

			internal EmissionModule(ParticleSystem system)
			{
				m_system = system;
			}

			public bool enabled
			{
				get { return m_system.m_emissionEnabled; }
				set { m_system.m_emissionEnabled = value; }
			}

			public MinMaxCurve rateOverTime
			{
				get { return m_system.m_rateOverTime; }
				set { m_system.m_rateOverTime = value; }
			}
		}

		private float m_duration = 5f;

		private bool m_loop = true;

		private bool m_playOnAwake = true;

		private MinMaxCurve m_startDelay = new MinMaxCurve(0f);

		private MinMaxCurve m_startLifetime = new MinMaxCurve(5f);

		private MinMaxCurve m_startSpeed = new MinMaxCurve(5f);

		private MinMaxCurve m_startSize = new MinMaxCurve(1f);

		private MinMaxGradient m_startColor = new MinMaxGradient(Color.white);

		private float m_simulationSpeed = 1f;

		private int m_maxParticles = 1000;

		private bool m_emissionEnabled = true;

		private MinMaxCurve m_rateOverTime = new MinMaxCurve(10f);

		private bool m_playing;

		private bool m_paused;

		// Time.time at which playback started (shifted by pauses); the elapsed time is taken on demand.
		private float m_startTime;

		private float m_pausedElapsed;

		private bool m_seenInactive;

		private int m_particleCount;

		public MainModule main
		{
			get { return new MainModule(this); }
		}

		public EmissionModule emission
		{
			get { return new EmissionModule(this); }
		}

		public bool playOnAwake
		{
			get { return m_playOnAwake; }
			set { m_playOnAwake = value; }
		}

		public float duration
		{
			get { return m_duration; }
		}

		public bool loop
		{
			get { return m_loop; }
		}

		public float startLifetime
		{
			get { return m_startLifetime.constantMax; }
		}

		public bool isPlaying
		{
			get
			{
				Refresh();
				return m_playing && !m_paused;
			}
		}

		public bool isPaused
		{
			get
			{
				Refresh();
				return m_paused;
			}
		}

		public bool isStopped
		{
			get
			{
				Refresh();
				return !m_playing;
			}
		}

		/// <summary>Seconds since Play (scaled time times simulationSpeed).</summary>
		public float time
		{
			get
			{
				Refresh();
				return m_playing ? Elapsed() : 0f;
			}
		}

		public int particleCount
		{
			get
			{
				Refresh();
				return m_particleCount;
			}
		}

		private void Awake()
		{
			if (m_playOnAwake)
			{
				StartPlaying();
			}
		}

		private float Elapsed()
		{
			return m_paused ? m_pausedElapsed : (Time.time - m_startTime) * m_simulationSpeed;
		}

		private void StartPlaying()
		{
			m_playing = true;
			m_paused = false;
			m_startTime = Time.time;
		}

		private void EndPlaying()
		{
			m_playing = false;
			m_paused = false;
			m_particleCount = 0;
		}

		// Components other than Behaviours get no per-frame messages, so the state is brought up to date when read:
		// a system on an inactive object is stopped (and plays again on reactivation if playOnAwake), and one that
		// does not loop ends after its delay, duration and particle lifetime.
		private void Refresh()
		{
			GameObject go = gameObject;
			if (go == null)
			{
				return;
			}
			if (!go.activeInHierarchy)
			{
				m_seenInactive = true;
				EndPlaying();
				return;
			}
			if (m_seenInactive)
			{
				m_seenInactive = false;
				if (m_playOnAwake)
				{
					StartPlaying();
				}
			}
			if (m_playing && !m_loop && Elapsed() >= m_startDelay.constantMax + m_duration + m_startLifetime.constantMax)
			{
				EndPlaying();
			}
		}

		private ParticleSystem[] Targets(bool withChildren)
		{
			if (!withChildren)
			{
				return new ParticleSystem[] { this };
			}
			return GetComponentsInChildren<ParticleSystem>(true);
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				ps.Refresh();
				if (!ps.m_playing)
				{
					ps.StartPlaying();
				}
				else if (ps.m_paused)
				{
					ps.m_startTime = Time.time - ps.m_pausedElapsed / Mathf.Max(0.0001f, ps.m_simulationSpeed);
					ps.m_paused = false;
				}
			}
		}

		public void Stop()
		{
			Stop(true, ParticleSystemStopBehavior.StopEmitting);
		}

		public void Stop(bool withChildren)
		{
			Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
		}

		// State only: with no particles simulated, stopping emission also ends playback.
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				ps.Refresh();
				ps.EndPlaying();
			}
		}

		public void Pause()
		{
			Pause(true);
		}

		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				ps.Refresh();
				if (ps.m_playing && !ps.m_paused)
				{
					ps.m_pausedElapsed = ps.Elapsed();
					ps.m_paused = true;
				}
			}
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				ps.m_particleCount = 0;
			}
		}

		public bool IsAlive()
		{
			foreach (ParticleSystem ps in Targets(true))
			{
				ps.Refresh();
				if (ps.m_playing || ps.m_particleCount > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Counts the particles asked for (capped by maxParticles); they live until the system stops or clears.</summary>
		public void Emit(int count)
		{
			m_particleCount = Mathf.Clamp(m_particleCount + Mathf.Max(0, count), 0, m_maxParticles);
		}
	}
}
