/*
 * Starts the app on launch and routes the player to the first scene. It sets first-run flags in
 * PlayerPrefs, restores the saved user keys, then chains two web requests: a server post, then an
 * access-token fetch. After those, it starts the ad SDKs and hands off to ChangeScene. ChangeScene
 * picks the next scene from the stored prologueState and the asset-download counters, queues the
 * web calls that scene needs, and changes scene either at once or from a request callback. If the
 * server flags a forced update with currentVersion above 1, the chain stops and a window is shown
 * instead.
 */
using AssetLoader;
using UnityEngine;

public class Splash : MonoBehaviour {
	[SerializeField]
	private CommonWindow window;
	[SerializeField]
	private CommonButton buttonSubmit;
	public UITexture splashTexture;
    public AppData appData;

	/// <summary>
	/// Opens an external page through Application.OpenURL; nothing in this method resumes the
	/// startup chain afterward.
	/// </summary>
	public void OnClickSubmit() {
		Application.OpenURL("https://play.google.com/store/apps/details?id=jp.example.app.game");
	}
    
	private void Start() {
		FoxPlugin.sendStartSession();

		// ダウンロード情報初期化
		PlayerPrefs.SetString("assetLoadingTextures", string.Empty);
        
        // A missing prologueState (read as -1) marks a first launch, so the two tutorial flags are
        // set and prologueState starts at 0. Save writes these to disk at once, and from then on
        // ChangeScene never reads -1 for this key.
        if (PlayerPrefs.GetInt("prologueState", -1) == -1) {
            PlayerPrefs.SetInt("isFirstUnite", 1);
            PlayerPrefs.SetInt("isFirstFormationGet", 1);
            PlayerPrefs.SetInt("prologueState", 0);
            PlayerPrefs.Save();
		}
        
        // Empty strings are passed when no keys were saved, as on a first launch; identityKey is
        // written by TitleMain after registration.
        appData = AppData.GetInstance();
        appData.LoadBackupUserData(PlayerPrefs.GetString("identityKey", string.Empty), PlayerPrefs.GetString("migrationKey", string.Empty));

		// AccessTokenを取る

		WebAPI.Server.Post api1 = new WebAPI.Server.Post();
		// Both requests are created up front so api1's callback can start api2, giving the order
		// server post, then access token, then ChangeScene.
		WebAPI.AccessToken.Get api2 = new WebAPI.AccessToken.Get();

		api1.onFinished = delegate(WebAPI.Base api) {
			// A forced update needs both the server flag and currentVersion above 1; with the flag
			// set and currentVersion 1, startup still goes on to the token fetch. Showing the
			// window ends the chain: api2 is never begun, so ads and ChangeScene never run.
			if (appData.systemData.isForceUpdate && appData.systemData.currentVersion > 1) {
				window.Show(null);
			} else {
				WebAPIProcess.GetInstance().Begin(api2);
			}
		};

		WebAPIProcess.GetInstance().Begin(api1, 0f);

		// This handler is assigned after api1 has been started; api2 itself is begun only inside
		// api1's callback.
		api2.onFinished = delegate(WebAPI.Base api) {
			// Ads are initialised only once a token has been obtained, and scene routing follows.
			AdManager.Load();
			AdManager.GetInstance().InitADGForInterstitial();
			AdManager.GetInstance().InitUnityAds();

			StartCoroutine(ChangeScene());
		};
	}

	private void Update() {
	}

