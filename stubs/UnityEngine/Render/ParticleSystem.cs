// Stand-in for UnityEngine.ParticleSystem (Unity engine): state only, no particles are simulated or drawn.
// The settings set read back; Play and Stop do nothing, as nothing reads the playing state.
using System;

namespace UnityEngine
{
	public enum ParticleSystemStopBehavior
	{
		StopEmitting = 1
	}

	public class ParticleSystem : Component
	{
		/// <summary>A value or a range of values (constants only in this stand-in).</summary>
		[Serializable]
		public struct MinMaxCurve
		{
			private float m_constantMax;

			public MinMaxCurve(float constant)
			{
				m_constantMax = constant;
			}

			public float constantMax
			{
				get { return m_constantMax; }
				set { m_constantMax = value; }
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

			public MinMaxCurve startLifetime
			{
				get { return m_system.m_startLifetime; }
				set { m_system.m_startLifetime = value; }
			}
		}

		private float m_duration = 5f;

		private bool m_playOnAwake = true;

		private MinMaxCurve m_startLifetime = new MinMaxCurve(5f);

		public MainModule main
		{
			get { return new MainModule(this); }
		}

		public bool playOnAwake
		{
			get { return m_playOnAwake; }
			set { m_playOnAwake = value; }
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
		}

		public void Stop()
		{
			Stop(true, ParticleSystemStopBehavior.StopEmitting);
		}

		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
		}
	}
}
