using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// J15–J22, J32, J55: the world map, its tutorial, areas, quests, the hourly login bonus, raid start.
public static class WorldMapTestsPath
{
	/// The program's path for a player who has registered (identityKey saved) at this prologueState:
	/// title tap → asset download → its Next button. Ends on the screen the game routes to.
	public static Game Start(int state)
	{
		Game g = new Game(state);
		PlayerPrefs.SetString("identityKey", "user-1");
		PlayerPrefs.Save();
		WireQuestSelectPrefab();
		g.Boot();
		// the screens on the way (title, download) are left as a player would: tap, then Next
		for (int i = 0; i < 3; i++) {
			Assert.True(g.RunUntil(() => !AppMain.GetInstance().isSceneChanging && (Game.Find<TitleMain>() != null
				|| Game.Find<AssetDownload>() != null && StandIn.LogLines.Any(l => l.StartsWith("Finish Update Package Asset. result=True")))), g.Log);
			if (Game.Find<TitleMain>() != null) StandIn.QueueTap("TitleMain.OnClick");
			else {
				StandIn.QueueTap("AssetDownload.ChangeSceneWorldMap");
				StandIn.LogLines.Clear();
			}
			if (g.RunUntil(() => Game.Find<WorldMap>() != null || Game.Find<QuestSelect>() != null, 600)) break;
		}
		return g;
	}

