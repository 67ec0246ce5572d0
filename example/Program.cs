using System;
using System.IO;
using System.Linq;

/// <summary>
/// Starts the game and runs the commands read from standard input or from the file named on the command
/// line. --beta and --fps switch on Globals.Beta and Globals.ShowFPS; --world N starts in the world scene with
/// its test vehicle N, as when that scene is played on its own.
/// </summary>
static class Program
{
	static void Main(string[] args)
	{
		Globals.Beta = args.Contains("--beta");
		Globals.ShowFPS = args.Contains("--fps");
		int world = Array.IndexOf(args, "--world");
		if (world >= 0)
			WorldScene.TestVehicle = int.Parse(args[world + 1]);
		string file = args.Where((a, i) => !a.StartsWith("--") && (world < 0 || i != world + 1)).FirstOrDefault();
		TextReader input = file != null ? File.OpenText(file) : Console.In;
		Host.Start("PlayerPrefs.json", "GameServer.json", world >= 0 ? "IW_World" : "menu");
		string line;
		while ((line = input.ReadLine()) != null)
		{
			if (file != null)
				Console.WriteLine("> " + line);
			if (!Host.Run(line))
				break;
		}
		Host.Server.Dispose();
	}
}
