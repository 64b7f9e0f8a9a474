using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
	// Starts the game the way the player does (the host program) on a fresh data folder, types the
	// commands in and returns what it printed.
	public sealed class Play
	{
		public readonly string DataDir = Path.Combine(Path.GetTempPath(), "police-patrol-tests", Guid.NewGuid().ToString("N"));

		public string Run(params string[] commands)
		{
			Directory.CreateDirectory(DataDir);
			ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				WorkingDirectory = AppContext.BaseDirectory
			};
			start.Environment["GAME_DATA_DIR"] = DataDir;
			using (Process process = Process.Start(start))
			{
				process.StandardInput.WriteLine(string.Join("\n", commands));
				process.StandardInput.WriteLine("quit");
				process.StandardInput.Close();
				string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
				process.WaitForExit();
				return output;
			}
		}

		// The commands of FIRST followed by REST (commands or arrays of commands).
		public static string[] Then(string[] first, params object[] rest)
		{
			return first.Concat(rest.SelectMany(r => r as string[] ?? new[] { (string)r })).ToArray();
		}

		// What the INDEX-th typed COMMAND printed (up to the next command).
		public static string At(string output, string command, int index = 0)
		{
			string marker = "> " + command + "\n";
			int start = -1;
			for (int i = 0; i <= index; i++)
			{
				start = output.IndexOf(marker, start + 1, StringComparison.Ordinal);
				Assert.True(start >= 0, "no command \"" + command + "\" #" + index + " in:\n" + output);
			}
			start += marker.Length;
			int end = output.IndexOf("\n> ", start - 1, StringComparison.Ordinal);
			return end < 0 ? output.Substring(start) : output.Substring(start, end + 1 - start);
		}
	}
}
