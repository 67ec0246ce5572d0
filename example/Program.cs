using System;
using System.IO;
using System.Linq;

/// <summary>
/// Starts the game and runs the commands read from standard input or from the file named on the command
/// line. --beta and --fps switch on Globals.Beta and Globals.ShowFPS.
/// </summary>
static class Program
{
	static void Main(string[] args)
	{
		Globals.Beta = args.Contains("--beta");
		Globals.ShowFPS = args.Contains("--fps");
		string file = args.FirstOrDefault(a => !a.StartsWith("--"));
		TextReader input = file != null ? File.OpenText(file) : Console.In;
		Host.Start("PlayerPrefs.json");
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
