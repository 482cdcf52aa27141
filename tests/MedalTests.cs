using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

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
	static void StatusRows(GameObject prefab)
	{
		StatusView view = prefab.GetComponent<StatusView>();
		view.objArray = Enumerable.Range(0, 5).Select(i => Child(view, "Row" + i)).ToArray();
	}
}

public class MedalTests
{
	readonly ITestOutputHelper output;
	public MedalTests(ITestOutputHelper output) { this.output = output; }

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
			Assert.Contains("titleLabel: 所持数 3個", g.Screen);
			Assert.Contains("sortLabel: (レベル)", g.Screen);
			Assert.Equal(new[] { "Lv.5", "Lv.3", "Lv.2" }, Values(g));
			// one page: no arrow
			Assert.False(list.leftArrowButton.gameObject.activeSelf || list.rightArrowButton.gameObject.activeSelf);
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
			// only the mermaid (range Long) is left
			Assert.Equal(new[] { "Lv.3" }, Values(g));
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
			Assert.Equal(new[] { "28", "15", "12" }, Values(g));
			Assert.Equal(ConstData.SortType.Agility, AppData.GetInstance().backupData.sortType);
			Assert.False(sort.mainWindow.isOpen);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void MedalExplore()
	{
		using (Game game = WorldMapTestsPath.ToMap()) {
			OpenList(game);
			game.Frames(10);
			output.WriteLine(game.Log);
			output.WriteLine(game.Screen);
			output.WriteLine(string.Join("\n", StandIn.Exceptions.Select(e => e.ToString())));
		}
	}
}
