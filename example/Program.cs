// The example: does the engine's part only. It creates the objects a scene would, drives the
// frame loop, and reads typed commands from standard input:
//   job NAME         call a helper or open a screen the way its caller would, with its input
//                    from input.json in the data folder
//   click NAME [@K]  click the K-th (default first) active object of that name
//   wait SECONDS     run that many seconds of frames
//   show [NAME]      print the active objects, or those under the first of that name
//   press CAPTION    press the GUI button with that caption
//   type TEXT        type into the GUI text field
//   server stop|start stop the server stand-in, or start it again on the same address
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
		var server = new StubServer(System.IO.Path.Combine(dataFolder, "server"));
		server.Start();
		foreach (JsonProperty pref in JsonDocument.Parse(File.ReadAllText(System.IO.Path.Combine(dataFolder, "playerprefs.json"))).RootElement.EnumerateObject()) {
			PlayerPrefs.SetString(pref.Name, pref.Value.GetString());
		}

		// The scene's first object, with the value its inspector would hold.
		var boot = new GameObject("Bootstrap");
		boot.SetActive(false);
		boot.AddComponent<Bootstrap>().m_ServerUrl = server.Url;
		boot.SetActive(true);
		EngineLoop.RealTime = true;
		EngineLoop.Run(1f);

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
					GameObject under = rest.Length == 0 ? null : EngineLoop.Find(rest);
					if (rest.Length > 0 && under == null) {
						Console.WriteLine("no active object named " + rest);
						break;
					}
					Console.Write(EngineLoop.Describe(under));
					break;
				case "press":
					GUI.Press(rest);
					EngineLoop.Frame();
					break;
				case "type":
					GUI.Type(rest);
					EngineLoop.Frame();
					break;
				case "server":
					if (rest == "stop") {
						server.Stop();
					} else {
						server.Start();
					}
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

	private static void Click(string rest)
	{
		int nth = 1;
		int at = rest.LastIndexOf(" @", StringComparison.Ordinal);
		if (at >= 0) {
			nth = int.Parse(rest.Substring(at + 2));
			rest = rest.Substring(0, at);
		}
		string refused = EngineLoop.Click(rest, nth);
		if (refused != null) {
			Console.WriteLine(refused);
		}
	}
}
