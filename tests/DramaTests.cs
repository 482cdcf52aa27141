using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AssetLoader;
using UnityEngine;
using Xunit;

/// The story scenes: scripts from the asset server's bundles, played by Drama as the start reaches them.
public class DramaTests
{
	/// The message as the player reads it: no colour tags, no forced line breaks.
	static string Shown(UILabel label) { return Regex.Replace(label.text, @"\[[0-9A-Fa-f]{6}\]|\n", ""); }
	/// <summary>
	/// Reads the drama's message label through the overload above; for example "[FF0000]小さな\n町"
	/// becomes "小さな町".
	/// </summary>
	static string Shown(Drama d) { return Shown(d.messageTextLabel); }

	/// <summary>
	/// A property, not a field: it asks AppData each time, so it sees the instance of the current
	/// run and not one kept from an earlier test.
	/// </summary>
	static UserData User { get { return AppData.GetInstance().userData; } }

	/// Runs until the message window shows exactly this text (typing done).
	static void WaitText(Game g, Drama d, string text)
	{
		// Allows up to 300 frames; on failure the message shows the partial text and the last log
		// lines.
		Assert.True(g.RunUntil(() => Shown(d) == text, 300), "shown: " + Shown(d) + "\n" + g.Log);
		g.Frames(1);
	}

	/// The registered player's later launch in state 2: prologue_1, up to its first line.
	static Drama Prologue1(Game g)
	{
		// Boot loads the scene "Main", so a caller that had already booted the game would load it
		// a second time.
		g.Boot();
		Drama d = g.WaitFor<Drama>();
		Assert.Equal("prologue_1", AppData.GetInstance().dramaScriptFilename);
		WaitText(g, d, "……ここは、魔法の国の小さな町。");
		return d;
	}

