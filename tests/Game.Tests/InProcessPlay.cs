using System;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
	[CollectionDefinition("in-process", DisableParallelization = true)]
	public class InProcessCollection
	{
	}

	// The game started inside the test process, the way the host starts it, for tests that make their own
	// calls on a stand-in (e.g. billing answering paid) between typed commands. Tests using it belong to the
	// "in-process" collection.
	public sealed class InProcessPlay
	{
		private readonly StringWriter m_output = new StringWriter();

		public readonly string DataDir = Path.Combine(Path.GetTempPath(), "police-patrol-tests", Guid.NewGuid().ToString("N"));

		public InProcessPlay()
		{
			Engine.Reset();
			UnityEngine.Random.InitState(11);
			Directory.CreateDirectory(DataDir);
			Application.persistentDataPath = DataDir;
			GameHost.Boot(m_output);
		}

		// Types the commands and returns what the game printed meanwhile.
		public string Run(params string[] commands)
		{
			int start = m_output.GetStringBuilder().Length;
			foreach (string command in commands)
			{
				GameHost.Execute(command);
			}
			return m_output.ToString().Substring(start);
		}
	}
}
