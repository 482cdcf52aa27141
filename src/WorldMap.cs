/*
 * Builds and runs the world map screen. Awake clones one marker per master area, picks a starting
 * area and prepares the notice and stamina recovery windows. Start links each area to its
 * predecessor with a line, centers the view and, at prologue state 15, runs a click-driven
 * tutorial. Icon and cloud loading run as coroutines that share the WorldMapIconLoadComplete flag.
 * Each enable refreshes user data from the server and chooses between the notice and the login
 * bonus, and clicking an area stores it, zooms in and switches to quest selection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WorldMap : MonoBehaviour
{
	[SerializeField] private UIScrollView scrollView;
	[SerializeField] private UITexture background;

	[SerializeField] private GameObject objAreas;
	[SerializeField] private GameObject objBase;

	[SerializeField] private PlayerInfoView prefabPlayerInfoView;

	private PlayerInfoView playerInfoView;

	private AppData appData;

	#region WebView

	[SerializeField] private GameObject prefabWebViewWindow;

	private WebViewWindow webViewWindow;

	#endregion

	public UIPanel loginBonusPanel;
	public UIPanel tutorialPanel;
	public GameObject meta1;
	public GameObject cloudSet;

	private Dictionary<long, Area> areas;

	private Dictionary<long, MasterAreaData> drawLineAreas;

	public UILabel staminaLabel;

	// 体力回復用ウィンドウ.
	private RecoveryWindow recoveryWindow;
	public GameObject recoveryObject;
	public GameObject recoveryButton;
	public UILabel userNameLabel;

	public GameObject filter;

	public GameObject worldMapLine;
	public bool isStartAnimationFirstTime = true;

	public GameObject objSpine;
	public TweenPosition handTweenPosition;
	public GameObject[] handTweenObjArray;

	public GameObject tutorialCircle;
	public UITexture hand;
	public GameObject handPosition;

	public Texture recoveryMajo;
	public Texture recoveryMiru;
	public GameObject loginBonus;
	public bool isLoginBonusHourlies;

	private Script_SpriteStudio_DrawManagerView view2D;
	private bool WorldMapIconLoadComplete = false;	// ワールドマップアイコンの読み込みが完了したかどうか

	/// <summary>
	/// Each frame copies the tweened hand position onto every object in handTweenObjArray, so they
	/// all move with one TweenPosition.
	/// </summary>
	void Update () {
		// 手のアニメーション用
		GameObject[] testObjArray = handTweenObjArray;
		foreach( GameObject go in testObjArray ){
			go.transform.localPosition = handTweenPosition.transform.localPosition;
		}
	}

	//--------------------------------------------------------------------------------
	#region

	// ========================================
	private void Awake()
	{
		this.appData = AppData.GetInstance();
		
		filter.SetActive( true );

		this.view2D	= this.gameObject.transform.Find("View2D").GetComponent < Script_SpriteStudio_DrawManagerView >();

		// With no saved area, picks the lowest id among areas with no predecessor (beforeAreaId
		// 0); roots 10005 and 10001 give 10001.
		if (AppData.GetInstance().backupData.currentAreaId == 0)
		{
			foreach(MasterAreaData areaData in this.appData.masterAreas.Values)
			{
				if (areaData.beforeAreaId == 0)
				{
					if (AppData.GetInstance().backupData.currentAreaId > areaData.id || 
					    AppData.GetInstance().backupData.currentAreaId == 0)
					{
						AppData.GetInstance().backupData.currentAreaId = areaData.id;
					}
				}
			}
		}

		// areas maps each id to its marker and is read by CenterArea, ZoomIn and ShowWorldMapIcon;
		// drawLineAreas keeps only areas with a predecessor, for Start to draw lines. Add throws
		// on a repeated id.
		this.areas = new Dictionary<long, Area>();
		this.drawLineAreas = new Dictionary<long, MasterAreaData>();

		foreach(MasterAreaData areaData in this.appData.masterAreas.Values)
		{
			Area area = new Area(this.objBase, this.objAreas, areaData);
			this.areas.Add(areaData.id, area);
			if (areaData.beforeAreaId != 0) {
				this.drawLineAreas.Add(areaData.id, areaData);
			}
		}
		
		// The template is hidden after cloning, so only the per-area copies show.
		this.objBase.SetActive(false);

		// Off Apple platforms the notice web view is created, and closing it runs the login bonus
		// check. On Apple the community button is hidden and webViewWindow stays null, which
		// OnClickInformation checks.
		if (!AppMain.isApple())
		{
			GameObject webViewWindowObj = this.prefabWebViewWindow.Clone(this.gameObject);
			this.webViewWindow = webViewWindowObj.GetComponent<WebViewWindow>();
			this.webViewWindow.onClose = OnCloseNotifyWindow;
		}
		else
		{
			CommonButton commonButton = base.gameObject.transform.Find("CommuMene").gameObject.GetComponent<CommonButton>();
			commonButton.gameObject.SetActive(false);
		}

		GameObject recoveryWindowObj = this.recoveryObject.Clone(this.gameObject);
		this.recoveryWindow = recoveryWindowObj.GetComponent<RecoveryWindow>();
		// Closing the recovery window rewrites the stamina label as current/max.
		this.recoveryWindow.onClose = (delegate() {
			staminaLabel.text = AppData.GetInstance().userData.stamina + "/" + AppData.GetInstance().userData.staminaMax;
		});

		// チュートリアル進行中は回復ボタン押せないようにしとく
		if(PlayerPrefs.GetInt( "prologueState" ) < 99){
			// Any prologue state below 99 counts as an unfinished tutorial; only
			// OnClickAreaCoroutine writes 99.
			CommonButton button = this.recoveryButton.GetComponent<CommonButton>();
			if( button != null ){
				button.Disable();
			}
		}
	}

	/// <summary>
	/// Shows the hourly login bonus under loginBonusPanel when the last server result flagged it.
	/// It runs after the notice closes, or directly when no notice is shown, and keeps the instance
	/// in loginBonus for OnDisable to destroy.
	/// </summary>
	public void OnCloseNotifyWindow()
	{
		if(this.isLoginBonusHourlies){
			loginBonus = (GameObject)Instantiate(AppMain.GetInstance().ResourceLoad("Prefabs/LoginBonus"));
			loginBonus.transform.parent = loginBonusPanel.gameObject.transform;
			loginBonus.transform.SetScale( 1f, 1f, 1f );
		}
	}

	/// <summary>
	/// One map marker: a clone of the base object named by its area id, so other code finds its
	/// Point through the path Areas/&lt;id&gt;/Point.
	/// </summary>
	public class Area
	{
		public GameObject obj;
		public UISprite point;
		public UILabel name;
		public UISprite newSprite;
		public Area(GameObject objBase, GameObject objAreas, MasterAreaData areaData)
		{
			this.obj = objBase.Clone(objAreas);
			this.obj.name = areaData.id.ToString();
			
			this.point = this.obj.transform.Find("Point").GetComponent<UISprite>();


			// チュートリアル進行中はワールドマップの編集出来ないようにしとく
			if(PlayerPrefs.GetInt( "prologueState" ) == 15){
				this.obj.transform.Find("Point").GetComponent<BoxCollider>().enabled = false;
			}
			
			this.name = this.obj.transform.Find("Name/Label").GetComponent<UILabel>();
			this.name.text = areaData.name;

			this.obj.transform.localPosition = new Vector3(areaData.x, areaData.y, 0);

			// NEWラベル
			this.newSprite = this.obj.transform.Find("NewSprite").GetComponent<UISprite>();
			// New areas show a shrunken badge tilted by 10 degrees and offset from the point;
			// other areas hide it.
			if (areaData.isNew) {
				this.newSprite.gameObject.SetActive(true);

		       
		        this.newSprite.gameObject.transform.SetPos(-80, -15, 0);        
		        this.newSprite.gameObject.transform.localRotation = Quaternion.Euler(0, 0, 10);
				this.newSprite.gameObject.transform.SetScale(0.7f, 0.7f, 0.7f);
			}
			else {
				this.newSprite.gameObject.SetActive(false);
			}
		}
	}

	// ========================================
	void Start()
	{
		// 各エリアの点を線で結ぶ.
		this.gameObject.transform.Find("ScroolView/Areas").gameObject.SetActive(false);
		// For each area with a predecessor, scans all master areas for the id equal to
		// beforeAreaId and draws a line between the two positions; if no id matches, no line is
		// drawn.
		foreach(MasterAreaData areaData in this.drawLineAreas.Values)
		{
			foreach(MasterAreaData beforeAreaData in this.appData.masterAreas.Values){
				if(beforeAreaData.id == areaData.beforeAreaId ){
					// The line is configured through WorldMapLine.GetInstance(), and the new
					// instance is parented under the scroll view with its local coordinates kept.
					worldMapLine=(GameObject)Instantiate(AppMain.GetInstance().ResourceLoad("Prefabs/WorldMapLine"));
			 		WorldMapLine.GetInstance().From(areaData.x, areaData.y);
			 		WorldMapLine.GetInstance().To(beforeAreaData.x, beforeAreaData.y);
			 		
			 		// サブエリアだったらフラグたてる
			 		if(areaData.id >= 30000 && areaData.id < 40000){
			 			WorldMapLine.GetInstance().SetIsSub(true);
					}else{
						WorldMapLine.GetInstance().SetIsSub(false);
					} 
					worldMapLine.transform.SetParent(scrollView.gameObject.transform, false);
				}
			}
		}

		// Centers on the saved or chosen area; an id missing from areas throws
		// KeyNotFoundException.
		this.CenterArea(AppData.GetInstance().backupData.currentAreaId);

		// チュートリアル進行中はワールドマップの編集出来ないようにしとく
		if(PlayerPrefs.GetInt( "prologueState" ) == 15){
			// Tutorial step 15 locks scrolling and the side menus and shows the guide window. Each
			// click on it advances through SubQuestDescription1, 2 and 3 and then GoNext, and each
			// handler clears onClick before installing the next one.
			scrollView.GetComponent<UIScrollView>().enabled = false;
			this.gameObject.transform.Find("OtherMene").GetComponent<CommonButton>().Disable();
			this.gameObject.transform.Find("CommuMene").GetComponent<CommonButton>().Disable();
	
			// メタちゃんの登場
			meta1 = (GameObject)Instantiate(AppMain.GetInstance().ResourceLoad("Prefabs/Prologue/QuestSelect1"));

			meta1.transform.parent = tutorialPanel.gameObject.transform;
			meta1.transform.SetScale( 1f, 1f, 1f );
			meta1.transform.SetPosY(460f);

			// メタちゃんウィンドウのテキスト変更
			UILabel text = meta1.gameObject.transform.Find("Background/Text").GetComponent<UILabel>();
			text.text = "さぁ、次に進みましょう。";
			text.gameObject.transform.SetPosY(-50f);

			// メッセージ中アイコン表示
			UISprite waitIcon =  meta1.gameObject.transform.Find("WaitIcon").GetComponent<UISprite>();
			waitIcon.gameObject.SetActive(true);

			// ハンド時
			UITexture hand =  meta1.gameObject.transform.Find("HandPosition/Hand").GetComponent<UITexture>();
			hand.gameObject.SetActive(true);

			// ウィンドウのサークル時
			tutorialCircle.transform.SetPosXY(-78f, 0f);
			tutorialCircle.SetActive(true);

			QuestSelect1.GetInstance().eventListener.onClick = SubQuestDescription1;
		}

		// Icon loading and cloud loading run at the same time and coordinate through
		// WorldMapIconLoadComplete.
		StartCoroutine(ShowWorldMapIcon());
		StartCoroutine( this.AssetLoadCoroutine() );
	}

	void SubQuestDescription1( GameObject obj ){
		QuestSelect1.GetInstance().eventListener.onClick = null;
		// メタちゃんウィンドウのテキスト変更
		UILabel text = meta1.gameObject.transform.Find("Background/Text").GetComponent<UILabel>();
		text.text = "あら。\nこっちにも新しいエリアが出ているわ。";
		text.gameObject.transform.SetPosY(-30f);
		// ウィンドウのサークル時
		tutorialCircle.transform.SetPosXY(-260f, -55f);
		tutorialCircle.SetActive(true);
		QuestSelect1.GetInstance().eventListener.onClick = SubQuestDescription2;
	}

	void SubQuestDescription2( GameObject obj ){
		QuestSelect1.GetInstance().eventListener.onClick = null;
		// メタちゃんウィンドウのテキスト変更
		UILabel text = meta1.gameObject.transform.Find("Background/Text").GetComponent<UILabel>();
		text.text = "クエストを進めていくと、サブクエストを見つけることがあるの。";
		text.gameObject.transform.SetPosY(-30f);
		QuestSelect1.GetInstance().eventListener.onClick = SubQuestDescription3;
	}

	void SubQuestDescription3( GameObject obj ){
		QuestSelect1.GetInstance().eventListener.onClick = null;
		// メタちゃんウィンドウのテキスト変更
		UILabel text = meta1.gameObject.transform.Find("Background/Text").GetComponent<UILabel>();
		text.text = "あなたの持っているメダルと同じ獣人が潜んでいる気がするわ。\nあとで行ってみましょう。";
		text.gameObject.transform.SetPosY(-30f);
		QuestSelect1.GetInstance().eventListener.onClick = GoNext;
	}

	/// <summary>
	/// Final tutorial step: moves the circle and hand, hides the guide's wait icon and hand, and
	/// makes area 2's point the only clickable one.
	/// </summary>
	void GoNext( GameObject obj ){
		QuestSelect1.GetInstance().eventListener.onClick = null;
		// ウィンドウのサークル時
		tutorialCircle.transform.SetPosXY(-78f, 0f);
		handPosition.transform.SetPosXY(-55f, -180f);

		// ハンド時
		hand.gameObject.SetActive(true);

		// メタちゃんウィンドウのテキスト変更
		UILabel text = meta1.gameObject.transform.Find("Background/Text").GetComponent<UILabel>();
		text.text = "さぁ。次に進むわよ。";
		text.gameObject.transform.SetPosY(-50f);

		// メッセージ中アイコン非表示
		UISprite waitIcon =  meta1.gameObject.transform.Find("WaitIcon").GetComponent<UISprite>();
		waitIcon.gameObject.SetActive(false);

		// ハンド時
		UITexture metaHand =  meta1.gameObject.transform.Find("HandPosition/Hand").GetComponent<UITexture>();
		metaHand.gameObject.SetActive(false);

		// クエストクリック可に変更.
		this.gameObject.transform.Find("ScroolView/Areas/2/Point").GetComponent<BoxCollider>().enabled = true;
	}

	/// <summary>
	/// The bundle callback stores the prefab in cloudSet and hides view2D if icons are still
	/// loading. After the yield that prefab is instantiated under view2D at unit scale, so the
	/// callback must have run first.
	/// </summary>
	IEnumerator AssetLoadCoroutine() {

		yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(string.Format("cloud_set.prefab"), typeof(GameObject), true, delegate(string asset_name, Object asset) {
			cloudSet = asset as GameObject;
			
			// ワールドマップのアイコンがまだ表示されていなかったら.
			if(this.WorldMapIconLoadComplete == false){
				// クラウド非表示.
				this.view2D.gameObject.SetActive(false);
			}
		});
		// クラウドセットを生成.
		GameObject tmp = (GameObject)Instantiate(cloudSet, new Vector3(0,0,0), Quaternion.identity);
		tmp.transform.parent = view2D.transform;
		tmp.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	/*
	 * 炎魔王のアニメーション
	 */
	IEnumerator StartAnimation(GameObject spineObject) {
		// Polls the Animator every frame without end: whenever layer 0 is in stand, it fires
		// Attack and picks a random speed from 0.5 to 1.5, so the attacks repeat at varied pace.
		while( true )
		{
			Animator animator = spineObject.transform.GetComponent<Animator>();
			AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
			
			if (stateInfo.IsName("stand")) {
				animator.SetTrigger("Attack");
				animator.speed = UnityEngine.Random.Range(0.5f, 1.5f);
			}
			yield return null;
		}
	}

	/// <summary>
	/// Counts areas in dictionary enumeration order. While guideDungeonChainKill is false, the
	/// third area gets the monster instead of an icon.
	/// </summary>
	IEnumerator ShowWorldMapIcon()
	{
		int count = 0;
		foreach(Area area in this.areas.Values)
		{
			count++;

			if (count == 3 && !AppData.GetInstance().guideDungeonChainKill)
			{

				// The point loses its blinking tween and drops to alpha 0.01, so it stays in place
				// as the monster's parent but can barely be seen.
				UnityEngine.Transform point = this.gameObject.transform.Find("ScroolView/Areas/" + area.obj.name + "/Point");
				// 点滅を止める.
				Destroy(point.GetComponent<TweenColor>());
				// 表示される対象の見えない点を作成.
				point.GetComponent<UIWidget>().alpha = 0.01f;

				// 炎魔王のモンスターを召喚.
				this.objSpine = (GameObject)Instantiate(objSpine, new Vector3(0, 0, 0), Quaternion.identity);
				// The objSpine field now holds the new instance, not the serialized prefab.
				this.objSpine.transform.SetParent(point.gameObject.transform, true );
				this.objSpine.transform.SetScale( 35, 35, 35 );
				this.objSpine.transform.localRotation = Quaternion.Euler( 0, 180, 0 );
				this.objSpine.transform.SetPos( 0f, 0f, 0f );
				this.objSpine.AddComponent<BoxCollider>();
				
				// モンスターの青みを減らす.
				SkeletonRenderer renderer = this.objSpine.GetComponent<SkeletonRenderer>();
				var skeleton = renderer.skeleton;
				// Sets each color channel of the skeleton to 0.4, darkening it.
				skeleton.r = 0.4f;
				skeleton.g = 0.4f;
				skeleton.b = 0.4f;
				
				Destroy( this.objSpine.GetComponent< CharacterController >() );

			} else {

				// Only points with no sprite name get an icon from a bundle. Each load is awaited,
				// so icons appear one area at a time.
				if( area.point.spriteName == "" || area.point.spriteName == null ){
					
					yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(string.Format("WorldMapIcons/Icon_{0}.prefab", area.obj.name), typeof(GameObject), false, delegate(string asset_name, Object asset) {
						
						// A copy of the loaded prefab goes on the point; the asset itself stays out of the scene.
						GameObject objWorldMapIcon = (GameObject)Instantiate(asset);
						UnityEngine.Transform point = this.gameObject.transform.Find("ScroolView/Areas/" + area.obj.name + "/Point");
						
						objWorldMapIcon.transform.SetParent(point.gameObject.transform, false);
						objWorldMapIcon.transform.SetSize(new Vector2(71, 69));
						objWorldMapIcon.transform.SetPosXY(0, 0);
						
						// Sibling index 1 places the icon right after the point's first child.
						objWorldMapIcon.transform.SetSiblingIndex(1);
						
						objWorldMapIcon.SetActive(true);
					} );
				}
			}
		}

		// Set only after every area is handled; AssetLoadCoroutine reads it to decide whether to
		// hide the clouds.
		this.WorldMapIconLoadComplete = true;
		yield break;
	}

	#endregion

	//--------------------------------------------------------------------------------
	#region OnClickイベント

	private void TweenAlphaFinish()
	{
		// Hides the filter that Awake turned on.
		filter.SetActive( false );
	}

	/// <summary>
	/// Scrolls sideways to an area. Takes the marker's local x (held in y), clamps it to half the
	/// background width and then to ±862, then moves the scroll view by -x and the clip offset by
	/// +x. With width 2400 and x 1500, that gives 1200 and then 862. Does nothing while the panel
	/// is null.
	/// </summary>
	private void CenterArea(long areaId)
	{
		if (this.scrollView.panel != null)
		{
			// width/2 is integer division, so a width of 1725 gives 862.
			int width = this.scrollView.gameObject.transform.Find("Background").GetComponent<UITexture>().width;
			
			float y = this.areas[areaId].obj.transform.localPosition.x;
			
			if (y > width/2)
			{
				y = width/2;
			}
			else if (y < -(width/2))
			{
				y = -(width/2);
			}
			
			if ( y < -862f )
			{
				y = -862f;
			}
			
			if ( y > 862f )
			{
				y = 862f;
			}
			
			// Resets the scale that ZoomIn may have left near 5 before repositioning.
			this.scrollView.transform.localScale = Vector3.one;
			this.scrollView.transform.localPosition = new Vector3(-y, 0f, 0f);
			this.scrollView.panel.clipOffset = new Vector2(y, 0f);
		}
	}

	/// <summary>
	/// obj.name is the area id set in Area, so long.Parse and int.Parse throw if it is not numeric.
	/// currentAreaId must be set before ZoomIn starts, because ZoomIn reads it before its first
	/// yield. The quest list request waits for the map-out delay plus the black fade-in duration.
	/// </summary>
	public void OnClickArea(GameObject obj)
	{
		StartCoroutine(this.OnClickAreaCoroutine());

		AppData.GetInstance().backupData.currentAreaId = long.Parse(obj.name);

		StartCoroutine(this.ZoomIn());

		// クエスト一覧.
		WebAPI.Area.QuestList.Get api = new WebAPI.Area.QuestList.Get();
		api.areaId = int.Parse(obj.name);
		WebAPIProcess.GetInstance().Begin(api, TransitionData.WORLD_MAP_OUT.deray + TransitionData.NORMAL_BLACK_IN.duration);
		AppMain.GetInstance().ChangeScene(AppMain.Scene.QuestSelect, TransitionData.WORLD_MAP_OUT, TransitionData.NORMAL_BLACK_IN, AppMain.SceneOption.KeepAlive, true, true, null);
	}

	/// <summary>
	/// Re-enables every point's collider. After the map-out delay, if the tutorial is at step 15,
	/// it saves state 99 and restores scrolling and menus.
	/// </summary>
	private IEnumerator OnClickAreaCoroutine()
	{
		foreach(MasterAreaData areaData in this.appData.masterAreas.Values)
		{			
			// タップ可能にする.
			this.gameObject.transform.Find("ScroolView/Areas/" + areaData.id + "/Point").GetComponent<BoxCollider>().enabled = true;
		}

		yield return new WaitForSeconds(TransitionData.WORLD_MAP_OUT.deray);

		// チュートリアル消す.
		if(PlayerPrefs.GetInt( "prologueState" ) == 15){
			PlayerPrefs.SetInt( key: "prologueState", value: 99);
			PlayerPrefs.Save();
			tutorialPanel.gameObject.SetActive(false);
			scrollView.GetComponent<UIScrollView>().enabled = true;
			this.gameObject.transform.Find("OtherMene").GetComponent<CommonButton>().Enable();
			this.gameObject.transform.Find("CommuMene").GetComponent<CommonButton>().Enable();
		}
	}

	/// <summary>
	/// Over one second the scale goes from 1 to 5, while the offset reaches the area in 0.8 s
	/// because Lerp clamps t at 1. Multiplying by scale keeps the area centered as it grows; at 0.4
	/// s the scale is 2.6 and pos is halfway.
	/// </summary>
	private IEnumerator ZoomIn()
	{
		// Cache positions
		Vector3 fromPos = scrollView.transform.localPosition;
		Vector3 toPos = -this.areas[AppData.GetInstance().backupData.currentAreaId].obj.transform.localPosition;
		
		float elapsedTime = 0.0f;
		while (elapsedTime < 1.0f)
		{
			float scale = Mathf.Lerp(1.0f, 5.0f, elapsedTime/1.0f);
			Vector3 pos = Vector3.Lerp(fromPos, toPos, elapsedTime/0.8f);
			scrollView.transform.localPosition = pos * scale;
			scrollView.panel.clipOffset = -pos;
			scrollView.transform.localScale = Vector3.one * scale;
			yield return null;
			
			// Time advances after the yield, so the first frame uses t 0 and the last frame
			// applied stays just under scale 5.
			elapsedTime += Time.deltaTime;
		}
	}

	/// <summary>
	/// Opens the stamina window, then swaps in both character textures at their own sizes, scaled
	/// to 0.8 and raised by 60.
	/// </summary>
	private IEnumerator ShowRecoveryWindow( bool normalCall = false )
	{
		this.recoveryWindow.Show(RecoveryWindow.SubjectType.Stamina, null, normalCall);
		
		UITexture majo = this.recoveryWindow.gameObject.transform.Find("Window/Background/Subject/Stamina/Majo/Chara").GetComponent<UITexture>();
		majo.mainTexture = this.recoveryMajo;
		majo.width = this.recoveryMajo.width;
		majo.height = this.recoveryMajo.height;
		majo.gameObject.transform.SetScale(0.8f, 0.8f, 0.8f);
		majo.gameObject.transform.SetPosY(60);

		UITexture miru = this.recoveryWindow.gameObject.transform.Find("Window/Background/Subject/Stamina/Miru/Chara").GetComponent<UITexture>();
		miru.mainTexture = this.recoveryMiru;
		miru.width = this.recoveryMiru.width;
		miru.height = this.recoveryMiru.height;
		miru.gameObject.transform.SetScale(0.8f, 0.8f, 0.8f);
		miru.gameObject.transform.SetPosY(60);

		yield break;
	}	

	/// <summary>
	/// normalCall is true only when stamina is above 20% of max; with max 50, stamina 10 passes
	/// false and 11 passes true.
	/// </summary>
	public void OnClickRecovery()
	{
		if (AppData.GetInstance().userData.stamina <= AppData.GetInstance().userData.staminaMax*0.2f)
		{
			this.StartCoroutine(this.ShowRecoveryWindow());
		}
		else 
		{
			this.StartCoroutine(this.ShowRecoveryWindow(true));
		}
	}

	public void OnClickBack()
	{
		AppMain.GetInstance().ChangePrevScene(1);
	}

	/// <summary>
	/// With no web view, skips the notice and runs the login bonus check directly. Otherwise it
	/// opens the notice page built from the API server and the user's identity key.
	/// </summary>
	public void OnClickInformation()
	{
		if (this.webViewWindow == null)
		{
			this.OnCloseNotifyWindow();
			return;
		}
		this.webViewWindow.Show( null, Vector3.zero, "おしらせ", AppData.GetInstance().systemData.apiServer + "/informations/" + AppData.GetInstance().userData.identityKey );
	}

	#endregion

	#region Enable, Disable時の処理

	/// <summary>
	/// Runs on every return to the map: shows the menu, starts the MyPage and Medals requests,
	/// registers back handling and recenters the view.
	/// </summary>
	private void OnEnable()
	{
		MyMenu.GetInstance().Show();
		AdManager.GetInstance().InitAdColony( 1 );
		
		// usersmypage.
		WebAPI.Users.MyPage.Get usersMypage = new WebAPI.Users.MyPage.Get();
		usersMypage.onFinished = delegate(WebAPI.Base api)
		{
			this.staminaLabel.text = AppData.GetInstance().userData.stamina + "/" + AppData.GetInstance().userData.staminaMax;
			this.userNameLabel.text = AppData.GetInstance().userData.name;
			
			string time = AppData.GetInstance().userData.staminaRecoverTime;
			// staminaRecoverTime is read as fixed digit runs: four for the year, then two each for
			// month, day, hour, minute and second. A string shorter than 14 characters throws
			// ArgumentOutOfRangeException, and the local notification is scheduled for the parsed
			// time.
			System.DateTime staminaTime = new System.DateTime(int.Parse(time.Substring(0, 4)), int.Parse(time.Substring(4, 2)), int.Parse(time.Substring(6, 2)), int.Parse(time.Substring(8, 2)), int.Parse(time.Substring(10, 2)), int.Parse(time.Substring(12, 2)), 0);

			AppMain.GetInstance().SendLocalNotification(staminaTime);
		};
		WebAPIProcess.GetInstance().Begin(usersMypage, 0f);

		// Paired with RemoveEscape in OnDisable, so the back handler is registered only while the
		// map is enabled.
		AppMain.GetInstance().AddEscape(this.OnClickBack);

		SoundManager.GetInstance().PlayBGM("battle_rough01", 1f, true);
		
		// medals.
		WebAPI.Users.Medals.Get usersMedals = new WebAPI.Users.Medals.Get();
		// Reads the login bonus flags from the usersMypage request object captured above.
		usersMedals.onFinished = delegate(WebAPI.Base api)
		{
				// チュートリアルが一通り終わってたら、初回起動かどうかを調べる
				if(PlayerPrefs.GetInt( "prologueState" ) == 99){
					// 初回起動かどうかの確認.
					isLoginBonusHourlies = usersMypage.isLoginBonusHourlies;
					LoginBonus.voiceType = usersMypage.loginBonusHourliesType;
					
					// The first time per AppData instance, the notice opens after 0.75 s through
					// Invoke, which needs the method name spelled exactly; the bonus then waits
					// for the web view's onClose. Later enables check the bonus at once.
					if( AppData.GetInstance().bootNotice == false )
					{
						AppData.GetInstance().bootNotice = true;
						
						// インフォメーションWEBView.
						this.Invoke("OnClickInformation", 0.75f);	// 一瞬「おしらせ」が見えるので多少の遅延
					}
					else
					{
						this.OnCloseNotifyWindow();
					}
				} else {
					// チュートリアルが一通り終わっていなかったら、初回起動かどうかは調べない
					isLoginBonusHourlies = false;
				}
		};
		WebAPIProcess.GetInstance().Begin(usersMedals, 0f);
		
		this.CenterArea(AppData.GetInstance().backupData.currentAreaId);
	}

	private void OnDisable()
	{
		// Destroys the bonus made by OnCloseNotifyWindow and unregisters the back handler added in
		// OnEnable.
		Destroy(loginBonus);
		isStartAnimationFirstTime = false;
		MyMenu.GetInstance().Hide();
		AppMain.GetInstance().RemoveEscape(this.OnClickBack);
	}

	#endregion

	//--------------------------------------------------------------------------------
	#region OnClickイベント

	public void OnClickMedal()
	{
		AppMain.GetInstance().ChangeScene(AppMain.Scene.MedalListMain, AppMain.SceneOption.KeepAlive, true, null);
	}

	public void OnClickOther()
	{
		AppMain.GetInstance().ChangeScene(AppMain.Scene.OtherMain, AppMain.SceneOption.KeepAlive, true, null);
	}

	public void OnClickCommunity()
	{
		Application.OpenURL( "https://web.lobi.co/game/lostchild" );
	}
	
	/// <summary>
	/// Uses the same current/max format as the recovery window's onClose and the MyPage callback.
	/// </summary>
	private void UpdateStaminaLabels()
	{
		staminaLabel.text = AppData.GetInstance().userData.stamina + "/" + AppData.GetInstance().userData.staminaMax;
	}

	#endregion
}
