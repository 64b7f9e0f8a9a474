// Stand-in for Unity's platform classes (Unity engine): Time (advanced by the player loop, not the wall clock),
// Application (persistentDataPath from GAME_DATA_DIR, Quit and OpenURL recorded), Debug (to the host's log),
// Screen, Input and the on-screen keyboard, fed by the host through StandIn.InputFeed.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Time
	{
		internal static float s_time;

		internal static float s_deltaTime;

		internal static float s_unscaledTime;

		internal static float s_unscaledDeltaTime;

		internal static float s_fixedTime;

		internal static float s_realtime;

		internal static int s_frameCount;

		private static float s_timeScale = 1f;

		private static float s_fixedDeltaTime = 0.02f;

		private const float c_maximumDeltaTime = 0.3333333f;

		public static float time
		{
			get { return Engine.InFixedStep ? s_fixedTime : s_time; }
		}

		public static float deltaTime
		{
			get { return Engine.InFixedStep ? s_fixedDeltaTime : s_deltaTime; }
		}

		public static float unscaledTime
		{
			get { return s_unscaledTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return s_unscaledDeltaTime; }
		}

		public static float fixedDeltaTime
		{
			get { return s_fixedDeltaTime; }
			set { s_fixedDeltaTime = Math.Max(0.0001f, value); }
		}

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = Math.Max(0f, value); }
		}

		public static float realtimeSinceStartup
		{
			get { return s_realtime; }
		}

		public static int frameCount
		{
			get { return s_frameCount; }
		}

		internal static void Advance(float realSeconds)
		{
			s_frameCount++;
			s_unscaledDeltaTime = realSeconds;
			s_unscaledTime += realSeconds;
			s_realtime += realSeconds;
			s_deltaTime = Math.Min(realSeconds, c_maximumDeltaTime) * s_timeScale;
			s_time += s_deltaTime;
		}

		internal static void ResetClock()
		{
			s_time = s_deltaTime = s_unscaledTime = s_unscaledDeltaTime = s_fixedTime = s_realtime = 0f;
			s_frameCount = 0;
			s_timeScale = 1f;
			s_fixedDeltaTime = 0.02f;
		}
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		private static string s_persistentDataPath;

		public static event LogCallback logMessageReceived;

		public static string persistentDataPath
		{
			get
			{
				if (s_persistentDataPath == null)
				{
					string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
					if (string.IsNullOrEmpty(dir))
					{
						dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "Sellaria", productName);
					}
					Directory.CreateDirectory(dir);
					s_persistentDataPath = dir;
				}
				return s_persistentDataPath;
			}
			set
			{
				s_persistentDataPath = value;
			}
		}

		public static string productName
		{
			get { return "PolicePatrol"; }
		}

		public static void Quit()
		{
			Engine.Broadcast("OnApplicationQuit");
			Engine.QuitRequested = true;
			Debug.Log("Application.Quit");
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL " + url);
		}

		internal static void RaiseLog(string message, LogType type)
		{
			logMessageReceived?.Invoke(message, "", type);
		}
	}

	public static class Debug
	{
		public static bool developerConsoleVisible { get; set; }

		public static void Log(object message)
		{
			Engine.Log(LogType.Log, message == null ? "Null" : message.ToString());
		}

		public static void LogWarning(object message)
		{
			Engine.Log(LogType.Warning, message == null ? "Null" : message.ToString());
		}

		public static void LogError(object message)
		{
			Engine.Log(LogType.Error, message == null ? "Null" : message.ToString());
		}

		public static void LogException(Exception exception)
		{
			Engine.Log(LogType.Exception, exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
	}

	public static class Screen
	{
		public static int width
		{
			get { return 1920; }
		}

		public static int height
		{
			get { return 1080; }
		}

		public static Resolution currentResolution
		{
			get { return new Resolution { width = width }; }
		}
	}

	public enum KeyCode
	{
		Backspace = 8,
		Return = 13,
		Escape = 27,
		UpArrow = 273,
		F11 = 292
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public int fingerId { get; set; }

		public Vector2 position { get; set; }

		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static bool s_down;

		internal static Vector2 s_position;

		internal static Vector2 s_lastPosition;

		internal static int s_beganFrame = -1;

		internal static int s_endedFrame = -1;

		internal static readonly Dictionary<KeyCode, int> s_pressedFrame = new Dictionary<KeyCode, int>();

		public static bool touchSupported
		{
			get { return true; }
		}

		public static int touchCount
		{
			get { return s_down || Time.frameCount == s_endedFrame ? 1 : 0; }
		}

		public static Touch GetTouch(int index)
		{
			if (index != 0 || touchCount == 0)
			{
				throw new ArgumentException("Index out of bounds.");
			}
			TouchPhase phase = !s_down ? TouchPhase.Ended : Time.frameCount == s_beganFrame ? TouchPhase.Began : s_position != s_lastPosition ? TouchPhase.Moved : TouchPhase.Stationary;
			return new Touch { fingerId = 0, position = s_position, phase = phase };
		}

		public static Vector3 mousePosition
		{
			get { return new Vector3(s_position.x, s_position.y, 0f); }
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && s_down;
		}

		public static bool GetKey(KeyCode key)
		{
			return GetKeyDown(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_pressedFrame.TryGetValue(key, out int frame) && frame == Time.frameCount;
		}

		public static string inputString
		{
			get { return ""; }
		}

		internal static void ResetState()
		{
			s_down = false;
			s_position = s_lastPosition = Vector2.zero;
			s_beganFrame = s_endedFrame = -1;
			s_pressedFrame.Clear();
			TouchScreenKeyboard.s_current = null;
		}
	}

	public class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard s_current;

		public string text { get; private set; }

		public bool active { get; private set; }

		public bool done { get; private set; }

		public bool wasCanceled { get; private set; }

		private TouchScreenKeyboard(string text)
		{
			this.text = text ?? "";
			active = true;
		}

		public static TouchScreenKeyboard Open(string text)
		{
			s_current = new TouchScreenKeyboard(text);
			return s_current;
		}

		internal void Finish(string typed, bool cancel)
		{
			if (!cancel)
			{
				text = typed;
			}
			done = !cancel;
			wasCanceled = cancel;
			active = false;
		}
	}
}

namespace UnityEngine.StandIn
{
	/// <summary>The host's hands: a finger on the screen, a key pressed, text typed on the on-screen keyboard.</summary>
	public static class InputFeed
	{
		public static void Touch(float x, float y)
		{
			if (!Input.s_down)
			{
				Input.s_down = true;
				Input.s_beganFrame = Time.frameCount + 1;
				Input.s_lastPosition = new Vector2(x, y);
			}
			else
			{
				Input.s_lastPosition = Input.s_position;
			}
			Input.s_position = new Vector2(x, y);
		}

		public static void Release()
		{
			if (Input.s_down)
			{
				Input.s_down = false;
				Input.s_endedFrame = Time.frameCount + 1;
			}
		}

		public static void Key(KeyCode key)
		{
			Input.s_pressedFrame[key] = Time.frameCount + 1;
		}

		/// <summary>Types into the open on-screen keyboard and presses Done (or cancels it); false when none is open.</summary>
		public static bool Keyboard(string typed, bool cancel = false)
		{
			TouchScreenKeyboard keyboard = TouchScreenKeyboard.s_current;
			if (keyboard == null || !keyboard.active)
			{
				return false;
			}
			keyboard.Finish(typed, cancel);
			return true;
		}
	}
}
