/*
 * Builds a scrollable jewel shop from appData.masterPurchases. Start clones a web view and creates
 * one row per purchase entry from the baseItem template, stacked vertically. Show opens the shop
 * only after age verification is recorded in backupData; otherwise it shows the verification
 * dialog, whose Yes handler records verification and calls Show again. Tapping a row finds it by
 * its GameObject and adds quantity plus bonus to paidPoint locally.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopWindow : MonoBehaviour
{
	/// <summary>
	/// Vertical spacing between rows: row i sits at y = -166 × i, so the third row is at -332.
	/// </summary>
	private const int	ITEM_SPACE = 166;
	public CommonWindow	mainWindow;
	public UIScrollView	scrollView;
	public UILabel		jewelLabel;
	public WebViewWindow	prefabWebViewWindow;
	private WebViewWindow	webViewWindow;
	public CommonWindow	ageVerificationWindow;
	public GameObject	baseItem;
	private List<ItemData>	itemList;
	private AppData			appData;

	/// <summary>
	/// The template must have the children Name, Number, Button/Cost, Bonus and Icon, which the
	/// constructor looks up.
	/// </summary>
	public class ItemData
	{
		public GameObject	obj;
		public UILabel		nameLabel;
		public UILabel		numberLabel;
		public UILabel		costLabel;
		public UILabel		bonusLabel;
		public UISprite		iconSprite;
		public int			baseNumber;
		public int			bonusNumber;
		public int			costNumber;

		public ItemData(GameObject obj)
		{
			this.obj = obj;
			this.nameLabel = obj.transform.Find("Name").GetComponent<UILabel>();
			this.numberLabel = obj.transform.Find("Number").GetComponent<UILabel>();
			this.costLabel = obj.transform.Find("Button/Cost").GetComponent<UILabel>();
			this.bonusLabel = obj.transform.Find("Bonus").GetComponent<UILabel>();
			this.iconSprite = obj.transform.Find("Icon").GetComponent<UISprite>();
		}

		public int GetAddNumber()
		{
			return baseNumber + bonusNumber;
		}
	}

	void Start()
	{
		appData = AppData.GetInstance();
		webViewWindow = prefabWebViewWindow.gameObject.Clone<WebViewWindow>(this.transform);
		CreateList();
	}

	private void CreateList()
	{
		itemList = new List<ItemData>();
		foreach (var masterpurchase in appData.masterPurchases) {
				CreateJewel(masterpurchase.price, masterpurchase.quantity, masterpurchase.bonus);
		}
		ResetPosition();
	}

	private void CreateJewel(int costNumber, int baseNumber, int bonusNumber)
	{
		GameObject addItem = baseItem.Clone(scrollView.gameObject);
		ItemData data = new ItemData(addItem);
		data.costNumber = costNumber;
		data.baseNumber = baseNumber;
		data.bonusNumber = bonusNumber;
		data.nameLabel.text = "宝玉";
		// Shows the total; for example, quantity 100 with bonus 10 displays ×110 here and 100+10
		// on the bonus label.
		data.numberLabel.text = string.Format("×{0}",(baseNumber + bonusNumber));
		data.costLabel.text = string.Format("￥{0}",costNumber);
		data.bonusLabel.text = string.Format("{0}+{1}",baseNumber,bonusNumber);
		data.iconSprite.spriteName = "item_treasure";
		itemList.Add(data);
	}

	private void ResetPosition()
	{
		Vector3 vec = Vector3.zero;
		foreach (ItemData item in itemList) {
			item.obj.transform.localPosition = vec;
			vec.y -= ITEM_SPACE;
		}
		scrollView.ResetPosition();
	}

	public void Show(CommonWindow parentWindow)
	{
		if(appData.backupData.ageVerification == true){
			AppMain.GetInstance().AddEscape(OnClickOk);
			mainWindow.Show(parentWindow);
			// Puts the scroll panel's sorting order and depth 10 above the window so the rows draw
			// over it.
			scrollView.panel.sortingOrder = mainWindow.panel.sortingOrder + 10;
			scrollView.panel.depth = scrollView.panel.sortingOrder;
			//scrollViewがウィンドウ立ちげるたびにスクロールが一番上になるのでリセット入れる必要あり
			ResetPosition();
			//所持ジュエル数更新
			jewelLabel.text = this.appData.userData.paidPoint.ToString();
		} else {
			//未認証なら
			AppMain.GetInstance().AddEscape(OnClickNo);
			ageVerificationWindow.Show(parentWindow);
		}
	}

	public void OnClickYes()
	{
		//バックアップに認証をいれてShow
		ageVerificationWindow.Hide();
		appData.backupData.ageVerification = true;
		// Calls Show again, which now takes the verified branch with the age window as parent.
		Show(ageVerificationWindow);
	}

	public void OnClickNo()
	{
		//topに戻る
		ageVerificationWindow.Hide();
		AppMain.GetInstance().RemoveEscape(OnClickNo);
	}

	public void OnClickOk()
	{
		AppMain.GetInstance().RemoveEscape(OnClickOk);
		mainWindow.Hide();
	}

	public void OnClickItem(GameObject obj)
	{
		// Matches the clicked row by GameObject reference.
		ItemData item = itemList.Find(p =>
		{
			return p.obj == obj;
		});
		
		//データ更新と表示
		appData.userData.paidPoint += item.GetAddNumber();
		jewelLabel.text = appData.userData.paidPoint.ToString();
	}

	public void OnClickASCT()
	{
		//tokushotorihiki
		webViewWindow.Show(mainWindow, Vector3.zero, "特定商取引に関して", appData.systemData.apiServer + "/htmlview/list/tokushoho");
	}
}
