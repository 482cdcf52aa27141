/*
 * Drives the asset download screen. Start points the asset load manager at its servers, hooks its
 * callbacks and runs the revision update and download, while a slideshow of loading images plays.
 * Progress callbacks scale a gauge, show the downloaded count and store the remaining count in
 * PlayerPrefs. The completion callback either enables the next button or opens an error window.
 * The PlayerPrefs value prologueState picks the analytics events, the background image and the
 * scene that ChangeSceneWorldMap moves to. The slideshow waits for CreateAssetDictionaryTextures
 * to process the image list before it builds page markers and starts the timed page cycle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AssetLoader;
using UnityEngine;


public class AssetDownload : MonoBehaviour
{
	public TweenPosition tweenPosition;
	public GameObject[] tweenObjArray;
	public CommonButton nextPageButton;
	public CommonButton backPageButton;

	/// <summary>
	/// Set while CreateAssetDictionaryTextures fills the texture dictionary; ShowTextures waits for
	/// it to clear before touching the image list.
	/// </summary>
	private bool isAssetLoading;

	[SerializeField]
	private CommonWindow windowError;
	[SerializeField]
	private UIProgressBar assetDownloadProgressBar;
	public GameObject positionMarkerObject;
	public GameObject positionMarkerBaseObject;
	private UISprite[] positionMarkerIconArray;
	/// <summary>
	/// Index into assetLoadingTexturesArray of the shown image, and also the number in the active
	/// marker's object name, marker{index}.
	/// </summary>
	private int currentTextureIndex;
	/// <summary>
	/// Pending UpdateTextures run, stopped before manual paging starts a new one so that a single
	/// timer drives the slideshow.
	/// </summary>
	private Coroutine slideshowCoroutine;
	public UITexture textureObject;
	public Dictionary<string, Texture2D> assetDictionaryTextures = new Dictionary<string, Texture2D>();
	public string[] assetLoadingTexturesArray;
	public CommonButton buttonTitle;
	public CommonButton buttonRetry;

	private int remainCount;
	private int parcent;
	private GameObject gauge;
	public UILabel count;
	public UILabel description;

	/// <summary>
	/// While true, each image loads synchronously from Resources and the loading loop never yields.
	/// </summary>
	private bool isLocalAssets = true;

	/// <summary>
	/// Lets only the first progress callback check for an empty download.
	/// </summary>
	public bool isInit = true;
	private AppData appData;


	void Start()
	{
		// prologueState 0 sends the start event and swaps in the tutorial background; 5 sends a
		// different start event.
		if (PlayerPrefs.GetInt("prologueState", -1) == 0)
		{
			GoogleUniversalAnalytics google_analytics = GoogleUniversalAnalytics.Instance;
			google_analytics.sendEventHit("ClientState", "asset_dl_init_start", null, -1);

			Texture2D bg = AppMain.GetInstance().ResourceLoad<Texture2D>("AssetLoading/asset_tutorial_img_bg");
			UITexture tex = this.gameObject.transform.Find("Panel/Background/Texture").GetComponent<UITexture>();
			tex.mainTexture = bg;
		}

		if (PlayerPrefs.GetInt("prologueState", -1) == 5)
		{
			GoogleUniversalAnalytics google_analytics = GoogleUniversalAnalytics.Instance;
			google_analytics.sendEventHit("ClientState", "asset_dl_area_1_start", null, -1);
		}

		// ゲーム終了時にアセットのダウンロード中だった場合に備えて値を初期化
		PlayerPrefs.SetInt("assetDownloadRemainCount", 9999);
		PlayerPrefs.Save();

		appData = AppData.GetInstance();
		// The server root gets a literal {rev} segment appended before it is handed to the
		// manager.
		AssetLoadManager.Instance.AssetServerAddress = appData.systemData.assetServer + "/{rev}";
		AssetLoadManager.Instance.MovieServerAddress = AppMain.GetInstance().GetMovieAssetUrl();
		
		// The callbacks are assigned before StartCoroutine(Download()) because a coroutine runs up
		// to its first yield inside that call.
		AssetLoadManager.Instance.onDownloadAssetProgress = OnAssetDownLoadProgress;
		AssetLoadManager.Instance.onDownloadAssetProgressOne = OnAssetDownLoadProgressOne;
		AssetLoadManager.Instance.onUpdateAssetComplate = OnUpdateAssetComplate;

		StartCoroutine(Download());

		gauge = transform.FindChild("Gauge").gameObject;
		// 最初は０表示
		gauge.transform.SetScaleX(0);

		// The count label stays hidden until the first progress callback fills it.
		count.gameObject.SetActive(false);
		// Order matters: CreateAssetDictionaryTextures sets isAssetLoading before its first yield,
		// so ShowTextures, started afterwards, sees the flag instead of an unfilled array.
		StartCoroutine(CreateAssetDictionaryTextures());
		StartCoroutine(ShowTextures());
	}



	public void OnClickButtonTitle()
	{
		// Stores the same remaining count that Start writes; then prologueState 99 goes to the
		// title scene and any other value to the splash scene.
		PlayerPrefs.SetInt("assetDownloadRemainCount", 9999);
		PlayerPrefs.Save();

		if (PlayerPrefs.GetInt("prologueState", -1) == 99)
		{
			AppMain.GetInstance().ChangeScene(AppMain.Scene.TitleMain, TransitionData.MYPAGE_OUT, TransitionData.WORLD_MAP_IN, AppMain.SceneOption.Destroy, true, false);
		}
		else
		{
			AppMain.GetInstance().ChangeScene(AppMain.Scene.Splash, TransitionData.MYPAGE_OUT, TransitionData.WORLD_MAP_IN, AppMain.SceneOption.Destroy, true, false);
		}
	}

	public void OnClickButtonRetry()
	{
		PlayerPrefs.SetInt("assetDownloadRemainCount", 9999);
		PlayerPrefs.Save();

		// Reloads this scene, so Start runs again and restarts the whole download.
		AppMain.GetInstance().ChangeScene(AppMain.Scene.AssetDownload, TransitionData.MYPAGE_OUT, TransitionData.WORLD_MAP_IN, AppMain.SceneOption.Destroy, true, false);
	}

	public void UpdateTexturesNext()
	{
		// Stopping the slideshow timer here means manual paging restarts the 5-second
		// countdown; this relies on loading having already finished.
		if (slideshowCoroutine != null) { StopCoroutine(slideshowCoroutine); }
		// Markers named marker0, marker1 and so on are created by ShowTextures, so paging works
		// only after it has run.
		UISprite currentMarker = gameObject.transform.Find(string.Format("Position/PositionMarker/{0}", "marker" + currentTextureIndex)).GetComponent<UISprite>();
		currentMarker.spriteName = "formationbutton_off";
		//アセットアドレスリストを見て最後の要素になったら0に戻、なっていなければ次の要素に
		if (assetLoadingTexturesArray.Length == currentTextureIndex + 1)
		{
			// With nine images, index 8 is the last, so the next page is 0.
			currentTextureIndex = 0;
		}
		else
		{
			currentTextureIndex++;
		}
		UISprite nextMarker = gameObject.transform.Find(string.Format("Position/PositionMarker/{0}", "marker" + currentTextureIndex)).GetComponent<UISprite>();
		nextMarker.spriteName = "formationbutton_on";
		textureObject.mainTexture = assetDictionaryTextures[assetLoadingTexturesArray[currentTextureIndex]];
		textureObject.width = assetDictionaryTextures[assetLoadingTexturesArray[currentTextureIndex]].width;
		textureObject.height = assetDictionaryTextures[assetLoadingTexturesArray[currentTextureIndex]].height;
		// Restores full opacity after the fade in UpdateTextures, then starts a fresh five-second
		// timer.
		textureObject.alpha = 1f;
		slideshowCoroutine = StartCoroutine(UpdateTextures());
	}

	public void UpdateTexturesPrev()
	{
		if (slideshowCoroutine != null) { StopCoroutine(slideshowCoroutine); }
		UISprite currentMarker = gameObject.transform.Find(string.Format("Position/PositionMarker/{0}", "marker" + currentTextureIndex)).GetComponent<UISprite>();
		currentMarker.spriteName = "formationbutton_off";
		//アセットアドレスリストを見て先頭の要素なら最後に、そうでなければ前の要素に
		if (currentTextureIndex == 0)
		{
			// With nine images, paging back from 0 lands on 8.
			currentTextureIndex = assetLoadingTexturesArray.Length - 1;
		}
		else
		{
			currentTextureIndex--;
		}
		UISprite nextMarker = gameObject.transform.Find(string.Format("Position/PositionMarker/{0}", "marker" + currentTextureIndex)).GetComponent<UISprite>();
		nextMarker.spriteName = "formationbutton_on";
		textureObject.mainTexture = assetDictionaryTextures[assetLoadingTexturesArray[currentTextureIndex]];
		textureObject.width = assetDictionaryTextures[assetLoadingTexturesArray[currentTextureIndex]].width;
		textureObject.height = assetDictionaryTextures[assetLoadingTexturesArray[currentTextureIndex]].height;
		textureObject.alpha = 1f;
		slideshowCoroutine = StartCoroutine(UpdateTextures());
	}

	/// <summary>
	/// Waits five seconds, lowers alpha by 0.02 per frame (about 50 frames from 1), then calls
	/// UpdateTexturesNext, which starts the next run, so the cycle keeps repeating.
	/// </summary>
	private IEnumerator UpdateTextures()
	{
		yield return new WaitForSeconds(5);
		while (textureObject.alpha >= 0f)
		{
			textureObject.alpha -= 0.02f;
			yield return null;
		}

		UpdateTexturesNext();
	}

	private IEnumerator ShowTextures()
	{
		while (isAssetLoading)
		{
			yield return new WaitForEndOfFrame();
		}
		// Markers sit 50 units apart, centred on zero: with nine images the first is at x = -200
		// and the last at x = 200.
		Vector3 pos = new Vector3((assetLoadingTexturesArray.Length - 1) * -25, 0);
		for (int i = 0; i < assetLoadingTexturesArray.Length; i++)
		{
			UISprite marker = positionMarkerBaseObject.Clone(positionMarkerObject).GetComponent<UISprite>();
			marker.name = "marker" + i;
			marker.transform.localPosition = pos;
			pos.x += 50;
			marker.gameObject.SetActive(true);
			// Only marker0 is switched on; the others keep the template's sprite until paging
			// changes them.
			if (i == 0)
			{
				marker.spriteName = "formationbutton_on";
			}
		}
		// Shows the image at currentTextureIndex, which is 0 unless paging has already changed it.
		textureObject.mainTexture = assetDictionaryTextures[assetLoadingTexturesArray[currentTextureIndex]];
		textureObject.width = assetDictionaryTextures[assetLoadingTexturesArray[currentTextureIndex]].width;
		textureObject.height = assetDictionaryTextures[assetLoadingTexturesArray[currentTextureIndex]].height;
		slideshowCoroutine = StartCoroutine(UpdateTextures());
	}

	private IEnumerator CreateAssetDictionaryTextures()
	{
		isAssetLoading = true;
		// The image list is a comma-separated string in PlayerPrefs; an empty value falls back to
		// the nine default names.
		string loadingAssetFilenames = PlayerPrefs.GetString("assetLoadingTextures", string.Empty);
		if (loadingAssetFilenames == string.Empty)
		{
			loadingAssetFilenames = "asset_tutorial_img_1,asset_tutorial_img_2,asset_tutorial_img_3,asset_tutorial_img_4,asset_tutorial_img_5,asset_tutorial_img_6,asset_tutorial_img_7,asset_tutorial_img_8,asset_tutorial_img_9";
		}
		assetLoadingTexturesArray = loadingAssetFilenames.Split(',');
		for (int i = 0; i < assetLoadingTexturesArray.Length; i++)
		{
			//NOTE: デバッグ用にローカルフォルダからロード
			if (isLocalAssets)
			{
				var texture = AppMain.GetInstance().ResourceLoad<Texture2D>(string.Format("AssetLoading/{0}", assetLoadingTexturesArray[i]));
				// Each name from the list serves unchanged both as the dictionary key and as the
				// Resources path under AssetLoading.
				assetDictionaryTextures.Add(assetLoadingTexturesArray[i], texture);
				continue;
			}

			string loadingFilename = assetLoadingTexturesArray[i];
			// Each bundle load is awaited before the next one begins; the callback skips a missing
			// asset with a warning and ignores a name already stored.
			yield return AssetLoadManager.Instance.LoadAssetBundle(string.Format("{0}.png", loadingFilename), typeof(Texture2D), true, (
				asset_name,
				asset
				) =>
			{
				if (asset == null)
				{
					Debug.LogWarning(string.Format("{0} がみつかりません", loadingFilename));
					return;
				}
				if (!assetDictionaryTextures.ContainsKey(loadingFilename))
				{
					assetDictionaryTextures.Add(loadingFilename, asset as Texture2D);
				}
			});
		}
		// Cleared only after the whole list is processed; with local assets this already happens
		// inside the StartCoroutine call in Start.
		isAssetLoading = false;
	}

	private void UpdateGauge(int count = 0, int countMax = 0)
	{
		// The scale is count divided by countMax, with the divisor kept at 1 or more so that a
		// zero total gives 0; 30 of 120 gives 0.25.
		gauge.transform.SetScaleX((float)(1d * count / Mathf.Max(countMax, 1)));
	}

	void OnUpdateAssetComplate(bool result)
	{
		if (result)
		{
			// ダウンロード成功
			PlayerPrefs.SetInt("assetDownloadRemainCount", 0);
			// Clearing the image list makes the next run fall back to the default names.
			PlayerPrefs.SetString("assetLoadingTextures", string.Empty);
			PlayerPrefs.Save();
			description.gameObject.SetActive(false);				// 更新が終わったらテキストを非表示に

			var button = transform.FindChild("NextButton").GetComponent<CommonButton>();
			button.Enable();													// 次へボタンを押せるようにする
		}
		else
		{
			// On failure the error window opens and the message is left on AppMain.
			windowError.Show(null);
			AppMain.GetInstance().errorMessage = "アセットのダウンロードに失敗しました。";
		}

	}

	void OnAssetDownLoadProgressOne(float per)
	{

		// Per-file progress goes to the bar only when one is assigned.
		if (assetDownloadProgressBar)
		{
			assetDownloadProgressBar.value = per;
		}

	}


	private void OnAssetDownLoadProgress(int count, int countMax)
	{
		// On the first callback a total of 0 means nothing to download, so the scene flag is
		// cleared and the screen moves on at once; the rest of the method still runs.
		if (isInit)
		{
			isInit = false;
			if (countMax == 0) { AppMain.GetInstance().isSceneChanging = false; ChangeSceneWorldMap(); }
		}
		// The label moves left as the number gains digits: 10 to 99 sits at 220, 100 to 999 at 210
		// and above 999 at 200, while single digits keep their position.
		if (count > 999) { this.count.gameObject.transform.SetPosX(200f); }
		else if (count > 99) { this.count.gameObject.transform.SetPosX(210f); }
		else if (count > 9) { this.count.gameObject.transform.SetPosX(220f); }
		UpdateGauge(count, countMax);
		this.count.gameObject.SetActive(true);
		this.count.text = count.ToString();
		// With 150 of 400 done, the gauge reads 0.375 and 250 is stored as the remaining count.
		remainCount = countMax - count;
		PlayerPrefs.SetInt("assetDownloadRemainCount", remainCount);
		PlayerPrefs.Save();
	}

	private IEnumerator Download()
	{
		// アセット更新リビジョンを設定
		yield return AssetLoadManager.Instance.UpdateAssetRevision(AppData.GetInstance().systemData.assetRevision);
		// UpdateAsset starts only after the revision update finishes; its results arrive through
		// the callbacks set in Start.
		AssetLoadManager.Instance.UpdateAsset();
	}

	void Update()
	{
		// バグ対策
		// 強制終了などすると名前入力シーンでpositionがイレギュラーになるので強制的にポジションを戻す
		foreach (GameObject obj in tweenObjArray)
		{
			obj.transform.localPosition = tweenPosition.transform.localPosition;
		}
	}

	public void ChangeSceneWorldMap()
	{
		// prologueState is read fresh in each branch, and the two prologue branches write the next
		// state before changing scene.
		if (PlayerPrefs.GetInt("prologueState", -1) == 0)
		{
			PlayerPrefs.SetInt("prologueState", 1);
			PlayerPrefs.Save();

			AppMain.GetInstance().ChangeScene(AppMain.Scene.InputName, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DRAMA_SCENE_IN, AppMain.SceneOption.Destroy, false, true);
			GoogleUniversalAnalytics google_analytics = GoogleUniversalAnalytics.Instance;
			google_analytics.sendEventHit("ClientState", "asset_dl_init_end", null, -1);
		}
		else if (PlayerPrefs.GetInt("prologueState", -1) == 5)
		{
			// State 5 becomes 6, and the drama scene plays the script set here, with BattleReady
			// named as the scene that follows it.
			PlayerPrefs.SetInt("prologueState", 6);
			PlayerPrefs.Save();

			appData.dramaScriptFilename = "epi_1_1";
			appData.dramaNextScene = AppMain.Scene.BattleReady;
			AppMain.GetInstance().ChangeScene(AppMain.Scene.Drama, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DRAMA_SCENE_IN, AppMain.SceneOption.Destroy, false, true);
			GoogleUniversalAnalytics google_analytics = GoogleUniversalAnalytics.Instance;
			google_analytics.sendEventHit("ClientState", "asset_dl_area_1_end", null, -1);
		}
		else if (PlayerPrefs.GetInt("prologueState", -1) >= 15)
		{
			AppMain.Scene scene = AppMain.Scene.None;
			if (appData != null)
			{
				// A pending assetDownloadNextScene is used once and then cleared. With none
				// pending, the world map loads, and the area list request gets the MYPAGE_OUT
				// delay plus duration as its second argument.
				if (appData.assetDownloadNextScene == AppMain.Scene.None)
				{
					scene = AppMain.Scene.WorldMap;
					WebAPIProcess.GetInstance().Begin(new WebAPI.AreaList.Get(), TransitionData.MYPAGE_OUT.deray + TransitionData.MYPAGE_OUT.duration);
				}
				else
				{
					scene = appData.assetDownloadNextScene;
					appData.assetDownloadNextScene = AppMain.Scene.None;
				}
				AppMain.GetInstance().ChangeScene(scene, TransitionData.MYPAGE_OUT, TransitionData.WORLD_MAP_IN, AppMain.SceneOption.Destroy, false, true);
			}
			else
			{
				scene = AppMain.Scene.WorldMap;
				WebAPIProcess.GetInstance().Begin(new WebAPI.AreaList.Get(), TransitionData.MYPAGE_OUT.deray + TransitionData.MYPAGE_OUT.duration);
				AppMain.GetInstance().ChangeScene(scene, TransitionData.MYPAGE_OUT, TransitionData.WORLD_MAP_IN, AppMain.SceneOption.Destroy, false, true);
			}
		}
		else
		{
			// Any other prologueState, including the unset -1, uses the pending scene if one is
			// set; otherwise it sets area 1 and opens quest selection.
			if (appData.assetDownloadNextScene != AppMain.Scene.None)
			{
				AppMain.GetInstance().ChangeScene(appData.assetDownloadNextScene, TransitionData.MYPAGE_OUT, TransitionData.WORLD_MAP_IN, AppMain.SceneOption.Destroy);
				appData.assetDownloadNextScene = AppMain.Scene.None;
			}
			else
			{
				appData.backupData.currentAreaId = 1;
				AppMain.GetInstance().ChangeScene(AppMain.Scene.QuestSelect, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DRAMA_SCENE_IN, AppMain.SceneOption.Destroy, false, true);
			}
		}
	}
}
