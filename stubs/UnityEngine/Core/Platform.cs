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
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public static class Time
	{
		internal static float s_time;

		internal static float s_deltaTime;

		internal static float s_unscaledTime;

		internal static float s_unscaledDeltaTime;

		internal static float s_fixedTime;

		internal static float s_realtime;

		internal static float s_timeSinceLevelLoadStart;

		internal static int s_frameCount;

		private static float s_timeScale = 1f;

		private static float s_fixedDeltaTime = 0.02f;

		public static float time
		{
			get { return Engine.InFixedStep ? s_fixedTime : s_time; }
		}

		public static float deltaTime
		{
			get { return Engine.InFixedStep ? s_fixedDeltaTime : s_deltaTime; }
		}

		public static float smoothDeltaTime
		{
			get { return deltaTime; }
		}

		public static float unscaledTime
		{
			get { return s_unscaledTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return s_unscaledDeltaTime; }
		}

		public static float fixedTime
		{
			get { return s_fixedTime; }
		}

		public static float fixedUnscaledDeltaTime
		{
			get { return s_timeScale == 0f ? s_fixedDeltaTime : s_fixedDeltaTime / s_timeScale; }
		}

		public static float fixedDeltaTime
		{
			get { return s_fixedDeltaTime; }
			set { s_fixedDeltaTime = Math.Max(0.0001f, value); }
		}

		public static float maximumDeltaTime { get; set; } = 0.3333333f;

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = Math.Max(0f, value); }
		}

		public static float realtimeSinceStartup
		{
			get { return s_realtime; }
		}

		public static float timeSinceLevelLoad
		{
			get { return s_time - s_timeSinceLevelLoadStart; }
		}

		public static int frameCount
		{
			get { return s_frameCount; }
		}

		public static int captureFramerate { get; set; }

		internal static void Advance(float realSeconds)
		{
			s_frameCount++;
			s_unscaledDeltaTime = realSeconds;
			s_unscaledTime += realSeconds;
			s_realtime += realSeconds;
			s_deltaTime = Math.Min(realSeconds, maximumDeltaTime) * s_timeScale;
			s_time += s_deltaTime;
		}

		internal static void ResetClock()
		{
			s_time = s_deltaTime = s_unscaledTime = s_unscaledDeltaTime = s_fixedTime = s_realtime = s_timeSinceLevelLoadStart = 0f;
			s_frameCount = 0;
			s_timeScale = 1f;
			s_fixedDeltaTime = 0.02f;
		}
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		private static string s_persistentDataPath;

		/// <summary>The URLs OpenURL was asked to open (no browser here).</summary>
		public static readonly List<string> OpenedUrls = new List<string>();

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
						dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", companyName, productName);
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

		public static string dataPath
		{
			get { return AppContext.BaseDirectory; }
		}

		public static string streamingAssetsPath
		{
			get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
		}

		public static string temporaryCachePath
		{
			get { return Path.GetTempPath(); }
		}

		public static string companyName
		{
			get { return "Sellaria"; }
		}

		public static string productName
		{
			get { return "PolicePatrol"; }
		}

		public static string identifier
		{
			get { return "com.sellaria.cops"; }
		}

		public static string bundleIdentifier
		{
			get { return identifier; }
		}

		public static string version
		{
			get { return "1.0"; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isMobilePlatform
		{
			get { return true; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static NetworkReachability internetReachability
		{
			get { return NetworkReachability.NotReachable; }
		}

		public static int targetFrameRate { get; set; } = 30;

		public static bool runInBackground { get; set; }

		public static void Quit()
		{
			Engine.Broadcast("OnApplicationQuit");
			Engine.QuitRequested = true;
			Debug.Log("Application.Quit");
		}

		public static void OpenURL(string url)
		{
			OpenedUrls.Add(url);
			Debug.Log("Application.OpenURL " + url);
		}

		internal static void RaiseLog(string message, LogType type)
		{
			logMessageReceived?.Invoke(message, "", type);
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild
		{
			get { return false; }
		}

		public static bool developerConsoleVisible { get; set; }

		public static void Log(object message)
		{
			Engine.Log(LogType.Log, message == null ? "Null" : message.ToString());
		}

		public static void Log(object message, Object context)
		{
			Log(message);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Log(string.Format(format, args));
		}

		public static void LogWarning(object message)
		{
			Engine.Log(LogType.Warning, message == null ? "Null" : message.ToString());
		}

		public static void LogWarning(object message, Object context)
		{
			LogWarning(message);
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			LogWarning(string.Format(format, args));
		}

		public static void LogError(object message)
		{
			Engine.Log(LogType.Error, message == null ? "Null" : message.ToString());
		}

		public static void LogError(object message, Object context)
		{
			LogError(message);
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			LogError(string.Format(format, args));
		}

		public static void LogException(Exception exception)
		{
			Engine.Log(LogType.Exception, exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
		}

		public static void LogException(Exception exception, Object context)
		{
			LogException(exception);
		}

		public static void Assert(bool condition)
		{
			if (!condition)
			{
				Engine.Log(LogType.Assert, "Assertion failed");
			}
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition)
			{
				Engine.Log(LogType.Assert, "Assertion failed: " + message);
			}
		}

		public static void DrawLine(Vector3 start, Vector3 end)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true)
		{
		}

		public static void Break()
		{
		}
	}

	public struct Resolution
	{
		public int width { get; set; }

		public int height { get; set; }

		public int refreshRate { get; set; }

		public override string ToString()
		{
			return width + " x " + height + " @ " + refreshRate + "Hz";
		}
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
		Landscape = 3
	}

	public static class Screen
	{
		public static int width { get; set; } = 1920;

		public static int height { get; set; } = 1080;

		public static float dpi { get; set; } = 320f;

		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

		public static int sleepTimeout { get; set; }

		public static bool fullScreen { get; set; } = true;

		public static Resolution currentResolution
		{
			get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
		}

		public static void SetResolution(int w, int h, bool fullscreen)
		{
			width = w;
			height = h;
			fullScreen = fullscreen;
		}
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		A = 97,
		Delete = 127,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		F1 = 282,
		F11 = 292,
		F12 = 293,
		Mouse0 = 323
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

		public Vector2 rawPosition { get; set; }

		public Vector2 deltaPosition { get; set; }

		public float deltaTime { get; set; }

		public int tapCount { get; set; }

		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static bool s_down;

		internal static Vector2 s_position;

		internal static Vector2 s_lastPosition;

		internal static int s_beganFrame = -1;

		internal static int s_endedFrame = -1;

		internal static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();

		internal static readonly Dictionary<KeyCode, int> s_pressedFrame = new Dictionary<KeyCode, int>();

		internal static readonly Dictionary<KeyCode, int> s_releasedFrame = new Dictionary<KeyCode, int>();

		internal static string s_inputString = "";

		internal static int s_inputStringFrame = -1;

		public static bool touchSupported
		{
			get { return true; }
		}

		public static bool multiTouchEnabled { get; set; }

		public static bool mousePresent
		{
			get { return false; }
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
			return new Touch { fingerId = 0, position = s_position, rawPosition = s_position, deltaPosition = s_position - s_lastPosition, deltaTime = Time.unscaledDeltaTime, tapCount = 1, phase = phase };
		}

		public static Touch[] touches
		{
			get { return touchCount == 0 ? new Touch[0] : new[] { GetTouch(0) }; }
		}

		public static Vector3 mousePosition
		{
			get { return new Vector3(s_position.x, s_position.y, 0f); }
		}

		public static Vector3 acceleration
		{
			get { return Vector3.zero; }
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && s_down;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && s_down && Time.frameCount == s_beganFrame;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && !s_down && Time.frameCount == s_endedFrame;
		}

		public static bool GetKey(KeyCode key)
		{
			return s_held.Contains(key) || GetKeyDown(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_pressedFrame.TryGetValue(key, out int frame) && frame == Time.frameCount;
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return s_releasedFrame.TryGetValue(key, out int frame) && frame == Time.frameCount;
		}

		public static bool anyKeyDown
		{
			get { return s_pressedFrame.ContainsValue(Time.frameCount) || GetMouseButtonDown(0); }
		}

		public static bool anyKey
		{
			get { return s_held.Count > 0 || s_down || anyKeyDown; }
		}

		public static string inputString
		{
			get { return Time.frameCount == s_inputStringFrame ? s_inputString : ""; }
		}

		public static float GetAxis(string axisName)
		{
			return 0f;
		}

		public static float GetAxisRaw(string axisName)
		{
			return 0f;
		}

		public static bool GetButton(string buttonName)
		{
			return false;
		}

		public static bool GetButtonDown(string buttonName)
		{
			return false;
		}

		internal static void ResetState()
		{
			s_down = false;
			s_position = s_lastPosition = Vector2.zero;
			s_beganFrame = s_endedFrame = s_inputStringFrame = -1;
			s_held.Clear();
			s_pressedFrame.Clear();
			s_releasedFrame.Clear();
			s_inputString = "";
			TouchScreenKeyboard.s_current = null;
		}
	}

	public enum TouchScreenKeyboardType
	{
		Default = 0,
		ASCIICapable = 1,
		NumbersAndPunctuation = 2,
		URL = 3,
		NumberPad = 4,
		PhonePad = 5,
		NamePhonePad = 6,
		EmailAddress = 7
	}

	public class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard s_current;

		public enum Status
		{
			Visible = 0,
			Done = 1,
			Canceled = 2,
			LostFocus = 3
		}

		public string text { get; set; }

		public bool active { get; set; }

		public bool done { get; private set; }

		public bool wasCanceled { get; private set; }

		public Status status
		{
			get { return done ? Status.Done : wasCanceled ? Status.Canceled : Status.Visible; }
		}

		public static bool isSupported
		{
			get { return true; }
		}

		public static bool visible
		{
			get { return s_current != null && s_current.active; }
		}

		public static bool hideInput { get; set; }

		private TouchScreenKeyboard(string text)
		{
			this.text = text ?? "";
			active = true;
		}

		public static TouchScreenKeyboard Open(string text)
		{
			return Open(text, TouchScreenKeyboardType.Default);
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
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
			Input.s_releasedFrame[key] = Time.frameCount + 2;
		}

		public static void Text(string typed)
		{
			Input.s_inputString = typed;
			Input.s_inputStringFrame = Time.frameCount + 1;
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
