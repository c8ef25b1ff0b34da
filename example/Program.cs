// The start: plays the engine's part for the game's scripts and reads the player's commands (see README).
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		GameHost host = new GameHost(GameOptions.FromArgs(args));
		host.Boot();
		string line;
		while (!host.HasQuit && (line = Console.ReadLine()) != null)
		{
			host.Execute(line);
		}
		return 0;
	}
}
