using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using AssetLoader;
using UnityEngine;
using Xunit;

/// The asset jobs: the download screen (J3, J4), the package list and bundle download (J39, J40), loading from a
/// bundle (J41), extra packages (J42), the asset reset (J8, J43), the crypt helpers (J44) and movies (J47).
public class AssetTests
{
	/// Bundle files fetched from the asset server so far (the package list not counted).
	internal static int BundleGets(Game g)
	{
		return g.Server.Requests.Count(r => r.StartsWith("GET /") && r.Contains("/android/") && !r.Contains(GameServer.Server.PackageListFile));
	}

	/// Runs the open download screen until its download has ended well (the remaining count is 0).
	internal static AssetDownload DownloadAll(Game g)
	{
		AssetDownload dl = g.WaitFor<AssetDownload>();
		Assert.True(g.RunUntil(() => PlayerPrefs.GetInt("assetDownloadRemainCount", -1) == 0 && !AppMain.GetInstance().isSceneChanging, 1500), "the download never ended:\n" + g.Log);
		return dl;
	}

	/// A first launch in the given state: the download screen runs, then its Next button.
	internal static Game Downloaded(int state)
	{
		Game g = new Game(state).Boot();
		DownloadAll(g);
		StandIn.QueueTap("AssetDownload.ChangeSceneWorldMap");
		return g;
	}

