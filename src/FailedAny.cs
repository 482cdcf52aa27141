/*
 * Runs the quest-failed popup as a per-frame state machine. Start builds a delegate table indexed
 * by FailedState and a transparent black overlay, and Update calls the entry for failedState each
 * frame. The first state darkens the overlay, opens a window listing the drops and waits for a
 * button. Yes posts the quest-fail request, whose callback asks for my-page data and moves on to
 * an optional ad wait and a fade-out that ends by setting the manager to PauseLoop. No only closes
 * the window and cleans the pause after half a second.
 */
using UnityEngine;
using System;
using WebAPI.Users.Quest.Fail;
using UnityEngine.UI;

public class FailedAny : MonoBehaviour {
	public	Manager		manager;
	public	Pause		pause;
	/// <summary>
	/// Set by the my-page callback in RequestMyPage; FailedFadeOutEnd will not finish until it is
	/// true.
	/// </summary>
	private bool		isResponse;

	// 関数ポインタ用宣言＆テーブル
	private enum FailedState : int{
		/// <summary>
		/// Values double as indexes into taskTable, so their order must match the assignments in
		/// Start; MaxLength sizes the table.
		/// </summary>
		FailedItemWindowInit = 0,
		FailedItemWindowLoop,
		FailedRequestWait,
		FailedAdView,
		FailedFadeOutInit,
		FailedFadeOutLoop,
		FailedFadeOutEnd,
		FailedFadeOutClose,
		MaxLength,
	};
	delegate void failedFunction();
	private struct funcArray {
		public failedFunction funcTable;
	}
	/// <summary>
	/// One delegate per FailedState, filled in Start; Update indexes it with failedState, so a
	/// state with no entry would throw when invoked.
	/// </summary>
	private funcArray[] taskTable;

	private FailedState failedState;

	// 敗北エフェクト用ローディングオブジェクト
	private BaseLoadEffect		baseLoadEffectFailed;

	// フェードアウト用エフェクト
	private AssetEffect	assetFade;

	// 敗北画面上のオブジェクト
	private GameObject	objUiBlack;
	private GameObject	objFailed;
	private GameObject	objFailedWindow;

	// 敗北画面上のオブジェクトの調整用
	private Image		imageUiBlack;
	private Color		colorUiBlack = new Color( 1, 1, 1, 0 );

	// 敗北画面カウント
	private float		timer;

	// 広告の表示フラグ
	public	bool		isAdView;

	// Use this for initialization
	void Start () {
		taskTable = new funcArray[ (int)FailedState.MaxLength ];

		taskTable[(int)FailedState.FailedItemWindowInit].funcTable	= FailedItemWindowInit;
		taskTable[(int)FailedState.FailedItemWindowLoop].funcTable	= FailedItemWindowLoop;
		taskTable[(int)FailedState.FailedRequestWait].funcTable		= FailedRequestWait;
		taskTable[(int)FailedState.FailedAdView].funcTable			= FailedAdView;
		taskTable[(int)FailedState.FailedFadeOutInit].funcTable		= FailedFadeOutInit;
		taskTable[(int)FailedState.FailedFadeOutLoop].funcTable		= FailedFadeOutLoop;
		taskTable[(int)FailedState.FailedFadeOutEnd].funcTable		= FailedFadeOutEnd;
		taskTable[(int)FailedState.FailedFadeOutClose].funcTable	= FailedFadeOutClose;
		// Starting at the window set-up step makes the first Update build the popup.
		failedState = FailedState.FailedItemWindowInit;


		GameObject ttalpha = (GameObject)Resources.Load( "prefab/BattleUI/UIBlack" );

		// The overlay starts fully transparent under uiCanvas2; ColorControll components added
		// later animate imageUiBlack toward a target color.
		objUiBlack = Instantiate( ttalpha );
		objUiBlack.transform.SetParent( manager.uiCanvas2.transform, false );

		imageUiBlack = objUiBlack.GetComponent< Image >() as Image;
		imageUiBlack.color = new Color( 0, 0, 0, 0 );
	}

