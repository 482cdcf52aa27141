using System;
using UnityEngine;

/// <summary>
/// Watches for a horizontal swipe: a press and release at least FLICK_DISTANCE pixels apart,
/// mostly sideways. onFlickLeft runs when the finger moved left, onFlickRight when it moved right.
/// </summary>
public class CommonFlick : MonoBehaviour
{
	public const float FLICK_DISTANCE = 50f;

	public Action onFlickLeft = null;
	public Action onFlickRight = null;

	private bool isDown = false;
	private Vector3 downPosition;

	void Update()
	{
		if (Input.GetMouseButtonDown(0)) {
			isDown = true;
			downPosition = Input.mousePosition;
		}
		if (isDown && Input.GetMouseButtonUp(0)) {
			isDown = false;
			float dx = Input.mousePosition.x - downPosition.x;
			float dy = Input.mousePosition.y - downPosition.y;
			if (Mathf.Abs(dx) < FLICK_DISTANCE || Mathf.Abs(dx) < Mathf.Abs(dy)) {
				return;
			}
			Action flick = dx < 0f ? onFlickLeft : onFlickRight;
			if (flick != null) {
				flick();
			}
		}
	}
}
