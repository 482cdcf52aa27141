/*
 * Builds the scrollable quest list for the current area, with reward icons and star ratings, and
 * starts a quest when a row is tapped. Awake sets appData and opens the loading view. OnEnable
 * refreshes the header labels and applies tutorial restrictions. Start builds the rows and
 * prepares the recovery window. A tapped row's name is parsed back into a quest id, and that id
 * drives the stamina check, the ad-reward setup and the move to the Drama or BattleReady scene.
 * Tutorial progress is read from and written to the "prologueState" PlayerPrefs key, so a state
 * change takes effect on the next read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AssetLoader;

public class QuestSelect : MonoBehaviour {
	/// <summary>
	/// Holds the widgets of one cloned quest row. The constructor finds them by child path, so the
	/// row prefab must contain "Name", "Difficulty", "Ranks/1" to "Ranks/3", "Button/Cost" and
	/// "New".
	/// </summary>
	public class Item {
		public GameObject obj;
		public UILabel name;
		public UILabel difficulty;
		public UILabel cost;
		public UISprite[] ranks;
		public UISprite newSprite;

		public Item(GameObject obj) {
			this.obj = obj;
			name = this.obj.transform.Find("Name").GetComponent<UILabel>();
			difficulty = this.obj.transform.Find("Difficulty").GetComponent<UILabel>();
			ranks = new UISprite[3];
			for (int i = 0; i < 3; i++) {
				ranks[i] = this.obj.transform.Find(string.Format("Ranks/{0}", i + 1)).GetComponent<UISprite>();
			}
			cost = this.obj.transform.Find("Button/Cost").GetComponent<UILabel>();
			newSprite = this.obj.transform.Find("New").GetComponent<UISprite>();
		}
	}

	/// <summary>
	/// Filled by ShowRecoveryWindow from asset bundles before it shows the recovery window.
	/// </summary>
	public UnityEngine.Texture recoveryMajo;
	public UnityEngine.Texture recoveryMiru;
	/// <summary>
	/// Tutorial message overlay; InitTutorial creates it and OnClickMedalCoroutine hides it.
	/// </summary>
	public UnityEngine.GameObject meta1;

	public CommonButton backButton;
	/// <summary>
	/// Update copies this tween's local position onto every object in tweenObjArray each frame, so
	/// they all move together.
	/// </summary>
	public TweenPosition tweenPosition;
	public UnityEngine.GameObject[] tweenObjArray;

	public UnityEngine.GameObject tutorialCircle;
	public UnityEngine.GameObject handPosition;

	public UITexture hand;
	public UIPanel tutorialPanel;

	/// <summary>
	/// Read from PlayerPrefs on every access rather than cached, so a state written in OnClickQuest
	/// is seen by the next check.
	/// </summary>
	private int prologueState {
		get {
			return UnityEngine.PlayerPrefs.GetInt("prologueState", (int)PlayerPrefsState.NOT_SET);
		}
	}

	public void Update() {
		foreach (UnityEngine.GameObject obj in tweenObjArray) {
			obj.transform.localPosition = tweenPosition.transform.localPosition;
		}
	}

	public void Awake() {
		// Set here because Unity runs OnEnable before Start, and OnEnable already reads appData.
		appData = AppData.GetInstance();

		// The loading view opened here is closed when the last reward icon of a quest finishes
		// loading, when a quest's reward list is cut short, or by RefreshItems when no quest has
		// item rewards.
		WebAPIProcess.GetInstance().EnableLoadingView();
	}

	/// <summary>
	/// Called from OnEnable, so it runs on every enable. Each tutorial state disables the back
	/// button, and most show the pointing hand and highlight circle.
	/// </summary>
	private void InitTutorial() {
		if (prologueState == (int)PlayerPrefsState.SecondBattle) {
			backButton = gameObject.transform.Find("BackButton").GetComponent<CommonButton>();
			backButton.Disable();
		}

		if (prologueState == (int)PlayerPrefsState.TutorialPrisonFinish) {
			if (!SoundManager.GetInstance().currentBGM.isPlaying) {
				SoundManager.GetInstance().PlayBGM("03", 1f, true);
			}
			backButton = gameObject.transform.Find("BackButton").GetComponent<CommonButton>();
			backButton.Disable();
			meta1 = GameObject.Instantiate(
				AppMain.GetInstance().ResourceLoad("Prefabs/Prologue/QuestSelect1")
			);
			// Reparenting keeps the world scale, so the local scale is reset to 1 afterwards to
			// match the panel.
			meta1.transform.parent = this.tutorialPanel.gameObject.transform;
			meta1.transform.SetScale(1.0f, 1.0f, 1.0f);
			// Text
			UILabel metaText = meta1.gameObject.transform.Find("Background/Text").GetComponent<UILabel>();
			metaText.gameObject.transform.SetPosY(-30f);
			hand.gameObject.SetActive(true);
			this.tutorialCircle.SetActive(true);
		}

		if ((prologueState == (int)PlayerPrefsState.ChangingSoul1_1) || (prologueState == (int)PlayerPrefsState.ChangingSoul1_2)) {
			backButton = gameObject.transform.Find("BackButton").GetComponent<CommonButton>();
			backButton.Disable();
			hand.gameObject.SetActive(true);
			this.tutorialCircle.SetActive(true);
			// Moves the hand and circle to fixed heights for this step.
			this.handPosition.transform.SetPosY(650f);
			this.tutorialCircle.transform.SetPosY(260f);
		}

		if (prologueState == (int)PlayerPrefsState.TutorialRankup1) {
			if (!SoundManager.GetInstance().currentBGM.isPlaying) {
				SoundManager.GetInstance().PlayBGM("03", 1f, true);
			}
			backButton = gameObject.transform.Find("BackButton").GetComponent<CommonButton>();
			backButton.Disable();
			meta1 = GameObject.Instantiate(
				AppMain.GetInstance().ResourceLoad("Prefabs/Prologue/QuestSelect1")
			);
			meta1.transform.parent = this.tutorialPanel.gameObject.transform;
			meta1.transform.SetScale(1.0f, 1.0f, 1.0f);
			// Text
			UILabel metaText = meta1.gameObject.transform.Find("Background/Text").GetComponent<UILabel>();
			metaText.text = "ランクアップの説明をしておくね！\n\nソウルブックを開きましょう！";
			metaText.gameObject.transform.SetPosY(-30f);
			hand.gameObject.SetActive(true);
			this.tutorialCircle.SetActive(true);
		}

		if ((prologueState == (int)PlayerPrefsState.TutorialRankup2_1) || (prologueState == (int)PlayerPrefsState.TutorialRankup2_2)) {
			backButton = gameObject.transform.Find("BackButton").GetComponent<CommonButton>();
			backButton.Disable();
			hand.gameObject.SetActive(true);
			this.tutorialCircle.SetActive(true);
			this.handPosition.transform.SetPosY(650f);
			this.tutorialCircle.transform.SetPosY(260f);
		}
	}

	// Use this for initialization
	public void Start() {

		// Builds the rows before the recovery window and difficulty tabs are set up.
		RefreshItems();

		// 回復ウインドウを用意しておく
		recoveryWindow = GameObjectExtentions.Clone(recoveryObject, gameObject).GetComponent<RecoveryWindow>();
		// Recovery may change stamina, so the header label is rewritten whenever the window
		// closes.
		recoveryWindow.onClose = () => {
			staminaLabel.text = string.Format("{0}/{1}", appData.userData.stamina, appData.userData.staminaMax);
		};

		if (prologueState == (int)PlayerPrefsState.PrologueEnd) {
			SoundManager.GetInstance().PlayBGM("battle_rough01", 1.0f, true);
		}

		RefreshDifficultyButtons();

		// Relies on the enum order: any state before PrologueEnd counts as still in the prologue.
		if (prologueState < (int)PlayerPrefsState.PrologueEnd) {
			CommonButton button = this.recoveryButton.GetComponent<CommonButton>();
			if (button != null) {
				button.Disable();
			}
		}
	}

	public void OnDestroy() {
	}

	/// <summary>
	/// Loads the medal icon for medalId and shows medalGet only once the texture has arrived.
	/// </summary>
	public IEnumerator RefreshItemsMedalCoroutine(GameObject medalGet, long medalId) {
		var texture = medalGet.transform.FindChild("Image").GetComponent<UITexture>();
		yield return AssetLoadManager.Instance.LoadAssetBundle(string.Format("{0}.png", appData.masterMedals[medalId].medalIconFileName), typeof(Texture), true, (asset_name, asset) => {
			texture.mainTexture = asset as Texture;
			medalGet.SetActive(true);
		});
	}

	/// <summary>
	/// Same as the medal loader, but also places the icon at x = offset. When finish is true it
	/// closes the loading view opened in Awake.
	/// </summary>
	public IEnumerator RefreshItemsItemCoroutine(GameObject itemGet, long itemId, int offset, bool finish = false) {
		var texture = itemGet.transform.FindChild("Image").GetComponent<UITexture>();
		yield return AssetLoadManager.Instance.LoadAssetBundle(string.Format("{0}.png", appData.masterItems[itemId].itemFileName), typeof(Texture), true, (asset_name, asset) => {
			texture.mainTexture = asset as Texture;
			itemGet.gameObject.transform.SetPosX(offset);
			itemGet.SetActive(true);
			if (finish) {
				WebAPIProcess.GetInstance().DisableLoadingView();
			}
		});
	}

	/// <summary>
	/// Destroys the previously listed rows, then clones one row per quest of the current area,
	/// stacking them downward.
	/// </summary>
	public void RefreshItems() {
		// 現在のペインをすべて削除
		foreach (Item item in itemList) {
			Destroy(item.obj);
		}
		itemList.Clear();

		Vector3 pos = Vector3.zero;
		bool hasItems = false;
		MasterAreaData masterArea = appData.masterAreas[appData.backupData.currentAreaId];
		List<MasterQuestData> masterQuests = new List<MasterQuestData>(masterArea.masterQuests);
		areaLabel.text = masterArea.name;

		foreach (MasterQuestData q in masterQuests) {

			GameObject questInfo = GameObjectExtentions.Clone(questBase, scrollView.gameObject);
			Item item = new Item(questInfo);
			// チュートリアル中はタップ不可
			if ((prologueState == (int)PlayerPrefsState.TutorialPrisonFinish) || (prologueState == (int)PlayerPrefsState.TutorialRankup1)) {
				CommonButton button = questInfo.gameObject.transform.Find("Button").GetComponent<CommonButton>();
				button.isDisable = true;
			}

			// 表示項目: メダル
			if (q.medals.Length > 0) {
				long medalId = q.medals [0];

				GameObject medalGet = GameObjectExtentions.Clone(medalBase, questInfo.gameObject);
				medalGet.name = "medal";
				StartCoroutine(this.RefreshItemsMedalCoroutine(medalGet, medalId));
			}
			// 表示項目: アイテム
			if (q.items.Length > 0) {
				hasItems = true;
				// Icons are 65 apart. With a medal, up to 3 items start at -95 (-95, -30, 35).
				// Without one, up to 4 start at -160 (-160, -95, -30, 35). Extra items are not
				// shown.
				int offset = 0;
				int num = 0;
				if (q.medals.Length == 0) {
					offset = -160;
					num = 4;
				} else {
					offset = -95;
					num = 3;
				}
				for (int j = 0; j < q.items.Length; j++) {
					if (j == num) {
						WebAPIProcess.GetInstance().DisableLoadingView();
						break;
					}
					int posoffset = offset + j * 65;
					long itemId = q.items [j];
					GameObject itemGet = GameObjectExtentions.Clone(itemBase, questInfo.gameObject);
					itemGet.name = string.Format("item{0}", itemId);

					// Only the last item's coroutine gets finish = true. That branch is reached
					// only when every item fits, because the cut-off case breaks out first.
					if (j == (q.items.Length - 1)) {
						StartCoroutine (this.RefreshItemsItemCoroutine (itemGet, itemId, posoffset, true));
					} else {
						StartCoroutine (this.RefreshItemsItemCoroutine (itemGet, itemId, posoffset));
					}
				}
			}

			// A quest whose prerequisite is not cleared skips labeling, placement and listing. pos
			// is not advanced, so the next unlocked quest takes its slot.
			if (q.beforeQuestId != 0 && !appData.QuestRecordIsClear(q.beforeQuestId)) {
				continue;
			}

			QuestRecordData questRecord = null;
			appData.questRecords.TryGetValue(q.id, out questRecord);

			item.name.text = q.name;
			// Shown as a negative cost, e.g. stamina 10 becomes "-10".
			item.cost.text = string.Format("{0}", "-" + q.stamina);
			item.difficulty.text = string.Format("{0}", q.difficulty);
			// The "New" mark shows when there is no record or the quest was never played.
			item.newSprite.gameObject.SetActive(questRecord == null || questRecord.playCount == 0);

			// Stars below the evaluation are filled, e.g. evaluation 2 fills stars 1 and 2 and
			// leaves star 3 as background.
			int evaluation = questRecord == null ? 0 : questRecord.evaluation;
			for (int i = 0; i < item.ranks.Length; i++) {
				item.ranks[i].spriteName = i < evaluation ? "icon_star" : "icon_star_bg";
				item.ranks[i].MakePixelPerfect();
			}

			questInfo.transform.localPosition = pos;
			// Each unlocked row sits ITEM_SPACE (177) below the previous one: 0, -177, -354, and
			// so on.
			pos.y -= ITEM_SPACE;

			// The quest id becomes the row name. OnClickQuest parses it back with long.Parse, and
			// OnClickMedalCoroutine finds rows by these names.
			questInfo.name = q.id.ToString();
			questInfo.SetActive(true);
			itemList.Add(item);
		}

		if (!hasItems) {
			WebAPIProcess.GetInstance().DisableLoadingView();
		}

		// Scrolls back to the top after the content has changed.
		scrollView.ResetPosition();
	}

	/// <summary>
	/// Loads the two character textures one after the other, then shows the stamina window and fits
	/// both images to their native size at 0.8 scale. normalCall is passed on to
	/// RecoveryWindow.Show.
	/// </summary>
	private IEnumerator ShowRecoveryWindow(bool normalCall = false) {

		yield return AssetLoadManager.Instance.LoadAssetBundle("chara_02_laugh.png", typeof(Texture), true, (asset_name, asset) => {
			recoveryMajo = asset as Texture;
		});

		yield return AssetLoadManager.Instance.LoadAssetBundle("chara_03_laugh.png", typeof(Texture), true, (asset_name, asset) => {
			recoveryMiru = asset as Texture;
		});

		recoveryWindow.Show(RecoveryWindow.SubjectType.Stamina, null, normalCall);

		UITexture majo = recoveryWindow.gameObject.transform.Find("Window/Background/Subject/Stamina/Majo/Chara").GetComponent<UITexture>();
		majo.mainTexture = recoveryMajo;
		majo.width = recoveryMajo.width;
		majo.height = recoveryMajo.height;
		majo.gameObject.transform.SetScale(0.8f, 0.8f, 0.8f);
		majo.gameObject.transform.SetPosY(60f);

		UITexture miru = recoveryWindow.gameObject.transform.Find("Window/Background/Subject/Stamina/Miru/Chara").GetComponent<UITexture>();
		miru.mainTexture = recoveryMiru;
		miru.width = recoveryMiru.width;
		miru.height = recoveryMiru.height;
		miru.gameObject.transform.SetScale(0.8f, 0.8f, 0.8f);
		miru.gameObject.transform.SetPosY(60f);
	}

	public void OnClickQuest(GameObject obj) {
		MasterQuestData masterQuest = appData.masterQuests[long.Parse(obj.name)];
		// Tutorial progress: tapping any quest other than "1" advances to ChangingSoul1_2, and in
		// TutorialRankup2_1 any quest other than "1" and "2" advances to 2_2. This is saved even
		// if the stamina check below then stops the quest.
		if ((prologueState == (int)PlayerPrefsState.ChangingSoul1_1) && (obj.name.ToString() != "1")) {
			UnityEngine.PlayerPrefs.SetInt("prologueState", (int)PlayerPrefsState.ChangingSoul1_2);
			UnityEngine.PlayerPrefs.Save();
		}
		if ((prologueState == (int)PlayerPrefsState.TutorialRankup2_1) && (obj.name.ToString() != "1") && (obj.name.ToString() != "2")) {
			UnityEngine.PlayerPrefs.SetInt("prologueState", (int)PlayerPrefsState.TutorialRankup2_2);
			UnityEngine.PlayerPrefs.Save();
		}

		// With too little stamina, the recovery window opens instead and the quest does not start.
		if (appData.userData.stamina < masterQuest.stamina) {
			StartCoroutine(this.ShowRecoveryWindow());
			return;
		}

		StartCoroutine(this.OnClickQuestCoroutine(obj));
	}

	private IEnumerator OnClickQuestCoroutine(GameObject obj) {
		MasterQuestData masterQuest = appData.masterQuests[long.Parse(obj.name)];

		// リワード広告
		if (masterQuest.isBonusAd) {
			// The ad reward type depends on the row: 2 when it has no "medal" child, 3 when it
			// does.
			if (scrollView.transform.Find(obj.name.ToString() + "/medal") == null) {
				AdManager.GetInstance().InitAdColony(2);
				UnityEngine.PlayerPrefs.SetInt("AdRewardType", 2);
				UnityEngine.PlayerPrefs.SetInt("IsBonusAd", 1);
			} else {
				AdManager.GetInstance().InitAdColony(3);
				UnityEngine.PlayerPrefs.SetInt("AdRewardType", 3);
				UnityEngine.PlayerPrefs.SetInt("IsBonusAd", 1);
			}
		} else {
			UnityEngine.PlayerPrefs.SetInt("IsBonusAd", 0);
		}
		UnityEngine.PlayerPrefs.Save();

		// クエストのスタート前ドラマ取得
		// クエスト開始ドラマ
		appData.dramaScriptFilename = masterQuest.startDramaFileName;

		// Loads the quest's start drama script. Its result decides whether the Drama scene is
		// shown before BattleReady.
		yield return AssetLoadManager.Instance.LoadAssetBundle(string.Format("{0}.txt", appData.dramaScriptFilename), typeof(TextAsset), true, (asset_name, asset) => {

			// A drama file name with no asset only records an error; the current quest is not set
			// and the scene does not change.
			if (appData.dramaScriptFilename != null && asset == null) {
				AppMain.GetInstance().errorMessage = string.Format("存在しないリソース {0} を読み込みました。", appData.dramaScriptFilename);

				UnityEngine.Debug.Log(string.Format("存在しないリソース {0} を読み込みました。", appData.dramaScriptFilename));
			} else {

				TextAsset dramaScript = asset as TextAsset;
				appData.backupData.currentQuestId = masterQuest.id;
				appData.battleResult.areaId = masterQuest.areaId;
				appData.battleResult.questId = masterQuest.id;

				if (appData.dramaScriptFilename == null || dramaScript == null) {
					// The formation request is delayed by the scene-out delay plus the scene-in
					// duration, so it starts after the transition.
					WebAPIProcess.GetInstance().Begin(new WebAPI.Users.Formation.Get(), TransitionData.DEFAULT_SCENE_OUT.deray + TransitionData.DEFAULT_SCENE_IN.duration);

					AppMain.GetInstance().ChangeScene(AppMain.Scene.BattleReady, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DEFAULT_SCENE_IN, AppMain.SceneOption.KeepAlive, true, true, null);
				} else {
					SoundManager.GetInstance().StopBGM(TransitionData.DEFAULT_SCENE_OUT.duration);

					WebAPIProcess.GetInstance().Begin(new WebAPI.Users.Formation.Get(), TransitionData.DEFAULT_SCENE_OUT.deray + TransitionData.DEFAULT_SCENE_IN.duration);

					// Tells the Drama scene to continue to BattleReady when it finishes.
					appData.dramaNextScene = AppMain.Scene.BattleReady;
					AppMain.GetInstance().ChangeScene(AppMain.Scene.Drama, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DRAMA_SCENE_IN, AppMain.SceneOption.KeepAlive, true, false, null);
				}
			}
		});

	}

	public void OnClickRecovery() {
		// Example with staminaMax 100: stamina 20 passes false, while stamina 21 passes true.
		if (appData.userData.stamina <= appData.userData.staminaMax * 0.2f) {
			StartCoroutine(this.ShowRecoveryWindow()); // スタミナ20%以下は通常表示呼び出しへ
		} else {
			StartCoroutine(this.ShowRecoveryWindow(true)); // スタミナ20%以上は演出回数のみ表示呼び出しへ
		}
	}

	public void OnClickBack() {
		AppMain.GetInstance().ChangePrevScene(1);
	}

	public void OnClickDifficultyButton(GameObject obj) {
		// Any object other than the second tab selects the first tab.
		hardIsActive = (difficultyButtons[1].gameObject == obj);
		RefreshDifficultyButtons();
	}

	public void OnClickMedal() {
		StartCoroutine(this.OnClickMedalCoroutine());
		// The coroutine keeps running because this scene is kept alive. It waits out the scene-out
		// transition before changing the tutorial UI.
		AppMain.GetInstance().ChangeScene(AppMain.Scene.MedalListMain, AppMain.SceneOption.KeepAlive, true, null);
	}

	public IEnumerator OnClickMedalCoroutine() {
		yield return new WaitForSeconds(TransitionData.DEFAULT_SCENE_OUT.duration);

		if ((prologueState == (int)PlayerPrefsState.TutorialPrisonFinish) || (prologueState == (int)PlayerPrefsState.TutorialRankup1)) {
			meta1.SetActive(false);
			// Rows are found by their quest-id names set in RefreshItems. Row 5 is enabled only in
			// TutorialRankup1 and only if it exists, since a locked quest's row is never named.
			transform.Find("Area/Scroll View/2/Button").GetComponent<CommonButton>().Enable();
			transform.Find("Area/Scroll View/1/Button").GetComponent<CommonButton>().Enable();
			if ((prologueState == (int)PlayerPrefsState.TutorialRankup1) && (transform.Find("Area/Scroll View/5/Button") != null)) {
				transform.Find("Area/Scroll View/5/Button").GetComponent<CommonButton>().Enable();
			}
		}
	}

	private void RefreshDifficultyButtons() {
		// 選択変更したさいにラベル、ボタンの色などを変更
		difficultyButtonLabels [0].color = hardIsActive ? INACTIVE_DIFFICULTY_LABEL_COLOR : ACTIVE_DIFFICULTY_LABEL_COLOR;
		difficultyButtonLabels [1].color = hardIsActive ? ACTIVE_DIFFICULTY_LABEL_COLOR : INACTIVE_DIFFICULTY_LABEL_COLOR;
		difficultyButtons [0].spriteName = hardIsActive ? INACTIVE_DIFFICULTY_SPRITE_NAME : ACTIVE_DIFFICULTY_SPRITE_NAME;
		difficultyButtons [1].spriteName = hardIsActive ? ACTIVE_DIFFICULTY_SPRITE_NAME : INACTIVE_DIFFICULTY_SPRITE_NAME;
		difficultyButtons [0].depth = hardIsActive ? 1 : 3;
		difficultyButtons [1].depth = hardIsActive ? 3 : 1;
	}

	private void OnEnable() {
		// Ad reward type 1 is set up each time this scene becomes active; a quest tap may switch
		// it to 2 or 3.
		AdManager.GetInstance().InitAdColony(1);

		// エスケープスタックに追加
		AppMain.GetInstance().AddEscape(OnClickBack);

		staminaLabel.text = string.Format("{0}/{1}", appData.userData.stamina, appData.userData.staminaMax);
		userNameLabel.text = appData.userData.name; // プレイヤー名
		InitTutorial();
	}

	private void OnDisable() {
		AppMain.GetInstance().RemoveEscape(OnClickBack);
	}

	[SerializeField]
	private GameObject medalBase, itemBase;
	public UIScrollView scrollView;
	public UILabel areaLabel, staminaLabel, userNameLabel, questUseSutaminatLabel;
	public GameObject recoveryObject;
	public GameObject prefabPlayerInfoView;
	public UILabel[] difficultyButtonLabels;
	public UISprite[] difficultyButtons;
	public GameObject questBase;

	private AppData appData;
	/// <summary>
	/// Rows created by the last RefreshItems; the next call destroys them.
	/// </summary>
	private List<Item> itemList = new List<Item>();
	private RecoveryWindow recoveryWindow;
	public GameObject recoveryButton;
	private PlayerInfoView playerInfoView;

	//カラー情報
	private static UnityEngine.Color ACTIVE_DIFFICULTY_LABEL_COLOR = UnityEngine.Color.black;
	private static UnityEngine.Color INACTIVE_DIFFICULTY_LABEL_COLOR = UnityEngine.Color.white;

	//スプライト情報
	private static string ACTIVE_DIFFICULTY_SPRITE_NAME = "tab_active";
	private static string INACTIVE_DIFFICULTY_SPRITE_NAME = "tab";

	private bool hardIsActive;

	/// <summary>
	/// Vertical distance between quest rows.
	/// </summary>
	private static int ITEM_SPACE = 177;

}
