// Stand-in for UnityEngine.AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy and AndroidJavaRunnable (Unity
// engine, Android bridge). There is no Java VM: a small table of the Java classes the game talks to answers as
// the device would (see AndroidDevice below); any other class or method stores and returns defaults, and
// never throws. A proxy's Invoke calls the C# method of that name on the proxy by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject : IDisposable
	{
		private static readonly Dictionary<string, Dictionary<string, object>> s_statics = new Dictionary<string, Dictionary<string, object>>();

		private readonly string m_className;

		public AndroidJavaObject(string className, params object[] args)
			: this(className)
		{
			AndroidDevice.Construct(this, args ?? new object[0]);
		}

		// A class reference (AndroidJavaClass) or an object made by the device itself: no constructor runs.
		internal AndroidJavaObject(string className)
		{
			m_className = className ?? "";
		}

		internal string ClassName
		{
			get { return m_className; }
		}

		public void Call(string methodName, params object[] args)
		{
			AndroidDevice.Call(this, methodName, args ?? new object[0]);
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			object value;
			return As<FieldType>(StaticFields(m_className).TryGetValue(fieldName ?? "", out value) ? value : AndroidDevice.DefaultStatic(m_className, fieldName));
		}

		public void SetStatic<FieldType>(string fieldName, FieldType val)
		{
			StaticFields(m_className)[fieldName ?? ""] = val;
		}

		public void Dispose()
		{
		}

		internal static Dictionary<string, object> StaticFields(string className)
		{
			Dictionary<string, object> fields;
			if (!s_statics.TryGetValue(className, out fields))
			{
				fields = new Dictionary<string, object>();
				s_statics[className] = fields;
			}
			return fields;
		}

		private static T As<T>(object value)
		{
			if (value is T t)
			{
				return t;
			}
			if (value != null && value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)) && !typeof(T).IsEnum)
			{
				try
				{
					return (T)Convert.ChangeType(value, typeof(T));
				}
				catch (Exception)
				{
				}
			}
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
			: base(className)
		{
		}
	}

	public class AndroidJavaProxy
	{
		public readonly AndroidJavaClass javaInterface;

		public AndroidJavaProxy(string javaInterface)
			: this(new AndroidJavaClass(javaInterface))
		{
		}

		public AndroidJavaProxy(AndroidJavaClass javaInterface)
		{
			this.javaInterface = javaInterface;
		}

		/// <summary>Called by the (stand-in) Java side: runs this proxy's C# method of that name with those arguments.</summary>
		public virtual AndroidJavaObject Invoke(string methodName, object[] args)
		{
			args = args ?? new object[0];
			for (Type t = GetType(); t != null && t != typeof(AndroidJavaProxy); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object[] converted;
					if (m.Name != methodName || !TryConvert(m.GetParameters(), args, out converted))
					{
						continue;
					}
					try
					{
						return m.Invoke(this, converted) as AndroidJavaObject;
					}
					catch (TargetInvocationException e)
					{
						ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
						throw;
					}
				}
			}
			Debug.LogWarning("AndroidJavaProxy: no method " + methodName + " with " + args.Length + " argument(s) on " + GetType().Name + " (" + (javaInterface != null ? javaInterface.ClassName : "?") + ")");
			return null;
		}

		private static bool TryConvert(ParameterInfo[] parameters, object[] args, out object[] converted)
		{
			converted = null;
			if (parameters.Length != args.Length)
			{
				return false;
			}
			object[] result = new object[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				Type p = parameters[i].ParameterType;
				object a = args[i];
				if (a == null)
				{
					if (p.IsValueType)
					{
						return false;
					}
					result[i] = null;
				}
				else if (p.IsInstanceOfType(a))
				{
					result[i] = a;
				}
				else if (p.IsEnum && a is IConvertible)
				{
					result[i] = Enum.ToObject(p, Convert.ToInt64(a));
				}
				else if (a is IConvertible && typeof(IConvertible).IsAssignableFrom(p))
				{
					try
					{
						result[i] = Convert.ChangeType(a, p);
					}
					catch (Exception)
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			converted = result;
			return true;
		}
	}

	// The device's side of the bridge: the Java classes the game uses, answering as a device on which the storage
	// permission is granted. Listener callbacks arrive on a later frame, as the device's UI thread would send them.
	internal static class AndroidDevice
	{
		private const string c_unityPlayer = "com.unity3d.player.UnityPlayer";

		private const string c_activity = "com.unity3d.player.UnityPlayerActivity";

		private static AndroidJavaObject s_activity;

		internal static object DefaultStatic(string className, string fieldName)
		{
			if (className == c_unityPlayer && fieldName == "currentActivity")
			{
				if (s_activity == null)
				{
					s_activity = new AndroidJavaObject(c_activity);
				}
				return s_activity;
			}
			return null;
		}

		internal static void Construct(AndroidJavaObject obj, object[] args)
		{
			switch (obj.ClassName)
			{
				case "com.sellaria.cops.PermissionRequester":
					// Asks for the storage permission: this device grants it (Result.Ok = 0).
					Later(FindProxy(args), "onComplete", new object[] { 0 });
					break;
				case "com.sellaria.cops.SettingsPrompt":
					// Opens the app settings; the player comes back at once.
					Later(FindProxy(args), "onComplete", new object[0]);
					break;
			}
		}

		internal static object Call(AndroidJavaObject obj, string methodName, object[] args)
		{
			if (obj.ClassName == c_activity && methodName == "runOnUiThread")
			{
				foreach (object a in args)
				{
					AndroidJavaRunnable runnable = a as AndroidJavaRunnable;
					if (runnable != null)
					{
						runnable();
					}
				}
				return null;
			}
			if (obj.ClassName == "net.hockeyapp.exampleunityplugin.ExampleClass" && methodName == "forceAppCrash")
			{
				Debug.Log("HockeyApp forceAppCrash: crash reporting is not part of this port; nothing happens.");
				return null;
			}
			return null;
		}

		private static AndroidJavaProxy FindProxy(object[] args)
		{
			foreach (object a in args)
			{
				AndroidJavaProxy proxy = a as AndroidJavaProxy;
				if (proxy != null)
				{
					return proxy;
				}
			}
			return null;
		}

		private static void Later(AndroidJavaProxy proxy, string methodName, object[] args)
		{
			if (proxy != null)
			{
				AndroidUiThread.Post(() => proxy.Invoke(methodName, args));
			}
		}
	}

	// The device's UI thread: runs what was posted to it in the Update of the next frame. Lives on a hidden
	// DontDestroyOnLoad object, made when first needed.
	internal sealed class AndroidUiThread : MonoBehaviour
	{
		private static readonly List<Action> s_queue = new List<Action>();

		private static AndroidUiThread s_instance;

		internal static void Post(Action action)
		{
			if (s_instance == null)
			{
				s_queue.Clear();
				GameObject go = new GameObject("AndroidUiThread");
				go.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<AndroidUiThread>();
			}
			s_queue.Add(action);
		}

		private void Update()
		{
			if (s_instance != this)
			{
				return;
			}
			Action[] due = s_queue.ToArray();
			s_queue.Clear();
			foreach (Action action in due)
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
