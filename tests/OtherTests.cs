using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// J33–J36: the Other menu, reached from the world map as the player does.
public class OtherTestsMenu
{
	/// From the world map (the notices closed) into Other.
	internal static OtherMain OpenOther(Game g)
	{
		g.Do("tap WebViewWindow.OnClickOK");
		g.Frames(5);
		g.Do("tap WorldMap.OnClickOther");
		OtherMain other = g.WaitFor<OtherMain>();
		Assert.True(g.RunUntil(() => WorldMapTestsPath.SceneIs(AppMain.Scene.OtherMain), 300));
		return other;
	}

	[Fact]
	public void SoundSettingsAreKeptAfterRestart()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			OtherMain other = OpenOther(g);
			Assert.True(other.bgmNoButton.isDisable == false && other.bgmYesButton.isDisable);
			g.Do("tap OtherMain.OnClickSetting");
			g.Do("tap OtherMain.OnClickBgmNo");
			g.Do("tap OtherMain.OnClickSeNo");
			g.Frames(4);
			Assert.Equal("設定", other.CaptionLabel.text);
			Assert.True(other.settingObject.activeSelf);
			AudioSource music = SoundManager.GetInstance().currentBGM;
			Assert.True(music.mute && music.isPlaying && music.clip.name == "battle_rough01");	// the map's music, silenced
			Assert.True(other.bgmNoButton.isDisable && !other.bgmYesButton.isDisable);
			StandIn.LogLines.Clear();
			g.Do("tap OtherMain.OnClickBack");
			g.Frames(2);
			g.Do("tap OtherMain.OnClickBack");
			Assert.True(g.RunUntil(() => StandIn.LogLines.Any(l => l.StartsWith("audio: play emo_")), 300), g.Log);	// the login bonus's voice
			Assert.All(StandIn.LogLines.Where(l => l.StartsWith("audio: play")), l => Assert.EndsWith("(muted)", l));	// and the map's music
			Assert.Empty(StandIn.Exceptions);

			g.Restart().Boot();
			WorldMapTestsPath.Enter(g).WaitFor<WorldMap>();
			Assert.Contains("audio: play 001_se_ui_go (muted)", StandIn.LogLines);	// the title's tap
			Assert.Contains("audio: play battle_rough01 (muted)", StandIn.LogLines);
			other = OpenOther(g);
			Assert.True(other.bgmNoButton.isDisable && !other.bgmYesButton.isDisable);
			Assert.True(other.seNoButton.isDisable && !other.seYesButton.isDisable);
			g.Do("tap OtherMain.OnClickBgmYes");
			g.Frames(2);
			Assert.False(SoundManager.GetInstance().currentBGM.mute);
			Assert.Equal(0, PlayerPrefs.GetInt("muteBgm", -1));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void NotificationSwitchReachesPushService()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			OtherMain other = OpenOther(g);
			Assert.True(other.notificationYesButton.isDisable);
			g.Do("tap OtherMain.OnClickNotificationNo");
			g.Frames(2);
			Assert.False(AppMain.GetInstance().GetComponent<FelloPush>().notificationsEnabled);
			Assert.Contains("push: notifications off", StandIn.LogLines);
			Assert.False(AppData.GetInstance().backupData.isNotification);
			Assert.True(other.notificationNoButton.isDisable && !other.notificationYesButton.isDisable);
			g.Do("tap OtherMain.OnClickNotificationYes");
			g.Frames(2);
			Assert.True(AppMain.GetInstance().GetComponent<FelloPush>().notificationsEnabled);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void HostedPagesOpenFromTheServersAddress()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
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
				g.Do("tap " + page[0]);
				Assert.True(g.RunUntil(() => view.visible, 60), page[1]);
				Assert.Equal(page[1], window.caption.text);
				Assert.Equal(g.Server.Url + page[2], view.url);
				Assert.True(window.mainWindow.isOpen);
				g.Do("key Escape");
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
		using (Game g = WorldMapTestsPath.ToMap()) {
			OtherMain other = OpenOther(g);
			Transform blocked = other.blockUserScrollView.transform;
			Func<int, Transform> row = i => blocked.Cast<Transform>().Where(t => t.name.StartsWith("baseBlockUser")).ElementAt(i);
			Assert.Equal(10, g.Screen.Split('\n').Count(l => l.Contains("/baseStoryCategory/Label: 第")));
			Assert.Contains("第10章", g.Screen);
			g.Do("tap OtherMain.OnClickBlockUser");
			g.Frames(1);
			Assert.Equal("ブロックユーザー", other.CaptionLabel.text);
			Assert.Equal(-160f, row(1).localPosition.y);
			g.Do("tap OtherMain.OnClickReleaseUser blockUserScrollView/baseBlockUserCategory");
			g.Frames(2);
			Assert.Equal(9, blocked.Cast<Transform>().Count(t => t.name.StartsWith("baseBlockUser")));
			Assert.Equal("最終ログイン1時間前", row(0).Find("LoginTimeLabel").GetComponent<UILabel>().text);
			Assert.Equal(0f, row(0).localPosition.y);
			g.Do("tap OtherMain.OnClickBack");
			g.Frames(2);
			Assert.Equal("その他", other.CaptionLabel.text);
			Assert.False(other.blockUserObject.activeSelf);
			g.Do("tap OtherMain.OnClickBack");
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
		StandIn.DebugBuild = true;	// the start's --development
		bool logs = AppDebug.isEnableLog;
		AppDebug.isEnableLog = true;	// Debug.isDebugBuild when the type loads, once a process: as a development build's start has it
		try { using (Game g = new Game()) {
			g.Boot();
			g.WaitFor<AssetDownload>();
			g.Do("hold 100,100 32 2");	// 34 frames: Began, 32 held, Ended
			g.Frames(25);
			Assert.DoesNotContain("Debug", StandIn.GuiTexts);
			g.Frames(10);
			Assert.Equal(new[] { "Debug", "Time", "Memory", "Device", "Log" }, StandIn.GuiTexts.ToArray());
			foreach (string w in new[] { "Time", "Memory", "Device", "Log" }) g.Do("gui " + w);
			g.Frames(5);
			string shown = string.Join("\n", StandIn.GuiTexts);
			Assert.Contains("Frame Count : " + Time.frameCount, shown);
			Assert.Contains("Memory : ", shown);
			Assert.Contains("Device Model : ", shown);
			string last = StandIn.LogLines.Last(l => l.Contains("target. url="));	// the download's last request, in the log window
			Assert.Contains(last, shown);
			g.Do("gui Export");
			g.Frames(1);
			string export = Directory.GetFiles(g.DataDir, "log_*.txt").Single();
			Assert.Contains("AppMain scene: AssetDownload", File.ReadAllText(export));
			g.Do("gui Clear");
			g.Frames(2);
			Assert.DoesNotContain(last, string.Join("\n", StandIn.GuiTexts));
			Assert.Empty(StandIn.Exceptions);
		} } finally {
			StandIn.DebugBuild = false;
			AppDebug.isEnableLog = logs;
		}
	}

