using UnityEngine;

public class BattleTutorialScene2_10 : MonoBehaviour {
	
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

		// Unlike scene 9, this waits no time and shows the window on its first Update.
		var main = this.manager.ResourceLoad("prefab/BattleUI/Tuto2_10");
		
		this.objWindow = (GameObject)Instantiate(main);
		this.objWindow.transform.SetParent(this.manager.uiCanvas2.transform, false);

		this.scene9State = Scene9State.TapWait;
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
