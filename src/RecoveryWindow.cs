/*
 * Runs the recovery dialog for stamina or battle points. Show checks whether an AdColony or Unity
 * Ads rewarded video is ready, picks a random character, parses the stamina recovery time, and
 * then Update redraws the estimated stamina and messages every frame. Playing an ad goes from
 * OnClickPlayButton through PlayV4VCAd or Advertisement.Show into OnV4VCResult, and the static
 * onApplicationPause flag and isPlayMovie are held set while the video runs. The item and jewel
 * buttons either deduct a cost and refill through UpdateRecovery or open the shop prompt. Closing
 * may refetch user data, then schedules a local notification and calls onClose.
 */
using UnityEngine;
using System;
using UnityEngine.Advertisements;

public class RecoveryWindow : MonoBehaviour
{
	/// <summary>
	/// Each member name must match a child under subjectObj, because UpdateSubject finds the panel
	/// with subject.ToString().
	/// </summary>
	public enum SubjectType
	{
		Battle = 0,
		Stamina,
	}

	//【SerializeField】広告動画中に表示するエフェクト
	[SerializeField]
	public GameObject recoveryEffect;

	/// <summary>
	/// The integer chara field uses the same values: 0 selects the Majo subtree and 1 the Miru
	/// subtree.
	/// </summary>
	public enum Chara
	{
		Majo = 0,
		Miru,
	}

	//アプリ全体の一時停止中か
	static public bool onApplicationPause = false;

	//【SerializeField】広告の動画が使用可能な状態か？
	[SerializeField]
	public bool isCanShowAdColonyMovie = false;
	/// <summary>
	/// Both ad flags are recomputed on every Show. When both are true, AdColony takes priority in
	/// OnClickPlayButton and ShowStaminaRecoverTime.
	/// </summary>
	[SerializeField]
	public bool isCanShowUnityAdsMovie = false;

	//【SerializeField】キャラクター（0:真緒 1:美柑）
	[SerializeField]
	public int chara = 0;

	/// <summary>
	/// Working copy of the selected recovery target, filled by UpdateSubject. Both subjects set
	/// costItem and costJewel to 1, and possessItem is the held amount of the MasterItemId item.
	/// </summary>
	public class SubjectData
	{
		public GameObject	obj;
		public int			nowNumber;
		public int			maxNumber;
		public long			MasterItemId;
		public int			possessItem;
		public int			costItem;
		public int			costJewel;
	}

	public SubjectType				subjectType;
	public CommonWindow				mainWindow;
	public CommonWindow				moveShopWindow;
	public CommonWindow				confirmationWindow;
	public GameObject 				subjectObj;
	public SubjectData				selectSubject;
	public UILabel					statusLabel;
	public UILabel					confirmationLabel;
	public UILabel					moveShopLabel;
	public UISprite					moveShopStatusSprite;
	public UILabel					moveShopStatusLabel;
	public UILabel					itemCostLabel;
	public UILabel					itemPossessLabel;
	public CommonButton				itemButton;
	public UILabel					jewelCostLabel;
	public UILabel					jewelPossessLabel;
	public CommonButton				jewelButton;
	public GameObject				prefabShopWindow;
	/// <summary>
	/// Cloned from prefabShopWindow in Start and owned by this window. Its close callback re-runs
	/// UpdateSubject so the subject values are reloaded.
	/// </summary>
	private ShopWindow				shopWindow;
	private AppData					appData;
	public UILabel staminaMessage;
	/// <summary>
	/// Moment stamina becomes full, parsed in Show. It is subtracted from DateTime.UtcNow, so the
	/// parsed value is compared as if it were UTC.
	/// </summary>
	private DateTime staminaRecoverDate;
	public UILabel staminaLabel;
	/// <summary>
	/// Stamina value currently displayed. It is estimated from the recovery time rather than read
	/// from userData, and OnClickClose compares it with the stored stamina.
	/// </summary>
	private int staminaView = 0;

	/// <summary>
	/// Invoked only from the callback of the refresh that OnClickClose starts, so it does not run
	/// when no refresh is needed.
	/// </summary>
	public Action onClose = null;

	//【Private】動画を再生中か
	private bool isPlayMovie = false;

	//通常呼出か（クエスト失敗後についでに回復することもある）
	private bool normalCallFlag = false;

