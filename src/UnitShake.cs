/*
 * Shakes and freezes a paralysed character, driven by a two-state delegate table indexed by
 * UnitShakeState. SetShakeWait waits while the manager reports a cell move, removing itself if the
 * game leaves MainLoop during that wait. Otherwise it starts a looping iTween position shake,
 * stops the Animator and moves to ShakeLoop. ShakeLoop ends the shake once isParalysis clears,
 * resuming animation only if the character is not also petrified. It pauses the tween and restores
 * animation speed while mainState is not MainLoop, and undoes that when MainLoop returns.
 */
using UnityEngine;

public class UnitShake : MonoBehaviour {
	
	public SpineChara spineChara;
	
	Animator animator;

	// 一時停止中フラグ
	bool isPause = false;

	// カウント
	float timer = 0.0f;

	// 状態遷移用テーブルデータの構造体
	protected delegate void unitShakeFunction ();
	protected struct funcArray
	{
		public unitShakeFunction funcTable;
	};
	// ユニットシェイクの状態遷移指定
	protected enum UnitShakeState{
		SetShakeWait,
		ShakeLoop,
		MaxLength,
	}
	
	// 状態遷移用データ
	protected funcArray[] taskTable;
	/// <summary>
	/// Defaults to SetShakeWait, the first enum value, so each new component begins by waiting.
	/// </summary>
	protected UnitShakeState unitShakeState;
	
	// Use this for initialization
	void Start () {
		// 状態遷移用データの初期化
		taskTable = new funcArray[(int)UnitShakeState.MaxLength];
		taskTable[(int)UnitShakeState.SetShakeWait].funcTable = SetShakeWait;
		taskTable[(int)UnitShakeState.ShakeLoop].funcTable = ShakeLoop;
	}
	
	// Update is called once per frame
	void Update () {

		// 状態遷移
		taskTable [(int)unitShakeState].funcTable ();
	}

	// シェイク開始
	void SetShakeWait()
	{
		// マス移動中はウェイト
		if (spineChara.manager.isCellMove ()) {
			// 一時停止中なら処理を止める
			if (spineChara.manager.mainState != Manager.MainState.MainLoop) {
				// ステートを終了
				Destroy (this);
			}
			return;
		}
		
		// シェイク開始
		iTween.ShakePosition (spineChara.gameObject, iTween.Hash ("x", -0.2f, "islocal", true, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInCirc));
		
		animator = spineChara.transform.GetComponent<Animator>();
		animator.speed = 0.0f;
		
		// ステートを移行
		unitShakeState = UnitShakeState.ShakeLoop;
	}

	// シェイク中
	void ShakeLoop()
	{
		// ステート解除命令を受けても麻痺中であれば回復しない
		if (!spineChara.isParalysis) {
			iTween.Stop (spineChara.gameObject);
			if(!spineChara.isPetrify) {
				animator.speed = 1.0f;
			}
			// ステートを終了
			Destroy (this);
			return;
		}
		// 一時停止中なら処理を止める
		if (spineChara.manager.mainState != Manager.MainState.MainLoop) {
			iTween.Pause(spineChara.gameObject);
			animator.speed = 1.0f;
			isPause = true;
		}
		// 一時停止解除
		if (isPause && spineChara.manager.mainState == Manager.MainState.MainLoop) {
			isPause = false;
			animator.speed = 0.0f;
			iTween.Resume(spineChara.gameObject);
		}
	}
}
