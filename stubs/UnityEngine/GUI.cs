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
		public string tooltip = "";
		public Texture image;
		public GUIContent() { }
		public GUIContent(string text) { this.text = text ?? ""; }
		public GUIContent(string text, string tooltip) { this.text = text ?? ""; this.tooltip = tooltip ?? ""; }
		public GUIContent(Texture image) { this.image = image; }
		public static GUIContent none { get { return new GUIContent(""); } }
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
		public bool richText = true;
		public GUIStyleState normal = new GUIStyleState();
		public string name = "";
		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			alignment = other.alignment;
			wordWrap = other.wordWrap;
			fontSize = other.fontSize;
			richText = other.richText;
			normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
			name = other.name;
		}
		public static GUIStyle none { get { return new GUIStyle(); } }
		// a fixed-size font: 8 x 16 pixels a character (fontSize, if set, is the line height)
		public Vector2 CalcSize(GUIContent content)
		{
			float h = fontSize > 0 ? fontSize : 16f;
			string[] lines = (content.text ?? "").Split('\n');
			int w = 0;
			foreach (string l in lines) w = Math.Max(w, l.Length);
			return new Vector2(w * h * 0.5f, lines.Length * h);
		}
		public float CalcHeight(GUIContent content, float width) { return CalcSize(content).y; }
	}

	public sealed class GUISkin : Object
	{
		public GUIStyle box = new GUIStyle { name = "box" };
		public GUIStyle button = new GUIStyle { name = "button" };
		public GUIStyle label = new GUIStyle { name = "label" };
		public GUIStyle window = new GUIStyle { name = "window" };
		public GUIStyle textField = new GUIStyle { name = "textfield" };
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
		public static GUISkin skin { get { return skinValue ?? (skinValue = new GUISkin()); } set { skinValue = value; } }
		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static Color contentColor = Color.white;
		public static int depth;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static bool enabled = true;
		public static bool changed;

		internal static void Drawn(string text) { if (!string.IsNullOrEmpty(text)) StandIn.GuiTexts.Add(text); }
		internal static bool Clicked(string text)
		{
			Drawn(text);
			if (!enabled || StandIn.guiClick == null || StandIn.guiClick != text) return false;
			StandIn.guiClick = null;
			return true;
		}

		public static void Label(Rect position, string text) { Drawn(text); }
		public static void Label(Rect position, string text, GUIStyle style) { Drawn(text); }
		public static void Label(Rect position, GUIContent content) { Drawn(content.text); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Drawn(content.text); }
		public static void Box(Rect position, string text) { Drawn(text); }
		public static void Box(Rect position, string text, GUIStyle style) { Drawn(text); }
		public static void Box(Rect position, GUIContent content) { Drawn(content.text); }
		public static bool Button(Rect position, string text) { return Clicked(text); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Clicked(text); }
		public static bool Button(Rect position, GUIContent content) { return Clicked(content.text); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Clicked(content.text); }
		public static bool Toggle(Rect position, bool value, string text) { return Clicked(text) ? !value : value; }
		public static string TextField(Rect position, string text) { return text; }
		public static string TextField(Rect position, string text, int maxLength) { return text; }
		public static string TextArea(Rect position, string text) { return text; }
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
		public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) { return value; }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { Drawn(text); func(id); return clientRect; }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) { Drawn(text); func(id); return clientRect; }
		public static void DragWindow() { }
		public static void DragWindow(Rect position) { }
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void FocusControl(string name) { }
		public static void SetNextControlName(string name) { }
	}

	public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }

	public class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption("width", width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption("height", height); }
		public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption("minWidth", minWidth); }
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption("minHeight", minHeight); }
		public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption("maxWidth", maxWidth); }
		public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption("maxHeight", maxHeight); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption("expandWidth", expand ? 1 : 0); }
		public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption("expandHeight", expand ? 1 : 0); }

		public static void Label(string text, params GUILayoutOption[] options) { GUI.Drawn(text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Drawn(text); }
		public static void Label(GUIContent content, params GUILayoutOption[] options) { GUI.Drawn(content.text); }
		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Drawn(content.text); }
		public static void Box(string text, params GUILayoutOption[] options) { GUI.Drawn(text); }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Drawn(text); }
		public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Drawn(content.text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Clicked(text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Clicked(text); }
		public static bool Button(GUIContent content, params GUILayoutOption[] options) { return GUI.Clicked(content.text); }
		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Clicked(content.text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Clicked(text) ? !value : value; }
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Clicked(text) ? !value : value; }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return text; }
		public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static float VerticalScrollbar(float value, float size, float topValue, float bottomValue, params GUILayoutOption[] options) { return value; }
		public static float HorizontalScrollbar(float value, float size, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect screenRect) { }
		public static void BeginArea(Rect screenRect, string text) { GUI.Drawn(text); }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) { GUI.Drawn(text); func(id); return screenRect; }
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Drawn(text); func(id); return screenRect; }
	}
}
