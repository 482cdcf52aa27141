/*
 * Runs the battle-failed sequence as a state machine stepped once per frame through a function
 * table. It plays a jingle and an effect and waits for them, then gives an ad time to show. After
 * that it fades the screen, reports the failure to the server, and destroys itself once the
 * follow-up request answers. Each state function moves failedState forward itself, and all states
 * share timer. With isKerberos set, both requests are skipped and the sequence ends after the
 * fade.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.InteropServices;

public class Failed : MonoBehaviour
{
	/** マネージャー */
	public	Manager		manager;	/** マネージャ */
	
	protected enum FailedState : int
	{
		FailedLoadWait = 0,			// ロード待ち
		FailedLoop,					// 全体の処理終了待ち
		FailedItemWindowInit,		// アイテムウィンドウ初期化
		FailedItemWindowLoop,		// アイテムウィンドウループ
		FailedAdView,				// 広告再生
		FailedFadeOutInit,			// フェードアウトの初期化待ち
		FailedFadeOutLoop,			// フェードアウト
		FailedFadeOutEnd,			// フェードアウトの最後。レスポンス待ち
		FailedRequestWait,			// レスポンス
		
		MaxLength,
	}

	protected delegate void failedFunction();
	
	[StructLayout(LayoutKind.Sequential)]
	protected struct funcArray
	{
		public failedFunction funcTable;
	}


	/** 失敗演出エフェクト */
	private	BaseLoadEffect	baseLoadEffectFailed;

	/** 画面外へフェードさせるために追加 */
	private	BaseLoadEffect	baseLoadEffectFade;
	
	/** ジングルの時間記録 */
	private	float			seLength;
	/// <summary>
	/// Reset only when leaving FailedLoop and FailedFadeOutLoop, so other states keep counting from
	/// the previous value.
	/// </summary>
	private float			timer;
	
	private GameObject		objFailed;
	private	GameObject		objFailedWindow;
	
	/// <summary>
	/// Set by the MyPage callback, or at once for Kerberos; FailedRequestWait ends the sequence
	/// when it turns true.
	/// </summary>
	private	bool			isResponse		= false;
	public	bool			isAdView		= false;
	
	protected funcArray[]	taskTable;
	protected FailedState	failedState		= FailedState.FailedLoadWait;

	public	bool isKerberos = false;


	void Start()
	{
		// function init
		taskTable = new funcArray[(int)FailedState.MaxLength];
		taskTable[(int)FailedState.FailedLoadWait].funcTable		= this.FailedLoadWait;
		taskTable[(int)FailedState.FailedLoop].funcTable			= this.FailedLoop;
		taskTable[(int)FailedState.FailedItemWindowInit].funcTable	= this.FailedItemWindowInit;
		taskTable[(int)FailedState.FailedItemWindowLoop].funcTable	= this.FailedItemWindowLoop;
		taskTable[(int)FailedState.FailedAdView].funcTable			= this.FailedAdView;
		taskTable[(int)FailedState.FailedFadeOutInit].funcTable		= this.FailedFadeOutInit;
		taskTable[(int)FailedState.FailedFadeOutLoop].funcTable		= this.FailedFadeOutLoop;
		taskTable[(int)FailedState.FailedFadeOutEnd].funcTable		= this.FailedFadeOutEnd;
		taskTable[(int)FailedState.FailedRequestWait].funcTable		= this.FailedRequestWait;
		

		// BGM、環境音停止 judgeではBGMだけだった
		SoundManager.GetInstance().StopBGM(1f);

		// 失敗ジングル
		SoundManager.SEData se	= SoundManager.GetInstance().LoadSE("034_jingle_bttl_failed");
		
		SoundManager.GetInstance().PlaySE("034_jingle_bttl_failed", false, false);
		// The clip length in seconds is the minimum wait in FailedLoop.
		seLength = se.clip.length;
		
		baseLoadEffectFailed									= gameObject.AddComponent<AssetEffect>();
		baseLoadEffectFailed.prefabName							= "SPFXlc_failed.prefab";
		baseLoadEffectFailed.scale								= new Vector3(3,3,3);
		baseLoadEffectFailed.position							= new Vector3(0,5,0);
		baseLoadEffectFailed.Play();
	}

	void Update()
	{
		// 下記状態遷移
		taskTable[(int)failedState].funcTable();
	}

	void FailedLoadWait()
	{
		// This state runs for one frame only.
		if(manager.isAdOpen)
		{
			ADGUnitySDK.loadInterADG();
			ADGUnitySDK.hideStatusBar();
			isAdView	= true;
		}

		failedState = FailedState.FailedLoop;
	}
	

	void FailedLoop()
	{

		timer += Time.deltaTime;
		// A 15 s cap; normally the state leaves once the jingle length has passed and the failed
		// effect's reference reads null.
		if(15f < timer)
		{
			// 強制的に
			timer	= 0;
			failedState	= FailedState.FailedAdView;
			return;
		}

		if(seLength < timer)
		{
			// ジングルとエフェクトの終了待ち
			if(baseLoadEffectFailed == null)
			{
				timer = 0;
				failedState	= FailedState.FailedAdView;
				return;
			}
		}
	}

	void FailedItemWindowInit()
	{
		objFailed		= manager.ResourceLoad("prefab/BattleUI/FaildWindow");
		objFailedWindow	= GameObject.Instantiate(objFailed) as GameObject;
		objFailedWindow.transform.SetParent(manager.uiCanvas2.transform,false);

		Button btnGiveUp = objFailedWindow.transform.FindChild("ButtonGiveUp").GetComponent<Button>();
		btnGiveUp.onClick.AddListener(OnClickGiveUp);


		// アイテム見ちゃおう予定
		RectTransform rectTransform = objFailedWindow.transform.FindChild("DropItemView").transform.FindChild("ScrollView").transform.FindChild("Vertical") as RectTransform;

		int i;

		int itemLength = manager.goldItemView.itemIds.Count + manager.goldItemView.dropMedals.Count;

		// なんかあったら描画する
		if(itemLength != 0)
		{
			// アイテム生成
			int nodeLength		= itemLength / 4 + 1;

			if( (itemLength % 4) == 0)
			{
				nodeLength--;
			}

			bool isMedal		= false;

			// isMedal false means medals are drawn; medals come first, and with no medals the loop
			// starts on items.
			if(manager.goldItemView.dropMedals.Count == 0)
			{
				isMedal = true;
			}

			int itemNo			= 0;
			GameObject objNode	= manager.ResourceLoad("prefab/BattleUI/Node");
			GameObject[] objItem	= new GameObject[nodeLength];
			for(i = 0; i < objItem.Length; i++)
			{
				objItem[i]								= GameObject.Instantiate(objNode) as GameObject;
				objItem[i].transform.SetParent(rectTransform,false);
				for(int j = 0; j < 4; j++)
				{
					// ImageItemを取得
					GameObject obj						= objItem[i].transform.FindChild(string.Format("ImageItem{0}",j)).gameObject;
					ImageItem imageItem					= obj.GetComponent<ImageItem>();
					imageItem.manager					= manager;	// クリック時に拾う用
					if(isMedal == false)
					{
						imageItem.SetTexture(string.Format("{0}.png",manager.appData.masterMedals[manager.goldItemView.dropMedals[itemNo]].medalIconFileName) );
					}
					else
					{
						imageItem.SetTexture(string.Format("{0}.png",manager.appData.masterItems[manager.goldItemView.itemIds[itemNo]].itemFileName) );
					}
					
					itemNo++;

					// After the last medal the index restarts at 0 for items; after the last item
					// the row stops filling and its remaining slots are left untouched.
					if(isMedal == false)
					{
						if(itemNo >= manager.goldItemView.dropMedals.Count)
						{
							// アイテム変更
							itemNo	= 0;
							isMedal = true;
						}
					}
					else
					{
						// アイテム追い付いた
						if(itemNo >= manager.goldItemView.itemIds.Count)
						{
							break;
						}
					}
				}
			}
		}

		failedState = FailedState.FailedItemWindowLoop;
	}


	void FailedItemWindowLoop()
	{

	}


	/// <summary>
	/// Any of four conditions leaves this state: the ad closed, no ad opened, Kerberos, or timer
	/// past 15 s, counted from the reset in FailedLoop.
	/// </summary>
	void FailedAdView()
	{
		// 終わってたら終了します
		if(manager.isAdClose)
		{
			failedState	= FailedState.FailedFadeOutInit;
		}

		// 終わってたら終了します
		if(manager.isAdOpen == false)
		{
			failedState	= FailedState.FailedFadeOutInit;
		}

		// ケルベロスの場合
		if(isKerberos)
		{
			failedState	= FailedState.FailedFadeOutInit;
		}

		// 予備のタイマー
		timer += Time.deltaTime;
		if(15f < timer)
		{
			failedState	= FailedState.FailedFadeOutInit;
		}
	}

	void FailedFadeOutInit()
	{
		baseLoadEffectFade										= gameObject.AddComponent<AssetEffect>();
		baseLoadEffectFade.prefabName							= "SPFXlc_blackin_dis.prefab";
		baseLoadEffectFade.gui									= true;
		baseLoadEffectFade.Play();

		// Two chained requests: the fail POST, then MyPage in its callback; isResponse turns true
		// only after the second one answers.
		if(isKerberos == false)
		{
			WebAPI.Users.Quest.Fail.POST post	= new WebAPI.Users.Quest.Fail.POST();
			
			post.areaId										= (int)manager.appData.battleResult.areaId;
			post.questId										= (int)manager.appData.battleResult.questId;
			
			post.onFinished = (api) => {
				// マイページリクエスト
				RequestMyPage();
			};
			
			// API
			WebAPIProcess.GetInstance().Begin(post,0);
			
			failedState = FailedState.FailedFadeOutLoop;
		}
		else
		{
			isResponse = true;
			failedState = FailedState.FailedFadeOutLoop;
		}
	}

	void FailedFadeOutLoop()
	{
		timer += Time.deltaTime;
		// timer is not reset on entry, so its value from FailedAdView counts toward 0.95.
		if(0.95f < timer)
		{
			// 強制的に
			timer = 0;
			// The black overlay is stored on manager and parented to uiCanvas2, so it remains
			// after Term.
			manager.objUIBlack	= manager.ResourceLoad("prefab/BattleUI/UIBlack");	// ブラックフェード
			manager.uiBlack = GameObject.Instantiate(manager.objUIBlack) as GameObject;
			manager.uiBlack.name = "Develop";
			manager.uiBlack.transform.SetParent(manager.uiCanvas2.transform,false);

			failedState	= FailedState.FailedFadeOutEnd;
		}
	}

	void FailedFadeOutEnd()
	{
		// Moves on as soon as the fade effect's reference reads null, or after 7 s counted from
		// the reset above.
		if(baseLoadEffectFade == null)
		{
			failedState	= FailedState.FailedRequestWait;
			return;
		}


		timer += Time.deltaTime;
		if(7f < timer)
		{
			// 強制的に
			failedState	= FailedState.FailedRequestWait;
			return;
		}
	}

	void FailedRequestWait()
	{
		if(isResponse == true)
		{
			Term();
		}
	}

	void Term()
	{
		Destroy(objFailedWindow);
		Destroy(objFailed);
		Destroy(this);
	}

	/// <summary>
	/// ボタンクリック
	/// </summary>
	void OnClickGiveUp()
	{
		Button btnGiveUp	= objFailedWindow.transform.FindChild("ButtonGiveUp").GetComponent<Button>();
		// Removing the listeners makes any later click do nothing.
		btnGiveUp.onClick.RemoveAllListeners();

		failedState = FailedState.FailedFadeOutInit;
		SoundManager.GetInstance().PlaySE("001_se_ui_go");
	}

	void RequestMyPage()
	{
		WebAPI.Users.MyPage.Get get		= new WebAPI.Users.MyPage.Get();
		
		get.onFinished = (api) => {
			
			isResponse = true;
		};
		
		// API
		WebAPIProcess.GetInstance().Begin(get,0);
	}
}
