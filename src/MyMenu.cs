using UnityEngine;

/// <summary>The menu bar shared by the main screens; each screen shows or hides it.</summary>
public class MyMenu : MonoBehaviour
{
	private static MyMenu instance = null;

	public bool isShown = false;

	private PresentWindow presentWindow = null;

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

	/// <summary>The bar's item button: the item list, with the items fetched first.</summary>
	public void OnClickItem()
	{
		WebAPI.UserItem.Get items = new WebAPI.UserItem.Get();
		items.onFinished = (WebAPI.Base api) => {
			AppMain.GetInstance().ChangeScene(AppMain.Scene.ItemListMain, AppMain.SceneOption.KeepAlive, true, null);
		};
		WebAPIProcess.GetInstance().Begin(items);
	}

	public void OnClickFriend()
	{
		AppMain.GetInstance().ChangeScene(AppMain.Scene.FriendList, AppMain.SceneOption.KeepAlive, true, null);
	}

	public void OnClickRaid()
	{
		AppMain.GetInstance().ChangeScene(AppMain.Scene.RaidStartMain, AppMain.SceneOption.KeepAlive, true, null);
	}

	/// <summary>The bar's present button: the present box over the current screen, its presents fetched first.</summary>
	public void OnClickPresent()
	{
		WebAPI.Users.PresentBoxes.Get presents = new WebAPI.Users.PresentBoxes.Get();
		presents.onFinished = (WebAPI.Base api) => {
			if (presentWindow == null) {
				presentWindow = AppMain.GetInstance().ResourceLoad("Prefabs/PresentWindow").Clone<PresentWindow>(gameObject);
			}
			presentWindow.Show(null, Vector3.zero);
		};
		// the busy view only for a reply slower than a window's opening
		WebAPIProcess.GetInstance().Begin(presents, TransitionData.DEFAULT_SCENE_IN.duration);
	}
}
