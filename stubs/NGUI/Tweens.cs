// Stand-in for the NGUI UI kit: tweens (UITweener and TweenPosition, TweenScale, TweenAlpha, TweenColor).
// A tween is a component that, once enabled, waits its delay, then each frame advances its factor by
// delta time / duration (unscaled time when ignoreTimeScale) and applies from→to to its object. A Once tween that
// reaches the end sets the final value, disables itself and runs its onFinished delegates; Loop and PingPong go on.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public AnimationCurve animationCurve;	// null: linear
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted;
	float mStartTime;
	float mFactor;
	float mDirection = 1f;

	float now { get { return ignoreTimeScale ? Time.unscaledTime : Time.time; } }

	void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = now + delay;
		}
		if (now < mStartTime - 1e-4f) return;

		mFactor += duration > 0f ? mDirection * delta / duration : mDirection;
		// frame sums are not exact in float: a factor within a millionth of the end counts as the end
		if (mFactor > 1f - 1e-5f && mDirection > 0f && mFactor < 1f) mFactor = 1f;
		if (mFactor < 1e-5f && mDirection < 0f && mFactor > 0f) mFactor = 0f;

		if (style == Style.Loop)
		{
			if (mFactor > 1f || mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 2f - mFactor; mDirection = -mDirection; }
			else if (mFactor < 0f) { mFactor = -mFactor; mDirection = -mDirection; }
		}

		bool finished = style == Style.Once && ((mDirection > 0f && mFactor >= 1f) || (mDirection < 0f && mFactor <= 0f));
		if (finished)
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else Sample(mFactor, false);
	}

	/// Applies the value at factor (eased through animationCurve when one is set).
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		if (animationCurve != null) val = animationCurve.Evaluate(val);
		OnUpdate(val, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	public void PlayForward() { Play(true); }

	/// Back to the start of the current direction (waiting out the delay again), with that value applied.
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	/// Replaces the finished callbacks with this one.
	public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }

	/// Adds (or finds) the tween T on go and starts it forward from the beginning over duration seconds.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.duration = duration;
		comp.style = Style.Once;
		comp.enabled = true;
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public Vector3 value
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from + (to - from) * factor; }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = from + (to - from) * factor; }
}

/// Fades the UIRect (widget or panel) on its object.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect mRect;
	float mAlpha = 1f;	// kept here when the object has no widget or panel

	UIRect rect
	{
		get
		{
			if (mRect == null)
			{
				UIRect[] rects = GetComponents<UIRect>();
				mRect = rects.Length > 0 ? rects[0] : GetComponent<UIWidget>();
			}
			return mRect;
		}
	}

	public float value
	{
		get { return rect != null ? rect.alpha : mAlpha; }
		set { mAlpha = value; if (rect != null) rect.alpha = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from + (to - from) * factor; }

	/// Fades go from its current alpha to alpha over duration seconds.
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// Tints the UIWidget on its object.
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color value
	{
		get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.color : Color.white; }
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.color = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from + (to - from) * factor; }
}
