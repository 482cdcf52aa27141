/*
 * Pans the main camera 20 units along x from where it stood at Start, by linear interpolation over
 * elapsed time. Update calls the handler in taskTable at index waveCameraState, so the entries
 * must follow enum order. NomalWave finishes after 7 seconds and removes the component. BossWave1
 * finishes after 7.5 seconds, resets the timer and hands over to BossWave2, which removes the
 * component on the next frame.
 */
using UnityEngine;

/// <summary>
/// Class WaveCamera
/// </summary>
public class WaveCamera : MonoBehaviour
{
	public enum WaveCameraState
	{
		// 通常ウェーブ
		NomalWave,
		// ボスウェーブ1
		BossWave1,
		BossWave2,
		MaxLength
	}
	
	// Task用FuncArray
	public struct funcArray
	{
		public taskFunction funcTable;
	};
	public delegate void taskFunction();
	private  funcArray[] taskTable;
	
	private WaveCameraState waveCameraState;

	/// <summary>
	/// Manager
	/// </summary>
	public Manager manager;

	/// <summary>
	/// 移動設定
	/// 箱モンスター
	/// </summary>
	private Vector3 sumoFrom;
	private Vector3 sumoTo;

	/// <summary>
	/// 移動時間
	/// </summary>
	private float moveTime;

	/// <summary>
	/// カメラスタート座標
	/// </summary>
	private Vector3 cameraFrom;
	
	/// <summary>
	/// カメラ終了座標
	/// </summary>
	private Vector3 cameraTo;

	/// <summary>
	/// ポーズ終了
	/// </summary>
	private float psTime;

	private bool flg;

	void Start () {
		// TaskのFuncArray初期化
		taskTable = new funcArray[]{
			new funcArray{funcTable		= NomalWave},
			new funcArray{funcTable		= BossWave1},
			new funcArray{funcTable		= BossWave2},
		};

		cameraFrom = Camera.main.transform.position;
		cameraTo = cameraFrom;
		cameraTo.x += 20.0f;
		moveTime = 0.0f;
		flg = false;
	}
	
	void Update ()
	{
		taskTable[(int)waveCameraState].funcTable();
	}

	void NomalWave()
	{
		moveTime += Time.deltaTime;
		Vector3 pos;
		// Lerp clamps its factor to [0,1]; at moveTime 3.5 the factor is 0.5 and the camera sits
		// 10 units right of the start.
		pos = Vector3.Lerp(cameraFrom, cameraTo, (moveTime / 7));
		Camera.main.transform.position = pos;
			
		if (moveTime >= 7) {
			Term ();
		}
	}

	void BossWave1()
	{
		moveTime += Time.deltaTime;
		Vector3 pos;
		pos = Vector3.Lerp(cameraFrom, cameraTo, (moveTime / 7.5f));
		Camera.main.transform.position = pos;
			
		if (moveTime >= 7.5f) {
			Debug.Log("pos:" + Camera.main.transform.position);
			moveTime = 0;
			waveCameraState = WaveCameraState.BossWave2;
		}
	}

	void BossWave2()
	{
		Term ();
	}

	void Term()
	{
		Destroy (this);
	}
};
