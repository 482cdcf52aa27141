using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// J23–J31: stamina, its refills, the shop, presents, items, friends — from the world map of a player past the tutorial.
public class ShopTests
{
	static RecoveryWindow OpenRecovery(Game g, int stamina)
	{
		AppData.GetInstance().userData.stamina = stamina;
		StandIn.QueueTap("WorldMap.OnClickRecovery");
		g.Frames(3);
		return Game.Find<WorldMap>().GetComponentInChildren<RecoveryWindow>();
	}

	/// The player's items, fetched as the game's item screens do (WebAPI.UserItem.Get).
	static void LoadItems(Game g)
	{
		WebAPIProcess.GetInstance().Begin(new WebAPI.UserItem.Get());
		Assert.True(g.RunUntil(() => AppData.GetInstance().userItems.Count == 3 && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
	}

	static UILabel Label(Component c, string path) { return WorldMapTestsPath.Child(c, path).GetComponent<UILabel>(); }

	/// A screen that no code of src opens (the menu that would is missing): its prefab, under the map.
	static T Open<T>(Game g) where T : Component
	{
		UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/" + typeof(T).Name), Game.Find<WorldMap>().transform);
		return g.WaitFor<T>();
	}

	[Fact]
	public void RecoveryWindowCountsDownToFullStamina()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			// the server's player: 20/30, so 10 points × STAMINA_ONE_RECOVER_TIME (120 s) = 20 minutes to go
			RecoveryWindow w = OpenRecovery(g, 20);
			Assert.Equal("20/30", Label(w, "staminaLabel").text);
			Assert.Matches("^スタミナ全快まであと\n(19分5[0-9]|20分0)秒$", Label(w, "staminaMessage").text);
			Assert.Contains("window: mainWindow", g.Screen);
			StandIn.QueueKey(KeyCode.Escape);	// back closes the window (OnClickClose)
			g.Frames(30);
			Assert.False(w.mainWindow.isOpen);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void RecoveryTimeRuleCountsOnePointPerTwoMinutes()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			UserData u = AppData.GetInstance().userData;
			u.staminaRecoverTime = DateTime.UtcNow.AddSeconds(ConstData.STAMINA_ONE_RECOVER_TIME * 3 + 30).ToString("yyyyMMddHHmmss");
			RecoveryWindow w = OpenRecovery(g, 25);
			Assert.Equal("26/30", Label(w, "staminaLabel").text);	// 3.25 points still to come
			Assert.StartsWith("スタミナ全快まであと\n6分", Label(w, "staminaMessage").text);
			u.staminaRecoverTime = DateTime.UtcNow.AddSeconds(-5).ToString("yyyyMMddHHmmss");
			w.mainWindow.Hide();
			w = OpenRecovery(g, 25);
			Assert.Equal("30/30", Label(w, "staminaLabel").text);
			Assert.Equal("スタミナ全快しました。", Label(w, "staminaMessage").text);
		}
	}

