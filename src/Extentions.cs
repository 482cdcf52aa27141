using UnityEngine;

/// <summary>
/// Copies of a template object under a parent, the way the screens build their lists: the copy
/// keeps the template's name, active state and local position, rotation and scale.
/// </summary>
public static class GameObjectExtentions
{
	public static GameObject Clone(this GameObject go, GameObject parent)
	{
		return Clone(go, parent != null ? parent.transform : null);
	}

	public static GameObject Clone(this GameObject go, Transform parent)
	{
		GameObject obj = Object.Instantiate(go);
		obj.name = go.name;
		if (parent != null) {
			obj.transform.SetParent(parent, false);
			obj.layer = parent.gameObject.layer;
		}
		obj.transform.localPosition = go.transform.localPosition;
		obj.transform.localRotation = go.transform.localRotation;
		obj.transform.localScale = go.transform.localScale;
		return obj;
	}

	public static T Clone<T>(this GameObject go, GameObject parent) where T : Component
	{
		return Clone(go, parent).GetComponent<T>();
	}

	public static T Clone<T>(this GameObject go, Transform parent) where T : Component
	{
		return Clone(go, parent).GetComponent<T>();
	}
}

/// <summary>Copies of a widget (UILabel, UISprite, UITexture...) under a parent.</summary>
public static class ComponentExtentions
{
	public static T Clone<T>(this T component, GameObject parent) where T : Component
	{
		return component.gameObject.Clone(parent).GetComponent<T>();
	}
}

/// <summary>Sets parts of a transform's local position, scale and size.</summary>
public static class TransformExtentions
{
	public static void SetPos(this Transform t, float x, float y, float z)
	{
		t.localPosition = new Vector3(x, y, z);
	}

	public static void SetPosX(this Transform t, float x)
	{
		Vector3 p = t.localPosition;
		p.x = x;
		t.localPosition = p;
	}

	public static void SetPosY(this Transform t, float y)
	{
		Vector3 p = t.localPosition;
		p.y = y;
		t.localPosition = p;
	}

	public static void SetPosXY(this Transform t, float x, float y)
	{
		Vector3 p = t.localPosition;
		p.x = x;
		p.y = y;
		t.localPosition = p;
	}

	public static void SetScale(this Transform t, float x, float y, float z)
	{
		t.localScale = new Vector3(x, y, z);
	}

	public static void SetScaleX(this Transform t, float x)
	{
		Vector3 s = t.localScale;
		s.x = x;
		t.localScale = s;
	}

	/// <summary>Sets the widget's width and height (pixels).</summary>
	public static void SetSize(this Transform t, Vector2 size)
	{
		UIWidget widget = t.GetComponent<UIWidget>();
		widget.width = (int)size.x;
		widget.height = (int)size.y;
	}
}
