using UnityEngine;

public class BattleTutorialScene9 : MonoBehaviour {

	public PlayableBattle manager;
	private GameObject objWindow;

	private float timer;

	/// <summary>
	/// シーン状態.
	/// </summary>
	public enum Scene9State { 
		
		DamageViewWait,		//!< ダメージ表示待ち.
		TapWait,			//!< タップ待ち.

		MaxLength			//!< シーン状態の最大数.
	};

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

	/// <summary>
	/// イベントテーブル.
	/// </summary>
	private funcArray[] taskTable = null;
	
	/// <summary>
	/// シーン管理.
	/// </summary>
	private Scene9State scene9State;

	// Use this for initialization
	void Start () {

		// イベントの初期化.
		this.taskTable = new funcArray[(int)Scene9State.MaxLength];
		// Both states must be registered here; Update calls the delegate for the current state
		// with no null check.
		this.taskTable[(int)Scene9State.DamageViewWait].funcTable = new taskFunction(this.DamageViewWait);
		this.taskTable[(int)Scene9State.TapWait].funcTable = new taskFunction(this.TapWait);
	}
	
	// Update is called once per frame
	void Update () {
	
		// イベント.
		this.taskTable[(int)this.scene9State].funcTable();
	}

	/// <summary>
	/// ダメージ表示待ち.
	/// </summary>
	void DamageViewWait() {
		
		this.timer += Time.deltaTime;

		// The hint appears three seconds after this scene starts.
		if (this.timer > 3.0f) {
		
			var main = this.manager.ResourceLoad("prefab/BattleUI/Tuto9");
			
			this.objWindow = (GameObject)Instantiate(main);
			this.objWindow.transform.SetParent(this.manager.uiCanvas2.transform, false);

			// The window is created once, because the state moves on in the same step.
			this.scene9State = Scene9State.TapWait;
		}
	}

	/// <summary>
	/// タップ待ち.
	/// </summary>
	void TapWait() {
		
		if (Input.GetMouseButtonUp(0)) {
			
			this.Term();
		}
	}

	/// <summary>
	/// 後始末.
	/// </summary>
	void Term() {
		
		Destroy(this.objWindow);
		Destroy(this);
	}
}