	[Fact]
	public void J3_FirstLaunchCountsTheDownloadAndOpensNameEntry()
	{
		using (Game g = new Game().Boot()) {
			AssetDownload dl = g.WaitFor<AssetDownload>();
			List<int> counts = new List<int>();
			Assert.True(g.RunUntil(() => {
				if (dl.count.gameObject.activeSelf && (counts.Count == 0 || counts.Last().ToString() != dl.count.text)) counts.Add(int.Parse(dl.count.text));
				return PlayerPrefs.GetInt("assetDownloadRemainCount", -1) == 0;
			}, 1500), g.Log);

			int bundles = BundleGets(g);
			Assert.True(bundles > 20, "bundles fetched: " + bundles);
			Assert.Equal(Enumerable.Range(1, bundles), counts);
			Assert.Equal(1f, dl.transform.Find("Gauge").localScale.x, 3);
			Assert.False(dl.transform.Find("NextButton").GetComponent<CommonButton>().isDisable);
			Assert.True(File.Exists(Path.Combine(g.DataDir, "asset", "prologue_1.txt.unity3d")));

			StandIn.QueueTap("AssetDownload.ChangeSceneWorldMap");
			g.WaitFor<InputName>();
			Assert.Equal(1, PlayerPrefs.GetInt("prologueState", -1));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void J4_TipSlideshowPagesByTimeAndByButtons()
	{
		using (Game g = new Game().Boot()) {
			AssetDownload dl = g.WaitFor<AssetDownload>();
			Func<int, UISprite> marker = i => dl.transform.Find("Position/PositionMarker/marker" + i).GetComponent<UISprite>();
			g.Frames(5);
			Assert.Equal(9, dl.assetLoadingTexturesArray.Length);
			Assert.Equal(9, dl.positionMarkerObject.transform.childCount);
			Assert.Equal("formationbutton_on", dl.positionMarkerObject.transform.Find("marker0").GetComponent<UISprite>().spriteName);
			Assert.Same(dl.assetDictionaryTextures["asset_tutorial_img_1"], dl.textureObject.mainTexture);

			// 5 s on screen, then a fade of 0.02 a frame, then the next tip
			// (the placeholder screen keeps the clones apart from the paging's "Position/PositionMarker/markerN")
			Assert.True(g.RunUntil(() => marker(1).spriteName == "formationbutton_on", 150 + 60), g.Log);
			Assert.Equal("formationbutton_off", marker(0).spriteName);
			Assert.Same(dl.assetDictionaryTextures["asset_tutorial_img_2"], dl.textureObject.mainTexture);

			StandIn.QueueTap("AssetDownload.UpdateTexturesPrev");
			StandIn.QueueTap("AssetDownload.UpdateTexturesPrev");
			g.Frames(2);
			Assert.Equal("formationbutton_on", marker(8).spriteName);
			Assert.Same(dl.assetDictionaryTextures["asset_tutorial_img_9"], dl.textureObject.mainTexture);
			StandIn.QueueTap("AssetDownload.UpdateTexturesNext");
			g.Frames(1);
			Assert.Equal("formationbutton_on", marker(0).spriteName);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void J41_SecondLaunchDownloadsNothingAndLoadsFromTheSavedBundles()
	{
		using (Game g = Downloaded(0)) {
			g.WaitFor<InputName>();
			int fetched = BundleGets(g);

			g.Restart().Boot();
			g.WaitFor<InputName>();
			Assert.Equal(fetched, BundleGets(g));
			Assert.Null(Game.Find<AssetDownload>());

			Dictionary<string, UnityEngine.Object> loaded = new Dictionary<string, UnityEngine.Object>();
			AssetLoadManager.Instance.LoadAssetBundle("prologue_1.txt", typeof(TextAsset), true, (n, a) => loaded[n] = a);
			AssetLoadManager.Instance.LoadAssetBundle("WorldMapIcons/Icon_1.prefab", typeof(GameObject), true, (n, a) => loaded[n] = a);
			AssetLoadManager.Instance.LoadAssetBundle("no_such_asset.png", typeof(Texture2D), true, (n, a) => loaded[n] = a);
			Assert.True(g.RunUntil(() => loaded.Count == 3, 60), g.Log);
			Assert.StartsWith("# prologue_1", ((TextAsset)loaded["prologue_1.txt"]).text);
			Assert.Equal("Icon_1", loaded["WorldMapIcons/Icon_1.prefab"].name);
			Assert.IsType<GameObject>(loaded["WorldMapIcons/Icon_1.prefab"]);
			Assert.Null(loaded["no_such_asset.png"]);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void J3_FailedBundlesShowTheErrorWindowAndRetryDownloadsThem()
	{
		using (Game g = new Game()) {
			// the first bundle of each of the three packages fails all of its tries
			g.Server.FailNextStatus(".unity3d", 500, 9);
			g.Boot();
			AssetDownload dl = g.WaitFor<AssetDownload>();
			CommonWindow error = (CommonWindow)typeof(AssetDownload).GetField("windowError", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dl);
			Assert.True(g.RunUntil(() => error.isOpen, 1500), g.Log);
			Assert.Equal("アセットのダウンロードに失敗しました。", AppMain.GetInstance().errorMessage);
			Assert.Equal(9999, PlayerPrefs.GetInt("assetDownloadRemainCount", -1));
			Assert.Equal(9, BundleGets(g));

			StandIn.QueueTap("AssetDownload.OnClickButtonRetry");
			g.Frames(2);
			DownloadAll(g);
			Assert.True(BundleGets(g) > 9 + 20);
			StandIn.QueueTap("AssetDownload.ChangeSceneWorldMap");
			g.WaitFor<InputName>();
		}
	}

	[Fact]
	public void J8_AssetResetWipesTheCacheAndDownloadsEverythingAgain()
	{
		using (Game g = new Game(99)) {
			PlayerPrefs.SetInt("assetDownloadRemainCount", 9999);
			PlayerPrefs.Save();
			g.Boot();
			DownloadAll(g);
			int first = BundleGets(g);
			StandIn.QueueTap("AssetDownload.ChangeSceneWorldMap");
			g.WaitFor<TitleMain>();
			g.Frames(30);
			Assert.Equal(first, BundleGets(g));

			StandIn.QueueTap("TitleMain.OnClickButtonAssetReset");
			g.Frames(1);
			StandIn.QueueTap("TitleMain.OnClickButtonAssetResetSubmit");
			Assert.True(g.RunUntil(() => StandIn.LogLines.Contains("cache: cleaned"), 300), g.Log);
			Assert.False(File.Exists(Path.Combine(g.DataDir, "asset", "prologue_1.txt.unity3d")));
			DownloadAll(g);
			Assert.Equal(2 * first, BundleGets(g));
			Assert.Equal(1, AssetLoadManager.Instance.Revision);
			Assert.True(File.Exists(Path.Combine(g.DataDir, "asset", "prologue_1.txt.unity3d")));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void J42_Prologue2RegistersArea1AndItsDownloadLeadsToEpisode1()
	{
		using (Game g = Downloaded(4)) {
			Drama drama = g.WaitFor<Drama>();
			Assert.True(g.RunUntil(() => drama.messageTextLabel.text.Contains("おつかれさま"), 300), g.Log);
			StandIn.QueueTap("Drama.OnClickSkip");
			Assert.True(g.RunUntil(() => drama.messageTextLabel.text.Contains("森へ向かった"), 60), g.Log);
			StandIn.QueueTap("Drama.OnClickClickable");

			DownloadAll(g);
			Assert.Equal(5, PlayerPrefs.GetInt("prologueState", -1));
			Assert.True(AssetLoadManager.Instance.isContainPackage("area_1"));
			Assert.False(AssetLoadManager.Instance.AddPackage("area_1"));
			StandIn.QueueTap("AssetDownload.ChangeSceneWorldMap");
			Drama episode = g.WaitFor<Drama>();
			Assert.Equal(6, PlayerPrefs.GetInt("prologueState", -1));
			Assert.True(g.RunUntil(() => episode.messageTextLabel.text.Contains("はじまりの森"), 300), g.Log);
			Assert.Equal(AppMain.Scene.BattleReady, AppData.GetInstance().dramaNextScene);
		}
	}

	[Fact]
	public void J47_AMoviePlaysTheDownloadedFile()
	{
		using (Game g = Downloaded(0)) {
			g.WaitFor<InputName>();
			AppMain.GetInstance().PlayMovie("tutorial_01.mp4");
			string line = StandIn.LogLines.Last(l => l.StartsWith("movie: "));
			Assert.Equal("movie: " + AssetLoadManager.Instance.getAssetLocalSchema("tutorial_01.mp4"), line);
			Assert.True(File.Exists(new Uri(line.Substring("movie: ".Length)).LocalPath), line);
		}
	}

	[Fact]
	public void J44_CryptRoundTripsAndRejectsAWrongKey()
	{
		byte[] plain = Encoding.UTF8.GetBytes("バックアップ data, longer than one block of sixteen bytes");
		MemoryStream sealedData = new MemoryStream();
		Assert.True(Crypt.Encrypt(sealedData, new MemoryStream(plain), "pass-1"));
		byte[] cipher = sealedData.ToArray();
		Assert.NotEqual(plain, cipher.Take(plain.Length).ToArray());
		MemoryStream opened = new MemoryStream();
		Assert.True(Crypt.Decrypt(opened, new MemoryStream(cipher), "pass-1"));
		Assert.Equal(plain, opened.ToArray());
		MemoryStream wrong = new MemoryStream();
		Assert.False(Crypt.Decrypt(wrong, new MemoryStream(cipher), "pass-2") && wrong.ToArray().SequenceEqual(plain));

		// the asset crypt: Rijndael with a 256-bit block (32-byte key and IV); decrypt keeps the padded length
		string text = "prologue_1.txt,はじめまして";
		string base64 = AssetLoader.Helper.Crypt.encrypt(text);
		Assert.Equal(0, Convert.FromBase64String(base64).Length % 32);
		Assert.Equal(text, AssetLoader.Helper.Crypt.decrypt(base64).TrimEnd('\0'));
		byte[] bytes = AssetLoader.Helper.Crypt.encrypt(plain);
		Assert.Equal(plain, AssetLoader.Helper.Crypt.decrypt(bytes).Take(plain.Length).ToArray());
		string otherKey = "ANOTHER_AES_KEY_32_BYTES_XXXXXXX";
		bool rejected;
		try { rejected = !AssetLoader.Helper.Crypt.decrypt(bytes, otherKey).Take(plain.Length).SequenceEqual(plain); }
		catch (CryptographicException) { rejected = true; }
		Assert.True(rejected);
	}

	[Fact]
	public void AssetListFormatRoundTrips()
	{
		PackageListData list = new PackageListData();
		PackageListData.Package package = new PackageListData.Package("area_1") { package_revision = 7 };
		package.package_data.BundleItems.Add(new AssetListData.BundleItem { revision = 7, bundle_name = "tutorial_01.mp4", crc = 4000000000u, movie = true, time_stamp = new DateTime(2016, 4, 1, 12, 0, 0), bundle_file_size = 1234 });
		package.package_data.AssetItems.Add(new AssetListData.AssetItem { asset_name = "WorldMapIcons/Icon_1.prefab", asset_crc = 5, bundle_name = "tutorial_01.mp4" });
		list.PackageItems.Add(package);
		list.PackageItems.Add(new PackageListData.Package("Init"));
		string path = Path.Combine(Path.GetTempPath(), "asset-list-" + Guid.NewGuid().ToString("N") + ".dat");
		try {
			Assert.True(AssetDataHelper.WriteByPackageListData(path, list));
			PackageListData back = AssetDataHelper.ReadByPackageListData(File.ReadAllBytes(path));
			Assert.Equal(new[] { "area_1", "Init" }, back.PackageItems.Select(p => p.package_name));
			Assert.Equal(7, back.PackageItems[0].package_revision);
			AssetListData.BundleItem b = back.PackageItems[0].package_data.BundleItems.Single();
			Assert.Equal(new object[] { 7, "tutorial_01.mp4", 4000000000u, true, new DateTime(2016, 4, 1, 12, 0, 0), 1234u },
				new object[] { b.revision, b.bundle_name, b.crc, b.movie, b.time_stamp, b.bundle_file_size });
			AssetListData.AssetItem a = back.PackageItems[0].package_data.AssetItems.Single();
			Assert.Equal("WorldMapIcons/Icon_1.prefab|5|tutorial_01.mp4", a.asset_name + "|" + a.asset_crc + "|" + a.bundle_name);
			Assert.Empty(back.PackageItems[1].package_data.BundleItems);
		}
		finally { File.Delete(path); }
	}
}
