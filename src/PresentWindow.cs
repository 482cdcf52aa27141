using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Gift box listing the player's presents; claiming updates appData locally and collects newly
/// received medals for the merge window.
/// </summary>
public class PresentWindow : MonoBehaviour
{
    private AppData appData;
    private LinkedList<UserMedalData> receivedMedals;
    public CommonWindow windowMain;
    public CommonWindow windowMessage;
    public UILabel messageText;
    public UIScrollView scrollView;
    public GameObject scrollItemBase;
    public UILabel noneText;
    public TweenPosition tweenPosition;
    public GameObject prefabUniteWindow;

    
    public class ScrollItem
    {
        public GameObject obj;
        public UILabel subject;
        public UILabel description;
        public UILabel dateTime;
        public UILabel expire;
        public UITexture itemImage;
        public UISprite exclamation;
        public UserPresentData userPresent;
        public ScrollItem (GameObject scrollItem, UserPresentData userPresent)
        {
            this.obj = scrollItem;
            this.userPresent = userPresent;
            this.subject = this.obj.transform.Find("Subject").GetComponent<UILabel>();
            this.description = this.obj.transform.Find("Description").GetComponent<UILabel>();
            this.dateTime = this.obj.transform.Find("DateTime").GetComponent<UILabel>();
            this.expire = this.obj.transform.Find("Expire").GetComponent<UILabel>();
            this.itemImage = this.obj.transform.Find("ItemIcon/ItemImage").GetComponent<UITexture>();
            this.exclamation = this.obj.transform.Find("Exclamation").GetComponent<UISprite>();
        }
        
    }
    /// <summary>
    /// Kept in the same order as the display; ResetPosition lays items out by this order.
    /// </summary>
    List<ScrollItem> scrollItemList = new List<ScrollItem>();
    AutoUniteWindow uniteWindow;

    private void Awake()
    {
        appData = AppData.GetInstance();
        this.receivedMedals = new LinkedList<UserMedalData>();

        this.uniteWindow = this.prefabUniteWindow.Clone<AutoUniteWindow> (this.gameObject);

        this.tweenPosition.to = Vector3.zero;
        this.tweenPosition.ignoreTimeScale = false;
        this.tweenPosition.enabled = false;
    }

    public void OnClickScrollItem(GameObject obj)
    {
        // Matched by GameObject because the click handler receives only the clicked row.
        ScrollItem item = this.scrollItemList.Find(i => i.obj.Equals(obj));
        if (item != null)
        {
            this.receivedMedals.Clear();
            WebAPI.Users.PresentBoxes.Post post = new WebAPI.Users.PresentBoxes.Post();
            // A single-id request; the local inventory is only updated in onFinished, after the
            // server call completes.
            post.presentBoxIds = new long[] { item.userPresent.id };
            post.onFinished = (api) =>
            {
                this.ReceivePresent(item.userPresent);
                this.messageText.text = string.Format("{0}を受け取りました", item.subject.text);
                this.windowMessage.Show(this.windowMain);
            };
            WebAPIProcess.GetInstance().Begin(post, 0);
            AppMain.GetInstance().DisableEscape();
            
            // The row is removed immediately, before the request finishes, so the list no longer
            // shows it while the call is pending.
            GameObject.Destroy(item.obj);
            this.scrollItemList.Remove(item);
            this.ResetPosition();
            this.noneText.gameObject.SetActive(scrollItemList.Count <= 0);
        }
    }

    /// <summary>
    /// Claims every present in appData.userPresents; receivedMedals is cleared first so the merge
    /// window only sees medals from this claim.
    /// </summary>
    public void OnClickAllCollect()
    {
        this.receivedMedals.Clear();
        WebAPI.Users.PresentBoxes.Post post = new WebAPI.Users.PresentBoxes.Post();
        var ids = new long[appData.userPresents.Count];
        for (int i = 0; i < appData.userPresents.Count; i++)
        {
            ids[i] = appData.userPresents[i].id;
        }
        post.presentBoxIds = ids;
        post.onFinished = (api)=>
        {
            this.messageText.text = "すべて受け取りました";
            this.windowMessage.Show(this.windowMain);
            // RemoveAll with a side-effecting predicate: each row is applied to the inventory,
            // destroyed and dropped in one pass.
            scrollItemList.RemoveAll((item) =>
            {
                this.ReceivePresent(item.userPresent);
                GameObject.Destroy(item.obj);
                return true;
            });
            this.noneText.gameObject.SetActive(scrollItemList.Count <= 0);
        };
        WebAPIProcess.GetInstance().Begin(post, 0);
        AppMain.GetInstance().DisableEscape();
        // These run right after the request starts, before onFinished removes rows; onFinished
        // shows the empty label once they are gone.
        this.ResetPosition();
        this.scrollView.ResetPosition();
        this.noneText.gameObject.SetActive(scrollItemList.Count <= 0);
    }

