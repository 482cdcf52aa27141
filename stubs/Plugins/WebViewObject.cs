// Stand-in for the unity-webview plug-in (WebViewObject): shows no page; logs the URL it is given and keeps its
// margins and visibility.
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public delegate void Callback(string msg);

	public string url;
	public bool visible;
	public int left, top, right, bottom;
	Callback callback;

	public void Init(Callback cb)
	{
		callback = cb;
	}

	public void LoadURL(string url)
	{
		this.url = url;
		StandIn.Log("webview: " + url);
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		this.left = left;
		this.top = top;
		this.right = right;
		this.bottom = bottom;
	}

	public void SetVisibility(bool v)
	{
		visible = v;
		StandIn.Log("webview: " + (v ? "shown" : "hidden"));
	}
}
