using UnityEngine;

/// <summary>The menu bar shared by the main screens; each screen shows or hides it.</summary>
public class MyMenu : MonoBehaviour
{
	private static MyMenu instance = null;

	public bool isShown = false;

	public static MyMenu GetInstance()
	{
		if (instance == null) {
			GameObject obj = new GameObject("MyMenu");
			AppMain app = AppMain.GetInstance();
			obj.transform.SetParent(app.transform, false);
			instance = obj.AddComponent<MyMenu>();
		}
		return instance;
	}

	void OnDestroy()
	{
		if (instance == this) {
			instance = null;
		}
	}

	public void Show()
	{
		isShown = true;
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		isShown = false;
		gameObject.SetActive(false);
	}
}
