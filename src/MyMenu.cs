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

	/// <summary>
	/// The bar's profile button: the player's status screen, kept in the history as the main screens are.
	/// Its equip sets (raid sets and the quest set) are fetched first: nothing else loads the raid sets.
	/// </summary>
	public void OnClickStatus()
	{
		WebAPIProcess.GetInstance().Begin(new WebAPI.Users.Equips.Get());
		WebAPI.Users.QuestEquip.Get questEquip = new WebAPI.Users.QuestEquip.Get();
		questEquip.onFinished = (WebAPI.Base api) => {
			AppMain.GetInstance().ChangeScene(AppMain.Scene.PlayerStatus, AppMain.SceneOption.KeepAlive, true, null);
		};
		WebAPIProcess.GetInstance().Begin(questEquip);
	}
}