	/// The world map of a player past the tutorial, with its first requests answered.
	public static Game ToMap()
	{
		Game g = Start(99);
		g.WaitFor<WorldMap>();
		Assert.True(g.RunUntil(() => g.Requested("GET /api/users/user-1/medals") && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
		g.Frames(40);
		return g;
	}

	/// The two difficulty tabs that QuestSelect's prefab holds in its arrays (a placeholder's arrays are empty).
	static void WireQuestSelectPrefab()
	{
		GameObject prefab = Resources.Load<GameObject>("Prefabs/Scenes/QuestSelect");
		QuestSelect qs = prefab.GetComponent<QuestSelect>();
		qs.difficultyButtons = new[] { Tab(prefab, "NormalTab").AddComponent<UISprite>(), Tab(prefab, "HardTab").AddComponent<UISprite>() };
		qs.difficultyButtonLabels = new[] { Tab(prefab, "NormalLabel").AddComponent<UILabel>(), Tab(prefab, "HardLabel").AddComponent<UILabel>() };
	}

	/// A child of a prefab, for the objects its inspector arrays hold.
	public static GameObject Tab(GameObject prefab, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(prefab.transform, false);
		return go;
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

	public static GameObject Area(long id) { return Game.Find<WorldMap>().transform.Find("objAreas/" + id).gameObject; }

	public static QuestSelect ToQuests(Game g, long areaId)
	{
		StandIn.QueueTap("WorldMap.OnClickArea", Area(areaId));
		QuestSelect qs = g.WaitFor<QuestSelect>();
		Assert.True(g.RunUntil(() => !WebAPIProcess.GetInstance().IsBusy() && Child(qs, "scrollView/" + (areaId == 1 ? 1 : areaId * 100 + 1)) != null), g.Log);	// the area's first quest
		g.Frames(10);
		return qs;
	}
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
		}
	}

	static bool LoadingShown() { return WebAPIProcess.GetInstance().transform.Find("mask").gameObject.activeSelf; }

	[Fact]
	public void HourlyLoginBonusIsNotOfferedAgainOnceClaimed()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			StandIn.QueueTap("WebViewWindow.OnClickOK");
			LoginBonus bonus = g.WaitFor<LoginBonus>();
			Assert.True(g.RunUntil(() => bonus.transform.Find("Background/SubmitButton").gameObject.activeSelf));
			StandIn.QueueTap("LoginBonus.OnClickSubmit");
			Assert.True(g.RunUntil(() => !bonus.gameObject.activeSelf), g.Log);
			Assert.True(g.Requested("GET /api/users/user-1/mypages/login_bonus"));
			Assert.False(LoadingShown());
			// its medal's unite shown, back on the map from another screen: the bonus claimed is not offered again
			StandIn.QueueTap("AutoUniteWindow.OnClickNext");
			g.Frames(10);
			StandIn.QueueTap("WorldMap.OnClickOther");
			Assert.True(g.RunUntil(() => AppMain.GetInstance().GetScene() == AppMain.Scene.OtherMain && !AppMain.GetInstance().isSceneChanging), g.Log);
			StandIn.QueueKey(KeyCode.Escape);
			Assert.True(g.RunUntil(() => AppMain.GetInstance().GetScene() == AppMain.Scene.WorldMap && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
			g.Frames(30);
			Assert.Null(Game.Find<LoginBonus>());
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void AreaOpensItsQuestsWithLockedOnesHidden()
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
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void QuestIsRefusedWithoutStaminaAndStartsWithIt()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			QuestSelect qs = WorldMapTestsPath.ToQuests(g, 1);
			AppData.GetInstance().userData.stamina = 2;
			StandIn.QueueTap("QuestSelect.OnClickQuest", WorldMapTestsPath.Child(qs, "scrollView/1").gameObject);
			g.Frames(30);
			Assert.Equal(AppMain.Scene.QuestSelect, AppMain.GetInstance().GetScene());
			Assert.Contains("window: mainWindow", g.Screen);	// the recovery window
			AppData.GetInstance().userData.stamina = 20;
			StandIn.QueueTap("QuestSelect.OnClickQuest", WorldMapTestsPath.Child(qs, "scrollView/1").gameObject);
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
			QuestSelect qs = WorldMapTestsPath.ToQuests(g, 1);
			StandIn.QueueTap("QuestSelect.OnClickQuest", WorldMapTestsPath.Child(qs, "scrollView/2").gameObject);
			Assert.True(g.RunUntil(() => AppMain.GetInstance().GetScene() == AppMain.Scene.BattleReady), g.Log);
			Assert.Equal(2, AppData.GetInstance().battleResult.questId);
			Assert.Equal(0, PlayerPrefs.GetInt("IsBonusAd", -1));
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
			for (int i = 0; i < 4; i++) { StandIn.QueueTap("UIEventListener.OnClick@QuestSelect1(Clone)/eventListener"); g.Frames(2); }
			Assert.Equal("さぁ。次に進むわよ。", text.text);
			StandIn.QueueTap("WorldMap.OnClickArea", WorldMapTestsPath.Area(2));
			QuestSelect qs = g.WaitFor<QuestSelect>();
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
			StandIn.QueueTap("QuestSelect.OnClickMedal");
			Assert.True(g.RunUntil(() => AppMain.GetInstance().GetScene() == AppMain.Scene.MedalListMain), g.Log);
		}
	}

	[Fact]
	public void MainScreensChangeAndBackKeyReturns()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			StandIn.QueueTap("WorldMap.OnClickOther");
			Assert.True(g.RunUntil(() => AppMain.GetInstance().GetScene() == AppMain.Scene.OtherMain && !AppMain.GetInstance().isSceneChanging), g.Log);
			StandIn.QueueKey(KeyCode.Escape);
			Assert.True(g.RunUntil(() => AppMain.GetInstance().GetScene() == AppMain.Scene.WorldMap && !AppMain.GetInstance().isSceneChanging), g.Log);
			Assert.NotNull(Game.Find<WorldMap>());
			StandIn.QueueTap("WorldMap.OnClickCommunity");
			g.Frames(2);
			Assert.Contains("open url: https://web.lobi.co/game/lostchild", StandIn.LogLines);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void RaidStartChoosesSoloOrEveryone()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/RaidStartMain"));
			RaidStartMain raid = g.WaitFor<RaidStartMain>();
			g.Frames(2);
			Assert.Equal("3", raid.battlePointLabel.text);
			Assert.True(MyMenu.GetInstance().isShown);
			StandIn.QueueTap("RaidStartMain.OnClickJoinBattle");
			Assert.True(g.RunUntil(() => AppMain.GetInstance().GetScene() == AppMain.Scene.RaidListMain), g.Log);
			Assert.False(AppData.GetInstance().subjugationIsStartWithOnPerson);
			Assert.Empty(StandIn.Exceptions);
		}
	}
}
