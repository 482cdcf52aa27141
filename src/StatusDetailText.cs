/*
 * Pops a text label above a character, then fades and removes it, driven by a state table that
 * Update indexes with the current state each frame. The states run in enum order. It waits
 * initDelay, builds the label at scale zero, and after 0.75 s snaps it to 1.28 and tweens it to 1
 * over 1 s. After 1 s it attaches a ColorControllText that fades to transparent over 0.4 s, and
 * after 1 s more it destroys the label and this component. Total life is roughly initDelay + 2.75
 * s, plus one frame for Initialize.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// クリティカル判定時のテキスト.
/// </summary>
public class StatusDetailText : MonoBehaviour {

	/// <summary>
	/// キャラデータ.
	/// </summary>
	public SpineChara spineChara;

	/// <summary>
	/// 生成するテキスト種別.
	/// </summary>
	public string detailText;

	/// <summary>
	/// 初期ディレイ.
	/// </summary>
	public float initDelay;

	/// <summary>
	/// 保持オブジェクト.
	/// </summary>
	private GameObject gameObject;

	/// <summary>
	/// テキスト.
	/// </summary>
	private Text text;

	/// <summary>
	/// アウトライン.
	/// </summary>
	private Outline outline;

	/// <summary>
	/// シャドー.
	/// </summary>
	private Shadow shadow;

	/// <summary>
	/// ステータス.
	/// </summary>
	public enum StatusDetailTextState { 
		/// <summary>
		/// InitWait is 0, so a fresh component starts there; MaxLength only sizes the task table.
		/// </summary>
		InitWait, Initialize, StartWait, DelayWait, FadeWait, MaxLength
	};

	/// <summary>
	/// タイマ.
	/// </summary>
	private float timer;

	/// <summary>
	/// 色：テキスト開始.
	/// </summary>
	public Color startTextColor = new Color(1, 1, 1, 1);

	/// <summary>
	/// 色：フチ開始.
	/// </summary>
	public Color startOutlineColor = new Color(0, 0, 0, 1);

	/// <summary>
	/// 色：影開始.
	/// </summary>
	public Color startShadowColor = new Color(0, 0, 0, 1);

	/// <summary>
	/// イベント関数型.
	/// </summary>
	public delegate void taskFunction();

	/// <summary>
	/// イベントプロトタイプ.
	/// </summary>
	/// <param name="funcTable"></param>
	public struct funcArray
	{
		public taskFunction funcTable;
	}
	
	// イベントテーブル.
	private funcArray[] taskTable = null;
	
	// シーン管理.
	private StatusDetailTextState statusDetailTextState;

	/// <summary>
	/// 更新前処理.
	/// </summary>
	void Start ()
	{
		// イベントの初期化.
		taskTable = new funcArray[(int)StatusDetailTextState.MaxLength];
		taskTable[(int)StatusDetailTextState.InitWait].funcTable = new taskFunction(InitWait);
		taskTable[(int)StatusDetailTextState.Initialize].funcTable = new taskFunction(Initialize);
		taskTable[(int)StatusDetailTextState.StartWait].funcTable = new taskFunction(StartWait);
		taskTable[(int)StatusDetailTextState.DelayWait].funcTable = new taskFunction(DelayWait);
		taskTable[(int)StatusDetailTextState.FadeWait].funcTable = new taskFunction(FadeWait);
	}
	
	/// <summary>
	/// 更新.
	/// </summary>
	void Update ()
	{
		// イベント.
		taskTable[(int)statusDetailTextState].funcTable();
	}

	/// <summary>
	/// 初期ディレイ.
	/// </summary>
	void InitWait() {

		timer += Time.deltaTime;

		// The comparison is strict, so with an initDelay of 0 the label still waits one frame with
		// a positive deltaTime.
		if (timer > this.initDelay){

			this.timer = 0;
			this.statusDetailTextState = StatusDetailTextState.Initialize;
		}
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	void Initialize() {

		Object obj = Resources.Load("prefab/BattleUI/StatusDetailText");
		
		// The private gameObject field hides Component.gameObject, so from here on gameObject
		// means the instantiated label, not the host. AddComponent in DelayWait and Destroy in
		// Term act on the label.
		gameObject = (GameObject)Instantiate(obj);
		
		gameObject.transform.SetParent(this.spineChara.manager.uiCanvas2.transform, false);
		
		Vector3 pos = this.spineChara.screenPos;
		pos.y +=52;
		
		gameObject.transform.localPosition = pos;
		
		// Zero scale keeps the label invisible through the 0.75 s StartWait pause.
		gameObject.transform.SetScale(0f,0f,0f);
		
		// The prefab must carry Text, Outline and Shadow components, because all three are written
		// just below.
		text = gameObject.GetComponent<Text> ();
		outline = gameObject.GetComponent<Outline>();
		shadow = gameObject.GetComponent<Shadow>();

		text.text = detailText;
		text.color = startTextColor;
		outline.effectColor = startOutlineColor;
		shadow.effectColor = startShadowColor;
		this.statusDetailTextState = StatusDetailTextState.StartWait;
	}
	
	/// <summary>
	/// 開始ディレイ.
	/// </summary>
	void StartWait() {
		
		timer += Time.deltaTime;
		
		if (timer > 0.75f){
		
			this.timer = 0;

			// Snapping to 1.28 and then tweening to 1 over 1 s gives a shrink-in pop.
			this.gameObject.transform.SetScale(1.28f,1.28f,1.28f);

			iTween.ScaleTo(gameObject, iTween.Hash(
				"x",1f,
				"y",1f,
				"time",1f
			));

			this.statusDetailTextState = StatusDetailTextState.DelayWait;
		}
	}
	
	/// <summary>
	/// ディレイ.
	/// </summary>
	void DelayWait() {
		
		timer += Time.deltaTime;
		
		if (timer > 1.0f){
			
			this.timer = 0;
			
			// The fader is attached to the label object, so Term's Destroy removes it along with
			// the label.
			var item = gameObject.AddComponent<ColorControllText>();
			item.text = this.text;
			item.outline = this.outline;
			item.shadow = this.shadow;
			item.playTime = 0.4f;
			item.targetTextColor = new Color(1, 1, 1, 0);
			item.targetOutlineColor = new Color(0, 0, 0, 0);
			item.targetShadowColor = new Color(0, 0, 0, 0);
			
			this.statusDetailTextState = StatusDetailTextState.FadeWait;
		}
	}

	/// <summary>
	/// ディレイ.
	/// </summary>
	void FadeWait() {
		
		timer += Time.deltaTime;
		
		if (timer > 1.0f){

			this.Term();
		}
	}

	/// <summary>
	/// 後始末.
	/// </summary>
	void Term() {
		
		Destroy(gameObject);
		Destroy(this);
	}
}
