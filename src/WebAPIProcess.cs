/*
 * Sends queued web API requests one at a time, showing the busy indicator and the error,
 * maintenance and update windows around them. Callers queue requests with Begin or
 * BeginBackground. The Start coroutine sends the head of apiList and waits while it is busy. It
 * then resends it, puts an access-token request ahead of it, clears the queue, or on success
 * removes it and calls onFinished. An unretryable failure sets reqError, and the idle loop answers
 * that by returning to the title or splash scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Ionic.Zlib;
using UnityEngine.UI;

public class WebAPIProcess : MonoBehaviour {
	/// <summary>
	/// Once the queue empties, the busy indicator stays up until at least this many seconds have
	/// passed since it appeared.
	/// </summary>
	private const float BUSY_SHOW_DURATION = 1.0f;	// ビジー画面を表示しっぱなしにしない時間

	/// <summary>
	/// Resends allowed for a bad status code; the counter resets on success and when the limit is
	/// reached.
	/// </summary>
	private const int MAX_RETRY_REQ = 3;	// リトライ上限回数

	public bool	isMasterUpdate = false;	// マスター更新フラグ
	public bool	isForceUpdate = false;	// 強制アップデートフラグ
	public bool	isSuccess = true;
	private LinkedList<WebAPI.Base> apiList = new LinkedList<WebAPI.Base>();
	/// <summary>
	/// Cleared on the first timeout, which also turns on retry for that request; set again after
	/// each success.
	/// </summary>
	private bool enableDisplayTimeoutWindow = true;	// タイムアウトウィンドウを表示を可能化する

	[SerializeField]
	private CommonButton	buttonMaintenance;	// メンテナンスボタン
	[SerializeField]
	private CommonButton	buttonMasterUpdate;	// マスターアップデートボタン
	[SerializeField]
	private CommonButton	buttonForceUpdate;	// 強制アップデートボタン
	[SerializeField]
	private CommonButton	buttonErrorDefault;
	[SerializeField]
	private CommonButton	buttonErrorOk;
	[SerializeField]
	private CommonButton	buttonErrorNo;
	[SerializeField]
	private UIPanel			panel;
	[SerializeField]
	private CommonMask		mask;
	[SerializeField]
	private CommonWindow	errorWindow;
	[SerializeField]
	private CommonWindow	masterUpdateWindow;
	[SerializeField]
	private CommonWindow	forceUpdateWindow;
	[SerializeField]
	private CommonWindow	maintenanceWindow;
	[SerializeField]
	private UILabel			errorMessage;
	[SerializeField]
	private MeshRenderer	ssRenderer;
	[SerializeField]
	private Script_SpriteStudio_PartsRoot	ssBusy;
	private float			busyShowTime = 0.0f;	// ビジー画面を表示した時間
	/// <summary>
	/// Begin sets this and the busy loop counts it down. Once it is negative, the indicator appears
	/// at once for later requests until Begin sets it again.
	/// </summary>
	private float			busyShowDelay = 0.0f;
	/// <summary>
	/// BeginBackground sets this and an empty queue clears it; while it is set, no busy indicator
	/// appears.
	/// </summary>
	private bool			isBackgroud = false;	// トランザクションがバックグラウンドから実行されているか
	private int				retryReqCountOnStatusError = 0;	// ServerErrorなどのリトライ回数
	private bool			reqError = false;

	public void OnClickButtonForceUpdate()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_APP_ID");
	}

	public void OnClickButtonMaintenance()
	{
		// ウィンドウを閉じる
		this.maintenanceWindow.Hide();
		// メンテナンスウィンドウにあるのは
		// メンテナンス予定を見るボタンだけなので
		// 特に処理はなくていい
		Application.OpenURL("http://game.example/");
	}

	// マスターデータ更新ボタンが押された
	public void OnClickButtonMasterUpdate()
	{
		this.isMasterUpdate = false;
		this.masterUpdateWindow.Hide();

		// マスターリビジョンは最小のものを参照する
		if( PlayerPrefs.GetInt("prologueState", -1) == 99 ) {
			AppData.GetInstance().systemData.masterRevision = 0;

			WebAPI.Server.Post postSvr = new WebAPI.Server.Post();
			postSvr.onFinished = (WebAPI.Base api) => {
				if( AppMain.GetInstance().GetScene() == AppMain.Scene.Splash ) {
					// チュートリアルスキップで、データを作り直してから開始時
					AppMain.GetInstance().ChangeScene( AppMain.Scene.Splash, 
												  TransitionData.MYPAGE_OUT, 
												  TransitionData.WORLD_MAP_IN, 
												  AppMain.SceneOption.Destroy, 
												  true );
					
				}
				else {
					AppMain.GetInstance().ChangeScene( AppMain.Scene.TitleMain, 
												  TransitionData.MYPAGE_OUT, 
												  TransitionData.WORLD_MAP_IN, 
												  AppMain.SceneOption.Destroy, 
												  true );
				}
			};
			this.apiList.AddLast( postSvr );
		}
		else {
			AppMain.GetInstance().ChangeScene( AppMain.Scene.Splash, 
										  TransitionData.MYPAGE_OUT, 
										  TransitionData.WORLD_MAP_IN, 
										  AppMain.SceneOption.Destroy, true );
		}
	}

	/// <summary>
	/// ロードされた直後に通る
	/// </summary>
	void Awake() {
		// Load and GetInstance return this reference, so the most recently awakened processor is
		// the one in use.
		instance = this;
		// 深度を一番上にして
		// 背面ブラーが効いても
		// どんな時でも
		// 一番上に表示されるようにする
		panel.sortingOrder = 9000;
		// The busy animation draws 10 above the panel and the windows 20 above it, so they stack
		// over everything it covers.
		ssRenderer.sortingOrder = (panel.sortingOrder+10);

	}

	//====================================================================================
	// APIアクセストークンの取得

	/// <summary>
	/// アクセストークンの取得
	/// </summary>
	void getAccessToken ()
	{
		WebAPI.AccessToken.Get apiToken = new WebAPI.AccessToken.Get();
		// A new list is built with the token request first, so the head the Start loop was
		// handling now waits behind it and is resent afterwards.
		LinkedList<WebAPI.Base> apis = new LinkedList<WebAPI.Base>( this.apiList );	// 退避
		apis.AddFirst( apiToken );
		this.apiList = apis;
	}



	//========
	/// <summary> reqError == true の場合は强制的にtitle(stagging のみ splash) に戻る </summary>
	void MoveAtError() {

		AppMain	appMain	= AppMain.GetInstance();
		// Same prologueState check as the master update button: 99 goes to TitleMain, anything
		// else to Splash.
		if( PlayerPrefs.GetInt("prologueState", -1) == 99 ) {
			appMain.ChangeScene( AppMain.Scene.TitleMain, 
								 TransitionData.MYPAGE_OUT, 
								 TransitionData.WORLD_MAP_IN, 
								 AppMain.SceneOption.Destroy, true );
		}
		else {
			appMain.ChangeScene( AppMain.Scene.Splash, 
								 TransitionData.MYPAGE_OUT, 
								 TransitionData.WORLD_MAP_IN, 
								 AppMain.SceneOption.Destroy, true );
		}
	}

	//========
	IEnumerator Start() {
		while( true ) {
			// reqError is checked only while the queue is empty. MoveAtError then waits for any
			// scene change already under way.
			while( this.apiList.Count <= 0 ) {
				yield return null;

				if( this.reqError == true ) {
					this.reqError = false;
					DisableLoadingView();
					AppMain	appMain	= AppMain.GetInstance();
					while( appMain.isSceneChanging == true ) {
						yield return null;
					}
					MoveAtError();

				}

			}

			// The head stays in the list until it succeeds, so each continue below resends the
			// same request.
			WebAPI.Base api = this.apiList.First.Value;

			// request
			api.Request();

			// The wait ends when the request stops being busy, or on a timeout, which aborts it
			// and breaks out.
			while( true == api.isBusy ) {
				//---- 通信中ビジー表示
				if( false == this.ssBusy.gameObject.activeSelf
					&& false == this.isBackgroud )
				{
					this.busyShowDelay -= Time.deltaTime;
					if( this.busyShowDelay < 0.0f )
					{
						// 通信中ビジー表示
						EnableLoadingView();
						this.ssBusy.AnimationPlay(-1, -1, -1, 0.0f, Script_SpriteStudio_PartsRoot.PlayStyle.NO_CHANGE, string.Empty, int.MinValue, string.Empty, int.MaxValue);
						busyShowTime = Time.time;
					}
				}

				if( api.isTimeout() ) {
					// abort
					api.Abort();

					if( true == this.enableDisplayTimeoutWindow )
					{
						// タイムアウトウィンドウを非表示化する
						this.enableDisplayTimeoutWindow = false;

						// リトライ可能化
						api.enableRetryOnError = true;
					}

					break;
				}

				yield return null;
			}

			if( false == api.isValidStatusCode() ) {
				if( this.retryReqCountOnStatusError < MAX_RETRY_REQ ) {
					this.retryReqCountOnStatusError ++;
					// With MAX_RETRY_REQ at 3, a request can be sent four times before it is
					// marked failed and falls through to the error handling below.
					continue;
				} else {
					this.retryReqCountOnStatusError = 0;
					api.isSuccess = false;
					api.isFinished = true;
					api.isBusy = false;
				}
			} else {
				// Check maintenance.
				if(api.isMaintenance())
				{
					this.maintenanceWindow.Show(this.panel.sortingOrder+20, // mask
												this.panel.sortingOrder+20); // root

					// キューをすべてクリアして完全に受付を閉ざす
					this.apiList.Clear();

					// Ending the coroutine leaves any later Begin requests unsent in apiList, so
					// IsBusy keeps reporting true.
					yield break;
				}

				// 強制アップデートあるかどうか
				if(api.isForceUpdate())
				{
					this.isForceUpdate = true;
					this.forceUpdateWindow.Show(this.panel.sortingOrder+20, // mask
												this.panel.sortingOrder+20); // root
					// キューをすべてクリアする (受付は続ける): the head goes with it, and the queue waits idle for the
					// next request (no success branch).
					this.apiList.Clear();
					continue;
				}
				// マスター最新か
				else if(api.isLatestMaster() == false)
				{
					this.isMasterUpdate = true;
					this.masterUpdateWindow.Show(this.panel.sortingOrder+20, // mask
												 this.panel.sortingOrder+20); // root
				    // キューをすべてクリアする (受付は続ける): the update button's Server.Post is then the next request sent.
				    this.apiList.Clear();
					continue;
				}
				// AccessToken 取得
				else if( api.isValidAccessToken() == false){
					getAccessToken();
					continue;
				}
			}

			if( true == api.isSuccess ) {
				// API のエラー内容を送信する
				if( PlayerPrefs.GetString("apiErrorMessage", string.Empty) != string.Empty ) {
					WebAPI.Error.Post apiError = new WebAPI.Error.Post();
					apiError.errorMessage = PlayerPrefs.GetString("apiErrorMessage", string.Empty);
					if( PlayerPrefs.GetString("apiStackTrace", string.Empty) != string.Empty ) {
						apiError.stackTrace = PlayerPrefs.GetString("apiStackTrace", string.Empty);
					}
					
					this.apiList.AddLast( apiError );
					
					PlayerPrefs.DeleteKey("apiErrorMessage");
					PlayerPrefs.DeleteKey("apiStackTrace");
				}

				this.retryReqCountOnStatusError = 0;

				// remove
				this.apiList.RemoveFirst();

				this.enableDisplayTimeoutWindow = true;

				if( this.apiList.Count <= 0 ) {
					this.isBackgroud = false;

					//---- 通信中ビジー表示
					if( this.ssBusy.gameObject.activeSelf )
					{
						// の表示時間が足りないなら
						while( Time.time - this.busyShowTime < BUSY_SHOW_DURATION )
						{
							yield return null;
						}

						DisableLoadingView();
					}
				}

				api.isFinished = true;

				if( api.onFinished != null ) {
					api.onFinished( api );
				}
			}
			else {
				this.isSuccess = false;

				if( api.isTimeout() ) {
					if( api.enableRetryOnError ) {
						this.errorMessage.text = "通信エラーが発生しました\nリトライしますか？";
					}
					
					this.buttonErrorDefault.gameObject.SetActive(false);
					this.buttonErrorOk.gameObject.SetActive(true);
					this.buttonErrorNo.gameObject.SetActive(true);
				} else {
					Dictionary<string,System.Object> data = api.responseData as Dictionary<string,System.Object>;
					// The code comes from the response dictionary, or -1 when the response is not
					// a dictionary or has no errorCode. The next line either asks whether to retry
					// or says the app is returning to the title.
					this.errorMessage.text = System.String.Format( "エラーが発生しました\n\nエラーコード: {0}\n{1}\n{2}",
					                                               data != null && data.ContainsKey("errorCode")
					                                                 ? data.GetLong("errorCode")
					                                                 : -1,
					                                               api.enableRetryOnError
					                                                 ? "リトライしますか？"
					                                                 : "タイトルへ戻ります",
					                                               string.Empty );
					if (api.enableRetryOnError) {
						// リトライあるよ
						this.buttonErrorDefault.gameObject.SetActive(false);
						this.buttonErrorOk.gameObject.SetActive(true);
						this.buttonErrorNo.gameObject.SetActive(true);
					} else {
						// リトライないよ
						this.buttonErrorDefault.gameObject.SetActive(true);
						this.buttonErrorOk.gameObject.SetActive(false);
						this.buttonErrorNo.gameObject.SetActive(false);
					}
					
				}

				// Waits until a button handler hides the window, then clears the text so the next
				// failure starts empty.
				if( this.errorMessage.text != string.Empty ) {
					this.errorWindow.Show(this.panel.sortingOrder+20, // mask
									      this.panel.sortingOrder+20); // root
					while( this.errorWindow.gameObject.activeSelf ) {
						yield return null;
					}
					this.errorMessage.text = string.Empty;
				}

				if( !string.IsNullOrEmpty( api.errorMessage ) ) {
					AppDebug.LogError( api.errorMessage );

					// エラーメッセージとスタックトレースを記憶しておく
					PlayerPrefs.SetString("apiErrorMessage",api.errorMessage);
					if( api.stackTrace != string.Empty ) {
						PlayerPrefs.SetString("apiStackTrace",api.stackTrace);
					}
				}

				PlayerPrefs.Save();


				// With retry on, the head stays queued and is resent at the top of the loop.
				// Otherwise, the cleared queue plus reqError lead the idle loop to MoveAtError.
				if( api.enableRetryOnError ) {
					// retry
				} else {
					// キューをすべてクリアして完全に受付を閉ざす
					this.apiList.Clear();

					// メッセージ表示でタイトルに戻すように修正
					this.reqError = true;
				}
			}
		}
	}

	//--------
	/// <summary> 通信ローディング開始 </summary>
	public void EnableLoadingView()
	{
		AppMain.GetInstance().DisableEscape();
		AppMain.GetInstance().TouchDisable();

		this.mask.gameObject.SetActive(true);
		this.ssBusy.gameObject.SetActive(true);
	}

	//--------
	/// <summary> 通信ローディング終了 </summary>
	public void DisableLoadingView()
	{
		AppMain.GetInstance().EnableEscape();
		AppMain.GetInstance().TouchEnable();

		this.mask.gameObject.SetActive(false);
		this.ssBusy.gameObject.SetActive(false);
	}

	// 処理開始
	// Transaction list will have next APIs.
	public void Begin (WebAPI.Base api, float busyShowDelay = 0.0f) {
		// busyShowDelay covers the whole queue, not just this request, and each Begin call
		// replaces it.
		this.apiList.AddLast (api);

		this.busyShowDelay = busyShowDelay;
	}

	/// <summary>
	/// バックグラウンドで処理開始
	/// </summary>
	/// <param name="api">API.</param>
	public void BeginBackground (WebAPI.Base api) {
		this.apiList.AddLast (api);
		this.isBackgroud = true;
	}

	// 処理終了しているか
	public bool IsBusy () {
		// Stays true while the busy animation is held for its minimum display time after the queue
		// has emptied.
		return this.apiList.Count > 0 || this.ssBusy.gameObject.activeSelf;
	}

	// 正常に実行されたかどうか
	public bool IsSuccess () {
		return this.isSuccess;
	}

	/// <summary>
	/// エラーウィンドウのOKボタンが押された時
	/// </summary>
	public void OnClickErrorWindowOK() {
		this.errorWindow.Hide();
	}

	/// <summary>
	/// エラーウィンドウのデフォルトボタンが押されたとき
	/// </summary>
	public void OnClickErrorWindowDefault() {
		WebAPI.Base apiFirst = this.apiList.First.Value;
		// Turning retry off before hiding makes Start clear the queue and return to the title once
		// the window closes, instead of resending.
		apiFirst.enableRetryOnError = false;
		this.errorWindow.Hide();
	}

	static private WebAPIProcess	instance = null;
	static public WebAPIProcess Load( GameObject parent ) {
		if (null == WebAPIProcess.instance) {
			return ((GameObject)Resources.Load("Prefabs/WebAPIProcess")).Clone<WebAPIProcess>(parent);
		}
		else {
			return WebAPIProcess.instance;
		}
	}
	static public WebAPIProcess GetInstance () {
		return WebAPIProcess.instance;
	}
}
