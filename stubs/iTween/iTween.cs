// Stand-in for iTween (Bob Berkebile's tween engine, global namespace), written from the game's callers:
// a tween is an iTween component added to its target. Each Update it advances its own clock (Time.deltaTime,
// or the unscaled one when "ignoretimescale" is true), waits "delay", then moves the eased value from start to
// end over "time" (or a duration worked out from "speed") and applies it: "move" sets the position,
// "scale" the local scale, "rotate" the Euler angles (local ones when "islocal" is true, for move and rotate),
// "value" sends each value to "onupdate". Other kinds ("fade", "color", "punch", "shake", ...) change nothing
// here (rendering is state only) but take their time and call their callbacks all the same.
// Callbacks "onstart", "onupdate", "oncomplete" name a method that is sent with SendMessage to
// "<name>target" (default: the tween's own object) with "<name>params"; a delegate is called instead.
// At the end the tween calls "oncomplete" and removes itself, unless "looptype" is loop or pingPong (then it
// calls "oncomplete" at the end of each cycle and starts again). Keys are case-insensitive.
// Unlike stock iTween, Launch, CleanArgs and Dispose are public: the game's TransitionItem calls them.
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad,
		easeOutQuad,
		easeInOutQuad,
		easeInCubic,
		easeOutCubic,
		easeInOutCubic,
		easeInQuart,
		easeOutQuart,
		easeInOutQuart,
		easeInQuint,
		easeOutQuint,
		easeInOutQuint,
		easeInSine,
		easeOutSine,
		easeInOutSine,
		easeInExpo,
		easeOutExpo,
		easeInOutExpo,
		easeInCirc,
		easeOutCirc,
		easeInOutCirc,
		spring,
		easeInBounce,
		easeOutBounce,
		easeInOutBounce,
		easeInBack,
		easeOutBack,
		easeInOutBack,
		easeInElastic,
		easeOutElastic,
		easeInOutElastic
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong
	}

	private enum EKind
	{
		Other,
		Move,
		Scale,
		Rotate,
		Value
	}

	private enum EValueKind
	{
		Float,
		Vector2,
		Vector3,
		Color
	}

	private const float c_defaultTime = 1f;

	private Hashtable m_args = new Hashtable();
	private EKind m_kind;
	private string m_method = "to";
	private EaseType m_easeType = EaseType.easeOutExpo;
	private LoopType m_loopType = LoopType.none;
	private float m_time = c_defaultTime;
	private float m_delayLeft;
	private bool m_ignoreTimeScale;
	private bool m_isLocal;
	private bool m_configured;
	private bool m_begun;
	private bool m_disposed;
	private float m_elapsed;

	// Start and end of move/scale/rotate tweens, and of value tweens (as 4 floats, see EValueKind).
	private Vector3 m_from;
	private Vector3 m_to;
	private EValueKind m_valueKind;
	private float[] m_valueFrom = new float[4];
	private float[] m_valueTo = new float[4];

	#region Public API

	// Builds an argument table from name/value pairs.
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0)
		{
			UnityEngine.Debug.LogError("iTween.Hash: an odd number of arguments; the last one is ignored.");
		}
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] != null)
			{
				table[args[i]] = args[i + 1];
			}
		}
		return table;
	}

	// Returns a copy of the table with lower-case keys and whole or double numbers turned into floats.
	public static Hashtable CleanArgs(Hashtable args)
	{
		Hashtable cleaned = new Hashtable();
		if (args == null)
		{
			return cleaned;
		}
		foreach (DictionaryEntry entry in args)
		{
			string key = entry.Key as string;
			object cleanKey = (key != null) ? key.ToLowerInvariant() : entry.Key;
			object value = entry.Value;
			if (value is int || value is long || value is short || value is double || value is decimal)
			{
				value = Convert.ToSingle(value, CultureInfo.InvariantCulture);
			}
			cleaned[cleanKey] = value;
		}
		return cleaned;
	}

	// Adds a tween described by args to target and returns it.
	public static iTween Launch(GameObject target, Hashtable args)
	{
		if (target == null)
		{
			UnityEngine.Debug.LogError("iTween.Launch: no target.");
			return null;
		}
		iTween tween = target.AddComponent<iTween>();
		tween.Configure(CleanArgs(args));
		return tween;
	}

	// Stops the tween where it is and removes it; no callback is called.
	public void Dispose()
	{
		m_disposed = true;
		Destroy(this);
	}

	#endregion Public API

	#region Set-up

	private void Configure(Hashtable args)
	{
		m_args = args;
		string type = (GetString("type") ?? string.Empty).Trim().ToLowerInvariant();
		string method = (GetString("method") ?? string.Empty).Trim().ToLowerInvariant();
		if (method.Length == 0)
		{
			// A combined name such as "moveto".
			foreach (string suffix in new string[] { "to", "from", "by", "add", "update" })
			{
				if (type.EndsWith(suffix, StringComparison.Ordinal) && type.Length > suffix.Length)
				{
					method = suffix;
					type = type.Substring(0, type.Length - suffix.Length);
					break;
				}
			}
		}
		m_method = (method.Length > 0) ? method : "to";
		switch (type)
		{
			case "move":
				m_kind = EKind.Move;
				break;
			case "scale":
				m_kind = EKind.Scale;
				break;
			case "rotate":
				m_kind = EKind.Rotate;
				break;
			case "value":
				m_kind = EKind.Value;
				break;
			default:
				m_kind = EKind.Other;
				break;
		}
		m_easeType = GetEnum("easetype", EaseType.easeOutExpo);
		m_loopType = GetEnum("looptype", LoopType.none);
		m_time = Mathf.Max(0f, GetFloat("time", c_defaultTime));
		m_delayLeft = Mathf.Max(0f, GetFloat("delay", 0f));
		m_ignoreTimeScale = GetBool("ignoretimescale", false);
		m_isLocal = GetBool("islocal", false);
		m_configured = true;

		if (m_kind == EKind.Move || m_kind == EKind.Scale || m_kind == EKind.Rotate)
		{
			if (m_method == "from" && m_delayLeft <= 0f)
			{
				// A "from" tween shows its start value at once.
				Begin();
			}
		}
	}

	private void Begin()
	{
		m_begun = true;
		m_elapsed = 0f;
		float distance = 0f;
		switch (m_kind)
		{
			case EKind.Move:
				{
					Vector3 current = m_isLocal ? transform.localPosition : transform.position;
					Vector3 target = ReadTarget("position", current, true);
					SetEnds(current, target, false);
					distance = Distance(m_from, m_to);
					ApplyVector(m_from);
				}
				break;
			case EKind.Scale:
				{
					Vector3 current = transform.localScale;
					Vector3 target = ReadTarget("scale", current, true);
					SetEnds(current, target, true);
					distance = Distance(m_from, m_to);
					ApplyVector(m_from);
				}
				break;
			case EKind.Rotate:
				{
					Vector3 current = m_isLocal ? transform.localEulerAngles : transform.eulerAngles;
					Vector3 target;
					if (m_method == "by" || m_method == "add")
					{
						// "by" counts whole turns, "add" degrees.
						float factor = (m_method == "by") ? 360f : 1f;
						Vector3 amount = ReadAmount(Vector3.zero);
						target = new Vector3(current.x + amount.x * factor, current.y + amount.y * factor, current.z + amount.z * factor);
					}
					else
					{
						target = ReadTarget("rotation", current, false);
					}
					SetEnds(current, target, false);
					if (m_method == "to" || m_method == "from")
					{
						// Turn the short way round.
						m_to = new Vector3(ShortAngle(m_from.x, m_to.x), ShortAngle(m_from.y, m_to.y), ShortAngle(m_from.z, m_to.z));
					}
					distance = Distance(m_from, m_to);
					ApplyVector(m_from);
				}
				break;
			case EKind.Value:
				{
					object from = GetValue("from");
					object to = GetValue("to");
					m_valueKind = KindOf(from != null ? from : to);
					ToFloats(from, m_valueFrom);
					ToFloats(to, m_valueTo);
					float sum = 0f;
					for (int i = 0; i < 4; ++i)
					{
						float d = m_valueTo[i] - m_valueFrom[i];
						sum += d * d;
					}
					distance = Mathf.Sqrt(sum);
				}
				break;
		}
		if (m_args.ContainsKey("speed"))
		{
			float speed = GetFloat("speed", 0f);
			if (speed > 0f)
			{
				m_time = distance / speed;
			}
		}
		Callback("onstart", null);
	}

	// For "to" the end is the target; for "from" the start is; "by"/"add" add the amount (scale "by" multiplies).
	private void SetEnds(Vector3 current, Vector3 target, bool multiplyBy)
	{
		switch (m_method)
		{
			case "from":
				m_from = target;
				m_to = current;
				break;
			case "by":
			case "add":
				{
					if (m_kind == EKind.Rotate)
					{
						m_from = current;
						m_to = target;
						break;
					}
					Vector3 amount = ReadAmount(multiplyBy && m_method == "by" ? Vector3.one : Vector3.zero);
					m_from = current;
					if (multiplyBy && m_method == "by")
					{
						m_to = new Vector3(current.x * amount.x, current.y * amount.y, current.z * amount.z);
					}
					else
					{
						m_to = new Vector3(current.x + amount.x, current.y + amount.y, current.z + amount.z);
					}
				}
				break;
			default:
				m_from = current;
				m_to = target;
				break;
		}
	}

	#endregion Set-up

	#region Running

	private void Update()
	{
		if (m_disposed || !m_configured)
		{
			return;
		}
		float dt = m_ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!m_begun)
		{
			m_delayLeft -= dt;
			if (m_delayLeft > 0f)
			{
				return;
			}
			dt = -m_delayLeft;
			Begin();
			if (m_disposed)
			{
				return;
			}
		}
		m_elapsed += dt;
		float t = (m_time > 0f) ? Mathf.Clamp01(m_elapsed / m_time) : 1f;
		ApplyAt(Ease(m_easeType, t));
		if (m_disposed)
		{
			return;
		}
		if (m_elapsed < m_time)
		{
			return;
		}

		Callback("oncomplete", null);
		if (m_disposed)
		{
			return;
		}
		switch (m_loopType)
		{
			case LoopType.loop:
				m_elapsed = (m_time > 0f) ? m_elapsed - m_time : 0f;
				ApplyAt(0f);
				break;
			case LoopType.pingPong:
				{
					m_elapsed = (m_time > 0f) ? m_elapsed - m_time : 0f;
					Vector3 v = m_from;
					m_from = m_to;
					m_to = v;
					float[] f = m_valueFrom;
					m_valueFrom = m_valueTo;
					m_valueTo = f;
				}
				break;
			default:
				Dispose();
				break;
		}
	}

	private void ApplyAt(float e)
	{
		switch (m_kind)
		{
			case EKind.Move:
			case EKind.Scale:
			case EKind.Rotate:
				ApplyVector(new Vector3(
					m_from.x + (m_to.x - m_from.x) * e,
					m_from.y + (m_to.y - m_from.y) * e,
					m_from.z + (m_to.z - m_from.z) * e));
				Callback("onupdate", null);
				break;
			case EKind.Value:
				{
					float[] v = new float[4];
					for (int i = 0; i < 4; ++i)
					{
						v[i] = m_valueFrom[i] + (m_valueTo[i] - m_valueFrom[i]) * e;
					}
					Callback("onupdate", FromFloats(v));
				}
				break;
			default:
				Callback("onupdate", null);
				break;
		}
	}

	private void ApplyVector(Vector3 v)
	{
		switch (m_kind)
		{
			case EKind.Move:
				if (m_isLocal)
				{
					transform.localPosition = v;
				}
				else
				{
					transform.position = v;
				}
				break;
			case EKind.Scale:
				transform.localScale = v;
				break;
			case EKind.Rotate:
				if (m_isLocal)
				{
					transform.localEulerAngles = v;
				}
				else
				{
					transform.eulerAngles = v;
				}
				break;
		}
	}

	private void Callback(string name, object value)
	{
		if (!m_args.ContainsKey(name))
		{
			return;
		}
		object callback = m_args[name];
		object param = m_args.ContainsKey(name + "params") ? m_args[name + "params"] : null;
		if (value != null)
		{
			param = value;
		}
		string methodName = callback as string;
		if (methodName != null)
		{
			if (methodName.Trim().Length == 0)
			{
				return;
			}
			GameObject receiver = gameObject;
			object target = m_args.ContainsKey(name + "target") ? m_args[name + "target"] : null;
			if (target is GameObject)
			{
				receiver = (GameObject) target;
			}
			else if (target is Component)
			{
				receiver = ((Component) target).gameObject;
			}
			else if (target is string)
			{
				GameObject found = GameObject.Find((string) target);
				if (found != null)
				{
					receiver = found;
				}
			}
			if (receiver == null)
			{
				return;
			}
			if (param == null)
			{
				receiver.SendMessage(methodName.Trim(), SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				receiver.SendMessage(methodName.Trim(), param, SendMessageOptions.DontRequireReceiver);
			}
		}
		else if (callback is Action<object>)
		{
			((Action<object>) callback)(param);
		}
		else if (callback is Action)
		{
			((Action) callback)();
		}
		else if (callback is Delegate)
		{
			Delegate d = (Delegate) callback;
			d.DynamicInvoke(d.Method.GetParameters().Length == 0 ? new object[0] : new object[] { param });
		}
	}

	#endregion Running

	#region Arguments

	private string GetString(string key)
	{
		object value = m_args.ContainsKey(key) ? m_args[key] : null;
		return (value != null) ? value.ToString() : null;
	}

	private object GetValue(string key)
	{
		return m_args.ContainsKey(key) ? m_args[key] : null;
	}

	private float GetFloat(string key, float fallback)
	{
		object value = GetValue(key);
		float result;
		return TryFloat(value, out result) ? result : fallback;
	}

	private bool GetBool(string key, bool fallback)
	{
		object value = GetValue(key);
		if (value is bool)
		{
			return (bool) value;
		}
		if (value is string)
		{
			bool result;
			if (bool.TryParse(((string) value).Trim(), out result))
			{
				return result;
			}
		}
		float f;
		if (value != null && TryFloat(value, out f))
		{
			return f != 0f;
		}
		return fallback;
	}

	private T GetEnum<T>(string key, T fallback) where T : struct
	{
		object value = GetValue(key);
		if (value is T)
		{
			return (T) value;
		}
		if (value is string)
		{
			T result;
			if (Enum.TryParse<T>(((string) value).Trim(), true, out result))
			{
				return result;
			}
		}
		else if (value != null && value.GetType().IsEnum)
		{
			T result;
			if (Enum.TryParse<T>(value.ToString(), true, out result))
			{
				return result;
			}
		}
		return fallback;
	}

	private static bool TryFloat(object value, out float result)
	{
		result = 0f;
		if (value == null)
		{
			return false;
		}
		if (value is float)
		{
			result = (float) value;
			return true;
		}
		if (value is int || value is long || value is short || value is double || value is decimal)
		{
			result = Convert.ToSingle(value, CultureInfo.InvariantCulture);
			return true;
		}
		if (value is string)
		{
			return float.TryParse(((string) value).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
		}
		return false;
	}

	// The end value named by key (a Vector3, Vector2 or Transform), else current with "x"/"y"/"z" overrides.
	private Vector3 ReadTarget(string key, Vector3 current, bool positionLike)
	{
		object value = GetValue(key);
		if (value is Vector3)
		{
			return (Vector3) value;
		}
		if (value is Vector2)
		{
			Vector2 v2 = (Vector2) value;
			return new Vector3(v2.x, v2.y, current.z);
		}
		if (value is Transform)
		{
			Transform t = (Transform) value;
			switch (m_kind)
			{
				case EKind.Scale:
					return t.localScale;
				case EKind.Rotate:
					return m_isLocal ? t.localEulerAngles : t.eulerAngles;
				default:
					return m_isLocal ? t.localPosition : t.position;
			}
		}
		return new Vector3(GetFloat("x", current.x), GetFloat("y", current.y), GetFloat("z", current.z));
	}

	// The "amount" (Vector3 or Vector2), else the "x"/"y"/"z" values over the given default.
	private Vector3 ReadAmount(Vector3 fallback)
	{
		object value = GetValue("amount");
		if (value is Vector3)
		{
			return (Vector3) value;
		}
		if (value is Vector2)
		{
			Vector2 v2 = (Vector2) value;
			return new Vector3(v2.x, v2.y, fallback.z);
		}
		return new Vector3(GetFloat("x", fallback.x), GetFloat("y", fallback.y), GetFloat("z", fallback.z));
	}

	private static float Distance(Vector3 a, Vector3 b)
	{
		float dx = b.x - a.x;
		float dy = b.y - a.y;
		float dz = b.z - a.z;
		return Mathf.Sqrt(dx * dx + dy * dy + dz * dz);
	}

	private static float ShortAngle(float from, float to)
	{
		float delta = (to - from) % 360f;
		if (delta > 180f)
		{
			delta -= 360f;
		}
		else if (delta < -180f)
		{
			delta += 360f;
		}
		return from + delta;
	}

	private static EValueKind KindOf(object value)
	{
		if (value is Vector2)
		{
			return EValueKind.Vector2;
		}
		if (value is Vector3)
		{
			return EValueKind.Vector3;
		}
		if (value is Color)
		{
			return EValueKind.Color;
		}
		return EValueKind.Float;
	}

	private static void ToFloats(object value, float[] result)
	{
		Array.Clear(result, 0, result.Length);
		if (value is Vector2)
		{
			Vector2 v = (Vector2) value;
			result[0] = v.x;
			result[1] = v.y;
		}
		else if (value is Vector3)
		{
			Vector3 v = (Vector3) value;
			result[0] = v.x;
			result[1] = v.y;
			result[2] = v.z;
		}
		else if (value is Color)
		{
			Color c = (Color) value;
			result[0] = c.r;
			result[1] = c.g;
			result[2] = c.b;
			result[3] = c.a;
		}
		else
		{
			float f;
			if (TryFloat(value, out f))
			{
				result[0] = f;
			}
		}
	}

	private object FromFloats(float[] v)
	{
		switch (m_valueKind)
		{
			case EValueKind.Vector2:
				return new Vector2(v[0], v[1]);
			case EValueKind.Vector3:
				return new Vector3(v[0], v[1], v[2]);
			case EValueKind.Color:
				return new Color(v[0], v[1], v[2], v[3]);
			default:
				return v[0];
		}
	}

	#endregion Arguments

	#region Easing

	// The eased share of the way done at t (0..1); 0 at t = 0 and 1 at t = 1.
	private static float Ease(EaseType ease, float t)
	{
		const float c1 = 1.70158f;
		const float c2 = c1 * 1.525f;
		const float c3 = c1 + 1f;
		const float pi = (float) Math.PI;
		switch (ease)
		{
			case EaseType.easeInQuad:
				return t * t;
			case EaseType.easeOutQuad:
				return 1f - (1f - t) * (1f - t);
			case EaseType.easeInOutQuad:
				return t < 0.5f ? 2f * t * t : 1f - Pow(-2f * t + 2f, 2f) / 2f;
			case EaseType.easeInCubic:
				return t * t * t;
			case EaseType.easeOutCubic:
				return 1f - Pow(1f - t, 3f);
			case EaseType.easeInOutCubic:
				return t < 0.5f ? 4f * t * t * t : 1f - Pow(-2f * t + 2f, 3f) / 2f;
			case EaseType.easeInQuart:
				return Pow(t, 4f);
			case EaseType.easeOutQuart:
				return 1f - Pow(1f - t, 4f);
			case EaseType.easeInOutQuart:
				return t < 0.5f ? 8f * Pow(t, 4f) : 1f - Pow(-2f * t + 2f, 4f) / 2f;
			case EaseType.easeInQuint:
				return Pow(t, 5f);
			case EaseType.easeOutQuint:
				return 1f - Pow(1f - t, 5f);
			case EaseType.easeInOutQuint:
				return t < 0.5f ? 16f * Pow(t, 5f) : 1f - Pow(-2f * t + 2f, 5f) / 2f;
			case EaseType.easeInSine:
				return 1f - (float) Math.Cos(t * pi / 2f);
			case EaseType.easeOutSine:
				return (float) Math.Sin(t * pi / 2f);
			case EaseType.easeInOutSine:
				return -((float) Math.Cos(pi * t) - 1f) / 2f;
			case EaseType.easeInExpo:
				return t <= 0f ? 0f : (t >= 1f ? 1f : Pow(2f, 10f * t - 10f));
			case EaseType.easeOutExpo:
				return t >= 1f ? 1f : 1f - Pow(2f, -10f * t);
			case EaseType.easeInOutExpo:
				if (t <= 0f || t >= 1f)
				{
					return t <= 0f ? 0f : 1f;
				}
				return t < 0.5f ? Pow(2f, 20f * t - 10f) / 2f : (2f - Pow(2f, -20f * t + 10f)) / 2f;
			case EaseType.easeInCirc:
				return 1f - (float) Math.Sqrt(Math.Max(0f, 1f - t * t));
			case EaseType.easeOutCirc:
				return (float) Math.Sqrt(Math.Max(0f, 1f - (t - 1f) * (t - 1f)));
			case EaseType.easeInOutCirc:
				return t < 0.5f
					? (1f - (float) Math.Sqrt(Math.Max(0f, 1f - 4f * t * t))) / 2f
					: ((float) Math.Sqrt(Math.Max(0f, 1f - Pow(-2f * t + 2f, 2f))) + 1f) / 2f;
			case EaseType.spring:
				// Overshoots and settles: 0 at the start, 1 at the end.
				return 1f - (float) Math.Cos(t * pi * 2.5f) * (1f - t) * (1f - t);
			case EaseType.easeInBounce:
				return 1f - BounceOut(1f - t);
			case EaseType.easeOutBounce:
				return BounceOut(t);
			case EaseType.easeInOutBounce:
				return t < 0.5f ? (1f - BounceOut(1f - 2f * t)) / 2f : (1f + BounceOut(2f * t - 1f)) / 2f;
			case EaseType.easeInBack:
				return c3 * t * t * t - c1 * t * t;
			case EaseType.easeOutBack:
				return 1f + c3 * Pow(t - 1f, 3f) + c1 * Pow(t - 1f, 2f);
			case EaseType.easeInOutBack:
				return t < 0.5f
					? (Pow(2f * t, 2f) * ((c2 + 1f) * 2f * t - c2)) / 2f
					: (Pow(2f * t - 2f, 2f) * ((c2 + 1f) * (t * 2f - 2f) + c2) + 2f) / 2f;
			case EaseType.easeInElastic:
				if (t <= 0f || t >= 1f)
				{
					return t <= 0f ? 0f : 1f;
				}
				return -Pow(2f, 10f * t - 10f) * (float) Math.Sin((t * 10f - 10.75f) * (2f * pi / 3f));
			case EaseType.easeOutElastic:
				if (t <= 0f || t >= 1f)
				{
					return t <= 0f ? 0f : 1f;
				}
				return Pow(2f, -10f * t) * (float) Math.Sin((t * 10f - 0.75f) * (2f * pi / 3f)) + 1f;
			case EaseType.easeInOutElastic:
				if (t <= 0f || t >= 1f)
				{
					return t <= 0f ? 0f : 1f;
				}
				return t < 0.5f
					? -(Pow(2f, 20f * t - 10f) * (float) Math.Sin((20f * t - 11.125f) * (2f * pi / 4.5f))) / 2f
					: (Pow(2f, -20f * t + 10f) * (float) Math.Sin((20f * t - 11.125f) * (2f * pi / 4.5f))) / 2f + 1f;
			default:
				// linear, punch
				return t;
		}
	}

	private static float BounceOut(float t)
	{
		const float n1 = 7.5625f;
		const float d1 = 2.75f;
		if (t < 1f / d1)
		{
			return n1 * t * t;
		}
		if (t < 2f / d1)
		{
			t -= 1.5f / d1;
			return n1 * t * t + 0.75f;
		}
		if (t < 2.5f / d1)
		{
			t -= 2.25f / d1;
			return n1 * t * t + 0.9375f;
		}
		t -= 2.625f / d1;
		return n1 * t * t + 0.984375f;
	}

	private static float Pow(float x, float y)
	{
		return (float) Math.Pow(x, y);
	}

	#endregion Easing
}
