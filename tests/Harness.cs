using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The stand-in engine and the game's singletons are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// One run of the game as the start makes it: a server stand-in on a free loopback port, a fresh data folder,
/// the scene table, and the scene "Main" loaded on request.
public sealed class Game : IDisposable
{
	public readonly GameServer.Server Server;
	public readonly string DataDir;

	/// serverData and fails: the server stand-in's --data DIR and --fail PATH:CODE[:TIMES], as the start passes them.
	public Game(int prologueState = -1, string serverData = null, params string[] fails)
	{
		StandIn.Reset();
		ForgetSingletons();
		DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataDir);
		Application.persistentDataPath = DataDir;
		Server = new GameServer.Server(serverData);
		foreach (string f in fails) Server.Fail(f);
		Server.Log = false;
		Server.Start();
		Environment.SetEnvironmentVariable("GAME_API_URL", Server.Url);
		Player.SetupScenes();
		if (prologueState >= 0) {
			PlayerPrefs.SetInt("prologueState", prologueState);
			PlayerPrefs.Save();
		}
	}

	/// Loads the first scene, as the player does.
	public Game Boot() { StandIn.LoadScene("Main"); return this; }

	/// A later launch on the same device: the engine and the game's singletons start fresh, the data folder
	/// (PlayerPrefs, downloaded assets) and the server stay. Call Boot() after it.
	public Game Restart()
	{
		StandIn.Reset();
		ForgetSingletons();
		Application.persistentDataPath = DataDir;
		return this;
	}

	public bool RunUntil(Func<bool> done, int maxFrames = 900)
	{
		for (int i = 0; i < maxFrames; i++) {
			if (done()) return true;
			Step();
		}
		return done();
	}

	public void Frames(int n) { for (int i = 0; i < n; i++) Step(); }

	/// One action as a script gives it to the start ("tap WorldMap.OnClickArea objAreas/1", "text Alice", "key Escape"...),
	/// applied before the next frame.
	public void Do(string action) { Player.Apply(action); }

	/// One frame, as the start runs it: at a device's pace while a request is out.
	public static void Step() { Player.Step(); }

	/// The active screen as the start prints it.
	public string Screen { get { return Player.ScreenText(); } }

	public static T Find<T>() where T : Component { return StandIn.FindActive<T>(); }

	public bool Requested(string methodAndPath) { return Server.Requests.Any(r => r.StartsWith(methodAndPath)); }

	/// Runs until the active sub-scene has the given script, and fails with the log if it never comes.
	public T WaitFor<T>(int maxFrames = 1800) where T : Component
	{
		Assert.True(RunUntil(() => Find<T>() != null, maxFrames), typeof(T).Name + " never opened:\n" + Log);
		return Find<T>();
	}

	public string Log { get { return string.Join("\n", StandIn.LogLines.Skip(Math.Max(0, StandIn.LogLines.Count - 80))); } }

	/// The game's static singletons (fields holding an instance of their own class) forget the previous run.
	static void ForgetSingletons()
	{
		foreach (Type t in typeof(AppData).Assembly.GetTypes().Concat(typeof(AssetLoader.AssetLoadManager).Assembly.GetTypes()).Distinct())
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly && f.FieldType == t && !t.IsValueType && !t.ContainsGenericParameters) f.SetValue(null, null);
		VariableManager.appData = null;
	}

	public void Dispose()
	{
		Server.Stop();
		StandIn.Reset();
		try { Directory.Delete(DataDir, true); } catch (IOException) { }
	}
}
