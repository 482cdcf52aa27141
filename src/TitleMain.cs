/*
 * Runs the title screen. It fades in a background loaded from an asset bundle and, on a tap, loads
 * master data if needed before routing the player to asset download, a battle, the world map or
 * quest select. It also holds a three-step name entry whose final submit registers the user,
 * stores a new identity key, then follows the same routing. An asset-reset window, offered only at
 * prologueState 99, clears the asset cache and forces a download. Escape handling and title music
 * are registered while the object is enabled.
 */
using System.Collections;
using AssetLoader;
using UnityEngine;

public class TitleMain : MonoBehaviour {
	public UITexture chara1;
	public UITexture chara2;
	public UITexture chara3;

	/// <summary>
	/// Holds an InputState value as int; OnClickSubmit advances it playerName, then majoName, then
	/// miruName, and the step after miruName submits.
	/// </summary>
	public int inputState;
	public enum InputState {
		playerName,
		majoName,
		miruName,
	}

	public UILabel inputDescriptionMain;
	public UILabel inputDescriptionSub;

	public string playerName;
	/// <summary>
	/// These defaults prefill the input when their step begins and are replaced by whatever the
	/// player submits.
	/// </summary>
	public string majoName = "マジョリカ";
	public string miruName = "ミルドナ";
    
    private AppData appData;

	[SerializeField]
	private UIInput inputName;
	[SerializeField]
	private CommonButton buttonSubmit;
	[SerializeField]
	private CommonWindow windowNewGame;
	[SerializeField]
	private CommonWindow windowAssetReset;
	[SerializeField]
	private CommonButton buttonAssetResetSubmit;
	[SerializeField]
	private CommonButton buttonAssetResetCancel;
	[SerializeField]
	private CommonButton buttonAssetReset;
	[SerializeField]
	private BoxCollider boxCollider;
	[SerializeField]
	private UILabel labelStart;
	[SerializeField]
	private UILabel publicVersion;
	/// <summary>
	/// When true, RouteAfterMasterLoad sets prologueState to 3 and opens Battle instead of the map.
	/// </summary>
	private bool playableBattle;

	public  GameObject filter;

	private void Awake() {
		// The filter stays active, covering the screen, until the background texture is loaded and
		// faded out.
		filter.SetActive(true);
        // The asset-reset button stays visible only at prologueState 99.
        if (PlayerPrefs.GetInt("prologueState", -1) != 99)
            buttonAssetReset.gameObject.SetActive(false);
	}
    
	// should have private OnClickとしたいがインスペクター上で設定してしまっているのでやむを得ずpublicに
	public void OnClickButtonAssetReset() {
		windowAssetReset.Show(null);
	}
    
	// should have private OnClickとしたいがインスペクター上で設定してしまっているのでやむを得ずpublicに
	public void OnClickButtonAssetResetCancel() {
		windowAssetReset.Hide();
	}
    
	// should have private OnClickとしたいがインスペクター上で設定してしまっているのでやむを得ずpublicに
	public void OnClickButtonAssetResetSubmit() {
		// Both paths set assetDownloadRemainCount to 9999 and clear the cache before asset
		// download. Any count above 0 sends Splash and RouteAfterMasterLoad to download. If master
		// data is missing, it is loaded first and the reset runs in that callback.
		if (!appData.isMasterLoaded) {
			WebAPI.Master.Get api = new WebAPI.Master.Get();
			api.onFinished = delegate (WebAPI.Base api_) {
				AppData.GetInstance().SetMasterData();
				appData.LoadBackupData();

				PlayerPrefs.SetInt("assetDownloadRemainCount", 9999);
				PlayerPrefs.Save();

				AssetLoadManager.Instance.clearCache();
                ChangeSceneAssetDownload();
			};
			WebAPIProcess.GetInstance().Begin(api);
		} else {
			PlayerPrefs.SetInt("assetDownloadRemainCount", 9999);
			PlayerPrefs.Save();

			AssetLoadManager.Instance.clearCache();
			ChangeSceneAssetDownload();
		}
	}

	private void Start() {
        appData = AppData.GetInstance();
        appData.LoadBackupUserData(PlayerPrefs.GetString("identityKey", string.Empty), PlayerPrefs.GetString("migrationKey", string.Empty));

		boxCollider.size = new Vector3(854, 900, 1);

		// Submit stays disabled until OnInputChange sees non-empty text.
		buttonSubmit.Disable();
		inputName.onChange.Add(new EventDelegate(OnInputChange));
        
	    publicVersion.text = string.Format("Version {0}", Const.Version.VersionText);
        StartCoroutine(LoadStartTexture());
	}
    
    /// <summary>
    /// The load callback sets the texture, fixes its size at 854 by 1280, then fades the filter
    /// alpha to 0 over 0.5 seconds; TweenAlphaFinish deactivates the filter when the tween ends.
    /// </summary>
    public IEnumerator LoadStartTexture() {
        var tex = gameObject.transform.Find("Background/Texture").GetComponent<UITexture>();
        yield return AssetLoadManager.Instance.LoadAssetBundle(
                    "others_start.png",
                    typeof(Texture),
                    true,
                    delegate (string asset_name, Object asset) {
						var tex_ = asset as Texture;
                        tex.mainTexture = tex_;
						tex.width = 854;
						tex.height = 1280;
						EventDelegate.Set(filter.GetComponent<TweenAlpha>().onFinished, TweenAlphaFinish);
						TweenAlpha.Begin(filter, 0.5f, 0);
                    }
                );
    }

	private void TweenAlphaFinish() {
		filter.SetActive(false);
	}