	// Update is called once per frame
	void Update () {
		// Runs exactly one state step per frame; a step that changes failedState takes effect on
		// the next frame.
		taskTable[(int)failedState].funcTable();
	}

	private void FailedItemWindowInit() {

		// Fades the overlay to a dark, mostly opaque tint over 0.42 s; the ColorControll is added
		// to the manager's object, not this one.
		ColorControll cc = manager.gameObject.AddComponent< ColorControll >();
		cc.image		= imageUiBlack;
		cc.targetColor	= new Color( 0, 0, 0.1f, 0.72f );
		cc.playTime		= 0.42f;


		objFailed = manager.ResourceLoad( "prefab/BattleUI/FaildWindow" );

		objFailedWindow = Instantiate( objFailed );
		objFailedWindow.transform.SetParent( manager.uiCanvas2.transform, false );
		objFailedWindow.transform.localPosition = new Vector3( 0, 144, 0 );
		// Zero scale lets the ScaleTo below grow the window to full size in 0.4 s.
		objFailedWindow.transform.SetScale( 0, 0, 0 );

		{
			// Only the Yes/No variant of the window is shown: the give-up button and Text1 are
			// hidden and Text is shown.
			GameObject	obj = objFailedWindow.transform.FindChild("ButtonGiveUp").gameObject;
			obj.SetActive(false);
			Text	text = objFailedWindow.transform.FindChild("Text").GetComponent< Text >() as Text;
			text.gameObject.SetActive(true);
			Text	text1 = objFailedWindow.transform.FindChild("Text1").GetComponent< Text >() as Text;
			text1.gameObject.SetActive(false);
		}

		{
			Button	button = objFailedWindow.transform.FindChild("ButtonYes").GetComponent< Button >() as Button;
			button.gameObject.SetActive(true);
			button.onClick.AddListener( OnClickYes );
		}
		{
			Button	button = objFailedWindow.transform.FindChild("ButtonNo").GetComponent< Button >() as Button;
			button.gameObject.SetActive(true);
			button.onClick.AddListener( OnClickNo );
		}

		iTween.ScaleTo( objFailedWindow, iTween.Hash( "x", 1.0f, "y", 1.0f, "time", 0.40f ));

		CreateItemView();

		// This loop state does nothing, so from here only OnClickYes or OnClickNo changes the
		// state.
		failedState = FailedState.FailedItemWindowLoop;
	}

	private void FailedItemWindowLoop() {

	}

	/// <summary>
	/// Idle while the fail request is in flight; the POST callback in OnClickYes moves the state
	/// on.
	/// </summary>
	private void FailedRequestWait() {

	}

	private void FailedAdView() {

		// Leaves when the manager reports the ad closed, or after 15 s of accumulated timer as a
		// fallback; timer is shared with the fade and close states.
		if( manager.isAdClose ) {
			failedState = FailedState.FailedFadeOutInit;
		}
		timer += Time.deltaTime;
		if( timer > 15 ) {
			timer = 0;
			failedState = FailedState.FailedFadeOutInit;
		}
	}

	private void FailedFadeOutInit() {

		// The fade effect is added to this object; FailedFadeOutEnd later waits for this reference
		// to read as null.
		assetFade = gameObject.AddComponent< AssetEffect >() as AssetEffect;

		assetFade.prefabName	= "SPFXlc_blackin_dis.prefab";
		assetFade.gui			= true;

		assetFade.Play();

		failedState = FailedState.FailedFadeOutLoop;
	}

	private void FailedFadeOutLoop() {
		
		timer += Time.deltaTime;
		// After 0.95 s a new UIBlack overlay is stored on the manager as uiBlack and named
		// Develop; Term does not destroy it, so the screen stays covered after this component
		// goes.
		if( timer > 0.95f ) {
			timer = 0;
			manager.objUIBlack = manager.ResourceLoad( "prefab/BattleUI/UIBlack" );

			manager.uiBlack = Instantiate( manager.objUIBlack );
			manager.uiBlack.name = "Develop";
			manager.uiBlack.transform.SetParent( manager.uiCanvas2.transform, false );

			failedState = FailedState.FailedFadeOutEnd;
		}
	}

