// Stand-in for the NGUI UI kit: the drawable widgets (UIRect, UIWidget, UILabel, UISprite, UITexture) and UIPanel.
// They keep the values scripts set (text, sprite name, texture, colour, alpha, depth, size, sorting order, clipping)
// so a test can read what a screen shows; nothing is drawn.
using UnityEngine;

/// A rectangle with an alpha: the common base of widgets and panels (what TweenAlpha fades).
public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	Color mColor = Color.white;
	int mDepth;
	int mWidth = 100;
	int mHeight = 100;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public int width { get { return mWidth; } set { mWidth = value; } }
	public int height { get { return mHeight; } set { mHeight = value; } }

	/// Bounds in the widget's own space, centred on it (no pivot offsets).
	public virtual Bounds CalculateBounds() { return new Bounds(Vector3.zero, new Vector3(width, height, 0f)); }

	/// Sizes the widget to its image; with no image data there is nothing to change.
	public virtual void MakePixelPerfect() {}
}

public class UILabel : UIWidget
{
	const int LineHeight = 16;	// NGUI's default font size
	string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }

	/// The printed text grows downward: one line height per line of text.
	public override Bounds CalculateBounds()
	{
		int lines = mText.Length == 0 ? 0 : mText.Split('\n').Length;
		return new Bounds(Vector3.zero, new Vector3(width, lines * LineHeight, 0f));
	}
}

public class UISprite : UIWidget
{
	string mSpriteName;
	float mFillAmount = 1f;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UITexture : UIWidget
{
	Texture mTexture;

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}

public class UIPanel : UIRect
{
	float mAlpha = 1f;
	int mDepth;
	int mSortingOrder;
	Vector2 mClipOffset;
	Vector4 mClipRegion;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public int sortingOrder { get { return mSortingOrder; } set { mSortingOrder = value; } }
	/// Offset of the clip region, moved by scroll views as they scroll.
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
	/// Clip region: x, y = centre, z = width, w = height (panel-local).
	public Vector4 baseClipRegion { get { return mClipRegion; } set { mClipRegion = value; } }
}
