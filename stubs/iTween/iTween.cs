// Stand-in for iTween (the tweening library): each tween is an iTween component on its target that moves, scales,
// rotates or shakes it linearly over "time" seconds of game time after "delay", sets the final value and removes
// itself (or repeats, with "looptype"). Easing is recorded but every tween runs linearly.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum LoopType { none, loop, pingPong }
	public enum EaseType { linear, easeInCirc }

	enum Kind { Move, Scale, Rotate, Shake }

	Kind kind;
	float time = 1f, delay, delayLeft, elapsed;
	bool isLocal, started, paused, stopped, reverse;
	public LoopType loopType;
	Vector3 from, to;
	bool[] axes = new bool[3];
	int shakeFrame;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, args); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, Kind.Rotate, args); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, Kind.Shake, args); }

	// one step toward "position" (a Vector3), a deltaTime/time share of the way, called every frame by the script
	public static void MoveUpdate(GameObject target, Hashtable args)
	{
		Transform t = target.transform;
		bool local = Bool(args, "islocal");
		Vector3 current = local ? t.localPosition : t.position;
		Vector3 goal = args.ContainsKey("position") ? (Vector3)args["position"] : current;
		float duration = Float(args, "time", 1f);
		Vector3 next = Vector3.Lerp(current, goal, duration > 0f ? Mathf.Clamp01(Time.deltaTime / duration) : 1f);
		if (local) t.localPosition = next; else t.position = next;
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>()) tween.Kill();
	}

	public static void Pause(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>()) tween.paused = true;
	}

	public static void Resume(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>()) tween.paused = false;
	}

	static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		// a new tween of the same kind replaces the running one
		foreach (iTween old in target.GetComponents<iTween>())
			if (old.kind == kind && !old.stopped) old.Kill();
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.time = Float(args, "time", 1f);
		tween.delay = tween.delayLeft = Float(args, "delay", 0f);
		tween.isLocal = kind == Kind.Scale || Bool(args, "islocal");
		if (args.ContainsKey("looptype")) tween.loopType = (LoopType)args["looptype"];
		string[] names = { "x", "y", "z" };
		for (int i = 0; i < 3; i++)
		{
			tween.axes[i] = args.ContainsKey(names[i]);
			if (tween.axes[i]) tween.to[i] = Float(args, names[i], 0f);
		}
		if (kind == Kind.Move && args.ContainsKey("position"))
		{
			tween.to = (Vector3)args["position"];
			tween.axes[0] = tween.axes[1] = tween.axes[2] = true;
		}
	}

	static float Float(Hashtable args, string key, float value)
	{
		return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : value;
	}

	static bool Bool(Hashtable args, string key)
	{
		return args.ContainsKey(key) && Convert.ToBoolean(args[key]);
	}

	void Kill()
	{
		if (kind == Kind.Shake && started) Set(from);
		stopped = true;
		Destroy(this);
	}

	Vector3 Get()
	{
		Transform t = transform;
		switch (kind)
		{
		case Kind.Scale: return t.localScale;
		case Kind.Rotate: return isLocal ? t.localEulerAngles : t.eulerAngles;
		default: return isLocal ? t.localPosition : t.position;
		}
	}

	void Set(Vector3 value)
	{
		Transform t = transform;
		switch (kind)
		{
		case Kind.Scale: t.localScale = value; break;
		case Kind.Rotate: if (isLocal) t.localEulerAngles = value; else t.eulerAngles = value; break;
		default: if (isLocal) t.localPosition = value; else t.position = value; break;
		}
	}

	void Update()
	{
		if (stopped || paused) return;
		if (delayLeft > 0f)
		{
			delayLeft -= Time.deltaTime;
			if (delayLeft > 0f) return;
		}
		if (!started)
		{
			started = true;
			from = Get();
			// the axes the tween does not name keep their value (a shake names its amount per axis)
			if (kind != Kind.Shake)
				for (int i = 0; i < 3; i++) if (!axes[i]) to[i] = from[i];
		}
		elapsed += Time.deltaTime;
		float share = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		if (kind == Kind.Shake)
		{
			// alternating offsets that shrink to nothing, then back at the start point
			shakeFrame++;
			float sign = (shakeFrame & 1) == 0 ? 1f : -1f;
			Set(share < 1f ? from + to * (sign * (1f - share)) : from);
		}
		else
		{
			Set(Vector3.Lerp(from, to, reverse ? 1f - share : share));
		}
		if (share < 1f) return;
		switch (loopType)
		{
		case LoopType.none:
			stopped = true;
			Destroy(this);
			break;
		case LoopType.loop:
			elapsed = 0f;
			delayLeft = delay;
			break;
		case LoopType.pingPong:
			elapsed = 0f;
			delayLeft = delay;
			reverse = !reverse;
			break;
		}
	}
}