    /// <summary>
    /// Same as claim-all but leaves medal presents both in the request and on screen.
    /// </summary>
    public void OnClickOtherCollect()
    {
        this.receivedMedals.Clear();

        WebAPI.Users.PresentBoxes.Post post = new WebAPI.Users.PresentBoxes.Post();

        var list = new System.Collections.Generic.List<long>();

        for (int i = 0; i < appData.userPresents.Count; i++)
        {
            if (appData.userPresents[i].type != ConstData.PresentType.Medal)
            {
                list.Add(appData.userPresents[i].id);
            }
        }          

        post.presentBoxIds = new long[list.Count];
        // The array from the previous line is replaced straight away by ToArray.
        post.presentBoxIds = list.ToArray();
        post.onFinished = (api) =>
        {
            this.messageText.text = "メダル以外すべて受け取りました";
            this.windowMessage.Show(this.windowMain);
            scrollItemList.RemoveAll((item) =>
            {
                if (item.userPresent.type != ConstData.PresentType.Medal)
                {
                    this.ReceivePresent(item.userPresent);
                    GameObject.Destroy(item.obj);
                    return true;
                }
                return false;
            });
            this.ResetPosition();
            this.scrollView.ResetPosition();
            this.noneText.gameObject.SetActive(scrollItemList.Count <= 0);
        };
        WebAPIProcess.GetInstance().Begin(post, 0);
        AppMain.GetInstance().DisableEscape();
        this.ResetPosition();
        this.scrollView.ResetPosition();
        this.noneText.gameObject.SetActive(scrollItemList.Count <= 0);
    }

    /// <summary>
    /// Clears rows from a previous opening before rebuilding, so presents are not listed twice.
    /// </summary>
    public void Show(CommonWindow parentWindow, Vector3 pos)
    {
        AppMain.GetInstance().AddEscape(this.OnClickOK);

        this.tweenPosition.from = pos;

        foreach (var item in scrollItemList)
        {
            GameObject.Destroy(item.obj);
        }
        scrollItemList.Clear();

        this.ShowList(parentWindow);
    }

    private IEnumerator AssetCorutineMedal(UserPresentData userPresent, ScrollItem item)
    {
        MasterMedalData masterMedal = appData.masterMedals[userPresent.medalId];
        var monster = appData.masterMonsters[masterMedal.masterMonsterId];
        item.subject.text = string.Format("{1} ×{0}", userPresent.amount, monster.name);
        yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(string.Format("{0}.png", masterMedal.medalIconFileName), typeof(UnityEngine.Texture), true, (asset_name, asset) =>
        {
            item.itemImage.mainTexture = asset as Texture;
        });
    }

    private IEnumerator AssetCorutineItem(UserPresentData userPresent, ScrollItem item)
    {
        var masterItem = appData.masterItems[userPresent.itemId];
        item.subject.text = string.Format("{1} ×{0}", userPresent.amount, masterItem.name);
        yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(string.Format("{0}.png", masterItem.itemFileName), typeof(UnityEngine.Texture), true, (asset_name, asset) =>
        {
            item.itemImage.mainTexture = asset as Texture;
        });
    }

