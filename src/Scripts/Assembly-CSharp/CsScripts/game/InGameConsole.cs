/*
 * Runs typed console text as a static or instance method call through reflection. While F11 has
 * the bar open, Update collects keystrokes and on Return hands the text to ParseAndRun.
 * ParseAndRun lets ParseAlias swap a leading alias from CommandAlias for its Class.Method path,
 * then RunCommand finds and invokes the target. OnGUI draws the bar. Start destroys the component,
 * while the static keyboard entry points stay callable.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System;

[ExecuteInEditMode]
public class InGameConsole : MonoBehaviour
{
	private const string extractAliasRegex = @"\w+";
	/// <summary>
	/// Matches the first Class.Method or Namespace.Class.Method. extractFuncRegex takes everything
	/// from the first opening parenthesis to a closing one at the very end. extractArgsRegex splits
	/// that text on commas while keeping a nested call like f(a) whole.
	/// </summary>
	private const string extractFuncNameRegex = @"(\w+\.)?\w+\.\w+";
	private const string extractFuncRegex = @"\b[^()]+\((.*)\)$";
	private const string extractArgsRegex = @"([^,]+\(.+?\))|([^,]+)";

	private bool m_showCommandLine;
	private string m_input = string.Empty;
	private string m_lastInput = string.Empty;

    void Start()
    {
        Destroy(this);
    }

    public static void ForceAppCrash()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject jo = new AndroidJavaObject("net.hockeyapp.exampleunityplugin.ExampleClass");
        jo.Call("forceAppCrash", new object[] { currentActivity });
    }

    private static void ParseAndRun(string text)
    {
        string parsedFunc = ParseAlias(text);
        RunCommand(parsedFunc);
    }

	void Update()
	{
		if(UnityEngine.Input.GetKeyDown(KeyCode.F11))
		{
			m_showCommandLine = !m_showCommandLine;
		}
		
		if(m_showCommandLine)
		{
			if(Input.GetKeyDown(KeyCode.UpArrow))
			{
				m_input = m_lastInput;
			}
			
			if(Input.GetKeyDown(KeyCode.Backspace))
			{
				if(m_input.Length > 0)
				{
					m_input = m_input.Remove(m_input.Length - 1);
				}

				// Returning here keeps the backspace character that inputString reports this frame
				// from being appended.
				return;
			}
			
			if(Input.GetKey(KeyCode.Backspace))
			{
				return;
			}

			if(Input.GetKeyDown(KeyCode.Return))
			{
				try
				{
					ParseAndRun(m_input);
				}
				catch(Exception)
				{
				}
				finally
				{
					// Runs even when the command throws, so the bar always clears and UpArrow can
					// recall the text.
					m_lastInput = m_input;
					m_input = string.Empty;
				}

				return;
			}

			m_input += UnityEngine.Input.inputString;
		}
	}
	
	private static string ParseAlias(string input)
	{
		Match aliasMatch = Regex.Match(input, extractAliasRegex);

		if(CommandAlias.s_aliasMap.ContainsKey(aliasMatch.Value.ToLower()))
		{
			// Replaces every occurrence of the word in its typed casing, not just the first.
			// Example: SETRANK(5) finds key setrank and becomes PlayerStatsManager.SetRank(5).
			return input.Replace(aliasMatch.Value, CommandAlias.s_aliasMap[aliasMatch.Value.ToLower()]);
		}
		
		return input;
	}

	private static void RunCommand(string command)
	{
		Match funcNameMatch = Regex.Match(command, extractFuncNameRegex);

		if(string.IsNullOrEmpty(funcNameMatch.Value))
		{
			return;
		}

		Match classAndMethodMatch = Regex.Match(command, extractFuncRegex);
		string args = classAndMethodMatch.Groups[1].Value;
		MatchCollection argsMatch = Regex.Matches(args, extractArgsRegex);
		
		string[] funcName_arr = funcNameMatch.Value.Split(new char[] { '.' });
		string funcName = funcName_arr[funcName_arr.Length - 1];
		// Trace for PlayerStatsManager.SetRank(5): funcName is SetRank, className is
		// PlayerStatsManager and args is "5". Arguments stay untrimmed strings, so the target's
		// parameters must accept strings; empty parentheses give zero arguments.
		string className = funcNameMatch.Value.Remove(funcNameMatch.Value.LastIndexOf(funcName) - 1);

		object[] argsValues = new object[argsMatch.Count];

		for(int i = 0; i < argsValues.Length; i++)
		{
			argsValues[i] = argsMatch[i].Value;
		}

		// Ignores case and returns null instead of throwing; an unqualified name only finds types
		// in the calling assembly or mscorlib.
		Type classType = Type.GetType(className, false, true);

		if(classType == null)
		{
			throw new Exception("Class Name not found");
		}

		// static method
		System.Reflection.MethodInfo methodInfo = classType.GetMethod(funcName, System.Reflection.BindingFlags.Static | 
		                                                                        System.Reflection.BindingFlags.Public |
		                                                                        System.Reflection.BindingFlags.IgnoreCase);

		if(methodInfo != null)
		{
			methodInfo.Invoke(null, argsValues);
		}
        else
        {
            // singleton
            object obj = FindObjectOfType(classType);

            if (obj == null)
            {
                // static property
                System.Reflection.PropertyInfo propInfo = Sellaria.ReflectionUtils.GetStaticPropertyInfo(classType, funcName);
                propInfo.GetValue(obj, argsValues);

                return;
            }

			methodInfo = classType.GetMethod(funcName, System.Reflection.BindingFlags.Public |
			                                           System.Reflection.BindingFlags.Instance |
			                                           System.Reflection.BindingFlags.IgnoreCase);

			if(methodInfo == null)
			{
				throw new Exception("Method Name not found");
			}
			
			methodInfo.Invoke(obj, argsValues);
		}
	}

	void OnGUI()
	{
		if(m_showCommandLine)
		{			
			GUI.TextArea(new Rect(0, 0, Screen.width, 30), "> " + m_input);
		}
	}

	private static void OnValueChanged(string value)
	{
		ParseAndRun(value);
		// If ParseAndRun throws, the keyboard is not reopened.
		EnableVirtualKeyboard();
	}

	public static void EnableVirtualKeyboard()
	{
		KeyboardHandler.InstanceLazy.SetKeyboard(TouchScreenKeyboard.Open(string.Empty), OnValueChanged);
	}

	public static void DisableVirtualKeyboard()
	{
		KeyboardHandler.InstanceLazy.SetKeyboard(null, null);
	}
}
