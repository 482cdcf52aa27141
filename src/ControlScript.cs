/*
 * Runs a demo that loads, plays and unloads one SPFX particle effect with on-screen buttons, drawn
 * over a scrolling, tiled logo. Awake initializes the SPFX system and the frame settings, and
 * Start creates the effect instance with automatic load and run turned off. OnGUI then moves
 * m_Status through Ready, Loading, Loaded, Playing, WaitStop and Exit. Loaded and Exit are set
 * only by the instance's LoadedEvent and StoppedEvent callbacks, so Loading and WaitStop show no
 * buttons until those fire.
 */
using UnityEngine;

public class ControlScript : MonoBehaviour {

	// 画面幅
	private const int SCREEN_WIDTH = 960;

	// ロゴテクスチャ
	public Texture2D m_LogTexture;

	/// <summary>
	/// Horizontal pixel offset added to every logo tile; Update advances it and wraps it.
	/// </summary>
	private float m_LogoScroll = 0.0f;

	// パーティクル再生スピード
	private float m_PlaySpeed = 1.0f;

	// パーティクルバイナリファイル
	public TextAsset m_VfxAsset;

	// パーティクルゲームオブジェクト
	private GameObject m_SPFXObject = null;

	// パーティクルインスタンス
	private SPFX.SPFXInstance m_SPFXInstance = null;

	// 状態
	private enum Status
	{
		Ready,
		Loading,
		Loaded,
		Playing,
		WaitStop,
		Exit
	}

	/// <summary>
	/// Starts as Ready, the first enum value, so the Load button is the first one shown.
	/// </summary>
	private Status m_Status;

	private void Awake()
	{
		// SPFXSystemの初期化
		SPFX.SPFXSystem.Initialize();

		// 垂直同期をオフ
		QualitySettings.vSyncCount = 0;

		// FPSを60に設定
		Application.targetFrameRate = 60;

		// 画面解像度を下げる
		switch (Application.platform)
		{
		case RuntimePlatform.IPhonePlayer: // iOS指定
		case RuntimePlatform.Android: // Android指定

			// 解像度の調整
			float screenScaleRatio = 960f / System.Math.Max(Screen.width, Screen.height);

			// 解像度スケールが1を越えていれば調整
			if (screenScaleRatio > 1.0f)
			{
				// Clamping to 1 keeps a screen whose longer side is under 960 pixels at its own
				// size rather than scaling it up.
				screenScaleRatio = 1.0f;
			}

			// 解像度を求める
			int screenWidth = (int)(Screen.width * screenScaleRatio);
			// For example, a 1920x1080 screen gives 960/1920 = 0.5 and becomes 960x540, while
			// 800x480 gives 1.2, which is clamped to 1 and stays 800x480.
			int screenHeight = (int)(Screen.height * screenScaleRatio);

			Screen.SetResolution(screenWidth, screenHeight, true);

			break;
		}
	}

	void Start()
	{
		// 生成
		m_SPFXObject = new GameObject();
		m_SPFXInstance = m_SPFXObject.AddComponent<SPFX.SPFXInstance>();

		// With these off, loading and playing happen only when the OnGUI buttons call Load and
		// Play.
		m_SPFXInstance.IsAutoLoad = false;
		m_SPFXInstance.IsAutoRun = false;
		m_SPFXInstance.IsLoop = false;

		// バイナリアセット設定
		m_SPFXInstance.VfxbAsset = m_VfxAsset;

		// 有効化
		m_SPFXObject.SetActive(true);

		// 読み込み終了時
		m_SPFXInstance.LoadedEvent = (obj) => {
			Debug.Log("STATUS: Loaded");
			m_Status = Status.Loaded;
		};

		// 終了時
		m_SPFXInstance.StoppedEvent = (obj) => {
			Debug.Log("STATUS: Exit");
			m_Status = Status.Exit;
		};
	}

	void Update()
	{
		// This adds 0.5 pixel per frame at 60 FPS, which is 30 pixels a second at any frame rate.
		// It wraps by one column spacing of 1.4 texture widths, so a 100-pixel logo wraps at 140
		// and the grid looks unchanged.
		m_LogoScroll += 0.5f * Time.deltaTime * 60f;
		if (m_LogoScroll > m_LogTexture.width * (1.0f + 0.4f))
		{
			m_LogoScroll -= m_LogTexture.width * (1.0f + 0.4f);
		}
	}

	void OnGUI()
	{
		// Columns start 1.5 widths left of the 10-pixel margin, so a tile is already coming in
		// from the left as the scroll pushes the others right. Columns are 1.4 widths apart and
		// rows 1.8 heights apart, up to 960 by 540.
		for (float x = 10f - m_LogTexture.width * (1.0f + 0.5f); x < SCREEN_WIDTH; x += m_LogTexture.width * (1.0f + 0.4f))
		{
			for (float y = 10f; y < 540f; y += m_LogTexture.height * (1.0f + 0.8f))
			{
				GUI.DrawTexture(new Rect(x + m_LogoScroll, y, m_LogTexture.width, m_LogTexture.height), m_LogTexture);
			}
		}

		// 状態により処理を切り替え
		switch (m_Status)
		{
		case Status.Ready:
			if (GUI.Button(new Rect(20, 20, 200, 50), "Load"))
			{
				Debug.Log("STATUS: Loading");
				m_SPFXInstance.Load();
				m_Status = Status.Loading;
			}
			break;

		case Status.Loading:
			break;

		case Status.Loaded:
			if (GUI.Button(new Rect(20, 20, 200, 50), "Play OnGameObject"))
			{
				Debug.Log("STATUS: Playing");
				m_SPFXInstance.DrawLayer = SPFX.eDrawLayer.GameObject;
				m_SPFXInstance.Play();
				m_Status = Status.Playing;
			}
			if (GUI.Button(new Rect(20, 75, 200, 50), "Play OnGUI"))
			{
				Debug.Log("STATUS: Playing");
				m_SPFXInstance.DrawLayer = SPFX.eDrawLayer.GUI;
				m_SPFXInstance.Play();
				m_Status = Status.Playing;
			}
			break;

		case Status.Playing:		
			if (GUI.Button(new Rect(20, 20, 200, 50), "Kick Trigger"))
			{
				Debug.Log("STATUS: WaitStop");
				// The demo then waits in WaitStop until StoppedEvent sets Exit.
				m_SPFXInstance.KickTrigger(1);
				m_Status = Status.WaitStop;
			}

			GUI.Label(new Rect(20, 75, 200, 20), "Play Speed : " + m_PlaySpeed);

			m_PlaySpeed = GUI.HorizontalSlider(new Rect(20, 95, 200, 30), m_PlaySpeed, 0f, 2.0f);
			// The slider value, from 0 to 2, is copied to the instance on every OnGUI call while
			// playing.
			m_SPFXInstance.PlaySpeed = m_PlaySpeed;
			break;

		case Status.WaitStop:
			break;

		case Status.Exit:
			if (GUI.Button(new Rect(20, 20, 200, 50), "Unload"))
			{
				Debug.Log("STATUS: Unload");
				m_SPFXInstance.Unload();
				// Going back to Ready lets the same instance and asset be loaded again.
				m_Status = Status.Ready;
			}
			break;
		}
	}

	// 終了処理
	void OnDestroy()
	{
		// The effect object made in Start has no parent, so it has to be destroyed here on its
		// own.
		DestroyImmediate(m_SPFXObject);
	}

	void OnApplicationQuit()
	{
		OnDestroy();
	}
}
