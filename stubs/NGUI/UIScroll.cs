// Stand-in for the NGUI UI kit: scrolling and layout (UIScrollView, UIProgressBar, UIScrollBar, UIGrid, UICenterOnChild).
// A scroll view moves its own transform and shifts its panel's clip offset the other way, as NGUI's does; a grid lays
// its active children out in cells; nothing is drawn or dragged.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	float mValue;

	public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class UIScrollBar : UIProgressBar
{
}

public class UIScrollView : MonoBehaviour
{
	public UIProgressBar verticalScrollBar;

	UIPanel mPanel;
	Vector3 mMoved;	// total MoveRelative since the last ResetPosition

	/// The panel on the same object (NGUI requires one; it is added if missing).
	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				UIPanel[] panels = GetComponents<UIPanel>();
				mPanel = panels.Length > 0 ? panels[0] : gameObject.AddComponent<UIPanel>();
			}
			return mPanel;
		}
	}

	/// True when the active widgets below the view are taller than the panel's clip region.
	public bool shouldMoveVertically
	{
		get
		{
			float clipHeight = panel.baseClipRegion.w;
			if (clipHeight <= 0f) return false;
			bool any = false;
			float top = 0f, bottom = 0f;
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
			{
				Vector3 p = transform.InverseTransformPoint(w.transform.position);
				float t = p.y + w.height * 0.5f, b = p.y - w.height * 0.5f;
				if (!any || t > top) top = t;
				if (!any || b < bottom) bottom = b;
				any = true;
			}
			return any && Mathf.RoundToInt(top - bottom - clipHeight) > 0;
		}
	}

	/// Scrolls the content by relative (in the view's parent space); the clip region stays where it was on screen.
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		Vector2 co = panel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		panel.clipOffset = co;
		mMoved += relative;
	}

	/// Scrolls back to the start: undoes every MoveRelative since the last reset and puts the scroll bar at 0.
	public void ResetPosition()
	{
		if (mMoved != Vector3.zero) MoveRelative(-mMoved);
		mMoved = Vector3.zero;
		if (verticalScrollBar != null) verticalScrollBar.value = 0f;
	}

	/// Keeps the scroll bars in step with the content; nothing is drawn, so there is nothing to update.
	public void UpdatePosition() {}
}

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine = 0;	// 0: one line
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	bool mReposition;

	/// Lays the children out again in the next Update.
	public bool repositionNow { set { if (value) mReposition = true; } }

	void Start() { Reposition(); }

	void Update()
	{
		if (mReposition) Reposition();
	}

	/// Places the active children in cells from the top left, in child order (or by name when sorted alphabetically).
	public void Reposition()
	{
		mReposition = false;
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform)
			if (t.gameObject.activeSelf) list.Add(t);
		if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		for (int i = 0; i < list.Count; i++)
		{
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			int cell = maxPerLine > 0 ? i % maxPerLine : i;
			Vector3 pos = list[i].localPosition;
			if (arrangement == Arrangement.Horizontal) { pos.x = cellWidth * cell; pos.y = -cellHeight * line; }
			else { pos.x = cellWidth * line; pos.y = -cellHeight * cell; }
			list[i].localPosition = pos;
		}
	}
}

public class UICenterOnChild : MonoBehaviour
{
	/// Scrolls the scroll view above this object at once so that target sits at the centre of its clip region.
	public void CenterOn(Transform target)
	{
		UIScrollView[] views = GetComponentsInParent<UIScrollView>();
		if (views.Length == 0 || target == null) return;
		UIScrollView view = views[0];
		UIPanel panel = view.panel;
		Vector3 local = view.transform.InverseTransformPoint(target.position);
		Vector3 center = new Vector3(panel.clipOffset.x + panel.baseClipRegion.x, panel.clipOffset.y + panel.baseClipRegion.y, local.z);
		view.MoveRelative(center - local);
	}
}