    /// <summary>
    /// Vertical spacing in pixels between rows; row n sits at -180 * n, e.g. the third row at -360.
    /// </summary>
    private static int SPACE_Y = 180;
    private void ShowList(CommonWindow parentWindow)
    {
        this.windowMain.Show(parentWindow);
        this.scrollView.panel.sortingOrder = this.windowMain.panel.sortingOrder + 10;
        this.scrollView.panel.depth = this.scrollView.panel.sortingOrder;

        this.tweenPosition.duration = this.windowMain.tweenScale.duration;
        this.tweenPosition.ResetToBeginning();
        this.tweenPosition.PlayForward();
        
        foreach (var userPresent in appData.userPresents)
        {
            GameObject scrollItem = this.scrollItemBase.Clone(this.scrollView.gameObject);
            ScrollItem item = new ScrollItem(scrollItem, userPresent);

            scrollItem.SetActive(true);
            switch (userPresent.type)
            {
                case ConstData.PresentType.Medal:
                    if (appData.masterMedals.ContainsKey(userPresent.medalId))
                    {
                        StartCoroutine(AssetCorutineMedal(userPresent, item));
                    }
                    else
                    {
                        // A medal id missing from master data still gets a row, showing the id,
                        // instead of loading an icon.
                        item.subject.text = string.Format("{1} ×{0}", userPresent.amount, string.Format("Medal Id:{0}のデータがない", userPresent.medalId));
                    }
                    break;
                case ConstData.PresentType.Item:
                    StartCoroutine(AssetCorutineItem(userPresent, item));
                    break;
                case ConstData.PresentType.Gold:
                    item.subject.text = string.Format("ゴールド ×{0}", userPresent.amount);
                    break;
                case ConstData.PresentType.Ring:
                    item.subject.text = string.Format("リング ×{0}", userPresent.amount);
                    break;
                case ConstData.PresentType.PresentedPaidPoint:
                    item.subject.text = string.Format("ガチャポイント ×{0}", userPresent.amount);
                    break;
                default:
                    break;
            }
            item.description.text = userPresent.description;
            item.dateTime.text = userPresent.dateTime.ToString("yyyy/MM/dd");
            // Days left assume a 30-day window from dateTime; e.g. a present 12 days old shows 18.
            // The value can go negative for older ones.
            item.expire.text = string.Format("受け取り期限のこり{0}日", 30 - (DateTime.Now - userPresent.dateTime).Days);

            this.scrollItemList.Add(item);
            // Rows are named by present id.
            scrollItem.name = userPresent.id.ToString();
        }
        this.ResetPosition();
        this.scrollView.verticalScrollBar.value = 0.0f;
        this.scrollView.ResetPosition();
        
        this.noneText.gameObject.SetActive(scrollItemList.Count <= 0);
    }

    public void ResetPosition()
    {
        int posY = 0;
        foreach (var item in scrollItemList)
        {
            item.obj.transform.SetPosY(posY);
            posY -= SPACE_Y;
        }
    }
    

    /// <summary>
    /// Applies one present to local data and removes it from appData.userPresents; types other than
    /// medal and item only drop the present.
    /// </summary>
    public void ReceivePresent(UserPresentData userPresent)
    {
        switch (userPresent.type)
        {
            case ConstData.PresentType.Medal:
                if (appData.masterMedals.ContainsKey(userPresent.medalId))
                {
                    MasterMedalData masterMedal = appData.masterMedals[userPresent.medalId];
                    // The id is built from the current ticks plus userPresents.Count * 100000; as
                    // each present is removed the count falls, so medals claimed in one pass
                    // within the same tick get different ids.
                    var userMedal = new UserMedalData(DateTime.Now.Ticks + (appData.userPresents.Count * 100000), masterMedal, appData.masterMonsters, appData.masterAbilityGroups);

                    appData.userMedals.Add(userMedal.id, userMedal);
                    this.receivedMedals.AddLast(userMedal);
                }
                break;
            case ConstData.PresentType.Item:
                UserItemData userItemData;
                if (appData.userItems.TryGetValue(userPresent.itemId, out userItemData))
                {
                    userItemData.amount += userPresent.amount;
                }
                else
                {
                    // Looked up directly in masterItems, so an item id unknown to master data
                    // throws here.
                    appData.userItems.Add(userPresent.itemId, new UserItemData(appData.masterItems[userPresent.itemId], userPresent.amount));
                }
                break;
            default:
                break;
        }
        appData.userPresents.Remove(userPresent);
    }

    public void OnClickOK()
    {
        AppMain.GetInstance().RemoveEscape(this.OnClickOK);
        this.windowMain.Hide();
    }

    /// <summary>
    /// Closing the message re-enables escape, balancing the DisableEscape in the claim handlers,
    /// and then offers merging for the medals just received.
    /// </summary>
    public void OnClickMessageOK()
    {
        this.windowMessage.Hide();
        AppMain.GetInstance().EnableEscape();

        LinkedList<UniteData> uniteList = new LinkedList<UniteData>();
        // The window takes a unite data in step with each medal.
        foreach (UserMedalData medal in this.receivedMedals) uniteList.AddLast(new UniteData());
        this.uniteWindow.Show(this.receivedMedals, this.windowMain, uniteList);
    }
}