	[Fact]
	public void DebugSceneMovieButtonsConfirmThenPlayOrOpen()
	{
		using (Game g = new Game()) {
			StandIn.LoadScene("AppDebugScene");
			g.Frames(2);
			Assert.Null(Game.Find<CommonWindow>());
			g.Do("gui (実機のみ)Movie1");
			g.Frames(1);
			Assert.True(Game.Find<CommonWindow>().isOpen);
			g.Do("tap AppDebugScene.OnClickButtonSubmit1");
			g.Frames(1);
			Assert.Contains("movie: file://" + Path.Combine(g.DataDir, "asset", "test.mp4"), StandIn.LogLines);
			g.Do("tap AppDebugScene.OnClickCancel");
			g.Do("gui Movie2");
			g.Do("tap AppDebugScene.OnClickButtonSubmit2");
			g.Frames(3);
			Assert.Contains("open url: http://movies.example/movies/test.mp4", StandIn.LogLines);
			g.Do("tap AppDebugScene.OnClickCancel");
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
			Assert.Empty(StandIn.Exceptions);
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
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void TitleStartFillsEveryMasterTableFromTheServer()
	{
		using (Game g = WorldMapTestsPath.Start(99)) {
			Assert.True(AppData.GetInstance().isMasterLoaded);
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

/// J52–J53: SPFX effects (the sparkle burst, J54, is in ShopTests: the ad refill opens it).
public class OtherTestsEffects
{
	/// The effect player as GoldItemView uses it for the treasure box: a bundle prefab at a point, ended by a timeout.
	[Fact]
	public void OneShotEffectPlaysFromItsBundleThenGoes()
	{
		using (Game g = new Game().Boot()) {
			g.WaitFor<AssetDownload>();
			Assert.True(g.RunUntil(() => PlayerPrefs.GetInt("assetDownloadRemainCount", -1) == 0, 3000), g.Log);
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
	public void DemoViewerRunsLoadPlayTriggerUnload()
	{
		using (Game g = new Game()) {
			StandIn.LoadScene("ControlScript");
			g.Frames(1);
			foreach (string button in new[] { "Load", "Play OnGameObject", "Kick Trigger", "Unload" }) {
				Assert.True(g.RunUntil(() => StandIn.GuiTexts.Contains(button), 200), button + ": " + g.Log);
				g.Do("gui " + button);
				g.Frames(1);
			}
			Assert.Equal(new[] { "STATUS: Loading", "STATUS: Loaded", "STATUS: Playing" }, StandIn.LogLines.Where(l => l.StartsWith("STATUS")).Take(3));
			Assert.True(g.RunUntil(() => StandIn.GuiTexts.Contains("Load"), 5));
			Assert.Empty(StandIn.Exceptions);
		}
	}
}
