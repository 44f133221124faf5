// Stand-in for the Unity player's start (Unity is not here): `Player [Load|MapEditor] [--seed N] [--data DIR]` reads one command a line from standard input and prints what happens.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string scene = "Load", dataDir = null;
		int seed = 1;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--seed" && i + 1 < args.Length)
				seed = int.Parse(args[++i]);
			else if (args[i] == "--data" && i + 1 < args.Length)
				dataDir = args[++i];
			else
				scene = args[i];
		}
		Player player = new Player(scene, seed, dataDir);
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0)
				continue;
			Console.WriteLine("> " + line);
			if (line == "quit")
				break;
			Console.Write(player.Run(line));
			Console.Out.Flush();
		}
		return 0;
	}
}
