using System;
using UnityEngine;

/// <summary>
/// The game's button. Enable/Disable/Hide set its state; a disabled or hidden button ignores
/// taps. The prefab's collider sends OnClick for a tap and OnPress while a finger is down: a held
/// button calls onRepeat again and again, and onLongPress(true) once it has been held long enough
/// (onLongPress(false) on release after that).
/// </summary>
public class CommonButton : MonoBehaviour
{
	public enum Behavior
	{
		Enable,
		Disable,
		Hide,
	}

	/// <summary>Seconds a press must last to count as a long press and to start repeating.</summary>
	public const float LONG_PRESS_TIME = 0.5f;
	/// <summary>Seconds between repeats while held.</summary>
	public const float REPEAT_INTERVAL = 0.1f;

	public UILabel label;
	public Behavior behavior = Behavior.Enable;
	/// <summary>Shown as not selectable (also used by toggle pairs to mark the current choice).</summary>
	public bool isDisable = false;

	public Action onRepeat = null;
	public Action<bool> onLongPress = null;

	private bool isPressed = false;
	private bool isLongPressed = false;
	private float pressTime = 0f;
	private float nextRepeatTime = 0f;

	public void Enable()
	{
		if (behavior == Behavior.Hide) {
			gameObject.SetActive(true);
		}
		behavior = Behavior.Enable;
		isDisable = false;
		SetCollider(true);
	}

	public void Disable()
	{
		if (behavior == Behavior.Hide) {
			gameObject.SetActive(true);
		}
		behavior = Behavior.Disable;
		isDisable = true;
		SetCollider(false);
		Release();
	}

	// A disabled button's collider is off: callers read GetComponent<Collider>().enabled as the button's state.
	private void SetCollider(bool enabled)
	{
		Collider c = GetComponent<Collider>();
		if (c != null) {
			c.enabled = enabled;
		}
	}

	public void Hide()
	{
		behavior = Behavior.Hide;
		Release();
		gameObject.SetActive(false);
	}

	/// <summary>A tap: one step of a repeat button.</summary>
	public void OnClick()
	{
		if (behavior != Behavior.Enable) {
			return;
		}
		if (onRepeat != null) {
			onRepeat();
		}
	}

	public void OnPress(bool pressed)
	{
		if (behavior != Behavior.Enable) {
			return;
		}
		if (pressed) {
			isPressed = true;
			isLongPressed = false;
			pressTime = Time.time;
			nextRepeatTime = Time.time + LONG_PRESS_TIME;
		} else {
			Release();
		}
	}

	void Update()
	{
		if (!isPressed) {
			return;
		}
		if (!isLongPressed && Time.time - pressTime >= LONG_PRESS_TIME) {
			isLongPressed = true;
			if (onLongPress != null) {
				onLongPress(true);
			}
		}
		if (onRepeat != null && Time.time >= nextRepeatTime) {
			nextRepeatTime = Time.time + REPEAT_INTERVAL;
			onRepeat();
		}
	}

	void OnDisable()
	{
		Release();
	}

	private void Release()
	{
		bool wasLong = isLongPressed;
		isPressed = false;
		isLongPressed = false;
		if (wasLong && onLongPress != null) {
			onLongPress(false);
		}
	}
}
