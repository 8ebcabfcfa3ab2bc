// The example: does the engine's part only. It creates the objects a scene would, drives the
// frame loop, and reads typed commands from standard input:
//   job NAME         call a helper or open a screen the way its caller would, with its input
//                    from input.json in the data folder
//   click NAME [@K]  click the K-th (default first) active object of that name
//   wait SECONDS     run that many seconds of frames
//   show             print the active objects
//   quit
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string dataFolder = args.Length > 0 ? args[0] : System.IO.Path.Combine("example", "data");
		var input = JsonDocument.Parse(File.ReadAllText(System.IO.Path.Combine(dataFolder, "input.json"))).RootElement;
		var jobs = new Jobs(input);
		new GameObject("Bootstrap").AddComponent<Bootstrap>();
		EngineLoop.Frame();

		string line;
		while ((line = Console.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) {
				continue;
			}
			Console.WriteLine("> " + line);
			int space = line.IndexOf(' ');
			string command = space < 0 ? line : line.Substring(0, space);
			string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
			try {
				switch (command) {
				case "job":
					jobs.Run(rest);
					break;
				case "click":
					Click(rest);
					break;
				case "wait":
					EngineLoop.Run(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture));
					break;
				case "show":
					Console.Write(EngineLoop.Describe());
					break;
				case "quit":
					return 0;
				default:
					Console.WriteLine("unknown command: " + command);
					break;
				}
			} catch (Exception e) {
				Console.WriteLine("failed: " + e);
			}
		}
		return 0;
	}

	/// <summary>What the UI camera does on a tap: the object gets OnClick, if its collider takes it.</summary>
	private static void Click(string rest)
	{
		int nth = 1;
		int at = rest.LastIndexOf(" @", StringComparison.Ordinal);
		if (at >= 0) {
			nth = int.Parse(rest.Substring(at + 2));
			rest = rest.Substring(0, at);
		}
		int seen = 0;
		GameObject target = EngineLoop.Find(o => o.name == rest && ++seen == nth);
		if (target == null) {
			Console.WriteLine("no active object named " + rest);
			return;
		}
		Collider collider = target.GetComponent<Collider>();
		if (collider != null && !collider.enabled) {
			Console.WriteLine(rest + " does not take clicks");
			return;
		}
		target.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		EngineLoop.Frame();
	}
}
