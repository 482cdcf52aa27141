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
}
