using System;
using System.Diagnostics;
using System.IO;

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
	}
}
