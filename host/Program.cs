using System;

namespace Host
{
	public static class Program
	{
		// dotnet run --project host: boots the game and reads the player's commands from standard input.
		public static void Main(string[] args)
		{
			GameHost.Boot(Console.Out);
			GameHost.RunCommands(Console.In, Console.Out);
		}
	}
}
