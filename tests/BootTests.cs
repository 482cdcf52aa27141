using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// J1/J2 and J49–J51: the start, the Splash's routing by prologueState, the forced update.
public class BootTestsStart
{
	[Fact]
	public void FreshStartBootsToAssetDownload()
	{
		using (Game g = new Game().Boot()) {
			g.WaitFor<AssetDownload>();
			Assert.Equal(0, PlayerPrefs.GetInt("prologueState", -1));
			Assert.Equal(1, PlayerPrefs.GetInt("isFirstUnite", -1));
			Assert.True(g.Requested("POST /api/system") && g.Requested("GET /api/access_token"));
			Assert.StartsWith("token-", AppData.GetInstance().accessToken);
			Assert.Contains("AdManager: Unity Ads set up", StandIn.LogLines);
			Assert.Equal(60, Application.targetFrameRate);	// J50: set at boot, the longer side at most 960
			Assert.Contains(StandIn.LogLines, l => l.StartsWith("SetResolution: ") && l.Contains("960"));
			Assert.Equal(Const.Version.VersionText, Analytics.Instance.appVersion);	// J51
			Assert.Contains("sub-scene: AssetDownload", g.Screen);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void State99BootsToTitleWithPlayerData()
	{
		using (Game g = BootTestsQueue.Title99().Boot()) {
			g.WaitFor<TitleMain>();
			Assert.Equal("user-1", AppData.GetInstance().userData.identityKey);
			Assert.False(g.Requested("GET /api/masters"));
			Assert.Contains("sub-scene: TitleMain", g.Screen);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void ForcedUpdateShowsWindowAndStoreLink()
	{
		using (Game g = new Game(99)) {
			LitJson.JsonData system = (LitJson.JsonData)typeof(GameServer.Server).GetField("system", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(g.Server);
			system["is_force_update"] = true;
			system["version"] = 2;
			g.Boot();
			Assert.True(g.RunUntil(() => g.Screen.Contains("window: window"), 600), g.Screen + g.Log);
			StandIn.QueueTap("Splash.OnClickSubmit");
			g.Frames(2);
			Assert.Contains("open url: https://play.google.com/store/apps/details?id=jp.example.app.game", StandIn.LogLines);
			g.Frames(60);
			Assert.False(g.Requested("GET /api/access_token"));
			Assert.Contains("sub-scene: Splash", g.Screen);
			Assert.Empty(StandIn.Exceptions);
		}
	}
}

/// J1: the route of each stored prologueState, with the assets of revision 1 already downloaded (as the first
/// download leaves them), so the Splash routes by the state and not to the download.
public class BootTestsRoutes
{
	static string assets;

	/// A game in that state whose data folder holds what a finished first download leaves (made once, by a real download).
	internal static Game WithCurrentAssets(int prologueState)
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
		Game g = new Game(prologueState);
		string to = Path.Combine(g.DataDir, "asset");
		Directory.CreateDirectory(to);
		foreach (string f in Directory.GetFiles(assets)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)), true);
		PlayerPrefs.SetString("identityKey", "user-1");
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
	[InlineData(15, "TitleMain", "")]
	public void EachStateOpensItsScene(int state, string scene, string drama)
	{
		using (Game g = WithCurrentAssets(state).Boot()) {
			string line = scene == "Battle" ? "scene: Battle" : "AppMain scene: " + scene;
			Assert.True(g.RunUntil(() => StandIn.LogLines.Contains(line), 1800), g.Log);
			string thrown = string.Join("\n", StandIn.Exceptions.Select(e => e.ToString()));	// the battle's own faults are not the route's
			g.Frames(5);
			AppData app = AppData.GetInstance();
			Assert.Equal(drama, scene == "Drama" ? app.dramaScriptFilename : "");
			bool fetches = state >= 2 && state < 15;
			Assert.Equal(fetches, g.Requested("GET /api/masters"));
			Assert.Equal(fetches, g.Requested("GET /api/users/user-1/mypages"));
			bool areas = state >= 6 && state < 15;
			Assert.Equal(areas, g.Requested("GET /api/users/user-1/areas/1/quests"));
			if (state == 5) Assert.True(AssetLoader.AssetLoadManager.Instance.isContainPackage("area_1"));
			if (state == 6) Assert.Equal(AppMain.Scene.BattleReady, app.dramaNextScene);
			Assert.False(g.Requested("GET /1/android/00efe90a8e604a7c840e88d03a67f6b7d8.dat"));
			Assert.True(thrown == "", thrown);
		}
	}
}

/// J37/J38: the request queue's retries, error window and server states, on the server stand-in's one-shot answers.
public class BootTestsQueue
{
	internal static Game Title99()
	{
		Game g = new Game(99);
		PlayerPrefs.SetString("identityKey", "user-1");
		PlayerPrefs.SetInt("assetDownloadRemainCount", 0);
		PlayerPrefs.Save();
		return g;
	}

	static int Count(Game g, string request) { return g.Server.Requests.Count(r => r == request); }

	[Fact]
	public void ServerErrorsAreResentUpToThreeTimes()
	{
		using (Game g = Title99()) {
			g.Server.FailNextStatus("/api/access_token", 500, 3);
			g.Boot();
			g.WaitFor<TitleMain>();
			Assert.Equal(4, Count(g, "GET /api/access_token"));
			Assert.DoesNotContain("window: errorWindow", g.Screen);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void FourthServerErrorAsksToRetryAndTheErrorIsReportedAfterTheNextSuccess()
	{
		using (Game g = Title99()) {
			g.Server.FailNextStatus("/api/access_token", 503, 4);
			g.Boot();
			Assert.True(g.RunUntil(() => g.Screen.Contains("window: errorWindow"), 900), g.Screen + g.Log);
			Assert.Contains("エラーコード: -1\\nリトライしますか？", g.Screen);
			StandIn.QueueTap("WebAPIProcess.OnClickErrorWindowOK");
			g.WaitFor<TitleMain>();
			Assert.True(g.RunUntil(() => g.Requested("POST /api/error"), 300), g.Log);
			Assert.Contains("503", (string)g.Server.LastBody("/api/error")["body"]);
			Assert.Equal("", PlayerPrefs.GetString("apiErrorMessage", ""));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void ErrorCodeShowsItAndBackGoesToTitle()
	{
		using (Game g = Title99()) {
			AppDebug.isEnableLog = true;	// a debug build: the queue logs its requests and errors (J49)
			try {
				g.Server.FailNext("/api/access_token", 1);
				g.Boot();
				Assert.True(g.RunUntil(() => g.Screen.Contains("window: errorWindow"), 900), g.Screen + g.Log);
				Assert.Contains("エラーコード: 1", g.Screen);
				StandIn.QueueTap("WebAPIProcess.OnClickErrorWindowDefault");
				g.WaitFor<TitleMain>();
				Assert.Equal(1, Count(g, "GET /api/access_token"));
				Assert.Contains(StandIn.LogLines, l => l.StartsWith("Request:[WebAPI.AccessToken.Get] " + g.Server.Url + "/api/access_token"));
				Assert.Empty(StandIn.Exceptions);
			} finally {
				AppDebug.isEnableLog = false;
			}
		}
	}

	[Fact]
	public void ExpiredTokenFetchesANewOneAndResendsTheRequest()
	{
		using (Game g = BootTestsRoutes.WithCurrentAssets(9)) {
			g.Server.FailNext("/mypages", 100);
			g.Boot();
			g.WaitFor<TitleMain>();
			var seq = g.Server.Requests.Where(r => r.Contains("/api/access_token") || r.Contains("/mypages")).ToList();
			Assert.Equal(new[] { "GET /api/access_token", "GET /api/users/user-1/mypages", "GET /api/access_token", "GET /api/users/user-1/mypages" }, seq);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void MaintenanceClosesTheQueue()
	{
		using (Game g = Title99()) {
			g.Server.FailNext("/api/access_token", 10);
			g.Boot();
			Assert.True(g.RunUntil(() => g.Screen.Contains("window: maintenanceWindow"), 900), g.Screen + g.Log);
			StandIn.QueueTap("WebAPIProcess.OnClickButtonMaintenance");
			g.Frames(2);
			Assert.Contains("open url: http://game.example/", StandIn.LogLines);
			WebAPIProcess.GetInstance().Begin(new WebAPI.AccessToken.Get());
			g.Frames(60);
			Assert.Equal(1, Count(g, "GET /api/access_token"));
			Assert.Contains("sub-scene: Splash", g.Screen);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void ForceUpdateCodeShowsItsWindowAndStoreLink()
	{
		using (Game g = Title99()) {
			g.Server.FailNext("/api/access_token", 12);
			g.Boot();
			Assert.True(g.RunUntil(() => g.Screen.Contains("window: forceUpdateWindow"), 900), g.Screen + g.Log);
			Assert.True(WebAPIProcess.GetInstance().isForceUpdate);
			StandIn.QueueTap("WebAPIProcess.OnClickButtonForceUpdate");
			g.Frames(2);
			Assert.Contains("open url: https://play.google.com/store/apps/details?id=YOUR_APP_ID", StandIn.LogLines);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void NewMasterDataButtonRefetchesAndBootsAgain()
	{
		using (Game g = Title99()) {
			g.Server.FailNext("/api/access_token", 11);
			g.Boot();
			Assert.True(g.RunUntil(() => g.Screen.Contains("window: masterUpdateWindow"), 900), g.Screen + g.Log);
			StandIn.QueueTap("WebAPIProcess.OnClickButtonMasterUpdate");
			g.WaitFor<TitleMain>();
			Assert.Equal(3, Count(g, "POST /api/system"));	// the first, the button's, the Splash's again
			Assert.Equal(2, Count(g, "GET /api/access_token"));
			Assert.False(WebAPIProcess.GetInstance().isMasterUpdate);
			Assert.Empty(StandIn.Exceptions);
		}
	}
}

/// WebAPI.Base's reply handling: gzip, deflate and plain bodies, the errorCode checks, the status-code rule.
public class BootTestsReplies
{
	/// Sends one AccessToken.Get to a listener that answers with the given status, encoding and body; returns the finished request.
	static WebAPI.Base Send(int status, string encoding, string json)
	{
		var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		probe.Start();
		int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		var listener = new System.Net.HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		try {
			AppData.GetInstance().systemData.apiServer = "http://127.0.0.1:" + port;
			var api = new WebAPI.AccessToken.Get();
			api.Request();
			var context = listener.GetContext();
			byte[] body = System.Text.Encoding.UTF8.GetBytes(json);
			if (encoding == "gzip") body = Ionic.Zlib.GZipStream.CompressBuffer(body);
			if (encoding == "deflate") body = Ionic.Zlib.DeflateStream.CompressBuffer(body);
			context.Response.StatusCode = status;
			if (encoding != null) context.Response.AddHeader("Content-Encoding", encoding);
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
			for (int i = 0; i < 500 && api.isBusy; i++) System.Threading.Thread.Sleep(10);
			Assert.False(api.isBusy);
			return api;
		} finally {
			listener.Stop();
		}
	}

	[Theory]
	[InlineData("gzip")]
	[InlineData("deflate")]
	[InlineData(null)]
	public void BodiesAreDecodedByTheirEncoding(string encoding)
	{
		using (new Game()) {
			WebAPI.Base api = Send(200, encoding, "{\"access_token\":\"tok-é\"}");
			Assert.True(api.isSuccess);
			Assert.Equal("tok-é", AppData.GetInstance().accessToken);
		}
	}

	[Fact]
	public void ErrorCodesAreNotDeserializedAndEachCheckNamesItsOwn()
	{
		using (new Game()) {
			AppData.GetInstance().accessToken = "old";
			WebAPI.Base api = Send(200, null, "{\"errorCode\":11,\"access_token\":\"new\"}");
			Assert.False(api.isSuccess);
			Assert.Equal("old", AppData.GetInstance().accessToken);
			Assert.True(api.isValidStatusCode() && !api.isMaintenance() && !api.isForceUpdate() && api.isValidAccessToken());
			Assert.False(api.isLatestMaster());
			Assert.True(api.isSuccess);	// a matched code lets the queue take its own branch
			api = Send(200, null, "{\"errorCode\":100}");
			Assert.False(api.isValidAccessToken());
			Assert.True(api.isLatestMaster());
		}
	}

	[Theory]
	[InlineData(500, false)]
	[InlineData(503, false)]
	[InlineData(404, true)]
	public void OnlyServerErrorsAreResent(int status, bool valid)
	{
		using (new Game()) {
			WebAPI.Base api = Send(status, null, "{}");
			Assert.True(api.isError);
			Assert.Equal(valid, api.isValidStatusCode());
		}
	}
}
