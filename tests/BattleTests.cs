using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// The battle: from the world map of a player past the tutorial (WorldMapTestsPath.ToMap), a quest's row,
/// BattleReady's start button and the scene "Battle", with the taps and touches a player makes.
public class BattleTests
{
	/// A registered player's launch at a prologue step: the download's Next, then the screen the step leads to.
	internal static Game Launch(int prologueState)
	{
		Game g = new Game(prologueState);
		PlayerPrefs.SetString("identityKey", "user-1");
		PlayerPrefs.Save();
		g.Boot();
		g.WaitFor<AssetDownload>();
		Assert.True(g.RunUntil(() => StandIn.LogLines.Contains("Finish Update Package Asset. result=True"), 1500), g.Log);
		g.Do("tap AssetDownload.ChangeSceneWorldMap");
		return g;
	}

	/// From an open quest list: the quest's row, then Fight.
	internal static Manager StartQuest(Game g, long questId, bool toFight = true)
	{
		g.Do("tap QuestSelect.OnClickQuest scrollView/" + questId);
		return Fight(g, toFight);
	}

	/// A start drama skipped (skip, then a tap on the last message), BattleReady's start button, the scene "Battle"
	/// run until the fight (MainLoop) unless toFight is false.
	internal static Manager Fight(Game g, bool toFight = true)
	{
		for (int i = 1; Game.Find<BattleReady>() == null; i++) {
			Assert.True(i < 1500, "BattleReady never opened:\n" + g.Log);
			if (Game.Find<Drama>() != null && i % 30 == 0) g.Do(i % 60 == 0 ? "tap Drama.OnClickClickable" : "tap Drama.OnClickSkip");
			Game.Step();
		}
		Assert.True(g.RunUntil(() => !AppMain.GetInstance().isSceneChanging && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
		g.Do("tap BattleReady.OnClickBattleStart");
		Manager m = g.WaitFor<Manager>();
		Assert.True(!toFight || g.RunUntil(() => m.mainState == Manager.MainState.MainLoop, 1500), g.Log);
		return m;
	}

	/// The world map → the area's quest list → StartQuest.
	internal static Manager ToBattle(Game g, long areaId, long questId, bool toFight = true)
	{
		WorldMapTestsPath.ToQuests(g, areaId);
		return StartQuest(g, questId, toFight);
	}

	/// Runs until done, tapping a medal whenever the fight has filled its gauge, as a player taps a glowing medal.
	internal static bool FightWithSkills(Game g, Manager m, Func<bool> done, int maxFrames)
	{
		return g.RunUntil(() => {
			if (m.mainState == Manager.MainState.MainLoop && !m.skillReservation && !m.isSkillPlay()) {
				int k = Array.FindIndex(m.playerSpine, p => !p.isDead && p.currentSkillGauge >= p.maxSkillGauge);
				if (k >= 0) g.Do("tap MedalIcon.OnClick@MedalIcon" + k);
			}
			return done();
		}, maxFrames);
	}

	internal static Transform Ui(Manager m, string name) { return WorldMapTestsPath.Child(m.uiCanvas2.transform, name); }

	[Fact]
	public void BattleKerberosPrologueIsAScriptedLossThenPrologue2()
	{
		// a registered player at prologue step 3: the download's Next opens the Kerberos battle
		using (Game g = Launch(3)) {
			KerberosBattle kb = g.WaitFor<KerberosBattle>();
			Assert.True(g.RunUntil(() => kb.mainState == Manager.MainState.MainLoop, 1500), g.Log);
			Assert.Equal(3, kb.playerSpine.Length);
			SpineChara kerberos = kb.enemySpine[0];
			Assert.True(kerberos.invulnerability);
			// the party is wiped, Kerberos never falls: then the drama prologue_2 with prologueState 4
			Assert.True(g.RunUntil(() => Game.Find<Drama>() != null, 3000), g.Log);
			Assert.True(kerberos.hp >= 1 && !kerberos.isDead);
			Assert.Equal("prologue_2", VariableManager.appData.dramaScriptFilename);
			Assert.Equal(4, PlayerPrefs.GetInt("prologueState", -1));
			Assert.DoesNotContain(g.Server.Requests, r => r.Contains("/battles/"));
			NoErrors();
		}
	}

	/// Quest 303 starts with the quest party and the first enemy group, the units fight on their own,
	/// each fallen enemy drops its medal or item (drop rate 100) into the treasure counter, the second group comes,
	/// and the win hands the exp and drops to Result.
	[Fact]
	public void BattleQuestWonWaveByWaveHandsTheRewardsToResult()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Manager m = ToBattle(g, 3, 303);
			AppData app = VariableManager.appData;
			Assert.True(g.Requested("GET /api/users/user-1/equips/1"));
			Assert.True(g.Requested("GET /api/users/user-1/areas/3/quests/303"));
			var start = g.Server.LastBody("/api/users/user-1/areas/3/quests/303/battles/start");
			Assert.Equal("1,2", string.Join(",", ((System.Collections.IList)start["enemy_group_ids"]).Cast<object>()));
			// the quest equip's three medals, on the grid; the first group's two slimes
			Assert.Equal(new long[] { 1, 2, 3 }, app.battleBridge.Select(b => b.medalId));
			Assert.Equal(new[] { "PLAYER0", "PLAYER1", "PLAYER2" }, m.playerSpine.Select(s => s.gameObject.name));
			Assert.Equal(2, m.maxWave);
			Assert.Equal(2, m.enemySpine.Count(s => s != null));
			Assert.Equal("10%UP!!", Ui(m, "Reward_base(Clone)/TextValue").GetComponent<Text>().text);	// quest 303's medal drop rate
			Text counter = WorldMapTestsPath.Child(m.depthCanvasBG.transform, "GoldItemView(Clone)/textItem").GetComponent<Text>();
			Assert.Equal("0", counter.text);
			Assert.True(g.RunUntil(() => m.wave == 1 && m.mainState == Manager.MainState.MainLoop, 6000), g.Log);
			Assert.Equal("2", counter.text);
			Assert.True(g.RunUntil(() => Game.Find<Result>() != null, 9000), g.Log);
			BattleResult r = AppData.GetInstance().battleResult;
			Assert.Equal(10 + 10 + 10 + 15, r.exp);	// the four enemies' exp
			Assert.Equal(3, r.rating);
			Assert.Equal(new long[] { 1, 2, 3 }, r.userMedalIds);
			Assert.Equal(new long[] { 1, 2 }, r.enemyGroupIds);
			Assert.Equal(new long[] { 4, 5 }, r.medalIds.OrderBy(i => i));
			Assert.Equal(new long[] { 3, 3 }, r.itemIds);	// the two water slimes' crystals
			Assert.Contains("scene: Main", StandIn.LogLines);
			NoErrors();
		}
	}

