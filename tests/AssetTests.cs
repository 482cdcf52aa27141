using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AssetLoader;
using UnityEngine;
using Xunit;

/// The asset jobs: the download screen, the package list and bundle download, loading from a bundle, extra
/// packages, the asset reset and the backup's crypt (the asset crypt, AssetLoader.Helper.Crypt, has no caller).
/// (The movie a download brings is played by the prologue's movie window: DramaTests.)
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

	[Fact]
	public void FirstLaunchCountsTheDownloadAndOpensNameEntry()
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
			Assert.DoesNotContain("NextButton: disabled", g.Screen);
			Assert.True(File.Exists(Path.Combine(g.DataDir, "asset", "prologue_1.txt.unity3d")));

			g.Do("tap AssetDownload.ChangeSceneWorldMap");
			g.WaitFor<InputName>();
			Assert.Equal(1, PlayerPrefs.GetInt("prologueState", -1));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void TipSlideshowPagesByTimeAndByButtons()
	{
		using (Game g = new Game().Boot()) {
			AssetDownload dl = g.WaitFor<AssetDownload>();
			Func<int, UISprite> marker = i => dl.transform.Find("Position/PositionMarker/marker" + i).GetComponent<UISprite>();
			g.Frames(5);
			Assert.Equal(9, dl.assetLoadingTexturesArray.Length);
			Assert.Equal("formationbutton_on", marker(0).spriteName);
			Assert.Same(dl.assetDictionaryTextures["asset_tutorial_img_1"], dl.textureObject.mainTexture);

			// 5 s on screen, then a fade of 0.02 a frame, then the next tip
			Assert.True(g.RunUntil(() => marker(1).spriteName == "formationbutton_on", 150 + 60), g.Log);
			Assert.Equal("formationbutton_off", marker(0).spriteName);
			Assert.Same(dl.assetDictionaryTextures["asset_tutorial_img_2"], dl.textureObject.mainTexture);

			g.Do("tap AssetDownload.UpdateTexturesPrev");
			g.Frames(1);
			g.Do("tap AssetDownload.UpdateTexturesPrev");
			g.Frames(1);
			Assert.Equal("formationbutton_on", marker(8).spriteName);
			Assert.Same(dl.assetDictionaryTextures["asset_tutorial_img_9"], dl.textureObject.mainTexture);
			g.Do("tap AssetDownload.UpdateTexturesNext");
			g.Frames(1);
			Assert.Equal("formationbutton_on", marker(0).spriteName);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void SecondLaunchDownloadsNothingAndLoadsFromTheSavedBundles()
	{
		using (Game g = new Game().Boot()) {
			DownloadAll(g);
			g.Do("tap AssetDownload.ChangeSceneWorldMap");
			g.WaitFor<InputName>();
			int fetched = BundleGets(g);

			g.Restart().Boot();
			g.WaitFor<InputName>();
			g.Frames(5);
			Assert.Equal(fetched, BundleGets(g));
			Assert.DoesNotContain("AppMain scene: AssetDownload", StandIn.LogLines);
			// name entry's portraits come from the bundles the first launch saved
			Assert.Contains("load. path=" + new Uri(Path.Combine(g.DataDir, "asset", "chara_03_normal.png.unity3d")), StandIn.LogLines);
			Assert.Equal(3, StandIn.LogLines.Count(l => l == "load AssetBundle. ok"));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void FailedBundlesShowTheErrorWindowAndRetryDownloadsThem()
	{
		// the first bundle of each of the three packages fails all of its tries
		using (Game g = new Game(-1, null, ".unity3d:500:9").Boot()) {
			g.WaitFor<AssetDownload>();
			Assert.True(g.RunUntil(() => g.Screen.Contains("window: windowError"), 1500), g.Log);
			Assert.Equal(9999, PlayerPrefs.GetInt("assetDownloadRemainCount", -1));
			Assert.Equal(9, BundleGets(g));

			g.Do("tap AssetDownload.OnClickButtonRetry");
			g.Frames(2);
			DownloadAll(g);
			Assert.True(BundleGets(g) > 9 + 20);
			g.Do("tap AssetDownload.ChangeSceneWorldMap");
			g.WaitFor<InputName>();
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void OnePackageFailingAmongGoodOnesFailsTheDownload()
	{
		// the first package's first bundle fails all of its tries; the other two packages download
		using (Game g = new Game(-1, null, ".unity3d:500:3").Boot()) {
			g.WaitFor<AssetDownload>();
			Assert.True(g.RunUntil(() => g.Screen.Contains("window: windowError") || PlayerPrefs.GetInt("assetDownloadRemainCount", -1) == 0, 1500), g.Log);
			Assert.Contains("window: windowError", g.Screen);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void AssetResetWipesTheCacheAndDownloadsEverythingAgain()
	{
		using (Game g = BootTestsRoutes.WithCurrentAssets(99).Boot()) {
			g.WaitFor<TitleMain>();
			g.Frames(30);
			g.Do("tap TitleMain.OnClickButtonAssetReset");
			g.Frames(1);
			Assert.Contains("window: windowAssetReset", g.Screen);
			g.Do("tap TitleMain.OnClickButtonAssetResetSubmit");
			Assert.True(g.RunUntil(() => StandIn.LogLines.Contains("cache: cleaned"), 300), g.Log);
			Assert.False(File.Exists(Path.Combine(g.DataDir, "asset", "prologue_1.txt.unity3d")));
			DownloadAll(g);
			Assert.Contains("label Main/AssetDownload/count: " + BundleGets(g) + "\n", g.Screen);
			Assert.True(File.Exists(Path.Combine(g.DataDir, "asset", "prologue_1.txt.unity3d")));
			g.Do("tap AssetDownload.ChangeSceneWorldMap");
			g.WaitFor<WorldMap>();
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void Prologue2RegistersArea1AndItsDownloadLeadsToEpisode1()
	{
		using (Game g = BootTestsRoutes.WithCurrentAssets(4).Boot()) {
			Drama drama = g.WaitFor<Drama>();
			Assert.True(g.RunUntil(() => drama.messageTextLabel.text.Contains("おつかれさま"), 300), g.Log);
			g.Do("tap Drama.OnClickSkip");
			Assert.True(g.RunUntil(() => drama.messageTextLabel.text.Contains("森へ向かった"), 60), g.Log);
			g.Do("tap Drama.OnClickClickable");

			DownloadAll(g);
			Assert.Equal(5, PlayerPrefs.GetInt("prologueState", -1));
			Assert.True(AssetLoadManager.Instance.isContainPackage("area_1"));
			g.Do("tap AssetDownload.ChangeSceneWorldMap");
			Drama episode = g.WaitFor<Drama>();
			Assert.Equal(6, PlayerPrefs.GetInt("prologueState", -1));
			Assert.True(g.RunUntil(() => episode.messageTextLabel.text.Contains("はじまりの森"), 300), g.Log);
			Assert.Equal(AppMain.Scene.BattleReady, AppData.GetInstance().dramaNextScene);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void BackupCryptRoundTripsAndRejectsAWrongKey()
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
		Crypt.Decrypt(wrong, new MemoryStream(cipher), "pass-2");
		Assert.NotEqual(plain, wrong.ToArray());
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
