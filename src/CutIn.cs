using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Skill cut-in: hides the UI and depth cameras, shows the character's Spine animation under the
/// cut-in camera, then restores the cameras and cleans up after one second.
/// </summary>
public class CutIn : MonoBehaviour
{
	public Manager manager;    // マネージャのインスタンス
	public SpineChara spineChara;
	
	public string animTrgName;
	public string skillName;
	
	private float Timer;    //　タイマー
	private GameObject objSpine;    // 生成したスパインのオブジェクト
	private GameObject[] objText;    //　生成したテキストのオブジェクト
	
	public bool loadSpine = false;    // スパイン読み込み完了判定
	
	/// <summary>
	/// Update dispatches through this table using cutInState as its index, so every state below
	/// MaxLength needs an entry.
	/// </summary>
	private funcArray[] taskTable;    //　タスク
	private CutInState cutInState;    // カットインの状態
	List<Text> listText = new List<Text>();    // ロゴのリスト

	public delegate void taskFunction();
	public enum CutInState
	{
		SpineLoadWait,
		ChangeCamera,
		Exec,
		MaxLength
	};
	public struct funcArray
	{
		public taskFunction funcTable;
	};
	
	void Start()
	{
		// 空のテーブルを初期化
		// 行動の分
		taskTable = new funcArray[(int)CutInState.MaxLength];
		
		// タスクリストに処理を登録（()をつけない）
		taskTable[(int)CutInState.SpineLoadWait].funcTable = SpineLoadWait;
		taskTable[(int)CutInState.ChangeCamera].funcTable = ChangeCamera;
		taskTable[(int)CutInState.Exec].funcTable = Exec;
		
		// The array starts with all elements null; the loop below reads them, so they must be
		// filled before use.
		objText = new GameObject[6];
		// ロゴを表示していく
		for (int i = 0; i < objText.Length; i++)
		{
			// カットインのテキストを用意
			listText.Add(objText[i].GetComponent<Text>());
			// テキストのアルファを変更
			listText[i].color = new Color(1f, 1f, 1f, 0f);
			// テキストのサイズを大きく
			objText[i].transform.SetScale(6f, 6f, 6f);
			
			// Each text shrinks from scale 6 to 1 in 0.3 s, staggered by 0.02 s; the last of six
			// starts at 0.35 + 0.1 = 0.45 s.
			iTween.ScaleTo(objText[i], iTween.Hash("x", 1f, "y", 1f, "time", 0.3f, "delay", 0.35f + 0.02f * i));
		}

		// AssetLoad sets the state to Exec, so neither SpineLoadWait nor ChangeCamera is reached
		// on this path.
		AssetLoad();

	}
	
	void SpineLoadWait()
	{
	}
	
	
	void ChangeCamera()
	{
		// 行動を実行に変更
		cutInState = CutInState.Exec;

	}
	
	void Exec()
	{
		// タイマー
		Timer += Time.deltaTime;

		for (int i = 0; i < objText.Length; i++)
		{
			// 拡大中は非表示、縮小したら表示する
			if (objText[i] != null)
			{
				// Just under the starting scale of 6, so a text stays hidden until its shrink
				// tween has begun.
				if (objText[i].transform.localScale.x > 5.9f)
				{
					listText[i].color = new Color(1f, 1f, 1f, 0f);
				}
				else
				{
					listText[i].color = new Color(1f, 1f, 1f, 1f);
				}
			}
		}


		// １秒後に終了
		if (Timer > 1f)
		{
			Term();
		}
	}

