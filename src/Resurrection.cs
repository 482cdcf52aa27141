/*
 * Brings a dead character back through a per-frame state machine. After 0.2 s it plays an effect
 * and shows the renderer, and after another 0.8 s it fires the SkillSupport trigger. It then
 * restores full HP, adds an HP gauge, waits 0.6 s and removes itself. Update dispatches through a
 * delegate table indexed by resurrectionState, and spineChara.isResurrection stays true from Start
 * until the component removes itself. A boss enemy reaching 0 HP cuts the sequence short.
 */
using UnityEngine;


public class Resurrection : MonoBehaviour
{
	public SpineChara spineChara;
	AssetEffect assetEffect;
	Animator animator;

	public enum ResurrectionState
	{
		EnableChara,			// キャラ表示はする
		EffView,					// 復活演出
		EnableStatus,			// ステータスON
		ViewWait,					// アニメーション終わりを待つ
		Terminate,				// 終了
		MaxLength					// 上限
	}

	/// <summary>
	/// Shared by the three waiting states; each resets it to 0 when it moves on, so every wait
	/// counts from zero.
	/// </summary>
	float timer;

	public delegate void resurrectionFunction();					// 関数ポインタ(関数テーブル)
	public struct funcArray{ public resurrectionFunction funcTable;}
	funcArray[] taskTable;																													// 関数テーブル
	public ResurrectionState resurrectionState;

	void Start ()
	{
		// アニメーション制御
		assetEffect = spineChara.manager.gameObject.AddComponent<AssetEffect>();			// SpineCharaのインスペクタにつけるコンポーネント
		assetEffect.prefabName = "SPFX_stanedge.prefab";
		assetEffect.spineChara = spineChara;																								// 参照するSpineキャラ
		animator = spineChara.transform.GetComponent<Animator>();


		// 関数テーブル 
		taskTable = new funcArray[5];										// 関数テーブルで使用する要素数
		taskTable[(int)ResurrectionState.EnableChara].funcTable = EnableChara;	// 0
		taskTable[(int)ResurrectionState.EffView].funcTable = EffView;					// 1
		taskTable[(int)ResurrectionState.EnableStatus].funcTable = EnableStatus;// 2
		taskTable[(int)ResurrectionState.ViewWait].funcTable = ViewWait;				// 3
		taskTable[(int)ResurrectionState.Terminate].funcTable = Terminate;			// 4

		spineChara.isResurrection = true;
	}

	void  Update ()
	{
		// 関数テーブルの呼び出し
		taskTable[(int)resurrectionState].funcTable();

		// ボス敵のＨＰが空になったら復活処理をキャンセルして処理を終了させる
		for (int _iCnt = 0; _iCnt < spineChara.manager.enemySpine.Length; _iCnt++)
		{
			// Checked every frame after the state step: a boss at 0 HP or less ends the sequence
			// through ForcedTerm.
			if(spineChara.manager.enemySpine[_iCnt].isBoss() && spineChara.manager.enemySpine[_iCnt].hp <= 0) 
			{
				ForcedTerm();
				return;
			}
		}
	}

	// キャラ表示
	void EnableChara()
	{
		// ポーズ解除されても復活演出は続くようにしている
		timer += Time.deltaTime;
		if(timer > 0.2f)
		{
			assetEffect.Play();
			timer = 0;
			spineChara.gameObject.GetComponent<Renderer>().enabled = true;
			resurrectionState = ResurrectionState.EffView;
		}
	}


	// 復活演出
	void EffView()
	{
		// ポーズ解除されても復活演出は続くようにしている
		timer += Time.deltaTime;
		if(timer > 0.8f)
		{
			timer = 0;
			animator.SetTrigger("SkillSupport");
			resurrectionState = ResurrectionState.EnableStatus;
			return;
		}
	}


	// リザレクトの状態変更
	void EnableStatus()
	{
		// All of this runs in a single frame: HP is set to full, the HP deltas are cleared and the
		// dead flag is turned off, then a new HpGauge is added to the character.
		spineChara.deadTime = 0f;
		spineChara.hp = spineChara.maxHp;							// ＨＰを最大にする
		spineChara.viewHp = spineChara.maxHp;					// ＨＰ覧も同様
		spineChara.transHp = 0.0f;										// 変動ＨＰをリセット
		spineChara.delayHp = 0.0f;										// 遅延ＨＰをリセット
		spineChara.isDead = false;										// 死亡時間の検知

		// フェードインの状態に戻しておく
		Spine.Skeleton skel = gameObject.GetComponent<SkeletonRenderer>().skeleton;
		skel.a = 1;

		HpGauge gauge = spineChara.gameObject.AddComponent<HpGauge>();
		gauge.manager = spineChara.manager;
		gauge.spineChara = spineChara;

		resurrectionState = ResurrectionState.ViewWait;
	}


	// アニメーション終わりを待つ処理
	void ViewWait()
	{
		// 規定時間文ステートに待機をさせる
		timer += Time.deltaTime;
		if(timer > 0.6f)
		{
			timer = 0;
			resurrectionState = ResurrectionState.Terminate;
			return;
		}
	}


	// 自滅
	void Terminate()
	{
		spineChara.isResurrection = false;
		Destroy(this);
	}


	// ボス敵死亡による処理の中断
	void ForcedTerm()
	{
		// Leaves the character dead and hidden, unlike Terminate, which leaves it alive.
		spineChara.isDead = true;
		spineChara.isResurrection = false;
		spineChara.gameObject.GetComponent<Renderer>().enabled = false;
		Destroy(this);
	}
	
}
