/*
 * Runs a miscellaneous menu screen that switches between a category list and sub-panels, and opens
 * web pages in a window. selectShowObject records the visible panel: back returns from a sub-panel
 * to the category list, or from the category list to the previous scene. The sound and
 * notification toggles write the new flag to the saved backup data and apply it at once. At start
 * the toggle buttons are set so that the disabled button of each pair marks the current choice.
 * The story and blocked-user lists are each built from 10 cloned entries stacked 160 units apart.
 */
using System.Collections.Generic;
using UnityEngine;

using Behavior = CommonButton.Behavior;

public class OtherMain : MonoBehaviour {
	/// <summary>
	/// Wraps one cloned story row together with the label child found by name.
	/// </summary>
	public class StoryCategory {
		public GameObject obj;
		public UILabel nameLabel;

		public StoryCategory(GameObject obj) {
			this.obj = obj;
			this.nameLabel = this.obj.transform.Find("Label").GetComponent<UILabel> ();
		}
	}
	/// <summary>
	/// Wraps one cloned blocked-user row with its medal anchor and labels, found by child name.
	/// </summary>
	public class BlockUserCategory {
		public GameObject obj;
		public GameObject medalPosition;
		public UILabel nameLabel;
		public UILabel loginTimeLabel;

		public BlockUserCategory(GameObject obj) {
			this.obj = obj;
			this.medalPosition = this.obj.transform.Find("MedalPosition").gameObject;
			this.nameLabel = this.obj.transform.Find("NameLabel").GetComponent<UILabel>();
			this.loginTimeLabel = this.obj.transform.Find("LoginTimeLabel").GetComponent<UILabel>();
		}
	}

	public UILabel CaptionLabel;
	public GameObject categoryObject;
	public GameObject storyObject;
	public GameObject hintObject;
	public GameObject settingObject;
	public GameObject teamOfUseObject;
	public GameObject inquiryObject;
	public GameObject blockUserObject;

	public GameObject baseStoryCategory;
	public GameObject baseBlockUserCategory;

	public UIScrollView categoryScrollView;
	public UIScrollView storyScrollView;
	public UIScrollView blockUserScrollView;

	public CommonButton seYesButton;
	public CommonButton seNoButton;
	public CommonButton bgmYesButton;
	public CommonButton bgmNoButton;
	/// <summary>
	/// The panel currently shown, starting as the category list. ChanegCategory hides it before
	/// showing the next one.
	/// </summary>
	private GameObject selectShowObject;

	private List<StoryCategory> storyList;
	private List<BlockUserCategory> blockUserList;

	/// <summary>
	/// Vertical gap between stacked rows in both lists.
	/// </summary>
	private static int ITEM_SPACE = 160;

    private WebViewWindow webViewWindow;
    [SerializeField] private GameObject prefabWebViewWindow;

    public GameObject infomationObject;

    public CommonButton notificationYesButton;
    public CommonButton notificationNoButton;

	#region UNITY

    private WebViewObject webViewObject;
    private AppData appData;

