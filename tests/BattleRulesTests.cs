using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// The rules the battle's jobs rest on, in running quest battles: SpineChara's ATB and death, CharaStatus's
/// countdowns of buffs, debuffs and ailments.
public class BattleRulesTests
{
	/// The ATB wait fills by agility per second in the fight and holds while paused; HP 0 kills (Dead).
	[Fact]
	public void BattleRulesAtbFillsByAgilityInTheFightAndHpZeroKills()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Manager m = BattleTests.ToBattle(g, 3, 303);
			SpineChara e = m.enemySpine[0];	// agility 5: its first attack is far off
			float w = e.wait;
			g.Frames(30);
			Assert.Equal(w + e.GetAgility(), e.wait, 2);	// one second
			g.Do("tap Pause.OnClick");
			g.Frames(2);
			w = e.wait;
			g.Frames(30);
			Assert.Equal(w, e.wait);
			g.Do("tap FailedAny.OnClickNo");
			Assert.True(g.RunUntil(() => m.mainState == Manager.MainState.MainLoop, 120), g.Log);
			Assert.True(g.RunUntil(() => m.enemySpine.Any(x => x.hp == 0), 3000), g.Log);
			SpineChara dead = m.enemySpine.First(x => x.hp == 0);
			Assert.True(dead.isDead);
			Assert.Single(dead.GetComponents<Dead>());
			Assert.Empty(StandIn.Exceptions);
		}
	}

	/// Quest 202 (open once 201 is cleared): its enemies cast ブレイブ (their attack up), ウィーク (the party's defense
	/// down) and ポイズン (a party member poisoned), each shown by its icon; their times count down only in the fight,
	/// and poison takes 5% of max HP each second.
	[Fact]
	public void BattleRulesEnemySkillsBuffDebuffAndPoisonCountDownOnlyInTheFight()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			WorldMapTestsPath.ToQuests(g, 2);
			Manager first = BattleTests.StartQuest(g, 201);
			Assert.True(BattleTests.FightWithSkills(g, first, () => Game.Find<Result>() != null, 6000), g.Log);
			for (int i = 0; i < 30 && Game.Find<WorldMap>() == null; i++) {
				g.Do(Game.Find<AssetDownload>() != null ? "tap AssetDownload.ChangeSceneWorldMap" : "tap Result.OnClickNextButton");
				g.Frames(60);
			}
			g.WaitFor<WorldMap>();
			Assert.True(g.RunUntil(() => !WebAPIProcess.GetInstance().IsBusy() && !AppMain.GetInstance().isSceneChanging), g.Log);
			WorldMapTestsPath.ToQuests(g, 2);
			Manager m = BattleTests.StartQuest(g, 202);
			Assert.True(g.RunUntil(() => m.playerSpine.Any(p => p.isPoison) && m.playerSpine.Any(p => p.bDefense < 0)
				&& m.enemySpine.Any(x => x.bAttack > 0) && !m.isSkillPlay(), 900), g.Log);
			SpineChara poisoned = m.playerSpine.First(p => p.isPoison), weak = m.playerSpine.First(p => p.bDefense < 0);
			SpineChara brave = m.enemySpine.First(x => x.bAttack > 0);
			g.Frames(1);
			foreach (string icon in new[] { "StatusTextPoison", "StatusTextDefenseDown", "StatusTextAttackUp" })
				Assert.NotNull(BattleTests.Ui(m, icon));
			g.Do("tap Pause.OnClick");
			g.Frames(2);
			float[] times = { poisoned.timePoison, weak.bDefenseTime, brave.bAttackTime };
			int hp = poisoned.hp;
			g.Frames(90);
			Assert.Equal(times, new[] { poisoned.timePoison, weak.bDefenseTime, brave.bAttackTime });
			Assert.Equal(hp, poisoned.hp);
			Assert.Empty(poisoned.GetComponents<PoisonDamage>());
			g.Do("tap FailedAny.OnClickNo");
			Assert.True(g.RunUntil(() => poisoned.GetComponents<PoisonDamage>().Length > 0, 60), g.Log);
			Assert.Equal(Math.Max(1, poisoned.maxHp * 5 / 100), poisoned.GetComponent<PoisonDamage>().damage);
			Assert.True(poisoned.timePoison < times[0] || !poisoned.isPoison);
			Assert.Empty(StandIn.Exceptions);
		}
	}
}
