/*
 * Shadows UnityEngine.Debug for code in the global namespace, so calls written as Debug.Log and
 * similar bind here instead. Every logging, drawing and break method carries
 * Conditional("UNITY_EDITOR"). The compiler therefore drops calls to them unless that symbol is
 * defined where the call is compiled, and their bodies are empty either way. Only
 * developerConsoleVisible reaches Unity.
 */
using System;
using System.Diagnostics;
using UnityEngine;

public class Debug
{
	/// <summary>
	/// Always false, so code gated on this property never takes its debug branch, whatever the
	/// build.
	/// </summary>
	public static bool isDebugBuild
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Because of the attribute, argument expressions at call sites are not evaluated when
	/// UNITY_EDITOR is undefined, so side effects inside those arguments vanish too.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	public static void Log(string message)
	{
	}

	[Conditional("UNITY_EDITOR")]
	public static void Log(string message, UnityEngine.Object obj)
	{
	}

	[Conditional("UNITY_EDITOR")]
	public static void Log(object message)
	{
	}

	[Conditional("UNITY_EDITOR")]
	public static void Log(object message, UnityEngine.Object context)
	{
	}

	[Conditional("UNITY_EDITOR")]
	public static void LogWarning(string message)
	{
	}

	[Conditional("UNITY_EDITOR")]
	public static void LogWarning(string message, UnityEngine.Object obj)
	{
	}

	[Conditional("UNITY_EDITOR")]
	public static void LogWarning(object message)
	{
	}

	[Conditional("UNITY_EDITOR")]
	public static void LogWarning(object message, UnityEngine.Object context)
	{
	}

	[Conditional("UNITY_EDITOR")]
	public static void LogError(string message)
	{
	}

	[Conditional("UNITY_EDITOR")]
	public static void LogError(string message, UnityEngine.Object obj)
	{
	}

	[Conditional("UNITY_EDITOR")]
	public static void LogError(object message)
	{
	}

	[Conditional("UNITY_EDITOR")]
	public static void LogError(object message, UnityEngine.Object context)
	{
	}

	[Conditional("UNITY_EDITOR")]
	public static void LogError(Exception e)
	{
	}

	[Conditional("UNITY_EDITOR")]
	public static void LogException(Exception e)
	{
	}

	[Conditional("UNITY_EDITOR")]
	public static void DrawLine(Vector3 start, Vector3 end)
	{
	}

	[Conditional("UNITY_EDITOR")]
	public static void DrawLine(Vector3 start, Vector3 end, Color color)
	{
	}

	[Conditional("UNITY_EDITOR")]
	public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
	{
	}

	[Conditional("UNITY_EDITOR")]
	public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
	{
	}

	[Conditional("UNITY_EDITOR")]
	public static void DrawRay(Vector3 start, Vector3 dir)
	{
	}

	[Conditional("UNITY_EDITOR")]
	public static void DrawRay(Vector3 start, Vector3 dir, Color color)
	{
	}

	[Conditional("UNITY_EDITOR")]
	public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
	{
	}

	[Conditional("UNITY_EDITOR")]
	public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest)
	{
	}

	[Conditional("UNITY_EDITOR")]
	public static void Break()
	{
	}

	public static bool developerConsoleVisible
	{
		get
		{
			// Forwards to Unity's own property; the bare class name would resolve to this class,
			// hence the full UnityEngine qualifier.
			return UnityEngine.Debug.developerConsoleVisible;
		}
		set
		{
			UnityEngine.Debug.developerConsoleVisible = value;
		}
	}

	[Conditional("UNITY_EDITOR")]
	public static void ClearDeveloperConsole()
	{
	}
}