	private void FailedFadeOutEnd() {

		// Needs both the fade effect gone and the my-page response from RequestMyPage; until then
		// this state repeats every frame.
		if( assetFade == null && isResponse ) {
			Term();
			return;
		}
	}

	private void FailedFadeOutClose() {
		
		timer += Time.deltaTime;
		// Holds 0.5 s so the scale-out and overlay fade started in OnClickNo can play before the
		// objects are destroyed.
		if( timer < 0.50f ) {
			return;
		}

		pause.Clean();
		Destroy( objUiBlack );
		Destroy( objFailedWindow );
		Destroy( this );
	}

	private void Term() {
		// Hands control back to the manager's PauseLoop state, then removes the overlay, the
		// window and this component.
		manager.mainState = Manager.MainState.PauseLoop;
		Destroy( objUiBlack );
		Destroy( objFailedWindow );
		Destroy( this );
	}

	private void OnClickYes () {
		// With ads enabled, loads the interstitial, hides the status bar, sets isAdView and plays
		// the failed effect at three times scale.
		if(manager.isAdOpen){

			ADGUnitySDK.loadInterADG();
			ADGUnitySDK.hideStatusBar();
			isAdView = true;

			baseLoadEffectFailed = gameObject.AddComponent<AssetEffect>();
			baseLoadEffectFailed.prefabName = "SPFXlc_failed.prefab";
			baseLoadEffectFailed.scale = new Vector3(3.0f, 3.0f, 3.0f);
			baseLoadEffectFailed.position = new Vector3(0.0f, 5.0f, 0.0f);
			baseLoadEffectFailed.Play();
		}

		// Clearing the Yes listeners keeps a second tap from sending the fail request again.
		objFailedWindow.transform.FindChild("ButtonYes").GetComponent<Button>().onClick.RemoveAllListeners();

		POST api = new POST();
		api.areaId	= (int)manager.appData.battleResult.areaId;
		api.questId	= (int)manager.appData.battleResult.questId;
		// Runs when the request finishes: starts the my-page refresh and picks the ad wait or a
		// direct fade-out depending on manager.isAdOpen.
		api.onFinished = (WebAPI.Base resAPI) => 
		{
			RequestMyPage();
			if( manager.isAdOpen ) {
				failedState = FailedState.FailedAdView;
			}else {
				failedState = FailedState.FailedFadeOutInit;
			}
		};

		WebAPIProcess.GetInstance ().Begin(api);

		SoundManager.GetInstance ().StopBGM (1.0f);
		SoundManager.GetInstance ().PlaySE ("001_se_ui_go", true);

		iTween.ScaleTo( objFailedWindow, iTween.Hash( "x", 0.0f, "y", 0.0f, "time", 0.40f ));

		// Waits idle until the callback above changes the state.
		failedState = FailedState.FailedRequestWait;

		ColorControll cc = manager.gameObject.AddComponent< ColorControll >();
		cc.image		= imageUiBlack;
		// Fades the overlay back to fully transparent while the window shrinks away.
		cc.targetColor	= new Color( 0, 0, 0.2f, 0 );
		cc.playTime		= 0.42f;
	}
	private void OnClickNo () {
		SoundManager.GetInstance ().PlaySE ("001_se_ui_go", true);

		iTween.ScaleTo( objFailedWindow, iTween.Hash( "x", 0.0f, "y", 0.0f, "time", 0.40f ));

		ColorControll cc = manager.gameObject.AddComponent< ColorControll >();
		cc.image		= imageUiBlack;
		cc.targetColor	= new Color( 0, 0, 0.2f, 0 );
		cc.playTime		= 0.42f;

		// No request is sent on this path, and FailedFadeOutClose tears down without setting
		// PauseLoop.
		failedState = FailedState.FailedFadeOutClose;
	}

