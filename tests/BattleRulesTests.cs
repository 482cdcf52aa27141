using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// The rules the battle's jobs rest on, in a running quest battle (quest 303 at its first MainLoop):
/// SpineChara's ATB, ailments and death; CharaStatus's countdowns.
public class BattleRulesTests
{
	/// The ATB wait fills by agility per second; sleep holds it; a full wait under paralysis loses the turn
	/// (no attack) and spends the paralysis; HP 0 kills (Dead), unless the unit is invulnerable (HP 1).
	[Fact]
	public void BattleRulesAtbSleepParalysisAndDeath()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Manager m = BattleTests.ToBattle(g, 303);
			SpineChara e = m.enemySpine[0], other = m.enemySpine[1];
			e.wait = 0f;
			g.Frames(30);
			Assert.Equal(e.GetAgility(), e.wait, 2);	// one second
			e.isSleep = true;
			e.timeSleep = 0.5f;
			float w = e.wait;
			g.Frames(10);
			Assert.Equal(w, e.wait);
			Assert.True(e.isSleep);
			g.Frames(10);
			Assert.False(e.isSleep);
			Assert.True(e.wait > w);
			e.isParalysis = true;
			e.timeParalysis = 1f;
			e.wait = SpineChara.WAIT_MAX;
			Assert.True(g.RunUntil(() => e.wait < SpineChara.WAIT_MAX, 300), g.Log);
			Assert.False(e.isParalysis);
			Assert.Empty(e.GetComponents<AttackLong>());
			other.invulnerability = true;
			other.CalcHp(-9999, null, false, 0f);
			Assert.Equal(1, other.hp);
			Assert.False(other.isDead);
			e.CalcHp(-e.hp, null, false, 0f);
			Assert.True(e.isDead);
			Assert.Single(e.GetComponents<Dead>());
			Assert.Empty(StandIn.Exceptions);
		}
	}

	/// CharaStatus counts buffs and ailments down only in the fight (not while paused): poison takes 5% of max HP
	/// each second until its time runs out, petrify and a defense buff end on time, with their icons.
	[Fact]
	public void BattleRulesStatusCountsDownOnlyInTheFight()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			Manager m = BattleTests.ToBattle(g, 303);
			SpineChara p = m.playerSpine[0];
			p.isPoison = true;
			p.timePoison = 2.5f;
			p.isPetrify = true;
			p.timePetrify = 1f;
			p.bDefense = 4;
			p.bDefenseTime = 1f;
			g.Frames(1);
			Assert.NotNull(WorldMapTestsPath.Child(m.uiCanvas2.transform, "StatusTextPoison"));
			Assert.NotNull(WorldMapTestsPath.Child(m.uiCanvas2.transform, "StatusTextDefenseUp"));
			Assert.Single(p.GetComponents<UnitPetrify>());
			StandIn.QueueTap("Pause.OnClick");
			g.Frames(90);
			Assert.Equal(160, p.hp);
			Assert.True(p.isPetrify && p.bDefense == 4);
			StandIn.QueueTap("FailedAny.OnClickNo");
			Assert.True(g.RunUntil(() => m.mainState == Manager.MainState.MainLoop, 120), g.Log);
			Assert.True(g.RunUntil(() => !p.isPoison, 120), g.Log);
			Assert.Equal(160 - 8 - 8, p.hp);
			Assert.False(p.isPetrify);
			Assert.Equal(0, p.bDefense);
			g.Frames(1);
			Assert.Null(WorldMapTestsPath.Child(m.uiCanvas2.transform, "StatusTextPoison"));
			Assert.Null(WorldMapTestsPath.Child(m.uiCanvas2.transform, "StatusTextDefenseUp"));
			Assert.Empty(StandIn.Exceptions);
		}
	}
}