	/// <summary>
	/// スパインや、背景の用意
	/// </summary>
	private void AssetLoad()
	{
		// The cut-in camera shows alone; Term later turns these two back on.
		manager.uiCamera.SetActive(false);
        manager.depthCamera.SetActive(false);
        manager.cutInCamera.SetActive(true);

		// カメラの座標
		manager.cutInCamera.transform.position = new Vector3(0f, -99f, -5f);
		// カメラの向きがずれていた
		manager.cutInCamera.transform.LookAt(new Vector3(0f, -99f, 0f));

		// スパインの生成
		// 敵の場合
		if (spineChara.isEnemy == true)
		{
			if (manager.isTutoFlg == true)
			{
				for (int i = 0; i < manager.enemySpine.Length; i++)
				{
					if (manager.enemySpine[i] == spineChara)
					{
						objSpine = manager.assetEnemySpine[i].getInstanceSpine();
						break;
					}
				}
				objSpine.transform.SetParent(manager.cutInCamera.transform);
				objSpine.transform.SetPos(0f, -1.55f, 4.5f);

				objSpine.layer = LayerMask.NameToLayer("Unit");

				objSpine.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);

				// キャラフィールドが移動しちゃだめなので削除
				Destroy(objSpine.GetComponent<CharacterController>());
				// The skeleton is flipped so an enemy faces the opposite way in the cut-in.
				objSpine.AddComponent<SkeletonUtility>().skeletonRenderer.skeleton.FlipX = true;
			}
			else
			{
				// スパインを探す
				for (int i = 0; i < manager.assetEnemySpine.Length; i++)
				{
					// Assets are matched by prefab file name, built as spineFileName plus
					// ".prefab".
					if (manager.assetEnemySpine[i].prefabName == string.Format("{0}.prefab", spineChara.masterMonsterData.spineFileName))
					{
						GameObject resources = manager.assetEnemySpine[i].assetSpine;
						objSpine = Instantiate(resources, new Vector3(0f, -100.5f, -1f), Quaternion.identity) as GameObject;
						objSpine.layer = LayerMask.NameToLayer("Unit");
						objSpine.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
						// キャラフィールドが移動しちゃだめなので削除
						Destroy(objSpine.GetComponent<CharacterController>());
						objSpine.AddComponent<SkeletonUtility>().skeletonRenderer.skeleton.FlipX = true;
						break;
					}
				}
			}
		}
		else
		{
			// チュートリアル用に別の処理を使ってる
			if (manager.isTutoFlg == true)
			{
				string spineName = string.Format("Skeletons/{0}", spineChara.masterMonsterData.spineFileName);

				objSpine = Instantiate(Resources.Load(spineName)) as GameObject;
				objSpine.transform.SetParent(manager.cutInCamera.transform);
				objSpine.transform.SetPos(0f, -1.55f, 4.5f);

				objSpine.layer = LayerMask.NameToLayer("Unit");

				objSpine.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);

				// キャラフィールドが移動しちゃだめなので削除
				Destroy(objSpine.GetComponent<CharacterController>());

			}
			else
			{
				// スパインを探す
				for (int i = 0; i < manager.appData.battleBridge.Count; i++)
				{
					if (manager.appData.battleBridge[i].assetSpinePrefabName == string.Format("{0}.prefab", spineChara.masterMonsterData.spineFileName))
					{
						GameObject resources = manager.appData.battleBridge[i].assetSpinePlayer;
						objSpine = Instantiate(resources, new Vector3(0f, -100.5f, -1f), Quaternion.identity) as GameObject;
						objSpine.layer = LayerMask.NameToLayer("Unit");
						objSpine.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
						// キャラフィールドが移動しちゃだめなので削除
						Destroy(objSpine.GetComponent<CharacterController>());
					}

				}
			}
		}
		// スパインのアニメーション
		Animator anima = objSpine.GetComponent<Animator>();
		// Each cut-in uses its own instance of the controller, so the trigger and speed here leave
		// other users of that controller unaffected.
		anima.runtimeAnimatorController = Instantiate(Resources.Load("Animation/skeleton_Controller")) as RuntimeAnimatorController;
		anima.SetTrigger(animTrgName);
		// 微妙に遅いスピードで再生させる
		anima.speed = 0.5f;
		Timer = 0f;

		// Set only after the animation has started, so other code can wait on this flag.
		loadSpine = true;

		// 行動を実行に変更
		cutInState = CutInState.Exec;
	}
	
	void Update()
	{
		// Runs the handler for the current state once per frame.
		taskTable[(int)cutInState].funcTable();
	}
	
	// 終了処理
	void Term()
	{
        manager.cutInCamera.SetActive(false);
        manager.depthCamera.SetActive(true);
        manager.uiCamera.SetActive(true);

		for (int i = 0; i < objText.Length; i++)
		{
			Destroy(objText[i]);
		}
        // The spawned character and texts belong to this cut-in and are destroyed with it.
        Destroy(objSpine);

		Destroy(this);

	}
}
