using UnityEngine;

/// <summary>
/// モンスターが入場時に走る
/// </summary>
public class WaveRun : MonoBehaviour
{
	/// <summary>
	/// 動くキャラの情報
	/// </summary>
	public SpineChara spineChara;

	/// <summary>
	/// 動く時間
	/// </summary>
	private Vector3 from;
	private Vector3 to;
	private float moveTime;

	// モンスター
	private Animator animator;

	void Start () {
	}
	
	void Update ()
	{
		moveTime += Time.deltaTime;
		// The component removes itself once more than 3 seconds have passed.
		if((moveTime/3) > 1)
		{
			Term ();
		}
	}

	void Term()
	{
		Destroy (this);
	}
};
