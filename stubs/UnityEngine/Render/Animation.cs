// Stand-in for UnityEngine.Animation, AnimationState, AnimationClip and their enums (Unity engine, legacy
// animation): state only, nothing is sampled. Play records the state as playing; each Update its time advances
// by Time.deltaTime * speed, and a Once/Default state stops when its time passes its length (so a blank clip of
// length 0 stops on the frame after Play); Loop, PingPong and ClampForever keep playing. Asking for a state the
// component does not hold (animation["X"]) creates a blank one of length 0 (missing art is a blank placeholder).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public enum AnimationBlendMode
	{
		Blend = 0,
		Additive = 1
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public sealed class AnimationClip : Object
	{
		private float m_length;

		public AnimationClip()
		{
		}

		/// <summary>Seconds; 0 for a blank placeholder. Settable here so a stand-in clip can be given a length.</summary>
		public float length
		{
			get { return m_length; }
			set { m_length = Mathf.Max(0f, value); }
		}
	}

	public sealed class AnimationState
	{
		internal Animation m_animation;

		private string m_name = "";

		private float m_time;

		private float m_speed = 1f;

		private bool m_enabled;

		private int m_layer;

		private WrapMode m_wrapMode = WrapMode.Default;

		private AnimationBlendMode m_blendMode = AnimationBlendMode.Blend;

		// Frame of the last Play: the state is not advanced (nor stopped) in the frame it starts.
		internal int m_startFrame = -1;

		public AnimationState()
		{
		}

		internal AnimationState(Animation animation, string name)
		{
			m_animation = animation;
			m_name = name ?? "";
		}

		public string name
		{
			get { return m_name; }
			set { m_name = value ?? ""; }
		}

		/// <summary>The clip's length: 0, as the clip is missing (blank).</summary>
		public float length
		{
			get { return 0f; }
		}

		public float time
		{
			get { return m_time; }
			set { m_time = value; }
		}

		public float speed
		{
			get { return m_speed; }
			set { m_speed = value; }
		}

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		public int layer
		{
			get { return m_layer; }
			set { m_layer = value; }
		}

		public WrapMode wrapMode
		{
			get { return m_wrapMode; }
			set { m_wrapMode = value; }
		}

		public AnimationBlendMode blendMode
		{
			get { return m_blendMode; }
			set { m_blendMode = value; }
		}

		/// <summary>The wrap mode in effect: the state's own, else the component's, else Once.</summary>
		internal WrapMode EffectiveWrapMode
		{
			get
			{
				if (m_wrapMode != WrapMode.Default)
				{
					return m_wrapMode;
				}
				if (m_animation != null && m_animation.wrapMode != WrapMode.Default)
				{
					return m_animation.wrapMode;
				}
				return WrapMode.Once;
			}
		}

		internal void Start()
		{
			if (!m_enabled)
			{
				m_time = 0f;
			}
			m_enabled = true;
			m_startFrame = Time.frameCount;
		}

		internal void StopState()
		{
			m_enabled = false;
			m_time = 0f;
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		private List<AnimationState> m_states = new List<AnimationState>();

		private WrapMode m_wrapMode = WrapMode.Default;

		public WrapMode wrapMode
		{
			get { return m_wrapMode; }
			set { m_wrapMode = value; }
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_states)
				{
					if (s.enabled)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>The state of that name; one of length 0 is created for a name the component does not hold.</summary>
		public AnimationState this[string name]
		{
			get { return GetOrCreateState(name); }
		}

		private AnimationState FindState(string name)
		{
			foreach (AnimationState s in m_states)
			{
				if (s.name == name)
				{
					s.m_animation = this;
					return s;
				}
			}
			return null;
		}

		private AnimationState GetOrCreateState(string name)
		{
			name = name ?? "";
			AnimationState state = FindState(name);
			if (state == null)
			{
				state = new AnimationState(this, name);
				m_states.Add(state);
			}
			return state;
		}

		public bool Play()
		{
			return Play(PlayMode.StopSameLayer);
		}

		public bool Play(PlayMode mode)
		{
			return false;
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = GetOrCreateState(animation);
			foreach (AnimationState s in m_states)
			{
				if (s != state && s.enabled && (mode == PlayMode.StopAll || s.layer == state.layer))
				{
					s.StopState();
				}
			}
			state.Start();
			return true;
		}

		public void CrossFade(string animation, float fadeLength)
		{
			CrossFade(animation, fadeLength, PlayMode.StopSameLayer);
		}

		// State only: the fade is instant.
		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			Play(animation, mode);
		}

		public void Stop()
		{
			foreach (AnimationState s in m_states)
			{
				s.StopState();
			}
		}

		public IEnumerator GetEnumerator()
		{
			foreach (AnimationState s in m_states)
			{
				s.m_animation = this;
			}
			return new List<AnimationState>(m_states).GetEnumerator();
		}

		private void OnDisable()
		{
			Stop();
		}

		private void Update()
		{
			float dt = Time.deltaTime;
			foreach (AnimationState s in new List<AnimationState>(m_states))
			{
				if (!s.enabled || s.m_startFrame == Time.frameCount)
				{
					continue;
				}
				s.m_animation = this;
				s.time += dt * s.speed;
				WrapMode mode = s.EffectiveWrapMode;
				if (mode == WrapMode.Once && (s.speed >= 0f ? s.time >= s.length : s.time <= 0f))
				{
					s.StopState();
				}
				else if (mode == WrapMode.ClampForever)
				{
					s.time = Mathf.Clamp(s.time, 0f, s.length);
				}
			}
		}
	}
}
