using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// J5–J7, J9: registration and naming, data transfer or new game, the title screen, quitting.
public class TitleTests
{
	static T Field<T>(object o, string name)
	{
		return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
	}

	/// Types into the name field as the player would: the field's value, then its inspector-wired change handler.
	static void Enter(Game g, string text)
	{
		Game.Find<UIInput>().value = text;
		StandIn.QueueTap("InputName.OnInputChange");
		g.Frames(1);
	}

	[Fact]
	public void NewPlayerRegistersANameAndReachesThePrologue()
	{
		using (Game g = BootTestsRoutes.WithCurrentAssets(1)) {
			PlayerPrefs.DeleteKey("identityKey");
			g.Boot();
			g.WaitFor<InputName>();
			g.Frames(5);
			Enter(g, "アリス");
			StandIn.QueueTap("InputName.OnClickSubmit");
			g.Frames(1);
			Assert.Equal("マジョリカ", Game.Find<UIInput>().value);
			Assert.Contains("あなたが想いを寄せる太陽の様な女の子の名前は？", g.Screen);
			Enter(g, "マジョ");
			StandIn.QueueTap("InputName.OnClickSubmit");
			g.Frames(1);
			StandIn.QueueTap("InputName.OnClickSubmit");
			g.WaitFor<Drama>();
			var body = g.Server.LastBody("/api/users");
			Assert.Equal("アリス", body["name"]);
			Assert.Equal("マジョ", body["majo_name"]);
			Assert.Equal("ミルドナ", body["miru_name"]);
			AppData app = AppData.GetInstance();
			Assert.Equal("アリス", app.userData.name);
			Assert.Equal(app.userData.identityKey, PlayerPrefs.GetString("identityKey", ""));
			Assert.Equal(32, PlayerPrefs.GetString("migrationKey", "").Length);
			Assert.Equal(2, PlayerPrefs.GetInt("prologueState", -1));
			Assert.Equal("prologue_1", app.dramaScriptFilename);
			Assert.True(g.RunUntil(() => g.Requested("GET /api/users/" + app.userData.identityKey + "/mypages"), 300));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void EmptyOrSymbolNameIsRefused()
	{
		using (Game g = BootTestsRoutes.WithCurrentAssets(1).Boot()) {
			InputName screen = g.WaitFor<InputName>();
			CommonButton submit = Field<CommonButton>(screen, "buttonSubmit");
			Assert.True(submit.isDisable);	// the field starts empty
			Enter(g, "A");
			Assert.False(submit.isDisable);
			Enter(g, "");
			Assert.True(submit.isDisable);
			Assert.Equal(CommonButton.Behavior.Disable, submit.behavior);
			Assert.Equal('\0', screen.OnValidate("", 0, '\u2600'));	// a symbol (emoji range)
			Assert.Equal('\0', screen.OnValidate("", 0, '\uD83D'));	// half of a non-BMP emoji
			Assert.Equal('\0', screen.OnValidate("", 0, '\uE63E'));	// a carrier emoji
			Assert.Equal('あ', screen.OnValidate("", 0, 'あ'));
			Assert.False(g.Requested("POST /api/users"));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void DataTransferOrNewGameOpensNameEntry()
	{
		using (Game g = BootTestsRoutes.WithCurrentAssets(1).Boot()) {
			g.WaitFor<InputName>();
			// Nothing in src opens it (it is not an AppMain.Scene): its screen is put up as its prefab would be.
			UnityEngine.Object.Instantiate(StandIn.MakePlaceholderPrefab("DataTransfer"));
			DataTransfer screen = g.WaitFor<DataTransfer>(5);
			g.Frames(1);
			Assert.True(Field<CommonWindow>(screen, "dataTransferWindow").isOpen);
			StandIn.QueueTap("DataTransfer.OnClickNew");
			Assert.True(g.RunUntil(() => StandIn.LogLines.Count(l => l == "AppMain scene: InputName") == 2, 300), g.Log);
			Assert.NotNull(g.WaitFor<InputName>());
			Assert.Empty(StandIn.Exceptions);
		}
	}

	static Game Title(int state)
	{
		Game g = BootTestsRoutes.WithCurrentAssets(state).Boot();
		g.WaitFor<TitleMain>();
		g.Frames(30);
		return g;
	}

	[Fact]
	public void TitleTapStartsTheGameOnTheWorldMap()
	{
		using (Game g = Title(99)) {
			Assert.Contains("Version ", g.Screen);
			StandIn.QueueTap("TitleMain.OnClick");
			g.WaitFor<WorldMap>();
			Assert.True(g.Requested("GET /api/masters") && g.Requested("GET /api/users/user-1/areas"));
			Assert.True(AppData.GetInstance().isMasterLoaded);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void TitleTapDuringTheTutorialOpensAreaOnesQuests()
	{
		using (Game g = Title(9)) {
			StandIn.QueueTap("TitleMain.OnClick");
			Assert.True(g.RunUntil(() => StandIn.LogLines.Contains("AppMain scene: QuestSelect"), 300), g.Log);
			Assert.Equal(1, AppData.GetInstance().backupData.currentAreaId);
			Assert.DoesNotContain(StandIn.Exceptions, e => !e.StackTrace.Contains("QuestSelect."));	// QuestSelect's own start is not this job's
		}
	}

	[Fact]
	public void TitleTapWithAPendingDownloadDownloadsFirst()
	{
		using (Game g = Title(99)) {
			PlayerPrefs.SetInt("assetDownloadRemainCount", 3);
			StandIn.QueueTap("TitleMain.OnClick");
			g.WaitFor<AssetDownload>();
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void BackKeyOnTheTitleQuits()
	{
		using (Game g = Title(99)) {
			StandIn.QueueKey(KeyCode.Escape);
			Assert.True(g.RunUntil(() => StandIn.QuitRequested, 300), g.Log);
			Assert.Empty(StandIn.Exceptions);
		}
	}
}
