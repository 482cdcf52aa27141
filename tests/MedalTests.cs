using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// What the screens' prefabs hold and a placeholder leaves empty (arrays): filled on the cached placeholder
/// prefabs before a screen opens, as the prefab files would have them.
public static class MedalTestsPrefabs
{
	public static T Prefab<T>(string path) where T : Component { return Resources.Load<GameObject>(path).GetComponent<T>(); }
	public static GameObject Child(Component c, string path) { return c.transform.Find(path).gameObject; }

	public static void Fill()
	{
		MedalListMain list = Prefab<MedalListMain>("Prefabs/Scenes/MedalListMain");
		list.tabDataArray = Enumerable.Range(0, 4).Select(i => new MedalListMain.TabData {
			back = Child(list, "Tabs/" + i).GetComponent<UISprite>(), label = Child(list, "Tabs/" + i + "/Label").GetComponent<UILabel>() }).ToArray();
		MedalSortWindow sort = list.prefabSortWindow.GetComponent<MedalSortWindow>();
		sort.sortObjArray = Enumerable.Range(0, ConstData.SORT_NAME.Length).Select(i => Child(sort, "Sort/" + i)).ToArray();
		MedalDetailMain detail = Prefab<MedalDetailMain>("Prefabs/Scenes/MedalDetailMain");
		detail.statusTab = new MedalDetailMain.TabData { back = Child(detail, "TabStatus").GetComponent<UISprite>(), label = Child(detail, "TabStatus/Label").GetComponent<UILabel>() };
		detail.skillTab = new MedalDetailMain.TabData { back = Child(detail, "TabSkill").GetComponent<UISprite>(), label = Child(detail, "TabSkill/Label").GetComponent<UILabel>() };
		StatusRows(detail.prefabStatusView);
		StatusRows(detail.prefabAbilityWindow.GetComponent<AbilityWindow>().prefabStatusView);
	}

	// the stat table's five rows: life, attack, intelligence, defense, agility
	public static void StatusRows(GameObject prefab)
	{
		StatusView view = prefab.GetComponent<StatusView>();
		view.objArray = Enumerable.Range(0, 5).Select(i => Child(view, "Row" + i)).ToArray();
	}
}

/// J1–J9: the medal list, sorting, a medal's details, skills, abilities, rank-up, where materials drop, the prologue's
/// guide on these screens. From the world map of a player past the tutorial (WorldMapTestsPath.ToMap).
public class MedalTests
{
	static MedalListMain OpenList(Game g)
	{
		MedalTestsPrefabs.Fill();
		StandIn.QueueTap("WorldMap.OnClickMedal");
		MedalListMain list = g.WaitFor<MedalListMain>();
		g.RunUntil(() => !AppMain.GetInstance().isSceneChanging);
		// the placeholder prefab's template is a child of the screen: only the screen's copy of it is live
		list.prefabSortWindow.SetActive(false);
		return list;
	}

	static string[] Values(Game g)
	{
		return g.Screen.Split('\n').Where(l => l.Contains("/prefabMenuMedal/valueLabel: ")).Select(l => l.Substring(l.IndexOf(": ") + 2)).ToArray();
	}

	[Fact]
	public void MedalJ1ListShowsOwnMedalsByLevel()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			MedalListMain list = OpenList(g);
			Assert.Contains("titleLabel: 所持数 22個", g.Screen);
			Assert.Contains("sortLabel: (レベル)", g.Screen);
			Assert.Equal(new[] { "Lv.5", "Lv.3", "Lv.2" }, Values(g).Take(3));
			// two pages of 20: the right arrow only
			Assert.False(list.leftArrowButton.gameObject.activeSelf);
			Assert.True(list.rightArrowButton.gameObject.activeSelf);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void MedalJ2TabFiltersByRange()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			MedalListMain list = OpenList(g);
			StandIn.QueueTap("MedalListMain.OnClickTab", list.tabDataArray[(int)MedalListMain.FilterType.Long].back);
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

