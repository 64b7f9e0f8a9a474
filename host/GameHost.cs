using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
	// Does Unity's part of the start and stands for the player's hands and eyes: typed commands drive the game.
	public static class GameHost
	{
		private static TextWriter s_out = Console.Out;

		// Registers the scene builders, loads scene 0 and runs its first frame.
		public static void Boot(TextWriter output = null)
		{
			s_out = output ?? Console.Out;
			Engine.LogSink = (type, message) => s_out.WriteLine((type == LogType.Log ? "" : "[" + type + "] ") + message);
			SceneBuilders.Register();
			UnityEngine.SceneManagement.SceneManager.LoadScene(0);
			Engine.Frame();
		}

		public static void RunCommands(TextReader input, TextWriter output)
		{
			string line;
			while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
			{
				if (!Execute(line))
				{
					break;
				}
			}
			output.Flush();
		}

		// Runs one typed command; false on quit.
		public static bool Execute(string line)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				return true;
			}
			s_out.WriteLine("> " + line);
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			string rest = line.Substring(words[0].Length).Trim();
			try
			{
				switch (words[0])
				{
					case "quit":
						return false;
					case "wait":
						Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
						break;
					case "tap":
						Tap(rest);
						break;
					case "call":
						Call(words.Skip(1).ToArray());
						break;
					case "touch":
						InputFeed.Touch(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
						Engine.Frame();
						break;
					case "release":
						InputFeed.Release();
						Engine.Frame();
						break;
					case "key":
						InputFeed.Key((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
						Engine.Frame();
						Engine.Frame();
						break;
					case "type":
						s_out.WriteLine(InputFeed.Keyboard(rest) ? "typed on the keyboard" : "no keyboard is open");
						Engine.Frame();
						break;
					case "screen":
						s_out.Write(Screen(rest));
						break;
					default:
						s_out.WriteLine("unknown command: " + words[0] + " (wait, tap, call, touch, release, key, type, screen, quit)");
						break;
				}
			}
			catch (Exception e)
			{
				s_out.WriteLine("error: " + e.Message);
			}
			return !Engine.QuitRequested;
		}

		// Presses the active, interactable Button named NAME (or ending in the path NAME; NAME#N: the N-th such).
		private static void Tap(string name)
		{
			int index = 1;
			int hash = name.LastIndexOf('#');
			if (hash > 0)
			{
				index = int.Parse(name.Substring(hash + 1), CultureInfo.InvariantCulture);
				name = name.Substring(0, hash);
			}
			Button button = Object.FindObjectsOfType<Button>().Where(b => Matches(b.transform, name) && b.IsActive() && b.IsInteractable()).Skip(index - 1).FirstOrDefault();
			if (button == null)
			{
				s_out.WriteLine("no active button " + name + (hash > 0 ? " #" + index : ""));
				return;
			}
			button.onClick.Invoke();
			Engine.Frame();
		}

		private static bool Matches(Transform t, string path)
		{
			string[] parts = path.Split('/');
			for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
			{
				if (t == null || t.name != parts[i])
				{
					return false;
				}
			}
			return true;
		}

		// call TYPE.METHOD [ARGS]: what a scene-wired button does, on the live TYPE component (or a static method).
		private static void Call(string[] words)
		{
			int dot = words[0].LastIndexOf('.');
			string typeName = words[0].Substring(0, dot);
			string methodName = words[0].Substring(dot + 1);
			Type type = FindType(typeName);
			if (type == null)
			{
				s_out.WriteLine("no type " + typeName);
				return;
			}
			string[] args = words.Skip(1).ToArray();
			MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy)
				.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length);
			if (method == null)
			{
				s_out.WriteLine("no method " + methodName + " with " + args.Length + " arguments on " + typeName);
				return;
			}
			object target = null;
			if (!method.IsStatic)
			{
				target = Object.FindObjectOfType(type) ?? Resources.FindObjectsOfTypeAll(type).FirstOrDefault();
				if (target == null)
				{
					s_out.WriteLine("no live " + typeName);
					return;
				}
			}
			ParameterInfo[] parameters = method.GetParameters();
			object[] values = new object[parameters.Length];
			for (int i = 0; i < parameters.Length; i++)
			{
				values[i] = i < args.Length ? Convert(args[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
			}
			object result = method.Invoke(target, values);
			if (method.ReturnType != typeof(void))
			{
				s_out.WriteLine("= " + (result ?? "null"));
			}
			Engine.Frame();
		}

		private static object Convert(string text, Type type)
		{
			if (type.IsEnum)
			{
				return Enum.Parse(type, text, true);
			}
			if (type == typeof(string))
			{
				return text;
			}
			if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
			{
				GameObject go = GameObject.Find(text);
				return type == typeof(GameObject) ? go : go?.GetComponent(type);
			}
			return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		private static Type FindType(string name)
		{
			foreach (Assembly assembly in new[] { typeof(MonoSingleton<>).Assembly, typeof(Object).Assembly })
			{
				Type type = assembly.GetType(name) ?? assembly.GetTypes().FirstOrDefault(t => t.Name == name);
				if (type != null)
				{
					return type;
				}
			}
			return null;
		}

		// screen [NAME]: the active objects of the loaded scenes (or under NAME) with their Text, Button, Toggle,
		// Image and Rigidbody state and the game's components.
		public static string Screen(string root = "")
		{
			StringBuilder sb = new StringBuilder();
			foreach (GameObject go in Engine.RootGameObjects())
			{
				if (string.IsNullOrEmpty(root))
				{
					Describe(go.transform, 0, sb);
				}
				else
				{
					foreach (Transform t in go.GetComponentsInChildren<Transform>())
					{
						if (Matches(t, root))
						{
							Describe(t, 0, sb);
						}
					}
				}
			}
			return sb.ToString();
		}

		// One line per active object that shows something or holds such objects (blank placeholders are left out).
		private static void Describe(Transform t, int depth, StringBuilder sb)
		{
			GameObject go = t.gameObject;
			if (!go.activeSelf || (go.hideFlags & HideFlags.HideInHierarchy) != 0)
			{
				return;
			}
			StringBuilder line = new StringBuilder();
			foreach (Component c in go.GetComponents<Component>())
			{
				switch (c)
				{
					case Text text:
						line.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
						break;
					case Button button:
						line.Append(button.interactable ? " [button]" : " [button, disabled]");
						break;
					case Toggle toggle:
						line.Append(toggle.isOn ? " [toggle on]" : " [toggle off]");
						break;
					case Image image:
						if (image.fillAmount < 1f)
						{
							line.Append(" [fill ").Append(image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture)).Append(']');
						}
						break;
					case Rigidbody body:
						line.Append(" [at ").Append(body.position.ToString()).Append(", ")
							.Append((body.velocity.magnitude * 3.6f).ToString("0", CultureInfo.InvariantCulture)).Append(" km/h]");
						break;
					case MonoBehaviour behaviour when behaviour.GetType().Assembly == typeof(MonoSingleton<>).Assembly:
						line.Append(" <").Append(behaviour.GetType().Name).Append(behaviour.enabled ? "" : " disabled").Append('>');
						break;
				}
			}
			StringBuilder children = new StringBuilder();
			foreach (Transform child in t)
			{
				Describe(child, depth + 1, children);
			}
			if (line.Length > 0 || children.Length > 0 || depth == 0)
			{
				sb.Append(' ', depth * 2).Append(go.name).Append(line).Append('\n').Append(children);
			}
		}
	}
}
