// Stand-in for the Unity engine (UnityEngine): Input — touches, the emulated mouse and keys, fed one event a frame
// from the StandIn input queue (QueueTouch, QueueDrag, QueueKey).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319, Mouse0 = 323, Mouse1 = 324 }

	public struct Touch
	{
		public TouchPhase phase { get; set; }
	}

	public sealed class Input
	{
		static bool touching;
		static int fingers;
		static Touch current;
		static Vector3 mousePos;
		static bool down, held, up;
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		// start of a frame: no touch and no key unless this frame's event says so
		internal static void BeginFrame()
		{
			touching = false;
			down = held = up = false;
			keysDown.Clear();
		}

		internal static void SetTouch(Vector3 pos, TouchPhase phase, int fingerCount = 1)
		{
			fingers = fingerCount;
			mousePos = pos;
			touching = true;
			current = new Touch { phase = phase };
			down = phase == TouchPhase.Began;
			up = phase == TouchPhase.Ended || phase == TouchPhase.Canceled;
			held = !up;
		}

		public static Vector3 mousePosition { get { return mousePos; } }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static int touchCount { get { return touching ? fingers : 0; } }
		public static Touch GetTouch(int index)
		{
			if (!touching || index < 0 || index >= fingers) throw new System.ArgumentException("Index out of bounds.");
			return current;
		}
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
	}
}
