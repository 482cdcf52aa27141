using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// Stamina, its refills, the shop, presents, items, friends — from the world map of a player past the tutorial.
public class ShopTests
{
	static RecoveryWindow OpenRecovery(Game g)
	{
		g.Do("tap WorldMap.OnClickRecovery");
		g.Frames(3);
		return Game.Find<WorldMap>().GetComponentInChildren<RecoveryWindow>();
	}

	/// The notices closed, as a player closes them before using the map.
	static Game CloseNotices(Game g)
	{
		g.Do("tap WebViewWindow.OnClickOK");
		g.Frames(5);
		return g;
	}

	static UILabel Label(Component c, string path) { return WorldMapTestsPath.Child(c, path).GetComponent<UILabel>(); }

	static void Idle(Game g) { g.Frames(1); Assert.True(g.RunUntil(() => !WebAPIProcess.GetInstance().IsBusy() && !AppMain.GetInstance().isSceneChanging), g.Log); g.Frames(2); }

	[Fact]
	public void RecoveryWindowCountsDownToFullStamina()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			// the server's player: 20/30, so 10 points × 120 s = 20 minutes to go
			RecoveryWindow w = OpenRecovery(g);
			Assert.Equal("20/30", Label(w, "staminaLabel").text);
			Assert.Matches("^スタミナ全快まであと\n(19分5[0-9]|20分0)秒$", Label(w, "staminaMessage").text);
			Assert.True(w.mainWindow.isOpen);
			g.Do("key Escape");	// back closes the window (OnClickClose)
			g.Frames(30);
			Assert.False(w.mainWindow.isOpen);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void LowStaminaIsRefilledByWatchingAnAdWithASparkleBurst()
	{
		using (Game g = WorldMapTestsPath.ToMapWithPlayer("\"stamina\":20,", "\"stamina\":5,")) {
			RecoveryWindow w = OpenRecovery(CloseNotices(g));	// at most 20 %: the ad offer
			Assert.Contains("CMを見て回復する？", g.Screen);
			Assert.Equal("スタミナが足りません", Label(w, "Window/Caption/Text").text);
			g.Do("tap RecoveryWindow.OnClickPlayButton");
			Assert.True(g.RunUntil(() => Label(w, "staminaLabel").text == "30/30", 120), g.Log);
			Assert.Contains("ad: AdColony video finished ADCOLONY_ZONE_ID", StandIn.LogLines);
			Assert.Equal("スタミナが回復しました", Label(w, "Window/Caption/Text").text);
			Assert.Equal(1f, Time.timeScale);
			// the sparkles (KiraRoot): 11 of them, 0.1 s apart, each somewhere in one quadrant of the burst
			kira_root kira = w.GetComponentInChildren<kira_root>();
			Func<t_kira1_random[]> sparks = () => kira.GetComponentsInChildren<t_kira1_random>().Where(s => s.transform.parent == kira.transform && s.name.EndsWith("(Clone)")).ToArray();
			g.Frames(40);
			Assert.Equal(11, sparks().Length);
			Assert.All(sparks(), s => Assert.True(s.transform.localPosition.x >= 0 && s.transform.localPosition.x < 150 && s.transform.localPosition.y >= 0 && s.transform.localPosition.y < 150));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void StaminaIsRefilledWithAPotionFromTheLoginBonus()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			AppData app = AppData.GetInstance();
			WorldMapTestsPath.ClaimLoginBonus(CloseNotices(g));
			g.Do("tap AutoUniteWindow.OnClickNext");
			Idle(g);
			Assert.Equal(3, app.userItems[1].amount);	// the potions the bonus's reply lists
			RecoveryWindow w = OpenRecovery(g);
			g.Do("tap RecoveryWindow.OnClickItem");
			g.Frames(3);
			Assert.Equal(2, app.userItems[1].amount);
			Assert.Equal(30, app.userData.stamina);
			Assert.True(w.confirmationWindow.isOpen);
			Assert.False(w.moveShopWindow.isOpen);
			g.Do("tap RecoveryWindow.OnClickConfirmation");
			g.Frames(3);
			Assert.False(w.mainWindow.isOpen);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void ShopIsOfferedWithoutPotionsAndAsksTheAgeOnce()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			RecoveryWindow w = OpenRecovery(CloseNotices(g));
			g.Do("tap RecoveryWindow.OnClickItem");	// no potion held: the shop is offered
			g.Frames(3);
			Assert.True(w.moveShopWindow.isOpen);
			Assert.Equal(20, AppData.GetInstance().userData.stamina);
			g.Do("tap RecoveryWindow.OnClickShowShopWindow");
			g.Frames(3);
			ShopWindow shop = w.GetComponentInChildren<ShopWindow>();
			Assert.True(shop.ageVerificationWindow.isOpen);
			Assert.False(shop.mainWindow.isOpen);
			g.Do("tap ShopWindow.OnClickYes");
			g.Frames(3);
			Assert.True(AppData.GetInstance().backupData.ageVerification);
			Assert.True(shop.mainWindow.isOpen);
			string s = g.Screen;
			Assert.Contains("Number: ×55", s);
			Assert.Contains("Button/Cost: ￥600", s);
			Assert.Equal("30", shop.jewelLabel.text);
			// a row adds its jewels on the spot; nothing goes to the server
			g.Do("tap ShopWindow.OnClickItem scrollView/baseItem");
			g.Frames(2);
			Assert.Equal("40", shop.jewelLabel.text);
			Assert.DoesNotContain(g.Server.Requests, r => r.Contains("purchase"));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	/// The box's gold present is replaced by a second medal present (the hound, which the player owns).
	[Fact]
	public void PresentIsReceivedOnceAndShowsItsExpiry()
	{
		using (Game g = WorldMapTestsPath.ToMapWithPlayer("\"type\":3,\"amount\":1000,\"medal_id\":0,", "\"type\":1,\"amount\":1,\"medal_id\":1,")) {
			AppData app = AppData.GetInstance();
			CloseNotices(g).Do("tap MyMenu.OnClickPresent");
			PresentWindow w = g.WaitFor<PresentWindow>();
			Idle(g);
			Assert.Equal(3, app.userPresents.Count);
			Assert.Equal("スタミナ回復薬 ×1", Label(w, "scrollView/1/Subject").text);
			// 30 days from the present's date (2099/04/01 in the server's data), days still left
			Assert.Equal("受け取り期限のこり" + (30 - (DateTime.Now - new DateTime(2099, 4, 1, 12, 0, 0)).Days) + "日", Label(w, "scrollView/1/Expire").text);
			g.Do("tap PresentWindow.OnClickScrollItem scrollView/1");
			Idle(g);
			Assert.True(g.Server.LastBody("/api/users/user-1/present_boxes").ContainsKey("present_box_ids"));
			Assert.Equal(1, app.userItems[1].amount);
			Assert.Contains("スタミナ回復薬 ×1を受け取りました", g.Screen);
			g.Do("tap PresentWindow.OnClickMessageOK");
			g.Do("tap PresentWindow.OnClickOK");
			g.Frames(20);
			// opened again: the box fetched anew no longer holds it
			g.Do("tap MyMenu.OnClickPresent");
			Idle(g);
			Assert.Equal(2, app.userPresents.Count);
			Assert.Null(WorldMapTestsPath.Child(w, "scrollView/1"));
			// the rest claimed at once: the emptied box says so
			g.Do("tap PresentWindow.OnClickAllCollect");
			Idle(g);
			Assert.True(w.noneText.gameObject.activeSelf);
			// both medals' unites shown one after the other, then the window closes
			g.Do("tap PresentWindow.OnClickMessageOK");
			AutoUniteWindow unite = g.WaitFor<AutoUniteWindow>();
			g.Do("tap AutoUniteWindow.OnClickNext");
			g.Frames(5);
			Assert.True(unite.gameObject.activeSelf);
			g.Do("tap AutoUniteWindow.OnClickNext");
			g.Frames(5);
			Assert.False(unite.gameObject.activeSelf);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void ItemsAreListedSoldAndUsed()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			AppData app = AppData.GetInstance();
			CloseNotices(g).Do("tap MyMenu.OnClickItem");
			ItemListMain list = g.WaitFor<ItemListMain>();
			Idle(g);
			Assert.Equal("5000", list.userPointLabel.text);
			Transform crystal = WorldMapTestsPath.Child(list, "scrollView/2");
			Assert.True(crystal.gameObject.activeSelf);	// a material, under the first tab
			Assert.Equal("×5", Label(crystal, "Count").text);
			g.Do("tap ItemListMain.OnClickSelectItem scrollView/2");
			g.Do("tap ItemListMain.OnClickShowDisposalWindow");
			for (int i = 0; i < 8; i++) g.Do("tap CommonButton.OnClick@addButon");	// the count stops at the 5 owned
			g.Frames(12);	// one tap a frame
			Assert.Equal("5", list.disposalCountLabel.text);
			Assert.Equal("売却額：100", list.getGoldlabel.text);
			g.Do("tap ItemListMain.OnClickDisposalOk");
			Assert.True(g.RunUntil(() => g.Requested("POST /api/users/user-1/items/sell") && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
			g.Frames(2);
			Assert.Equal("5", g.Server.LastBody("/api/users/user-1/items/sell")["amount"].ToString());
			Assert.Equal(0, app.userItems[2].amount);
			Assert.True(crystal == null);	// the sold-out tile is gone
			Assert.Equal("5100", list.userPointLabel.text);	// 5 × disposal price 20
			// the potion (a recovery item, under the other tab) is used
			g.Do("tap ItemListMain.OnClickDetailOk");
			g.Do("tap ItemListMain.OnClickTabOther TabOther,TabOther/Label");
			g.Frames(2);
			g.Do("tap ItemListMain.OnClickSelectItem scrollView/1");
			g.Do("tap ItemListMain.OnClickShowUseWindow");
			g.Do("tap ItemListMain.OnClickUseOk");
			Assert.True(g.RunUntil(() => g.Requested("POST /api/users/user-1/items/use") && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
			g.Frames(2);
			Assert.Equal("1", g.Server.LastBody("/api/users/user-1/items/use")["item_id"].ToString());
			Assert.Equal(2, app.userItems[1].amount);
			Assert.Equal("×2", Label(WorldMapTestsPath.Child(list, "scrollView/1"), "Count").text);	// the tile counts it down too
			Assert.Equal(30, app.userData.stamina);	// 20/30 refilled, as the potion's master says
			Assert.Empty(StandIn.Exceptions);
		}
	}

	/// No request of src fetches friends: the list stays empty, its tabs switch the layout.
	[Fact]
	public void FriendListShowsItsPointsAndTabs()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			CloseNotices(g).Do("tap MyMenu.OnClickFriend");
			FriendList list = g.WaitFor<FriendList>();
			Assert.True(g.RunUntil(() => WorldMapTestsPath.SceneIs(AppMain.Scene.FriendList)), g.Log);
			Assert.Equal("50", list.friendPointLabel.text);
			Assert.Equal("0/50", list.friendNumberLabel.text);
			Assert.False(list.search.activeSelf);
			g.Do("tap FriendList.OnPressTab Tab2");
			g.Frames(2);
			Assert.True(list.search.activeSelf);
			Assert.Equal("tab_active", list.tabSprites[2].back.spriteName);
			Assert.Equal("tab", list.tabSprites[0].back.spriteName);
			g.Do("key Escape");
			Assert.True(g.RunUntil(() => WorldMapTestsPath.SceneIs(AppMain.Scene.WorldMap)), g.Log);
			Assert.Empty(StandIn.Exceptions);
		}
	}
}
