using UnityEngine;

/// <summary>
/// Scrolls a page view sideways: the content moves so that x = position is in view, over the
/// given seconds (eased or linear).
/// </summary>
public class AutoScroll : MonoBehaviour
{
	private bool isScrolling = false;
	private float fromX;
	private float toX;
	private float time;
	private float elapsed;
	private bool isEase;

	public void StartAutoScroll(float position, float time, bool isEase = true)
	{
		fromX = transform.localPosition.x;
		toX = -position;
		this.time = time;
		this.isEase = isEase;
		elapsed = 0f;
		isScrolling = true;
		if (time <= 0f) {
			Move(1f);
		}
	}

	void Update()
	{
		if (!isScrolling) {
			return;
		}
		elapsed += Time.deltaTime;
		Move(Mathf.Clamp01(elapsed / time));
	}

	private void Move(float rate)
	{
		if (isEase) {
			rate = rate * rate * (3f - 2f * rate);
		}
		transform.SetPosX(Mathf.Lerp(fromX, toX, rate));
		if (rate >= 1f) {
			isScrolling = false;
		}
	}
}
