/*
 * Celebrates a won battle: on Start it adds and plays a victory effect and the victory jingle,
 * then waits a random 0 to 0.5 seconds. After that, each frame it sends every living character in
 * the "stand" animator state the "Victory" trigger at a random playback speed. Update calls the
 * handler in taskTable at index victoryState, so the entries must follow enum order; MaxLength has
 * no handler. Term ends the effect and removes only this component.
 */
using UnityEngine;

/// <summary>
/// Class Victory
/// </summary>
public class Victory : MonoBehaviour
{
	// 勝利状態
	public enum VictoryState
	{
		Wait,		// 戻るまで待つ
		MotionLoop,	// モーションループ
		MaxLength	// 最大数
	};

	/// <summary>
	/// Manager
	/// </summary>
	public Manager manager;

	/// <summary>
	/// SpineChara
	/// </summary>
	public SpineChara[] spineCharas;

	/// <summary>
	/// GameObject
	/// </summary>
	private GameObject obj;

	/// <summary>
	/// 勝利エフェクト
	/// </summary>
	private BaseLoadEffect victoryEffect;

	// Task用FuncArray
	public struct funcArray
	{
		public taskFunction funcTable;
	};
	public delegate void taskFunction();
	private  funcArray[] taskTable;

	// 勝利状態
	private VictoryState victoryState;

	/// <summary>
	/// タイマー
	/// </summary>
	private float	timer;

	/// <summary>
	/// ウェイト
	/// </summary>
	private float	wait;

	void Start ()
	{
		// TaskのFuncArray初期化
		taskTable = new funcArray[]{
			new funcArray{funcTable		= Wait},
			new funcArray{funcTable		= MotionLoop},
		};
		victoryEffect =  this.gameObject.AddComponent<AssetEffect>();
		victoryEffect.prefabName = "SPFXlc_victory.prefab";
		victoryEffect.scale = new Vector3(1.0f, 1.0f, 1.0f);
		victoryEffect.position = new Vector3(0.0f, 5.0f, 0.0f);
		victoryEffect.Play();

		// 勝利SE再生
		SoundManager.GetInstance().PlaySE("033_jingle_bttl_victory", true, false);

		wait = Random.Range(0.0f,0.5f);
	}
	
	void Update ()
	{
		// victoryState starts at its default, Wait (index 0), so the random delay always runs
		// first.
		taskTable[(int)victoryState].funcTable();
	}

	// 待機
	void Wait()
	{
		timer += Time.deltaTime;
		if (wait < timer) {
			victoryState = VictoryState.MotionLoop;
		}
	}
	
	/// <summary>
	/// MotionLoop
	/// </summary>
	void MotionLoop()
	{
		for (int i = 0; i < spineCharas.Length; i++) {
			// 倒れてなければ
			if (!spineCharas [i].isDead) {
				// 「勝利」じゃなかったら
				Animator anim = spineCharas [i].gameObject.GetComponent<Animator> ();
				// Testing for "stand" keeps a character that is already in its victory motion from
				// being triggered again; one that returns to stand is triggered once more.
				if (anim.GetCurrentAnimatorStateInfo (0).IsName ("stand")) {
					// 「勝利」に遷移させる
					anim.SetTrigger ("Victory");
					// Each character gets its own speed in [0.5, 1.5], where 0.5 plays at half
					// speed.
					anim.speed = Random.Range (0.5f, 1.5f);
				}
			}
		}
	}

	// 終了
	public void Term()
	{
		if (victoryEffect != null) {
			victoryEffect.Term();
		}
		Destroy (this);
	}
};
