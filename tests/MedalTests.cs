using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// The medal list, sorting, a medal's details, skills, abilities, rank-up, where materials drop, the prologue's
/// guide on these screens. From the world map of a player past the tutorial (WorldMapTestsPath.ToMap).
public class MedalTests
{
	static MedalListMain OpenList(Game g)
	{
		g.Do("tap WorldMap.OnClickMedal");
		MedalListMain list = g.WaitFor<MedalListMain>();
		g.RunUntil(() => !AppMain.GetInstance().isSceneChanging);
		return list;
	}

	static string[] Values(Game g)
	{
		return g.Screen.Split('\n').Where(l => l.Contains("/prefabMenuMedal/valueLabel: ")).Select(l => l.Substring(l.IndexOf(": ") + 2)).ToArray();
	}

	/// A player with 22 medals: the mermaid's line again as 19 Lv.1 medals of the masters 7 to 25.
	static Game ToMapWith22Medals()
	{
		const string mermaid = "{\"id\":2,\"master_medal_id\":2,\"level\":3,\"exp\":90,";
		string rest = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "player.json")).Single(l => l.Contains(mermaid)).Trim().TrimEnd(',').Substring(mermaid.Length);
		return WorldMapTestsPath.ToMapWithPlayer("\"medals\": [", "\"medals\": [" + string.Concat(Enumerable.Range(4, 19).Select(i =>
			"{\"id\":" + i + ",\"master_medal_id\":" + (i + 3) + ",\"level\":1,\"exp\":0," + rest + ",")));
	}

	[Fact]
	public void MedalListShowsOwnMedalsByLevelAndPages()
	{
		using (Game g = ToMapWith22Medals()) {
			MedalListMain list = OpenList(g);
			Assert.Contains("titleLabel: 所持数 22個", g.Screen);
			Assert.Contains("sortLabel: (レベル)", g.Screen);
			Assert.Equal(new[] { "Lv.5", "Lv.3", "Lv.2" }, Values(g).Take(3));
			// two pages of 20: the right arrow only, then the second page with the left arrow only
			Assert.False(list.leftArrowButton.gameObject.activeSelf);
			Assert.True(list.rightArrowButton.gameObject.activeSelf);
			g.Do("tap MedalListMain.OnRightArrow");
			g.Frames(30);
			Assert.True(list.leftArrowButton.gameObject.activeSelf);
			Assert.False(list.rightArrowButton.gameObject.activeSelf);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void MedalTabFiltersByRange()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			MedalListMain list = OpenList(g);
			g.Do("tap MedalListMain.OnClickTab Tabs/3");
			g.Frames(5);
			// only range Long is left: the mermaid (Lv.3) first, no hound (Lv.5) or harpy (Lv.2)
			Assert.Equal("Lv.3", Values(g)[0]);
			Assert.DoesNotContain("Lv.5", Values(g));
			Assert.DoesNotContain("Lv.2", Values(g));
			Assert.Equal("tab_active_medallist", list.tabDataArray[3].back.spriteName);
			Assert.Equal("tab_medallist", list.tabDataArray[0].back.spriteName);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	/// The sort is kept in the backup that the battle writes when the app goes to the background, and comes back at
	/// the next launch.
	[Fact]
	public void MedalSortByAgilityDescendingKeptByTheBackup()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			OpenList(g);
			g.Do("tap MedalListMain.OnClickSortWindow");
			g.Frames(2);
			MedalSortWindow sort = Game.Find<MedalSortWindow>();
			Assert.True(sort.mainWindow.isOpen);
			g.Do("tap MedalSortWindow.OnClickButton Sort/9");
			g.Frames(5);
			Assert.Contains("sortLabel: (すばやさ)", g.Screen);
			Assert.Equal(new[] { "28", "15", "12" }, Values(g).Take(3));
			Assert.Equal(ConstData.SortType.Agility, AppData.GetInstance().backupData.sortType);
			Assert.Equal(Color.yellow, sort.sortObjArray[9].transform.Find("Label").GetComponent<UILabel>().color);
			Assert.False(sort.mainWindow.isOpen);
			g.Do("key Escape");	// the closed sort window no longer takes the back key: it leaves the list
			g.WaitFor<WorldMap>();
			BattleTests.ToBattle(g, 3, 303);
			g.Do("pause");
			Assert.True(File.Exists(Path.Combine(g.DataDir, ConstData.BACKUP_FILE_NAME)));
			WorldMapTestsPath.Enter(g.Restart().Boot()).WaitFor<WorldMap>();
			OpenList(g);
			Assert.Contains("sortLabel: (すばやさ)", g.Screen);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	/// The medal list's index-th medal (in the list's order) tapped: its details, once their assets are in.
	internal static MedalDetailMain OpenDetail(Game g, int index, MedalListMain list = null)
	{
		list = list ?? OpenList(g);
		Transform panel = list.medalPanel.transform;
		GameObject medal = Enumerable.Range(0, panel.childCount).Select(i => panel.GetChild(i).gameObject).Where(o => o.activeSelf).ElementAt(index);
		StandIn.QueueTap("MedalListMain.OnClickMedal", medal);
		MedalDetailMain d = g.WaitFor<MedalDetailMain>();
		g.RunUntil(() => !AppMain.GetInstance().isSceneChanging && !AssetLoader.AssetLoadManager.Instance.isRunning);
		return d;
	}

	/// The skill tab's page that shows the named skill.
	internal static Transform SkillPage(MedalDetailMain d, string skillName)
	{
		Transform view = d.scrollView.transform;
		return Enumerable.Range(0, view.childCount).Select(i => view.GetChild(i))
			.Single(t => t.gameObject.activeSelf && t.Find("SkillName") != null && t.Find("SkillName").GetComponent<UILabel>().text == skillName);
	}

	/// A self-based skill whose range row is the caster's own (origin row 2, offset row 0) is painted on the own side.
	[Fact]
	public void MedalSkillRangeOfASelfBasedSkillLiesOnTheOwnSide()
	{
		using (Game g = WorldMapTestsPath.ToMapWithPlayer("{\"id\":1,\"type\":1,\"base_x\":1,\"base_y\":1,\"offsets\":[[1,1],[1,0],[1,-1],[2,1],[2,0],[2,-1],[3,1],[3,0],[3,-1]]}",
			"{\"id\":1,\"type\":0,\"base_x\":1,\"base_y\":1,\"offsets\":[[0,1]]}", "masters.json")) {
			Transform page = SkillPage(OpenDetail(g, 2), "ポイズン");
			Assert.Equal("skill_area_bg_n", WorldMapTestsPath.Child(page, "Cells/Side0/2/10/Sprite")?.GetComponent<UISprite>().spriteName);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void MedalDetailsShowTheMedalAndItsStatusTab()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			MedalDetailMain d = OpenDetail(g, 0);
			string s = g.Screen;
			Assert.Contains("nameLabel: ヘルハウンド", s);
			Assert.Contains("levelLabel: LV.  5/ 50", s);
			// exp 250 at level 5 (250) toward level 6 (360)
			Assert.Contains("expLabel: 0/110", s);
			Assert.Contains("abilityLabel: 残りAP:3", s);
			Assert.True(d.rankUpButton.gameObject.activeSelf && d.backButton.gameObject.activeSelf && !d.okButton.gameObject.activeSelf);
			g.Do("tap MedalDetailMain.OnClickTabStatus");
			g.Frames(2);
			Assert.Equal("tab_active", d.statusTab.back.spriteName);
			Assert.Contains("prefabStatusView/Row0/Total: 160", g.Screen);
			Assert.Contains("prefabStatusView/Row1/Total: 30", g.Screen);
			// back to the list, kept alive with its page
			g.Do("key Escape");
			g.WaitFor<MedalListMain>();
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void MedalRankUpSpendsMaterialsAndShowsTheServersRank()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			MedalDetailMain d = OpenDetail(g, 0);
			Assert.False(d.rankUpButton.isDisable);
			g.Do("tap MedalDetailMain.OnClickRankUp");
			Assert.True(g.RunUntil(() => g.Requested("GET /api/users/user-1/items") && !WebAPIProcess.GetInstance().IsBusy()));
			g.Frames(5);
			// rank 2's material: one fire crystal, five owned
			Assert.Contains("materialScrollView/Item_0/Name: 炎の結晶", g.Screen);
			Assert.Contains("materialScrollView/Item_0/Count: [ffffff]5[-]/1", g.Screen);
			g.Do("tap RankUpWindow.OnClickRankUp");
			Assert.True(g.RunUntil(() => g.Requested("POST /api/users/user-1/medals/1/rank_up") && g.Server.Requests.Last() == "GET /api/users/user-1/medals" && !WebAPIProcess.GetInstance().IsBusy(), 600), g.Log);
			g.Frames(10);
			Assert.Contains("rankUpLabel: ランクが3にアップ!", g.Screen);
			Assert.Equal(3, AppData.GetInstance().userMedals[1].rarity);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void MedalRankUpRefusedWithoutMaterialsForTheRank()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			// the mermaid (rank 1) has no rank-up materials listed for its rank: the button is off
			MedalDetailMain d = OpenDetail(g, 1);
			Assert.Contains("nameLabel: マーメイド", g.Screen);
			Assert.True(d.rankUpButton.isDisable);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void MedalMaterialShowsWhereItDropsAndGoesToThatQuestList()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			OpenDetail(g, 0);
			g.Do("tap MedalDetailMain.OnClickRankUp");
			Assert.True(g.RunUntil(() => g.Requested("GET /api/users/user-1/items") && !WebAPIProcess.GetInstance().IsBusy()));
			g.Frames(5);
			g.Do("tap RankUpWindow.OnClickItem materialScrollView/Item_0");
			Assert.True(g.RunUntil(() => g.Requested("GET /api/users/user-1/areas/materials/") && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
			g.Frames(5);
			Assert.Contains("Text: はじまりの森", g.Screen);
			g.Do("tap RankUpWindow.OnClickQuest materialScrollView/0/0");
			g.WaitFor<QuestSelect>();
			Assert.Equal(1L, AppData.GetInstance().backupData.currentAreaId);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	static AbilityWindow OpenAbilities(Game g)
	{
		OpenDetail(g, 0);
		g.Do("tap MedalDetailMain.OnClickAbility");
		g.Frames(5);
		AbilityWindow w = Game.Find<AbilityWindow>();
		Assert.Equal("残りAP:    3", w.apLabel.text);
		return w;
	}

	[Fact]
	public void MedalLearnAnAbilitySpendsAP()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			AbilityWindow w = OpenAbilities(g);
			// rank 2's basic group: "体力アップ" (1 AP, life +50)
			g.Do("tap AbilityWindow.OnClickCategory Group_1_0");
			g.Do("tap AbilityWindow.OnClickAbility scrollView/1/0");
			g.Frames(2);
			Assert.True(w.confirmWindow.isOpen);
			Assert.Equal("【[B2FF7C]体力アップ[-]】\nを獲得しますか？", w.confirmMessage.text);
			g.Do("tap AbilityWindow.OnClickConfirmOk");
			Assert.True(g.RunUntil(() => g.Requested("POST /api/users/user-1/medals/1/abilities") && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
			g.Frames(2);
			Dictionary<string, object> body = g.Server.LastBody("/api/users/user-1/medals/1/abilities");
			Assert.Equal(1L, body["rank"]);
			Assert.Equal(1L, body["learned_bit"]);
			UserMedalData medal = AppData.GetInstance().userMedals[1];
			Assert.Equal(2, medal.abilityPoint);
			Assert.True(medal.IsLearnedAbility(1, 0, 0));
			Assert.Equal("残りAP:    2", w.apLabel.text);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	/// Learning a skill ability (ヒール習得, 2 AP) on a medal that has a battle skill asks whether to use
	/// the new one; yes sets it.
	[Fact]
	public void MedalLearnedSkillAbilityIsSetForBattleWhenConfirmed()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			AbilityWindow w = OpenAbilities(g);
			g.Do("tap AbilityWindow.OnClickCategory Group_1_1");
			g.Do("tap AbilityWindow.OnClickAbility scrollView/2/0");
			g.Frames(2);
			g.Do("tap AbilityWindow.OnClickConfirmOk");
			g.Frames(2);
			Assert.True(w.setSkillWindow.isOpen);
			g.Do("tap AbilityWindow.OnClickSetSkillOk");
			Assert.True(g.RunUntil(() => g.Requested("POST /api/users/user-1/medals/1/skills/2") && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
			g.Frames(2);
			Assert.False(w.setSkillWindow.isOpen);
			Assert.Equal(2, AppData.GetInstance().userMedals[1].currentSkillId);
			Assert.Equal(1, AppData.GetInstance().userMedals[1].abilityPoint);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	/// After the first tutorial battle (prologue step 8 from the start: BattleReady, quest 1 won): leaving Result
	/// moves to step 9 and the quest list, whose guide leads to the soul book; the medal list's guide leads through
	/// the details to the ability tree, and learning an ability moves to step 10.
	[Fact]
	public void MedalPrologueGuidesFromTheFirstBattleToTheFirstAbility()
	{
		using (Game g = BattleTests.Launch((int)PlayerPrefsState.SecondBattle)) {
			ResultTests.Win(g, BattleTests.Fight(g), 1, 1);
			ResultTests.Leave(g);
			Assert.Equal((int)PlayerPrefsState.TutorialPrisonFinish, PlayerPrefs.GetInt("prologueState", -1));
			g.WaitFor<QuestSelect>();
			Assert.True(g.RunUntil(() => !WebAPIProcess.GetInstance().IsBusy() && !AppMain.GetInstance().isSceneChanging), g.Log);
			g.Do("tap QuestSelect.OnClickMedal");
			MedalListMain list = g.WaitFor<MedalListMain>();
			g.RunUntil(() => !AppMain.GetInstance().isSceneChanging);
			Assert.Contains("ここには手に入れたすべてのメダルがあるわ！", g.Screen);
			Assert.True(list.backButton.isDisable);
			MedalDetailMain d = OpenDetail(g, 0, list);
			Assert.Contains("アビリティ獲得のボタンをタップし、アビリティツリーを開いて！", g.Screen);
			Assert.True(d.rankUpButton.isDisable);
			g.Do("tap MedalDetailMain.OnClickAbility");
			g.Frames(5);
			Assert.Contains("APを使ってアビリティ「連撃」を獲得しましょう！", g.Screen);
			g.Do("tap AbilityWindow.OnClickCategory Group_1_0");
			g.Do("tap AbilityWindow.OnClickAbility scrollView/1/0");
			g.Frames(2);
			g.Do("tap AbilityWindow.OnClickConfirmOk");
			Assert.True(g.RunUntil(() => g.Requested("POST /api/users/user-1/medals/1/abilities") && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
			g.Frames(2);
			Assert.Equal((int)PlayerPrefsState.ChangingSoul1_1, PlayerPrefs.GetInt("prologueState", -1));
			Assert.Contains("無事獲得できたみたいね！", g.Screen);
			Assert.Empty(StandIn.Exceptions);
		}
	}
}

/// The player's profile (equip sets, status) and spending status points (PP), opened by the menu bar's
/// profile button on the world map of a player past the tutorial. The server's player has two equip sets and 2 PP.
public class MedalPlayerStatusTests
{
	static PlayerStatus Open(Game g)
	{
		g.Do("tap MyMenu.OnClickStatus");
		PlayerStatus p = g.WaitFor<PlayerStatus>();
		g.RunUntil(() => !AppMain.GetInstance().isSceneChanging && !WebAPIProcess.GetInstance().IsBusy());
		g.Frames(2);
		return p;
	}

	static string Label(Game g, string path)
	{
		string line = g.Screen.Split('\n').First(l => l.Contains(path + ": "));
		return line.Substring(line.IndexOf(": ") + 2);
	}

	[Fact]
	public void MedalProfileShowsTheEquipSetsAndPagesThroughThem()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			PlayerStatus p = Open(g);
			Assert.True(g.Requested("GET /api/users/user-1/equips/1") && g.Requested("GET /api/users/user-1/equips"), g.Log);
			Assert.Equal("プレイヤー", p.playerName.text);
			Assert.Equal("LV.5", p.playerLevel.text);
			Assert.Equal("300 / 720", p.expLabel.text);
			Assert.Equal("PP:2", p.statusUpLabel.text);
			// the quest set (medals 1, 2, 3) first: main in full, subs a tenth; life 100 + 160 + 14 + 13
			Assert.Equal(new[] { "Lv.5", "Lv.3", "Lv.2" }, g.Screen.Split('\n').Where(l => l.Contains("questObj/EquipmentObj/")).Select(l => l.Substring(l.IndexOf(": ") + 2)));
			Assert.Equal("287", Label(g, "statusViewObj/prefabStatusView/Row0/Total"));
			Assert.Equal("火", p.attributeLabel.text);
			// the raid tab: set 1 of 2 (the saved equipId)
			g.Do("tap PlayerStatus.OnClickRaid");
			g.Frames(2);
			Assert.Equal("装備セット1/2", Label(g, "equipmentScrollView/EquipmentObj/Page"));
			Assert.Equal("tab_active", p.equipmentRaidTab.back.spriteName);
			Assert.True(p.nextPageButton.gameObject.activeSelf && !p.backPageButton.gameObject.activeSelf);
			// set 2 (medals 1, 3): life 100 + 160 + 13; it becomes the active set
			g.Do("tap PlayerStatus.OnClickNextPage");
			g.Frames(2);
			Assert.Equal("273", Label(g, "statusViewObj/prefabStatusView/Row0/Total"));
			Assert.Equal(2L, AppData.GetInstance().userData.equipId);
			Assert.True(!p.nextPageButton.gameObject.activeSelf && p.backPageButton.gameObject.activeSelf);
			// paging stops at the last set, and goes back
			g.Do("tap PlayerStatus.OnClickNextPage");
			g.Frames(2);
			Assert.Equal(2L, AppData.GetInstance().userData.equipId);
			g.Do("tap PlayerStatus.OnClickBackPage");
			g.Frames(2);
			Assert.Equal("287", Label(g, "statusViewObj/prefabStatusView/Row0/Total"));
			Assert.Equal(1L, AppData.GetInstance().userData.equipId);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	static StatusUpWindow OpenStatusUp(Game g)
	{
		Open(g);
		g.Do("tap PlayerStatus.OnClickBasicStatusUp");
		g.Frames(2);
		StatusUpWindow w = Game.Find<StatusUpWindow>();
		Assert.True(w.commonWindow.isOpen);
		Assert.Equal("PP:2", w.statusUpPointLabel.text);
		return w;
	}

	/// The points go to the base stats until none are left (a plus then changes nothing, a minus gives one
	/// back); OK shows the new stats on the profile. No request saves them: the code sends none.
	[Fact]
	public void MedalStatusPointsRaiseBaseStatsUntilNoneAreLeft()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			StatusUpWindow w = OpenStatusUp(g);
			UserData user = AppData.GetInstance().userData;
			g.Do("tap StatusUpWindow.OnClickPlus attackStatusData");
			g.Do("tap StatusUpWindow.OnClickPlus attackStatusData");
			g.Frames(3);
			Assert.Equal("12", w.attackStatusData.label.text);
			Assert.Equal("PP:0", w.statusUpPointLabel.text);
			Assert.True(w.lifeStatusData.plusButton.isDisable && w.attackStatusData.plusButton.isDisable);
			g.Do("tap StatusUpWindow.OnClickPlus lifeStatusData");
			g.Frames(2);
			Assert.Equal("100", w.lifeStatusData.label.text);
			g.Do("tap StatusUpWindow.OnClickMinus attackStatusData");
			g.Do("tap StatusUpWindow.OnClickPlus lifeStatusData");
			g.Frames(3);
			Assert.Equal("11", w.attackStatusData.label.text);
			Assert.Equal("101", w.lifeStatusData.label.text);
			int sent = g.Server.Requests.Count;
			g.Do("tap StatusUpWindow.OnClickOk");
			g.Frames(2);
			Assert.False(w.commonWindow.isOpen);
			Assert.Equal(new[] { 101, 11, 0 }, new[] { user.life, user.attack, user.statusAddPoint });
			Assert.Equal("PP:0", Game.Find<PlayerStatus>().statusUpLabel.text);
			Assert.Equal("288", Label(g, "statusViewObj/prefabStatusView/Row0/Total"));
			Assert.Equal("44", Label(g, "statusViewObj/prefabStatusView/Row1/Total"));
			Assert.Equal(sent, g.Server.Requests.Count);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	/// The back key drops the pending points and keeps the profile; the next one leaves for the world map.
	[Fact]
	public void MedalBackKeyCancelsPendingPointsAndKeepsTheProfile()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			StatusUpWindow w = OpenStatusUp(g);
			g.Do("tap StatusUpWindow.OnClickPlus lifeStatusData");
			g.Frames(2);
			g.Do("key Escape");
			g.Frames(2);
			Assert.False(w.commonWindow.isOpen);
			Assert.Equal("PP:2", w.statusUpPointLabel.text);
			Assert.Equal(new[] { 100, 2 }, new[] { AppData.GetInstance().userData.life, AppData.GetInstance().userData.statusAddPoint });
			Assert.NotNull(Game.Find<PlayerStatus>());
			g.Do("key Escape");
			g.WaitFor<WorldMap>();
			Assert.Empty(StandIn.Exceptions);
		}
	}
}
