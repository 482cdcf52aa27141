using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// The world map, its tutorial, areas, quests, the hourly login bonus, raid start.
public static class WorldMapTestsPath
{
	/// The program's path for a player who has registered (identityKey saved) at this prologueState:
	/// title tap → asset download → its Next button. Ends on the screen the game routes to.
	public static Game Start(int state) { return Start(state, null); }

	/// The same with the server stand-in on a data folder of its own (its --data DIR) and failures (its --fail).
	public static Game Start(int state, string serverData, params string[] fails)
	{
		Game g = new Game(state, serverData, fails);
		PlayerPrefs.SetString("identityKey", "user-1");
		PlayerPrefs.Save();
		return Enter(g.Boot());
	}

	/// The title and download screens left as a player leaves them (tap, then Next), until the map or a quest list.
	public static Game Enter(Game g)
	{
		for (int i = 0; i < 3; i++) {
			Assert.True(g.RunUntil(() => !AppMain.GetInstance().isSceneChanging && (Game.Find<TitleMain>() != null
				|| Game.Find<AssetDownload>() != null && StandIn.LogLines.Any(l => l.StartsWith("Finish Update Package Asset. result=True")))), g.Log);
			if (Game.Find<TitleMain>() != null) g.Do("tap TitleMain.OnClick");
			else {
				g.Do("tap AssetDownload.ChangeSceneWorldMap");
				StandIn.LogLines.Clear();
			}
			if (g.RunUntil(() => Game.Find<WorldMap>() != null || Game.Find<QuestSelect>() != null, 600)) break;
		}
		return g;
	}

	/// The world map of a player past the tutorial, with its first requests answered.
	public static Game ToMap() { return ToMap(null); }

