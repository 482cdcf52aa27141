using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// J33–J36: the Other menu, reached from the world map as the player does.
public class OtherTestsMenu
{
	/// From the start (state 99, assets downloaded) through the title and the world map into Other.
	internal static OtherMain OpenOther(Game g)
	{
		g.WaitFor<TitleMain>();
		g.Frames(30);
		StandIn.QueueTap("TitleMain.OnClick");
		Assert.True(g.RunUntil(() => Game.Find<WorldMap>() != null, 3000), "no map: " + string.Join("\n", StandIn.Exceptions) + g.Screen);
		// the notices open once a run; the player closes them
		if (g.RunUntil(() => StandIn.LogLines.Contains("webview: shown"), 300)) StandIn.QueueTap("WebViewWindow.OnClickOK");
		g.Frames(10);
		StandIn.QueueTap("WorldMap.OnClickOther");
		OtherMain other = g.WaitFor<OtherMain>();
		Assert.True(g.RunUntil(() => !AppMain.GetInstance().isSceneChanging, 300));
		return other;
	}

	[Fact]
	public void SoundSettingsAreKeptAfterRestart()
	{
		using (Game g = BootTestsRoutes.WithCurrentAssets(99).Boot()) {
			OtherMain other = OpenOther(g);
			Assert.True(other.bgmNoButton.isDisable == false && other.bgmYesButton.isDisable);
			StandIn.QueueTap("OtherMain.OnClickSetting");
			StandIn.QueueTap("OtherMain.OnClickBgmNo");
			StandIn.QueueTap("OtherMain.OnClickSeNo");
			g.Frames(4);
			Assert.Equal("設定", other.CaptionLabel.text);
			Assert.True(other.settingObject.activeSelf);
			Assert.True(SoundManager.GetInstance().isMuteBGM && SoundManager.GetInstance().isMuteSE);
			Assert.True(other.bgmNoButton.isDisable && !other.bgmYesButton.isDisable);
			Assert.Empty(StandIn.Exceptions);

			g.Restart().Boot();
			g.WaitFor<TitleMain>();
			Assert.True(SoundManager.GetInstance().isMuteBGM && SoundManager.GetInstance().isMuteSE);
			other = OpenOther(g);
			Assert.True(other.bgmNoButton.isDisable && !other.bgmYesButton.isDisable);
			Assert.True(other.seNoButton.isDisable && !other.seYesButton.isDisable);
			StandIn.QueueTap("OtherMain.OnClickBgmYes");
			g.Frames(2);
			Assert.False(SoundManager.GetInstance().isMuteBGM);
			Assert.Equal(0, PlayerPrefs.GetInt("muteBgm", -1));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void NotificationSwitchReachesPushService()
	{
		using (Game g = BootTestsRoutes.WithCurrentAssets(99).Boot()) {
			OtherMain other = OpenOther(g);
			Assert.True(other.notificationYesButton.isDisable);
			StandIn.QueueTap("OtherMain.OnClickNotificationNo");
			g.Frames(2);
			Assert.False(AppMain.GetInstance().GetComponent<FelloPush>().notificationsEnabled);
			Assert.Contains("push: notifications off", StandIn.LogLines);
			Assert.False(AppData.GetInstance().backupData.isNotification);
			Assert.True(other.notificationNoButton.isDisable && !other.notificationYesButton.isDisable);
			StandIn.QueueTap("OtherMain.OnClickNotificationYes");
			g.Frames(2);
			Assert.True(AppMain.GetInstance().GetComponent<FelloPush>().notificationsEnabled);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void HostedPagesOpenFromTheServersAddress()
	{
		using (Game g = BootTestsRoutes.WithCurrentAssets(99).Boot()) {
			OtherMain other = OpenOther(g);
			WebViewWindow window = other.GetComponentInChildren<WebViewWindow>();
			WebViewObject view = window.GetComponent<WebViewObject>();
			string[][] pages = {
				new[] { "OtherMain.OnClickTeamOfUse", "利用規約", "/htmlview/list/agreement" },
				new[] { "OtherMain.OnClickHint", "冒険のヒント", "/htmlview/category" },
				new[] { "OtherMain.OnClickInquiry", "お問い合わせ", "/inquiries/user-1" },
				new[] { "OtherMain.OnClickInformation", "おしらせ", "/informations/user-1" },
			};
			foreach (string[] page in pages) {
				StandIn.QueueTap(page[0]);
				Assert.True(g.RunUntil(() => view.visible, 60), page[1]);
				Assert.Equal(page[1], window.caption.text);
				Assert.Equal(g.Server.Url + page[2], view.url);
				Assert.True(window.mainWindow.isOpen);
				using (var web = new System.Net.WebClient { Encoding = System.Text.Encoding.UTF8 })
					Assert.Contains("<html", web.DownloadString(view.url));
				StandIn.QueueKey(KeyCode.Escape);
				g.Frames(2);
				Assert.False(view.visible || window.mainWindow.isOpen);
			}
			Assert.NotNull(Game.Find<OtherMain>());
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void StoryAndBlockedUserPages()
	{
		using (Game g = BootTestsRoutes.WithCurrentAssets(99).Boot()) {
			OtherMain other = OpenOther(g);
			Transform blocked = other.blockUserScrollView.transform;
			Func<int, Transform> row = i => blocked.Cast<Transform>().Where(t => t.name.StartsWith("baseBlockUser")).ElementAt(i);
			Assert.Equal(10, g.Screen.Split('\n').Count(l => l.Contains("/baseStoryCategory/Label: 第")));
			Assert.Contains("第10章", g.Screen);
			StandIn.QueueTap("OtherMain.OnClickBlockUser");
			g.Frames(1);
			Assert.Equal("ブロックユーザー", other.CaptionLabel.text);
			Assert.Equal(-160f, row(1).localPosition.y);
			StandIn.QueueTap("OtherMain.OnClickReleaseUser", row(0).gameObject);
			g.Frames(2);
			Assert.Equal(9, blocked.Cast<Transform>().Count(t => t.name.StartsWith("baseBlockUser")));
			Assert.Equal("最終ログイン1時間前", row(0).Find("LoginTimeLabel").GetComponent<UILabel>().text);
			Assert.Equal(0f, row(0).localPosition.y);
			StandIn.QueueTap("OtherMain.OnClickBack");
			g.Frames(2);
			Assert.Equal("その他", other.CaptionLabel.text);
			Assert.False(other.blockUserObject.activeSelf);
			StandIn.QueueTap("OtherMain.OnClickBack");
			g.WaitFor<WorldMap>();
			Assert.Empty(StandIn.Exceptions);
		}
	}
}

/// J48: the debug overlay of the scene Main and the debug scene's movie buttons.
public class OtherTestsDebug
{
	[Fact]
	public void TwoFingerHoldOpensOverlayWithItsWindows()
	{
		try { using (Game g = new Game()) {
			StandIn.DebugBuild = true;
			AppDebug.isEnableLog = true;
			g.Boot();
			g.WaitFor<AssetDownload>();
			Vector3 at = new Vector3(100, 100, 0);
			StandIn.QueueTouch(at, TouchPhase.Began, 2);
			for (int i = 0; i < 34; i++) StandIn.QueueTouch(at, TouchPhase.Stationary, 2);
			g.Frames(25);
			Assert.DoesNotContain("Debug", StandIn.GuiTexts);
			g.Frames(10);
			Assert.Equal(new[] { "Debug", "Time", "Memory", "Device", "Log" }, StandIn.GuiTexts.ToArray());
			foreach (string w in new[] { "Time", "Memory", "Device", "Log" }) StandIn.QueueGuiClick(w);
			g.Frames(5);
			string shown = string.Join("\n", StandIn.GuiTexts);
			Assert.Contains("Frame Count : " + Time.frameCount, shown);
			Assert.Contains("Memory : ", shown);
			Assert.Contains("Device Model : ", shown);
			Debug.Log("marker for the log window");
			g.Frames(1);
			Assert.Contains("marker for the log window", string.Join("\n", StandIn.GuiTexts));
			StandIn.QueueGuiClick("Export");
			g.Frames(1);
			string export = Directory.GetFiles(g.DataDir, "log_*.txt").Single();
			Assert.Contains("AppMain scene: AssetDownload", File.ReadAllText(export));
			StandIn.QueueGuiClick("Clear");
			g.Frames(2);
			Assert.DoesNotContain("marker for the log window", string.Join("\n", StandIn.GuiTexts));
			Assert.Empty(StandIn.Exceptions);
		} } finally {
			StandIn.DebugBuild = false;
			AppDebug.isEnableLog = false;
		}
	}

	[Fact]
	public void DebugSceneMovieButtonsConfirmThenPlayOrOpen()
	{
		using (Game g = new Game()) {
			// the debug scene's content, as its scene file holds it (the script with its two confirm windows)
			UnityEngine.Object.Instantiate(StandIn.MakePlaceholderPrefab("AppDebugScene"));
			g.Frames(2);
			Assert.Null(Game.Find<CommonWindow>());
			StandIn.QueueGuiClick("(実機のみ)Movie1");
			g.Frames(1);
			Assert.True(Game.Find<CommonWindow>().isOpen);
			StandIn.QueueTap("AppDebugScene.OnClickButtonSubmit1");
			g.Frames(1);
			Assert.Contains("movie: file://" + Path.Combine(g.DataDir, "asset", "test.mp4"), StandIn.LogLines);
			StandIn.QueueTap("AppDebugScene.OnClickCancel");
			StandIn.QueueGuiClick("Movie2");
			StandIn.QueueTap("AppDebugScene.OnClickButtonSubmit2");
			g.Frames(3);
			Assert.Contains("open url: http://movies.example/movies/test.mp4", StandIn.LogLines);
			StandIn.QueueTap("AppDebugScene.OnClickCancel");
			g.Frames(1);
			Assert.Null(Game.Find<CommonWindow>());
			Assert.Empty(StandIn.Exceptions);
		}
	}
}

/// Issue 5: the CSV master data, the backup file's round trip, and the /api/masters reply at the title.
public class OtherTestsData
{
	[Fact]
	public void CsvTablesGroupAndOrderTheirRows()
	{
		using (new Game()) {
			AppData app = AppData.GetInstance();
			app.SetMasterData();
			MasterQuestData q = app.masterQuests[102];
			Assert.Equal(new[] { 1L }, q.groupIds[0].Select(p => p.Key));
			Assert.Equal(new[] { 3L, 2L }, q.groupIds[1].Select(p => p.Key));
			Assert.Equal(new[] { 70, 30 }, q.groupIds[1].Select(p => p.Value));
			Assert.Equal(new[] { "field_forest_2", "field_forest_1" }, q.fieldFileNames[1]);
			Assert.Equal(new[] { 4L, 5L }, app.masterAbilityGroups[12].masterAbilityIds.Select(i => (long)i));
			Assert.Equal(new[] { 101L, 102L, 103L }, app.masterAreas[1].masterQuests.Select(m => m.id).Take(3));
			Assert.Equal(0, app.masterUserLevelUps[0].level);
			Assert.Equal(1, app.masterUserLevelUps[1].level);
			Assert.Throws<ArgumentException>(() => DummyData.CreateMasterItems(app.masterItems));
		}
	}

	[Fact]
	public void BackupRoundTripRestoresOnlyTheSamePlayer()
	{
		using (Game g = new Game()) {
			AppData app = AppData.GetInstance();
			app.SetMasterData();
			app.userData.identityKey = "user-1";
			DummyData.CreateUserMedals(app.userMedals, app.masterMedals, app.masterMonsters, app.masterAbilityGroups, app.masterMedalLevelUps);
			DummyData.CreateUserItems(app.userItems, app.masterItems);
			DummyData.CreateUserEquips(app.userEquips, app.userMedals);
			DummyData.CreateUserPresents(app.userPresents);
			app.QuestRecordClear(101, 3);
			app.DramaRecordRead("epi_1_1");
			app.userData.name = "セーブ";
			app.SaveBackupData();
			Assert.True(File.Exists(Path.Combine(g.DataDir, ConstData.BACKUP_FILE_NAME)));

			g.Restart();
			app = AppData.GetInstance();
			app.SetMasterData();
			app.LoadBackupUserData("user-1", "");
			app.LoadBackupData();
			Assert.Equal("セーブ", app.userData.name);
			Assert.Equal(app.masterMedals.Count, app.userMedals.Count);
			Assert.All(app.userMedals.Values, m => Assert.Same(app.masterMedals[m.masterMedal.id], m.masterMedal));
			Assert.Equal(app.masterItems.Count, app.userItems.Count);
			Assert.Equal(4, app.userEquips.Count);
			Assert.Equal(19, app.userPresents.Count);
			Assert.True(app.QuestRecordIsClear(101) && !app.QuestRecordIsClear(102));
			Assert.Equal(1, app.dramaRecords["epi_1_1"].readCount);

			g.Restart();
			app = AppData.GetInstance();
			app.SetMasterData();
			app.LoadBackupUserData("user-2", "");
			app.LoadBackupData();
			Assert.Empty(app.userMedals);
			Assert.NotEqual("セーブ", app.userData.name);
		}
	}

	[Fact]
	public void TitleStartFillsEveryMasterTableFromTheServer()
	{
		using (Game g = BootTestsRoutes.WithCurrentAssets(99).Boot()) {
			g.WaitFor<TitleMain>();
			StandIn.QueueTap("TitleMain.OnClick");
			Assert.True(g.RunUntil(() => AppData.GetInstance().isMasterLoaded, 600), g.Log);
			AppData app = AppData.GetInstance();
			var reply = (System.Collections.Generic.Dictionary<string, object>)MiniJSON.Json.Deserialize(
				File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "masters.json")));
			Func<string, int> rows = key => ((System.Collections.Generic.List<object>)reply[key]).Count;
			Assert.True(g.Requested("GET /api/masters"));
			Assert.Equal(rows("ability"), app.masterAbilities.Count);
			Assert.Equal(rows("ability_group"), app.masterAbilityGroups.Count);
			Assert.Equal(rows("item"), app.masterItems.Count);
			Assert.Equal(rows("medal"), app.masterMedals.Count);
			Assert.Equal(rows("medal_level_up") + 1, app.masterMedalLevelUps.Count);
			Assert.Equal(rows("medal_rank_up"), app.masterMedalRankUps.Count);
			Assert.Equal(rows("skill"), app.masterSkills.Count);
			Assert.Equal(rows("skill_offset"), app.masterSkillOffsets.Count);
			Assert.Equal(rows("purchase"), app.masterPurchases.Count);
			Assert.Equal(rows("user_level_up") + 1, app.masterUserLevelUps.Count);
			Assert.Equal(rows("monster"), app.masterMonsters.Count);
			Assert.Empty(StandIn.Exceptions);
		}
	}
}

/// J52–J54: SPFX effects and the sparkle burst.
public class OtherTestsEffects
{
	[Fact]
	public void OneShotEffectPlaysFromItsBundleThenGoes()
	{
		using (Game g = BootTestsRoutes.WithCurrentAssets(99).Boot()) {
			g.WaitFor<TitleMain>();
			// as GoldItemView plays the treasure box: a bundle prefab at a point, ended by a timeout
			SPFX.SPFXPlayer player = SPFX.SPFXPlayer.Play("SPFXlc_tresurebox_drop", new Vector3(1, 2, 0), Quaternion.identity, SPFX.WaitForTimeout.Config(0.5f).Update);
			Assert.True(g.RunUntil(() => player.isLoaded, 60), g.Log);
			GameObject effect = player.spfxInst.gameObject;
			Assert.Equal(new Vector3(1, 2, 0), effect.transform.position);
			Assert.True(g.RunUntil(() => player.isDestroyed, 60));
			Assert.True(effect == null);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void TriggerEndsLoopingEffectAfterThreeSeconds()
	{
		using (Game g = new Game()) {
			GameObject prefab = StandIn.MakePlaceholderPrefab("spfxTrigger");
			prefab.GetComponent<SPFX.SPFXInstance>().IsLoop = true;
			SPFX.SPFXInstance effect = ((GameObject)UnityEngine.Object.Instantiate(prefab)).GetComponent<SPFX.SPFXInstance>();
			g.Frames(85);
			Assert.True(effect.IsPlaying());
			g.Frames(45);
			Assert.False(effect.IsPlaying());
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void DemoViewerRunsLoadPlayTriggerUnload()
	{
		using (Game g = new Game()) {
			// the demo scene as its file holds it: the script with its logo (a blank 0x0 texture would never end the tiling loop)
			GameObject scene = StandIn.MakePlaceholderPrefab("ControlScript");
			scene.GetComponent<ControlScript>().m_LogTexture = new Texture2D(128, 64);
			UnityEngine.Object.Instantiate(scene);
			g.Frames(1);
			foreach (string button in new[] { "Load", "Play OnGameObject", "Kick Trigger", "Unload" }) {
				Assert.True(g.RunUntil(() => StandIn.GuiTexts.Contains(button), 200), button + ": " + g.Log);
				StandIn.QueueGuiClick(button);
				g.Frames(1);
			}
			Assert.Equal(new[] { "STATUS: Loading", "STATUS: Loaded", "STATUS: Playing" }, StandIn.LogLines.Where(l => l.StartsWith("STATUS")).Take(3));
			Assert.True(g.RunUntil(() => StandIn.GuiTexts.Contains("Load"), 5));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void SparkleBurstSpawnsElevenInOneQuadrant()
	{
		using (Game g = new Game()) {
			// the KiraRoot prefab as its file holds it: kira_root with a sparkle that carries t_kira1_random
			GameObject prefab = StandIn.MakePlaceholderPrefab("kira_root");
			prefab.GetComponent<kira_root>().t_kira1_1.GetComponent<t_kira1_random>();
			GameObject root = (GameObject)UnityEngine.Object.Instantiate(prefab);
			g.Frames(2);
			Func<t_kira1_random[]> sparks = () => root.GetComponentsInChildren<t_kira1_random>().Where(s => s.transform.parent == root.transform && s.name.EndsWith("(Clone)")).ToArray();
			Assert.Empty(sparks());
			g.Frames(40);
			Assert.Equal(11, sparks().Length);
			Assert.All(sparks(), s => Assert.True(s.transform.localPosition.x >= 0 && s.transform.localPosition.x < 150 && s.transform.localPosition.y >= 0 && s.transform.localPosition.y < 150));
			Assert.Empty(StandIn.Exceptions);
		}
	}
}
