/*
 * Plays a drama script in a Unity scene. The script is loaded as a text asset and each line is
 * parsed into a CommandData: either a named command with string arguments, or a message made of
 * text parts and inline commands. Every image or animation the script names is preloaded into
 * dictionaries before playback starts. Update then calls UpdateCommand once per frame; it runs
 * commands in order until one that interrupts, while flags such as messageWaiting,
 * selectionRunning, fadeRunning and backgroundChanging hold the flow until a tap, a choice or a
 * timed effect ends. Messages are typed into an NGUI label and copied into a scrollable back log.
 * The same frame loop animates standing characters, fades, screen shake and background changes,
 * and when the commands run out the next scene is chosen from the saved prologueState.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using AssetLoader;
using UnityEngine;

// ドラマシーンクラス
public class Drama : MonoBehaviour
{
	// デフォルトのメッセージ文字色
	const string DEFAULT_COLOR_STR = "FFFFFF";
	// デフォルトの文字待機時間
	const float DEFAULT_CHAR_WAIT_INTERVAL = 0.0f;
	// ログスクロールビューの高さ
	const float BACK_LOG_SCROLL_VIEW_HEIGHT = 1200.0f;
    // 背景画像ディレクトリ登録パス
    private const string BACKGROUND_DIRECTORY = "Dramas/Backgrounds";

	// スキップ用ラベルの名前
	const string SKIP_LABEL = "skip";
	/// <summary>
	/// Y position of the standing character slots. StandCharaTexture places characters at this
	/// height, and the motion code writes -350 directly and sways around it.
	/// </summary>
	public const int CHARA_BASE_Y = -350;
	/// <summary>
	/// Depth of a dimmed standing character. A highlighted one in slot index i draws at this value
	/// + i + 1, so slot 0 highlighted is at 117 and slot 4 at 121, above all dimmed ones.
	/// </summary>
	public const int STAND_CHARA_TEXTURE_BASE_DEPTH = 116;
    /// <summary>
    /// True from StartShowSSAnimation until the animation's end callback. While it is set, holding
    /// the mouse button runs the game at ten times speed.
    /// </summary>
    bool isShowSSAnimationRunning = false;
    /// <summary>
    /// Set for the 0.3 seconds a highlight tween lives, so a second highlighted character shown in
    /// that time gets no bounce of its own.
    /// </summary>
    bool isHighlightAnimationRunning = false;

    /// <summary>
    /// Window shown at the end of the script when prologueState is 2. Its two buttons call
    /// OnClickMovieConfirmButtonSubmit and OnClickMovieConfirmButtonCancel.
    /// </summary>
    public CommonWindow movieConfirmWindow;
    public CommonButton movieConfirmButtonSubmit;
    public CommonButton movieConfirmButtonCancel;
    public UILabel movieConfirmLabel;

	/// <summary>
	/// Motion names the motionStandChara command stores. MotionStandChara only moves a character
	/// for surprise, laugh and worry; angry and sad leave its position unchanged.
	/// </summary>
	public const string MOTION_TYPE_ANGRY = "angry";//怒り
	public const string MOTION_TYPE_LAUGH = "laugh";//笑
	public const string MOTION_TYPE_SAD = "sad";//悲しみ
	public const string MOTION_TYPE_SURPRISE = "surprise";//驚き
	public const string MOTION_TYPE_WORRY = "worry";//心配

	//全角文字への変換用テーブル
	Dictionary<char, char> conv = new Dictionary<char, char>
	{
		{ '*', '＊' },// 全角記号
		{ '[', '［' },
		{ ']', '］' },

		// Alphabet
		// 大文字
		{ 'A', 'Ａ' },
		{ 'B', 'Ｂ' },
		{ 'C', 'Ｃ' },
		{ 'D', 'Ｄ' },
		{ 'E', 'Ｅ' },
		{ 'F', 'Ｆ' },
		{ 'G', 'Ｇ' },
		{ 'H', 'Ｈ' },
		{ 'I', 'Ｉ' },
		{ 'J', 'Ｊ' },
		{ 'K', 'Ｋ' },
		{ 'L', 'Ｌ' },
		{ 'M', 'Ｍ' },
		{ 'N', 'Ｎ' },
		{ 'O', 'Ｏ' },
		{ 'P', 'Ｐ' },
		{ 'Q', 'Ｑ' },
		{ 'R', 'Ｒ' },
		{ 'S', 'Ｓ' },
		{ 'T', 'Ｔ' },
		{ 'U', 'Ｕ' },
		{ 'V', 'Ｖ' },
		{ 'W', 'Ｗ' },
		{ 'X', 'Ｘ' },
		{ 'Y', 'Ｙ' },
		{ 'Z', 'Ｚ' },
		// 小文字
		{ 'a', 'ａ' },
		{ 'b', 'ｂ' },
		{ 'c', 'ｃ' },
		{ 'd', 'ｄ' },
		{ 'e', 'ｅ' },
		{ 'f', 'ｆ' },
		{ 'g', 'ｇ' },
		{ 'h', 'ｈ' },
		{ 'i', 'ｉ' },
		{ 'j', 'ｊ' },
		{ 'k', 'ｋ' },
		{ 'l', 'ｌ' },
		{ 'm', 'ｍ' },
		{ 'n', 'ｎ' },
		{ 'o', 'ｏ' },
		{ 'p', 'ｐ' },
		{ 'q', 'ｑ' },
		{ 'r', 'ｒ' },
		{ 's', 'ｓ' },
		{ 't', 'ｔ' },
		{ 'u', 'ｕ' },
		{ 'v', 'ｖ' },
		{ 'w', 'ｗ' },
		{ 'x', 'ｘ' },
		{ 'y', 'ｙ' },
		{ 'z', 'ｚ' },
		{ ' ', '　' },
	};

    // 背景画像ファイル名リソースディレクトリ辞書
    static public Dictionary<string, string> RESOURCE_PAIRS = new Dictionary<string, string> { { "medal", "Medals" }, { "item", "Items" } };

	// メンバー変数
	GameObject bgAnimeObj;
	// リソースから取得するかどうか
	bool isLocalAssets;
	public UITexture charaTexture;
	public UILabel messageTextLabel;
	public UILabel messageTextLabel2;
	/// <summary>
	/// Speaker name. AddBackLog copies it into the log in cyan when it is not empty.
	/// </summary>
	public UILabel charaNameLabel;
	/// <summary>
	/// Template cloned once per choice; it needs a child named Label with a UILabel.
	/// </summary>
	public GameObject selectionItemBase;
	/// <summary>
	/// Full-screen sprite whose colour, alpha included, the fade command tweens.
	/// </summary>
	public UISprite fadeMask;
	public UISprite backLogBackground;
	/// <summary>
	/// Template cloned for the log scroll view, once for every log entry and speaker name.
	/// </summary>
	public GameObject backLogLabelBase;

	public SkeletonAnimation charaSpine;

	public UIScrollView backLogScrollView;
	/// <summary>
	/// Overlay pictures currently shown. Each is found again by its GameObject name, which
	/// ShowPicture sets to the picture id.
	/// </summary>
	List<UITexture> pictures;
	public GameObject pictureBase;
	public GameObject picturesRoot;
	public UITexture backgroundTexture;
	/// <summary>
	/// Parent moved by the shake effect, and put back at the origin on every frame without a shake.
	/// </summary>
	public GameObject fieldView;
	public UIScrollBar backLogScrollBar;
	/// <summary>
	/// Shown only while messageWaiting is set; Update bobs it up and down.
	/// </summary>
	public GameObject waitIcon;
	/// <summary>
	/// Hidden by UpdateCommand once no skip label lies ahead of the current command.
	/// </summary>
	public GameObject skipButton;
	public UIPanel backLogMaskPanel;
	/// <summary>
	/// Full-screen tap target. It is turned off while the back log is open, so taps there don't
	/// advance the script.
	/// </summary>
	public GameObject clickable;
	AppData appData;

	// 実行予定のコマンドリスト
	List<CommandData> commands;
	// タップを待つ場合にtrue
	bool messageWaiting;

	// 現在のコマンド
	int currentCommandIndex;

	// メッセージ文字出力
	int messageTextCharIndex;
	/// <summary>
	/// Index of the part, inside the message command being typed, that is typed now.
	/// </summary>
	int messageTextPartIndex;
	/// <summary>
	/// True from the first queued message command until the message is cleared; taps only act on
	/// the message while it is set.
	/// </summary>
	bool messageTextRunning;
	/// <summary>
	/// True while characters remain to be typed. UpdateMessage clears it once every queued message
	/// command is finished.
	/// </summary>
	bool messageTextAnimationRunning;
	/// <summary>
	/// Message commands shown together in the current window, in order; messageCommandIndex points
	/// at the one being typed.
	/// </summary>
	List<CommandData> runningMessageCommands;
	int messageCommandIndex;
	/// <summary>
	/// Seconds between characters for the current message. Every message command resets it from
	/// defaultCharWaitInterval.
	/// </summary>
	float charWaitInterval;
	/// <summary>
	/// Countdown to the next character. A negative leftover carries into the next character, so one
	/// frame can type several.
	/// </summary>
	float messageCharWaitTime;

	// 選択肢
	List<SelectionItem> selectionItems;
	/// <summary>
	/// True while choice buttons are shown. It stops UpdateCommand and makes screen taps do
	/// nothing.
	/// </summary>
	bool selectionRunning;
	public UIPanel uiPanel;

	/// <summary>
	/// Colour tag placed before each new message; a color command outside a message changes it.
	/// </summary>
	string defaultColorStr;
	/// <summary>
	/// Set by a tap that closes the message; UpdateCommand clears the message on its next run.
	/// </summary>
	bool messageDisappearing;
	float defaultCharWaitInterval;
	/// <summary>
	/// Seconds left of a wait command. While it is above zero, UpdateCommand only counts down.
	/// </summary>
	double waitTime;
	/// <summary>
	/// Seconds since the fade started, clamped to fadeDuration when the fade ends.
	/// </summary>
	double fadeTime;
	float fadeDuration;
	bool fadeRunning;
	Color fadePreColor;
	Color fadeNextColor;
	bool backLogShowing;
	List<string> backLogTexts;
	/// <summary>
	/// Text of the message lines since the last flush. AddBackLog turns it into a label and starts
	/// a new builder.
	/// </summary>
	StringBuilder backLogStringBuiler;
	/// <summary>
	/// Log labels in the order they were added; each new one is placed below the last.
	/// </summary>
	List<UILabel> backLogLabels;
	float shakeTime;
	float shakeDuration;
	/// <summary>
	/// Largest offset in each axis, in local units.
	/// </summary>
	float shakeStrength;
	bool shakeRunning;
	bool showSSAnimationRunning;
	string nextBackgroundFilename;
	bool backgroundChanging;
	/// <summary>
	/// Seconds into the background change: the first 0.5 darken the background and the next 0.5
	/// brighten it.
	/// </summary>
	double backgroundChangeTime;
	/// <summary>
	/// True until the new texture has been swapped in at the dark midpoint of a background change.
	/// </summary>
	bool backgroundFadeOut;

	//本編を飛ばすフラグ
	bool skipRunning;
	bool scriptEnded;
	/// <summary>
	/// Object handed over by AppData when the scene starts. Callback commands call its methods by
	/// name.
	/// </summary>
	MonoBehaviour eventReceiver;

	// 前フレームから経過した秒数
	double elapsedTime;

    public UIPanel panel;
    /// <summary>
    /// Five standing character slots, in order from slot 0 to 4; showStandChara arguments fill them
    /// by position.
    /// </summary>
    public UITexture standCharaTexture1;
    public UITexture standCharaTexture2;
    public UITexture standCharaTexture3;
    public UITexture standCharaTexture4;
    public UITexture standCharaTexture5;

    /// <summary>
    /// Set to fade a slot out. CharaFadeOut lowers its alpha each frame and clears the flag at
    /// zero, and a new character for that slot waits until then.
    /// </summary>
    public bool isFadeOutStandCharaTexture1 = false;
    public bool isFadeOutStandCharaTexture2 = false;
    public bool isFadeOutStandCharaTexture3 = false;
    public bool isFadeOutStandCharaTexture4 = false;
    public bool isFadeOutStandCharaTexture5 = false;

    /// <summary>
    /// Current motion name for each slot, or empty for none. MotionStandChara reads these every
    /// frame, and any tap clears them all.
    /// </summary>
    public string motionStandCharaTexture1 = string.Empty;
	public string motionStandCharaTexture2 = string.Empty;
	public string motionStandCharaTexture3 = string.Empty;
	public string motionStandCharaTexture4 = string.Empty;
	public string motionStandCharaTexture5 = string.Empty;

	/// <summary>
	/// Motion length for each slot, in seconds as text, or loop. Only a value other than loop is
	/// parsed, by MotionStandCharaCoroutine.
	/// </summary>
	public string motionTimeStandCharaTexture1 = string.Empty;
	public string motionTimeStandCharaTexture2 = string.Empty;
	public string motionTimeStandCharaTexture3 = string.Empty;
	public string motionTimeStandCharaTexture4 = string.Empty;
	public string motionTimeStandCharaTexture5 = string.Empty;
	// ダウンロード中かどうか
	public bool isAssetLoading = false;

	// すべてのアセットがロード終了しているかどうか
	public bool isCompleteAssetLoad = false;
	/// <summary>
	/// Preloaded assets keyed by the file name used in the script. CreateAssetDictionary fills them
	/// before playback, and the commands index them directly.
	/// </summary>
	public Dictionary<string, Texture2D> assetDictionaryBg = new Dictionary<string, Texture2D>();
	public Dictionary<string, GameObject> assetDictionaryBgAnime = new Dictionary<string, GameObject>();
	public Dictionary<string, GameObject> assetDictionaryShowSSAnime = new Dictionary<string, GameObject>();

	/// <summary>
	/// SpriteStudio view found under the child View2D; background and full-screen animations are
	/// parented to it.
	/// </summary>
	private Script_SpriteStudio_DrawManagerView animationView2D;

	/// <summary>
	/// Full-screen animation component and its instance, both destroyed in StopShowSSAnimation.
	/// </summary>
	private Script_SpriteStudio_PartsRoot fullScreenAnimation;
	private GameObject fullScreenAnimationObj;

	public Dictionary<string, Texture2D> assetDictionaryShowPicture = new Dictionary<string, Texture2D>();
	public Dictionary<string, Texture2D> assetDictionaryShowStandChara = new Dictionary<string, Texture2D>();

	/// <summary>
	/// Covers the screen while assets load; hidden once CreateAssetDictionary finishes.
	/// </summary>
	[SerializeField]
	private CommonMask mask = null;

	[SerializeField]
	Script_SpriteStudio_PartsRoot ssBusy = null;

    /// <summary>
    /// Shared direction of the choice shine pulse for all choices together: true raises alpha and
    /// false lowers it.
    /// </summary>
    public bool isSelectItemShine = false;

	// 初期化
	public void Awake()
	{
		// Cleared here so the flag only holds for a script that contains playBgmContinue;
		// ReadScript sets it again in that case.
		VariableManager.playBgmContinue = false;

		appData = AppData.GetInstance();
		selectionItems = new List<SelectionItem>();
		backLogShowing = false;
		// The back log starts hidden; OnClickLog toggles these three together.
		backLogBackground.gameObject.SetActive(false);
		backLogScrollView.gameObject.SetActive(false);
		backLogScrollBar.gameObject.SetActive(false);
		// The lists are created before Start loads the script, because Reset and the commands use
		// them.
		backLogLabels = new List<UILabel>();
		pictures = new List<UITexture>();
		runningMessageCommands = new List<CommandData>();
	}

	public void Start()
	{
		//計測用処理
		if (PlayerPrefs.GetInt("prologueState", -1) == 2) {
			GoogleUniversalAnalytics.Instance.sendEventHit("ClientState", "prologue_1_start", null);
			
		}
		
		if (PlayerPrefs.GetInt("prologueState", -1) == 4) {
			GoogleUniversalAnalytics.Instance.sendEventHit("ClientState", "prologue_2_start", null);
		}
	   
	   
		if (PlayerPrefs.GetInt("prologueState", -1) == 6) {
			GoogleUniversalAnalytics.Instance.sendEventHit("ClientState", "epi_1_1_start", null);
		}	
		
		// StopShowSSAnimation restores these same panel orders after a full-screen animation.
		uiPanel.sortingOrder = 5;
		backLogMaskPanel.depth = 5;
		
		panel.sortingOrder = 0;
		
		// Loading continues in coroutines: the script is parsed, its assets are preloaded, and
		// only then is playback enabled.
		LoadScript(appData.dramaScriptFilename);

		// The receiver is taken and the AppData slot is cleared, so the receiver is used by this
		// drama only.
		eventReceiver = appData.dramaEventReceiver;
		appData.dramaEventReceiver = null;
	}

    public void ResetMotionStandCharas()
            {
        // Stops the motion of every slot by clearing its name. OnClickClickable calls this on each
        // tap, so a motion lasts at most until the next tap.
        this.motionStandCharaTexture1 = string.Empty;
        this.motionStandCharaTexture2 = string.Empty;
        this.motionStandCharaTexture3 = string.Empty;
        this.motionStandCharaTexture4 = string.Empty;
        this.motionStandCharaTexture5 = string.Empty;
    }

	public void MotionStandChara()
	{
		// Recomputes each slot's position from elapsedTime every frame; a slot without a handled
		// motion is not touched. Surprise bounces 20 units at sin(16πt), which is 8 cycles per
		// second. Laugh sways 15 units at 1.5 cycles per second and tilts up to 2 degrees. Worry
		// trembles 4 units at 10 cycles per second. All motions swing around y = -350 and keep the
		// slot's x.
		if (this.motionStandCharaTexture1 == Drama.MOTION_TYPE_SURPRISE)
        {
            this.standCharaTexture1.transform.localPosition = new Vector3(this.standCharaTexture1.transform.localPosition.x, Mathf.Sin((float)(this.elapsedTime / 1.0 * 16.0 * 3.1415927410125732)) * 20f + (float)-350, 0f);
        }
        if(this.motionStandCharaTexture1 == Drama.MOTION_TYPE_LAUGH)
        {
            this.standCharaTexture1.transform.localPosition = new Vector3(this.standCharaTexture1.transform.localPosition.x, Mathf.Sin((float)(this.elapsedTime / 1.0 * 3.0 * 3.1415927410125732)) * 15f + (float)-350, 0f);
            this.standCharaTexture1.transform.localRotation = Quaternion.Euler(this.standCharaTexture1.transform.localEulerAngles.x, this.standCharaTexture1.transform.localEulerAngles.y, Mathf.Sin((float)(this.elapsedTime / 1.0 * 3.0 * 3.1415927410125732)) * 2f);
        }
        if(this.motionStandCharaTexture1 == Drama.MOTION_TYPE_WORRY)
        {
            this.standCharaTexture1.transform.localPosition = new Vector3(this.standCharaTexture1.transform.localPosition.x, Mathf.Sin((float)(this.elapsedTime / 1.0 * 20.0 * 3.1415927410125732)) * 4f + (float)-350, 0f);
        }

        if(this.motionStandCharaTexture2 == Drama.MOTION_TYPE_LAUGH)
        {
            this.standCharaTexture2.transform.localPosition = new Vector3(this.standCharaTexture2.transform.localPosition.x, Mathf.Sin((float)(this.elapsedTime / 1.0 * 3.0 * 3.1415927410125732)) * 15f + (float)-350, 0f);
            this.standCharaTexture2.transform.localRotation = Quaternion.Euler(this.standCharaTexture2.transform.localEulerAngles.x, this.standCharaTexture2.transform.localEulerAngles.y, Mathf.Sin((float)(this.elapsedTime / 1.0 * 3.0 * 3.1415927410125732)) * 2f);
        }
        if(this.motionStandCharaTexture2 == Drama.MOTION_TYPE_SURPRISE)
        {
            this.standCharaTexture2.transform.localPosition = new Vector3(this.standCharaTexture2.transform.localPosition.x, Mathf.Sin((float)(this.elapsedTime / 1.0 * 16.0 * 3.1415927410125732)) * 20f + (float)-350, 0f);
        }
        if(this.motionStandCharaTexture2 == Drama.MOTION_TYPE_WORRY)
        {
            this.standCharaTexture2.transform.localPosition = new Vector3(this.standCharaTexture2.transform.localPosition.x, Mathf.Sin((float)(this.elapsedTime / 1.0 * 20.0 * 3.1415927410125732)) * 4f + (float)-350, 0f);
        }

        if(this.motionStandCharaTexture3 == Drama.MOTION_TYPE_LAUGH)
        {
            this.standCharaTexture3.transform.localPosition = new Vector3(this.standCharaTexture3.transform.localPosition.x, Mathf.Sin((float)(this.elapsedTime / 1.0 * 3.0 * 3.1415927410125732)) * 15f + (float)-350, 0f);
            this.standCharaTexture3.transform.localRotation = Quaternion.Euler(this.standCharaTexture3.transform.localEulerAngles.x, this.standCharaTexture3.transform.localEulerAngles.y, Mathf.Sin((float)(this.elapsedTime / 1.0 * 3.0 * 3.1415927410125732)) * 2f);
        }
        if(this.motionStandCharaTexture3 == Drama.MOTION_TYPE_SURPRISE)
        {
            this.standCharaTexture3.transform.localPosition = new Vector3(this.standCharaTexture3.transform.localPosition.x, Mathf.Sin((float)(this.elapsedTime / 1.0 * 16.0 * 3.1415927410125732)) * 20f + (float)-350, 0f);
        }
        if(this.motionStandCharaTexture3 == Drama.MOTION_TYPE_WORRY)
        {
            this.standCharaTexture3.transform.localPosition = new Vector3(this.standCharaTexture3.transform.localPosition.x, Mathf.Sin((float)(this.elapsedTime / 1.0 * 20.0 * 3.1415927410125732)) * 4f + (float)-350, 0f);
        }

        if(this.motionStandCharaTexture4 == Drama.MOTION_TYPE_SURPRISE)
        {
            this.standCharaTexture4.transform.localPosition = new Vector3(this.standCharaTexture4.transform.localPosition.x, Mathf.Sin((float)(this.elapsedTime / 1.0 * 16.0 * 3.1415927410125732)) * 20f + (float)-350, 0f);
        }
        if(this.motionStandCharaTexture4 == Drama.MOTION_TYPE_LAUGH)
        {
            this.standCharaTexture4.transform.localPosition = new Vector3(this.standCharaTexture4.transform.localPosition.x, Mathf.Sin((float)(this.elapsedTime / 1.0 * 3.0 * 3.1415927410125732)) * 15f + (float)-350, 0f);
            this.standCharaTexture4.transform.localRotation = Quaternion.Euler(this.standCharaTexture4.transform.localEulerAngles.x, this.standCharaTexture4.transform.localEulerAngles.y, Mathf.Sin((float)(this.elapsedTime / 1.0 * 3.0 * 3.1415927410125732)) * 2f);
        }
        if(this.motionStandCharaTexture4 == Drama.MOTION_TYPE_WORRY)
        {
            this.standCharaTexture4.transform.localPosition = new Vector3(this.standCharaTexture4.transform.localPosition.x, Mathf.Sin((float)(this.elapsedTime / 1.0 * 20.0 * 3.1415927410125732)) * 4f + (float)-350, 0f);

        }

        if(this.motionStandCharaTexture5 == Drama.MOTION_TYPE_SURPRISE)
        {
            this.standCharaTexture5.transform.localPosition = new Vector3(this.standCharaTexture5.transform.localPosition.x, Mathf.Sin((float)(this.elapsedTime / 1.0 * 16.0 * 3.1415927410125732)) * 20f + (float)-350, 0f);
        }
        if(this.motionStandCharaTexture5 == Drama.MOTION_TYPE_LAUGH)
        {
            this.standCharaTexture5.transform.localPosition = new Vector3(this.standCharaTexture5.transform.localPosition.x, Mathf.Sin((float)(this.elapsedTime / 1.0 * 3.0 * 3.1415927410125732)) * 15f + (float)-350, 0f);
            this.standCharaTexture5.transform.localRotation = Quaternion.Euler(this.standCharaTexture5.transform.localEulerAngles.x, this.standCharaTexture5.transform.localEulerAngles.y, Mathf.Sin((float)(this.elapsedTime / 1.0 * 3.0 * 3.1415927410125732)) * 2f);

        }
        if(this.motionStandCharaTexture5 == Drama.MOTION_TYPE_WORRY)
        {
            this.standCharaTexture5.transform.localPosition = new Vector3(this.standCharaTexture5.transform.localPosition.x, Mathf.Sin((float)(this.elapsedTime / 1.0 * 20.0 * 3.1415927410125732)) * 4f + (float)-350, 0f);
        }
    }

	public IEnumerator MotionStandCharaCoroutine(int index)
	{
		// Ends a timed motion. For slot index 1 to 5 it waits the slot's motion time in seconds,
		// for example 1.5, and then clears the motion name so MotionStandChara stops moving that
		// slot. The text must parse as a float or float.Parse throws; any other index does
		// nothing.
		if (index == 1)
		{
			while (this.motionStandCharaTexture1 != string.Empty)
			{
				yield return new WaitForSeconds(float.Parse(this.motionTimeStandCharaTexture1));
				this.motionStandCharaTexture1 = string.Empty;
			}
		}
		else if (index == 2)
		{
			while (this.motionStandCharaTexture2 != string.Empty)
			{
				yield return new WaitForSeconds(float.Parse(this.motionTimeStandCharaTexture2));
				this.motionStandCharaTexture2 = string.Empty;
			}
		}
		else if (index == 3)
		{
			while (this.motionStandCharaTexture3 != string.Empty)
			{
				yield return new WaitForSeconds(float.Parse(this.motionTimeStandCharaTexture3));
				this.motionStandCharaTexture3 = string.Empty;
			}
		}
		else if (index == 4)
		{
			while (this.motionStandCharaTexture4 != string.Empty)
			{
				yield return new WaitForSeconds(float.Parse(this.motionTimeStandCharaTexture4));
				this.motionStandCharaTexture4 = string.Empty;
			}
		}
		else if (index == 5)
		{
			while (this.motionStandCharaTexture5 != string.Empty)
			{
				yield return new WaitForSeconds(float.Parse(this.motionTimeStandCharaTexture5));
				this.motionStandCharaTexture5 = string.Empty;
			}
		}
	}

	// 1フレーム処理
    public void Update()
    {
        // Character motion and fade-out run every frame, even before the assets have finished
        // loading.
        this.MotionStandChara();
        this.CharaFadeOut();
        float screenScale = 1280f / (float)Screen.height;
        float screenWidth = (float)Screen.width * screenScale;
        if (screenWidth > 854f)
        {
            screenWidth = 854f;
        }
        screenWidth *= 0.5f;
        // elapsedTime is the common clock for the wait icon and all character motions.
        this.elapsedTime += (double) Time.deltaTime;
        // Bobs the icon 7 units up and down, one cycle per second.
        this.waitIcon.transform.localPosition = new Vector3(0f, Mathf.Sin((float)((this.elapsedTime / 1.0 * 2.0 * 3.1415927410125732))) * 7f, 0f);
        this.waitIcon.SetActive(this.messageWaiting);
        // A skip requested by OnClickSkip is applied here: the message and all running effects are
        // stopped and reset, and then playback jumps past the skip label.
        if (this.skipRunning)
        {
            this.skipRunning = false;
            this.EndSelection();
            this.ClearMessage();
            this.waitTime = 0.0;
            this.messageCharWaitTime = 0f;
            this.selectionRunning = false;
            this.messageDisappearing = false;
            this.waitTime = 0.0;
            this.fadeRunning = false;
            this.fadeTime = 0.0;
            this.fadeDuration = 1f;
            // Text collected for the log since the last flush is dropped, not logged.
            this.backLogStringBuiler = new StringBuilder();
            this.shakeRunning = false;
            this.shakeTime = 0f;
            this.backgroundChanging = false;
            // MoveToLabel searches from the current command onward; OnClickSkip only sets the flag
            // when it finds the label there.
            this.MoveToLabel(Drama.SKIP_LABEL);
        }
        // Nothing below runs until CreateAssetDictionary has preloaded every asset and reset the
        // state.
        if (this.isCompleteAssetLoad)
	    {
            // Holding the button during a full-screen animation speeds the whole game up tenfold;
            // at all other times the time scale is kept at 1.
            if (this.isShowSSAnimationRunning)
            {
                if (Input.GetMouseButton(0))
                {
                    Time.timeScale = 10f;
                }
                else
                {
                    Time.timeScale = 1f;
                }
            }
            else
            {
                Time.timeScale = 1f;
            }
            // Pulses the shine on each shown choice. Choices are named by their index, so the
            // shine of item i is found at Panel/UI/i/SelectItemShine. The shared flag flips at 0
            // and at 1, and alpha moves by 0.1 per frame, so one full pulse takes about twenty
            // frames.
            if (this.selectionItems != null)
            {
                int itemIndex = 0;
                using (List<SelectionItem>.Enumerator enumerator = this.selectionItems.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        SelectionItem current = enumerator.Current;
                        UISprite shine = base.gameObject.transform.Find(string.Format("Panel/UI/{0}/SelectItemShine", itemIndex.ToString())).GetComponent<UISprite>();
                        if (shine.gameObject.activeSelf)
                        {
                            if (shine.alpha <= 0f)
                            {
                                this.isSelectItemShine = true;
                            }
                            if (shine.alpha >= 1f)
                            {
                                this.isSelectItemShine = false;
                            }
                            if (this.isSelectItemShine)
                            {
                                shine.alpha += 0.1f;
                            }
                            else
                            {
                                shine.alpha -= 0.1f;
                            }
                        }
                        itemIndex++;
                    }
                }
            }
            // Advances the script before the effects below are updated this frame.
            this.UpdateCommand();
            // Fades linearly, alpha included, from the colour the mask had when the fade started
            // to the target. Example: black at alpha 0 to black at alpha 1 over 2 seconds gives
            // alpha 0.25 after 0.5 seconds.
            if (this.fadeRunning)
            {
                this.fadeTime += (double) Time.deltaTime;
                if (this.fadeTime >= (double)this.fadeDuration)
                {
                    // Clamped so the last frame lands exactly on the target colour.
                    this.fadeTime = (double) this.fadeDuration;
                    this.fadeRunning = false;
                }
                this.fadeMask.color = this.fadePreColor + ((this.fadeNextColor - this.fadePreColor) * (float)(this.fadeTime / (double) this.fadeDuration));
            }
            else
            {
                // When no fade is running, the mask keeps the colour the last fade ended on.
                this.fadeMask.color = this.fadeNextColor;
            }
            // Each frame picks a new random offset in both axes within plus or minus
            // shakeStrength, so a strength of 20 can move the view up to 20 units either way.
            if (this.shakeRunning)
            {
                this.shakeTime += Time.deltaTime;
                float x = UnityEngine.Random.Range(-this.shakeStrength, this.shakeStrength);
                float y = UnityEngine.Random.Range(-this.shakeStrength, this.shakeStrength);
                this.fieldView.transform.localPosition = new Vector3(x, y, 0f);
                if (this.shakeTime >= this.shakeDuration)
                {
                    this.shakeRunning = false;
                }
            }
            else
            {
                this.fieldView.transform.localPosition = Vector3.zero;
            }
            // Background change through black. During the first 0.5 seconds the tint goes from
            // white to black, so 0.25 seconds gives 0.5 grey. At the midpoint the new texture is
            // swapped in once. The tint then rises again, so 0.75 seconds gives 0.5 grey, and
            // after 1 second it is white and the change is over.
            if (this.backgroundChanging)
            {
                this.backgroundChangeTime += (double) Time.deltaTime;
                float fadeHalfDuration = 0.5f;
                if (this.backgroundChangeTime < (double) fadeHalfDuration)
                {
                    this.backgroundTexture.color = new Color(1f - (float)this.backgroundChangeTime / fadeHalfDuration, 1f - (float)this.backgroundChangeTime / fadeHalfDuration, 1f - (float)this.backgroundChangeTime / fadeHalfDuration);
                }
                else if (this.backgroundFadeOut)
                {
                    // LoadBg with fade set clears backgroundFadeOut, so the swap happens in one
                    // frame only and later frames take the brightening branch.
                    this.LoadBg(this.nextBackgroundFilename, true);
                }
                else if (this.backgroundChangeTime < (double)(fadeHalfDuration * 2f))
                {
                    this.backgroundTexture.color = new Color(((float)this.backgroundChangeTime - fadeHalfDuration) / fadeHalfDuration, ((float)this.backgroundChangeTime - fadeHalfDuration) / fadeHalfDuration, ((float)this.backgroundChangeTime - fadeHalfDuration) / fadeHalfDuration);
                }
                else
                {
                    this.backgroundChanging = false;
                    this.backgroundTexture.color = Color.white;
                }
            }
            // The second label always mirrors the text of the main message label.
            this.messageTextLabel2.text = this.messageTextLabel.text;
        }
    }

	// 画面のどこかをタップした
    public void OnClickClickable()
    {
        // A tap first stops sound effects and all character motions.
        SoundManager.GetInstance().StopSE();
        this.ResetMotionStandCharas();
        // Taps do nothing during a choice or when no message is on screen.
        if (!this.selectionRunning)
        {
            if (this.messageTextRunning)
            {
                // Looks ahead from the current command for another message before the next
                // interrupting command. If one is there, the tap shows it too instead of closing
                // the window.
                bool hasMessage = false;
                for (int i = this.currentCommandIndex; i < this.commands.Count; i++)
                {
                    if (this.commands[i].commandName == "message")
                    {
                        hasMessage = true;
                        break;
                    }
                    if (this.IsIntteruptCommand(this.commands[i]))
                    {
                        break;
                    }
                }
                // If text is still typing or more message follows, the tap runs commands forward.
                // A message is queued and the run continues; a color command runs and ends the
                // run; any other non-interrupting command runs and the run continues; an
                // interrupting command runs and ends the run. Then all queued text is shown at
                // once.
                if ((!this.messageWaiting && (this.messageTextAnimationRunning || hasMessage)))
                {
                    while (this.currentCommandIndex < this.commands.Count)
                    {
                        CommandData command = this.commands[this.currentCommandIndex];
                        if (command.commandName == "message")
                        {
                            this.RunCommand(command, false);
                        }
                        else if (command.commandName == "color")
                        {
                            this.RunCommand(command, false);
                            this.currentCommandIndex++;
                            break;
                        }
                        else if (!this.RunCommand(command, false))
                        {
                            this.currentCommandIndex++;
                            break;
                        }
                        this.currentCommandIndex++;
                    }
                    // showAllImmediately types every remaining character in this one call.
                    this.UpdateMessage(true);
                }
                else
                {
                    // Otherwise the message is complete or waiting after a break, so the tap
                    // closes it. UpdateCommand then clears the message, which also lets the script
                    // continue.
                    this.messageDisappearing = true;
                }
            }
        }
    }

	// 選択肢ボタンをタップした
	public void OnClickSelectionItem(GameObject obj)
	{
		// Choice objects are named by their index in StartSelection, so the name gives the item.
		// The target label must lie ahead of the current command, because MoveToLabel only
		// searches forward; if it is not found, the script continues after the select.
		int index = int.Parse(obj.name);
		this.MoveToLabel(this.selectionItems[index].targetLabel);
		this.EndSelection();
	}

	// スキップボタンをタップした
	public void OnClickSkip()
	{
		// The skip only counts when a skip label is still ahead; the jump itself happens in
		// Update.
		if (LabelExistLater(SKIP_LABEL))
		{
			this.skipRunning = true;
		}
	}

	// ログボタンをタップした
	public void OnClickLog()
	{
		// Toggles the back log. While the log is shown, the choice buttons lose their colliders
		// and the full-screen tap target is off, so nothing advances behind the log.
		this.backLogShowing = !this.backLogShowing;

		// ログ表示中は選択肢ボタンを使用不可
		for (int i = 0; i < selectionItems.Count; i++)
		{
			selectionItems[i].obj.GetComponent<BoxCollider>().enabled = !this.backLogShowing;
		}

		if (this.backLogShowing){
			
			// Raises the Draggable widget to the log's depth while the log is open, and puts it
			// back to 0 when the log closes.
			uiPanel.transform.Find("Draggable").GetComponent<UIWidget>().depth = 9010;
		}
		else
		{
			uiPanel.transform.Find("Draggable").GetComponent<UIWidget>().depth = 0;
		}			

		backLogBackground.gameObject.SetActive(backLogShowing);
		backLogScrollView.gameObject.SetActive(backLogShowing);
		backLogScrollBar.gameObject.SetActive(backLogShowing);
		clickable.gameObject.SetActive(!backLogShowing);
		// The log opens at the top of the scroll view each time.
		backLogScrollBar.value = 0;
		backLogScrollView.ResetPosition();

		// The log panels are set above the message UI on every toggle, whether it opens or closes
		// the log.
		backLogMaskPanel.sortingOrder = 9000;
		backLogMaskPanel.depth = 9000;
		backLogScrollView.panel.sortingOrder = 9010;
		backLogScrollView.panel.depth = 9010;
	}

	// 分岐の終了
	void EndSelection()
	{
		// Hides the choice objects without destroying them; StartSelection destroys them before
		// building the next set.
		for (int i = 0; i < selectionItems.Count; i++)
		{
			selectionItems[i].obj.SetActive(false);
		}

		this.selectionRunning = false;
	}

	// メッセージを一旦閉じる
	void ClearMessage()
	{
		// Empties the message window and its typing state, including the queued message commands.
		// The back log text collected so far is kept.
		messageWaiting = false;
		messageTextCharIndex = 0;
		messageTextPartIndex = 0;
		messageTextRunning = false;
		messageTextAnimationRunning = false;
		runningMessageCommands.Clear();
		messageCommandIndex = 0;
		messageTextLabel.text = string.Empty;
        messageTextLabel2.text = string.Empty;
	}

	// バックログにメッセージログを追加する
	void AddBackLog()
	{
		// Turns the log text collected since the last flush into a label for the scroll view,
		// after a cyan speaker-name label when a speaker is set. Each label goes 20 units below
		// the bottom of the previous one: after a label at y = -100 that is 60 tall, the next goes
		// at -100 - (20 + 60) = -180. The very first label is at y = 0.
		string backLog = backLogStringBuiler.ToString();
		backLogTexts.Add(backLog);

		// A new builder starts the next log entry.
		backLogStringBuiler = new StringBuilder();

		if (charaNameLabel.text != string.Empty)
		{
			UILabel label1 = backLogLabelBase.Clone<UILabel>(backLogScrollView.gameObject);
			label1.gameObject.SetActive(true);
			label1.text = charaNameLabel.text;
			label1.color = Color.cyan;

			float posY1 = 0;
			if (backLogLabels.Count > 0)
			{
				posY1 -= 20 + backLogLabels[backLogLabels.Count - 1].CalculateBounds().size.y;
				posY1 += backLogLabels[backLogLabels.Count - 1].transform.localPosition.y;
			}

			label1.transform.localPosition = new Vector3(0, posY1);
			backLogLabels.Add(label1);
		}


		UILabel label = backLogLabelBase.Clone<UILabel>(backLogScrollView.gameObject);
		label.gameObject.SetActive(true);
		label.text = backLog;

		float posY = 0;
		if (backLogLabels.Count > 0)
		{
			posY -= 20 + backLogLabels[backLogLabels.Count - 1].CalculateBounds().size.y;
			posY += backLogLabels[backLogLabels.Count - 1].transform.localPosition.y;
		}

		label.transform.localPosition = new Vector3(0, posY);
		backLogLabels.Add(label);

		float bottom = -backLogLabels[backLogLabels.Count - 1].transform.localPosition.y + backLogLabels[backLogLabels.Count - 1].CalculateBounds().size.y;
		if (bottom < BACK_LOG_SCROLL_VIEW_HEIGHT)
		{
			bottom = BACK_LOG_SCROLL_VIEW_HEIGHT;
		}
	}

	// メッセージ文字出力
	void UpdateMessage(bool showAllImmediately)
	{
		// Time available this frame. Each typed character uses up the wait before it, and leftover
		// time carries over to the next character.
		float frameTimeRemain = Time.deltaTime;
		// 各文字をタイプライター風に表示
		while (messageCommandIndex < runningMessageCommands.Count)
		{
			CommandData messageCommand = this.runningMessageCommands[messageCommandIndex];
			MessageTextPart part = messageCommand.messageTextParts[messageTextPartIndex];

			// テキスト部分
			if (part.commandData == null)
			{
				// １文字表示するごとにインターバルを入れる
				if (!showAllImmediately)
				{
					// Example with charWaitInterval 0.05 and frames of 0.016 seconds: the wait
					// goes 0.05, 0.034, 0.018, 0.002 and then -0.014, so a character appears about
					// every fourth frame. With an interval of 0 the wait always goes negative, so
					// the whole text appears in one frame.
					messageCharWaitTime -= frameTimeRemain;
					if (messageCharWaitTime < 0)
					{
						frameTimeRemain = -messageCharWaitTime;
					}
					else
					{
						break;
					}
				}

				if ((messageCharWaitTime <= 0 || showAllImmediately) && messageTextCharIndex < part.text.Length)
				{
					// Line breaks are forced at character indices 20, 40, 60, 80 and 100 of a text
					// part, except when the character there is 。 or 、, which stays on the line.
					// The count restarts at each part, so an inline command starts it again.
					if (messageTextCharIndex == 20 ||
						messageTextCharIndex == 40 ||
						messageTextCharIndex == 60 ||
						messageTextCharIndex == 80 ||
						messageTextCharIndex == 100)
					{
						if (part.text[messageTextCharIndex].ToString() == "。" || part.text[messageTextCharIndex].ToString() == "、")
						{
							messageTextLabel.text += part.text[messageTextCharIndex].ToString();
						}
						else
						{
							messageTextLabel.text += "\n" + part.text[messageTextCharIndex].ToString();
						}
					}
					else
					{
						messageTextLabel.text += part.text[messageTextCharIndex].ToString();
					}

					messageTextCharIndex++;
					// Every typed character, in the show-all path too, resets the wait to the
					// interval.
					messageCharWaitTime = charWaitInterval;
				}

				// Empty text parts, such as the one before a leading inline command, are passed
				// over at once.
				if (messageTextCharIndex >= part.text.Length)
				{
					messageTextPartIndex++;
					messageTextCharIndex = 0;
				}
			}
			// コマンド部分
			else
			{
				// Inline commands such as color or charWait run with inMessage true, so they only
				// change this message's output.
				RunCommand(part.commandData, true);
				messageTextPartIndex++;
			}

			// After the last part of a message command, a newline separates it from the next
			// queued message.
			if (messageTextPartIndex >= messageCommand.messageTextParts.Count)
			{
				messageTextPartIndex = 0;
				messageCommandIndex++;
				messageTextLabel.text += "\n";
			}
		}

		// Typing only stops when every queued message is done; until then UpdateCommand keeps the
		// script from advancing.
		if (messageCommandIndex == runningMessageCommands.Count)
		{
			messageTextAnimationRunning = false;
		}
	}

	void UpdateCommand()
	{
		// Counts down a wait, advances typing and applies a pending clear, then returns early
		// while any blocking state is on; otherwise it runs the next batch of commands.
		if (this.waitTime> 0)
		{
			// The frame time goes only to the wait; typing and everything else pause until the
			// wait runs out.
			this.waitTime -= Time.deltaTime;
			return;
		}

		if (this.messageTextAnimationRunning)
		{
			UpdateMessage(false);
		}

		// A tap that closed the message is applied here. ClearMessage also clears messageWaiting,
		// so the script can go on.
		if (this.messageDisappearing)
		{
			this.messageDisappearing = false;
			ClearMessage();
		}

		if (this.messageWaiting)
		{
			return;
		}

		if (this.selectionRunning)
		{
			return;
		}

		if (this.messageTextAnimationRunning)
		{
			return;
		}

		if (this.fadeRunning)
		{
			return;
		}

		if (this.shakeRunning)
		{
			return;
		}

		if (this.backgroundChanging)
		{
			return;
		}

		// ドラマのスクリプトが終了した時の動作
		if (this.currentCommandIndex >= this.commands.Count)
		{
			// The routing below runs once; later frames wait for the movie window or the scene change.
			if (this.scriptEnded) { return; }
			this.scriptEnded = true;
			// State 2: playback stops here and the movie confirm window takes over.
			if (PlayerPrefs.GetInt("prologueState", -1) == 2){
				UnityEngine.Time.timeScale = 1.0f;
				movieConfirmWindow.Show();
			}
			else if (PlayerPrefs.GetInt("prologueState", -1) == 4){
				// State 4: the area_1 package is queued if missing, assetDownloadRemainCount is
				// set, the state moves to 5 and the asset download scene is loaded.
				UnityEngine.Time.timeScale = 1.0f;
				if(AssetLoadManager.Instance.isContainPackage("area_1") == false){
					AssetLoadManager.Instance.AddPackage("area_1", true);
				}
				
				PlayerPrefs.SetInt("assetDownloadRemainCount", 9999);
				PlayerPrefs.SetInt("prologueState", 5);
				PlayerPrefs.Save();
				AppMain.GetInstance().ChangeScene(AppMain.Scene.AssetDownload, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DRAMA_SCENE_IN, AppMain.SceneOption.Destroy);
				
				//計測用処理
				GoogleUniversalAnalytics.Instance.sendEventHit("ClientState", "prologue_2_end", null);
			}
			else if (PlayerPrefs.GetInt("prologueState", -1) == 6){
				// State 6: area-list, my-page and area 1 quest-list requests are started before
				// the scene changes.
				WebAPIProcess.GetInstance().Begin(new WebAPI.AreaList.Get());
				UnityEngine.Time.timeScale = 1.0f;
				// State 6 sets state 7 before the requests are sent and the scene changes.
				PlayerPrefs.SetInt("prologueState", 7);
				PlayerPrefs.Save();
				//マイページのクリスタルの数を更新する
				WebAPI.Users.MyPage.Get request = new WebAPI.Users.MyPage.Get();
				WebAPIProcess.GetInstance().Begin(request);
				appData.backupData.currentAreaId = 1;
				// クエストリストを取得
				WebAPI.Area.QuestList.Get request2 = new WebAPI.Area.QuestList.Get();
				request2.areaId = 1;
				WebAPIProcess.GetInstance().Begin(request2);
				
				AppMain.GetInstance().ChangeScene(appData.dramaNextScene, TransitionData.DRAMA_SCENE_OUT, TransitionData.DEFAULT_SCENE_IN, AppMain.SceneOption.Destroy);

				//計測用処理
				GoogleUniversalAnalytics.Instance.sendEventHit("ClientState", "epi_1_1_end", null);
			}
			else{
				// Any other state marks the script as read in AppData and goes to dramaNextScene
				// with the KeepAlive option.
				appData.DramaRecordRead( appData.dramaScriptFilename );
				AppMain.GetInstance().ChangeScene(appData.dramaNextScene, TransitionData.DRAMA_SCENE_OUT, TransitionData.DEFAULT_SCENE_IN, AppMain.SceneOption.KeepAlive, true);
			}
			return;
		}

		// スキップ先のラベルがなければスキップボタンを消す
		if ((skipButton.gameObject.activeSelf == true) && (LabelExistLater(SKIP_LABEL) == false))
		{
			skipButton.SetActive(false);
		}

		// 次を処理
		while (this.currentCommandIndex < this.commands.Count)
		{
			CommandData command = this.commands[this.currentCommandIndex];
            if (!this.RunCommand(command, false))
			{
				this.currentCommandIndex++;
				break;
			}
			this.currentCommandIndex++;
		}
	}

	bool IsIntteruptCommand(CommandData command)
	{
		// These are the commands after which UpdateCommand stops running commands for this frame.
		// Names are compared exactly as written in the script, while RunCommand lowercases them,
		// so a name in other casing still runs but does not interrupt.
		return command.commandName == "message" || 
			command.commandName == "break" || 
			command.commandName == "showChara" || 
			command.commandName == "showCharaSpine" || 
			command.commandName == "select" || 
			command.commandName == "fade" || 
			command.commandName == "shake" || 
			command.commandName == "bgAnime" || 
			command.commandName == "bg"|| 
			command.commandName == "showSSAnimation";
	}

	IEnumerator CreateAssetDictionaryShowStandChara(string fileName)
	{
		// Loads one standing character texture into assetDictionaryShowStandChara, either from the
		// Dramas/StandCharas resources or from an asset bundle named file + .png. Every path
		// clears isAssetLoading, which CreateAssetDictionary waits on; a cached name clears it at
		// once. A bundle that yields no asset is logged and leaves no entry.
		if (assetDictionaryShowStandChara.ContainsKey(fileName))
		{
			isAssetLoading = false;
			yield break;
		}

		if (isLocalAssets)
		{
			this.isAssetLoading = false;
            Texture2D tex2d = AppMain.GetInstance().ResourceLoad<Texture2D>(string.Format("Dramas/StandCharas/{0}", fileName));
            assetDictionaryShowStandChara.Add(fileName, tex2d);
		}
		else
		{
			// キャラ一枚絵
			yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(string.Format("{0}.png", fileName), typeof(Texture2D), true, (string asset_name, Object asset) => {
				isAssetLoading = false;
				if (asset == null)
				{
					Debug.LogWarning(string.Format("キャラクタ {0} がみつかりません", fileName));
				}
				else if (!assetDictionaryShowStandChara.ContainsKey(fileName))
				{
					assetDictionaryShowStandChara.Add(fileName, asset as Texture2D);
				}
			}
			);
	
		}

	}

	IEnumerator CreateAssetDictionaryShowPicture(string fileName)
	{
		// Loads a picture texture from an asset bundle only, whatever isLocalAssets says. It
		// otherwise follows the same flag and caching rules as the standing character loader.
		if (assetDictionaryShowPicture.ContainsKey(fileName))
		{
			isAssetLoading = false;
			yield break;
		}

		// 画像
		yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(fileName + ".png", typeof(Texture2D), true, (string asset_name, Object asset) => {
			isAssetLoading = false;
			if (asset == null)
			{
				Debug.LogWarning(string.Format("画像 {0} がみつかりません", fileName));
			}
			else if (!assetDictionaryShowPicture.ContainsKey(fileName))
			{
				assetDictionaryShowPicture.Add(fileName, asset as Texture2D);
			}
		}
		);
	}

	IEnumerator CreateAssetDictionaryBg(string fileName)
	{
		// Same loading pattern for background textures, from Dramas/Backgrounds or from a .png
		// bundle.
		if (assetDictionaryBg.ContainsKey(fileName))
		{
			isAssetLoading = false;
			yield break;
		}

		if (isLocalAssets)
		{
			this.isAssetLoading = false;
            Texture2D tex2d = AppMain.GetInstance().ResourceLoad<Texture2D>(string.Format("Dramas/Backgrounds/{0}", fileName));
			assetDictionaryBg.Add(fileName, tex2d);
		}
		else
		{
			// 背景画像
			yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(string.Format("{0}.png", fileName), typeof(Texture2D), true, (string asset_name, Object asset) =>
			{
				isAssetLoading = false;
				if (asset == null)
				{
					Debug.LogWarning(string.Format("背景画像 {0} がみつかりません", fileName));
				}
				else if (!assetDictionaryBg.ContainsKey(fileName))
				{
					Texture2D tex = asset as Texture2D;
					assetDictionaryBg.Add(fileName, tex);
				}
			}
			);
	

		}
	}

	// 背景画像読み込み
	void LoadBg(string fileName, bool fade = false)
	{
		// The name must already be in assetDictionaryBg, because the direct lookup throws
		// KeyNotFoundException otherwise. The background change in Update passes fade as true;
		// clearing backgroundFadeOut there lets the fade-in half start.
		Texture2D tmp = assetDictionaryBg[fileName];
		if (fade)
		{
			this.backgroundFadeOut = false;
			this.backgroundTexture.mainTexture = tmp;

		}
		else
		{
			this.backgroundTexture.mainTexture = tmp;
		}
		return;
	}

	IEnumerator CreateAssetDictionaryBgAnime(string fileName)
	{
		// Same loading pattern for background animation prefabs, from Dramas/Animations/Background
		// or from a .prefab bundle.
		if (assetDictionaryBgAnime.ContainsKey(fileName))
		{
			isAssetLoading = false;
			yield break;
		}

		if (isLocalAssets)
		{
			this.isAssetLoading = false;
			GameObject tmp = AppMain.GetInstance().ResourceLoad(string.Format("Dramas/Animations/Background/{0}", fileName));
			assetDictionaryBgAnime.Add(fileName, tmp);
		}
		else
		{
			// 背景アニメーション
			yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(fileName + ".prefab", typeof(GameObject), true, (string asset_name, Object asset) => {
				isAssetLoading = false;
				if (asset == null)
				{
					Debug.LogWarning(string.Format("アニメーションファイル名 {0} がみつかりません", fileName));
				}
				else if (!assetDictionaryBgAnime.ContainsKey(fileName))
				{
					GameObject gameObject = asset as GameObject;
					assetDictionaryBgAnime.Add(fileName, gameObject);
				}
			}
			);
		}
	}

	// 背景アニメーション読み込み
	void LoadBgAnime(string fileName)
	{
		// Puts the animation panel back behind the UI and removes the still background. It then
		// instantiates a new copy of the preloaded prefab under View2D at unit scale; the bganime
		// command destroys the previous instance first.
		this.panel.sortingOrder = 0;//奥
		
		this.backgroundTexture.mainTexture = null;
		// The view is reactivated here because a bg command deactivates it.
		if (animationView2D != null)
		{
			this.animationView2D.gameObject.SetActive(true);
		}
		animationView2D = base.gameObject.transform.Find("View2D").GetComponent<Script_SpriteStudio_DrawManagerView>();
		this.bgAnimeObj = UnityEngine.Object.Instantiate(assetDictionaryBgAnime[fileName], Vector3.zero, Quaternion.identity) as GameObject;
		bgAnimeObj.transform.parent = animationView2D.transform;
		bgAnimeObj.transform.SetScale(1.0f, 1.0f, 1.0f);
	}
	

	IEnumerator PlayBGMWithWait(string bgmFileName, float waitTime, bool loadFromAssetBundle)
	{
		// Delays the BGM start by waitTime seconds. The same value is then passed to PlayBGM as
		// its second argument, where the immediate path passes 1.
		yield return new WaitForSeconds(waitTime);
		SoundManager.GetInstance().PlayBGM(bgmFileName, waitTime, loadFromAssetBundle);
	}

	// それぞれのコマンドの動作を定義
	bool RunCommand(CommandData command, bool inMessage)
	{
		// Runs one command and returns true when the script may go on to the next command in the
		// same frame, or false for an interrupting command. Names are matched in lower case.
		// inMessage is true for commands embedded in message text; there, color and charWait only
		// change the current message.
		switch (command.commandName.ToLower())
		{
		case "message":
				// The first message of a window starts typing without a wait; later ones continue
				// the current countdown.
				if (runningMessageCommands.Count == 0)
				{
					messageCharWaitTime = 0;
				}
				charWaitInterval = defaultCharWaitInterval;

				// Each message starts in the default colour through an NGUI [RRGGBB] tag; an
				// inline color command adds another tag later in the text.
				messageTextLabel.text += "[" + defaultColorStr + "]";
				runningMessageCommands.Add(command);
				messageTextRunning = true;
				messageTextAnimationRunning = true;
				// Only plain text goes to the log, one line per part; inline commands leave no
				// trace there.
				foreach (MessageTextPart part in command.messageTextParts)
				{
					if (part.commandData == null)
					{
						backLogStringBuiler.Append(part.text + "\n");
					}
				}
				// A message that is the last command of the script has no break after it, so its
				// log entry is written here.
				if (!inMessage && currentCommandIndex == commands.Count - 1)
				{
					AddBackLog();
				}
			break;
		case "break":
				// Writes the log entry and waits for a tap, which OnClickClickable turns into a
				// clear.
				AddBackLog();
				this.messageWaiting = true;
			break;
		case "playse":
			// Sound effects and voices both use PlaySeDucking; the second argument is the negation
			// of isLocalAssets.
			if(isLocalAssets)
			{
				SoundManager.GetInstance().PlaySeDucking(command.arguments[0], false);
			}
			else
			{
				SoundManager.GetInstance().PlaySeDucking(command.arguments[0], true);
			}
			break;
		case "playvoice":
			if(isLocalAssets)
			{
				SoundManager.GetInstance().PlaySeDucking(command.arguments[0], false);
			}
			else
			{
				SoundManager.GetInstance().PlaySeDucking(command.arguments[0], true);
			}
			break;
			case "stopbgm":
				SoundManager.GetInstance().StopBGM(0.0f);
				break;
		case "playbgm":
			// playBgm name [delay]. With a delay, for example playBgm title 2, a coroutine waits 2
			// seconds before starting the music; without one it plays at once with 1.0 as the
			// second argument.
			if (isLocalAssets)
			{
				if (command.arguments.Count == 2)
				{
					StartCoroutine( PlayBGMWithWait(command.arguments[0],float.Parse(command.arguments[1]),false) ) ;
				}
				else
				{
					SoundManager.GetInstance().PlayBGM(command.arguments[0], 1.0f, false);
				}
			}
			else
			{
				if (command.arguments.Count == 2)
				{
					StartCoroutine( PlayBGMWithWait(command.arguments[0],float.Parse(command.arguments[1]), true) ) ;
				}
				else
				{
					SoundManager.GetInstance().PlayBGM(command.arguments[0], 1.0f, true);
				}
			}
			break;
		case "bganime":
			// Replaces any background animation with a new one.
			Destroy(bgAnimeObj);
			LoadBgAnime(command.arguments[0]);
			break;
		case "bg":
			// Any background animation is removed and its view hidden. With no texture shown yet,
			// the image appears at once; otherwise Update runs a one-second change through black
			// and swaps the texture at its midpoint.
			Destroy(bgAnimeObj);
			if (animationView2D != null)
			{
				this.animationView2D.gameObject.SetActive(false);
			}
			if (backgroundTexture.mainTexture == null)
			{
				LoadBg(command.arguments[0], false);
			}
			else
			{
				backgroundChanging = true;
				nextBackgroundFilename = command.arguments[0];
				backgroundChangeTime = 0;
				backgroundFadeOut = true;
			}
			break;
		case "showstandchara":
			// Each argument sets one slot, in order from slot 0 to 4; arguments past the fifth are
			// ignored. An argument is a file name with optional comma-separated marks: s first
			// highlights, r mirrors, and a number rotates around z.
			int standCharIndex = 0;
			foreach (string character in command.arguments)
			{
				bool isHighlight = false;
				bool isReverse = false;
				int zRotate = 0;
				string text = string.Empty;
				// Forms read below: name; s,name to highlight; name,r to mirror; name,15 to rotate
				// 15 degrees; name,r,15; s,name,r; and s,name,r,15, whose four parts are taken by
				// position. In name,x, an x that is neither r nor a number makes int.Parse throw.
				string[] tmpArray = character.Split(',');

				if (tmpArray.Length == 1)
				{
					text = tmpArray[0];
				}

				if (tmpArray.Length == 2)
				{
					if (tmpArray[0] == "s")
					{
						isHighlight = true;
						text = tmpArray[1];
					}
					else
					{
						isHighlight = false;
						text = tmpArray[0];
						if (tmpArray[1] == "r")
						{
							isReverse = true;
						}
						else
						{
							isReverse = false;
							zRotate = int.Parse(tmpArray[1]);
						}
					}
				}

				if (tmpArray.Length == 3)
				{
					if (tmpArray[1] == "r")
					{
						isReverse = true;
						zRotate = int.Parse(tmpArray[2]);
						text = tmpArray[0];
					}

					if (tmpArray[2] == "r")
					{
						isReverse = true;
						text = tmpArray[1];
					}

					if (tmpArray[0] == "s")
					{
						isHighlight = true;
						text = tmpArray[1];
					}
					else
					{
						isHighlight = false;
						text = tmpArray[0];
					}
				}

				if (tmpArray.Length == 4)
				{
					isReverse = true;
					zRotate = int.Parse(tmpArray[3]);
					isHighlight = true;
					text = tmpArray[1];
				}

				// null empties the slot by fading out the character it shows; an empty slot is
				// left alone.
				if (text == "null")
				{
					if (standCharIndex == 0)
					{
						if (standCharaTexture1.mainTexture != null)
						{
							this.isFadeOutStandCharaTexture1 = true;
						}
					}
					else if (standCharIndex == 1)
					{
						if (standCharaTexture2.mainTexture != null)
						{
							this.isFadeOutStandCharaTexture2 = true;
						}
					}
					else if (standCharIndex == 2)
					{
						if (standCharaTexture3.mainTexture != null)
						{
							this.isFadeOutStandCharaTexture3 = true;
						}
					}
					else if (standCharIndex == 3)
					{
						if (standCharaTexture4.mainTexture != null)
						{
							this.isFadeOutStandCharaTexture4 = true;
						}
					}
					else if (standCharIndex == 4)
					{
						if (standCharaTexture5.mainTexture != null)
						{
							this.isFadeOutStandCharaTexture5 = true;
						}
					}
				}
				else
				{
					// If the slot is still fading out, a coroutine applies the new character once
					// the fade ends, so the end of the fade-out does not clear it.
					if (standCharIndex == 0)
					{
						if (isFadeOutStandCharaTexture1)
						{
							StartCoroutine(ShowStandCharaCoroutineForFadeOut(standCharIndex, text, isHighlight, isReverse, zRotate));
						}
						else
						{
							StandCharaTexture(standCharaTexture1, standCharIndex, text, isHighlight, isReverse, zRotate);
						}
					}
					else if (standCharIndex == 1)
					{
						if (isFadeOutStandCharaTexture2)
						{
							StartCoroutine(ShowStandCharaCoroutineForFadeOut(standCharIndex, text, isHighlight, isReverse, zRotate));
						}
						else
						{
							StandCharaTexture(standCharaTexture2, standCharIndex, text, isHighlight, isReverse, zRotate);
						}
					}
					else if (standCharIndex == 2)
					{
						if (isFadeOutStandCharaTexture3)
						{
							StartCoroutine(ShowStandCharaCoroutineForFadeOut(standCharIndex, text, isHighlight, isReverse, zRotate));
						}
						else
						{
							StandCharaTexture(standCharaTexture3, standCharIndex, text, isHighlight, isReverse, zRotate);
						}
					}
					else if (standCharIndex == 3)
					{
						if (isFadeOutStandCharaTexture4)
						{
							StartCoroutine(ShowStandCharaCoroutineForFadeOut(standCharIndex, text, isHighlight, isReverse, zRotate));
						}
						else
						{
							StandCharaTexture(standCharaTexture4, standCharIndex, text, isHighlight, isReverse, zRotate);
						}
					}
					else if (standCharIndex == 4)
					{
						if (isFadeOutStandCharaTexture5)
						{
							StartCoroutine(ShowStandCharaCoroutineForFadeOut(standCharIndex, text, isHighlight, isReverse, zRotate));
						}
						else
						{
							StandCharaTexture(standCharaTexture5, standCharIndex, text, isHighlight, isReverse, zRotate);
						}
					}
				}
				standCharIndex++;
			}

			break;
		case "hidestandcharas":
            // Starts a fade-out on all five slots at once.
            this.isFadeOutStandCharaTexture1 = true;
            this.isFadeOutStandCharaTexture2 = true;
            this.isFadeOutStandCharaTexture3 = true;
            this.isFadeOutStandCharaTexture4 = true;
            this.isFadeOutStandCharaTexture5 = true;
			break;
		case "motionstandchara":
            // motionStandChara slot motion time, with slot from 1 to 5. For example,
            // motionStandChara 2 laugh 1.5 sways slot 2 for 1.5 seconds, and loop keeps the motion
            // until a tap clears it. A slot with no texture only reports an error through AppMain
            // and the log.
            int indexNum = int.Parse(command.arguments[0]);
            string standCharaNumError = "showStandCharaされていないキャラ" + indexNum.ToString() + "を選択しました。";
            if (indexNum == 1)
            {
                if (this.standCharaTexture1.mainTexture == null)
                {
                    AppMain.GetInstance().errorMessage = standCharaNumError;
                    AppDebug.Log(standCharaNumError);
                }
                else
                {
                    this.motionStandCharaTexture1 = command.arguments[1];
                    this.motionTimeStandCharaTexture1 = command.arguments[2];

                    if (this.motionTimeStandCharaTexture1 != "loop")
                    {
                        StartCoroutine(this.MotionStandCharaCoroutine(indexNum));
                    }
                }
            }
            else if (indexNum == 2)
            {

                if (this.standCharaTexture2.mainTexture == null)
                {
                    AppMain.GetInstance().errorMessage = standCharaNumError;
                    AppDebug.Log(standCharaNumError);
                }
                else
                {
                    this.motionStandCharaTexture2 = command.arguments[1];
                    this.motionTimeStandCharaTexture2 = command.arguments[2];

                    if (this.motionTimeStandCharaTexture2 != "loop")
                    {
                        this.StartCoroutine(this.MotionStandCharaCoroutine(indexNum));
                    }
                }
            }
            else if(indexNum == 3)
            {

                if (this.standCharaTexture3.mainTexture == null)
                {
                    AppMain.GetInstance().errorMessage = standCharaNumError;
                    AppDebug.Log(standCharaNumError);
                }
                else
                {
                    this.motionStandCharaTexture3 = command.arguments[1];
                    this.motionTimeStandCharaTexture3 = command.arguments[2];

                    if (this.motionTimeStandCharaTexture3 != "loop")
                    {
                        this.StartCoroutine(this.MotionStandCharaCoroutine(indexNum));
                    }
                }
            }
            else if (indexNum == 4)
            {

                if (this.standCharaTexture4.mainTexture == null)
                {
                    AppMain.GetInstance().errorMessage = standCharaNumError;
                    AppDebug.Log(standCharaNumError);
                }
                else
                {
                    this.motionStandCharaTexture4 = command.arguments[1];
                    this.motionTimeStandCharaTexture4 = command.arguments[2];

                    if (this.motionTimeStandCharaTexture4 != "loop")
                    {
                        this.StartCoroutine(this.MotionStandCharaCoroutine(indexNum));
                    }
                }
            }
            else if (indexNum == 5)
            {

                if (this.standCharaTexture5.mainTexture == null)
                {
                    AppMain.GetInstance().errorMessage = standCharaNumError;
                    AppDebug.Log(standCharaNumError);
                }
                else
                {
                    this.motionStandCharaTexture5 = command.arguments[1];
                    this.motionTimeStandCharaTexture5 = command.arguments[2];

                    if (this.motionTimeStandCharaTexture5 != "loop")
                    {
                        this.StartCoroutine(this.MotionStandCharaCoroutine(indexNum));
                    }
                }
            }
            break;
		case "charwait":
			// charWait seconds, or default for 0. Outside a message the value also becomes the
			// default that every following message starts from.
			if (command.arguments[0] == "default")
			{
				charWaitInterval = 0.0f;
			}
			else
			{
				charWaitInterval = float.Parse(command.arguments[0]);
			}

			if (!inMessage)
			{
				this.defaultCharWaitInterval = this.charWaitInterval;
			}
			break;
		case "color":
			// color RRGGBB, or default for FFFFFF. Inside a message it adds a colour tag at that
			// point; outside one it sets the colour for later messages.
			string colorStr = command.arguments[0];
			if (command.arguments[0] == "default")
			{
				colorStr = Drama.DEFAULT_COLOR_STR;
			}

			if (inMessage)
			{
				messageTextLabel.text += "[" + colorStr + "]";
			}
			else
			{
				this.defaultColorStr = colorStr;
			}
			break;
		case "speaker":
			// Sets the speaker name and hides the name label when no name is given.
			this.charaNameLabel.text = command.arguments.Count > 0 ? command.arguments[0] : string.Empty;
			this.charaNameLabel.gameObject.SetActive(charaNameLabel.text.Length > 0);
			break;
		case "select":
			// select takes all choice texts first and then their target labels in the same order,
			// so select Yes No yesLabel noLabel gives two choices. With an odd count, the last
			// argument is left out.
			List<string> choices = new List<string>();
			List<string> targetLabels = new List<string>();
			int choiceCount = command.arguments.Count / 2;
			for (int i = 0; i < choiceCount; i++)
			{
				choices.Add(command.arguments[i]);
				targetLabels.Add(command.arguments[i + choiceCount]);
			}

			StartSelection(choices, targetLabels);
			break;
		case "goto":
			// Jumps forward only. A label before the current command is not found, and then
			// nothing changes.
			MoveToLabel(command.arguments[0]);
			break;
		// autoskip and clear both write the log entry and empty the message without waiting for a
		// tap.
		case "autoskip":
			AddBackLog();
			ClearMessage();
			break;
		case "clear":
			this.AddBackLog();
			this.ClearMessage();
			break;
		case "wait":
			// wait seconds. UpdateCommand spends frame time on the wait before doing anything
			// else.
			this.waitTime = float.Parse(command.arguments[0]);
			break;
		case "fade":
			// fade RRGGBB alpha seconds. For example, fade 000000 1 0.5 fades the mask to opaque
			// black over half a second.
			Color color = StringToColor(command.arguments[0]);
			color.a = float.Parse(command.arguments[1]);

			StartFade(color, float.Parse(command.arguments[2]));
			break;
		case "shake":
			// shake seconds [strength], with a strength of 20 when it is left out.
			StartShake(float.Parse(command.arguments[0]), command.arguments.Count > 1 ? float.Parse(command.arguments[1]) : 20.0f);
			break;
		case "showssanimation":
			// Plays a preloaded full-screen animation through StartShowSSAnimation.
			StartShowSSAnimation(command.arguments[0]);
			break;
		case "showpicture":
			// showPicture id file [x] [y] [scale], with 0, 0 and 1.0 as the defaults.
			ShowPicture(int.Parse(command.arguments[0]), command.arguments[1],
				command.arguments.Count >= 3 ? int.Parse(command.arguments[2]) : 0,
				command.arguments.Count >= 4 ? int.Parse(command.arguments[3]) : 0,
				command.arguments.Count >= 5 ? float.Parse(command.arguments[4]) : 1.0f);
			break;
		case "deletepicture":
			DeletePicture(int.Parse(command.arguments[0]));
			break;
		case "callback":
			// When a receiver was handed over, calls the named method on it through
			// MonoBehaviour.Invoke with no delay.
			if (eventReceiver != null)
			{
				eventReceiver.Invoke(command.arguments[0], 0);
			}
			break;
		case "assetdownload":
			// Points the asset loader at the system data's asset server with a /{rev} path part,
			// then starts the revision update and download.
			AssetLoadManager.Instance.AssetServerAddress = appData.systemData.assetServer+"/{rev}";
			StartCoroutine(AssetDownload());
			break;
		}

		return !IsIntteruptCommand(command);
	}

	IEnumerator AssetDownload()
	{
		// Assetのバージョンファイルダウンロードが終わるまで待つ
		var appdata = AppData.GetInstance();
		// UpdateAsset is only called after UpdateAssetRevision has finished.
		yield return AssetLoadManager.Instance.UpdateAssetRevision( appdata.systemData.assetRevision );
		// アセットダウンロード開始
		AssetLoadManager.Instance.UpdateAsset();
	}

	// ハイライトアニメーション
	void HighlightAnimation(UITexture charaTexture)
	{
    	// Adds a ping-pong position tween that moves the character 10 units up and back with ease
    	// in and out, 0.15 seconds each way. The object is deactivated while the tween is set up;
    	// ShowHighlightAnimation, which runs up to its first yield right away, activates it again.
    	charaTexture.gameObject.AddComponent<TweenPosition>();
    	TweenPosition tweenPosition = charaTexture.gameObject.GetComponent<TweenPosition>();
    	tweenPosition.gameObject.SetActive(false);
    	tweenPosition.from = new Vector3(charaTexture.gameObject.transform.localPosition.x,
			charaTexture.gameObject.transform.localPosition.y,
			charaTexture.gameObject.transform.localPosition.z);
    	tweenPosition.to = new Vector3(charaTexture.gameObject.transform.localPosition.x,
			charaTexture.gameObject.transform.localPosition.y + 10,
			charaTexture.gameObject.transform.localPosition.z);
    	tweenPosition.style = UITweener.Style.PingPong;
    	tweenPosition.animationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    	tweenPosition.duration = 0.15f;
    	StartCoroutine(ShowHighlightAnimation(tweenPosition));
    }

	// ハイライトアニメーションを表示
	IEnumerator ShowHighlightAnimation(TweenPosition tweener)
	{
		// Lets the tween run 0.3 seconds, one trip up and back, then removes it and allows the
		// next highlight.
		isHighlightAnimationRunning = true;
		tweener.gameObject.SetActive(true);
		yield return new WaitForSeconds(.3f);
		Destroy(tweener);
		isHighlightAnimationRunning = false;
	}

	// 共通のスタンドキャラテクスチャ
	void StandCharaTexture(UITexture standCharaTexture, int index, string fileName, bool isHighlight,
		bool isReverse, int zRotate)
	{
		// Applies a preloaded texture to a slot at the texture's own size. The slot x is -342 +
		// 172 × index, which gives -342, -170, 2, 174 and 346 for slots 0 to 4, all at y -350.
		standCharaTexture.mainTexture = assetDictionaryShowStandChara[fileName];
		standCharaTexture.width = standCharaTexture.mainTexture.width;
		standCharaTexture.height = standCharaTexture.mainTexture.height;
		standCharaTexture.transform.localPosition = new Vector3(-342 + (index * 172), -350, 0);

		// A highlighted character is drawn in full colour above the dimmed ones and bounces once.
		// Any other character is greyed to half brightness at the base depth.
		if (isHighlight)
		{
			standCharaTexture.depth = STAND_CHARA_TEXTURE_BASE_DEPTH + index + 1;
			standCharaTexture.GetComponent<UITexture>().color = Color.white;
			if (!isHighlightAnimationRunning)
			{
				HighlightAnimation(standCharaTexture);
			}
		}
		else
		{
			standCharaTexture.depth = STAND_CHARA_TEXTURE_BASE_DEPTH;
			standCharaTexture.GetComponent<UITexture>().color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		}

		// Mirroring turns the character 180 degrees around y; zRotate tilts it by that many
		// degrees.
		if (isReverse)
		{
			standCharaTexture.transform.localRotation = Quaternion.Euler(0f, 180f, zRotate);
		}
		else
		{
			standCharaTexture.transform.localRotation = Quaternion.Euler(0f, 0f, zRotate);
		}
	}

	IEnumerator ShowStandCharaCoroutineForFadeOut(int index, string fileName, bool isHighlight, bool isReverse, int zRotate)
	{
		// Waits frame by frame until CharaFadeOut clears the slot's fade-out flag, then shows the
		// new character in that slot.
		if (index == 0)
		{
			while (isFadeOutStandCharaTexture1)
			{
				yield return new WaitForEndOfFrame();
			}

			StandCharaTexture(standCharaTexture1, index, fileName, isHighlight, isReverse, zRotate);
		}
		else if (index == 1)
		{
			while (isFadeOutStandCharaTexture2)
			{
				yield return new WaitForEndOfFrame();
			}
			StandCharaTexture(standCharaTexture2, index, fileName, isHighlight, isReverse, zRotate);
		}
		else if (index == 2)
		{
			while (isFadeOutStandCharaTexture3)
			{
				yield return new WaitForEndOfFrame();
			}
			StandCharaTexture(standCharaTexture3, index, fileName, isHighlight, isReverse, zRotate);
		}
		else if(index == 3)
		{
			while (isFadeOutStandCharaTexture4)
			{
				yield return new WaitForEndOfFrame();
			}
			StandCharaTexture(standCharaTexture4, index, fileName, isHighlight, isReverse, zRotate);
		}
		else if (index == 4)
		{
			while (isFadeOutStandCharaTexture5)
			{
				yield return new WaitForEndOfFrame();
			}
			StandCharaTexture(standCharaTexture5, index, fileName, isHighlight, isReverse, zRotate);
		}
	}

	// 文字列を色に変更
	Color StringToColor(string str)
	{
		// Reads three two-digit hex pairs as red, green and blue, with alpha 1, so FF8000 gives
		// (1, 128/255 ≈ 0.502, 0). Fewer than six characters make Substring throw; characters
		// after the sixth are ignored.
		return new Color(int.Parse(str.Substring(0, 2), System.Globalization.NumberStyles.HexNumber) / 255f, int.Parse(str.Substring(2, 2), System.Globalization.NumberStyles.HexNumber) / 255f, int.Parse(str.Substring(4, 2), System.Globalization.NumberStyles.HexNumber) / 255f);
	}

	// 以降にラベルが存在するか調べます
	bool LabelExistLater(string labelName)
	{
		// Labels come from lines that start with *, which are parsed into commands named label.
		// Only commands at or after the current one are searched.
		for (int i = this.currentCommandIndex; i < this.commands.Count; i++)
		{
			if (this.commands[i].commandName == "label" && this.commands[i].arguments[0] == labelName)
			{
				return true;
			}
		}

		return false;
	}

	// ラベルを探して切り替えます
	void MoveToLabel(string labelName)
	{
		// On a match, playback continues with the command after the label; with no match the index
		// stays as it is.
		for (int i = this.currentCommandIndex; i < this.commands.Count; i++)
		{
			if (this.commands[i].commandName == "label" && this.commands[i].arguments[0] == labelName)
			{
				currentCommandIndex = i + 1;
				break;
			}
		}
	}

	// 選択肢を開始
	void StartSelection(List<string> choices, List<string> targetLabels)
	{
		// Destroys the previous choice objects, then builds one clone of selectionItemBase per
		// choice, named by its index for OnClickSelectionItem and for the shine lookup in Update.
		foreach (var item in selectionItems)
		{
			Destroy(item.obj);
		}
		selectionItems.Clear();

		for (int i = 0; i < choices.Count; i++)
		{
			SelectionItem item = new SelectionItem(selectionItemBase.Clone(uiPanel.gameObject));
			item.label.text = choices[i];
			item.targetLabel = targetLabels[i];
			item.obj.SetActive(true);
			item.obj.name = i.ToString();
			// Choices stack downward 250 units apart, starting at y = 140 × count: two choices go
			// at 280 and 30, three at 420, 170 and -80.
			item.obj.transform.localPosition  = new Vector3(0, choices.Count * 140 - 250 * i, 0);
			
			
			selectionItems.Add(item);
		}
	
		// Blocks UpdateCommand and screen taps until a choice is tapped or a skip runs.
		selectionRunning = true;
	}


	// スクリプトを解析し、コマンドに変換
	void ReadScript(string text)
	{
		
		// BGMを継続再生するドラマかどうか
		if( text.Contains("playBgmContinue") ){
			// The word playBgmContinue anywhere in the script, even in a # comment, sets the flag
			// for the whole drama.
			VariableManager.playBgmContinue = true;							
		}

		string majoName = string.Empty;
		foreach (char tmp in appData.userData.majoName)
		{
			if (conv.ContainsKey(tmp))
			{
				majoName += conv[tmp];
			}
			else
			{
				majoName += tmp;
			}
		}

		string miruName = string.Empty;
		foreach (char tmp in appData.userData.miruName)
		{
			if (conv.ContainsKey(tmp))
			{
				miruName += conv[tmp];
			}
			else
			{
				miruName += tmp;
			}
		}

		string name = string.Empty;
		foreach (char tmp in appData.userData.name)
		{
			if (conv.ContainsKey(tmp))
			{
				name += conv[tmp];
			}
			else
			{
				name += tmp;
			}
		}

		// Placeholders are replaced everywhere in the text, command lines included.
		text = text.Replace("majoName", majoName);
		text = text.Replace("miruName", miruName);
		text = text.Replace("playerName", name);
		
		// 全行解析        \r\n - Windows と \n - Mac
		commands = new List<CommandData>();
		// Splitting on \r and \n separately leaves an empty string between the two characters of a
		// Windows line end; empty strings are skipped below.
		char[] txtNewLines ={ '\r','\n' };
		string[] scriptLines = text.Split(txtNewLines);
		foreach (var line in scriptLines)
		{
			if (!string.IsNullOrEmpty(line))
			{
				line.Trim();
				ParseLine(line);
			}
		}
		
		// The loading view stays up until CreateAssetDictionary has loaded every asset.
		WebAPIProcess.GetInstance().EnableLoadingView();
		StartCoroutine(CreateAssetDictionary()) ;
	}

	void LoadScript(string filename)
	{
		StartCoroutine( LoadScriptCoroutine(filename) );
	}

	IEnumerator LoadScriptCoroutine(string fileName)
	{
		// Reads the script from Dramas/Scripts in resources, or from a bundle named file + .txt.
		// When the bundle yields no asset, only a warning is logged and ReadScript is not called.
		if (isLocalAssets)
		{
            TextAsset scriptAsset = AppMain.GetInstance().ResourceLoad<TextAsset>(string.Format("Dramas/Scripts/{0}", fileName));
			ReadScript(scriptAsset.text);
		}
		else
		{
			yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(fileName + ".txt", typeof(TextAsset), true, (string asset_name, Object asset) => {
				if (asset == null)
				{
					Debug.LogWarning(string.Format("ドラマファイル名 {0} がみつかりません", fileName));
				}
				else
				{
					TextAsset text = asset as TextAsset;
					ReadScript(text.text);
				}
			}
			);
			
		}
        
	}

	// 設定をリセット
	void Reset()
	{
		// Returns all playback state to its start: the first command, an empty message, default
		// colour FFFFFF, zero character wait, and no wait, fade, shake or background change. The
		// log and the pictures are emptied and their objects destroyed. The skip button is shown
		// again; UpdateCommand hides it when no skip label follows.
		currentCommandIndex = 0;
		messageWaiting = false;
		messageTextCharIndex = 0;
		messageTextPartIndex = 0;
		messageTextRunning = false;
		messageTextAnimationRunning = false;
		runningMessageCommands = new List<CommandData>();
		messageCommandIndex = 0;
		charWaitInterval = 0.0f;
		defaultCharWaitInterval = 0.0f;
		messageCharWaitTime = 0.0f;
		charaNameLabel.gameObject.SetActive(false);
		selectionRunning = false;
		defaultColorStr = DEFAULT_COLOR_STR;
		messageDisappearing = false;
		waitTime = 0;
		fadeRunning = false;
		fadeTime = 0;
		fadeDuration = 1;
        backLogStringBuiler = new StringBuilder();
		backLogTexts = new List<string>();
		foreach (var item in backLogLabels)
		{
			Destroy(item.gameObject);
		}
		backLogLabels.Clear();
		shakeRunning = false;
		shakeTime = 0;

		// 画像
		foreach (var item in pictures)
		{
			Destroy(item.gameObject);
		}
		pictures.Clear();

		backgroundChanging = false;
		skipRunning = false;

		elapsedTime = 0;

		skipButton.SetActive(true);
		isHighlightAnimationRunning = false;
	}

	// １行解析してCommandに変換
	void ParseLine(string line)
	{
		// line = string ----> [message text]
		// parser = c --------> [command1 arg1 "arg2 string" arg3][command2]
		StringBuilder messageBuilder = new StringBuilder();
		// The first character that is not # decides the line type. An ASCII letter or * makes a
		// command line; anything else, including a leading space or [, makes a message line. The
		// rest of the line then goes to that one parser.
		bool parsingText = false;
		bool parsingCommand = false;
		CommandParser parser = new CommandParser();

		foreach (var chr in line)
		{
            // # ends the line in both modes, so it cannot appear in message text or in quoted
            // arguments.
            if (chr == '#')
			{
				// #以降はコメント扱い
				break;
			}
			if (parsingCommand)
            {
                parser.Parse(chr);
			}
			else if (parsingText)
			{
                messageBuilder.Append(chr);
			}
			else if (chr == '*' || (chr >= 'a' && chr <= 'z') || (chr >= 'A' && chr <= 'Z'))
			{
				parsingCommand = true;
				parser.Parse(chr);
			}
			else
			{
				parsingText = true;
                messageBuilder.Append(chr);
			}
		}

		// lineをコマンドとしてパースした結果
		if (parsingText)
		{
			// A message line becomes one message command made of text parts and inline commands.
			ParseMessageText(messageBuilder.ToString());
		}
		else if (parsingCommand)
		{
			// A command line such as bg room becomes a CommandData named bg with the argument
			// room. A line that is only a # comment sets neither flag and adds nothing.
			CommandData commandData = BuildCommandFromParser(parser);
			commands.Add(commandData);
		}
	}

	// ドラマで使用している画像ファイル（ＢＧ、スタンドキャラ）を、実際に読み込みます。
	IEnumerator CreateAssetDictionary()
	{
		// Goes through the parsed commands and preloads every asset they name. Before each command
		// it waits until the previous loader has cleared isAssetLoading. Command names are matched
		// exactly as written. Only after the last load ends is playback enabled and are the
		// message window, skip button and log button shown.
		foreach (CommandData currentCommand in this.commands)
		{
			while (this.isAssetLoading)
			{
				yield return new WaitForEndOfFrame();
			}
			if (currentCommand.commandName == "bg")
			{
				this.isAssetLoading = true;
                StartCoroutine(CreateAssetDictionaryBg(currentCommand.arguments[0]));
			}
			if (currentCommand.commandName == "bgAnime")
			{
				this.isAssetLoading = true;
                StartCoroutine(CreateAssetDictionaryBgAnime(currentCommand.arguments[0]));
			}
			if (currentCommand.commandName == "showSSAnimation")
			{
				this.isAssetLoading = true;
                StartCoroutine(CreateAssetDictionaryShowSSAnime(currentCommand.arguments[0]));
			}
			if (currentCommand.commandName == "showPicture")
			{
				this.isAssetLoading = true;
                StartCoroutine(CreateAssetDictionaryShowPicture(currentCommand.arguments[1]));
			}
			// For showStandChara, each argument other than null names a file: the first
			// comma-separated part, or the second when the first is s.
			if (currentCommand.commandName == "showStandChara")
			{
				foreach(var charaCommand in currentCommand.arguments)
				{
					if (charaCommand != "null")
					{
						this.isAssetLoading = true;
						string[] tmpArray = charaCommand.Split(new char[]
						{
							','
						});
						string fileName = string.Empty;
						if (tmpArray[0] != "s")
						{
							fileName = tmpArray[0];
						}
						else
						{
							fileName = tmpArray[1];
						}
						StartCoroutine(CreateAssetDictionaryShowStandChara(fileName));
					}
				}
			}
		}
		while (this.isAssetLoading)
		{
			yield return new WaitForEndOfFrame();
		}
		// Script playback is enabled by Update only after every referenced asset has been
		// loaded, and Reset restores state just before playback.
		this.isCompleteAssetLoad = true;
		
		WebAPIProcess.GetInstance().DisableLoadingView();
		
		mask.gameObject.SetActive(false);
		base.gameObject.transform.Find("Panel/UI/MessageWindow").gameObject.SetActive(true);
		base.gameObject.transform.Find("Panel/UI/SkipButton").gameObject.SetActive(true);
		base.gameObject.transform.Find("Panel/UI/BackLogMaskPanel/LogButton").gameObject.SetActive(true);
		this.Reset();
	}
	

	// メッセージテキストを解析しCommanとLogに変換
	void ParseMessageText(string text)
	{
		// Splits message text at inline commands in square brackets. Hi[color FF0000]there gives
		// three parts: text Hi, a color command, and text there. A command part's own text stays
		// empty, and the part list always starts and ends with a text part, which may be empty.
		StringBuilder textBuilder = new StringBuilder();
		List<MessageTextPart> parts = new List<MessageTextPart>();
		MessageTextPart part = new MessageTextPart();
		parts.Add(part);
		bool parsingCommand = false;
		CommandParser parser = null;

		foreach (var chr in text)
		{

			if (parsingCommand)
			{
				// Parse returns false inside a quoted argument, so a ] inside quotes does not end
				// the command.
				if (parser.Parse(chr))
				{
					// コマンドが確定
					if (chr == ']')
					{
						parsingCommand = false;
						part.commandData = BuildCommandFromParser(parser);
						part = new MessageTextPart();
						parts.Add(part);
					}
				}
				continue;
			}

			if (chr == '[')
			{
				part.text = textBuilder.ToString();
				part = new MessageTextPart();
				parts.Add(part);

				parser = new CommandParser();
				parsingCommand = true;
				textBuilder = new StringBuilder();
				continue;
			}

			textBuilder.Append(chr);
		}

		part.text = textBuilder.ToString();

		// A message command carries no arguments; its content is the parts list.
		CommandData data = new CommandData("message", null);
		data.messageTextParts = parts;
		commands.Add(data);
	}

	// パーサーからCommandDataを作成します
	CommandData BuildCommandFromParser(CommandParser parser)
	{
		// Build copies out the name and arguments the parser has collected. The returned command
		// holds the parser's own argument list.
		parser.Build();
		return new CommandData(parser.commandName, parser.argStrs);
	}

	// フェードを開始します
	void StartFade(Color color, float duration)
	{
		// The fade starts from the colour the mask has now, so each fade continues from where the
		// last one ended.
		this.fadeNextColor = color;
		this.fadePreColor = this.fadeMask.color;
		this.fadeRunning = true;
		this.fadeTime = 0.0;
		this.fadeDuration = duration;
	}

	IEnumerator CreateAssetDictionaryShowSSAnime(string fileName)
	{
		// Same loading pattern for full-screen animation prefabs, from
		// Dramas/Animations/Fullscreen or from a .prefab bundle.
		if (assetDictionaryShowSSAnime.ContainsKey(fileName))
		{
			isAssetLoading = false;
			yield break;
		}

		if (isLocalAssets)
		{
			this.isAssetLoading = false;
			GameObject tmp = AppMain.GetInstance().ResourceLoad(string.Format("Dramas/Animations/Fullscreen/{0}", fileName));
			assetDictionaryShowSSAnime.Add(fileName, tmp);
		}
		else
		{
			// SSアニメーション
			yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(fileName + ".prefab", typeof(GameObject), true, (string asset_name, Object asset) => {
				isAssetLoading = false;

				if (asset == null)
				{
					Debug.LogWarning(string.Format("アニメーションファイル名 {0} がみつかりません", fileName));
				}
				else if (!assetDictionaryShowSSAnime.ContainsKey(fileName))
				{
					GameObject gameObject = asset as GameObject;
					assetDictionaryShowSSAnime.Add(fileName, gameObject);
				}
			}
			);
		}
	}

	void StartShowSSAnimation(string ssAnimationFileName)
	{
		// Brings the animation panel, the UI panel and the log mask forward to order -1. It then
		// instantiates the preloaded animation under View2D, restarts it from the beginning and
		// registers StopShowSSAnimation as its end callback.
		this.isShowSSAnimationRunning = true;
		this.panel.sortingOrder = -1;//前
		uiPanel.sortingOrder = -1;//前

		this.backLogMaskPanel.depth = -1;//前
		if (animationView2D != null)
		{
			this.animationView2D.gameObject.SetActive(true);
		}
		animationView2D = base.gameObject.transform.Find("View2D").GetComponent<Script_SpriteStudio_DrawManagerView>();
		this.fullScreenAnimationObj = UnityEngine.Object.Instantiate(assetDictionaryShowSSAnime[ssAnimationFileName], Vector3.zero, Quaternion.identity) as GameObject;
		fullScreenAnimation = this.fullScreenAnimationObj.gameObject.GetComponent<Script_SpriteStudio_PartsRoot>();
		this.fullScreenAnimation.AnimationStop();
		this.fullScreenAnimation.AnimationPlay(-1, 1, -1, 0, Script_SpriteStudio_PartsRoot.PlayStyle.NO_CHANGE, string.Empty, int.MinValue, string.Empty, int.MaxValue);
		fullScreenAnimationObj.transform.parent = animationView2D.transform;
		fullScreenAnimationObj.transform.SetScale(1.0f, 1.0f, 1.0f);
		
		this.fullScreenAnimation.FunctionPlayEnd = this.StopShowSSAnimation;
	}

	bool StopShowSSAnimation(GameObject obj)
	{
		// Restores the panel orders set in Start, removes the animation and clears messageWaiting;
		// it returns true to the animation component.
		this.isShowSSAnimationRunning = false;//戻し
		Destroy(this.fullScreenAnimation);
		Destroy(this.fullScreenAnimationObj);

		this.panel.sortingOrder = 0;//戻す
		uiPanel.sortingOrder = 5;
		backLogMaskPanel.depth = 5;//後
		
		this.messageWaiting = false;


		return true;
	}

	// 画面を揺らすエフェクトを開始します
	void StartShake(float duration, float strength)
	{
		// Update shakes the view until shakeTime reaches the duration, and UpdateCommand waits for
		// it to finish.
		this.shakeRunning = true;
		this.shakeTime = 0;
		this.shakeDuration = duration;
		this.shakeStrength = strength;
	}

	// ドラマ中にかぶせる画像
	UITexture GetPicture(int id)
	{
		// Finds a shown picture by id through its GameObject name, and returns null when no
		// picture has that id.
		foreach (var picture in pictures)
		{
			if (picture.name == id.ToString())
			{
				return picture;
			}
		}

		return null;
	}

	void ShowPicture(int id, string fileName, int x, int y, float scale)
	{
		// An id already shown reuses that picture and only changes its texture, position and
		// scale; a new id clones pictureBase for picturesRoot.
		UITexture picture = GetPicture(id);

		if (picture == null)
		{
			picture = pictureBase.Clone<UITexture>(picturesRoot);
			picture.gameObject.SetActive(true);
		}

		// The file must have been preloaded, because the lookup throws KeyNotFoundException
		// otherwise.
		Texture2D tex = assetDictionaryShowPicture[fileName];
		if (tex != null)
		{
			picture.mainTexture = tex;
			picture.transform.localPosition = new Vector3(x, y);
			picture.transform.localScale = new Vector3(scale, scale, 1f);
			picture.name = id.ToString();

			// The picture is added to the list only once.
			if (!pictures.Contains(picture))
			{
				pictures.Add(picture);
			}
		}
	}

	// 画像削除
	void DeletePicture(int id)
	{
		// An unknown id is ignored.
		UITexture picture = GetPicture(id);
		if (picture == null)
		{
			return;
		}

		Destroy(picture.gameObject);
		pictures.Remove(picture);
	}

	void OnEnable()
	{
		// メニューを隠す
		MyMenu.GetInstance().Hide();
	}
	
	void OnDisable ()
	{
	}
	
	void CharaFadeIn()
	{
		
	}
	
	// フェードアウト指定の立ち絵をフェードアウト
    private void CharaFadeOut()
    {
        // Lowers the alpha of each fading slot by 0.1 per frame, so a fade takes about ten frames
        // whatever the frame rate. At zero the texture is removed and alpha goes back to 1, ready
        // for the next character. Clearing the flag also releases a waiting
        // ShowStandCharaCoroutineForFadeOut.
        if (this.isFadeOutStandCharaTexture1)
        {
            this.standCharaTexture1.alpha -= 0.1f;
            if(this.standCharaTexture1.alpha <= 0f)
            {
                this.isFadeOutStandCharaTexture1 = false;
                this.standCharaTexture1.mainTexture = null;
                this.standCharaTexture1.alpha = 1f;
            }
        }

        if(this.isFadeOutStandCharaTexture2)
        {
            this.standCharaTexture2.alpha -= 0.1f;
            if(this.standCharaTexture2.alpha <= 0f)
            {
                this.isFadeOutStandCharaTexture2 = false;
                this.standCharaTexture2.mainTexture = null;
                this.standCharaTexture2.alpha = 1f;

            }
        }

        if (this.isFadeOutStandCharaTexture3)
        {
            this.standCharaTexture3.alpha -= 0.1f;
            if (this.standCharaTexture3.alpha <= 0f)
            {
                this.isFadeOutStandCharaTexture3 = false;
                this.standCharaTexture3.mainTexture = null;
                this.standCharaTexture3.alpha = 1f;
            }
        }

        if(this.isFadeOutStandCharaTexture4)
        {
            this.standCharaTexture4.alpha -= 0.1f;
            if(this.standCharaTexture4.alpha <= 0f)
            {
                this.isFadeOutStandCharaTexture4 = false;
                this.standCharaTexture4.mainTexture = null;
                this.standCharaTexture4.alpha = 1f;
            }
        }

        if(this.isFadeOutStandCharaTexture5)
        {
            this.standCharaTexture5.alpha -= 0.1f;
            if(this.standCharaTexture5.alpha <= 0f)
            {
                this.isFadeOutStandCharaTexture5 = false;
                this.standCharaTexture5.mainTexture = null;
                this.standCharaTexture5.alpha = 1f;
            }

        }
    }

    public void OnClickMovieConfirmButtonSubmit()
    {
        // Only acts in prologue state 2: it plays the movie and changes the prompt to ask about
        // watching again, leaving the window open.
        if (PlayerPrefs.GetInt("prologueState", -1) == 2)
        {
            AppMain.GetInstance().PlayMovie("tutorial_01.mp4");
            movieConfirmLabel.text = "もう一度見ますか？";
        }
    }

    public void OnClickMovieConfirmButtonCancel()
    {
        // Only acts in prologue state 2: it sends the end event, moves the state to 3, hands
        // AppData to VariableManager and loads the Battle scene.
        if (PlayerPrefs.GetInt("prologueState", -1) == 2)
        {
            GoogleUniversalAnalytics.Instance.sendEventHit("ClientState", "prologue_1_end", null);
            
            PlayerPrefs.SetInt("prologueState", 3);
            PlayerPrefs.Save();

            VariableManager.appData = appData;
            AppMain.GetInstance().ChangeScene("Battle", TransitionData.BATTLE_READY_OUT, null);
        }
    }

	// 選択肢
	public class SelectionItem
	{
		/// <summary>
		/// One choice: the cloned object, its child label, and the name of the label to jump to.
		/// </summary>
		public GameObject obj;
		public UILabel label;
		public string targetLabel;
		public TweenScale tweenScale;

		/// <summary>
		/// The object must have a child named Label with a UILabel.
		/// </summary>
		public SelectionItem(GameObject obj)
		{
			this.obj = obj;
			label = obj.transform.Find("Label").GetComponent<UILabel>();
			targetLabel = string.Empty;
		}
	}

	// 文字情報
	public class MessageTextPart
	{
		/// <summary>
		/// A part holds either text, with commandData null, or an inline command, whose text stays
		/// empty.
		/// </summary>
		public CommandData commandData;
		public string text;

		public MessageTextPart()
		{
			this.text = string.Empty;
			this.commandData = null;
		}
	}

	// コマンドを文字列として保存
	public class CommandData
	{
		/// <summary>
		/// The name as written in the script. For a message the name is message, arguments is null
		/// and the content is in messageTextParts; for every other command messageTextParts stays
		/// null.
		/// </summary>
		public string commandName;
		public List<string> arguments;
		public List<MessageTextPart> messageTextParts;

		public CommandData(string commandName, List<string> arguments)
		{
			this.commandName = commandName;
			this.arguments = arguments;
			this.messageTextParts = null;
		}
    }

	// コマンドパーサー
	public class CommandParser
	{
		/// <summary>
		/// Parses one command a character at a time. Letters form the name, and any non-letter
		/// after it starts the arguments. Arguments are split on spaces, and a double-quoted
		/// argument keeps its spaces. A leading * makes the command a label.
		/// </summary>
		public List<string> argStrs = new List<string>();

		public string commandName = string.Empty;

		/// <summary>
		/// parsingArgs means the name is finished. isArgSpace means the last character was a space,
		/// so the next non-space starts a new argument. isStringArg means the parser is inside
		/// double quotes.
		/// </summary>
		bool parsingArgs = false;
		bool isArgSpace = false;
		bool isStringArg = false;
        StringBuilder commandStrBuilder = new StringBuilder();
        List<StringBuilder> argStrBuilders = new List<StringBuilder>();

		public CommandParser()
		{
			
		}

		/// <summary>
		/// 文字を解析します。
		/// </summary>
		/// <param name="chr">解析する文字です。</param>
		/// <returns>文字列引数の解析中ならfalse、それ以外はtrue。</returns>
		public bool Parse(char chr)
		{
			// Examples: bg room gives the name bg and the argument room; speaker "A B" gives
			// speaker with the one argument A B; *start gives label with the argument start.
			if (parsingArgs)
			{
				// 引数
				if (isStringArg)
				{
					// 文字列引数解析中
					if (chr == '"')
					{
						// "で囲まれた文字列を抜けた
						isStringArg = false;
					}
					else
					{
						argStrBuilders[argStrBuilders.Count - 1].Append(chr);
					}
					// Returns false while inside quotes, so ParseMessageText does not take a ]
					// there as the end of the command.
					return false;
				}

				// ]で引数終了と判定
				if (chr == ']')
				{
					// A ] ends the command; the caller then calls Build.
					return true;
				}

				// スペースの次にスペース以外になったら新しい引数と判定
				if (isArgSpace && (chr != ' '))
				{
					argStrBuilders.Add(new StringBuilder());
					isArgSpace = false;
				}

				// Several spaces in a row still start only one new argument, and trailing spaces
				// add none.
				if (chr == ' ')
				{
					isArgSpace = true;
				}
				else
				{
					if (chr == '"')
					{
						// 文字列引数解析開始
						isStringArg = true;
						return false;
					}

					argStrBuilders[argStrBuilders.Count - 1].Append(chr);
				}

				return true;
			}

			if (chr == ']')
			{
				return true;
			}

			// A * only counts as a label marker as the first character of the name.
			if (chr == '*' && commandStrBuilder.Length == 0)
			{
				// 行の最初に*が指定された場合はラベルと定義
				commandStrBuilder.Append("label");
				parsingArgs = true;
				isArgSpace = true;
			}
			else if (chr >= 'a' && chr <= 'z' || chr >= 'A' && chr <= 'Z')
			{
				// 半角アルファベットから始まったらコマンド
				commandStrBuilder.Append(chr);
			}
			else
			{
				// Non-letters before the first letter are ignored, so [ color FF0000] still reads
				// color. Any non-letter ends the name, so a digit right after the name starts the
				// first argument.
				if (commandStrBuilder.Length > 0)
				{
					// コマンド名でない文字が来たらコマンド終了とみなし、引数解析開始
					parsingArgs = true;
					isArgSpace = true;
				}
			}

			return true;
		}

		// コマンドをビルドし、文字列コマンドに変換します
		public void Build()
		{
			// argStrs is cleared first, so calling Build again gives the same result.
			commandName = commandStrBuilder.ToString();

			argStrs.Clear();
			foreach (StringBuilder argStrBuilder in argStrBuilders)
			{
				argStrs.Add(argStrBuilder.ToString());
			}
		}
    }
}