	/// <summary>
	/// Tests prologueState in a fixed order and takes the first branch that matches, each ending
	/// with yield break, so the whole coroutine runs in its first step. The two asset-download
	/// checks must come before any prologue routing. The &gt;=15, &gt;=9 and &gt;=7 thresholds must
	/// stay in descending order, or higher states would be caught by lower ones. A negative state
	/// matches no branch and leaves the splash scene as it is.
	/// </summary>
	private System.Collections.IEnumerator ChangeScene() {
		// At state 99 with downloads still pending (remain count above 0, or -1 when unset), the
		// asset download resumes, with Splash recorded as assetDownloadNextScene.
		if (PlayerPrefs.GetInt("prologueState", -1) == 99 && PlayerPrefs.GetInt("assetDownloadRemainCount", -1) > 0) {
            appData.assetDownloadNextScene = AppMain.Scene.Splash;
            AppMain.GetInstance().ChangeScene(AppMain.Scene.AssetDownload, TransitionData.TITLE_OUT, TransitionData.MYPAGE_IN, AppMain.SceneOption.Destroy);
			yield break;
		}
        
		// Any other state downloads when the server assetRevision is newer than the local
		// Revision, e.g. server 12 against local 11. State 99 skips this check here;
		// TitleMain.RouteAfterMasterLoad makes the same comparison.
		if (PlayerPrefs.GetInt("prologueState", -1) != 99 && appData.systemData.assetRevision > AssetLoadManager.Instance.Revision) {
            appData.assetDownloadNextScene = AppMain.Scene.Splash;
			AppMain.GetInstance().ChangeScene(AppMain.Scene.AssetDownload, TransitionData.TITLE_OUT, TransitionData.MYPAGE_IN, AppMain.SceneOption.Destroy);
			yield break;
		}

		// State 15 and above, including 99, goes straight to the title scene without loading
		// master data; TitleMain loads it on tap.
		if (PlayerPrefs.GetInt("prologueState", -1) >= 15) {
			AppMain.GetInstance().ChangeScene(AppMain.Scene.TitleMain, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DRAMA_SCENE_IN, AppMain.SceneOption.Destroy);
			yield break;
		}
        
        // For states 9 to 14, master data is requested only if not yet loaded, then the my-page,
        // area list and area 1 quest list requests are queued. The scene change waits for the
        // quest list callback.
        if (PlayerPrefs.GetInt("prologueState", -1) >= 9) {
			if (!appData.isMasterLoaded) {
				WebAPI.Master.Get api = new WebAPI.Master.Get();
				api.onFinished = delegate(WebAPI.Base api_) {
					AppData.GetInstance().SetMasterData();
					appData.LoadBackupData();
				};
				WebAPIProcess.GetInstance().Begin(api);
			}
            
			WebAPI.Users.MyPage.Get api_users_mypage = new WebAPI.Users.MyPage.Get();
			WebAPIProcess.GetInstance().Begin(api_users_mypage);
            WebAPIProcess.GetInstance().Begin(new WebAPI.AreaList.Get(), TransitionData.MYPAGE_OUT.deray + TransitionData.MYPAGE_OUT.duration);

			// currentAreaId matches the areaId sent with the quest list request.
			appData.backupData.currentAreaId = 1;
			WebAPI.Area.QuestList.Get api_area_questlist = new WebAPI.Area.QuestList.Get();
			api_area_questlist.areaId = 1;
			api_area_questlist.onFinished = delegate(WebAPI.Base api_) {
				AppMain.GetInstance().ChangeScene(AppMain.Scene.TitleMain, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DRAMA_SCENE_IN, AppMain.SceneOption.Destroy);
			};
			WebAPIProcess.GetInstance().Begin(api_area_questlist);
			yield break;
		}

		// States 7 and 8 repeat the 9 to 14 sequence but end in BattleReady instead of TitleMain.
		if (PlayerPrefs.GetInt("prologueState", -1) >= 7) {
			if (!appData.isMasterLoaded) {
				WebAPI.Master.Get api = new WebAPI.Master.Get();
				api.onFinished = delegate(WebAPI.Base api_) {
					AppData.GetInstance().SetMasterData();
					appData.LoadBackupData();
				};
				WebAPIProcess.GetInstance().Begin(api);
			}
            
			WebAPI.Users.MyPage.Get api_users_mypage = new WebAPI.Users.MyPage.Get();
			WebAPIProcess.GetInstance().Begin(api_users_mypage);
            WebAPIProcess.GetInstance().Begin(new WebAPI.AreaList.Get(), TransitionData.MYPAGE_OUT.deray + TransitionData.MYPAGE_OUT.duration);

			appData.backupData.currentAreaId = 1;
			WebAPI.Area.QuestList.Get api_area_questlist = new WebAPI.Area.QuestList.Get();
			api_area_questlist.areaId = 1;
			api_area_questlist.onFinished = delegate(WebAPI.Base api_) {
				AppMain.GetInstance().ChangeScene(AppMain.Scene.BattleReady, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DRAMA_SCENE_IN, AppMain.SceneOption.Destroy, false, false);
			};
			WebAPIProcess.GetInstance().Begin(api_area_questlist);
			yield break;
		}

		// State 0, the value Start seeds on a first launch, goes to asset download with no web
		// request; assetDownloadNextScene is not set on this path.
		if (PlayerPrefs.GetInt("prologueState", -1) == 0) {
			AppMain.GetInstance().ChangeScene(AppMain.Scene.AssetDownload, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DRAMA_SCENE_IN, AppMain.SceneOption.Destroy, false, false);
            yield break;
        }
        
		if (PlayerPrefs.GetInt("prologueState", -1) == 1) {
            AppMain.GetInstance().ChangeScene(AppMain.Scene.InputName, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DRAMA_SCENE_IN, AppMain.SceneOption.Destroy, false, false);
            yield break;
        }
        
		// States 2 and 4 share one shape: load master data if needed, request my-page, set a drama
		// script name and open Drama immediately, without waiting for either request.
		if (PlayerPrefs.GetInt("prologueState", -1) == 2) {
			if (!appData.isMasterLoaded) {
				WebAPI.Master.Get api = new WebAPI.Master.Get();
				api.onFinished = delegate(WebAPI.Base api_) {
					AppData.GetInstance().SetMasterData();
					appData.LoadBackupData();
				};
				WebAPIProcess.GetInstance().Begin(api);
			}
            
			WebAPI.Users.MyPage.Get api_users_mypage = new WebAPI.Users.MyPage.Get();
			WebAPIProcess.GetInstance().Begin(api_users_mypage);

			appData.dramaScriptFilename = "prologue_1";
			AppMain.GetInstance().ChangeScene(AppMain.Scene.Drama, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DRAMA_SCENE_IN, AppMain.SceneOption.Destroy, false, false);
            yield break;
        }

        // State 3 changes to the scene named "Battle" only from the my-page callback; this branch
        // has no direct scene change.
        if (PlayerPrefs.GetInt("prologueState", -1) == 3) {
			if (!appData.isMasterLoaded) {
				WebAPI.Master.Get api = new WebAPI.Master.Get();
				api.onFinished = delegate(WebAPI.Base api_) {
					AppData.GetInstance().SetMasterData();
					appData.LoadBackupData();
				};
				WebAPIProcess.GetInstance().Begin(api);
			}

			WebAPI.Users.MyPage.Get api_users_mypage = new WebAPI.Users.MyPage.Get();
			WebAPIProcess.GetInstance().Begin(api_users_mypage);

			api_users_mypage.onFinished = delegate(WebAPI.Base api) {
                // The battle side receives the same AppData instance this scene has been filling.
                VariableManager.appData = appData;
				AppMain.GetInstance().ChangeScene("Battle", TransitionData.BATTLE_READY_OUT);
			};
			yield break;
		}

		if (PlayerPrefs.GetInt("prologueState", -1) == 4) {
			if (!appData.isMasterLoaded) {
				WebAPI.Master.Get api = new WebAPI.Master.Get();
				api.onFinished = delegate(WebAPI.Base api_) {
					AppData.GetInstance().SetMasterData();
					appData.LoadBackupData();
				};
				WebAPIProcess.GetInstance().Begin(api);
			}

			WebAPI.Users.MyPage.Get api_users_mypage = new WebAPI.Users.MyPage.Get();
			WebAPIProcess.GetInstance().Begin(api_users_mypage);

			appData.dramaScriptFilename = "prologue_2";
			AppMain.GetInstance().ChangeScene(AppMain.Scene.Drama, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DRAMA_SCENE_IN, AppMain.SceneOption.Destroy, false, false);
			yield break;
		}

		// State 5 registers the area_1 package unless it is already contained, so it is never
		// added twice, then switches to asset download.
		if (PlayerPrefs.GetInt("prologueState", -1) == 5) {
			if (!appData.isMasterLoaded) {
				WebAPI.Master.Get api = new WebAPI.Master.Get();
				api.onFinished = delegate(WebAPI.Base api_) {
					AppData.GetInstance().SetMasterData();
					appData.LoadBackupData();
				};
				WebAPIProcess.GetInstance().Begin(api);
			}
            if (!AssetLoadManager.Instance.isContainPackage("area_1")) {
			    AssetLoadManager.Instance.AddPackage("area_1", true);
			}

			WebAPI.Users.MyPage.Get api_users_mypage = new WebAPI.Users.MyPage.Get();
			WebAPIProcess.GetInstance().Begin(api_users_mypage);
            
			PlayerPrefs.Save();
            
			AppMain.GetInstance().ChangeScene(AppMain.Scene.AssetDownload, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DRAMA_SCENE_IN, AppMain.SceneOption.Destroy, false, false);
			yield break;
		}

		// State 6 follows the 9 to 14 sequence, but its quest list callback sets up the epi_1_1
		// drama with BattleReady as the scene that follows it.
		if (PlayerPrefs.GetInt("prologueState", -1) == 6) {
			if (!appData.isMasterLoaded) {
				WebAPI.Master.Get api = new WebAPI.Master.Get();
				api.onFinished = delegate(WebAPI.Base api_) {
					AppData.GetInstance().SetMasterData();
					appData.LoadBackupData();
				};
				WebAPIProcess.GetInstance().Begin(api);
			}

			WebAPI.Users.MyPage.Get api_users_mypage = new WebAPI.Users.MyPage.Get();
			WebAPIProcess.GetInstance().Begin(api_users_mypage);
            WebAPIProcess.GetInstance().Begin(new WebAPI.AreaList.Get(), TransitionData.MYPAGE_OUT.deray + TransitionData.MYPAGE_OUT.duration);

			appData.backupData.currentAreaId = 1;
			WebAPI.Area.QuestList.Get api_area_questlist = new WebAPI.Area.QuestList.Get();
			api_area_questlist.areaId = 1;
			api_area_questlist.onFinished = delegate(WebAPI.Base api_) {
				appData.dramaScriptFilename = "epi_1_1";
				appData.dramaNextScene = AppMain.Scene.BattleReady;
				AppMain.GetInstance().ChangeScene(AppMain.Scene.Drama, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DRAMA_SCENE_IN, AppMain.SceneOption.Destroy, false, false);
			};
			WebAPIProcess.GetInstance().Begin(api_area_questlist);
			yield break;
		}
	}
}