	private void CreateItemView() {
		
		RectTransform rtContent = objFailedWindow.transform.FindChild("DropItemView").transform.FindChild("ScrollView").transform.FindChild("Vertical") as RectTransform;

		int	nodeNum = manager.goldItemView.itemIds.Count + manager.goldItemView.dropMedals.Count;

		if( nodeNum != 0 ) {
			// Each Node prefab holds four icons, so this is the row count rounded up: 5 icons give
			// 5/4+1 = 2 rows; 8 give 8/4+1 = 3, reduced to 2 because 8%4 is 0.
			int	nodeMax = nodeNum / 4 + 1;
			if( ( nodeNum %4 ) == 0 ) {
				nodeMax--;
			}
			// isMedal false means medals are still being placed; with no medals it starts true and
			// only item ids are shown.
			bool isMedal = false;

			if( manager.goldItemView.dropMedals.Count == 0 ) {	// 記念メダルがない場合
				isMedal = true;
			}

			int		itemCount = 0;
			GameObject	objNode = manager.ResourceLoad( "prefab/BattleUI/Node" );
			GameObject[]	objNodeTable = new GameObject[ nodeMax ];

			for( int i = 0;i < objNodeTable.Length;i++ ) {
				objNodeTable[i] = Instantiate( objNode );
				objNodeTable[i].transform.SetParent( rtContent, false );

				for( int j = 0;j < 4;j++ ) {
					GameObject	obj = objNodeTable[i].transform.FindChild( string.Format("ImageItem{0}",j) ).gameObject;
					ImageItem	imageItem = obj.GetComponent< ImageItem >();
					imageItem.manager = manager;

					if( isMedal == false ) {	// 記念メダル
						Debug.LogWarning( string.Format( "{0}.png", manager.appData.masterMedals[manager.goldItemView.dropMedals[itemCount]].medalIconFileName ) );
						imageItem.SetTexture( string.Format( "{0}.png", manager.appData.masterMedals[manager.goldItemView.dropMedals[itemCount]].medalIconFileName ) );
					}else {	// 記念メダルがない場合
						imageItem.SetTexture( string.Format( "{0}.png", manager.appData.masterItems[manager.goldItemView.itemIds[itemCount]].itemFileName ) );
					}

					itemCount++;

					// With 3 medals and 2 items: row 0 shows medals 0 to 2, itemCount reaches 3 so
					// it resets to 0 and switches to items, and slot 3 shows item 0; row 1 shows
					// item 1 and then breaks, leaving its last three slots as the prefab has them.
					if( isMedal == false ) {	// 記念メダル
						if( itemCount >= manager.goldItemView.dropMedals.Count ) {
							itemCount = 0;
							isMedal = true;
							if( manager.goldItemView.itemIds.Count == 0 ) {
								break;
							}
						}
					}else {	// 記念メダルがない場合
						if( itemCount >= manager.goldItemView.itemIds.Count ) {
							break;
						}
					}
				}
			}
		}

		GameObject scObject = objFailedWindow.transform.FindChild("DropItemView").transform.FindChild("ScrollView").gameObject;

		// Mask and ScrollRect are turned off after filling, so the list neither clips nor scrolls.
		scObject.GetComponent<Mask>().enabled = false;
		scObject.GetComponent<ScrollRect>().enabled = false;
	}

	private void RequestMyPage() {

		// Fires a quest-list request for the saved current area with no callback, then a my-page
		// request whose callback sets isResponse.
		WebAPI.Area.QuestList.Get	req = new WebAPI.Area.QuestList.Get();
		req.areaId	 = (int)AppData.GetInstance().backupData.currentAreaId;
		WebAPIProcess.GetInstance().Begin( req );

		WebAPI.Users.MyPage.Get api = new WebAPI.Users.MyPage.Get ();
		api.onFinished = (WebAPI.Base resAPI) => 
		{
			isResponse = true;
		};
		WebAPIProcess.GetInstance().Begin (api);
	}
}