	[Fact]
	public void LowStaminaIsRefilledByWatchingAnAd()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			RecoveryWindow w = OpenRecovery(g, 5);	// at most 20 %: the ad offer
			Assert.Contains("CMを見て回復する？", g.Screen);
			Assert.Equal("スタミナが足りません", Label(w, "Window/Caption/Text").text);
			StandIn.QueueTap("RecoveryWindow.OnClickPlayButton");
			Assert.True(g.RunUntil(() => Label(w, "staminaLabel").text == "30/30", 120), g.Log);
			Assert.Contains("ad: AdColony video finished ADCOLONY_ZONE_ID", StandIn.LogLines);
			Assert.Equal("スタミナが回復しました", Label(w, "Window/Caption/Text").text);
			Assert.NotNull(w.GetComponentInChildren<kira_root>());
			Assert.Equal(1f, Time.timeScale);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void StaminaIsRefilledWithAnItemOrSentToTheShopWithout()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			AppData app = AppData.GetInstance();
			LoadItems(g);
			Assert.Equal(3, app.userItems[1].amount);
			RecoveryWindow w = OpenRecovery(g, 10);
			StandIn.QueueTap("RecoveryWindow.OnClickItem");
			g.Frames(3);
			Assert.Equal(2, app.userItems[1].amount);
			Assert.Equal(30, app.userData.stamina);
			Assert.True(w.confirmationWindow.isOpen);
			Assert.False(w.moveShopWindow.isOpen);
			// no potion left: the code offers the shop instead
			StandIn.QueueTap("RecoveryWindow.OnClickConfirmation");
			app.userItems[1].amount = 0;
			app.userData.stamina = 10;
			w.mainWindow.Hide();
			w = OpenRecovery(g, 10);
			StandIn.QueueTap("RecoveryWindow.OnClickItem");
			g.Frames(3);
			Assert.True(w.moveShopWindow.isOpen);
			Assert.Equal(10, app.userData.stamina);
			// with jewels instead: one of the 30 paid points
			StandIn.QueueTap("RecoveryWindow.OnClickJewel");
			g.Frames(3);
			Assert.Equal(29, app.userData.paidPoint);
			Assert.Equal(30, app.userData.stamina);
		}
	}

	[Fact]
	public void ShopAsksTheAgeOnceThenListsJewels()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			RecoveryWindow w = OpenRecovery(g, 10);
			StandIn.QueueTap("RecoveryWindow.OnClickShowShopWindow");
			g.Frames(3);
			ShopWindow shop = w.GetComponentInChildren<ShopWindow>();
			Assert.True(shop.ageVerificationWindow.isOpen);
			Assert.False(shop.mainWindow.isOpen);
			StandIn.QueueTap("ShopWindow.OnClickYes");
			g.Frames(3);
			Assert.True(AppData.GetInstance().backupData.ageVerification);
			Assert.True(shop.mainWindow.isOpen);
			string s = g.Screen;
			Assert.Contains("Number: ×55", s);
			Assert.Contains("Button/Cost: ￥600", s);
			Assert.Equal("30", shop.jewelLabel.text);
			Assert.DoesNotContain(g.Server.Requests, r => r.Contains("purchase"));
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void PresentIsReceivedOnceAndShowsItsExpiry()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			AppData app = AppData.GetInstance();
			LoadItems(g);
			WebAPIProcess.GetInstance().Begin(new WebAPI.Users.PresentBoxes.Get());
			Assert.True(g.RunUntil(() => app.userPresents.Count == 3), g.Log);
			app.userPresents[0].dateTime = DateTime.Now.AddDays(-12);
			PresentWindow w = Open<PresentWindow>(g);
			w.Show(null, Vector3.zero);
			g.Frames(5);
			Assert.Equal("スタミナ回復薬 ×1", Label(w, "scrollView/1/Subject").text);
			Assert.Equal("受け取り期限のこり" + (ConstData.PRESENT_EXPIRE_DAYS - 12) + "日", Label(w, "scrollView/1/Expire").text);
			int before = app.userItems[1].amount;
			StandIn.QueueTap("PresentWindow.OnClickScrollItem", WorldMapTestsPath.Child(w, "scrollView/1").gameObject);
			Assert.True(g.RunUntil(() => g.Requested("POST /api/users/user-1/present_boxes") && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
			g.Frames(2);
			Assert.Equal(before + 1, app.userItems[1].amount);
			Assert.Equal(2, app.userPresents.Count);
			Assert.True(g.Server.LastBody("/api/users/user-1/present_boxes").ContainsKey("present_box_ids"));
			Assert.Contains("スタミナ回復薬 ×1を受け取りました", g.Screen);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void ItemsAreListedSoldAndUsed()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			AppData app = AppData.GetInstance();
			LoadItems(g);
			ItemListMain list = Open<ItemListMain>(g);
			g.Frames(3);
			Assert.Equal("5000", list.userPointLabel.text);
			Transform crystal = WorldMapTestsPath.Child(list, "scrollView/2");
			Assert.True(crystal.gameObject.activeSelf);	// a material, under the first tab
			Assert.Equal("×5", Label(crystal, "Count").text);
			StandIn.QueueTap("ItemListMain.OnClickSelectItem", crystal.gameObject);
			StandIn.QueueTap("ItemListMain.OnClickShowDisposalWindow");
			g.Frames(2);
			for (int i = 0; i < 8; i++) list.addButon.onRepeat();	// held: the count stops at the 5 owned
			Assert.Equal("5", list.disposalCountLabel.text);
			Assert.Equal("売却額：100", list.getGoldlabel.text);
			StandIn.QueueTap("ItemListMain.OnClickDisposalOk");
			Assert.True(g.RunUntil(() => g.Requested("POST /api/users/user-1/items/sell") && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
			g.Frames(2);
			Assert.Equal("5", g.Server.LastBody("/api/users/user-1/items/sell")["amount"].ToString());
			Assert.Equal(0, app.userItems[2].amount);
			Assert.True(crystal == null);	// the sold-out tile is gone
			Assert.Equal("5100", list.userPointLabel.text);	// 5 × disposal price 20
			// the potion (a recovery item) is used
			list.OnClickTabOther(list.selectTabSprite, list.selectTabLabel);
			Transform potion = WorldMapTestsPath.Child(list, "scrollView/1");
			StandIn.QueueTap("ItemListMain.OnClickSelectItem", potion.gameObject);
			StandIn.QueueTap("ItemListMain.OnClickShowUseWindow");
			StandIn.QueueTap("ItemListMain.OnClickUseOk");
			Assert.True(g.RunUntil(() => g.Requested("POST /api/users/user-1/items/use") && !WebAPIProcess.GetInstance().IsBusy()), g.Log);
			g.Frames(2);
			Assert.Equal("1", g.Server.LastBody("/api/users/user-1/items/use")["item_id"].ToString());
			Assert.Equal(2, app.userItems[1].amount);
			Assert.Empty(StandIn.Exceptions);
		}
	}

	[Fact]
	public void FriendListShowsFriendsUnderItsTabs()
	{
		using (Game g = WorldMapTestsPath.ToMap()) {
			UserFriendData f = new UserFriendData();
			f.userData.name = "フレンドA";
			f.userData.level = 8;
			f.userData.lastLoginTime = DateTime.Now.AddDays(-3).AddHours(-1);
			AppData.GetInstance().userFriends.Add(f);
			GameObject prefab = Resources.Load<GameObject>("Prefabs/FriendList");
			FriendList proto = prefab.GetComponent<FriendList>();
			proto.tabSprites = Enumerable.Range(0, 3).Select(i => new FriendList.TabData { back = WorldMapTestsPath.Tab(prefab, "Tab" + i).AddComponent<UISprite>(), label = WorldMapTestsPath.Tab(prefab, "TabLabel" + i).AddComponent<UILabel>() }).ToArray();
			FriendList list = Open<FriendList>(g);
			string s = g.Screen;
			Assert.Contains("Name: フレンドA", s);
			Assert.Contains("Time: 3日前", s);
			Assert.Equal("50", list.friendPointLabel.text);
			StandIn.QueueTap("FriendList.OnPressTab", list.tabSprites[2].back);
			g.Frames(2);
			Assert.True(list.search.activeSelf);
			Assert.Empty(StandIn.Exceptions);
		}
	}
}
