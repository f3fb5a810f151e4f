// The host program: what the Unity player would do for the game. It registers the scenes built in
// Scenes.cs, starts scene 0, runs the frame loop and feeds it the input read from typed commands.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Example {

public static class Program {
	/// <summary>
	/// One frame at 60 frames a second; Run turns seconds into whole frames of this length, so each
	/// command moves the game forward in fixed steps.
	/// </summary>
	const float Dt = 1 / 60f;
	const string Help = "commands: tap X Y | press X Y | release | drag X1 Y1 X2 Y2 | key NAME | hold NAME SECONDS | wait SECONDS | screen | state | help | quit\n"
		+ "(screen points in pixels from the bottom left; the screen is 1280x720)";

	/// <summary>
	/// Scene 0 runs for 1.5 seconds (90 frames) before the first command is read. The loop stops on
	/// a quit request from the game, at end of input, or on a quit command.
	/// </summary>
	public static int Main() {
		Scenes.Register();
		Engine.sceneLoaded = i => Console.WriteLine("[scene " + i + " " + Engine.sceneNames[i] + " loaded]");
		Console.WriteLine(Help);
		Engine.Start(Scenes.Boot);
		Run(1.5f);
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null) {
			// A null separator splits on any whitespace, and empty entries are dropped, so blank
			// lines are skipped.
			string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) continue;
			// A bad number, a missing word or an unknown key name prints the help and the loop
			// goes on; any other exception ends the program.
			try {
				if (!Command(w)) break;
			} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) {
				Console.WriteLine("? " + line + "\n" + Help);
			}
		}
		return 0;
	}

	/// <summary>
	/// Invariant culture, so 0.5 parses the same whatever the machine's locale.
	/// </summary>
	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static bool Command(string[] w) {
		switch (w[0]) {
			case "tap":
				// A tap holds the button at the point for 0.1 seconds (6 frames), then releases it
				// there and lets 0.2 seconds (12 frames) pass.
				Input.SetMouse(new Vector2(F(w[1]), F(w[2])), true); Run(0.1f);
				Input.SetMouse(new Vector2(F(w[1]), F(w[2])), false); Run(0.2f);
				break;
			case "press": Input.SetMouse(new Vector2(F(w[1]), F(w[2])), true); Run(Dt); break;
			case "release": Input.SetMouse(Input.mousePosition, false); Run(Dt); break;
			case "drag": {
				Vector2 a = new Vector2(F(w[1]), F(w[2])), b = new Vector2(F(w[3]), F(w[4]));
				// The pointer goes from a to b in 12 equal steps, with i / 12 running from 0 to 1,
				// one frame each with the button down: 13 frames in all.
				for (int i = 0; i <= 12; ++i) { Input.SetMouse(Vector2.Lerp(a, b, i / 12f), true); Run(Dt); }
				Input.SetMouse(b, false); Run(0.2f);
				break;
			}
			case "key": {
				// Case-insensitive, so the name space matches KeyCode.Space; an unknown name
				// throws ArgumentException, which Main catches.
				var k = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
				Input.SetKey(k, true); Run(Dt); Input.SetKey(k, false); Run(Dt);
				break;
			}
			case "hold": {
				var k = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
				Input.SetKey(k, true); Run(F(w[2])); Input.SetKey(k, false); Run(Dt);
				break;
			}
			case "wait": Run(F(w[1])); break;
			case "screen": PrintScreen(); break;
			case "state": PrintState(); break;
			case "help": Console.WriteLine(Help); break;
			case "quit": Engine.Quit(); Console.WriteLine("[quit]"); return false;
			default: throw new FormatException();
		}
		return true;
	}

	static void Run(float seconds) {
		int urls = Application.openedURLs.Count;
		// frames = max(1, round(seconds / Dt)), so wait 0.1 gives 6 frames and wait 0 still runs
		// 1. URLs opened in these frames are found by skipping the count taken before them.
		int frames = Math.Max(1, (int)Math.Round(seconds / Dt));
		for (int i = 0; i < frames && !Application.quitRequested; ++i) Engine.Frame(Dt);
		foreach (string url in Application.openedURLs.Skip(urls)) Console.WriteLine("[open URL " + url + "]");
		if (Application.quitRequested) { Engine.Quit(); Console.WriteLine("[quit]"); }
	}

	static void PrintScreen() {
		Console.WriteLine("GUI:");
		foreach (GUIDrawCall call in GUI.drawCalls) Console.WriteLine("  " + call);
		Console.WriteLine("objects:");
		foreach (GameObject go in (GameObject[])UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
			if (go.transform.parent == null) Console.WriteLine("  " + go.name + " " + go.transform.position);
	}

	static void PrintState() {
		Console.WriteLine("scene " + Application.loadedLevel + " " + Application.loadedLevelName + ", time " + Time.time.ToString("F2"));
		foreach (string key in PlayerPrefs.keys) Console.WriteLine("  " + key + " = " + PlayerPrefs.GetInt(key));
	}
}
}
