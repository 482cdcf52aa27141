using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// The result screen after a quest won from the start (the quest list, its battle fought with the medals
/// tapped whenever full), with the server's answer to battles/success.
public class ResultTests
{
	static T Field<T>(object o, string name) { return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o); }

	/// From an open quest list: the quest won, then Result once battles/success is answered.
	static Result Win(Game g, long areaId, long questId) { return Win(g, BattleTests.StartQuest(g, questId), areaId, questId); }

	internal static Result Win(Game g, Manager m, long areaId, long questId)
	{
		Assert.True(BattleTests.FightWithSkills(g, m, () => Game.Find<Result>() != null, 12000), g.Log);
		Result r = g.WaitFor<Result>();
		Assert.True(g.RunUntil(() => g.Requested("POST /api/users/user-1/areas/" + areaId + "/quests/" + questId + "/battles/success") && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
		g.Frames(20);
		return r;
	}

	static string State(Result r) { return Field<object>(r, "state").ToString(); }

	static void Next(Game g, int frames = 20) { g.Do("tap Result.OnClickNextButton"); g.Frames(frames); }

	/// The next button pressed until the screen leaves.
	internal static void Leave(Game g)
	{
		for (int i = 0; i < 8 && Game.Find<Result>() != null; i++) Next(g, 60);
		Assert.Null(Game.Find<Result>());
	}

	/// Victory tween → stars → medals (the first press fills the bars, the second leaves) → items.
	static void ToItems(Game g, Result r)
	{
		for (int i = 0; i < 5 && State(r) != "Items"; i++) Next(g);
		Assert.Equal("Items", State(r));
	}

	/// Quest 303 won: battles/success reports the party, rating, exp and drops; the screen steps from the
	/// stars through the medals and items to the first of the new medals (4, 5), whose details open with OK only
	/// and come back; the last press leaves for the quest list.
	[Fact]
	public void ResultReportsTheWinRevealsNewMedalsAndLeaves()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			WorldMapTestsPath.ToQuests(g, 3);
			Result r = Win(g, 3, 303);
			Dictionary<string, object> body = g.Server.LastBody("/api/users/user-1/areas/3/quests/303/battles/success");
			Assert.Equal(new object[] { 1L, 2L, 3L }, ((List<object>)body["user_medal_ids"]).ToArray());
			Assert.Equal(new object[] { 4L, 5L }, ((List<object>)body["medal_ids"]).OrderBy(o => (long)o).ToArray());
			Assert.Equal(new object[] { 3L, 3L }, ((List<object>)body["item_ids"]).ToArray());
			Assert.Equal(45L, body["exp"]);
			Assert.Equal(3L, body["rating"]);
			Assert.Contains("titleText: 霧の小道", g.Screen);
			// the victory effect's tween has run by itself to the stars
			Assert.Equal("Evaluate", State(r));
			Next(g);
			Assert.Equal("Medals", State(r));
			Next(g); Next(g);
			Assert.Equal("Items", State(r));
			Assert.Contains("resultText: 獲得アイテム", g.Screen);
			Next(g); Next(g, 90);
			Assert.Equal("NewMedal", State(r));
			NewMedalWindow w = Game.Find<NewMedalWindow>();
			Assert.Equal(4L, Field<MasterMedalData>(Field<MenuMedal>(w, "menuMedal"), "masterMedal").id);
			g.Do("tap NewMedalWindow.OnClickNext");
			MedalDetailMain d = g.WaitFor<MedalDetailMain>();
			g.RunUntil(() => !AppMain.GetInstance().isSceneChanging);
			Assert.True(d.okButton.gameObject.activeSelf);
			Assert.False(d.rankUpButton.gameObject.activeSelf || d.backButton.gameObject.activeSelf);
			g.Do("tap MedalDetailMain.OnClickOK");
			g.WaitFor<Result>();
			Leave(g);
			g.WaitFor<QuestSelect>();
			Assert.True(g.RunUntil(() => !WebAPIProcess.GetInstance().IsBusy()), g.Log);
			Assert.True(g.Requested("GET /api/users/user-1/mypages"));
			Assert.Equal(5, AppData.GetInstance().userMedals.Count);	// 3 and the new 4 and 5
			Assert.Empty(StandIn.Exceptions);
		}
	}

	/// Quest 2 won (its boss by the medals' skills) gives each party medal the exp of the fallen enemies
	/// (85, or 70 when the boss falls before the goblin): the bars fill on the exp curve and level up (the mermaid
	/// Lv.3 → 4 at 160, the harpy Lv.2 → 3 at 90) with their AP; after the new medals the quest's formation 守りの陣
	/// is revealed.
	[Fact]
	public void ResultMedalsLevelUpOnTheCurveAndTheQuestsFormationIsRevealed()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			WorldMapTestsPath.ToQuests(g, 1);
			Result r = Win(g, 1, 2);
			long exp = (long)g.Server.LastBody("/api/users/user-1/areas/1/quests/2/battles/success")["exp"];
			Assert.Contains(exp, new[] { 70L, 85L });
			Next(g); Next(g, 200);
			Assert.Equal("Medals", State(r));
			MedalInfo[] infos = r.GetComponentsInChildren<MedalInfo>().Where(m => m.medalExp.maxLevel > 0).ToArray();
			Assert.True(infos.All(m => m.medalExp.IsCompleted()));
			Assert.Equal(new[] { 5, 4, 3 }, infos.Select(m => m.medalExp.level));
			Assert.Equal(exp / 110f, infos[0].medalExp.rate, 3);	// the hound: 250 + exp, toward level 6 (360)
			Assert.Equal((90 + exp - 160) / 90f, infos[1].medalExp.rate, 3);	// toward level 5 (250)
			Assert.Equal((40 + exp - 90) / 70f, infos[2].medalExp.rate, 3);	// toward level 4 (160)
			string s = g.Screen;
			Assert.Contains("medalLv: Lv.4", s);
			Assert.Contains("medalLv: Lv.3", s);
			Assert.Contains("medalGetAp: AP+1", s);
			ToItems(g, r);
			for (int i = 0; i < 4 && State(r) != "NewFormation"; i++) Next(g, 90);
			Assert.Equal("NewFormation", State(r));
			Assert.Contains("新しい陣形「守りの陣」が", Game.Find<NewFormationWindow>().description.text);
			// the server kept the exp: the medals fetched after the screen have the levels it showed
			int sent = g.Server.Requests.Count;
			Leave(g);
			Assert.True(g.RunUntil(() => g.Server.Requests.Skip(sent).Contains("GET /api/users/user-1/medals") && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
			Assert.Equal(new[] { 5, 4, 3 }, new long[] { 1, 2, 3 }.Select(id => AppData.GetInstance().userMedals[id].level));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	/// Quest 201 (after its start drama) won: its slime drops a water crystal, shown in the items and
	/// inspected by a tap; its mermaid's medal is one the player owns, so it is united into the player's mermaid:
	/// each row shows the value before and the gain.
	[Fact]
	public void ResultAnItemInspectedAndADuplicateMedalUnited()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			WorldMapTestsPath.ToQuests(g, 2);
			Result r = Win(g, 2, 201);
			ToItems(g, r);
			g.Do("tap Result.OnClickItem gridItems/3");
			g.Frames(5);
			Assert.Contains("itemName: 水の結晶", g.Screen);
			Assert.Contains("itemDetail: ランクアップの素材", g.Screen);
			Assert.True(Field<CommonWindow>(r, "windowItem").isOpen);
			g.Do("key Escape");
			g.Frames(2);
			Assert.False(Field<CommonWindow>(r, "windowItem").isOpen);
			UserMedalData owned = AppData.GetInstance().userMedals[2];
			for (int i = 0; i < 4 && State(r) != "Unite"; i++) Next(g, 90);
			Assert.Equal("Unite", State(r));
			AutoUniteWindow w = Game.Find<AutoUniteWindow>();
			Assert.Equal(2L, Field<UserMedalData>(w, "targetUserMedal").id);
			// the gains go onto the player's own mermaid, not onto the reply's copy of it
			Assert.Same(owned, Field<UserMedalData>(w, "targetUserMedal"));
			Assert.Equal(2, owned.uniteCount);
			string s = g.Screen;
			Assert.Contains("statusBase/Name: Unite数\nlabel Main/Result/windowAutoUnite/statusRoot/statusBase/CurrentValue: 2\n", s);
			Assert.Contains("statusBase/Name: 体力\nlabel Main/Result/windowAutoUnite/statusRoot/statusBase/CurrentValue: 145\nlabel Main/Result/windowAutoUnite/statusRoot/statusBase/AddValue: [ffffff]([ffdd00]+5[ffffff])", s);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	/// A player at prologue step 14 wins a quest of area 1: the reply opens areas 2 and 3; area 3's package is
	/// not here, so it is added with the cleared area's loading images, and leaving ends the tutorial battle (15) and
	/// goes through the download scene to the world map.
	[Fact]
	public void ResultLeavingEndsTheTutorialBattleAndDownloadsTheNextArea()
	{
		using (Game g = WorldMapTestsPath.Start((int)PlayerPrefsState.TutorialRankup2_2)) {
			g.WaitFor<QuestSelect>();
			Assert.True(g.RunUntil(() => !WebAPIProcess.GetInstance().IsBusy() && !AppMain.GetInstance().isSceneChanging), g.Log);
			Result r = Win(g, 1, 1);
			Assert.True(AssetLoader.AssetLoadManager.Instance.isContainPackage("area_3"));
			Assert.Equal(9999, PlayerPrefs.GetInt("assetDownloadRemainCount", -1));
			Assert.StartsWith("asset_loading_1_1,asset_loading_1_2,", PlayerPrefs.GetString("assetLoadingTextures"));
			Leave(g);
			Assert.Equal(15, PlayerPrefs.GetInt("prologueState", -1));
			g.WaitFor<AssetDownload>();
			Assert.Equal(AppMain.Scene.WorldMap, AppData.GetInstance().assetDownloadNextScene);
			Assert.DoesNotContain(StandIn.LogLines, l => l.Contains("ChangeScene(QuestSelect)"));	// no quest list asked for as well
			Assert.True(g.RunUntil(() => g.Requested("GET /api/users/user-1/mypages") && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
			Assert.Empty(StandIn.Exceptions);
		}
	}
}