	public static Game ToMap(string serverData)
	{
		Game g = Start(99, serverData);
		g.WaitFor<WorldMap>();
		Assert.True(g.RunUntil(() => g.Requested("GET /api/users/user-1/medals") && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
		g.Frames(40);
		return g;
	}

	/// The server's data with the player's file (or another of its files) changed in one place (a data folder as the
	/// server's --data takes it; the server reads it when it starts, so it goes once the game is made).
	public static Game ToMapWithPlayer(string from, string to, string file = "player.json")
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-test-server-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		string player = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", file));
		Assert.Contains(from, player);
		File.WriteAllText(Path.Combine(dir, file), player.Replace(from, to));
		try { return ToMap(dir); } finally { Directory.Delete(dir, true); }
	}

	/// A child by name, without the placeholder's Find making one.
	public static Transform Child(Component parent, string path)
	{
		Transform t = parent.transform;
		foreach (string part in path.Split('/')) {
			Transform next = null;
			for (int i = 0; i < t.childCount; i++) if (t.GetChild(i).name == part) next = t.GetChild(i);
			if (next == null) return null;
			t = next;
		}
		return t;
	}

	public static GameObject Area(long id) { return Child(Game.Find<WorldMap>(), "objAreas/" + id).gameObject; }

	public static QuestSelect ToQuests(Game g, long areaId)
	{
		g.Do("tap WorldMap.OnClickArea objAreas/" + areaId);
		QuestSelect qs = g.WaitFor<QuestSelect>();
		Assert.True(g.RunUntil(() => !WebAPIProcess.GetInstance().IsBusy() && Child(qs, "scrollView/" + (areaId == 1 ? 1 : areaId * 100 + 1)) != null), g.Log);	// the area's first quest
		g.Frames(10);
		return qs;
	}

	/// The hourly login bonus (shown once the notices close) claimed with its button, its unite window up.
	public static void ClaimLoginBonus(Game g)
	{
		LoginBonus bonus = g.WaitFor<LoginBonus>();
		Assert.True(g.RunUntil(() => bonus.transform.Find("Background/SubmitButton").gameObject.activeSelf));
		g.Do("tap LoginBonus.OnClickSubmit");
		Assert.True(g.RunUntil(() => !bonus.gameObject.activeSelf), g.Log);
	}

	public static bool SceneIs(AppMain.Scene scene) { return AppMain.GetInstance().GetScene() == scene && !AppMain.GetInstance().isSceneChanging; }
}

public class WorldMapTests
{
	[Fact]
	public void StartShowsWorldMapWithAreasPlayerAndNotices()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			string s = g.Screen;
			Assert.Contains("sub-scene: WorldMap", s);
			Assert.Contains("staminaLabel: 20/30", s);
			Assert.Contains("userNameLabel: プレイヤー", s);
			Assert.Contains("objAreas/1/Name/Label: はじまりの森", s);
			Assert.Contains("objAreas/2/Name/Label: 水晶の洞窟", s);
			Assert.True(WorldMapTestsPath.Area(1).activeInHierarchy);
			Assert.Contains("webview: http://127.0.0.1:" + new Uri(g.Server.Url).Port + "/informations/user-1", StandIn.LogLines);
			Assert.True(g.Requested("GET /api/users/user-1/areas") && g.Requested("GET /api/users/user-1/mypages"));
			// the area icon is a copy of the bundle's prefab on the area's point
			Assert.NotNull(WorldMapTestsPath.Child(Game.Find<WorldMap>(), "ScroolView/Areas/1/Point/Icon_1(Clone)"));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void RouteLineDotsRunFromAreaToArea()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			WorldMapLine line = Game.Find<WorldMapLine>();
			Assert.Same(Game.Find<WorldMap>().transform.Find("scrollView"), line.transform.parent);
			// area 2 (150,-50) → area 1 (-200,100): 350 units / 100 per dot = 3 steps, 4 dots beside the base sprite
			Transform[] dots = Enumerable.Range(0, line.transform.childCount).Select(i => line.transform.GetChild(i)).Where(t => t.name == "SpriteBase").ToArray();
			Assert.Equal(5, dots.Length);
			Assert.Equal(150f, dots[1].localPosition.x, 2);
			Assert.Equal(-200f, dots[4].localPosition.x, 2);
			Assert.Equal(100f, dots[4].localPosition.y, 2);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	/// Area 2 moved within one dot of area 1: its route line is one dot, standing at area 2.
	[Fact]
	public void RouteLineShorterThanADotDrawsItsOneDotAtTheArea()
	{
		using (Game g = WorldMapTestsPath.ToMapWithPlayer("\"x\":150,\"y\":-50,", "\"x\":-150,\"y\":100,", "world.json")) {
			Transform[] dots = UnityEngine.Object.FindObjectsOfType<WorldMapLine>().SelectMany(l => Enumerable.Range(0, l.transform.childCount).Select(i => l.transform.GetChild(i))).ToArray();
			Assert.Contains(dots, d => d.localPosition.x == -150f && d.localPosition.y == 100f);
			Assert.All(dots, d => Assert.False(float.IsNaN(d.localPosition.x) || float.IsNaN(d.localPosition.y)));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	static bool LoadingShown() { return WebAPIProcess.GetInstance().transform.Find("mask").gameObject.activeSelf; }

	[Fact]
	public void HourlyLoginBonusIsNotOfferedAgainOnceClaimed()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			g.Do("tap WebViewWindow.OnClickOK");
			WorldMapTestsPath.ClaimLoginBonus(g);
			Assert.True(g.Requested("GET /api/users/user-1/mypages/login_bonus"));
			Assert.False(LoadingShown());
			Assert.Contains("prefabUniteWindow/statusRoot/statusBase/Name: Unite数", g.Screen);
			// its medal's unite shown, back on the map from another screen: the bonus claimed is not offered again
			g.Do("tap AutoUniteWindow.OnClickNext");
			g.Frames(10);
			g.Do("tap WorldMap.OnClickOther");
			Assert.True(g.RunUntil(() => WorldMapTestsPath.SceneIs(AppMain.Scene.OtherMain)), g.Log);
			g.Do("key Escape");
			Assert.True(g.RunUntil(() => WorldMapTestsPath.SceneIs(AppMain.Scene.WorldMap) && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
			g.Frames(30);
			Assert.Null(Game.Find<LoginBonus>());
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void AreaOpensItsQuestsWithLockedOnesHiddenUnderTwoTabs()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			QuestSelect qs = WorldMapTestsPath.ToQuests(g, 1);
			Assert.Equal(1, AppData.GetInstance().backupData.currentAreaId);
			Assert.True(g.Requested("GET /api/users/user-1/areas/1/quests"));
			string s = g.Screen;
			Assert.Contains("はじまりの森", s);
			Assert.Contains("scrollView/1/Name: 森の入口", s);
			Assert.True(WorldMapTestsPath.Child(qs, "scrollView/1").gameObject.activeSelf);
			Assert.True(WorldMapTestsPath.Child(qs, "scrollView/2").gameObject.activeSelf);	// 1 is cleared
			Assert.Null(WorldMapTestsPath.Child(qs, "scrollView/3"));	// 2 is not: its row stays hidden, unnamed
			Assert.True(WorldMapTestsPath.Child(qs, "scrollView/1/item2").gameObject.activeSelf);
			Assert.False(LoadingShown());
			// the difficulty tabs: the one tapped is drawn active, above the other
			g.Do("tap QuestSelect.OnClickDifficultyButton HardTab");
			g.Frames(1);
			Assert.Equal(new[] { 1, 3 }, qs.difficultyButtons.Select(b => b.depth));
			g.Do("tap QuestSelect.OnClickDifficultyButton NormalTab");
			g.Frames(1);
			Assert.Equal(new[] { 3, 1 }, qs.difficultyButtons.Select(b => b.depth));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void QuestIsRefusedWithoutStaminaAndStartsOnceRefilledWithAJewel()
	{
		using (Game g = WorldMapTestsPath.ToMapWithPlayer("\"stamina\":20,", "\"stamina\":4,")) {
			WorldMapTestsPath.ToQuests(g, 1);
			g.Do("tap QuestSelect.OnClickQuest scrollView/1");
			g.Frames(30);
			Assert.Equal(AppMain.Scene.QuestSelect, AppMain.GetInstance().GetScene());
			RecoveryWindow w = Game.Find<QuestSelect>().GetComponentInChildren<RecoveryWindow>();
			Assert.True(w.mainWindow.isOpen);
			// one of the 30 jewels refills the stamina (on the device only), then the quest starts
			g.Do("tap RecoveryWindow.OnClickJewel");
			g.Frames(3);
			Assert.Equal(29, AppData.GetInstance().userData.paidPoint);
			g.Do("tap RecoveryWindow.OnClickConfirmation");
			g.Frames(3);
			g.Do("tap QuestSelect.OnClickQuest scrollView/1");
			g.WaitFor<Drama>();
			Assert.Equal("quest_101_start", AppData.GetInstance().dramaScriptFilename);
			Assert.Equal(AppMain.Scene.BattleReady, AppData.GetInstance().dramaNextScene);
			Assert.Equal(1, AppData.GetInstance().backupData.currentQuestId);
			Assert.True(g.RunUntil(() => g.Requested("GET /api/users/user-1/formations")));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void QuestWithoutDramaGoesStraightToBattleReady()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			WorldMapTestsPath.ToQuests(g, 1);
			g.Do("tap QuestSelect.OnClickQuest scrollView/2");
			Assert.True(g.RunUntil(() => AppMain.GetInstance().GetScene() == AppMain.Scene.BattleReady), g.Log);
			Assert.Equal(2, AppData.GetInstance().battleResult.questId);
			Assert.Equal(0, PlayerPrefs.GetInt("IsBonusAd", -1));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void WorldMapTutorialLeadsToArea2AndEnds()
	{
		using (Game g = WorldMapTestsPath.Start(15)) {
			g.WaitFor<WorldMap>();
			QuestSelect1 meta = g.WaitFor<QuestSelect1>();
			UILabel text = meta.transform.Find("Background/Text").GetComponent<UILabel>();
			Assert.Equal("さぁ、次に進みましょう。", text.text);
			Assert.False(WorldMapTestsPath.Area(1).transform.Find("Point").GetComponent<BoxCollider>().enabled);
			for (int i = 0; i < 4; i++) { g.Do("tap UIEventListener.OnClick@QuestSelect1(Clone)/Background"); g.Frames(2); }
			Assert.Equal("さぁ。次に進むわよ。", text.text);
			g.Do("tap WorldMap.OnClickArea objAreas/2");
			g.WaitFor<QuestSelect>();
			Assert.Equal(99, PlayerPrefs.GetInt("prologueState"));
			Assert.Equal(2, AppData.GetInstance().backupData.currentAreaId);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void QuestSelectTutorialPointsAtTheSoulBook()
	{
		using (Game g = WorldMapTestsPath.Start(9)) {
			QuestSelect qs = g.WaitFor<QuestSelect>();
			g.WaitFor<QuestSelect1>();
			Assert.True(qs.hand.gameObject.activeSelf);
			Assert.True(qs.transform.Find("BackButton").GetComponent<CommonButton>().isDisable);
			Assert.True(WorldMapTestsPath.Child(qs, "scrollView/1/Button").GetComponent<CommonButton>().isDisable);
			g.Do("tap QuestSelect.OnClickMedal");
			Assert.True(g.RunUntil(() => AppMain.GetInstance().GetScene() == AppMain.Scene.MedalListMain), g.Log);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void MainScreensChangeAndBackKeyReturns()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			g.Do("tap WorldMap.OnClickOther");
			Assert.True(g.RunUntil(() => WorldMapTestsPath.SceneIs(AppMain.Scene.OtherMain)), g.Log);
			g.Do("key Escape");
			Assert.True(g.RunUntil(() => WorldMapTestsPath.SceneIs(AppMain.Scene.WorldMap)), g.Log);
			Assert.NotNull(Game.Find<WorldMap>());
			g.Do("tap WorldMap.OnClickCommunity");
			g.Frames(2);
			Assert.Contains("open url: https://web.lobi.co/game/lostchild", StandIn.LogLines);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void RaidStartFromTheMenuBarGoesToTheRaidList()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			g.Do("tap WebViewWindow.OnClickOK");
			g.Frames(5);
			g.Do("tap MyMenu.OnClickRaid");
			RaidStartMain raid = g.WaitFor<RaidStartMain>();
			Assert.True(g.RunUntil(() => WorldMapTestsPath.SceneIs(AppMain.Scene.RaidStartMain)), g.Log);
			Assert.Equal("3", raid.battlePointLabel.text);
			Assert.Contains("prefabPlayerInfoView/nameLabel: プレイヤー", g.Screen);
			Assert.True(MyMenu.GetInstance().isShown);
			g.Do("tap RaidStartMain.OnClickJoinBattle");
			Assert.True(g.RunUntil(() => AppMain.GetInstance().GetScene() == AppMain.Scene.RaidListMain), g.Log);
			Assert.False(AppData.GetInstance().subjugationIsStartWithOnPerson);
			Assert.Empty(StandIn.Exceptions);
		}
	}
}
