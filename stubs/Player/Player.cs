// Stand-in for the Unity player: sets persistentDataPath and the server URL, fills the scene table, loads the first
// scene ("Main", or the one --scene names), runs frames (each 1/30 s of game time) until a frame count or until the game quits, applies the taps
// given on the command line or in a script file, prints every log line as it happens and at the end the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Player
{
	class Scheduled
	{
		public int frame;
		public string action;
	}

	const string Usage = "usage: Player [--data DIR] [--api-url URL | --server] [--frames N] [--scene NAME] [--development] [--script FILE] [--at FRAME:ACTION]...\n"
		+ "  ACTION: tap Type.Method[@PATH][ ARG[,ARG]...] | text VALUE | gui TEXT | key KEYCODE | drag X1,Y1 X2,Y2[ X3,Y3...][ HOLD] | hold X,Y FRAMES[ FINGERS] | pause | screen";

	public static int Main(string[] args)
	{
		string data = null, apiUrl = null, scene = "Main";
		bool server = false;
		List<string> fails = new List<string>();	// --fail PATH:CODE[:TIMES], given to the server --server starts
		string serverData = null;
		int frames = 1800;
		List<Scheduled> actions = new List<Scheduled>();
		for (int i = 0; i < args.Length; i++) {
			string a = args[i];
			if (a.StartsWith(AppMain.API_URL_ARG, StringComparison.Ordinal)) { apiUrl = a.Substring(AppMain.API_URL_ARG.Length); continue; }
			if (i + 1 >= args.Length && a != "--server" && a != "--development") { Console.Error.WriteLine(Usage); return 2; }
			switch (a) {
			case "--data": data = args[++i]; break;
			case "--api-url": apiUrl = args[++i]; break;
			case "--server": server = true; break;
			case "--fail": fails.Add(args[++i]); break;
			case "--server-data": serverData = args[++i]; break;
			case "--frames": frames = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
			case "--scene": scene = args[++i]; break;
			case "--development": StandIn.DebugBuild = true; break;	// Unity's "Development Build"
			case "--at": actions.Add(ParseAction(args[++i], ':')); break;
			case "--script":
				foreach (string line in File.ReadAllLines(args[++i])) {
					string l = line.Trim();
					if (l.Length > 0 && !l.StartsWith("#", StringComparison.Ordinal)) actions.Add(ParseAction(l, ' '));
				}
				break;
			default: Console.Error.WriteLine(Usage); return 2;
			}
		}
		actions = actions.OrderBy(x => x.frame).ToList();

		if (data == null) data = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N").Substring(0, 8));
		Directory.CreateDirectory(data);
		Application.persistentDataPath = data;
		Console.WriteLine("data: " + data);
		GameServer.Server srv = null;
		if (server) {
			srv = new GameServer.Server(serverData);
			foreach (string spec in fails) srv.Fail(spec);
			srv.Start();
			apiUrl = srv.Url;
			Console.WriteLine("server: " + srv.Url);
		}
		if (apiUrl != null) Environment.SetEnvironmentVariable(AppMain.API_URL_ENV, apiUrl);

		SetupScenes();
		StandIn.Logged += line => Console.WriteLine("[f" + Time.frameCount.ToString("D4") + "] " + line);

		StandIn.LoadScene(scene);
		int next = 0;
		while (Time.frameCount < frames && !StandIn.QuitRequested) {
			// the actions for frame F are applied just before it runs (queued input is read at its start)
			while (next < actions.Count && actions[next].frame <= Time.frameCount + 1) {
				try { Apply(actions[next++].action); }
				catch (Exception e) { StandIn.Log("action failed: " + e.Message); }
			}
			try { Step(); }
			catch (Exception e) { StandIn.Log("frame failed: " + e.Message); }
		}
		if (StandIn.QuitRequested) StandIn.Log("quit");
		Console.Write(ScreenText());
		Console.WriteLine("exceptions: " + StandIn.Exceptions.Count);
		if (srv != null) srv.Stop();
		return 0;
	}

	/// The scene table, as Unity's build settings hold it: a scene named like its root script needs no entry
	/// (ControlScript, the SPFX demo viewer; AppDebugScene, the movie test screen).
	public static void SetupScenes()
	{
		StandIn.SceneRoots["Main"] = "AppMain";
		StandIn.SceneRoots["Battle"] = "Manager";
		StandIn.SceneObjects["Battle"] = new[] { "UICamera", "DepthCamera" };
		// the battle's main camera: above and in front of the field, looking down on it, so that its three lanes lie one
		// above the other on the screen and its cells side by side
		StandIn.SceneCameras["Battle"] = (new Vector3(0f, 12f, -22f), new Vector3(25f, 0f, 0f), 60f);
		// scripts the battle adds to its units (a unit prefab holds none) and to its manager (Manager.goldItemView...)
		StandIn.SceneOnlyScripts.UnionWith(new[] { "SpineChara", "Rapture", "UnitShake", "UnitPetrify", "HpGauge", "AtbGauge",
			"GoldItemView", "Pause", "Speed", "InputManagerTerrain", "FormationBase", "DrawTerrainCellExtend", "AssetBGFile", "Resident", "MedalTapEffect" });
		typeof(AppData).Assembly.GetTypes();	// the game's types, for FindType (scene roots, taps)
	}

	/// One frame. The game's requests are real HTTP (HttpWebRequest) checked once a frame against a timeout in game
	/// time: while its request queue is busy, frames run at a device's 30 a second; otherwise as fast as they can.
	public static void Step()
	{
		WebAPIProcess web = WebAPIProcess.GetInstance();
		if (web != null && web.IsBusy()) Thread.Sleep((int)(StandIn.FrameTime * 1000));
		StandIn.Step();
	}

	static Scheduled ParseAction(string s, char sep)
	{
		int k = s.IndexOf(sep);
		if (k < 0) throw new ArgumentException("expected FRAME" + sep + "ACTION: " + s);
		return new Scheduled { frame = int.Parse(s.Substring(0, k).Trim(), CultureInfo.InvariantCulture), action = s.Substring(k + 1).Trim() };
	}

	/// One action of a script (tap, text, gui, key, drag, hold, pause, screen), as the start applies it.
	public static void Apply(string action)
	{
		int k = action.IndexOf(' ');
		string verb = k < 0 ? action : action.Substring(0, k), rest = k < 0 ? "" : action.Substring(k + 1).Trim();
		switch (verb) {
		case "tap":
			int sp = rest.IndexOf(' ');
			StandIn.QueueTap(sp < 0 ? rest : rest.Substring(0, sp), sp < 0 ? new object[0] : rest.Substring(sp + 1).Split(','));
			break;
		case "text":
			UIInput input = StandIn.FindActive<UIInput>();
			if (input == null) { StandIn.Log("text: no active UIInput"); break; }
			StandIn.Log("text: " + rest);
			// typed as a player types: the old text deleted, then each character through the input's validator
			input.value = "";
			foreach (char c in rest) {
				char typed = input.onValidate != null ? input.onValidate(input.value, input.value.Length, c) : c;
				if (typed != '\0') input.value += typed;
			}
			break;
		case "gui": StandIn.QueueGuiClick(rest); break;
		case "key": StandIn.QueueKey((KeyCode)Enum.Parse(typeof(KeyCode), rest)); break;
		case "drag":
			string[] p = rest.Split(' ');
			bool hold = !p[p.Length - 1].Contains(",");
			StandIn.QueueDrag(hold ? int.Parse(p[p.Length - 1], CultureInfo.InvariantCulture) : 1, p.Take(hold ? p.Length - 1 : p.Length).Select(Point).ToArray());
			break;
		case "hold":
			string[] h = rest.Split(' ');
			int fingers = h.Length > 2 ? int.Parse(h[2], CultureInfo.InvariantCulture) : 1;
			StandIn.QueueTouch(Point(h[0]), TouchPhase.Began, fingers);
			for (int i = int.Parse(h[1], CultureInfo.InvariantCulture); i > 0; i--) StandIn.QueueTouch(Point(h[0]), TouchPhase.Stationary, fingers);
			StandIn.QueueTouch(Point(h[0]), TouchPhase.Ended, fingers);
			break;
		case "screen": Console.Write(ScreenText()); break;
		case "pause":
			// the app sent to the background and brought back, as a phone's home button does
			StandIn.Log("pause");
			StandIn.SendApplicationMessage("OnApplicationPause", true);
			StandIn.SendApplicationMessage("OnApplicationPause", false);
			break;
		default: StandIn.Log("unknown action: " + action); break;
		}
	}

	static Vector3 Point(string s)
	{
		string[] xy = s.Split(',');
		return new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0f);
	}

	/// <summary>The active screen as text: the sub-scene, each shown label's or Text's text (with its object path),
	/// each open window, and the IMGUI texts of the last frame.</summary>
	public static string ScreenText()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("---- screen after frame " + Time.frameCount + " (scene " + Application.loadedLevelName + ") ----");
		AppMain app = UnityEngine.Object.FindObjectOfType<AppMain>();
		if (app != null) sb.AppendLine("sub-scene: " + app.GetScene());
		foreach (UILabel l in UnityEngine.Object.FindObjectsOfType<UILabel>())
			if (l.enabled && !string.IsNullOrEmpty(l.text)) sb.AppendLine("label " + StandIn.PathOf(l.transform) + ": " + OneLine(l.text));
		foreach (UnityEngine.UI.Text t in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>())
			if (t.enabled && !string.IsNullOrEmpty(t.text)) sb.AppendLine("text " + StandIn.PathOf(t.transform) + ": " + OneLine(t.text));
		foreach (UnityEngine.UI.Image i in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Image>())
			if (i.enabled) sb.AppendLine("image " + StandIn.PathOf(i.transform));
		foreach (SPFX.SPFXInstanceBase e in UnityEngine.Object.FindObjectsOfType<SPFX.SPFXInstanceBase>())
			if (e.IsPlaying()) sb.AppendLine("effect " + StandIn.PathOf(e.transform));
		foreach (SkeletonRenderer s in UnityEngine.Object.FindObjectsOfType<SkeletonRenderer>())
			if (s.enabled) sb.AppendLine("spine " + StandIn.PathOf(s.transform) + ": " + string.Format(CultureInfo.InvariantCulture, "{0:0.0},{1:0.0},{2:0.0}", s.transform.position.x, s.transform.position.y, s.transform.position.z));
		foreach (CommonButton b in UnityEngine.Object.FindObjectsOfType<CommonButton>())
			if (b.behavior == CommonButton.Behavior.Disable) sb.AppendLine("button " + StandIn.PathOf(b.transform) + ": disabled");
		foreach (CommonWindow w in UnityEngine.Object.FindObjectsOfType<CommonWindow>())
			sb.AppendLine("window: " + w.name);
		foreach (string g in StandIn.GuiTexts)
			if (!string.IsNullOrEmpty(g)) sb.AppendLine("gui: " + OneLine(g));
		sb.AppendLine("----");
		return sb.ToString();
	}

	static string OneLine(string s) { return s.Replace("\r", "").Replace("\n", "\\n"); }
}
