/*
 * Plays the SPFXlc_blackin_dis effect and then lays the UIBlack panel over the battle UI. Start
 * fills a delegate table indexed by WhiteOutState, then adds a ResourceEffect in tutorials or an
 * AssetEffect otherwise, each with its own path form, and plays it. WhiteOutLoadWait waits for
 * GetLoad. WhiteOutFill waits until the timer passes 0.95 seconds, then spawns UIBlack under
 * uiCanvas2, stores it in manager.uiBlack and names it Develop. WhiteOutPlayWait removes this
 * component once assetWhiteOut is gone.
 */
using UnityEngine;

public class WhiteOut : MonoBehaviour {
	
	public Manager manager = null;
	
	BaseLoadEffect assetWhiteOut = null;
	
	float timer = 0.0f;
	
	private funcArray[] taskTable;
	WhiteOutState whiteOutState;
	
	// 状態遷移用テーブルデータの構造体
	delegate void whiteOutFunction ();
	struct funcArray
	{
		public whiteOutFunction funcTable;
	}
	
	// ホワイトアウトの状態遷移指定
	enum WhiteOutState{
		WhiteOutLoadWait,
		WhiteOutFill,
		WhiteOutPlayWait,
		MaxLength,
	}
	
	// Use this for initialization
	void Start () {
		taskTable = new funcArray[(int)WhiteOutState.MaxLength];
		taskTable[(int)WhiteOutState.WhiteOutLoadWait].funcTable = WhiteOutLoadWait;
		taskTable[(int)WhiteOutState.WhiteOutFill].funcTable = WhiteOutFill;
		taskTable[(int)WhiteOutState.WhiteOutPlayWait].funcTable = WhiteOutPlayWait;
		
		if (manager.isTutoFlg) {
			assetWhiteOut = gameObject.AddComponent<ResourceEffect> ();
			assetWhiteOut.prefabName = "SPFX/SPFXlc_blackin_dis";
		} else {
			assetWhiteOut = gameObject.AddComponent<AssetEffect> ();
			assetWhiteOut.prefabName = "SPFXlc_blackin_dis.prefab";
		}
		assetWhiteOut.Play ();
	}
	
	// Update is called once per frame
	void Update () {
		
		// 状態遷移
		taskTable [(int)whiteOutState].funcTable ();
	}
	
	void WhiteOutLoadWait()
	{
		if (!assetWhiteOut.GetLoad ()) {
			return;
		}
		
		// ステートを移行
		whiteOutState = WhiteOutState.WhiteOutFill;
	}
	
	void WhiteOutFill()
	{
		timer += Time.deltaTime;
		
		if (timer > 0.95f) {
			timer = 0;
			manager.objUIBlack = manager.ResourceLoad ("prefab/BattleUI/UIBlack");
			manager.uiBlack = GameObject.Instantiate (manager.objUIBlack) as GameObject;
			manager.uiBlack.name = "Develop";
			manager.uiBlack.transform.SetParent (manager.uiCanvas2.transform, false);
			
			// ステートを移行
			whiteOutState = WhiteOutState.WhiteOutPlayWait;
		}
	}

	void WhiteOutPlayWait()
	{
		// ERROR:オブジェクトが無かったら終了する
		if (assetWhiteOut == null) {
			Term ();
			return;
		}
	}
	
	// ホワイトアウト終了
	void Term()
	{
		Destroy (this);
	}
}
