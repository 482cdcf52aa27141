/*
 * Builds and runs a Unity window that shows what a medal needs to rank up, sends the rank-up
 * request to the server and plays a timed result effect sequence. Show stores the medal, and
 * RefreshContents builds one row per required material from the master rank-up data with
 * owned/needed counts. It enables the rank-up button only when every material is sufficient and
 * the rarity is inside both level and gold tables. Clicking a row fetches the areas where that
 * material drops and expands clickable quest rows under it, laid out by Reposition. OnClickRankUp
 * clears the rows, posts the request and schedules effects with Invoke; the server callback fills
 * the result panel, which can be dismissed only once the loop effect has started. When the
 * PlayerPrefs key "prologueState" is 12 or 13, a tutorial dialog steps the player through this
 * flow, each step setting the next one as QuestSelect1's click listener.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WebAPI;

public class RankUpWindow : MonoBehaviour
{
	/// <summary>
	/// One material row. The constructor looks up its widgets under fixed child paths, so a cloned
	/// prefab without any of them throws a NullReferenceException when GetComponent is called on
	/// the null Find result.
	/// </summary>
	public class MateiralItem
	{
		public GameObject obj;
		public UITexture imageTexture;
		public UILabel nameLabel;
		public UILabel countLabel;
		/// <summary>
		/// Whether the quest rows under this material are expanded; toggled in OnClickItem and read
		/// by Reposition.
		/// </summary>
		public bool isOpen;
		public TweenScale tweenScale;
		public UISprite plusSprite;
		/// <summary>
		/// Container for this row's quest rows, created in RefreshContents with Y scale 0 so its
		/// tween can grow it open.
		/// </summary>
		public GameObject children;
		public long itemId;
		public UILabel numOfPossessionLabel; //所持数
		/// <summary>
		/// Quest rows under this material; destroyed and cleared on every OnClickItem and in
		/// ClearAbilityList.
		/// </summary>
		public List<Quest> qauestList = new List<Quest>();

		public MateiralItem(GameObject obj)
		{
			this.obj = obj;
			this.imageTexture = this.obj.transform.Find("ItemIcon/ItemImage").GetComponent<UITexture>();
			this.nameLabel = this.obj.transform.Find("Name").GetComponent<UILabel>();
			this.countLabel = this.obj.transform.Find("Count").GetComponent<UILabel>();
			this.plusSprite = this.obj.transform.Find("OpenButton").GetComponent<UISprite>();
			this.numOfPossessionLabel = this.obj.transform.Find("numberOfPossessions").GetComponent<UILabel>();
		}
	}

	/// <summary>
	/// One clickable area row; its GameObject is named by its index so OnClickQuest can parse the
	/// index back from the name.
	/// </summary>
	public class Quest
	{
		public GameObject obj;
		public UISprite background;
		public UILabel textLabel;
		public MateiralItem item;
		public int index;
		public long areaId;
	}

	private const float MATERIAL_SCROLL_VIEW_HEIGHT = 560f;
	/// <summary>
	/// Vertical spacing between material rows in RefreshContents.
	/// </summary>
	private const float MATERIAL_ITEM_HEIGHT = 160f;

	public TweenPosition tweenPosition;
	/// <summary>
	/// Each of these copies tweenPosition's local position every frame in Update.
	/// </summary>
	public GameObject[] tweenObjArray;
	public GameObject tutorialCircle;
	public GameObject handPosition;
	public UITexture hand;
	public UIPanel tutorialPanel;
	/// <summary>
	/// Tutorial dialog; Show replaces it with a new instance of the prologue prefab when
	/// prologueState is 12.
	/// </summary>
	public GameObject meta1;
	public CommonWindow itemGetWindow;

	/// <summary>
	/// Called after the window closes through cancel, result dismissal or the tutorial's last step.
	/// </summary>
	public Action onClose;

	public CommonWindow windowMain;

	public GameObject prefabMenuMedal;
	public GameObject menuMedalPosObject;
	public GameObject menuMedalPosObject2;

	public UIScrollView materialScrollView;
	public GameObject materialItemBase;

	public UILabel titleLabel;
	public UILabel levelLabel;
	public CommonButton rankUpButton;
	public UILabel goldViewLabel;

	public UIPanel resultPanel;
	public UILabel rankUpLabel;
	public UILabel getAbilityTreeLabel;
	public GameObject resultMedalPosObject;

	public Script_SpriteStudio_DrawManagerView effectRoot;
	public Script_SpriteStudio_DrawManagerView effectRoot2;
	public Script_SpriteStudio_PartsRoot effectRankupFlash;
	public Script_SpriteStudio_PartsRoot effectRankupRoop;
	public Script_SpriteStudio_PartsRoot effectRankup;

	public UIPanel medalPedal;
	public TweenScale tweenScaleStatus;

	private MenuMedal menuMedal;
	private MenuMedal menuMedal2;
	private AppData appData;
	private UserMedalData currentUserMedal;

	private MenuMedal resultMenuMedal;
	/// <summary>
	/// Stays false from OnClickRankUp until StartEffectRankupRoop runs 4.33 s later, so
	/// OnResultPress ignores presses until then.
	/// </summary>
	private bool onClickInResult = false;
	private List<MateiralItem> materialItemList = new List<MateiralItem>();
	public GameObject baseItem;
	public GameObject baseQuest;
	public UIScrollView scrollView;

	/// <summary>
	/// Clones the medal prefab three times under its anchors: the current medal, the next-rank
	/// preview and the result view, then refreshes them and hides the result panel.
	/// </summary>
	public void Awake ()
	{
		this.appData = AppData.GetInstance();

		this.menuMedal = this.prefabMenuMedal.Clone<MenuMedal>(this.menuMedalPosObject);
		this.menuMedal2 = this.prefabMenuMedal.Clone<MenuMedal>(this.menuMedalPosObject2);

		this.resultMenuMedal = this.prefabMenuMedal.Clone<MenuMedal>(this.resultMedalPosObject);

		this.refreshMenuMedal();
	}

	/// <summary>
	/// The frame sprite of the next-rank preview is set to rarity + 1 every frame if anything
	/// changed it, e.g. rarity 2 gives "rank3"; the comparison skips the assignment when it already
	/// matches.
	/// </summary>
	public void Update()
	{
		foreach (var obj in this.tweenObjArray)
		{
			obj.transform.localPosition = this.tweenPosition.transform.localPosition;
		}

		if (this.currentUserMedal == null)
		{
			return;
		}

		if (this.menuMedal2 != null && this.menuMedal2.frameSprite.spriteName != string.Format("rank{0}", (this.currentUserMedal.rarity + 1)))
		{
			this.menuMedal2.frameSprite.spriteName = string.Format("rank{0}", (this.currentUserMedal.rarity + 1));
		}

	}

		

	/// <summary>
	/// Refreshes and sets depth 4 on each cloned medal view that exists, then hides the result
	/// panel; OnClickRankUp relies on this hiding until the server response shows it again.
	/// </summary>
	private void refreshMenuMedal()
	{
		if (this.menuMedal != null)
		{
			MenuMedal.AsyncRefreshUserMedalView(this.menuMedal);
			this.menuMedal.SetDepth(4);
		}

		if (this.menuMedal2 != null)
		{
			MenuMedal.AsyncRefreshUserMedalView(this.menuMedal2);
			this.menuMedal2.SetDepth(4);
		}

		if (this.resultMenuMedal != null)
		{
			MenuMedal.AsyncRefreshUserMedalView(this.resultMenuMedal);
			this.resultMenuMedal.SetDepth(4);
		}

		this.resultPanel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns whether rank-up data exists for the medal's current rarity: the rarity must be below
	/// the level cap table length, the medal must have a master rank-up entry, and its materials
	/// array must hold a non-null entry for that rarity.
	/// </summary>
	public bool CanShowForMedal(long userMedalID)
	{

		UserMedalData data = this.appData.userMedals[userMedalID];

		MasterMedalRankUpData rankUpData = null;

		if (data.rarity >= ConstData.RANK_LEVEL_MAX_TABLE.Length)
		{
			return false;
		}

		if (data.rarity > ConstData.RANK_UP_REQUIRE_GOLD_TABLE.Length)
		{
			return false;
		}

		if (this.appData.masterMedalRankUps.TryGetValue(data.masterMedalId, out rankUpData) == false)
		{
			return false;
		}



		if (rankUpData.materials.Length < data.rarity)
		{
			return false;
		}

		// Materials are indexed by rarity - 1, so a rarity 2 medal reads materials[1].
		if (rankUpData.materials[data.rarity - 1] == null)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Tutorial step after the item-get window: moves the circle and hand to the rank-up button and
	/// shows the first row as "6/6". Only the label text changes, not item data, then the button is
	/// enabled and the wait icon and hand are hidden.
	/// </summary>
	public void CloseItemGetWindow()
	{
		this.itemGetWindow.Hide();
		this.meta1.gameObject.SetActive(true);
		this.tutorialCircle.gameObject.transform.SetPosXY(0f, 240f);
		this.handPosition.gameObject.transform.SetPosXY(0f, 250f);

		UILabel label = this.meta1.gameObject.transform.Find("Background/Text").GetComponent<UILabel>();
		label.text = "素材が見つかったみたいね！\n\nランクアップを押しましょう！";

		var item = transform.Find("Window/Background/ScrollView/Item_0/Count").GetComponent<UILabel>();
		item.text = "6/6";
				
		this.transform.Find("Window/Background/RankUpButton").GetComponent<CommonButton>().Enable();
		UISprite waitIcon = this.meta1.gameObject.transform.Find("WaitIcon").GetComponent<UISprite>();
		waitIcon.gameObject.SetActive(false);
		UITexture waitTexture = this.meta1.gameObject.transform.Find("HandPosition/Hand").GetComponent<UITexture>();
		waitTexture.gameObject.SetActive(false);
	}

	/// <summary>
	/// Tutorial step reached by clicking the dialog after NotEnoughMaterial. It clears the listener
	/// so the step fires once, then shows the item-get window at sorting order 3900 and hides the
	/// dialog.
	/// </summary>
	private void GetFireHarts(GameObject obj)
	{
		QuestSelect1.GetInstance().eventListener.onClick = null;
		this.tutorialCircle.gameObject.transform.SetPosXY(0f, -175f);
		this.handPosition.gameObject.transform.SetPosXY(0f, -170f);
		this.itemGetWindow.Show(null);
		this.itemGetWindow.ForceSetSortingOrder(3900);
		this.hand.gameObject.SetActive(true);
		this.meta1.gameObject.SetActive(false);
	}
		
	/// <summary>
	/// Second tutorial step, set as the dialog's click listener in Show. It clears the listener
	/// first and then chains GetFireHarts as the next click.
	/// </summary>
	private void NotEnoughMaterial(GameObject obj)
	{
		QuestSelect1.GetInstance().eventListener.onClick = null;

		UILabel label = this.meta1.gameObject.transform.Find("Background/Text").GetComponent<UILabel>();
		label.text = "あら…。素材が足りないみたいね。\n\n荷物にあるかしら…。";
		label.gameObject.transform.SetPosY(-30f);

		this.tutorialCircle.gameObject.transform.SetPosX(-170f);
		this.tutorialCircle.gameObject.transform.SetPosY(25f);
		this.tutorialCircle.gameObject.SetActive(true);
		QuestSelect1.GetInstance().eventListener.onClick = this.GetFireHarts;
	}

	/// <summary>
	/// Registers OnClickCancel as the escape handler, which OnClickCancel and OnClickRankUp remove
	/// again. windowMain must be shown before its sorting order is read to place the scroll and
	/// result panels one order above it.
	/// </summary>
	public void Show(long userMedalID, CommonWindow parentWindow)
	{
		AppMain.GetInstance().AddEscape(this.OnClickCancel);

		this.currentUserMedal = this.appData.userMedals[userMedalID];

		this.windowMain.Show(parentWindow);

		this.RefreshContents();

		this.materialScrollView.panel.sortingOrder = this.windowMain.panel.sortingOrder + 1;
		this.materialScrollView.panel.depth = this.windowMain.panel.sortingOrder + 1;

		this.resultPanel.sortingOrder = this.windowMain.panel.sortingOrder + 1;
		this.resultPanel.depth = this.windowMain.panel.sortingOrder + 1;
		this.resultPanel.gameObject.SetActive(false);

		// In prologue state 12 the cancel button, the first row's collider and the rank-up button
		// are disabled, and the first row reads "0/6" in red whatever the real count is.
		if (PlayerPrefs.GetInt("prologueState", -1) == 12)
		{

			this.meta1 = UnityEngine.Object.Instantiate(AppMain.GetInstance().ResourceLoad("Prefabs/Prologue/QuestSelect1")) as GameObject;
			this.meta1.transform.parent = this.tutorialPanel.gameObject.transform;
			this.meta1.transform.SetScale(1f, 1f, 1f);
			this.meta1.gameObject.transform.SetPosY(-350f);
			this.tutorialCircle.SetActive(false);
			this.hand.gameObject.SetActive(false);

			UISprite waitIcon = this.meta1.gameObject.transform.Find("WaitIcon").GetComponent<UISprite>();
			waitIcon.gameObject.SetActive(true);
			UITexture waitTexture = this.meta1.gameObject.transform.Find("HandPosition/Hand").GetComponent<UITexture>();
			waitTexture.gameObject.SetActive(true);
			this.transform.Find("Window/Background/CancelButton").GetComponent<CommonButton>().Disable();
			this.transform.Find("Window/Background/ScrollView/Item_0").GetComponent<BoxCollider>().enabled = false;
			this.transform.Find("Window/Background/RankUpButton").GetComponent<CommonButton>().Disable();
			var item = transform.Find("Window/Background/ScrollView/Item_0/Count").GetComponent<UILabel>();
			item.text = "[ff0000]0[-]/6";

			UILabel label = this.meta1.gameObject.transform.Find("Background/Text").GetComponent<UILabel>();
			label.text = "ここでは、クエストで手に入れた素材アイテムを使って、メダルのレアリティをアップできるわ。";
			label.gameObject.transform.SetPosY(-30f);
			QuestSelect1.GetInstance().eventListener.onClick = this.NotEnoughMaterial;
			this.tutorialPanel.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Owned amount of a master item, or 0 when the user has no entry for it.
	/// </summary>
	private int GetItemCount(long masterItemId)
	{
		UserItemData data;
		if (this.appData.userItems.TryGetValue(masterItemId, out data))
		{
			return data.amount;
		}

		return 0;

	}

	/// <summary>
	/// Fills both medal views and the title, builds the material rows, then sets the level and gold
	/// labels. buttonFlag starts true and any shortfall or out-of-table rarity turns it off.
	/// </summary>
	public void RefreshContents()
	{
		if (this.menuMedal != null)
		{
			this.menuMedal.SetUserMedal(this.currentUserMedal.id);
			this.menuMedal.SetAttributeEnable(true);
			this.menuMedal.SetRangeEnable(true);
			this.menuMedal.SetRareEnable(true);
		}
		if (this.menuMedal2 != null)
		{
			this.menuMedal2.SetUserMedal(this.currentUserMedal.id);
			this.menuMedal2.SetAttributeEnable(true);
			this.menuMedal2.SetRangeEnable(true);
			this.menuMedal2.SetRareEnable(true);
			this.menuMedal2.SetNextRank();
		}

		var masterMedalId = this.currentUserMedal.masterMedalId;

		var masterMedal = this.appData.masterMedals[masterMedalId];
		var masterMonster = this.appData.masterMonsters[masterMedal.masterMonsterId];

		this.titleLabel.text = masterMonster.name;

		MasterMedalRankUpData medalRankupData = this.appData.masterMedalRankUps[masterMedalId];

		var buttonFlag = true;

		List<KeyValuePair<long, int>> rankUpIdList = new List<KeyValuePair<long, int>>();
		// Takes the first non-null materials entry from index rarity - 1 onward. For example,
		// rarity 3 with materials[2] null and materials[3] set uses materials[3]; if none is found
		// the list stays empty and no rows are built.
		for (int i = this.currentUserMedal.rarity - 1; i < medalRankupData.materials.Length; i++)
		{
			if (medalRankupData.materials[i] != null)
			{
				rankUpIdList = medalRankupData.materials[i];
				break;
			}
		}
		int amount = 0;
		for (var i = 0; i < rankUpIdList.Count; i ++)
		{
			// Entries with key 0 are skipped, but i still advances, so both position and the name
			// Item_i keep the gap.
			if (rankUpIdList[i].Key == 0L)
			{
				continue;
			}
			GameObject obj = this.materialItemBase.Clone(this.materialScrollView.gameObject);
			var masterItemData = this.appData.masterItems[rankUpIdList[i].Key];
			var item = new MateiralItem(obj);
			item.nameLabel.text = masterItemData.name;
			StartCoroutine(this.RefreshContentsCoroutine(item, masterItemData.itemFileName));
			int getNum =this.GetItemCount(rankUpIdList[i].Key);

			string countColor = "ffffff";

			// Counts turn red when owned is below required; owning 4 of 6 gives "[ff0000]4[-]/6"
			// in NGUI color tags.
			if (getNum < rankUpIdList[i].Value)
			{
				countColor = "ff0000";
			}
			item.numOfPossessionLabel.text = string.Format("[{0}]{1}[-]",countColor,"所持数");
			item.countLabel.text = string.Format("[{0}]{1}[-]/{2}", countColor, getNum, rankUpIdList[i].Value);

			// y = 200 - 160 * i, so rows sit at 200, 40, -120 and so on.
			obj.transform.localPosition = new Vector3(0f, 280f - (i * MATERIAL_ITEM_HEIGHT) - 80f, 0);
			if (getNum < rankUpIdList[i].Value)
			{
				buttonFlag = false;
			}

			item.itemId = masterItemData.id;

			item.obj.SetActive(true);
			// The container is named by the list count before Add, which equals this item's index
			// in materialItemList; OnClickQuest parses this name back to an index.
			item.children = new GameObject(this.materialItemList.Count.ToString());
			item.children.transform.parent = this.materialScrollView.transform;
			item.children.transform.localPosition = Vector3.zero;
			item.children.transform.localRotation = Quaternion.identity;
			// Collapsed to zero height; the tween grows it to full scale over 0.25 s and calls
			// Reposition when it finishes.
			item.children.transform.localScale = new Vector3(1f,0f,1f);

			item.tweenScale = item.children.AddComponent<TweenScale>();
			item.tweenScale.duration = 0.25f;
			item.tweenScale.from = item.children.transform.localScale;
			item.tweenScale.to = Vector3.one;
			item.tweenScale.style = UITweener.Style.Once;
			item.tweenScale.onFinished.Add(new EventDelegate(Reposition));

			this.materialItemList.Add(item);

			obj.name = string.Format("Item_{0}", i);
			obj.SetActive(true);
			amount++;
		}

		float materialScrollHeigth = amount * MATERIAL_ITEM_HEIGHT;

		if (materialScrollHeigth < 520)
		{
			materialScrollHeigth = 520;
		}

		// Puts the scroll bar and view back at the start after rows are added.
		this.materialScrollView.verticalScrollBar.value = 0;

		this.materialScrollView.ResetPosition();

		// From the last level-table index onward the label shows Max and the button is disabled;
		// otherwise the cap is RANK_LEVEL_MAX_TABLE[rarity].
		if (this.currentUserMedal.rarity >= ConstData.RANK_LEVEL_MAX_TABLE.Length)
		{
			this.levelLabel.text = string.Format("Lv.{0}(Max)", this.currentUserMedal.level);
			buttonFlag = false;
		}else {
			this.levelLabel.text = string.Format("Lv.{0}/{1}", this.currentUserMedal.level, ConstData.RANK_LEVEL_MAX_TABLE[this.currentUserMedal.rarity]);
		}

		// Gold is shown either way; only the button state depends on the rarity being inside the
		// gold table.
		if (this.currentUserMedal.rarity >= ConstData.RANK_UP_REQUIRE_GOLD_TABLE.Length)
		{
			this.goldViewLabel.text = string.Format("{0}", this.appData.userData.gold);
			buttonFlag = false;
		}else {
			this.goldViewLabel.text = string.Format("{0}", this.appData.userData.gold);
		}

		if (buttonFlag)
		{
			this.rankUpButton.Enable();
		}else {
			this.rankUpButton.Disable();
		}
	}

	/// <summary>
	/// Loads "&lt;fileName&gt;.png" through the asset bundle loader and assigns the texture in the
	/// callback, so a row shows no image until loading completes.
	/// </summary>
	private IEnumerator RefreshContentsCoroutine(MateiralItem item, string fileName)
	{
		yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle("" + fileName + ".png",
			typeof(Texture),
			true,
			(string asset_name, UnityEngine.Object asset) =>
			{
				item.imageTexture.mainTexture = asset as Texture;
			});

	}

	public void OnResultPress()
	{

		// In prologue state 13 a press shows the final dialog above the result and puts the circle
		// below it, and the next dialog click runs CloseResultView.
		if (PlayerPrefs.GetInt("prologueState", -1) == 13)
		{
			this.meta1.gameObject.SetActive(true);
			this.meta1.gameObject.transform.SetPosY(400f);
			this.tutorialCircle.gameObject.transform.SetPosY(-350f);
			this.tutorialCircle.gameObject.SetActive(true);

			UILabel label = this.meta1.gameObject.transform.Find("Background/Text").GetComponent<UILabel>();
			label.text = "ランクアップ成功ね！\n新たなアビリティツリーもGETしたわ！";
			label.gameObject.transform.SetPosY(-30f);
			UISprite waitIcon = this.meta1.gameObject.transform.Find("WaitIcon").GetComponent<UISprite>();
			waitIcon.gameObject.SetActive(true);
			UITexture waitTexture = this.meta1.gameObject.transform.Find("HandPosition/Hand").GetComponent<UITexture>();
			waitTexture.gameObject.SetActive(true);
			QuestSelect1.GetInstance().eventListener.onClick = this.CloseResultView;
		}else {

			// Outside the tutorial, presses close the result only after the loop effect has set
			// onClickInResult.
			if (this.onClickInResult)
			{
				this.resultPanel.gameObject.SetActive(false);

				if (this.onClose != null)
				{
					this.onClose();
				}
			}
		}
	}

	/// <summary>
	/// Last tutorial step: clears the listener, hides the tutorial, result and main window, then
	/// calls onClose.
	/// </summary>
	public void CloseResultView(GameObject obj)
	{
		QuestSelect1.GetInstance().eventListener.onClick = null;
		this.tutorialPanel.gameObject.SetActive(false);
		
		this.resultPanel.gameObject.SetActive(false);
		this.windowMain.Hide();

		if (this.onClose != null)
		{
			this.onClose();
		}
	}

	/// <summary>
	/// Destroys every child of the material scroll view, which includes rows and their quest
	/// containers, then clears the list, unregisters escape, hides and calls onClose.
	/// </summary>
	public void OnClickCancel()
	{
		foreach (Transform traform  in materialScrollView.transform)
		{
			GameObject.Destroy(traform.gameObject);
		}

		this.ClearAbilityList();
		AppMain.GetInstance().RemoveEscape(this.OnClickCancel);
		this.windowMain.Hide();

		if (this.onClose != null)
		{
			this.onClose();
		}
	}

	/// <summary>
	/// Destroys the rows before the request, so a later Show rebuilds them from scratch.
	/// </summary>
	public void OnClickRankUp()
	{
		foreach (Transform traform  in materialScrollView.transform)
		{
			GameObject.Destroy(traform.gameObject);
		}
		this.ClearAbilityList();
		AppMain.GetInstance().RemoveEscape(this.OnClickCancel);


		// Rank-up request for the current medal; the server response triggers startRunkUp.
		var data = new WebAPI.Users.Medals.RankUp.Post();

		data.medalId = this.currentUserMedal.id;

		data.onFinished = (WebAPI.Base api) =>
			{
				// Tutorial branch: advancing and saving state 13 makes OnResultPress show the
				// final dialog. Outside the tutorial the medal list is also fetched again.
				if (PlayerPrefs.GetInt("prologueState", -1) == 12)
				{
					PlayerPrefs.SetInt("prologueState", 13);
					PlayerPrefs.Save();

					this.meta1.gameObject.SetActive(false);
					this.tutorialCircle.gameObject.SetActive(false);
					this.hand.gameObject.SetActive(false);
					this.startRunkUp();
				}else {
					this.startRunkUp();
					WebAPIProcess.GetInstance().Begin(new WebAPI.Users.Medals.Get());
				}


			};

		// Uses the same 4.33 s that delays the loop effect below.
		WebAPIProcess.GetInstance().Begin(data, 4.33f);

		//演出

		this.tweenScaleStatus.transform.localScale = Vector3.zero;
		// Layering above the result panel: first effect +10, medal panel +20, second effect +30.
		this.effectRoot.GetComponent<Renderer>().sortingOrder = resultPanel.sortingOrder + 10;
		this.medalPedal.sortingOrder = resultPanel.sortingOrder + 20;
		this.effectRoot2.GetComponent<Renderer>().sortingOrder = resultPanel.sortingOrder + 30;

		this.medalPedal.gameObject.SetActive(false);
		this.effectRankup.gameObject.SetActive(false);
		this.effectRankup.AnimationStop();
		this.effectRankup.PlayTimes = 1;
		// Timeline: the rank-up and flash effects start right away, the medal appears at 2.8 s and
		// the loop starts at 4.33 s.
		this.Invoke("StartEffectRankup", 0f);

		this.effectRankupFlash.gameObject.SetActive(false);
		this.effectRankupFlash.AnimationStop();
		this.effectRankupFlash.PlayTimes = 1;
		this.Invoke("StartEffectRankupFlash", 0f);

		this.effectRankupRoop.gameObject.SetActive(false);
		this.effectRankupRoop.AnimationStop();
		this.effectRankupRoop.PlayTimes = 0;
		this.Invoke("StartEffectRankupRoop", 4.33f);

		this.Invoke("StartShowMedal", 2.8f);

		this.onClickInResult = false;

		// This also hides the result panel until startRunkUp shows it on the server response.
		refreshMenuMedal();

		this.windowMain.Hide();
	}

	/// <summary>
	/// Runs on the server response. It fills the result medal and shows currentUserMedal.rarity as
	/// the new rank. It lists the ability groups at index rarity - 1 and leaves the label empty
	/// when that index is past the array, e.g. rarity 3 with only 2 groups.
	/// </summary>
	private void startRunkUp()
	{
		SoundManager.GetInstance().PlaySE("051_se_medal_rankup");
		this.resultMenuMedal.SetUserMedal(this.currentUserMedal.id);
		this.resultMenuMedal.SetAttributeEnable(true);
		this.resultMenuMedal.SetRangeEnable(true);
		this.resultMenuMedal.SetRareEnable(false);
		this.resultPanel.gameObject.SetActive(true);

		this.rankUpLabel.text = string.Format("ランクが{0}にアップ!", (this.currentUserMedal.rarity));

		if ((this.currentUserMedal.rarity - 1) >= this.currentUserMedal.masterMedal.abilityGroups.Length)
		{
			this.getAbilityTreeLabel.text = string.Empty;
		}else {
			this.getAbilityTreeLabel.text = "アビリティツリー獲得!\n";
			foreach (var abilityGroup in this.currentUserMedal.masterMedal.abilityGroups[(this.currentUserMedal.rarity - 1)])
			{
				var masterAbilityGroup = this.appData.masterAbilityGroups[abilityGroup];
				this.getAbilityTreeLabel.text += "" + masterAbilityGroup.name + "\n";
			}
		}

		// Refreshes the medal's cell in the medal list scene when that scene object is loaded.
		GameObject go2 = AppMain.GetInstance().GetSceneObject(AppMain.Scene.MedalListMain);
		if (go2 != null)
		{
			MenuMedal.AsyncRefreshUserMedalView(go2.GetComponent<MedalListMain>().GetMenuMedal(this.currentUserMedal.id));
		}
	}

	private void StartEffectRankup()
	{
		this.effectRankup.gameObject.SetActive(true);
		this.effectRankup.AnimationPlay(-1);
	}

	private void StartEffectRankupFlash()
	{

		this.effectRankupFlash.gameObject.SetActive(true);
		this.effectRankupFlash.AnimationPlay(-1);
	}

	/// <summary>
	/// Enables result dismissal, swaps the one-shot effect for the loop and replays the status
	/// scale tween from the zero scale set in OnClickRankUp.
	/// </summary>
	private void StartEffectRankupRoop()
	{
		this.onClickInResult = true;
		this.effectRankup.gameObject.SetActive(false);
		this.effectRankupRoop.gameObject.SetActive(true);
		this.effectRankupRoop.AnimationPlay(-1);

		this.tweenScaleStatus.ResetToBeginning();
		this.tweenScaleStatus.PlayForward();
	}

	private void StartShowMedal()
	{
		this.medalPedal.gameObject.SetActive(true);
	}

	/// <summary>
	/// Accordion: the clicked row toggles, every other row closes, and each row's icon follows its
	/// isOpen. Every quest row is destroyed, and an opened row requests its area materials before
	/// building quests and tweening open. An empty result returns before Reposition.
	/// </summary>
	public void OnClickItem(GameObject obj)
	{
		var item = this.materialItemList.Find(
			(MateiralItem c) =>
		{
			return c.obj == obj;
		});

		if (item != null)
		{
			foreach (var elem in this.materialItemList)
			{
				elem.isOpen = elem.obj == item.obj ? !elem.isOpen : false;
				elem.plusSprite.spriteName = elem.isOpen ? "btn_abirity_close" : "btn_abirity_open";

			}

			for (int i = 0; i < this.materialItemList.Count; i++)
			{
				for (int j = 0; j < this.materialItemList[i].qauestList.Count; j++)
				{
					GameObject.Destroy(this.materialItemList[i].qauestList[j].obj);
				}
				this.materialItemList[i].qauestList.Clear();
			}

			if (item.isOpen)
			{

				var api = new WebAPI.Users.Areas.Materials.Get();
				api.userItemId = item.itemId;
				api.onFinished = (WebAPI.Base data) =>
					{
						if (this.appData.userAreaMaterials.Count == 0)
						{
							return;
						}
						this.CreateQuest(item);
						item.tweenScale.ResetToBeginning();
						item.tweenScale.PlayForward();
						Reposition();
					};
				WebAPIProcess.GetInstance().Begin(api, 0);
			}else {
				Reposition();
			}
		}
	}

	public void OnClickQuest(GameObject obj)
	{
		// Parent name is the material index set in RefreshContents, own name the quest index set
		// in CreateQuest.
		int index = int.Parse(obj.transform.parent.name);
		var materialItem = this.materialItemList[index];
		int index2 = int.Parse(obj.transform.name);
		var questItem = materialItem.qauestList[index2];
		this.appData.backupData.currentAreaId = questItem.areaId;


		WebAPI.Area.QuestList.Get api = new WebAPI.Area.QuestList.Get();
		api.areaId = (int)(questItem.areaId);
		// The quest list request is delayed by the transition's delay plus fade-in, and the scene
		// change keeps this scene alive.
		WebAPIProcess.GetInstance().Begin(api, TransitionData.WORLD_MAP_OUT.deray + TransitionData.NORMAL_BLACK_IN.duration);

		AppMain.GetInstance().ChangeScene(AppMain.Scene.QuestSelect, TransitionData.WORLD_MAP_OUT, TransitionData.NORMAL_BLACK_IN
			, AppMain.SceneOption.KeepAlive
			, true
			, true
			, null);
	}

	/// <summary>
	/// Adds one quest row per entry in userAreaMaterials under the item's container, each with its
	/// collider enabled by UpdateQuest.
	/// </summary>
	private void CreateQuest(MateiralItem item)
	{
		if (this.appData.userAreaMaterials.Count == 0)
		{
			return;
		}

		for (int i = 0; i < this.appData.userAreaMaterials.Count; i++)
		{
			Quest q = new Quest();
			q.obj = this.baseQuest.Clone(this.materialScrollView.gameObject);
			q.obj.name = string.Format("{0}", i);
			q.obj.transform.parent = item.children.transform;
			q.obj.transform.localScale = Vector3.one;
			q.textLabel = q.obj.transform.Find("Text").GetComponent<UILabel>();

			q.index = i;
			q.textLabel.text = this.appData.userAreaMaterials[i].name;
			q.areaId = this.appData.userAreaMaterials[i].id;
			q.obj.SetActive(true);
			item.qauestList.Add(q);

			this.UpdateQuest(q);

		}
	}

	private void UpdateQuest(Quest quest)
	{
		quest.obj.GetComponent<Collider>().enabled = true;
	}

	/// <summary>
	/// Stacks rows top-down: each item sits at y, its quests at -160, -250 and so on, and y drops
	/// by prevY. An open row with 2 quests ends at prevY -340, so the next row sits at y = -340; a
	/// closed row moves y by -160.
	/// </summary>
	private void Reposition()
	{
		var y = 0;
		foreach (var item in this.materialItemList)
		{
			var prevY = -160;
			item.children.transform.SetPosY(y);
			item.obj.SetActive(true);
			item.obj.transform.SetPosY(y);
			item.children.SetActive(item.isOpen);
			if (item.isOpen)
			{
				foreach (var quest in item.qauestList)
				{
					quest.obj.transform.SetPosY(prevY);
					prevY -= 90;
				}
			}
			y += prevY;
		}
		this.scrollView.UpdatePosition();
		// When the content fits without vertical scrolling, the view snaps back to its start.
		if (this.scrollView.shouldMoveVertically == false)
		{
			this.scrollView.ResetPosition();
		}
	}

	/// <summary>
	/// Destroys quest rows and material rows and empties the list; callers destroy the quest
	/// containers through the scroll view's children.
	/// </summary>
	private void ClearAbilityList()
	{
		foreach (var item in this.materialItemList)
		{
			foreach (var quest in item.qauestList)
			{
				GameObject.Destroy(quest.obj);
			}

			item.qauestList.Clear();

			GameObject.Destroy(item.obj);
		}
		this.materialItemList.Clear();
	}

}
