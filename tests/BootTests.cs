using System;
using System.IO;
using System.Linq;
using System.Net;
using LitJson;
using UnityEngine;
using Xunit;

/// The start, the Splash's routing by prologueState, the forced update.
public class BootTestsStart
{
	/// The server's data folder (its --data): a copy of the stand-in's system.json with the given settings changed.
	internal static string SystemData(Action<JsonData> change) { return ServerData("system.json", change); }

	/// The server's data folder with a copy of one of the stand-in's data files, changed.
	internal static string ServerData(string file, Action<JsonData> change)
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-test-server-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		JsonData data = JsonMapper.ToObject(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", file)));
		change(data);
		File.WriteAllText(Path.Combine(dir, file), data.ToJson());
		AppDomain.CurrentDomain.ProcessExit += (o, e) => Directory.Delete(dir, true);
		return dir;
	}

	[Fact]
	public void FreshStartBootsToAssetDownload()
	{
		using (Game g = new Game().Boot()) {
			g.WaitFor<AssetDownload>();
			Assert.Equal(0, PlayerPrefs.GetInt("prologueState", -1));
			Assert.Equal(1, PlayerPrefs.GetInt("isFirstUnite", -1));
			Assert.True(g.Requested("POST /api/system") && g.Requested("GET /api/access_token"));
			Assert.Contains("AdManager: Unity Ads set up", StandIn.LogLines);
			Assert.Equal(60, Application.targetFrameRate);	// set at boot, the longer side at most 960
			Assert.Contains(StandIn.LogLines, l => l.StartsWith("SetResolution: ") && l.Contains("960"));
			Assert.Equal(Const.Version.VersionText, Analytics.Instance.appVersion);
			Assert.Contains("sub-scene: AssetDownload", g.Screen);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void ForcedUpdateShowsWindowAndStoreLink()
	{
		using (Game g = new Game(99, SystemData(s => { s["is_force_update"] = true; s["version"] = 2; })).Boot()) {
			Assert.True(g.RunUntil(() => g.Screen.Contains("window: window"), 600), g.Screen + g.Log);
			g.Do("tap Splash.OnClickSubmit");
			g.Frames(60);
			Assert.Contains("open url: https://play.google.com/store/apps/details?id=jp.example.app.game", StandIn.LogLines);
			Assert.False(g.Requested("GET /api/access_token"));
			Assert.Contains("sub-scene: Splash", g.Screen);
			Assert.Empty(StandIn.Exceptions);
		}
	}
}

/// The route of each stored prologueState, with the assets of revision 1 already downloaded (as the first
/// download leaves them), so the Splash routes by the state and not to the download.
public class BootTestsRoutes
{
	static string assets;

	/// A game in that state whose data folder holds what the program leaves there: a finished first download (made
	/// once, by a real download) and, once registered (state 2 and up), the player's identity key.
	internal static Game WithCurrentAssets(int prologueState, string serverData = null, params string[] fails)
	{
		if (assets == null) {
			using (Game first = new Game().Boot()) {
				first.WaitFor<AssetDownload>();
				Assert.True(first.RunUntil(() => PlayerPrefs.GetInt("assetDownloadRemainCount", -1) == 0, 3000), first.Log);
				string dir = Path.Combine(Path.GetTempPath(), "game-test-assets-" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(dir);
				foreach (string f in Directory.GetFiles(Path.Combine(first.DataDir, "asset"))) File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
				assets = dir;
				AppDomain.CurrentDomain.ProcessExit += (o, e) => Directory.Delete(dir, true);
			}
		}
		Game g = new Game(prologueState, serverData, fails);
		string to = Path.Combine(g.DataDir, "asset");
		Directory.CreateDirectory(to);
		foreach (string f in Directory.GetFiles(assets)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)), true);
		if (prologueState >= 2) PlayerPrefs.SetString("identityKey", "user-1");
		PlayerPrefs.SetInt("assetDownloadRemainCount", 0);
		PlayerPrefs.Save();
		return g;
	}

	[Theory]
	[InlineData(1, "InputName", "")]
	[InlineData(2, "Drama", "prologue_1")]
	[InlineData(3, "Battle", "")]
	[InlineData(4, "Drama", "prologue_2")]
	[InlineData(5, "AssetDownload", "")]
	[InlineData(6, "Drama", "epi_1_1")]
	[InlineData(7, "BattleReady", "")]
	[InlineData(9, "TitleMain", "")]
	[InlineData(99, "TitleMain", "")]
	public void EachStateOpensItsScene(int state, string scene, string drama)
	{
		using (Game g = WithCurrentAssets(state).Boot()) {
			string line = scene == "Battle" ? "scene: Battle" : "AppMain scene: " + scene;
			Assert.True(g.RunUntil(() => StandIn.LogLines.Contains(line), 1800), g.Log);
			g.Frames(5);
			AppData app = AppData.GetInstance();
			if (drama != "") Assert.Equal(drama, app.dramaScriptFilename);
			bool fetches = state >= 2 && state < 15;
			Assert.Equal(fetches, g.Requested("GET /api/masters"));
			Assert.Equal(fetches, g.Requested("GET /api/users/user-1/mypages"));
			bool areas = state >= 6 && state < 15;
			Assert.Equal(areas, g.Requested("GET /api/users/user-1/areas/1/quests"));
			if (state == 5) Assert.True(AssetLoader.AssetLoadManager.Instance.isContainPackage("area_1"));
			if (state == 99) Assert.Equal("user-1", app.userData.identityKey);
			Assert.False(g.Requested("GET /1/android/00efe90a8e604a7c840e88d03a67f6b7d8.dat"));
			Assert.Empty(StandIn.Exceptions);
		}
	}
}

/// The request queue's retries, error window and server states, on the server stand-in's failures and data.
public class BootTestsQueue
{
	/// A registered player's later launch at prologueState 99 (a player past the tutorial), on a server with these failures.
	internal static Game Title99(string serverData = null, params string[] fails)
	{
		Game g = new Game(99, serverData, fails);
		PlayerPrefs.SetString("identityKey", "user-1");
		PlayerPrefs.Save();
		return g;
	}