	void Start () {
		this.appData = AppData.GetInstance ();

		// The disabled button shows the active setting. If BGM is not muted, "yes" is disabled and
		// "no" can be pressed.
		this.bgmYesButton.isDisable = !this.appData.backupData.muteBgm;
		this.bgmNoButton.isDisable = this.appData.backupData.muteBgm;

		this.seYesButton.isDisable = !this.appData.backupData.muteSe;
		this.seNoButton.isDisable = this.appData.backupData.muteSe;

        // Note that notification uses the opposite sense from mute: "yes" is disabled when
        // notifications are on.
        this.notificationYesButton.isDisable = this.appData.backupData.isNotification;
        this.notificationNoButton.isDisable = !this.appData.backupData.isNotification;

        webViewWindow = this.prefabWebViewWindow.Clone<WebViewWindow>(this.gameObject);
		selectShowObject = categoryObject;
		CreateStory ();
		CreateBlockMedal ();
        // On Apple platforms, the information, inquiry and hint entries are hidden from the
        // category list.
        if (AppMain.isApple())
        {
            CommonButton infomationButton = this.gameObject.transform.Find("CategoryList/Category/ScrollView/Infomation").gameObject.GetComponent<CommonButton>();
            infomationButton.gameObject.SetActive(false);
            CommonButton inquiryButton = this.gameObject.transform.Find("CategoryList/Category/ScrollView/Inquiry").gameObject.GetComponent<CommonButton>();
            inquiryButton.gameObject.SetActive(false);
            CommonButton hintButton = this.gameObject.transform.Find("CategoryList/Category/ScrollView/Hint").gameObject.GetComponent<CommonButton>();
            hintButton.gameObject.SetActive(false);

        }

        // Fits a 650 by 1000 design area scaled by screen height, centred and raised by 50 pixels.
        // For example, on a 1080 by 1920 screen the ratio is 1.5, posX = 52 and posY = 210, giving
        // margins 52, 160, 52 and 260.
        float ratio = Screen.height / 1280f;
        int posX = (int)((Screen.width - 650f * ratio) / 2f);
        int posY = (int)((Screen.height - 1000f * ratio) / 2f);
        int size = 50;

        webViewObject = this.gameObject.AddComponent<WebViewObject>();
        // The callback ignores every message from the page.
        webViewObject.Init(
            cb: (msg) =>
            {
                return;
            });
        webViewObject.SetMargins(posX, posY - size, posX, posY + size);
    }
	#endregion
	public void OnClickStory() {
        this.ChanegCategory (storyObject);
        this.CaptionLabel.text = "ストーリー";
    }
    public void OnClickHint()
    {
        // Web pages open in the shared window. Their URLs are built from the API server address in
        // system data.
        this.webViewWindow.Show(null, this.infomationObject.transform.localPosition, "冒険のヒント", appData.systemData.apiServer + "/htmlview/category");
    }
	public void OnClickSetting() {
		this.ChanegCategory (settingObject);
		this.CaptionLabel.text = "設定";
	}

	public void OnClickTeamOfUse() {
        this.webViewWindow.Show(null, this.infomationObject.transform.localPosition, "利用規約", appData.systemData.apiServer + "/htmlview/list/agreement");
    }
	public void OnClickInquiry() {
        // The inquiry and information pages append the user's identity key to the path.
        this.webViewWindow.Show(null, this.infomationObject.transform.localPosition, "お問い合わせ", appData.systemData.apiServer + "/inquiries/" + this.appData.userData.identityKey);
    }
	public void OnClickBlockUser() {
		this.ChanegCategory (blockUserObject);
		this.CaptionLabel.text = "ブロックユーザー";
	}

	public void OnClickBack() {
		// From the category list, back leaves the scene. From any sub-panel, it returns to the
		// list and hides the web view.
		if(this.selectShowObject == this.categoryObject) {
            AppMain.GetInstance().ChangePrevScene((int)AppMain.SceneOption.PrevScene);

            return;
		}
			
		this.ChanegCategory (this.categoryObject);
		this.CaptionLabel.text = "その他";
        this.HideWebView();
	}

	private void ChanegCategory(GameObject categoryObj){
        this.selectShowObject.SetActive(false);
        this.selectShowObject = categoryObj;
		this.selectShowObject.SetActive (true);
	}
    /// <summary>
    /// The row is removed from the list before the rows are restacked, so the gap closes at once
    /// even though Destroy takes effect later. If the remaining rows no longer need vertical
    /// scrolling, the view snaps back to its start.
    /// </summary>
    public void OnClickReleaseUser(GameObject obj)
    {
        OtherMain.BlockUserCategory data = blockUserList.Find((medal) => medal.obj == obj);
        if (data != null)
        {
            blockUserList.Remove(data); // リストから、ブロックユーザーを削除    
            Destroy(obj); //ブロックユーザーを削除
            this.BlockUserResetPosition();  // 掲示物の再配置
            blockUserScrollView.UpdatePosition();    // スクロールビューの位置修正
            if (!blockUserScrollView.shouldMoveVertically)
            {
                blockUserScrollView.ResetPosition();
            }
        }
    }
    private void CreateStory() {
		this.storyList = new List<StoryCategory>();
		
		// Chapters are labelled from 1, so i = 0 becomes chapter 1 and i = 9 chapter 10.
		for(var i = 0; i < 10; i++) {
			var storyObj = this.baseStoryCategory.Clone (storyScrollView.gameObject);
			StoryCategory category = new StoryCategory (storyObj);
			category.nameLabel.text = string.Format("第{0}章", i + 1);
			this.storyList.Add (category);
		}
		// Stacks the rows, then puts the scroll bar and view back at the top.
		StoryResetPosition ();
		this.storyScrollView.verticalScrollBar.value = 0f;
		this.storyScrollView.ResetPosition();
	}