	/// <summary>
	/// Sets the pause flag and shows the loading view before the ad starts. The failure paths in
	/// the Unity Ads callback, PlayV4VCAd and OnVideoFinished undo the flag, isPlayMovie and the
	/// loading view.
	/// </summary>
	public void OnClickPlayButton()
	{
		//再生を押した
		RecoveryWindow.onApplicationPause = true;
		WebAPIProcess.GetInstance().EnableLoadingView();
		//動画再生ボタンを非表示に
		if(chara == 0) {
			// Hides the shown character's play button so it cannot be pressed again while the ad
			// runs.
			this.gameObject.transform.Find("Window/Background/Subject/Stamina/Majo/PlayButton").gameObject.SetActive(false);
		} else {
			this.gameObject.transform.Find("Window/Background/Subject/Stamina/Miru/PlayButton").gameObject.SetActive(false);
		}

		// While this is true, ShowStaminaRecoverTime skips all label updates, so the per-frame
		// stamina display does not overwrite the result text.
		isPlayMovie = true;	//再生開始

		//広告再生
		if(isCanShowAdColonyMovie == true) {
	        // AdColony reports asynchronously through the OnVideoFinished and OnV4VCResult
	        // handlers registered in Awake.
	        PlayV4VCAd("ADCOLONY_ZONE_ID", false, false);
		} else if(isCanShowUnityAdsMovie == true) {
			var options = new ShowOptions();
			// Only a Finished result counts as success. It goes into the same OnV4VCResult handler
			// AdColony uses, with an empty name and zero amount.
			options.resultCallback = (ShowResult result) => 
			{
				if (result == ShowResult.Finished) 
				{
					OnV4VCResult(true, string.Empty, 0);
				} else {
					// A skipped or failed video restores the state set at the top of this method.
					AppDebug.Log("UnityAds Error");
					WebAPIProcess.GetInstance().DisableLoadingView();
					RecoveryWindow.onApplicationPause = false;
					isPlayMovie = false;
				}
				return;
			};
			options.gamerSid = appData.userData.identityKey;
			Advertisement.Show(null, options);
		}
	}

	void Awake()
	{
		// Assigns AdColony's static delegates. Each assignment replaces the previous handler, so
		// the most recently awakened RecoveryWindow receives the callbacks.
		AdColony.OnVideoFinished = OnVideoFinished;
		AdColony.OnV4VCResult = OnV4VCResult;
    }

	//アドカラニー用
	public void PlayV4VCAd(string zoneID, bool prePopup = false, bool postPopup = false)
	{
		// Availability is checked again at play time because the flag from Show may be stale.
		if(AdColony.IsV4VCAvailable(zoneID) == true) {
			//ポーズ中に鳴っている音楽は止める
			Time.timeScale = 0; // freeze game
			SoundManager.GetInstance().StopBGM(1f);

	        Debug.Log("Play AdColony V4VC Ad");
	        // prePopup chooses OfferV4VC over ShowV4VC. The only caller here passes false, so
	        // ShowV4VC runs.
	        if (prePopup == true) {
	            AdColony.OfferV4VC(postPopup, zoneID);
	        } else {
	            AdColony.ShowV4VC(postPopup, zoneID);
	        }
        } else {
			// Not-available path: leaves an error message on AppMain, which OnClickClose clears,
			// and resets the playing state.
			AppMain.GetInstance().errorMessage = "動画広告は実機でしか動作しません。";
	        Debug.Log("V4VC Ad Not Available");
			WebAPIProcess.GetInstance().DisableLoadingView();
			RecoveryWindow.onApplicationPause = false;
			isPlayMovie = false;
    	}
    }

	/// <summary>
	/// Runs when AdColony playback ends, shown or not. It restores time and music, and clears the
	/// playing state only when the ad was not shown, because a shown ad's outcome arrives in
	/// OnV4VCResult.
	/// </summary>
	void OnVideoFinished(bool ad_was_shown)
	{
		Time.timeScale = 1; // unfreeze game
		//OFF音楽復活
		if (SoundManager.GetInstance().currentBGM.isPlaying == false) {
			// Restarts the battle track only if nothing is playing, since PlayV4VCAd stopped the
			// music before the ad.
			SoundManager.GetInstance().PlayBGM("battle_rough01",1f, true);
		}
		Debug.Log("On V4VC Video Finished");
		if(ad_was_shown == false) {
			//User opted to quit early or something failed
			WebAPIProcess.GetInstance().DisableLoadingView();

			RecoveryWindow.onApplicationPause = false;
			isPlayMovie = false;

			AppDebug.Log("OnVideoFinished V4VC Error");
		}
    }

