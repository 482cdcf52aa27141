/*
 * Shows the player's inventory as a tabbed grid and lets them inspect, sell or use an item. Start
 * builds one cloned cell for each owned item with a positive amount, and each cell computes a bit
 * mask from its item type. ResetPosition shows and lays out only the cells whose mask shares a bit
 * with the selected tab's filter. Selecting a cell fills the detail window and sets a sell count
 * between one and the owned amount. The sell and use confirmations call the server, and when the
 * request finishes ConsumptionItem subtracts the amount, removes the cell at zero and lays out the
 * grid again. Each window that opens adds an escape handler, and its close path removes it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemListMain : MonoBehaviour
{
    /// <summary>
    /// Pairs an owned item with its grid cell and hands the cell's image-load coroutine to
    /// AppMain's StartCoroutine.
    /// </summary>
    public class ItemData
    {
        public GameObject obj;
        public UserItemData userItem;
        public UILabel countLabel;
        public UITexture imageTexture;
        public long filterMask;
        public ItemData(UserItemData userItem, GameObject obj)
        {
            this.userItem = userItem;
            this.obj = obj;
            // One bit per item type: type value 0 gives mask 1 and value 1 gives mask 2, so a
            // filter matches a cell when the AND of the two is non-zero.
            filterMask = 1 << (int)userItem.masterItem.type;
            countLabel = obj.transform.Find("Count").GetComponent<UILabel>();
            imageTexture = obj.transform.Find("Image").GetComponent<UITexture>();
            AppMain.GetInstance().StartCoroutine(ItemDataCoroutine(userItem));
        }
        /// <summary>
        /// The image is set whenever the asset load calls back; until then the cell has no texture.
        /// </summary>
        public IEnumerator ItemDataCoroutine(UserItemData userItem)
        {
            yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(userItem.masterItem.itemFileName + ".png", typeof(Texture2D), true, (asset_name, asset) =>
            {
                imageTexture.mainTexture = asset as Texture2D;
            });
        }
    }

    List<ItemData> list;

    /// <summary>
    /// Tab filters compared against ItemData.filterMask; the material mask is the starting filter.
    /// </summary>
    public static long FILTER_MASK_MATERIAL = 1L;
    public static long FILTER_MASK_RECOVERY = 2L; 

    public UIScrollView scrollView;
    public GameObject baseItem;

    private ItemData selectItem;

    public CommonWindow detailWindow;
    public UILabel selectItemName;
    public UITexture selectItemImageTexture;
    public UILabel selectItemCountLabel;
    public UILabel selectItemText;
    public UILabel userPointLabel;
    public CommonButton useButon;
    public CommonButton disposalButon;


    public CommonWindow disposalWindow;

    private int disposalCount;
    private int disposalMax;
    public UILabel disposalCountLabel;
    public UILabel getGoldlabel;
    private int getGold;

    public CommonButton addButon;
    public CommonButton subButon;

    public CommonWindow useWindow;
    public UILabel useTextLabel;

    public UISprite selectTabSprite;
    public UILabel selectTabLabel;

    private long selectFilter = FILTER_MASK_MATERIAL;

    /// <summary>
    /// Grid pitch: cells are SPACE_X apart across and rows are SPACE_Y apart.
    /// </summary>
    private static int SPACE_X = 137;
    private static int SPACE_Y = 188;

    private AppData appData;

    void Start()
    {
        appData = AppData.GetInstance();
        CreateList();
        userPointLabel.text = appData.userData.gold.ToString();

        addButon.onRepeat = OnClickDisposalCountAdd;
        subButon.onRepeat = OnClickDisposalCountSub;

        // The tab assigned in the inspector is styled as active here, because ChangeSelectTab only
        // restyles when the tab changes.
        selectTabLabel.color = Color.black;
        selectTabSprite.spriteName = "tab_active";
    }

    void CreateList()
    {
        list = new List<ItemData>();
        // Items with an amount of zero or less get no cell.
        foreach (UserItemData ui in appData.userItems.Values)
        {
            if (0 < ui.amount)
            {
                GameObject obj = baseItem.Clone(scrollView.gameObject);
                ItemData item = new ItemData(ui, obj);
                
                obj.SetActive(true);
                obj.name = ui.masterItemId.ToString();

                list.Add(item);
            }
        }
  
        ResetPosition();
        scrollView.ResetPosition();
    }

    /// <summary>
    /// Places matching cells row by row from the origin. x goes 0, 137, 274, 411, 548, and when it
    /// reaches 685 (five columns) it wraps to 0 and y drops by 188, so seven matching items fill
    /// one row of five and put two on the next. Cells that do not match are hidden with their
    /// colliders off so they cannot be tapped.
    /// </summary>
    void ResetPosition()
    {
        Vector3 pos = Vector3.zero;
        foreach (ItemData item in list)
        {
            if ((item.filterMask & selectFilter) != 0)
            {
                item.obj.SetActive(true);
                item.obj.GetComponent<Collider>().enabled = true;
                item.countLabel.text = string.Format("×{0}", item.userItem.amount);

                item.obj.transform.localPosition = pos;
                pos.x += SPACE_X;
                if (SPACE_X * 5 <= pos.x)
                {
                    pos.x = 0;
                    pos.y -= SPACE_Y;
                }
            }
            else
            {
                item.obj.SetActive(false);
                item.obj.GetComponent<Collider>().enabled = false;
            }
        }
        
        if (pos.x != 0)
        {
            pos.y -= SPACE_Y;
        }

        scrollView.UpdatePosition();
        // When the content fits without vertical scrolling, the view is reset to its start.
        if (!scrollView.shouldMoveVertically)
        {
            scrollView.ResetPosition();
        }
    }

    /// <summary>
    /// Returns false and does nothing when the pressed tab is already selected. Otherwise the old
    /// tab sinks two depth steps and the new tab rises two so the active tab draws on top, and then
    /// the grid is filtered again.
    /// </summary>
    private bool ChangeSelectTab(UISprite tabSprite, UILabel tabLabel, long filter)
    {
        if (tabSprite == selectTabSprite)
        {
            return false;
        }

        selectTabSprite.depth -= 2;
        selectTabSprite.spriteName = "tab";
        selectTabLabel.color = Color.white;

        selectTabSprite = tabSprite;
        selectTabLabel = tabLabel;
        selectFilter = filter;

        selectTabSprite.depth += 2;
        selectTabSprite.spriteName = "tab_active";
        selectTabLabel.color = Color.black;

        ResetPosition();
        return true;
    }

    /// <summary>
    /// Keeps disposalCount within 1..disposalMax by enabling plus only below the max and minus only
    /// above 1. With a max of 3, a count of 1 allows only plus and a count of 3 allows only minus.
    /// With no selection, both action buttons are turned off.
    /// </summary>
    private void UpdateDisposalButton()
    {
        if (disposalCount < disposalMax)
        {
            addButon.Enable();
        }
        else
        {
            addButon.Disable();
        }

        if (disposalCount > 1)
        {
            subButon.Enable();
        }
        else
        {
            subButon.Disable();
        }

        if (selectItem == null)
        {
            disposalButon.Disable();
            useButon.Disable();
        }

        UpdateGold();
    }

    public void OnClickSelectItem(GameObject obj)
    {
        // Matches the pressed cell object back to its ItemData.
        ItemData item = list.Find(i => i.obj == obj);

        selectItemImageTexture.mainTexture = item.imageTexture.mainTexture;

        selectItem = item;
        
        // Each selection restarts the sell count at 1, with the owned amount as the upper limit.
        disposalCount = 1;
        disposalMax = item.userItem.amount;
        selectItemCountLabel.text = string.Format("×{0}", disposalMax.ToString());

        selectItemText.text = item.userItem.masterItem.description;
        selectItemName.text = item.userItem.masterItem.name;

        UpdateDisposalButton();
        // Material items can only be sold; recovery items can be used or sold.
        switch (selectItem.userItem.masterItem.type)
        {
            case ConstData.ItemType.Material:
                useButon.Disable();
                disposalButon.Enable();
                break;
            case ConstData.ItemType.Recovery:
                useButon.Enable();
                disposalButon.Enable();
                break;
        }

        AppMain.GetInstance().AddEscape(OnClickDetailOk);
        detailWindow.Show();
    }

    public void OnClickDetailOk()
    {
        AppMain.GetInstance().RemoveEscape(OnClickDetailOk);
        detailWindow.Hide();
    }

    /// <summary>
    /// Subtracts cost from the selected item's amount, clamped to disposalMax so it never takes
    /// more than the amount recorded at selection, and resets the sell count to 1. When the amount
    /// reaches zero, the cell is destroyed, removed from the list and the selection cleared.
    /// UpdateDisposalButton then disables both action buttons and ResetPosition closes the gap, so
    /// selling all 5 of 5 removes the cell.
    /// </summary>
    private void ConsumptionItem(int cost)
    {
        if (selectItem != null)
        {
            if (cost > disposalMax)
            {
                cost = disposalMax;
            }
            selectItem.userItem.amount -= cost;

            disposalMax = selectItem.userItem.amount;
            disposalCount = 1;

            selectItemCountLabel.text = selectItem.userItem.amount.ToString();
            selectItem.countLabel.text = string.Format("×{0}", selectItem.userItem.amount);

            if (selectItem.userItem.amount <= 0)
            {
                Destroy(selectItem.obj);
                list.Remove(selectItem);
                selectItem = null;
            }
            UpdateDisposalButton();

            ResetPosition();
        }
    }

    public void OnClickShowDisposalWindow()
    {
        AppMain.GetInstance().AddEscape(OnClickDisposalCancel);
        // Shown over the detail window; this escape handler is removed by either a cancel or a
        // finished sale.
        disposalWindow.Show(detailWindow);
    }

    public void OnClickShowUseWindow()
    {
        AppMain.GetInstance().AddEscape(OnClickUseCancel);
        useWindow.Show(detailWindow);
    }

    /// <summary>
    /// The sale value is price times count, so a price of 10 with 3 selected shows 30; with no
    /// selection it is 0.
    /// </summary>
    private void UpdateGold()
    {
        if (selectItem != null)
        {
            getGold = selectItem.userItem.masterItem.disposalPrice * disposalCount;
        }
        else
        {
            getGold = 0;
        }
        getGoldlabel.text = string.Format("売却額：{0}", getGold);
        disposalCountLabel.text = disposalCount.ToString();
    }

    private void OnClickDisposalCountAdd()
    {
        if (disposalCount < disposalMax)
        {
            disposalCount += 1;
            UpdateDisposalButton();
        }
    }

    private void OnClickDisposalCountSub()
    {
        if (1 < disposalCount)
        {
            disposalCount -= 1;
            UpdateDisposalButton();
        }
    }

    /// <summary>
    /// Closing the window, refreshing the gold label and deducting the items all wait for the
    /// server request to finish; the gold shown is read from appData at that moment.
    /// </summary>
    public void OnClickDisposalOk()
    {
        var api = new WebAPI.UserItem.Sell();
        api.itemId = selectItem.userItem.masterItem.id;
        api.amount = disposalCount;

        api.onFinished = (apiBase) =>
        {
            AppMain.GetInstance().RemoveEscape(OnClickDisposalCancel);
            disposalWindow.Hide();

            userPointLabel.text = appData.userData.gold.ToString();
            ConsumptionItem(api.amount);
        };

        WebAPIProcess.GetInstance().Begin(api);
    }

    public void OnClickDisposalCancel()
    {
        AppMain.GetInstance().RemoveEscape(OnClickDisposalCancel);
        disposalWindow.Hide();
    }

    public void OnClickUseOk()
    {
        var api = new WebAPI.UserItem.Use();
        api.itemId = selectItem.userItem.masterItem.id;

        api.onFinished = (apiBase) =>
        {
            AppMain.GetInstance().RemoveEscape(OnClickUseCancel);
            useWindow.Hide();
            // A use always consumes exactly one item.
            ConsumptionItem(1);
        };

        WebAPIProcess.GetInstance().Begin(api);
    }

    public void OnClickUseCancel()
    {
        AppMain.GetInstance().RemoveEscape(OnClickUseCancel);
        useWindow.Hide();
    }

    public void OnClickTabMaterial(UISprite tabSprite, UILabel tabLabel)
    {
        ChangeSelectTab(tabSprite, tabLabel, FILTER_MASK_MATERIAL);
    }

    public void OnClickTabOther(UISprite tabSprite, UILabel tabLabel)
    {
        ChangeSelectTab(tabSprite, tabLabel, FILTER_MASK_RECOVERY);
    }

    public void OnClickBack()
    {
        AppMain.GetInstance().ChangePrevScene(1);
    }

    /// <summary>
    /// This escape registration must stay paired with the removal in OnDisable so the back handler
    /// does not stay registered after the screen is disabled.
    /// </summary>
    void OnEnable()
    {
        MyMenu.GetInstance().Show();
        AppMain.GetInstance().AddEscape(OnClickBack);
    }

    void OnDisable()
    {
        MyMenu.GetInstance().Hide();
        AppMain.GetInstance().RemoveEscape(OnClickBack);
    }
}
