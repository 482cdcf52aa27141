/*
 * Drives the game through scripted taps, keys and frames, then reads scene objects, StandIn's log
 * lines and the screen text to check the Other menu (sound and notification switches, hosted
 * pages, story and blocked-user lists), the debug overlay and debug scene, the master-data load at
 * the title, and an effects demo viewer. The Other-menu tests start from WorldMapTestsPath.ToMap
 * and enter through OpenOther. Every test but the overlay one ends by asserting that
 * StandIn.Exceptions is empty. The overlay test instead runs Player.exe in a process of its own
 * with a frame script and splits its output at each screen dump.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// The Other menu, reached from the world map as the player does.
public class OtherTestsMenu
{
	/// From the world map (the notices closed) into Other.
	internal static OtherMain OpenOther(Game g)
	{
		// The world map arrives with the notices' web view open, so it is closed before the Other
		// button can be tapped.
		g.Do("tap WebViewWindow.OnClickOK");
		g.Frames(5);
		g.Do("tap WorldMap.OnClickOther");
		OtherMain other = g.WaitFor<OtherMain>();
		// WaitFor returns once the component exists; this further waits, up to 300, for the app's
		// scene to be OtherMain, so later taps land on a finished scene change.
		Assert.True(g.RunUntil(() => WorldMapTestsPath.SceneIs(AppMain.Scene.OtherMain), 300));
		return other;
	}

	[Fact]
	public void SoundSettingsAreKeptAfterRestart()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			OtherMain other = OpenOther(g);
			// A disabled button marks the current choice: music starts on, so Yes is disabled and
			// No is tappable.
			Assert.True(other.bgmNoButton.isDisable == false && other.bgmYesButton.isDisable);
			g.Do("tap OtherMain.OnClickSetting");
			g.Do("tap OtherMain.OnClickBgmNo");
			g.Do("tap OtherMain.OnClickSeNo");
			g.Frames(4);
			Assert.Equal("設定", other.CaptionLabel.text);
			Assert.True(other.settingObject.activeSelf);
			AudioSource music = SoundManager.GetInstance().currentBGM;
			// Muting keeps the map's track playing with mute set rather than stopping it.
			Assert.True(music.mute && music.isPlaying && music.clip.name == "battle_rough01");	// the map's music, silenced
			Assert.True(other.bgmNoButton.isDisable && !other.bgmYesButton.isDisable);
			// Cleared so the checks below see only the audio played after leaving the settings.
			StandIn.LogLines.Clear();
			g.Do("tap OtherMain.OnClickBack");
			g.Frames(2);
			// The first Back leaves the settings page; this second one leaves Other for the world
			// map.
			g.Do("tap OtherMain.OnClickBack");
			Assert.True(g.RunUntil(() => StandIn.LogLines.Any(l => l.StartsWith("audio: play emo_")), 300), g.Log);	// the login bonus's voice
			// With both music and sound effects off, every play line since the clear, the voice
			// included, must end in "(muted)".
			Assert.All(StandIn.LogLines.Where(l => l.StartsWith("audio: play")), l => Assert.EndsWith("(muted)", l));	// and the map's music
			Assert.Empty(StandIn.Exceptions);

			// After the restart both mutes come back: the title's tap and the map's music are
			// logged as muted.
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
			// The default of -1 would show that the key had never been written; 0 shows Yes stored
			// it.
			Assert.Equal(0, PlayerPrefs.GetInt("muteBgm", -1));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void NotificationSwitchReachesPushService()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			OtherMain other = OpenOther(g);
			// Notifications start on, so Yes is the disabled button.
			Assert.True(other.notificationYesButton.isDisable);
			g.Do("tap OtherMain.OnClickNotificationNo");
			g.Frames(2);
			// One tap reaches three places: the FelloPush component, the push log line and
			// backupData.isNotification.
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
			// Each row holds the button's handler, the caption it should show and the path
			// appended to the server's address.
			string[][] pages = {
				new[] { "OtherMain.OnClickTeamOfUse", "利用規約", "/htmlview/list/agreement" },
				new[] { "OtherMain.OnClickHint", "冒険のヒント", "/htmlview/category" },
				new[] { "OtherMain.OnClickInquiry", "お問い合わせ", "/inquiries/user-1" },
				new[] { "OtherMain.OnClickInformation", "おしらせ", "/informations/user-1" },
			};
			foreach (string[] page in pages) {
				g.Do("tap " + page[0]);
				// The page's caption doubles as the failure message, so a timeout names the page
				// that did not open.
				Assert.True(g.RunUntil(() => view.visible, 60), page[1]);
				Assert.Equal(page[1], window.caption.text);
				Assert.Equal(g.Server.Url + page[2], view.url);
				Assert.True(window.mainWindow.isOpen);
				g.Do("key Escape");
				g.Frames(2);
				// Escape has to close both the web view and its window; OtherMain stays, as
				// checked after the loop.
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
			// Picks the i-th block-user row in child order, skipping any other children of the
			// scroll view.
			Func<int, Transform> row = i => blocked.Cast<Transform>().Where(t => t.name.StartsWith("baseBlockUser")).ElementAt(i);
			Assert.Equal(10, g.Screen.Split('\n').Count(l => l.Contains("/baseStoryCategory/Label: 第")));
			Assert.Contains("第10章", g.Screen);
			g.Do("tap OtherMain.OnClickBlockUser");
			g.Frames(1);
			Assert.Equal("ブロックユーザー", other.CaptionLabel.text);
			// Rows are laid out 160 apart, so the second one sits at -160.
			Assert.Equal(-160f, row(1).localPosition.y);
			g.Do("tap OtherMain.OnClickReleaseUser blockUserScrollView/baseBlockUserCategory");
			g.Frames(2);
			// Releasing the first row leaves nine, and the list is laid out again so its new first
			// row is at the top (0).
			Assert.Equal(9, blocked.Cast<Transform>().Count(t => t.name.StartsWith("baseBlockUser")));
			Assert.Equal("最終ログイン1時間前", row(0).Find("LoginTimeLabel").GetComponent<UILabel>().text);
			Assert.Equal(0f, row(0).localPosition.y);
			// Back returns from the blocked list to the Other page, which hides the blocked list.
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

/// The debug overlay of the scene Main and the debug scene's movie buttons.
public class OtherTestsDebug
{
	/// A development build's start (--development), in a process of its own: AppDebug reads Debug.isDebugBuild once,
	/// when its type loads.
	[Fact]
	public void TwoFingerHoldOpensOverlayWithItsWindows()
	{
		// A fresh data directory and script file under the temp path, unique per run by their GUID
		// names.
		string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		string script = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".txt");
		// Each script line starts with the frame it runs at; the four screen commands give
		// screens[0] to screens[3] below.
		File.WriteAllLines(script, new[] {
			"400 hold 100,100 32 2", "425 screen", "435 screen",	// Began, 32 held, Ended: the overlay at the 34th frame
			"440 gui Time", "440 gui Memory", "440 gui Device", "440 gui Log", "445 screen",
			"450 gui Export", "452 gui Clear", "455 screen",
		});
		string player = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Player.exe");
		// The development flag has to be passed at start: AppDebug reads the debug-build state
		// only once, when its type loads.
		ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + player + "\" --server --development --data \"" + data + "\" --frames 460 --script \""
			+ script + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
		string output;
		using (Process p = Process.Start(start)) { output = p.StandardOutput.ReadToEnd(); p.WaitForExit(); }
		// Skip(1) drops the output that comes before the first screen dump.
		string[] screens = output.Split(new[] { "---- screen after frame " }, StringSplitOptions.None).Skip(1).ToArray();
		// At the first dump the hold is still going, so the overlay is not open yet.
		Assert.DoesNotContain("gui: Debug", screens[0]);
		Assert.Contains("gui: Debug\ngui: Time\ngui: Memory\ngui: Device\ngui: Log\n", screens[1]);
		Assert.Contains("Frame Count : ", screens[2]);
		Assert.Contains("Memory : ", screens[2]);
		Assert.Contains("Device Model : ", screens[2]);
		const string last = "Finish Update Package Asset. result=True";	// the download's last line, in the log window
		Assert.Contains("gui: <Log>", screens[2]);
		Assert.Contains(last, screens[2]);
		// Export writes exactly one log_*.txt file into the data directory, and it holds the scene
		// log.
		string export = Directory.GetFiles(data, "log_*.txt").Single();
		Assert.Contains("AppMain scene: AssetDownload", File.ReadAllText(export));
		// Clear at frame 452 has emptied the log window by the last dump.
		Assert.DoesNotContain(last, screens[3]);
		// StandIn.Exceptions belongs to the other process, so its count is read from the printed
		// output.
		Assert.Contains("exceptions: 0", output);
	}

	[Fact]
	public void DebugSceneMovieButtonsConfirmThenPlayOrOpen()
	{
		using (Game g = new Game()) {
			StandIn.LoadScene("AppDebugScene");
			g.Frames(2);
			// No confirm window exists until a movie button is pressed.
			Assert.Null(Game.Find<CommonWindow>());
			g.Do("gui (実機のみ)Movie1");
			g.Frames(1);
			Assert.True(Game.Find<CommonWindow>().isOpen);
			g.Do("tap AppDebugScene.OnClickButtonSubmit1");
			g.Frames(1);
			// The first movie plays the file test.mp4 from the data directory's asset folder.
			Assert.Contains("movie: file://" + Path.Combine(g.DataDir, "asset", "test.mp4"), StandIn.LogLines);
			g.Do("tap AppDebugScene.OnClickCancel");
			g.Do("gui Movie2");
			g.Do("tap AppDebugScene.OnClickButtonSubmit2");
			g.Frames(3);
			Assert.Contains("open url: http://movies.example/movies/test.mp4", StandIn.LogLines);
			g.Do("tap AppDebugScene.OnClickCancel");
			g.Frames(1);
			// Cancel closes the confirm window entirely, not just hides it.
			Assert.Null(Game.Find<CommonWindow>());
			Assert.Empty(StandIn.Exceptions);
		}
	}
}

/// The CSV master data and the /api/masters reply at the title.
public class OtherTestsData
{
	/// A server whose masters lack a table: the title's start fills it from the CSV files of Resources/Dummies, as it
	/// fills the quests and areas, which no server table holds.
	[Fact]
	public void CsvTablesFillWhatTheServersMastersLack()
	{
		// ServerData serves an edited copy of masters.json with the two tables removed, reached
		// through IDictionary.
		string dir = BootTestsStart.ServerData("masters.json", m => {
			((System.Collections.IDictionary)m).Remove("ability_group");
			((System.Collections.IDictionary)m).Remove("user_level_up");
		});
		using (Game g = BootTestsQueue.Title99(dir).Boot()) {
			g.WaitFor<TitleMain>();
			g.Do("tap TitleMain.OnClick");
			AppData app = AppData.GetInstance();
			// Tapping the title starts the master load; this waits up to 600 for it to finish.
			Assert.True(g.RunUntil(() => app.isMasterLoaded, 600), g.Log);
			Assert.True(g.Requested("GET /api/masters"));
			MasterQuestData q = app.masterQuests[102];
			// Quest 102 comes only from the CSV files: group 0 holds key 1, group 1 keys 3 and 2
			// with values 70 and 30.
			Assert.Equal(new[] { 1L }, q.groupIds[0].Select(p => p.Key));
			Assert.Equal(new[] { 3L, 2L }, q.groupIds[1].Select(p => p.Key));
			Assert.Equal(new[] { 70, 30 }, q.groupIds[1].Select(p => p.Value));
			Assert.Equal(new[] { "field_forest_2", "field_forest_1" }, q.fieldFileNames[1]);
			Assert.Equal(new[] { 4L, 5L }, app.masterAbilityGroups[12].masterAbilityIds.Select(i => (long)i));
			Assert.Equal(new[] { 101L, 102L, 103L }, app.masterAreas[1].masterQuests.Select(m => m.id).Take(3));
			// Row 0 of the user level-up table has level 0; the tables built from level-up data
			// hold one row more than the reply, as checked in the next test.
			Assert.Equal(0, app.masterUserLevelUps[0].level);
			Assert.Equal(100, app.masterUserLevelUps[2].exp);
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
			// The reply's row count for a key, the list under that key in masters.json.
			Func<string, int> rows = key => ((System.Collections.Generic.List<object>)reply[key]).Count;
			Assert.True(g.Requested("GET /api/masters"));
			Assert.Equal(rows("ability"), app.masterAbilities.Count);
			Assert.Equal(rows("ability_group"), app.masterAbilityGroups.Count);
			Assert.Equal(rows("item"), app.masterItems.Count);
			Assert.Equal(rows("medal"), app.masterMedals.Count);
			// One row more than the reply, as with user_level_up below.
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

/// SPFX effects (the treasure box's one-shot effects are in BattleTests, the sparkle burst in ShopTests:
/// the ad refill opens it).
public class OtherTestsEffects
{
	[Fact]
	public void DemoViewerRunsLoadPlayTriggerUnload()
	{
		using (Game g = new Game()) {
			StandIn.LoadScene("ControlScript");
			g.Frames(1);
			foreach (string button in new[] { "Load", "Play OnGameObject", "Kick Trigger", "Unload" }) {
				// Waits up to 200 for each button's label to appear among the GUI texts before
				// pressing it.
				Assert.True(g.RunUntil(() => StandIn.GuiTexts.Contains(button), 200), button + ": " + g.Log);
				g.Do("gui " + button);
				g.Frames(1);
			}
			Assert.Equal(new[] { "STATUS: Loading", "STATUS: Loaded", "STATUS: Playing" }, StandIn.LogLines.Where(l => l.StartsWith("STATUS")).Take(3));
			// After Unload the Load button comes back within 5.
			Assert.True(g.RunUntil(() => StandIn.GuiTexts.Contains("Load"), 5));
			Assert.Empty(StandIn.Exceptions);
		}
	}
}