	static int Count(Game g, string request) { return g.Server.Requests.Count(r => r == request); }

	static void WaitWindow(Game g, string window)
	{
		Assert.True(g.RunUntil(() => g.Screen.Contains("window: " + window), 900), g.Screen + g.Log);
	}

	[Fact]
	public void ServerErrorsAreResentThreeTimesThenAskToRetryAndAreReportedAfterTheNextSuccess()
	{
		using (Game g = Title99(null, "/api/access_token:503:4").Boot()) {
			WaitWindow(g, "errorWindow");
			Assert.Equal(4, Count(g, "GET /api/access_token"));
			Assert.Contains("エラーコード: -1\\nリトライしますか？", g.Screen);
			g.Do("tap WebAPIProcess.OnClickErrorWindowOK");
			g.WaitFor<TitleMain>();
			Assert.Equal(5, Count(g, "GET /api/access_token"));
			Assert.True(g.RunUntil(() => g.Requested("POST /api/error"), 300), g.Log);
			Assert.Contains("503", (string)g.Server.LastBody("/api/error")["body"]);
			Assert.Equal("", PlayerPrefs.GetString("apiErrorMessage", ""));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void ErrorCodeShowsItAndBackGoesToTitle()
	{
		using (Game g = Title99(null, "/api/access_token:1").Boot()) {
			WaitWindow(g, "errorWindow");
			Assert.Contains("エラーコード: 1", g.Screen);
			g.Do("tap WebAPIProcess.OnClickErrorWindowDefault");
			g.WaitFor<TitleMain>();
			Assert.Equal(1, Count(g, "GET /api/access_token"));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void ExpiredTokenFetchesANewOneAndResendsTheRequest()
	{
		using (Game g = BootTestsRoutes.WithCurrentAssets(9, null, "/mypages:100").Boot()) {
			g.WaitFor<TitleMain>();
			var seq = g.Server.Requests.Where(r => r.Contains("/api/access_token") || r.Contains("/mypages")).ToList();
			Assert.Equal(new[] { "GET /api/access_token", "GET /api/users/user-1/mypages", "GET /api/access_token", "GET /api/users/user-1/mypages" }, seq);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void MaintenanceClosesTheQueue()
	{
		using (Game g = Title99(BootTestsStart.SystemData(s => s["maintenance"] = true)).Boot()) {
			WaitWindow(g, "maintenanceWindow");
			g.Do("tap WebAPIProcess.OnClickButtonMaintenance");
			g.Frames(60);
			Assert.Contains("open url: http://game.example/", StandIn.LogLines);
			Assert.DoesNotContain("window: maintenanceWindow", g.Screen);
			Assert.Equal(new[] { "POST /api/system" }, g.Server.Requests);
			Assert.Contains("sub-scene: Splash", g.Screen);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void ForceUpdateCodeShowsItsWindowAndStoreLink()
	{
		using (Game g = Title99(null, "/api/access_token:12").Boot()) {
			WaitWindow(g, "forceUpdateWindow");
			g.Do("tap WebAPIProcess.OnClickButtonForceUpdate");
			g.Frames(2);
			Assert.Contains("open url: https://play.google.com/store/apps/details?id=YOUR_APP_ID", StandIn.LogLines);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	/// New master data at boot: the button asks the server again and boots anew.
	[Fact]
	public void NewMasterDataButtonRefetchesAndBootsAgain()
	{
		using (Game g = Title99(null, "/api/access_token:11").Boot()) {
			WaitWindow(g, "masterUpdateWindow");
			g.Do("tap WebAPIProcess.OnClickButtonMasterUpdate");
			g.WaitFor<TitleMain>();
			Assert.Equal(3, Count(g, "POST /api/system"));	// the first, the button's, the Splash's again
			Assert.Equal(2, Count(g, "GET /api/access_token"));
			Assert.DoesNotContain("window: masterUpdateWindow", g.Screen);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	/// New master data once the masters are in: after the button, the title's start fetches them again.
	[Fact]
	public void NewMasterDataOnTheMapFetchesTheMastersAgainAtTheTitle()
	{
		using (Game g = WorldMapTestsPath.Start(99, null, "/medals:11")) {
			WaitWindow(g, "masterUpdateWindow");
			Assert.Equal(1, Count(g, "GET /api/masters"));
			g.Do("tap WebAPIProcess.OnClickButtonMasterUpdate");
			g.WaitFor<TitleMain>();
			g.Do("tap TitleMain.OnClick");
			Assert.True(g.RunUntil(() => Count(g, "GET /api/masters") == 2, 300), g.Log);
			Assert.Empty(StandIn.Exceptions);
		}
	}
}

/// WebAPI.Base's reply decoding: the start's URL (--api-url) names a server that answers encoded.
public class BootTestsReplies
{
	[Theory]
	[InlineData("gzip")]
	[InlineData("deflate")]
	public void EncodedRepliesAreDecoded(string encoding)
	{
		using (Game g = BootTestsQueue.Title99()) {
			// the first request (the server's settings, which name the API server for the others) passes through a
			// listener that sends the stand-in's reply on compressed
			var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			HttpListener front = new HttpListener();
			front.Prefixes.Add(url + "/");
			front.Start();
			front.BeginGetContext(r => {
				HttpListenerContext c = front.EndGetContext(r);
				byte[] body = System.Text.Encoding.UTF8.GetBytes(new WebClient().UploadString(g.Server.Url + c.Request.Url.AbsolutePath, new StreamReader(c.Request.InputStream).ReadToEnd()));
				body = encoding == "gzip" ? Ionic.Zlib.GZipStream.CompressBuffer(body) : Ionic.Zlib.DeflateStream.CompressBuffer(body);
				c.Response.AddHeader("Content-Encoding", encoding);
				c.Response.OutputStream.Write(body, 0, body.Length);
				c.Response.Close();
			}, null);
			try {
				Environment.SetEnvironmentVariable(AppMain.API_URL_ENV, url);
				g.Boot();
				g.WaitFor<TitleMain>();
				Assert.Equal(new[] { "POST /api/system", "GET /api/access_token" }, g.Server.Requests);
				Assert.Empty(StandIn.Exceptions);
			} finally {
				front.Close();
			}
		}
	}
}