	private void OnClick() {
		SoundManager.GetInstance().PlaySE("001_se_ui_go");
		labelStart.gameObject.SetActive(false);

		LoadMasterAndBackupData();
	}

    /// <summary>
    /// Master data loading is started if needed, and the routing runs once it has finished.
    /// </summary>
    private void LoadMasterAndBackupData() {
        if (!appData.isMasterLoaded) {
			WebAPI.Master.Get api = new WebAPI.Master.Get();
			api.onFinished = delegate(WebAPI.Base api_) {
				AppData.GetInstance().SetMasterData();
				appData.LoadBackupData();
				RouteAfterMasterLoad();
			};
			WebAPIProcess.GetInstance().Begin(api);
			return;
        }
        RouteAfterMasterLoad();
    }

    /// <summary>
    /// Checks run in order, and the first match wins: pending downloads (count above 0), then a
    /// newer server asset revision, then playableBattle, then the map. Unlike in Splash, both
    /// download checks apply at every prologueState.
    /// </summary>
    private void RouteAfterMasterLoad() {
        if (PlayerPrefs.GetInt("assetDownloadRemainCount", -1) > 0) {
            ChangeSceneAssetDownload();
            return;
        }

        if (appData.systemData.assetRevision > AssetLoadManager.Instance.Revision) {
            ChangeSceneAssetDownload();
            return;
        }
        
        if (playableBattle) {
            PlayerPrefs.SetInt("prologueState", 3);
            PlayerPrefs.Save();

            AppMain.GetInstance().ChangeScene("Battle", TransitionData.BATTLE_READY_OUT);
            return;
        }
        
        ChangeSceneWorldMap();
    }
    
    private void ChangeSceneWorldMap() {
		// From state 15, including 99, the area list is queued and the world map opens with
		// KeepAlive; below 15, area 1 quest select opens instead.
		if (PlayerPrefs.GetInt("prologueState", -1) >= 15) {
		    WebAPIProcess.GetInstance().Begin(new WebAPI.AreaList.Get(), TransitionData.MYPAGE_OUT.deray + TransitionData.MYPAGE_OUT.duration);
            AppMain.GetInstance().ChangeScene(AppMain.Scene.WorldMap, TransitionData.MYPAGE_OUT, TransitionData.WORLD_MAP_IN, AppMain.SceneOption.KeepAlive, true);
		} else {
            appData.backupData.currentAreaId = 1;
            AppMain.GetInstance().ChangeScene(AppMain.Scene.QuestSelect, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DRAMA_SCENE_IN, AppMain.SceneOption.Destroy, false, true);
        }
    }
    
    private void ChangeSceneAssetDownload() {
        AppMain.GetInstance().ChangeScene(AppMain.Scene.AssetDownload, TransitionData.TITLE_OUT, TransitionData.MYPAGE_IN, AppMain.SceneOption.Destroy, false, true);
    }

	// should have private OnClickとしたいがインスペクター上で設定してしまっているのでやむを得ずpublicに
	public void OnInputChange() {
		if (inputName.value.Length > 0) {
			buttonSubmit.Enable();
		} else {
			buttonSubmit.Disable();
		}
	}
    
	// should have private OnClickとしたいがインスペクター上で設定してしまっているのでやむを得ずpublicに
	public void OnClickSubmit() {

		// Each step stores the typed value, swaps the visible character and prefills the next
		// default name.
		if (inputState == (int)InputState.playerName) {
			chara1.gameObject.SetActive(false);
			chara2.gameObject.SetActive(true);
			playerName = inputName.value.ToString();
			inputState = (int)InputState.majoName;
			inputDescriptionMain.text = "あなたが想いを寄せる太陽の様な女の子の名前は？";
			inputName.value = majoName;

		} else if (inputState == (int)InputState.majoName) {
			chara2.gameObject.SetActive(false);
			chara3.gameObject.SetActive(true);
			majoName = inputName.value.ToString();
			inputState = (int)InputState.miruName;
			inputDescriptionMain.text = "あなたのことを慕う年下の元気な女の子の名前は？";
			inputName.value = miruName;;
		} else {
			miruName = inputName.value.ToString();

			WebAPI.Users.Regist.Post api = new WebAPI.Users.Regist.Post();
			api.name = playerName;
			api.majoName = majoName;
			api.miruName = miruName;

			// The new GUID in format "N" (32 hex digits) is generated before the request but
			// persisted only after registration finishes, so later launches restore it in Start.
			appData.userData.identityKey = System.Guid.NewGuid().ToString("N");

			api.onFinished = delegate(WebAPI.Base api_) {

				PlayerPrefs.SetString("identityKey", appData.userData.identityKey);
				PlayerPrefs.Save();

				LoadMasterAndBackupData();
			};
			WebAPIProcess.GetInstance().Begin(api, TransitionData.TITLE_OUT.deray + TransitionData.MYPAGE_IN.duration);
		}
	}

	public void OnClickBack() {
		AppMain.GetInstance().ChangeScene(AppMain.Scene.Exit, TransitionData.NORMAL_BLACK_OUT, TransitionData.NORMAL_BLACK_IN, AppMain.SceneOption.Destroy, true, true);
	}

	private void OnEnable() {
		// The escape handler is added on enable and removed on disable, so it is registered only
		// while this screen is active; BGM "02" restarts on each enable.
		AppMain.GetInstance().AddEscape(OnClickBack);
		SoundManager.GetInstance().PlayBGM("02");
	}
	private void OnDisable() {
		AppMain.GetInstance().RemoveEscape(OnClickBack);
	}
}