	//成否を判定(一応成功する前用に返しておく)(動画再生完了を受けているらしい)
	void OnV4VCResult(bool success, string name, int amount)
	{
		//OFF音楽復活
		if (SoundManager.GetInstance().currentBGM.isPlaying == false) {
			SoundManager.GetInstance().PlayBGM("battle_rough01",1f, true);
		}
		//AjaxLodingWindowを消す
		WebAPIProcess.GetInstance().DisableLoadingView();

		// On success isPlayMovie stays true, so ShowStaminaRecoverTime keeps skipping and the
		// full-stamina text set here stays until the next Show.
		if(success == true) {

			if(chara == 0) {
				//真緒のセリフをスタミナ回復が誠した後に送ると良さそうに感じたのでそうする
				UILabel label = this.gameObject.transform.Find("Window/Background/Subject/Stamina/Majo/Text").gameObject.GetComponent<UILabel>();
				//リカバリーの文言をスタミナが回復しました
				label.text = "元気になったわね！\n頑張って！";
				SoundManager.GetInstance ().PlaySeDucking("emo_majo_024", true);
			} else {
				//真緒のセリフをスタミナ回復が誠した後に送ると良さそうに感じたのでそうする
				UILabel label = this.gameObject.transform.Find("Window/Background/Subject/Stamina/Miru/Text").gameObject.GetComponent<UILabel>();
				//リカバリーの文言をスタミナが回復しました
				label.text = "いい気分♪\nさぁ、バトルバトル！";
				SoundManager.GetInstance ().PlaySeDucking("emo_miru_009", true);
			}

			// Only the display is raised to staminaMax. userData.stamina is untouched, so if it
			// was below max, OnClickClose finds staminaView higher and refetches from the server.
			staminaView = appData.userData.staminaMax;
			staminaLabel.text = staminaView + "/" + appData.userData.staminaMax;


			//リカバリーの文言をスタミナが回復しました
			Transform stamina_caption_label = this.gameObject.transform.Find("Window/Caption/Text").transform;
			stamina_caption_label.gameObject.GetComponent<UILabel>().text = "スタミナが回復しました";

			// エフェクトの破棄
			if (null != recoveryEffect) {
				// The old effect is destroyed first so repeated successes keep a single instance.
				GameObject.Destroy(recoveryEffect);
				recoveryEffect = null;
			}

			// エフェクトの読み込み
			GameObject prefab = AppMain.GetInstance().ResourceLoad("Prefabs/KiraRoot");
			if (prefab != null) {
				// The instance is parented to mainWindow, given unit scale and moved by SetPosXY
				// to (130, -300).
				recoveryEffect = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);	// エフェクト追加
				if (null != recoveryEffect) {
					recoveryEffect.transform.parent = mainWindow.transform;
					recoveryEffect.transform.SetScale (1f, 1f, 1f);
					recoveryEffect.transform.SetPosXY (130, -300);
				}
			}

			if(isCanShowAdColonyMovie == true) {
	            Debug.Log("V4VC SUCCESS: name = " + name + ", amount = " + amount);
			} else if(isCanShowUnityAdsMovie == true) {
				Debug.Log("UnityAds SUCCESS" );
			}
        } else {
			// Only logs here, because the loading view was already dismissed above.
			Debug.LogWarning("V4VC FAILED!");
		}
    }

	void Start()
	{
		appData = AppData.GetInstance();
		// Clones the shop prefab under this object. The shop's own Start then builds its item
		// rows.
		shopWindow = GameObjectExtentions.Clone(prefabShopWindow, gameObject).GetComponent<ShopWindow>();

		// UpdateSubject reads selectSubject.obj, so this object must exist before the first
		// UpdateSubject call.
		selectSubject = new SubjectData();

		shopWindow.mainWindow.onClose = (window) => 
		{
			UpdateSubject(subjectType);
		};
	}

	/// <summary>
	/// Passing normalFlag as true forces the plain countdown layout even when an ad is ready.
	/// </summary>
	public void Show(SubjectType subject, CommonWindow parentWindow, bool normalFlag = false)
	{
		if(AdColony.IsV4VCAvailable("ADCOLONY_ZONE_ID") == true) {
			isCanShowAdColonyMovie = true;
		} else {
			isCanShowAdColonyMovie = false;
		}

		if(Advertisement.IsReady() == true) {
			isCanShowUnityAdsMovie = true;
		} else {
			isCanShowUnityAdsMovie = false;
		}

		isPlayMovie = false;	//動画再生中（再生完了）
		normalCallFlag = normalFlag;

		// Makes OnClickClose the escape action. OnClickClose and OnClickConfirmation both remove
		// it.
		AppMain.GetInstance().AddEscape(OnClickClose);
		mainWindow.Show(parentWindow);
		UpdateSubject(subject);
		// With int bounds, Random.Range excludes the upper bound, so chara is 0 or 1.
		chara = UnityEngine.Random.Range(0,2);

		//リカバリーの日付文字列の1313131313とかをdateに変換
		string recoverRawDate = appData.userData.staminaRecoverTime;
		// Reads the first 14 characters as a four-digit year followed by two digits each for
		// month, day, hour, minute and second. Substring throws on a shorter string and int.Parse
		// throws on non-digits.
		System.DateTime recoverDate = new DateTime(int.Parse(recoverRawDate.Substring(0,4)) , int.Parse(recoverRawDate.Substring(4,2)), int.Parse(recoverRawDate.Substring(6,2)), int.Parse(recoverRawDate.Substring(8,2)) , int.Parse(recoverRawDate.Substring(10,2)) ,int.Parse(recoverRawDate.Substring(12,2)) , 0);
		staminaRecoverDate = recoverDate;

		ShowStaminaRecoverTime();
	}

	//仮で回復時はテキストでリカバリー
	private void UpdateRecovery()
	{
		// Refills locally by setting the current value to its maximum in both userData and
		// selectSubject. No server request is made here.
		switch(subjectType) {
			case RecoveryWindow.SubjectType.Stamina:
				//回復わしておく
				appData.userData.stamina = appData.userData.staminaMax;
				selectSubject.nowNumber = appData.userData.staminaMax;
				break;

			case RecoveryWindow.SubjectType.Battle:
				//回復わしておく
				appData.userData.battlePoint = appData.userData.battlePointMax;
				selectSubject.nowNumber = appData.userData.battlePointMax;
				break;
		}
	}

	void Update()
	{
		// Runs every frame so the countdown and estimated stamina tick live.
		ShowStaminaRecoverTime();
	}

	//ビデオがありとの場合は真緒と美柑のテキスト表示を入れ替える
	private void ShowStaminaRecoverTime()
	{
		//時間計算
		System.TimeSpan timeGap = staminaRecoverDate - DateTime.UtcNow;

		// All updates are skipped while an ad plays and after a successful reward.
		if(isPlayMovie == false) {
			// Stamina regains one point per 120 seconds, so the display is max minus remaining
			// seconds / 120, truncated. For example, staminaMax 100 with 600 s left gives 95. Once
			// the time has passed the gap is negative and the value would exceed max, hence the
			// clamp.
			staminaView = (int)(appData.userData.staminaMax - timeGap.TotalMilliseconds / 1000 / 120);
			if(staminaView > appData.userData.staminaMax) {
				staminaView = appData.userData.staminaMax;
			}
			staminaLabel.text = staminaView + "/" + appData.userData.staminaMax;

			// Ad layout, used only when an ad is ready and normalFlag was false. The AdColony
			// check comes first.
			if(isCanShowAdColonyMovie == true && normalCallFlag == false) {
				// Still regenerating: hide the countdown message and show only the chosen
				// character, its prompt text and its play button.
				if(timeGap.TotalMilliseconds > 0) {
					staminaMessage.gameObject.SetActive(false);
					if(chara == 0) {
						//botton
						TransformExtentions.SetPosY(this.gameObject.transform.Find("Window/Background/Subject/Stamina/Majo/Text").gameObject.GetComponent<UILabel>().gameObject.transform , 0);
						TransformExtentions.SetPosY(this.gameObject.transform.Find("Window/Background/Subject/Stamina/Majo/PlayButton/PlayLabel").gameObject.GetComponent<UILabel>().gameObject.transform , 10);
						UILabel label = this.gameObject.transform.Find("Window/Background/Subject/Stamina/Majo/Text").gameObject.GetComponent<UILabel>();
							//ビデオがありとの場合は真緒と美柑のテキスト表示を入れ替える
							label.text = "頑張ったわね！\nスタミナが足りないみたい。\nCMを見て回復する？";
						this.gameObject.transform.Find("Window/Background/Subject/Stamina/Miru").gameObject.SetActive(false);
						this.gameObject.transform.Find("Window/Background/Subject/Stamina/Majo").gameObject.SetActive(true);
						this.gameObject.transform.Find("Window/Background/Subject/Stamina/Majo/PlayButton").gameObject.SetActive(true);
					} else {
						//botton
						TransformExtentions.SetPosY(this.gameObject.transform.Find("Window/Background/Subject/Stamina/Miru/Text").gameObject.GetComponent<UILabel>().gameObject.transform , 0);
						TransformExtentions.SetPosY(this.gameObject.transform.Find("Window/Background/Subject/Stamina/Miru/PlayButton/PlayLabel").gameObject.GetComponent<UILabel>().gameObject.transform , 10);
						UILabel label = this.gameObject.transform.Find("Window/Background/Subject/Stamina/Miru/Text").gameObject.GetComponent<UILabel>();
							//ビデオがありとの場合は真緒と美柑のテキスト表示を入れ替える
							label.text = "スタミナがたりないよ！\nCMを見て回復する？";
						this.gameObject.transform.Find("Window/Background/Subject/Stamina/Majo").gameObject.SetActive(false);
						this.gameObject.transform.Find("Window/Background/Subject/Stamina/Miru").gameObject.SetActive(true);
						this.gameObject.transform.Find("Window/Background/Subject/Stamina/Miru/PlayButton").gameObject.SetActive(true);
					}
					//リカバリーの文言をスタミナが足りません
					Transform stamina_caption_label = this.gameObject.transform.Find("Window/Caption/Text").transform;
					stamina_caption_label.gameObject.GetComponent<UILabel>().text = "スタミナが足りません";
				} else {
					//ぴんくのキャラのFreeビデオ終わり
					staminaMessage.text = string.Format("スタミナ全快しました。");
					//リカバリーの文言をスタミナが回復しました
					Transform stamina_caption_label = this.gameObject.transform.Find("Window/Caption/Text").transform;
					stamina_caption_label.gameObject.GetComponent<UILabel>().text = "スタミナが回復しました";
				}
			} else if(isCanShowUnityAdsMovie == true && normalCallFlag == false) {
				// Same layout as the AdColony branch, used when only Unity Ads is ready.
				if(timeGap.TotalMilliseconds > 0) {
					staminaMessage.gameObject.SetActive(false);
					if(chara == 0) {
						//botton
						TransformExtentions.SetPosY(this.gameObject.transform.Find("Window/Background/Subject/Stamina/Majo/Text").gameObject.GetComponent<UILabel>().gameObject.transform , 0);
						TransformExtentions.SetPosY(this.gameObject.transform.Find("Window/Background/Subject/Stamina/Majo/PlayButton/PlayLabel").gameObject.GetComponent<UILabel>().gameObject.transform , 10);
						UILabel label = this.gameObject.transform.Find("Window/Background/Subject/Stamina/Majo/Text").gameObject.GetComponent<UILabel>();
						label.text = "頑張ったわね！\nスタミナが足りないみたい。\nCMを見て回復する？";
						this.gameObject.transform.Find("Window/Background/Subject/Stamina/Miru").gameObject.SetActive(false);
						this.gameObject.transform.Find("Window/Background/Subject/Stamina/Majo").gameObject.SetActive(true);
						this.gameObject.transform.Find("Window/Background/Subject/Stamina/Majo/PlayButton").gameObject.SetActive(true);
					} else {
						//botton
						TransformExtentions.SetPosY(this.gameObject.transform.Find("Window/Background/Subject/Stamina/Miru/Text").gameObject.GetComponent<UILabel>().gameObject.transform , 0);
						TransformExtentions.SetPosY(this.gameObject.transform.Find("Window/Background/Subject/Stamina/Miru/PlayButton/PlayLabel").gameObject.GetComponent<UILabel>().gameObject.transform , 10);
						UILabel label = this.gameObject.transform.Find("Window/Background/Subject/Stamina/Miru/Text").gameObject.GetComponent<UILabel>();
						label.text = "スタミナがたりないよ！\nCMを見て回復する？";
						this.gameObject.transform.Find("Window/Background/Subject/Stamina/Majo").gameObject.SetActive(false);
						this.gameObject.transform.Find("Window/Background/Subject/Stamina/Miru").gameObject.SetActive(true);
						this.gameObject.transform.Find("Window/Background/Subject/Stamina/Miru/PlayButton").gameObject.SetActive(true);
					}
					//リカバリーの文言をスタミナが足りません
					Transform stamina_caption_label = this.gameObject.transform.Find("Window/Caption/Text").transform;
					stamina_caption_label.gameObject.GetComponent<UILabel>().text = "スタミナが足りません";
				} else {
					//ぴんくのキャラのFreeビデオ終わり
					staminaMessage.text = string.Format("スタミナ全快しました。");
					//リカバリーの文言をスタミナが回復しました
					Transform stamina_caption_label = this.gameObject.transform.Find("Window/Caption/Text").transform;
					stamina_caption_label.gameObject.GetComponent<UILabel>().text = "スタミナが回復しました";
				}
			} else {
				//それないの場合（通常のリカバリーウィンドウ）
				this.gameObject.transform.Find("Window/Background/Subject/Stamina/Majo").gameObject.SetActive(false);
				this.gameObject.transform.Find("Window/Background/Subject/Stamina/Miru").gameObject.SetActive(false);
				staminaMessage.gameObject.SetActive(true);
				if(timeGap.TotalMilliseconds > 0) {
					Transform caption = transform.Find("Window/Caption");
					caption.gameObject.SetActive(false);
					staminaMessage.text = string.Format("スタミナ全快まであと\n");
					// Hours and minutes appear only once more than an hour or a minute remains.
					// For example, 3725 s shows 1時間2分5秒, while 45 s shows only 45秒.
					if(timeGap.TotalMinutes > 60) {
						staminaMessage.text += string.Format("{0}時間", timeGap.Hours);
					}
					if(timeGap.TotalSeconds > 60) {
						staminaMessage.text += string.Format("{0}分", timeGap.Minutes);
					}
					if(timeGap.TotalSeconds > 0) {
						staminaMessage.text += string.Format("{0}秒", timeGap.Seconds);
					}
				} else {
					staminaMessage.text = string.Format("スタミナ全快しました。");
					//リカバリーの文言をスタミナが回復しました
					Transform stamina_caption_label = this.gameObject.transform.Find("Window/Caption/Text").transform;
					stamina_caption_label.gameObject.GetComponent<UILabel>().text = "スタミナが回復しました";
				}
			}
		}
	}

	/// <summary>
	/// Deactivates the previously selected panel, activates the child of subjectObj named after the
	/// subject, and loads that subject's max and current values, costs and labels.
	/// </summary>
	private void UpdateSubject(SubjectType subject)
	{
		subjectType = subject;

		if (selectSubject.obj != null) {
			selectSubject.obj.SetActive(false);
		}
		selectSubject.obj = subjectObj.transform.Find(subject.ToString()).gameObject;
		selectSubject.obj.SetActive(true);
		switch (subject) {
			case SubjectType.Stamina:

				// Both subjects use master item 1 and cost one item or one jewel.
				selectSubject.MasterItemId = 1;
				selectSubject.maxNumber = appData.userData.staminaMax;
				selectSubject.nowNumber = appData.userData.stamina;
				selectSubject.costItem = 1;
				selectSubject.costJewel = 1;
				moveShopLabel.text = "スタミナが足りません。\n全回復まで、あと◯時間◯分です。";
				confirmationLabel.text = "スタミナを回復しました！";
				moveShopStatusSprite.spriteName = "icon_power";
				break;

			case SubjectType.Battle:
				selectSubject.MasterItemId = 1;
				selectSubject.maxNumber = appData.userData.battlePointMax;
				selectSubject.nowNumber = appData.userData.battlePoint;
				selectSubject.costItem = 1;
				selectSubject.costJewel = 1;
				moveShopLabel.text = "バトルポイントが足りません。\nショップで宝玉を購入できます。";
				confirmationLabel.text = "バトルポイントを回復しました！";
				moveShopStatusSprite.spriteName = "icon_bp";
				break;
		}
		// The recovery items held, against which OnClickItem checks costItem.
		UserItemData possess;
		// When there is no entry, the held amount is zero.
		selectSubject.possessItem = appData.userItems.TryGetValue(selectSubject.MasterItemId, out possess) ? possess.amount : 0;
	}

	public void OnClickItem()
	{
		// With too few items this opens the shop prompt. Otherwise it deducts locally and refills;
		// for example, holding 3 with costItem 1 leaves 2.
		if (selectSubject.costItem > selectSubject.possessItem) {
			//移動確認
			moveShopWindow.Show(mainWindow);
		} else {
			// The key exists here: costItem is 1, so this branch needs possessItem of at least 1,
			// which only a found entry provides.
			appData.userItems[selectSubject.MasterItemId].amount -= selectSubject.costItem;
			UpdateRecovery();
			// Escape now routes to OnClickConfirmation, which hides both windows and removes both
			// escape handlers.
			AppMain.GetInstance().AddEscape(OnClickConfirmation);
			confirmationWindow.Show(mainWindow);
		}
	}

	public void OnClickJewel()
	{
		if (selectSubject.costJewel > appData.userData.paidPoint) {
			//移動確認
			moveShopWindow.Show(mainWindow);
		} else {
			// Deducts jewels from paidPoint locally. No server request is made here.
			appData.userData.paidPoint -= selectSubject.costJewel;
			UpdateRecovery();
			AppMain.GetInstance().AddEscape(OnClickConfirmation);
			confirmationWindow.Show(mainWindow);
		}
	}

	//スタミナが増えたのでnotificationを再度設定しなおす
	public void OnClickClose()
	{
		
		//AdColonyが再生成する度にPrefabを吐く・・・ので念の為の処置
		if (null != recoveryEffect) {
			GameObject.Destroy(recoveryEffect);
			recoveryEffect = null;
		}


		// Refetches only when the display shows more stamina than stored, for example after
		// time-based regeneration or an ad reward. Otherwise onClose is not invoked.
		if(staminaView > appData.userData.stamina) {

			WebAPI.Users.MyPage.Get api2 = new WebAPI.Users.MyPage.Get();
			api2.onFinished = (api) =>
			{
				//測定した時間に対して通知を登録
				string recoverRawDate = appData.userData.staminaRecoverTime;
				// Parses the refreshed recovery time with the same 14-digit layout as Show and
				// schedules the local notification for that moment.
				System.DateTime recoverDate = new DateTime(int.Parse(recoverRawDate.Substring(0,4)) , int.Parse(recoverRawDate.Substring(4,2)), int.Parse(recoverRawDate.Substring(6,2)), int.Parse(recoverRawDate.Substring(8,2)) , int.Parse(recoverRawDate.Substring(10,2)) ,int.Parse(recoverRawDate.Substring(12,2)) , 0);

				AppMain.GetInstance().SendLocalNotification (recoverDate);

				if(onClose != null){
					onClose();
				}
			};
			WebAPIProcess.GetInstance ().Begin (api2);
		}

		// Clears any error message PlayV4VCAd left behind.
		AppMain.GetInstance().errorMessage = string.Empty;
		AppMain.GetInstance().RemoveEscape(OnClickClose);
		mainWindow.Hide();
	}

	public void OnClickConfirmation()
	{
		AppMain.GetInstance().RemoveEscape(OnClickConfirmation);
		AppMain.GetInstance().RemoveEscape(OnClickClose);
		mainWindow.Hide();
		confirmationWindow.Hide();
	}

	public void OnClickChancelMoveShopWindow()
	{
		moveShopWindow.Hide();
	}

	public void OnClickShowShopWindow()
	{
		// Swaps the shop prompt for the full shop, opened over mainWindow.
		moveShopWindow.Hide();
		shopWindow.Show(mainWindow);
	}
}