	[Fact]
	public void BattleQuestLostWhenThePartyIsWipedReportsFailAndReturnsToQuests()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Manager m = ToBattle(g, 3, 302);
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
			Manager m = ToBattle(g, 3, 303);
			g.Do("tap Pause.OnClick");
			g.WaitFor<FailedAny>(60);
			Assert.Equal(Manager.MainState.Pause, m.mainState);
			g.Do("tap FailedAny.OnClickYes");
			Assert.True(g.RunUntil(() => Game.Find<QuestSelect>() != null, 3000), g.Log);
			Assert.True(g.Requested("POST /api/users/user-1/areas/3/quests/303/battles/fail"));
			NoErrors();
		}
	}

	[Fact]
	public void BattleSpeedButtonDoublesTheClockAndBack()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Manager m = ToBattle(g, 3, 303);
			g.Do("tap Speed.OnClick");
			g.Frames(2);
			Assert.Equal(2, m.battleSpeed);
			Assert.Equal(2f, Time.timeScale);
			g.Do("tap Speed.OnClick");
			g.Frames(2);
			Assert.Equal(1f, Time.timeScale);
			NoErrors();
		}
	}

	/// A touch on an enemy (its unit's collider) focuses it and shows the lock-on marker: the slime in the lane
	/// behind the front one too.
	[Fact]
	public void BattleTapOnAnEnemyFocusesIt()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Manager m = ToBattle(g, 3, 303);
			SpineChara enemy = m.enemySpine.OrderBy(e => e.transform.position.z).Last();
			Assert.False(enemy.isTarget);
			g.Do("hold " + Point(enemy.transform.position) + " 2");
			g.Frames(6);
			Assert.True(enemy.isTarget);
			Assert.Contains("effect SPFXlc_enemy_lockon_target02(Clone)", g.Screen);
			NoErrors();
		}
	}

	/// A world point's place on the screen, as a touch action names it.
	static string Point(Vector3 world)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(world);
		return FormattableString.Invariant($"{p.x:0.0},{p.y:0.0}");
	}

	/// A tap on a medal whose gauge is not full does nothing; the orbs of its hits fill it and show the MAX
	/// badge; a tap then casts its skill: medal 1's fireball hurts an enemy, medal 2's heal gives each ally 30% of
	/// its max HP back (capped at the max). Quest 304's boss outlives the fireball and hurts the party.
	[Fact]
	public void BattleFullMedalTapCastsItsSkill()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Manager m = ToBattle(g, 3, 304);
			SpineChara caster = m.playerSpine[0], healer = m.playerSpine[1];
			g.Do("tap MedalIcon.OnClick@MedalIcon0");
			g.Frames(1);
			Assert.False(m.skillReservation || caster.isSkill);
			Assert.True(g.RunUntil(() => caster.currentSkillGauge >= caster.maxSkillGauge, 3000), "no full gauge:\n" + g.Log);
			// its MAX badge: the one beside its medal
			Func<Transform> max = () => m.uiCanvas2.transform.Cast<Transform>().FirstOrDefault(t => t.name == "Max(Clone)" && t.localPosition.x == caster.medalScreenPos.x + 30f);
			Assert.True(g.RunUntil(() => max() != null, 60));
			Image badge = max().GetComponent<Image>();
			Assert.True(g.RunUntil(() => badge.color.a == 1f, 30));
			Assert.True(g.RunUntil(() => !m.isSkillPlay() && !m.skillReservation, 600));
			g.Do("tap MedalIcon.OnClick@MedalIcon0");
			g.Frames(1);
			Assert.Equal(0f, caster.currentSkillGauge);
			Assert.True(g.RunUntil(() => badge.color.a < 1f, 10));	// the badge fades with the spent gauge
			Assert.True(g.RunUntil(() => caster.isSkill, 120), "no fireball:\n" + g.Log);
			int hp = m.enemySpine.Sum(e => e.hp);
			Assert.Single(caster.GetComponents<SkillAttack>());
			Assert.True(g.RunUntil(() => !caster.isSkill, 600), "fireball never ends:\n" + g.Log);
			Assert.True(m.enemySpine.Sum(e => e.hp) < hp);
			Assert.Empty(caster.GetComponents<SkillAttack>());
			Assert.True(g.RunUntil(() => healer.currentSkillGauge >= healer.maxSkillGauge && m.playerSpine.Any(p => p.hp < p.maxHp)
				&& !m.isSkillPlay() && !m.skillReservation && m.mainState == Manager.MainState.MainLoop, 6000), "no heal: " + m.mainState + "\n" + g.Log);
			g.Do("tap MedalIcon.OnClick@MedalIcon1");
			Assert.True(g.RunUntil(() => healer.isSkill, 120), "no heal cast:\n" + g.Log);
			int[] before = m.playerSpine.Select(p => p.hp).ToArray();
			Assert.True(g.RunUntil(() => !healer.isSkill, 600), "heal never ends:\n" + g.Log);
			Assert.Equal(m.playerSpine.Select((p, i) => p.isDead ? before[i] : Math.Min(p.maxHp, before[i] + p.maxHp * 30 / 100)), m.playerSpine.Select(p => p.hp));
			Assert.Empty(healer.GetComponents<SkillHeal>());
			NoErrors();
		}
	}

	/// The harpy's skill tab has a page for each of its three learned skills; ブレイブ, set for
	/// battle there, is marked equipped and sent to the server; in the battle its full medal, tapped, raises each
	/// living ally's attack by 30% for 10 s, with the attack-up icon, until it wears off.
	[Fact]
	public void BattleBuffSkillSetOnTheMedalRaisesTheAlliesAttackUntilItWearsOff()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			MedalDetailMain d = MedalTests.OpenDetail(g, 2);
			Assert.Contains("nameLabel: ハーピー", g.Screen);
			Transform page = MedalTests.SkillPage(d, "ブレイブ");
			Assert.Equal("敵全体の防御力を下げる", MedalTests.SkillPage(d, "ウィーク").Find("SkillDescription").GetComponent<UILabel>().text);
			Assert.NotNull(MedalTests.SkillPage(d, "ポイズン"));
			Assert.True(page.Find("BattleButton").gameObject.activeSelf && !page.Find("Equipment").gameObject.activeSelf);
			StandIn.QueueTap("MedalDetailMain.OnClickSetSkill", page.gameObject);
			Assert.True(g.RunUntil(() => g.Requested("POST /api/users/user-1/medals/3/skills/7") && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
			Assert.True(page.Find("Equipment").gameObject.activeSelf && !page.Find("BattleButton").gameObject.activeSelf);
			for (int i = 0; i < 2; i++) {	// back to the list, then to the map
				g.Do("key Escape");
				g.Frames(2);
				Assert.True(g.RunUntil(() => !AppMain.GetInstance().isSceneChanging), g.Log);
			}
			g.WaitFor<WorldMap>();
			Manager m = ToBattle(g, 3, 303);
			SpineChara caster = m.playerSpine[2], ally = m.playerSpine[0];
			Assert.True(g.RunUntil(() => caster.currentSkillGauge >= caster.maxSkillGauge && !m.isSkillPlay() && !m.skillReservation, 3000), g.Log);
			g.Do("tap MedalIcon.OnClick@MedalIcon2");
			Assert.True(g.RunUntil(() => caster.isSkill, 120), g.Log);
			Assert.True(g.RunUntil(() => !caster.isSkill, 600), g.Log);
			Assert.Empty(caster.GetComponents<SkillBuff>());
			Assert.Equal(9, ally.bAttack);	// 30 * 30%
			Assert.Equal(ally.GetAttackOrg() + 9, ally.GetAttack());
			Assert.True(g.RunUntil(() => Ui(m, "StatusTextAttackUp") != null, 5));
			Assert.InRange(ally.bAttackTime, 8.5f, 10f);
			Assert.True(g.RunUntil(() => ally.bAttack == 0, 400), g.Log);
			Assert.True(g.RunUntil(() => Ui(m, "StatusTextAttackUp") == null, 5));
			NoErrors();
		}
	}

	/// A long press on a party member and a drag to a cell of another lane of the 3x3 grid moves it there.
	[Fact]
	public void BattleLongPressAndDragMovesAUnitToAnotherCell()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Manager m = ToBattle(g, 3, 303);
			SpineChara mover = m.playerSpine[0];	// the front of the front column: cell (0, 0)
			g.Do("drag " + Point(mover.transform.position) + " " + Point(new Vector3(-6.2f, -0.7f, 4f)) + " 6");	// to the grid's cell (2, 1)
			Assert.True(g.RunUntil(() => mover.GetComponents<Arrow>().Length > 0, 3));	// the held unit is marked
			Assert.True(g.RunUntil(() => mover.GetComponents<CellMove>().Length > 0, 20), g.Log);
			Assert.True(g.RunUntil(() => mover.GetComponents<CellMove>().Length == 0, 300), g.Log);
			Assert.Equal(2, mover.vertical);
			Assert.Equal(1, mover.horizontal);
			Assert.Equal(new Vector3(-6.2f, 0, 3f), mover.vecBasePosition);
			Assert.Equal(new[] { 1, 2 }, m.playerSpine.Skip(1).Select(p => p.horizontal));	// the others stay
			// its unit walks to the cell's place
			Assert.True(g.RunUntil(() => g.Screen.Contains("spine PLAYER0: -6.2,0.0,3.0"), 300), g.Screen);
			NoErrors();
		}
	}

	/// The first enemy group's formation (defense +5 on its two cells) is active; the first enemy down breaks
	/// it. The party has none: nothing in the program sets backupData.currentFormationId.
	[Fact]
	public void BattleEnemyFormationBonusBreaksWhenAnEnemyFalls()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Manager m = ToBattle(g, 3, 303);
			g.Frames(2);
			Assert.True(m.enemyFormation.isActive);
			Assert.All(m.enemySpine, e => Assert.Equal(5, e.fDefense));
			Assert.DoesNotContain(m.GetComponents<AssetEffect>(), e => e.prefabName == "SPFXlc_break.prefab");
			Assert.True(g.RunUntil(() => m.enemySpine.Any(e => e.isDead), 3000), g.Log);
			g.Frames(2);
			Assert.False(m.enemyFormation.isActive);
			Assert.All(m.enemySpine, e => Assert.Equal(0, e.fDefense));
			Assert.Single(m.GetComponents<AssetEffect>(), e => e.prefabName == "SPFXlc_break.prefab");
			NoErrors();
		}
	}

	/// A boss wave (quest 304: the boss with a goblin) plays the warning and the boss music instead of the
	/// wave banner, with the boss drawn larger.
	[Fact]
	public void BattleBossWaveWarnsAndPlaysTheBossMusic()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Manager m = ToBattle(g, 3, 304, false);
			Assert.True(g.RunUntil(() => m.mainState == Manager.MainState.BossWarningLoop, 900), g.Log);
			Assert.True(m.isBossBattle);
			Assert.NotNull(Game.Find<BossWarning>());
			bool banner = false;
			Assert.True(g.RunUntil(() => {
				banner |= m.GetComponents<BattleStart>().Length > 0;
				return m.mainState == Manager.MainState.MainLoop;
			}, 900), g.Log);
			Assert.False(banner);
			Assert.Equal("battle_boss", SoundManager.GetInstance().currentBGM.clip.name);
			SpineChara boss = m.enemySpine.Single(e => e.isBoss());
			Assert.Equal(2.2f, boss.transform.localScale.x, 3);
			Assert.Equal(1.6f, m.enemySpine.Single(e => !e.isBoss()).transform.localScale.x, 3);
			NoErrors();
		}
	}

	/// The path was clean: no exception inside game code (the distinct first frames listed if there were).
	internal static void NoErrors()
	{
		Assert.True(StandIn.Exceptions.Count == 0, string.Join("\n", StandIn.Exceptions.Select(e => e.GetType().Name + ": " + e.Message + " " + e.StackTrace.Split('\n')[0]).Distinct()));
	}
}
