/*
 * Builds the scrolling friends screen. Awake reads the shared AppData, selects the List tab and
 * fills the list; each later tab press restyles the tab strip and rebuilds every row through
 * RefreshItems. RefreshItems destroys the previous rows, resizes and moves the clipping panel for
 * the chosen tab, then clones one row per entry in appData.userFriends through AddItem and shows
 * only the buttons that suit that tab. The Tab value doubles as an index into tabSprites, so the
 * inspector array must follow the List, Request, Append order. OnEnable and OnDisable pair up the
 * menu display and the escape handler.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FriendList : MonoBehaviour
{
    /// <summary>
    /// Wraps one cloned row and caches its labels and buttons, found by child path once in the
    /// constructor, so RefreshItems can toggle them without searching again.
    /// </summary>
    public class ScrollItem
    {
        public GameObject obj;
        public UILabel nameLabel;
        public UILabel levelLabel;

        public UserFriendData friend;

        public CommonButton releaseButton;
        public CommonButton nonApprovalButton;
        public CommonButton approvalButton;
        public CommonButton cancelButton;
        public CommonButton friendRequestButton;

        public UILabel loginTimeLabel;

        /// <summary>
        /// Every child path must exist under the row: Transform.Find returns null for a missing
        /// name, and the GetComponent call that follows then throws.
        /// </summary>
        public ScrollItem(GameObject obj)
        {
            this.obj = obj;

            releaseButton = this.obj.transform.Find("ReleaseButton").GetComponent<CommonButton>();
            nonApprovalButton = this.obj.transform.Find("NonApprovalButton").GetComponent<CommonButton>();
            approvalButton = this.obj.transform.Find("ApprovalButton").GetComponent<CommonButton>();
            cancelButton = this.obj.transform.Find("CancelButton").GetComponent<CommonButton>();
            friendRequestButton = this.obj.transform.Find("FriendRequestButton").GetComponent<CommonButton>();

            loginTimeLabel = this.obj.transform.Find("FriendLoginTimeBackground/Time").GetComponent<UILabel>();

            nameLabel = this.obj.transform.Find("Name").GetComponent<UILabel>();
            levelLabel = this.obj.transform.Find("LvNumber").GetComponent<UILabel>();
        }
    }

    /// <summary>
    /// Serializable so each tab's back sprite and label can be assigned in the inspector; Enable
    /// and Disable skip whichever of the two is unassigned.
    /// </summary>
    [Serializable]
    public class TabData
    {
        public UISprite back;
        public UILabel label;

        public void Enable()
        {
            if (back != null)
                back.spriteName = "tab_active";
            if (label != null)
                label.color = Color.black;
        }

        public void Disable()
        {
            if (back != null)
                back.spriteName = "tab";
            if (label != null)
                label.color = Color.white;
        }
    }

    private enum Tab {
        List,
        Request,
        Append,
    }

    public UIPanel scrollPanel;
    public UIScrollView scrollView;
    public GameObject scrollItemBase;
    public TabData[] tabSprites;
    public GameObject requestTitle;
    public GameObject search;
    public UIScrollBar scrollBar;
    public UILabel friendPointLabel;
    public UILabel friendNumberLabel;

    List<ScrollItem> scrollItemList = new List<ScrollItem>();

    /// <summary>
    /// Also used as the index into tabSprites, so its value and the array order must agree.
    /// </summary>
    private Tab currentTab;

    /// <summary>
    /// Gates the release buttons on the List tab; Awake sets it to true and nothing here changes
    /// it.
    /// </summary>
    private bool isSetting;

    private AppData appData;

    public void Awake()
    {
        appData = AppData.GetInstance();

        isSetting = true;
        currentTab = Tab.List;
        // Passing the current tab's own sprite makes OnPressTab match index 0, style that tab as
        // active and build the list, before the point label is set and the list is refreshed again
        // below.
        OnPressTab(tabSprites[(int)currentTab].back);
        friendPointLabel.text = string.Format("{0}", appData.userData.frinedPoint);
        RefreshItems();
    }

    /// <summary>
    /// Rebuilds the whole list for currentTab by recreating every row from appData.userFriends, so
    /// it runs on each tab change as well as in Awake.
    /// </summary>
    void RefreshItems()
    {
        // アイテムを消去
        foreach (var si in scrollItemList)
        {
            // Old rows are destroyed before the new layout so rows from a previous tab never
            // remain.
            Destroy(si.obj);
        }
        scrollItemList.Clear();

        int offsetY = 300;
        int numberOfScrollItems = 2;

        float posY = 0.0f;

        // The Append tab gets a shorter viewport, leaving room for the request title and the
        // search field that are switched on below.
        int baseClipRegionHeight = currentTab == Tab.Append ? 600 : 780;

        requestTitle.SetActive(currentTab == Tab.Append);
        scrollPanel.clipOffset = new Vector2(0, 0);
        // Worked values: on Append, height 600 puts the panel at y = 300 - 50 = 250 with clip
        // region (0, -300, 700, 600); on the other tabs, 780 gives y = 390 + 35 = 425 and region
        // (0, -390, 700, 780).
        scrollPanel.gameObject.transform.localPosition = new Vector3(0f, baseClipRegionHeight/2 + (currentTab == Tab.Append ? -50 : 35), 0);
        scrollPanel.baseClipRegion = new Vector4(0, -baseClipRegionHeight/2, 700, baseClipRegionHeight);
        search.SetActive(currentTab == Tab.Append);

        int i = 0;
        foreach (var uf in appData.userFriends)
        {
            var item = AddItem(uf.userData.name, uf.userData.level);
            item.releaseButton.gameObject.SetActive(currentTab == Tab.List && isSetting);
            item.nonApprovalButton.gameObject.SetActive(currentTab == Tab.Request);
            item.approvalButton.gameObject.SetActive(currentTab == Tab.Request);
            // On the Append tab the first numberOfScrollItems rows (two) show the request button,
            // and every later row shows the cancel button instead.
            item.friendRequestButton.gameObject.SetActive(currentTab == Tab.Append && i < numberOfScrollItems);
            item.cancelButton.gameObject.SetActive(currentTab == Tab.Append && !(i < numberOfScrollItems));

            // Rows step down by offsetY: the first sits at 50 - 150 = -100, the second at -400,
            // the third at -700.
            item.obj.transform.localPosition = new Vector3(0, 50 + posY - offsetY/2, 0);
            item.nameLabel.text = uf.userData.name;
            item.levelLabel.text = string.Format("{0}", uf.userData.level);
            item.friend = uf;

            // The span is negative for a past login. Three days five hours ago gives Days = -3 and
            // the label 3日前; five hours ago gives Days = 0 and Hours = -5, and the negated hours
            // show 5時間前.
            TimeSpan timeSpan = uf.userData.lastLoginTime - DateTime.Now;
            AppDebug.Log(string.Format("Days={0} Hours={1}", timeSpan.Days, timeSpan.Hours));
            if (timeSpan.Days < 0)
            {
                item.loginTimeLabel.text = string.Format("{0}日前", -(timeSpan.Days));
            }
            else
            {
                item.loginTimeLabel.text = string.Format("{0}時間前", -timeSpan.Hours);
            }

            posY -= offsetY;
            i++;
        }

        // The friend count is shown against a fixed limit of 50.
        friendNumberLabel.text = string.Format("{0}/{1}", appData.userFriends.Count, 50);
        scrollBar.value = 0;
        // The scroll bar and the view are reset so the rebuilt list starts at its top.
        scrollView.ResetPosition();
    }

    public void OnClickBackButton()
    {
        AppMain.GetInstance().ChangePrevScene(1);
    }

    /// <summary>
    /// Finds which tab owns the pressed sprite; a sprite that matches no tab leaves everything
    /// unchanged. The old tab drops to depth 8 and the new one rises to depth 10, so the active tab
    /// draws over its neighbours.
    /// </summary>
    public void OnPressTab(UISprite sprite)
    {
        for (int i = 0; i < tabSprites.Length; i++)
        {
            if (tabSprites[i].back == sprite)
            {
                tabSprites[(int)currentTab].back.depth = 8;
                tabSprites[(int)currentTab].Disable();
                currentTab = (Tab)i;
                tabSprites[(int)currentTab].back.depth = 10;
                tabSprites[(int)currentTab].Enable();

                RefreshItems();
                break;
            }
        }
    }

    public void OnClickSearch()
    {
    }

    public void OnClickRelease(GameObject obj)
    {
    }

    public void OnClickNoApproval(GameObject obj)
    {
    }

    public void OnClickApproval(GameObject obj)
    {
    }

    public void OnClickRequestCancell(GameObject obj)
    {
    }

    public void OnClickRequest(GameObject obj)
    {
    }

    public void OnClickPresent(GameObject obj)
    {
    }

    /// <summary>
    /// Clones the inactive template under the scroll view, activates it and records it in
    /// scrollItemList, which is what lets RefreshItems destroy it later. The name and level
    /// arguments are not used here; the caller fills the labels.
    /// </summary>
    ScrollItem AddItem(string playerName, int playerLevel)
    {
        GameObject obj = scrollItemBase.Clone(scrollView.gameObject);
        obj.SetActive(true);

        ScrollItem item = new ScrollItem(obj);
        scrollItemList.Add(item);
        
        return item;
    }

    /// <summary>
    /// This escape registration must stay paired with the removal in OnDisable so the back handler
    /// does not stay registered after the screen is disabled.
    /// </summary>
    void OnEnable()
    {
        MyMenu.GetInstance().Show();
        AppMain.GetInstance().AddEscape(OnClickBackButton);
    }

    void OnDisable()
    {
        MyMenu.GetInstance().Hide();
        AppMain.GetInstance().RemoveEscape(OnClickBackButton);
    }
}
