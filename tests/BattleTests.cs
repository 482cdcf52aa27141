using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class BattleTests
{
	readonly ITestOutputHelper output;
	public BattleTests(ITestOutputHelper output) { this.output = output; }

	/// Boots at the given prologue state with the assets already downloaded (as the earlier prologue steps leave them).
	static Game Downloaded(int prologueState)
	{
		Game g = new Game(prologueState).Boot();
		g.WaitFor<AssetDownload>();
		Assert.True(g.RunUntil(() => PlayerPrefs.GetInt("assetDownloadRemainCount", -1) == 0, 3000), g.Log);
		return g.Restart().Boot();
	}

	[Fact]
	public void BattleKerberosPrologueIsAScriptedLossThenPrologue2()
	{
		using (Game g = Downloaded(3)) {
			KerberosBattle kb = g.WaitFor<KerberosBattle>();
			Assert.True(g.RunUntil(() => kb.mainState == Manager.MainState.MainLoop, 1500), g.Log);
			Assert.Equal(3, kb.playerSpine.Length);
			Assert.True(kb.enemySpine[0].invulnerability);
			// the party is wiped: defeat, then the drama prologue_2 with prologueState 4
			Assert.True(g.RunUntil(() => Game.Find<Drama>() != null, 3000), g.Log);
			Assert.Equal("prologue_2", VariableManager.appData.dramaScriptFilename);
			Assert.Equal(4, PlayerPrefs.GetInt("prologueState", -1));
			Assert.False(g.Requested("POST /api/users/user-1/areas/1/quests/1/battles/start"));
			Assert.DoesNotContain(g.Server.Requests, r => r.Contains("/battles/fail"));
		}
	}

	/// The program's path to a quest's battle: the world map → area 3 → the quest's row (no start drama) →
	/// BattleReady's start button → the scene "Battle", run until the fight (MainLoop).
	static Manager ToBattle(Game g, long questId)
	{
		QuestSelect qs = WorldMapTestsPath.ToQuests(g, 3);
		StandIn.QueueTap("QuestSelect.OnClickQuest", WorldMapTestsPath.Child(qs, "scrollView/" + questId).gameObject);
		BattleReady ready = g.WaitFor<BattleReady>();
		Assert.True(g.RunUntil(() => !AppMain.GetInstance().isSceneChanging && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
		StandIn.QueueTap("BattleReady.OnClickBattleStart");
		Manager m = g.WaitFor<Manager>();
		Assert.True(g.RunUntil(() => m.mainState == Manager.MainState.MainLoop, 1500), g.Log);
		return m;
	}

	[Fact]
	public void BattleQuestStartsFromBattleReadyWithTheQuestPartyAndEnemies()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Manager m = ToBattle(g, 303);
			AppData app = VariableManager.appData;
			Assert.True(g.Requested("GET /api/users/user-1/equips/1"));
			Assert.True(g.Requested("GET /api/users/user-1/areas/3/quests/303"));
			var start = g.Server.LastBody("/api/users/user-1/areas/3/quests/303/battles/start");
			Assert.Equal("1,2", string.Join(",", ((System.Collections.IList)start["enemy_group_ids"]).Cast<object>()));
			// the quest equip's three medals, on the grid
			Assert.Equal(new long[] { 1, 2, 3 }, app.battleBridge.Select(b => b.medalId));
			Assert.Equal(new[] { "PLAYER0", "PLAYER1", "PLAYER2" }, m.playerSpine.Select(s => s.gameObject.name));
			Assert.Equal(2, m.maxWave);
			Assert.Equal(2, m.enemySpine.Count(s => s != null));
			NoErrors();
		}
	}

	/// The path was clean: no exception inside game code (the distinct first frames listed if there were).
	[Fact]
	public void BattleQuestWonWaveByWaveHandsTheRewardsToResult()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Manager m = ToBattle(g, 303);
			// the units fight on their own: the first group falls, the second comes
			Assert.True(g.RunUntil(() => m.wave == 1 && m.mainState == Manager.MainState.MainLoop, 6000), g.Log);
			Assert.True(g.RunUntil(() => Game.Find<Result>() != null, 9000), g.Log);
			BattleResult r = AppData.GetInstance().battleResult;
			Assert.Equal(10 + 10 + 10 + 15, r.exp);	// the four enemies' exp
			Assert.Equal(3, r.rating);
			Assert.Equal(new long[] { 1, 2, 3 }, r.userMedalIds);
			Assert.Equal(new long[] { 1, 2 }, r.enemyGroupIds);
			Assert.Contains("scene: Main", StandIn.LogLines);
			NoErrors();
		}
	}

	[Fact]
	public void BattleQuestLostWhenThePartyIsWipedReportsFailAndReturnsToQuests()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Manager m = ToBattle(g, 302);
			Assert.True(g.RunUntil(() => Game.Find<Failed>() != null, 6000), g.Log);
			Assert.True(m.playerSpine.All(s => s.isDead));
			Assert.True(g.RunUntil(() => Game.Find<QuestSelect>() != null, 3000), g.Log);
			Assert.True(g.Requested("POST /api/users/user-1/areas/3/quests/302/battles/fail"));
			Assert.False(g.Requested("POST /api/users/user-1/areas/3/quests/302/battles/success"));
			NoErrors();
		}
	}

	[Fact]
	public void BattlePauseThenRetreatReportsFailAndReturnsToQuests()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Manager m = ToBattle(g, 303);
			StandIn.QueueTap("Pause.OnClick");
			g.WaitFor<FailedAny>(60);
			Assert.Equal(Manager.MainState.Pause, m.mainState);
			StandIn.QueueTap("FailedAny.OnClickYes");
			Assert.True(g.RunUntil(() => Game.Find<QuestSelect>() != null, 3000), g.Log);
			Assert.True(g.Requested("POST /api/users/user-1/areas/3/quests/303/battles/fail"));
			NoErrors();
		}
	}

	[Fact]
	public void BattleSpeedButtonDoublesTheClockAndBack()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Manager m = ToBattle(g, 303);
			StandIn.QueueTap("Speed.OnClick");
			g.Frames(2);
			Assert.Equal(2, m.battleSpeed);
			Assert.Equal(2f, Time.timeScale);
			StandIn.QueueTap("Speed.OnClick");
			g.Frames(2);
			Assert.Equal(1f, Time.timeScale);
			NoErrors();
		}
	}

	[Fact]
	public void BattleTapOnAnEnemyFocusesIt()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Manager m = ToBattle(g, 302);
			SpineChara enemy = m.enemySpine[0];
			enemy.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 3, 2);	// the unit prefab's collider
			Vector3 pos = Camera.main.WorldToScreenPoint(enemy.transform.position);
			StandIn.QueueTouch(pos, TouchPhase.Began);
			StandIn.QueueTouch(pos, TouchPhase.Ended);
			g.Frames(3);
			Assert.True(enemy.isTarget);
			NoErrors();
		}
	}

	static void NoErrors()
	{
		Assert.True(StandIn.Exceptions.Count == 0, string.Join("\n", StandIn.Exceptions.Select(e => e.GetType().Name + ": " + e.Message + " " + e.StackTrace.Split('\n')[0]).Distinct()));
	}
}
