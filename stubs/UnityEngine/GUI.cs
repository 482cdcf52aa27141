// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent, GUISkin).
// Nothing is drawn: each Label/Box/Button text goes to StandIn.GuiTexts, and a Button returns true (a Toggle flips) in
// the frame whose queued GUI click (StandIn.QueueGuiClick) names its text.
using System;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

	public class GUIContent
	{
		public string text = "";
		public GUIContent() { }
		public GUIContent(string text) { this.text = text ?? ""; }
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public bool wordWrap;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
		public string name = "";
		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			alignment = other.alignment;
			wordWrap = other.wordWrap;
			fontSize = other.fontSize;
			normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
			name = other.name;
		}
		// a fixed-size font: 8 x 16 pixels a character (fontSize, if set, is the line height)
		public Vector2 CalcSize(GUIContent content)
		{
			float h = fontSize > 0 ? fontSize : 16f;
			string[] lines = (content.text ?? "").Split('\n');
			int w = 0;
			foreach (string l in lines) w = Math.Max(w, l.Length);
			return new Vector2(w * h * 0.5f, lines.Length * h);
		}
	}

	public sealed class GUISkin : Object
	{
		public GUIStyle box = new GUIStyle { name = "box" };
		public GUIStyle button = new GUIStyle { name = "button" };
		public GUIStyle label = new GUIStyle { name = "label" };
		public GUIStyle window = new GUIStyle { name = "window" };
		public GUIStyle horizontalScrollbar = new GUIStyle { name = "horizontalscrollbar" };
		public GUIStyle verticalScrollbar = new GUIStyle { name = "verticalscrollbar" };
	}

	public sealed class GUILayoutOption
	{
		internal string kind;
		internal float value;
		internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
	}

	public class GUI
	{
		public delegate void WindowFunction(int id);

		static GUISkin skinValue;
		public static GUISkin skin { get { return skinValue ?? (skinValue = new GUISkin()); } }
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static bool enabled = true;

		internal static void Drawn(string text) { if (!string.IsNullOrEmpty(text)) StandIn.GuiTexts.Add(text); }
		internal static bool Clicked(string text)
		{
			Drawn(text);
			if (!enabled || StandIn.guiClick == null || StandIn.guiClick != text) return false;
			StandIn.guiClick = null;
			return true;
		}

		public static void Label(Rect position, string text) { Drawn(text); }
		public static bool Button(Rect position, string text) { return Clicked(text); }
		/// <summary>
		/// Always returns the value passed in, so a slider never moves here, whereas in Unity the
		/// user can drag it anywhere between leftValue and rightValue.
		/// </summary>
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DragWindow() { }
	}

	public class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption("width", width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption("height", height); }

		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Drawn(content.text); }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Drawn(text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Clicked(text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Clicked(text) ? !value : value; }
		public static float VerticalScrollbar(float value, float size, float topValue, float bottomValue, params GUILayoutOption[] options) { return value; }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		/// <summary>
		/// Returns scrollPosition unchanged, with no scrolling by the user, whereas Unity returns
		/// the position the user scrolled to; VerticalScrollbar above likewise hands back its value
		/// untouched.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		/// <summary>
		/// Calls the window function at once and returns screenRect as given, whereas Unity's
		/// GUILayout.Window returns a rect resized to fit what the window lays out.
		/// </summary>
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Drawn(text); func(id); return screenRect; }
	}
}
