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
		Clamp = 1,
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

		private WrapMode m_wrapMode = WrapMode.Default;

		private bool m_legacy = true;

		public AnimationClip()
		{
		}

		/// <summary>Seconds; 0 for a blank placeholder. Settable here so a stand-in clip can be given a length.</summary>
		public float length
		{
			get { return m_length; }
			set { m_length = Mathf.Max(0f, value); }
		}

		public WrapMode wrapMode
		{
			get { return m_wrapMode; }
			set { m_wrapMode = value; }
		}

		public bool legacy
		{
			get { return m_legacy; }
			set { m_legacy = value; }
		}
	}

	public sealed class AnimationState
	{
		internal Animation m_animation;

		private string m_name = "";

		private AnimationClip m_clip;

		private float m_time;

		private float m_speed = 1f;

		private float m_weight;

		private bool m_enabled;

		private int m_layer;

		private WrapMode m_wrapMode = WrapMode.Default;

		private AnimationBlendMode m_blendMode = AnimationBlendMode.Blend;

		// Frame of the last Play: the state is not advanced (nor stopped) in the frame it starts.
		internal int m_startFrame = -1;

		public AnimationState()
		{
		}

		internal AnimationState(Animation animation, string name, AnimationClip clip)
		{
			m_animation = animation;
			m_name = name ?? "";
			m_clip = clip;
			if (clip != null)
			{
				m_wrapMode = clip.wrapMode;
			}
		}

		public string name
		{
			get { return m_name; }
			set { m_name = value ?? ""; }
		}

		public AnimationClip clip
		{
			get { return m_clip; }
		}

		/// <summary>The clip's length; 0 when the clip is missing (blank).</summary>
		public float length
		{
			get { return m_clip != null ? m_clip.length : 0f; }
		}

		public float time
		{
			get { return m_time; }
			set { m_time = value; }
		}

		public float normalizedTime
		{
			get
			{
				float len = length;
				return len > 0f ? m_time / len : 0f;
			}
			set { m_time = value * length; }
		}

		public float speed
		{
			get { return m_speed; }
			set { m_speed = value; }
		}

		public float weight
		{
			get { return m_weight; }
			set { m_weight = value; }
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
			m_weight = 1f;
			m_startFrame = Time.frameCount;
		}

		internal void StopState()
		{
			m_enabled = false;
			m_weight = 0f;
			m_time = 0f;
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		private List<AnimationState> m_states = new List<AnimationState>();

		private AnimationClip m_clip;

		private WrapMode m_wrapMode = WrapMode.Default;

		private bool m_playAutomatically = true;

		/// <summary>The default clip, played by Play() and on Start when playAutomatically.</summary>
		public AnimationClip clip
		{
			get { return m_clip; }
			set
			{
				m_clip = value;
				if (value != null && FindState(value.name) == null)
				{
					m_states.Add(new AnimationState(this, value.name, value));
				}
			}
		}

		public WrapMode wrapMode
		{
			get { return m_wrapMode; }
			set { m_wrapMode = value; }
		}

		public bool playAutomatically
		{
			get { return m_playAutomatically; }
			set { m_playAutomatically = value; }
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
				state = new AnimationState(this, name, null);
				m_states.Add(state);
			}
			return state;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null)
			{
				return;
			}
			AnimationState state = FindState(newName);
			if (state != null)
			{
				m_states.Remove(state);
			}
			m_states.Add(new AnimationState(this, newName, clip));
		}

		public int GetClipCount()
		{
			return m_states.Count;
		}

		public bool Play()
		{
			return Play(PlayMode.StopSameLayer);
		}

		public bool Play(PlayMode mode)
		{
			if (m_clip == null)
			{
				return false;
			}
			return Play(m_clip.name, mode);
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

		public void CrossFade(string animation)
		{
			CrossFade(animation, 0.3f, PlayMode.StopSameLayer);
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

		public void Blend(string animation)
		{
			Blend(animation, 1f, 0.3f);
		}

		public void Blend(string animation, float targetWeight)
		{
			Blend(animation, targetWeight, 0.3f);
		}

		// State only: the blend reaches its target weight at once; other states keep playing.
		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState state = GetOrCreateState(animation);
			state.Start();
			state.weight = targetWeight;
		}

		public void Stop()
		{
			foreach (AnimationState s in m_states)
			{
				s.StopState();
			}
		}

		public void Stop(string name)
		{
			AnimationState state = FindState(name);
			if (state != null)
			{
				state.StopState();
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = FindState(name);
			return state != null && state.enabled;
		}

		// State only: nothing to sample.
		public void Sample()
		{
		}

		public IEnumerator GetEnumerator()
		{
			foreach (AnimationState s in m_states)
			{
				s.m_animation = this;
			}
			return new List<AnimationState>(m_states).GetEnumerator();
		}

		private void Start()
		{
			if (m_playAutomatically && m_clip != null)
			{
				Play(m_clip.name);
			}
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
