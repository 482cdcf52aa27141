/*
 * Boots the game and drives the name entry, the title screen and the back key, checking what the
 * screen, the server's recorded requests and PlayerPrefs hold afterwards. Registration takes three
 * names in turn through one input field, each submit replacing the label with the next prompt's
 * default, and only the third submit posts all three to /api/users. The Title helper boots a
 * prepared game and waits on the title before each title test taps or presses a key.
 */
using UnityEngine;
using Xunit;

/// Registration and naming, the title screen, quitting.
public class TitleTests
{
	/// <summary>
	/// The exact screen line of a disabled submit button; its absence means the button can be
	/// pressed.
	/// </summary>
	const string SubmitDisabled = "button Main/InputName/buttonSubmit: disabled";

	[Fact]
	public void NewPlayerRegistersANameAndReachesThePrologue()
	{
		using (Game g = BootTestsRoutes.WithCurrentAssets(1).Boot()) {
			g.WaitFor<InputName>();
			g.Frames(5);
			g.Do("text アリス");
			g.Do("tap InputName.OnClickSubmit");
			g.Frames(1);
			// After the first submit the field switches to the next name, with this default
			// already filled in.
			Assert.Contains("label Main/InputName/inputName/label: マジョリカ", g.Screen);
			Assert.Contains("あなたが想いを寄せる太陽の様な女の子の名前は？", g.Screen);
			g.Do("text マジョ");
			g.Do("tap InputName.OnClickSubmit");
			g.Frames(1);
			Assert.Contains("label Main/InputName/inputName/label: ミルドナ", g.Screen);
			// Submitted without typing, so the default shown above is what the server receives as
			// miru_name.
			g.Do("tap InputName.OnClickSubmit");
			g.WaitFor<Drama>();
			var body = g.Server.LastBody("/api/users");
			Assert.Equal("アリス", body["name"]);
			Assert.Equal("マジョ", body["majo_name"]);
			Assert.Equal("ミルドナ", body["miru_name"]);
			AppData app = AppData.GetInstance();
			Assert.Equal("アリス", app.userData.name);
			Assert.Equal(app.userData.identityKey, PlayerPrefs.GetString("identityKey", ""));
			// The key is generated, so only its length is checked.
			Assert.Equal(32, PlayerPrefs.GetString("migrationKey", "").Length);
			Assert.Equal(2, PlayerPrefs.GetInt("prologueState", -1));
			Assert.Equal("prologue_1", app.dramaScriptFilename);
			// The identity key saved above is the user segment of the request path.
			Assert.True(g.RunUntil(() => g.Requested("GET /api/users/" + app.userData.identityKey + "/mypages"), 300));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void EmptyOrSymbolNameIsRefused()
	{
		using (Game g = BootTestsRoutes.WithCurrentAssets(1).Boot()) {
			g.WaitFor<InputName>();
			g.Frames(1);
			Assert.Contains(SubmitDisabled, g.Screen);	// the field starts empty
			g.Do("text ☀\uE63E\uD83D\uDE00");	// a symbol, a carrier emoji, an emoji outside the BMP: none is typed
			g.Frames(1);
			Assert.Contains(SubmitDisabled, g.Screen);
			g.Do("text あ☀");
			g.Frames(1);
			// The trailing newline shows the label ends after あ, so the ☀ was dropped rather than
			// typed.
			Assert.Contains("label Main/InputName/inputName/label: あ\n", g.Screen);
			Assert.DoesNotContain(SubmitDisabled, g.Screen);
			// A text command with nothing after it empties the field.
			g.Do("text");
			g.Frames(1);
			Assert.Contains(SubmitDisabled, g.Screen);
			Assert.False(g.Requested("POST /api/users"));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	/// <summary>
	/// Returns the same game so it can be built inline in a using statement, after 30 frames on the
	/// title.
	/// </summary>
	static Game Title(Game g)
	{
		g.Boot().WaitFor<TitleMain>();
		g.Frames(30);
		return g;
	}

	[Fact]
	public void TitleTapDownloadsTheNewerAssetsThenOpensTheWorldMap()
	{
		using (Game g = Title(BootTestsQueue.Title99())) {
			Assert.Contains("publicVersion: Version ", g.Screen);
			g.Do("tap TitleMain.OnClick");
			AssetTests.DownloadAll(g);
			g.Do("tap AssetDownload.ChangeSceneWorldMap");
			g.WaitFor<WorldMap>();
			Assert.True(g.Requested("GET /api/masters") && g.Requested("GET /api/users/user-1/areas"));
			Assert.True(g.RunUntil(() => g.Screen.Contains("userNameLabel: プレイヤー"), 120), g.Screen);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void TitleTapDuringTheTutorialOpensAreaOnesQuests()
	{
		using (Game g = Title(BootTestsRoutes.WithCurrentAssets(9))) {
			g.Do("tap TitleMain.OnClick");
			Assert.True(g.RunUntil(() => StandIn.LogLines.Contains("AppMain scene: QuestSelect"), 300), g.Log);
			g.Frames(30);
			Assert.Equal(1, AppData.GetInstance().backupData.currentAreaId);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void BackKeyOnTheTitleQuits()
	{
		using (Game g = Title(BootTestsQueue.Title99())) {
			g.Do("key Escape");
			Assert.True(g.RunUntil(() => StandIn.QuitRequested, 300), g.Log);
			Assert.Empty(StandIn.Exceptions);
		}
	}
}
