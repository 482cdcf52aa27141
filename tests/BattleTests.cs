using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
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
	/// BattleReady's start button → the scene "Battle", run until the fight (MainLoop) unless toFight is false.
	internal static Manager ToBattle(Game g, long questId, bool toFight = true)
	{
		QuestSelect qs = WorldMapTestsPath.ToQuests(g, 3);
		StandIn.QueueTap("QuestSelect.OnClickQuest", WorldMapTestsPath.Child(qs, "scrollView/" + questId).gameObject);
		BattleReady ready = g.WaitFor<BattleReady>();
		Assert.True(g.RunUntil(() => !AppMain.GetInstance().isSceneChanging && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
		StandIn.QueueTap("BattleReady.OnClickBattleStart");
		Manager m = g.WaitFor<Manager>();
		Assert.True(!toFight || g.RunUntil(() => m.mainState == Manager.MainState.MainLoop, 1500), g.Log);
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
			Assert.Equal(20 + 20 + 20 + 30, r.gold);	// and their gold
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

	/// J7/J19/J21: a full gauge (as the orbs of the caster's hits leave it) shows the MAX badge, and a tap
	/// on the full medal casts its attack skill (medal 1: fireball on a random enemy) once the field is idle.
	[Fact]
	public void BattleFullMedalTapCastsItsAttackSkill()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Manager m = ToBattle(g, 303);
			SpineChara caster = m.playerSpine[0];
			Assert.True(g.RunUntil(() => m.mainState == Manager.MainState.MainLoop && m.enemySpine.Any(e => !e.isDead), 900), g.Log);
			caster.currentSkillGauge = caster.maxSkillGauge;	// as the orbs of its hits leave it
			Assert.True(g.RunUntil(() => WorldMapTestsPath.Child(m.uiCanvas2.transform, "Max(Clone)") != null, 60));
			Image badge = WorldMapTestsPath.Child(m.uiCanvas2.transform, "Max(Clone)").GetComponent<Image>();
			Assert.True(g.RunUntil(() => badge.color.a == 1f, 30));	// the full gauge shows the badge
			StandIn.QueueTap("MedalIcon.OnClick");
			g.Frames(1);
			Assert.Equal(0f, caster.currentSkillGauge);
			Assert.True(g.RunUntil(() => caster.isSkill, 120), g.Log);
			int hp = m.enemySpine.Sum(e => e.hp);
			Assert.Single(caster.GetComponents<SkillAttack>());
			Assert.True(g.RunUntil(() => !caster.isSkill, 600), g.Log);
			Assert.True(m.enemySpine.Sum(e => e.hp) < hp);
			Assert.Empty(caster.GetComponents<SkillAttack>());
			Assert.Equal(0f, badge.color.a);	// the badge faded with the spent gauge
			NoErrors();
		}
	}

	/// J7: a heal skill (medal 2) restores 30% of each ally's max HP, capped at the max.
	[Fact]
	public void BattleHealSkillRestoresTheParty()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Manager m = ToBattle(g, 303);
			SpineChara healer = m.playerSpine[1], hurt = m.playerSpine[0];
			hurt.hp = 10;	// as an enemy's hits leave it
			healer.currentSkillGauge = healer.maxSkillGauge;	// as the orbs leave it
			healer.medalIcon.OnClick();
			Assert.True(g.RunUntil(() => healer.isSkill, 120), g.Log);
			int hp = hurt.hp;
			Assert.True(g.RunUntil(() => !healer.isSkill, 600), g.Log);
			Assert.Equal(hp + 48, hurt.hp);	// 160 * 30%
			Assert.Equal(healer.maxHp, healer.hp);
			Assert.Empty(healer.GetComponents<SkillHeal>());
			NoErrors();
		}
	}

	/// J7/J8: a buff skill (Brave: the allies' attack +30% for 10 s) raises each living ally's attack, shows the
	/// attack-up icon, and wears off as CharaStatus counts the time down in the fight.
	[Fact]
	public void BattleBuffSkillRaisesTheAlliesAttackUntilItWearsOff()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			AppData.GetInstance().userMedals[3].currentSkillId = 7;	// medal 3 given the skill Brave, as the medal screen sets it
			Manager m = ToBattle(g, 303);
			SpineChara caster = m.playerSpine[2];
			caster.currentSkillGauge = caster.maxSkillGauge;
			caster.medalIcon.OnClick();
			Assert.True(g.RunUntil(() => caster.isSkill, 120), g.Log);
			Assert.True(g.RunUntil(() => !caster.isSkill, 600), g.Log);
			Assert.Empty(caster.GetComponents<SkillBuff>());
			SpineChara ally = m.playerSpine[0];
			Assert.Equal(9, ally.bAttack);	// 30 * 30%
			Assert.Equal(ally.GetAttackOrg() + 9, ally.GetAttack());
			Assert.True(g.RunUntil(() => WorldMapTestsPath.Child(m.uiCanvas2.transform, "StatusTextAttackUp") != null, 5));
			Assert.InRange(ally.bAttackTime, 8.5f, 10f);
			Assert.True(g.RunUntil(() => ally.bAttack == 0, 400), g.Log);
			Assert.True(g.RunUntil(() => WorldMapTestsPath.Child(m.uiCanvas2.transform, "StatusTextAttackUp") == null, 5));
			NoErrors();
		}
	}

	/// J5: a long press on a party member and a drag to another cell of the 3x3 grid moves it there.
	[Fact]
	public void BattleLongPressAndDragMovesAUnitToAnotherCell()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			((GameObject)Resources.Load("prefab/BattleUI/PlaneCell")).AddComponent<BoxCollider>().size = new Vector3(2, 0.2f, 6);	// the cell prefab's collider
			Manager m = ToBattle(g, 303);
			foreach (SpineChara p in m.playerSpine) p.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 3, 2);	// the unit prefab's collider
			SpineChara mover = m.playerSpine[0];	// the front of the front column: cell (0, 0)
			Vector3 from = Camera.main.WorldToScreenPoint(mover.transform.position);
			Vector3 to = Camera.main.WorldToScreenPoint(new Vector3(-6.2f, -0.7f, -2f));	// the grid's cell (2, 0)
			// the field is a few pixels wide on the stand-in's camera: the finger sweeps out past the drag threshold and back
			StandIn.QueueTouch(from, TouchPhase.Began);
			for (int i = 0; i < 6; i++) StandIn.QueueTouch(from, TouchPhase.Stationary);
			StandIn.QueueTouch(from + new Vector3(0, 40, 0), TouchPhase.Moved);
			StandIn.QueueTouch(to, TouchPhase.Moved);
			StandIn.QueueTouch(to, TouchPhase.Ended);
			Assert.True(g.RunUntil(() => mover.GetComponents<Arrow>().Length > 0, 3));	// the held unit is marked
			Assert.True(g.RunUntil(() => mover.GetComponents<CellMove>().Length > 0, 20), g.Log);
			Assert.True(g.RunUntil(() => mover.GetComponents<CellMove>().Length == 0, 300), g.Log);
			Assert.Equal(2, mover.vertical);
			Assert.Equal(0, mover.horizontal);
			Assert.Equal(new Vector3(-6.2f, 0, -3f), mover.vecBasePosition);
			Assert.Equal(new[] { 1, 2 }, m.playerSpine.Skip(1).Select(p => p.horizontal));	// the others stay
			NoErrors();
		}
	}

	/// J6: a formation whose bonus cells hold the whole party (守りの陣: attack +10% on the front column) is active,
	/// as is the first enemy group's (defense +5 on its two cells); the first enemy down breaks the enemy's.
	[Fact]
	public void BattleFormationBonusForThePartyAndTheEnemysBreaks()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			AppData.GetInstance().backupData.currentFormationId = 2;	// as the formation screen sets it
			Manager m = ToBattle(g, 303);
			g.Frames(2);
			Assert.True(m.playerFormation.isActive);
			Assert.Equal(new[] { 3, 1, 2 }, m.playerSpine.Select(p => p.fAttack));	// 10% of 30, 18 (at least 1), 20
			Assert.True(m.enemyFormation.isActive);
			Assert.All(m.enemySpine, e => Assert.Equal(5, e.fDefense));
			Assert.DoesNotContain(m.GetComponents<AssetEffect>(), e => e.prefabName == "SPFXlc_break.prefab");
			Assert.True(g.RunUntil(() => m.enemySpine.Any(e => e.isDead), 3000), g.Log);
			g.Frames(2);
			Assert.False(m.enemyFormation.isActive);
			Assert.All(m.enemySpine, e => Assert.Equal(0, e.fDefense));
			Assert.Single(m.GetComponents<AssetEffect>(), e => e.prefabName == "SPFXlc_break.prefab");
			Assert.True(m.playerFormation.isActive);
			NoErrors();
		}
	}

	/// J3: a boss wave (quest 304: the boss with a slime) plays the warning and the boss music instead of the
	/// wave banner, with the boss drawn larger.
	[Fact]
	public void BattleBossWaveWarnsAndPlaysTheBossMusic()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Manager m = ToBattle(g, 304, false);
			Assert.True(g.RunUntil(() => m.mainState == Manager.MainState.BossWarningLoop, 900), g.Log);
			Assert.True(m.isBossBattle);
			Assert.NotNull(Game.Find<BossWarning>());
			bool banner = false;
			Assert.True(g.RunUntil(() => {
				banner |= m.GetComponents<BattleStart>().Length > 0;
				return m.mainState == Manager.MainState.MainLoop;
			}, 900), g.Log);
			Assert.False(banner);
			Assert.Equal("battle_boss", SoundManager.GetInstance().currentBGM.name);
			SpineChara boss = m.enemySpine.Single(e => e.isBoss());
			Assert.Equal(2.2f, boss.transform.localScale.x, 3);
			Assert.Equal(1.6f, m.enemySpine.Single(e => !e.isBoss()).transform.localScale.x, 3);
			NoErrors();
		}
	}

	/// J22: each fallen enemy drops its medal or item (drop rate 100) into the treasure counter, the quest's bonus shows
	/// on the banner, and the drops go to Result in battleResult and battles/success.
	[Fact]
	public void BattleDropsFillTheCounterAndGoToTheResult()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Manager m = ToBattle(g, 303);
			Assert.Equal("10%UP!!", WorldMapTestsPath.Child(m.uiCanvas2.transform, "Reward_base(Clone)/TextValue").GetComponent<Text>().text);	// quest 303's medal drop rate in the data
			Text counter = WorldMapTestsPath.Child(m.depthCanvasBG.transform, "GoldItemView(Clone)/textItem").GetComponent<Text>();
			Assert.Equal("0", counter.text);
			Assert.True(g.RunUntil(() => counter.text == "2", 6000), g.Log);	// the first wave's two slimes
			Assert.True(g.RunUntil(() => Game.Find<Result>() != null, 9000), g.Log);
			Assert.Equal(new long[] { 4, 5 }, AppData.GetInstance().battleResult.medalIds.OrderBy(i => i));
			Assert.Equal(new long[] { 3, 3 }, AppData.GetInstance().battleResult.itemIds);
			var sent = g.Server.LastBody("/api/users/user-1/areas/3/quests/303/battles/success");
			Assert.Equal("4,5", string.Join(",", ((System.Collections.IList)sent["medal_ids"]).Cast<object>().OrderBy(o => o.ToString())));
			NoErrors();
		}
	}

	static void NoErrors()
	{
		Assert.True(StandIn.Exceptions.Count == 0, string.Join("\n", StandIn.Exceptions.Select(e => e.GetType().Name + ": " + e.Message + " " + e.StackTrace.Split('\n')[0]).Distinct()));
	}
}
