using System.Linq;
using System.Text.RegularExpressions;
using AssetLoader;
using UnityEngine;
using Xunit;

/// The story scenes (J10–J14): scripts from the asset server's bundles, played by Drama as the start reaches them.
public class DramaTests
{
	/// The message as the player reads it: no colour tags, no forced line breaks.
	static string Shown(UILabel label) { return Regex.Replace(label.text, @"\[[0-9A-Fa-f]{6}\]|\n", ""); }
	static string Shown(Drama d) { return Shown(d.messageTextLabel); }

	static UserData User { get { return AppData.GetInstance().userData; } }

	/// Runs until the message window shows exactly this text (typing done).
	static void WaitText(Game g, Drama d, string text)
	{
		Assert.True(g.RunUntil(() => Shown(d) == text, 300), "shown: " + Shown(d) + "\n" + g.Log);
		g.Frames(1);
	}

	/// The registered player's first start: the download, then prologue_1 (state 2).
	static Drama Prologue1(Game g)
	{
		Drama d = g.WaitFor<Drama>();
		Assert.Equal("prologue_1", AppData.GetInstance().dramaScriptFilename);
		WaitText(g, d, "……ここは、魔法の国の小さな町。");
		return d;
	}

	[Fact]
	public void J10_Prologue1TypesEachMessageWithTheNamesPutIn()
	{
		using (Game g = AssetTests.Downloaded(2)) {
			Drama d = g.WaitFor<Drama>();
			string first = "……ここは、魔法の国の小さな町。";
			Assert.True(g.RunUntil(() => Shown(d).Length > 0, 300), g.Log);
			Assert.True(Shown(d).Length < first.Length && first.StartsWith(Shown(d)), "typing: " + Shown(d));
			StandIn.QueueTap("Drama.OnClickClickable");
			g.Frames(1);
			Assert.Equal(first, Shown(d));

			StandIn.QueueTap("Drama.OnClickClickable");
			WaitText(g, d, "「はじめまして、" + User.name + "！　わたしは" + User.majoName + "。」");
			Assert.Equal(User.majoName, d.charaNameLabel.text);
			Assert.Contains("label Main/Drama/charaNameLabel: " + User.majoName, g.Screen);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void J10_QuestDramaEndsInItsNextSceneAndIsMarkedRead()
	{
		using (Game g = new Game(99)) {
			PlayerPrefs.SetInt("assetDownloadRemainCount", 9999);
			PlayerPrefs.Save();
			g.Boot();
			AssetTests.DownloadAll(g);
			StandIn.QueueTap("AssetDownload.ChangeSceneWorldMap");
			g.WaitFor<TitleMain>();
			g.Frames(30);

			// the player's data as the map and quest screens have it, then a quest's start drama as QuestSelect opens it
			AppData app = AppData.GetInstance();
			WebAPIProcess.GetInstance().Begin(new WebAPI.Users.MyPage.Get());
			Assert.True(g.RunUntil(() => !string.IsNullOrEmpty(app.userData.majoName), 120), g.Log);
			app.dramaScriptFilename = "quest_101_start";
			app.dramaNextScene = AppMain.Scene.BattleReady;
			AppMain.GetInstance().ChangeScene(AppMain.Scene.Drama, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DRAMA_SCENE_IN, AppMain.SceneOption.KeepAlive, true, false, null);
			Drama d = g.WaitFor<Drama>();
			WaitText(g, d, "「" + User.name + "、ここからが本番よ。」");
			StandIn.QueueTap("Drama.OnClickSkip");
			WaitText(g, d, "――" + User.name + "たちは先へ進んだ。");
			StandIn.QueueTap("Drama.OnClickClickable");
			Assert.True(g.RunUntil(() => AppMain.GetInstance().GetScene() == AppMain.Scene.BattleReady, 300), g.Log);
			g.Frames(30);
			Assert.Equal(1, app.dramaRecords["quest_101_start"].readCount);
			Assert.Equal(99, PlayerPrefs.GetInt("prologueState", -1));
		}
	}

	[Fact]
	public void J10_Episode1EndRoutesOnceToBattlePreparation()
	{
		using (Game g = AssetTests.Downloaded(6)) {
			Drama d = g.WaitFor<Drama>();
			Assert.Equal("epi_1_1", AppData.GetInstance().dramaScriptFilename);
			WaitText(g, d, "「ここが、はじまりの森……。」");
			StandIn.QueueTap("Drama.OnClickSkip");
			WaitText(g, d, "――魔物が現れた！");
			int areaLists = g.Server.Requests.Count(r => r.StartsWith("GET /api/users/") && r.EndsWith("/areas"));
			StandIn.QueueTap("Drama.OnClickClickable");
			Assert.True(g.RunUntil(() => AppMain.GetInstance().GetScene() == AppMain.Scene.BattleReady, 300), g.Log);
			g.Frames(60);
			Assert.Equal(7, PlayerPrefs.GetInt("prologueState", -1));
			Assert.Equal(areaLists + 1, g.Server.Requests.Count(r => r.StartsWith("GET /api/users/") && r.EndsWith("/areas")));
			Assert.False(AppData.GetInstance().dramaRecords.ContainsKey("epi_1_1"));
		}
	}

	[Fact]
	public void J11_SkipJumpsToTheSkipLabel()
	{
		using (Game g = AssetTests.Downloaded(2)) {
			Drama d = Prologue1(g);
			Assert.True(d.skipButton.activeSelf);
			StandIn.QueueTap("Drama.OnClickSkip");
			WaitText(g, d, "――こうして、" + User.name + "の旅が始まった。");
			Assert.False(d.skipButton.activeSelf);
			Assert.Equal(2, PlayerPrefs.GetInt("prologueState", -1));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void J12_BackLogListsWhatWasSaidAndCloses()
	{
		using (Game g = AssetTests.Downloaded(2)) {
			Drama d = Prologue1(g);
			StandIn.QueueTap("Drama.OnClickClickable");
			string second = "「はじめまして、" + User.name + "！　わたしは" + User.majoName + "。」";
			WaitText(g, d, second);
			g.Frames(2);

			StandIn.QueueTap("Drama.OnClickLog");
			g.Frames(1);
			Assert.True(d.backLogScrollView.gameObject.activeSelf);
			Assert.False(d.clickable.activeSelf);
			string[] log = d.backLogScrollView.GetComponentsInChildren<UILabel>().Where(l => l.gameObject.activeSelf).Select(Shown).ToArray();
			Assert.Equal(new[] { "……ここは、魔法の国の小さな町。", User.majoName, second }, log);

			StandIn.QueueTap("Drama.OnClickLog");
			g.Frames(1);
			Assert.False(d.backLogScrollView.gameObject.activeSelf);
			Assert.True(d.clickable.activeSelf);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void J13_AChoiceJumpsToItsLabel()
	{
		using (Game g = AssetTests.Downloaded(2)) {
			Drama d = Prologue1(g);
			StandIn.QueueTap("Drama.OnClickClickable");
			WaitText(g, d, "「はじめまして、" + User.name + "！　わたしは" + User.majoName + "。」");
			StandIn.QueueTap("Drama.OnClickClickable");
			UILabel later = null;
			Assert.True(g.RunUntil(() => (later = Object.FindObjectsOfType<UILabel>().FirstOrDefault(l => l.gameObject.activeInHierarchy && l.text == "あとで")) != null, 300), g.Log);
			// taps on the screen don't pass a choice
			StandIn.QueueTap("Drama.OnClickClickable");
			g.Frames(30);
			Assert.EndsWith("「いっしょに冒険に行こう？」", Shown(d));

			StandIn.QueueTap("Drama.OnClickSelectionItem", later.transform.parent.gameObject);
			WaitText(g, d, "「えー、そんなこと言わずに！」");
			Assert.Equal(User.miruName, d.charaNameLabel.text);
			Assert.False(later.gameObject.activeInHierarchy);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void J14_TheMovieWindowOpensOncePlaysTheMovieAndCancelStartsTheBattle()
	{
		using (Game g = AssetTests.Downloaded(2)) {
			Drama d = Prologue1(g);
			int opened = 0;
			d.movieConfirmWindow.onOpen = w => opened++;
			StandIn.QueueTap("Drama.OnClickSkip");
			WaitText(g, d, "――こうして、" + User.name + "の旅が始まった。");
			StandIn.QueueTap("Drama.OnClickClickable");
			Assert.True(g.RunUntil(() => d.movieConfirmWindow.isOpen, 60), g.Log);
			g.Frames(60);
			Assert.Equal(1, opened);

			StandIn.QueueTap("Drama.OnClickMovieConfirmButtonSubmit");
			g.Frames(1);
			Assert.Contains("movie: " + AssetLoadManager.Instance.getAssetLocalSchema("tutorial_01.mp4"), StandIn.LogLines);
			Assert.Equal("もう一度見ますか？", d.movieConfirmLabel.text);
			Assert.Empty(StandIn.Exceptions);

			StandIn.QueueTap("Drama.OnClickMovieConfirmButtonCancel");
			Assert.True(g.RunUntil(() => StandIn.LogLines.Contains("scene: Battle"), 120), g.Log);
			Assert.Equal(3, PlayerPrefs.GetInt("prologueState", -1));
		}
	}
}