	private void CreateBlockMedal() {
		this.blockUserList = new List<BlockUserCategory>();
		
		for(var i = 0; i < 10; i++) {
			var storyObj = this.baseBlockUserCategory.Clone (blockUserScrollView.gameObject);
			BlockUserCategory category = new BlockUserCategory (storyObj);

			// Each row gets the same fixed level and name text, and its login hours come from the
			// loop index.
			category.nameLabel.text = string.Format ("Lv.{0} {1}", 99, "Name");
			category.loginTimeLabel.text = string.Format ("最終ログイン{0}時間前", i);

			this.blockUserList.Add (category);
		}
		BlockUserResetPosition ();
		this.blockUserScrollView.verticalScrollBar.value = 0f;
		this.blockUserScrollView.ResetPosition();
	}

	/// <summary>
	/// Places rows from y = 0 downward in steps of ITEM_SPACE. Ten rows end at y = -1440.
	/// </summary>
	private void StoryResetPosition() {
		Vector3 pos = Vector3.zero;
		foreach (StoryCategory category in this.storyList) {
			category.obj.transform.localPosition = pos;
			pos.y -= OtherMain.ITEM_SPACE;
		}
	}

	private void BlockUserResetPosition() {
		Vector3 pos = Vector3.zero;
		foreach (BlockUserCategory category in this.blockUserList) {
			category.obj.transform.localPosition = pos;
			pos.y -= OtherMain.ITEM_SPACE;
		}
	}
	/// <summary>
	/// Each toggle disables the pressed button, enables its partner, saves the mute flag and
	/// applies it to the sound manager straight away.
	/// </summary>
	public void OnClickBgmYes() {
		this.bgmYesButton.Disable ();
		this.bgmNoButton.Enable ();
		appData.backupData.muteBgm = false;
		SoundManager.GetInstance ().SetMuteBGM (false);
	}

	public void OnClickBgmNo() {
		this.bgmYesButton.Enable ();
		this.bgmNoButton.Disable ();
		appData.backupData.muteBgm = true;
		SoundManager.GetInstance ().SetMuteBGM (true);
	}

	public void OnClickSeYes() {
		this.seYesButton.Disable ();
		this.seNoButton.Enable ();
		appData.backupData.muteSe = false;
		SoundManager.GetInstance ().SetMuteSE (false);
	}

	public void OnClickSeNo() {
		this.seYesButton.Enable ();
		this.seNoButton.Disable ();
		appData.backupData.muteSe = true;
		SoundManager.GetInstance ().SetMuteSE (true);
	}

    /// <summary>
    /// Registers OnClickBack as the escape handler only while this screen is enabled.
    /// </summary>
    private void OnEnable()
    {
        AppMain.GetInstance().AddEscape(this.OnClickBack);
    }
    private void OnDisable()
    {
        AppMain.GetInstance().RemoveEscape(this.OnClickBack);
    }

    /// <summary>
    /// Loads the URL into the margin-bound web view created in Start, then makes it visible.
    /// </summary>
    public void ShowWebView(string url) {
        webViewObject.LoadURL(url);
        webViewObject.SetVisibility(true);
    }

    public void HideWebView() {
        webViewObject.SetVisibility(false);
    }

    public void OnClickInformation() {
        this.webViewWindow.Show(null, this.infomationObject.transform.localPosition, "おしらせ", appData.systemData.apiServer + "/informations/" + this.appData.userData.identityKey);
    }

    /// <summary>
    /// Saves the flag and passes it to the push-notification component on the app's main object.
    /// </summary>
    public void OnClickNotificationYes() {
        this.notificationYesButton.Disable();
        this.notificationNoButton.Enable();
        this.appData.backupData.isNotification = true;
        AppMain.GetInstance().GetComponent<FelloPush>().SetNotificationsEnabled(true);
    }

    public void OnClickNotificationNo() {
        this.notificationYesButton.Enable();
        this.notificationNoButton.Disable();
        this.appData.backupData.isNotification = false;
        AppMain.GetInstance().GetComponent<FelloPush>().SetNotificationsEnabled(false);
    }
}
