// The start: runs the game's web API stand-in and the game on the engine stand-in, reading typed
// commands from standard input (see GameConsole for the list).
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		using (GameApiServer server = new GameApiServer(0))
		{
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ARCADE_API_URL")))
			{
				server.Start();
				Environment.SetEnvironmentVariable("ARCADE_API_URL", server.BaseUrl);
			}
			GameConsole console = GameConsole.Start();
			Console.WriteLine("Commands: " + GameConsole.Help);
			string line;
			while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
			{
				string output = console.Execute(line);
				if (output.Length > 0) Console.WriteLine(output);
			}
			Console.WriteLine("[quit]");
		}
		return 0;
	}
}
