// The start: a console program that does Unity's part for the game. It builds the scenes from the game's own
// classes, loads the shipped data, steps frames and takes typed commands from standard input or a file.
// Usage: Player [--data <folder>] [<command file>]   (the data folder also comes from UNITY_DATA_PATH)
using System;
using System.IO;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string script = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--data" && i + 1 < args.Length) EngineHost.DataPath = args[++i];
				else script = args[i];
			}
			Console.WriteLine("data folder: " + EngineHost.DataPath);
			Console.WriteLine(Shell.Help);
			Scenes.Boot();
			EngineHost.Step(2);
			using (TextReader input = script == null ? Console.In : File.OpenText(script))
			{
				new Shell(Console.Out).Run(input);
			}
			return 0;
		}
	}
}
