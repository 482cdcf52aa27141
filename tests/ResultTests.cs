using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// J12–J18: the result screen after a won battle. The state the battle's win path leaves (Manager.VictoryLoop and
/// WhiteOutLoopCoroutine): appData.battleResult with the party, drops, exp and gold, the party's battleBridge, the
/// menu's request queue gone with the old "Main", VariableManager.appMainCurrentScene = Result, "Main" loaded again.
public class ResultTests
{
	static T Field<T>(object o, string name) { return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o); }

	public static Result Won(Game g, long questId, int exp, long[] items, long[] medals)
	{
		MedalTestsPrefabs.Fill();
		// the prefab's medal row tells its MedalInfo of each level-up (ExpGet.Send → MedalInfo.LevelUp)
		Result prefab = MedalTestsPrefabs.Prefab<Result>("Prefabs/Scenes/Result");
		MedalInfo info = Field<GameObject>(prefab, "prefabMedalInfo").GetComponent<MedalInfo>();
		info.medalExp.functionName = "LevelUp";
		info.medalExp.target = info.gameObject;
		// the quest was picked from area 1's list, which the server gave
		WebAPI.Area.QuestList.Get quests = new WebAPI.Area.QuestList.Get { areaId = 1 };
		WebAPIProcess.GetInstance().Begin(quests);
		Assert.True(g.RunUntil(() => quests.isFinished), g.Log);
		AppData app = AppData.GetInstance();
		VariableManager.appData = app;
		app.backupData.currentAreaId = 1;
		app.backupData.currentQuestId = questId;
		app.battleResult = new BattleResult { areaId = 1, questId = questId, rating = 3, exp = exp, gold = 120,
			userMedalIds = new long[] { 1, 2 }, enemyGroupIds = new long[] { 1, 2 }, itemIds = items, medalIds = medals };
		app.battleBridge = new List<BattleBridge>();
		foreach (long id in new long[] { 1, 2 }) {
			BattleBridge b = new GameObject("BattleBridge").AddComponent<BattleBridge>();
			b.medalId = id;
			b.position = app.battleBridge.Count;
			app.battleBridge.Add(b);
		}
		// leaving "Main" for the battle took the menu's request queue with it (AppMain.LoadLevelCoroutine)
		UnityEngine.Object.Destroy(WebAPIProcess.GetInstance().gameObject);
		g.Frames(1);
		VariableManager.appMainCurrentScene = AppMain.Scene.Result;
		StandIn.LoadScene("Main");
		Result r = g.WaitFor<Result>();
		Assert.True(g.RunUntil(() => g.Requested("POST /api/users/user-1/areas/1/quests/" + questId + "/battles/success") && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
		g.Frames(20);
		return r;
	}

	static string State(Result r) { return Field<object>(r, "state").ToString(); }

	static void Next(Game g, int frames = 20) { StandIn.QueueTap("Result.OnClickNextButton"); g.Frames(frames); }

	/// Victory tween → stars → medals (the first press fills the bars, the second leaves) → items.
	static void ToItems(Game g, Result r)
	{
		for (int i = 0; i < 5 && State(r) != "Items"; i++) Next(g);
		Assert.Equal("Items", State(r));
		// the first press here ends the item window's slide (its tween has no finished callback wired)
	}

	[Fact]
	public void ResultJ12ReportsClearedQuestAndStepsToItems()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Result r = Won(g, 1, 150, new long[] { 2 }, new long[0]);
			Dictionary<string, object> body = g.Server.LastBody("/api/users/user-1/areas/1/quests/1/battles/success");
			Assert.Equal(new object[] { 1L, 2L }, ((List<object>)body["user_medal_ids"]).ToArray());
			Assert.Equal(new object[] { 2L }, ((List<object>)body["item_ids"]).ToArray());
			Assert.Equal(150L, body["exp"]);
			Assert.Equal(3L, body["rating"]);
			Assert.Contains("titleText: 森の入口", g.Screen);
			// the victory effect's tween has run by itself to the stars
			Assert.Equal("Evaluate", State(r));
			Next(g);
			Assert.Equal("Medals", State(r));
			Next(g); Next(g);
			Assert.Equal("Items", State(r));
			Assert.Contains("resultText: 獲得アイテム", g.Screen);
			// nothing new after the items: the next press ends
			Assert.Contains("nextButton/label: 終了", g.Screen);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void ResultJ13MedalsGainExpAndLevelUpOnTheCurve()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Result r = Won(g, 1, 150, new long[0], new long[0]);
			Next(g); Next(g, 200);
			Assert.Equal("Medals", State(r));
			MedalInfo[] infos = r.GetComponentsInChildren<MedalInfo>().Where(m => m.medalExp.maxLevel > 0).ToArray();
			// medal 1: Lv.5 with 250 exp + 150 = 400, past level 6 (360) and short of 7 (490)
			Assert.Equal(6, infos[0].medalExp.level);
			Assert.Equal(40f / 130f, infos[0].medalExp.rate, 3);
			// medal 2: Lv.3 with 90 + 150 = 240, past level 4 (160)
			Assert.Equal(4, infos[1].medalExp.level);
			Assert.Contains("medalLv: Lv.6", g.Screen);
			Assert.Contains("medalGetAp: AP+1", g.Screen);
			Assert.True(infos.All(m => m.medalExp.IsCompleted()));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void ResultExpStopsAtTheRanksLevelCap()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			// the mermaid (rank 1, level cap 25) at its cap, 60 exp short of level 26 (6760)
			UserMedalData mermaid = AppData.GetInstance().userMedals[2];
			mermaid.level = 25;
			mermaid.exp = 6700;
			Result r = Won(g, 1, 150, new long[0], new long[0]);
			Next(g); Next(g, 200);
			MedalInfo info = r.GetComponentsInChildren<MedalInfo>().Where(m => m.medalExp.maxLevel > 0).ElementAt(1);
			Assert.True(info.medalExp.IsCompleted());
			Assert.Equal(25, info.medalExp.level);
			Assert.Equal(1f, info.medalExp.rate);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void ResultJ14InspectAnObtainedItem()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Result r = Won(g, 1, 0, new long[] { 2 }, new long[0]);
			ToItems(g, r);
			Transform grid = Field<UIGrid>(r, "gridItems").transform;
			GameObject item = Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).gameObject).Single(o => o.name == "2" && o.activeSelf);
			StandIn.QueueTap("Result.OnClickItem", item);
			g.Frames(5);
			Assert.Contains("itemName: 炎の結晶", g.Screen);
			Assert.Contains("itemDetail: ランクアップの素材", g.Screen);
			Assert.True(Field<CommonWindow>(r, "windowItem").isOpen);
			StandIn.QueueKey(KeyCode.Escape);
			g.Frames(2);
			Assert.False(Field<CommonWindow>(r, "windowItem").isOpen);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void ResultJ15NewMedalRevealedAndItsDetailsOpen()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Result r = Won(g, 1, 0, new long[0], new long[] { 4 });
			ToItems(g, r);
			Next(g); Next(g, 90);
			Assert.Equal("NewMedal", State(r));
			NewMedalWindow w = Game.Find<NewMedalWindow>();
			Assert.Equal(4L, Field<MasterMedalData>(Field<MenuMedal>(w, "menuMedal"), "masterMedal").id);
			StandIn.QueueTap("NewMedalWindow.OnClickNext");
			MedalDetailMain d = g.WaitFor<MedalDetailMain>();
			g.RunUntil(() => !AppMain.GetInstance().isSceneChanging);
			// a new medal's details: OK only, no rank-up or back
			Assert.True(d.okButton.gameObject.activeSelf);
			Assert.False(d.rankUpButton.gameObject.activeSelf || d.backButton.gameObject.activeSelf);
			StandIn.QueueTap("MedalDetailMain.OnClickOK");
			g.WaitFor<Result>();
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void ResultJ16NewFormationRevealed()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Result r = Won(g, 2, 0, new long[0], new long[0]);
			ToItems(g, r);
			Next(g); Next(g);
			Assert.Equal("NewFormation", State(r));
			Assert.Contains("新しい陣形「守りの陣」が", Game.Find<NewFormationWindow>().description.text);
			Assert.Contains("nextButton/label: 終了", g.Screen);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void ResultJ17DuplicateMedalUnitedIntoTheOwnedOne()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Result r = Won(g, 1, 0, new long[0], new long[] { 2 });
			ToItems(g, r);
			Next(g); Next(g, 90);
			Assert.Equal("Unite", State(r));
			AutoUniteWindow w = Game.Find<AutoUniteWindow>();
			// the server's reply names the player's own mermaid (id 2): each row shows its value before and the gain
			Assert.Equal(2L, Field<UserMedalData>(w, "targetUserMedal").id);
			string s = g.Screen;
			Assert.Contains("statusBase/Name: Unite数\nlabel Main/Result/windowAutoUnite/statusRoot/statusBase/CurrentValue: 2\n", s);
			Assert.Contains("statusBase/Name: 体力\nlabel Main/Result/windowAutoUnite/statusRoot/statusBase/CurrentValue: 145\nlabel Main/Result/windowAutoUnite/statusRoot/statusBase/AddValue: [ffffff]([ffdd00]+5[ffffff])", s);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void ResultJ18LeavingEndsTheTutorialBattleAndDownloadsTheNextArea()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			PlayerPrefs.SetInt("prologueState", 14);
			Result r = Won(g, 1, 0, new long[0], new long[0]);
			// the reply opens areas 2 and 3; area 3's package is not here: it is added, and the download scene will
			// show the cleared area's loading images (the first one is here)
			Assert.True(AssetLoader.AssetLoadManager.Instance.isContainPackage("area_3"));
			Assert.Equal(9999, PlayerPrefs.GetInt("assetDownloadRemainCount", -1));
			Assert.StartsWith("asset_loading_1_1,asset_loading_1_2,", PlayerPrefs.GetString("assetLoadingTextures"));
			ToItems(g, r);
			Next(g);
			int before = g.Server.Requests.Count;
			Next(g);
			Assert.Equal(15, PlayerPrefs.GetInt("prologueState", -1));
			g.WaitFor<AssetDownload>();
			Assert.Equal(AppMain.Scene.WorldMap, AppData.GetInstance().assetDownloadNextScene);
			Assert.True(g.RunUntil(() => g.Requested("GET /api/users/user-1/mypages") && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
			List<string> sent = g.Server.Requests.Skip(before).ToList();
			Assert.Contains("GET /api/users/user-1/medals", sent);
			Assert.Contains("GET /api/users/user-1/mypages", sent);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void ResultLeavingInTheTutorialGoesToTheQuestList()
	{
		// 8 → 9 and 11 → 12 end the tutorial battles; before state 15 the quest list follows
		foreach (int state in new[] { 8, 11 }) {
			using (Game g = WorldMapTestsPath.ToMap()) {
				PlayerPrefs.SetInt("prologueState", state);
				Result r = Won(g, 1, 0, new long[0], new long[0]);
				ToItems(g, r);
				Next(g); Next(g);
				Assert.Equal(state + 1, PlayerPrefs.GetInt("prologueState", -1));
				g.WaitFor<QuestSelect>();
				Assert.Empty(StandIn.Exceptions);
			}
		}
	}
}