	[Fact]
	public void MedalJ3SortByAgilityDescending()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			OpenList(g);
			StandIn.QueueTap("MedalListMain.OnClickSortWindow");
			g.Frames(2);
			MedalSortWindow sort = Game.Find<MedalSortWindow>();
			Assert.True(sort.mainWindow.isOpen);
			StandIn.QueueTap("MedalSortWindow.OnClickButton", sort.sortObjArray[(int)ConstData.SortType.Agility]);
			g.Frames(5);
			Assert.Contains("sortLabel: (すばやさ)", g.Screen);
			Assert.Equal(new[] { "28", "15", "12" }, Values(g).Take(3));
			Assert.Equal(ConstData.SortType.Agility, AppData.GetInstance().backupData.sortType);
			Assert.False(sort.mainWindow.isOpen);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	static MedalDetailMain OpenDetail(Game g, int index, MedalListMain list = null)
	{
		list = list ?? OpenList(g);
		Transform panel = list.medalPanel.transform;
		GameObject medal = Enumerable.Range(0, panel.childCount).Select(i => panel.GetChild(i).gameObject).Where(o => o.activeSelf).ElementAt(index);
		StandIn.QueueTap("MedalListMain.OnClickMedal", medal);
		MedalDetailMain d = g.WaitFor<MedalDetailMain>();
		g.RunUntil(() => !AppMain.GetInstance().isSceneChanging && !AssetLoader.AssetLoadManager.Instance.isRunning);
		// the placeholder prefab's window templates are children of the screen: only the screen's copies are live
		d.prefabRankUpWindow.SetActive(false);
		d.prefabAbilityWindow.SetActive(false);
		return d;
	}

