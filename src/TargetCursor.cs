using UnityEngine;

public class TargetCursor : MonoBehaviour {
	
    /// <summary>
    /// 角度(0～360).
    /// </summary>
	float angle = 0;
	
    /// <summary>
    /// 半径.
    /// </summary>
    public float radius = 100;
	
    /// <summary>
    /// 角度変化量.
    /// </summary>
	public float angularVelocity = 480; // [度/秒]
	
    /// <summary>
    /// 目的座標.
    /// </summary>
    public Vector3 destination = new Vector3(0 ,0.5f, 0);

    /// <summary>
    /// 座標.
    /// </summary>
	Vector3 position = new Vector3(0 ,0.5f, 0);
		
	void Start () {

        // Start stores the current position with y forced to 0.5, then jumps there with no easing.
        this.setPosition(transform.position);

        this.position = this.destination;
	}
		
	void Update () {

        // The cursor moves a tenth of the way to the target each frame, so the easing speed
        // depends on frame rate.
        this.position += (this.destination - this.position) / 10.0f;

		// Angularを更新して
		// 角度を計算
		// 座標に反映する
		angle += angularVelocity * Time.deltaTime;
		// The orbit spins about the Y axis at radius distance and 480 degrees per second, which is
		// one lap in 0.75 seconds.
		Vector3 axisB = Quaternion.Euler(0, angle, 0) * new Vector3(0, 0, radius);
		transform.localPosition = this.position + axisB; // 反映
	}

    public void setPosition(Vector3 pos) {

        this.destination = pos;
        // The target height is always fixed at 0.5, whatever pos.y is.
        this.destination.y = 0.5f;
    }
}