	[Fact]
	public void Prologue1TypesEachMessageWithTheNamesPutIn()
	{
		using (Game g = BootTestsRoutes.WithCurrentAssets(2).Boot()) {
			Drama d = g.WaitFor<Drama>();
			string first = "……ここは、魔法の国の小さな町。";
			// This check runs while the line is still typing: the label must hold a non-empty
			// proper prefix of the first line, and the tap below must then complete the whole line
			// within one frame.
			Assert.True(g.RunUntil(() => Shown(d).Length > 0, 300), g.Log);
			Assert.True(Shown(d).Length < first.Length && first.StartsWith(Shown(d)), "typing: " + Shown(d));
			g.Do("tap Drama.OnClickClickable");
			g.Frames(1);
			Assert.Equal(first, Shown(d));

			g.Do("tap Drama.OnClickClickable");
			// The second line fills in the player's name and the witch's name from UserData, and
			// the speaker label shows the witch's name.
			WaitText(g, d, "「はじめまして、" + User.name + "！　わたしは" + User.majoName + "。」");
			Assert.Equal(User.majoName, d.charaNameLabel.text);
			Assert.Contains("label Main/Drama/charaNameLabel: " + User.majoName, g.Screen);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void QuestDramaEndsInItsNextSceneAndIsMarkedRead()
	{
		using (Game g = BootTestsRoutes.WithCurrentAssets(99).Boot()) {
			// the title, the map (its notices closed), area 1, then quest 1, which opens with a drama
			g.WaitFor<TitleMain>();
			g.Frames(30);
			g.Do("tap TitleMain.OnClick");
			g.WaitFor<WorldMap>();
			Assert.True(g.RunUntil(() => StandIn.LogLines.Contains("webview: shown"), 300), g.Log);
			g.Do("tap WebViewWindow.OnClickOK");
			g.Frames(30);
			g.Do("tap WorldMap.OnClickArea objAreas/1");
			g.WaitFor<QuestSelect>();
			g.Frames(30);
			g.Do("tap QuestSelect.OnClickQuest scrollView/1");
			Drama d = g.WaitFor<Drama>();
			Assert.Equal("quest_101_start", AppData.GetInstance().dramaScriptFilename);
			WaitText(g, d, "「" + User.name + "、ここからが本番よ。」");
			// Skip jumps to the script's skip label; the tap on its last line ends the drama and
			// leads to BattleReady.
			g.Do("tap Drama.OnClickSkip");
			WaitText(g, d, "――" + User.name + "たちは先へ進んだ。");
			g.Do("tap Drama.OnClickClickable");
			Assert.True(g.RunUntil(() => AppMain.GetInstance().GetScene() == AppMain.Scene.BattleReady, 300), g.Log);
			g.Frames(30);
			// The quest drama is recorded as read once, while the prologue state stays at 99.
			Assert.Equal(1, AppData.GetInstance().dramaRecords["quest_101_start"].readCount);
			Assert.Equal(99, PlayerPrefs.GetInt("prologueState", -1));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void Episode1EndRoutesOnceToBattlePreparation()
	{
		using (Game g = BootTestsRoutes.WithCurrentAssets(6).Boot()) {
			Drama d = g.WaitFor<Drama>();
			Assert.Equal("epi_1_1", AppData.GetInstance().dramaScriptFilename);
			WaitText(g, d, "「ここが、はじまりの森……。」");
			g.Do("tap Drama.OnClickSkip");
			WaitText(g, d, "――魔物が現れた！");
			// Counts the area-list requests before the last tap, so the test can check that ending
			// epi_1_1 sends exactly one more.
			int areaLists = g.Server.Requests.Count(r => r.StartsWith("GET /api/users/") && r.EndsWith("/areas"));
			g.Do("tap Drama.OnClickClickable");
			Assert.True(g.RunUntil(() => AppMain.GetInstance().GetScene() == AppMain.Scene.BattleReady, 300), g.Log);
			g.Frames(60);
			// Ending epi_1_1 moves the state from 6 to 7, and unlike the quest drama it leaves no
			// read record.
			Assert.Equal(7, PlayerPrefs.GetInt("prologueState", -1));
			Assert.Equal(areaLists + 1, g.Server.Requests.Count(r => r.StartsWith("GET /api/users/") && r.EndsWith("/areas")));
			Assert.False(AppData.GetInstance().dramaRecords.ContainsKey("epi_1_1"));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void SkipJumpsToTheSkipLabel()
	{
		using (Game g = BootTestsRoutes.WithCurrentAssets(2)) {
			Drama d = Prologue1(g);
			Assert.True(d.skipButton.activeSelf);
			g.Do("tap Drama.OnClickSkip");
			WaitText(g, d, "――こうして、" + User.name + "の旅が始まった。");
			// Skipping hides the skip button but only reaches the last line, so the state stays at
			// 2 until the drama ends.
			Assert.False(d.skipButton.activeSelf);
			Assert.Equal(2, PlayerPrefs.GetInt("prologueState", -1));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void BackLogListsWhatWasSaidAndCloses()
	{
		using (Game g = BootTestsRoutes.WithCurrentAssets(2)) {
			Drama d = Prologue1(g);
			g.Do("tap Drama.OnClickClickable");
			string second = "「はじめまして、" + User.name + "！　わたしは" + User.majoName + "。」";
			WaitText(g, d, second);
			g.Frames(2);

			g.Do("tap Drama.OnClickLog");
			g.Frames(1);
			Assert.True(d.backLogScrollView.gameObject.activeSelf);
			// While the back log is open, the clickable area is inactive.
			Assert.False(d.clickable.activeSelf);
			// Only active labels count, in order: the first line (which has no speaker), then the
			// witch's name and her line, three entries in all.
			string[] log = d.backLogScrollView.GetComponentsInChildren<UILabel>().Where(l => l.gameObject.activeSelf).Select(Shown).ToArray();
			Assert.Equal(new[] { "……ここは、魔法の国の小さな町。", User.majoName, second }, log);

			g.Do("tap Drama.OnClickLog");
			g.Frames(1);
			Assert.False(d.backLogScrollView.gameObject.activeSelf);
			Assert.True(d.clickable.activeSelf);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void AChoiceJumpsToItsLabel()
	{
		using (Game g = BootTestsRoutes.WithCurrentAssets(2)) {
			Drama d = Prologue1(g);
			g.Do("tap Drama.OnClickClickable");
			WaitText(g, d, "「はじめまして、" + User.name + "！　わたしは" + User.majoName + "。」");
			g.Do("tap Drama.OnClickClickable");
			// The third tap brings up the choice panel, whose item 1 reads "あとで".
			Assert.True(g.RunUntil(() => g.Screen.Contains("label Main/Drama/uiPanel/1/Label: あとで"), 300), g.Log);
			// taps on the screen don't pass a choice
			g.Do("tap Drama.OnClickClickable");
			g.Frames(30);
			// The message still ends with the question, so the tap did not advance the story past
			// the choice.
			Assert.EndsWith("「いっしょに冒険に行こう？」", Shown(d));

			// Choosing item 1 jumps to its label; the next line is spoken by miruName, and the
			// choice buttons are gone.
			g.Do("tap Drama.OnClickSelectionItem uiPanel/1");
			WaitText(g, d, "「えー、そんなこと言わずに！」");
			Assert.Equal(User.miruName, d.charaNameLabel.text);
			Assert.DoesNotContain("あとで", g.Screen);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void TheMovieWindowPlaysTheDownloadedMovieAndCancelStartsTheBattle()
	{
		using (Game g = BootTestsRoutes.WithCurrentAssets(2)) {
			Drama d = Prologue1(g);
			g.Do("tap Drama.OnClickSkip");
			WaitText(g, d, "――こうして、" + User.name + "の旅が始まった。");
			g.Do("tap Drama.OnClickClickable");
			Assert.True(g.RunUntil(() => g.Screen.Contains("window: movieConfirmWindow"), 60), g.Log);

			g.Do("tap Drama.OnClickMovieConfirmButtonSubmit");
			g.Frames(1);
			// The movie played is the asset manager's local URI for tutorial_01.mp4, and that file
			// exists because it came with the assets copied in by WithCurrentAssets.
			string movie = StandIn.LogLines.Last(l => l.StartsWith("movie: "));
			Assert.Equal("movie: " + AssetLoadManager.Instance.getAssetLocalSchema("tutorial_01.mp4"), movie);
			Assert.True(File.Exists(new Uri(movie.Substring("movie: ".Length)).LocalPath), movie);
			Assert.Equal("もう一度見ますか？", d.movieConfirmLabel.text);

			// Cancel leaves the drama for the Battle scene, and the state goes from 2 to 3.
			g.Do("tap Drama.OnClickMovieConfirmButtonCancel");
			Assert.True(g.RunUntil(() => StandIn.LogLines.Contains("scene: Battle"), 120), g.Log);
			g.Frames(30);
			Assert.Equal(3, PlayerPrefs.GetInt("prologueState", -1));
			Assert.Empty(StandIn.Exceptions);
		}
	}
}