	[Fact]
	public void MedalJ4DetailsShowTheMedalAndItsStatusTab()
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
			StandIn.QueueTap("MedalDetailMain.OnClickTabStatus");
			g.Frames(2);
			Assert.Equal("tab_active", d.statusTab.back.spriteName);
			Assert.Contains("prefabStatusView/Row0/Total: 160", g.Screen);
			Assert.Contains("prefabStatusView/Row1/Total: 30", g.Screen);
			// back to the list, kept alive with its page
			StandIn.QueueKey(KeyCode.Escape);
			g.WaitFor<MedalListMain>();
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void MedalJ7RankUpSpendsMaterialsAndShowsTheServersRank()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			MedalDetailMain d = OpenDetail(g, 0);
			Assert.False(d.rankUpButton.isDisable);
			StandIn.QueueTap("MedalDetailMain.OnClickRankUp");
			Assert.True(g.RunUntil(() => g.Requested("GET /api/users/user-1/items") && !WebAPIProcess.GetInstance().IsBusy()));
			g.Frames(5);
			// rank 2's material: one fire crystal, five owned
			Assert.Contains("materialScrollView/Item_0/Name: 炎の結晶", g.Screen);
			Assert.Contains("materialScrollView/Item_0/Count: [ffffff]5[-]/1", g.Screen);
			StandIn.QueueTap("RankUpWindow.OnClickRankUp");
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
	public void MedalSortKeysOrderTheListDescendingButAttributeAscending()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			MedalListMain list = OpenList(g);
			MedalSortWindow sort = (MedalSortWindow)typeof(MedalListMain).GetField("sortWindow", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(list);
			System.Reflection.FieldInfo items = typeof(MedalListMain).GetField("medalItems", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			// the order of medals 1 to 3 in the list per sort type; ties keep the id order
			long[][] expected = {
				new long[] { 1, 2, 3 },	// level 5, 3, 2
				new long[] { 1, 3, 2 },	// rank 2, 2, 1
				new long[] { 1, 2, 3 },	// attribute fire, water, wind (ascending)
				new long[] { 1, 2, 3 },	// AP 3 each
				new long[] { 1, 2, 3 },	// unite 1 each
				new long[] { 1, 2, 3 },	// life 160, 140, 130
				new long[] { 1, 3, 2 },	// attack 30, 20, 18
				new long[] { 2, 1, 3 },	// intelligence 25, 12, 10
				new long[] { 1, 2, 3 },	// defense 20, 15, 12
				new long[] { 3, 1, 2 },	// agility 28, 15, 12
			};
			// from the last key back, so every choice changes the sort
			for (int type = ConstData.SORT_NAME.Length - 1; type >= 0; type--) {
				StandIn.QueueTap("MedalListMain.OnClickSortWindow");
				g.Frames(1);
				StandIn.QueueTap("MedalSortWindow.OnClickButton", sort.sortObjArray[type]);
				g.Frames(2);
				Assert.Contains("sortLabel: (" + ConstData.SORT_NAME[type] + ")", g.Screen);
				long[] ids = ((System.Collections.Generic.List<MedalListMain.MedalItem>)items.GetValue(list)).Select(m => m.userMedal.id).Where(id => id <= 3).ToArray();
				Assert.Equal(expected[type], ids);
				Assert.Equal(Color.yellow, sort.sortObjArray[type].transform.Find("Label").GetComponent<UILabel>().color);
			}
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void MedalJ8MaterialShowsWhereItDropsAndGoesToThatQuestList()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			OpenDetail(g, 0);
			StandIn.QueueTap("MedalDetailMain.OnClickRankUp");
			Assert.True(g.RunUntil(() => g.Requested("GET /api/users/user-1/items") && !WebAPIProcess.GetInstance().IsBusy()));
			g.Frames(5);
			RankUpWindow w = Game.Find<RankUpWindow>();
			System.Collections.IList materials = (System.Collections.IList)typeof(RankUpWindow).GetField("materialItemList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(w);
			RankUpWindow.MateiralItem fire = (RankUpWindow.MateiralItem)materials[0];
			StandIn.QueueTap("RankUpWindow.OnClickItem", fire.obj);
			Assert.True(g.RunUntil(() => g.Requested("GET /api/users/user-1/areas/materials/") && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
			g.Frames(5);
			Assert.Contains("Text: はじまりの森", g.Screen);
			StandIn.QueueTap("RankUpWindow.OnClickQuest", fire.qauestList[0].obj);
			g.WaitFor<QuestSelect>();
			Assert.Equal(1L, AppData.GetInstance().backupData.currentAreaId);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	static AbilityWindow.Ability Ability(AbilityWindow w, int category, int index)
	{
		System.Collections.IList list = (System.Collections.IList)typeof(AbilityWindow).GetField("categoryList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(w);
		return ((AbilityWindow.Category)list[category]).abilityList[index];
	}

	static AbilityWindow OpenAbilities(Game g)
	{
		OpenDetail(g, 0);
		StandIn.QueueTap("MedalDetailMain.OnClickAbility");
		g.Frames(5);
		AbilityWindow w = Game.Find<AbilityWindow>();
		Assert.Equal("残りAP:    3", w.apLabel.text);
		return w;
	}

	[Fact]
	public void MedalJ6LearnAnAbilitySpendsAP()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			AbilityWindow w = OpenAbilities(g);
			// rank 2's basic group: "体力アップ" (1 AP, life +50)
			AbilityWindow.Ability life = Ability(w, 1, 0);
			Assert.Equal("体力アップ", life.abilityData.name);
			StandIn.QueueTap("AbilityWindow.OnClickAbility", life.obj);
			g.Frames(2);
			Assert.True(w.confirmWindow.isOpen);
			Assert.Equal("【[B2FF7C]体力アップ[-]】\nを獲得しますか？", w.confirmMessage.text);
			StandIn.QueueTap("AbilityWindow.OnClickConfirmOk");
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

	[Fact]
	public void MedalJ5LearnedSkillIsSetForBattle()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			AbilityWindow w = OpenAbilities(g);
			// rank 2's skill group: "ヒール習得" (2 AP) teaches skill 2, ヒール
			StandIn.QueueTap("AbilityWindow.OnClickAbility", Ability(w, 2, 0).obj);
			g.Frames(2);
			StandIn.QueueTap("AbilityWindow.OnClickConfirmOk");
			g.Frames(2);
			// the medal already has a battle skill: asked whether to use the new one
			Assert.True(w.setSkillWindow.isOpen);
			StandIn.QueueTap("AbilityWindow.OnClickSetSkillOk");
			Assert.True(g.RunUntil(() => g.Requested("POST /api/users/user-1/medals/1/skills/2") && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
			g.Frames(2);
			Assert.False(w.setSkillWindow.isOpen);
			Assert.Equal(2, AppData.GetInstance().userMedals[1].currentSkillId);
			Assert.Equal(1, AppData.GetInstance().userMedals[1].abilityPoint);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void MedalJ9PrologueGuidesFromTheListToTheFirstAbility()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			PlayerPrefs.SetInt("prologueState", (int)PlayerPrefsState.TutorialPrisonFinish);
			MedalListMain list = OpenList(g);
			Assert.Contains("ここには手に入れたすべてのメダルがあるわ！", g.Screen);
			Assert.True(list.backButton.isDisable);
			MedalDetailMain d = OpenDetail(g, 0, list);
			Assert.Contains("アビリティ獲得のボタンをタップし、アビリティツリーを開いて！", g.Screen);
			Assert.True(d.rankUpButton.isDisable);
			StandIn.QueueTap("MedalDetailMain.OnClickAbility");
			g.Frames(5);
			AbilityWindow w = Game.Find<AbilityWindow>();
			Assert.Contains("APを使ってアビリティ「連撃」を獲得しましょう！", g.Screen);
			StandIn.QueueTap("AbilityWindow.OnClickAbility", Ability(w, 1, 0).obj);
			g.Frames(2);
			StandIn.QueueTap("AbilityWindow.OnClickConfirmOk");
			Assert.True(g.RunUntil(() => g.Requested("POST /api/users/user-1/medals/1/abilities") && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
			g.Frames(2);
			Assert.Equal((int)PlayerPrefsState.ChangingSoul1_1, PlayerPrefs.GetInt("prologueState", -1));
			Assert.Contains("無事獲得できたみたいね！", g.Screen);
			Assert.Empty(StandIn.Exceptions);
		}
	}
}

/// J10–J11: the player's profile (equip sets, status) and spending status points (PP), opened by the menu bar's
/// profile button from the world map of a player past the tutorial. The server's player has two equip sets and 2 PP.
public class MedalJ10PlayerStatusTests
{
	static PlayerStatus Open(Game g)
	{
		// what the profile prefab's inspector arrays hold: the stat table's rows, the four medal buttons
		PlayerStatus prefab = MedalTestsPrefabs.Prefab<PlayerStatus>("Prefabs/Scenes/PlayerStatus");
		MedalTestsPrefabs.StatusRows(prefab.prefabStatusView);
		MedalTestsPrefabs.StatusRows(prefab.prefabMedalAbility.GetComponent<AbilityWindow>().prefabStatusView);
		prefab.buttonObjArray = Enumerable.Range(0, 4).Select(i => MedalTestsPrefabs.Child(prefab, "Buttons/" + i)).ToArray();
		prefab.equipmentQuestTab = new PlayerStatus.TabData { back = MedalTestsPrefabs.Child(prefab, "TabQuest").GetComponent<UISprite>(), label = MedalTestsPrefabs.Child(prefab, "TabQuest/Label").GetComponent<UILabel>() };
		prefab.equipmentRaidTab = new PlayerStatus.TabData { back = MedalTestsPrefabs.Child(prefab, "TabRaid").GetComponent<UISprite>(), label = MedalTestsPrefabs.Child(prefab, "TabRaid/Label").GetComponent<UILabel>() };
		// the world map never shows the menu bar (only PlayerStatus, ItemListMain, FriendList, RaidStartMain do): shown here
		MyMenu.GetInstance().Show();
		StandIn.QueueTap("MyMenu.OnClickStatus");
		PlayerStatus p = g.WaitFor<PlayerStatus>();
		g.RunUntil(() => !AppMain.GetInstance().isSceneChanging);
		// the placeholder prefab's window templates are children of the screen: only the screen's copies are live
		p.prefabStatusUpWindow.SetActive(false);
		p.prefabMedalAbility.SetActive(false);
		g.Frames(2);
		return p;
	}

	static string Label(Game g, string path)
	{
		string line = g.Screen.Split('\n').First(l => l.Contains(path + ": "));
		return line.Substring(line.IndexOf(": ") + 2);
	}

	[Fact]
	public void MedalJ10ProfileShowsTheEquipSetsAndPagesThroughThem()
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
			StandIn.QueueTap("PlayerStatus.OnClickRaid");
			g.Frames(2);
			Assert.Equal("装備セット1/2", Label(g, "equipmentScrollView/EquipmentObj/Page"));
			Assert.Equal("tab_active", p.equipmentRaidTab.back.spriteName);
			Assert.True(p.nextPageButton.gameObject.activeSelf && !p.backPageButton.gameObject.activeSelf);
			// set 2 (medals 1, 3): life 100 + 160 + 13; it becomes the active set
			StandIn.QueueTap("PlayerStatus.OnClickNextPage");
			g.Frames(2);
			Assert.Equal("273", Label(g, "statusViewObj/prefabStatusView/Row0/Total"));
			Assert.Equal(2L, AppData.GetInstance().userData.equipId);
			Assert.True(!p.nextPageButton.gameObject.activeSelf && p.backPageButton.gameObject.activeSelf);
			// paging stops at the last set, and goes back
			StandIn.QueueTap("PlayerStatus.OnClickNextPage");
			g.Frames(2);
			Assert.Equal(2L, AppData.GetInstance().userData.equipId);
			StandIn.QueueTap("PlayerStatus.OnClickBackPage");
			g.Frames(2);
			Assert.Equal("287", Label(g, "statusViewObj/prefabStatusView/Row0/Total"));
			Assert.Equal(1L, AppData.GetInstance().userData.equipId);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	static StatusUpWindow OpenStatusUp(Game g)
	{
		Open(g);
		StandIn.QueueTap("PlayerStatus.OnClickBasicStatusUp");
		g.Frames(2);
		StatusUpWindow w = Game.Find<StatusUpWindow>();
		Assert.True(w.commonWindow.isOpen);
		Assert.Equal("PP:2", w.statusUpPointLabel.text);
		return w;
	}

	[Fact]
	public void MedalJ11StatusPointsRaiseBaseStatsUntilNoneAreLeft()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			StatusUpWindow w = OpenStatusUp(g);
			UserData user = AppData.GetInstance().userData;
			StandIn.QueueTap("StatusUpWindow.OnClickPlus", w.attackStatusData);
			StandIn.QueueTap("StatusUpWindow.OnClickPlus", w.attackStatusData);
			g.Frames(3);
			Assert.Equal("12", w.attackStatusData.label.text);
			Assert.Equal("PP:0", w.statusUpPointLabel.text);
			// no points left: every plus is off, and a plus changes nothing
			Assert.True(w.lifeStatusData.plusButton.isDisable && w.attackStatusData.plusButton.isDisable);
			StandIn.QueueTap("StatusUpWindow.OnClickPlus", w.lifeStatusData);
			g.Frames(2);
			Assert.Equal("100", w.lifeStatusData.label.text);
			// a point taken back goes to another stat
			StandIn.QueueTap("StatusUpWindow.OnClickMinus", w.attackStatusData);
			g.Frames(2);
			Assert.False(w.lifeStatusData.plusButton.isDisable);
			StandIn.QueueTap("StatusUpWindow.OnClickPlus", w.lifeStatusData);
			g.Frames(2);
			Assert.Equal("11", w.attackStatusData.label.text);
			Assert.Equal("101", w.lifeStatusData.label.text);
			Assert.True(w.lifeStatusData.plusButton.isDisable && !w.attackStatusData.minusButton.isDisable);
			int sent = g.Server.Requests.Count;
			StandIn.QueueTap("StatusUpWindow.OnClickOk");
			g.Frames(2);
			Assert.False(w.commonWindow.isOpen);
			Assert.Equal(new[] { 101, 11, 0 }, new[] { user.life, user.attack, user.statusAddPoint });
			// the profile shows the new base stats (no request saves them: the code sends none)
			Assert.Equal("PP:0", Game.Find<PlayerStatus>().statusUpLabel.text);
			Assert.Equal("288", Label(g, "statusViewObj/prefabStatusView/Row0/Total"));
			Assert.Equal("44", Label(g, "statusViewObj/prefabStatusView/Row1/Total"));
			Assert.Equal(sent, g.Server.Requests.Count);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void MedalJ11BackKeyCancelsPendingPointsAndKeepsTheProfile()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			StatusUpWindow w = OpenStatusUp(g);
			StandIn.QueueTap("StatusUpWindow.OnClickPlus", w.lifeStatusData);
			g.Frames(2);
			Assert.True(w.lifeStatusData.minusButton.isDisable == false && w.attackStatusData.minusButton.isDisable);
			StandIn.QueueKey(KeyCode.Escape);
			g.Frames(2);
			Assert.False(w.commonWindow.isOpen);
			Assert.Equal("100", w.lifeStatusData.label.text);
			Assert.Equal("PP:2", w.statusUpPointLabel.text);
			Assert.Equal(100, AppData.GetInstance().userData.life);
			Assert.Equal(2, AppData.GetInstance().userData.statusAddPoint);
			Assert.NotNull(Game.Find<PlayerStatus>());
			// the next back key leaves the profile for the world map
			StandIn.QueueKey(KeyCode.Escape);
			g.WaitFor<WorldMap>();
			Assert.Empty(StandIn.Exceptions);
		}
	}
}
