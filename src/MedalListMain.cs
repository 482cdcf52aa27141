/*
 * Shows the player's medals as a paged grid of 4 columns by 5 rows, filtered by a range tab and
 * ordered by the saved sort type. ChangeTab rebuilds sortedMedalIds from appData.userMedals, and
 * page p draws ids 20p to 20p+19 as clones shifted 854 units to the right per page, so AutoScroll
 * only has to slide to p times 854. ChangePage keeps the current page and its neighbours
 * instantiated, creating and destroying MedalItem entries as the player flicks or taps the arrows.
 * While one of two prologue states is saved in PlayerPrefs, a tutorial overlay and a pointing hand
 * guide the player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AssetLoader;
using UnityEngine;
using Behavior = CommonButton.Behavior;
using Range = ConstData.Range;

public class MedalListMain : MonoBehaviour {
    /// <summary>
    /// Ties a cloned slot object to its MenuMedal component and its user medal data, so a slot can
    /// be found by object (taps) or by medal id (page removal, GetMenuMedal).
    /// </summary>
    public class MedalItem {
        public GameObject obj;
        public MenuMedal menuMedal;
        public UserMedalData userMedal;
        public MedalItem(GameObject obj, MenuMedal medal,UserMedalData userMedal) {
            this.obj = obj;
            this.menuMedal = medal;
            this.userMedal = userMedal;
        }
    }
    /// <summary>
    /// Holds the items of every page that is currently instantiated, not just the visible one.
    /// DestroyMedalsOnSpecificPage removes entries again.
    /// </summary>
    private List<MedalItem> medalItems = new List<MedalItem>();
    #region 定数

    private const int ITEM_HEIGHT = 5;
    /// <summary>
    /// Each page holds 20 medals in 5 rows of 4. Page p covers sortedMedalIds indices 20p to
    /// 20p+19.
    /// </summary>
    private const int MAX_DISPLAY_NUM_MEDALS = 20;
    #endregion
    public GameObject meta1;
    public TweenPosition handTweenPosition;
    public GameObject[] tweenObjArray;
    public GameObject tutorialCircle;

    public UITexture hand;
    public GameObject handPosition;
    public CommonButton backButton;
    public UILabel titleLabel;
    public CommonFlick commonFlick;
    
    public UIPanel medalPanel;
    public AutoScroll autoScroll;
    
    public TabData[] tabDataArray;
    
    public CommonButton leftArrowButton;
    public CommonButton rightArrowButton;
    public TweenPosition tweenPosition;

    public Vector3 leftArrowPos;
    public Vector3 rightArrowPos;
    
    public GameObject baseMedal;
    public GameObject prefabMenuMedal;
    public GameObject prefabSortWindow;
    
    public UILabel sortLabel;
    
    public enum FilterType {
        All = 0,
        Short = 1,
        Middle = 2,
        Long = 3,
    }
    /// <summary>
    /// Medal ids after sorting and tab filtering. It is the sole source for paging, so
    /// DestroyMedalsOnSpecificPage must run before it is rebuilt.
    /// </summary>
    private List<long> sortedMedalIds = new List<long>();
    
    private FilterType filterType;
    private int pageNow;
    private int pageMax;
    /// <summary>
    /// Cleared while WaitForAssetLoading waits for AssetLoadManager. HandEnable waits on it before
    /// showing the tutorial hand.
    /// </summary>
    private bool AssetLoadComplete = true;
    
    private MedalSortWindow sortWindow;
    private AppData appData;

    private UserMedalData selectMedal;
    
    [SerializeField] private Script_SpriteStudio_PartsRoot ssBusy;
    [SerializeField] private CommonMask mask;
    #region メソッド

    public void Awake() {
        this.handPosition.SetActive (false) ;
        this.hand.gameObject.SetActive (true) ;
    }
    public void Start() {
        appData = AppData.GetInstance();
        filterType = FilterType.All;
        
        // ChangeTab runs from here and starts WaitForAssetLoading. That coroutine sets
        // AssetLoadComplete to false before its first yield, so HandEnable below already sees
        // loading in progress.
        SortMedals();
        
        titleLabel.text = $"所持数 {appData.userMedals.Count}個";

        // A right flick moves to the previous page and a left flick to the next, like dragging the
        // content.
        commonFlick.onFlickRight = OnLeftArrow;
        commonFlick.onFlickLeft = OnRightArrow;

        sortWindow = prefabSortWindow.Clone(this.gameObject).GetComponent<MedalSortWindow>();
        // When the sort window changes the sort type, the list is rebuilt with the current filter.
        sortWindow.onUpdateSort = SortMedals;

        // Resting arrow positions, captured once. Update offsets the arrows from these every
        // frame.
        leftArrowPos = leftArrowButton.transform.localPosition;
        rightArrowPos = rightArrowButton.transform.localPosition;
        
        var view2d = this.gameObject.transform.Find("View2D").GetComponent<Script_SpriteStudio_DrawManagerView>();
        view2d.GetComponent<Renderer>().sortingOrder = 3810;

        // Tutorial mode. It disables the back button and adds an overlay whose text depends on
        // which of the two states is saved.
        if (PlayerPrefs.GetInt("prologueState", -1) == (int) PrologueState.Meta3Clear || PlayerPrefs.GetInt("prologueState", -1) == (int) PrologueState.SerialQuestionna121Meta1Clear) {
            backButton = this.gameObject.transform.Find("Background/BackButton").GetComponent<CommonButton>();
            backButton.Disable();
            this.meta1 = Instantiate(AppMain.GetInstance().ResourceLoad("Prefabs/Prologue/QuestSelect1"));
            this.meta1.transform.parent = this.gameObject.transform;
            meta1.transform.SetScale(1f,1f,1f);
            var metaText = this.meta1.gameObject.transform.Find("Background/Text").GetComponent<UILabel>();
            if (PlayerPrefs.GetInt("prologueState", -1) == (int) PrologueState.Meta3Clear) {
                metaText.text = "ここには手に入れたすべてのメダルがあるわ！\nさぁ、火ドッグをタップして。";
                metaText.gameObject.transform.SetPosY(-50f);
            }
            if (PlayerPrefs.GetInt("prologueState", -1) == (int) PrologueState.SerialQuestionna121Meta1Clear) {
                metaText.text = "さぁ、火ドッグをタップして。";
                metaText.gameObject.transform.SetPosY(-30f);
            }
            StartCoroutine(this.HandEnable());
        }
    }
    /// <summary>
    /// Waits until assets, scene transitions and web API calls are all idle, then waits the
    /// scene-in delay before showing the hand and circle.
    /// </summary>
    private IEnumerator HandEnable() {
        while (!this.AssetLoadComplete || TransitionManager.GetInstance().IsBusy() || WebAPIProcess.GetInstance().IsBusy()) yield return null;
        yield return new WaitForSeconds(TransitionData.DEFAULT_SCENE_IN.deray);
        this.handPosition.SetActive (true) ;
        this.tutorialCircle.SetActive (true) ;
    }

    /// <summary>
    /// The tween objects follow the hand tween. The arrows move by the same tween offset in
    /// opposite directions, so they bob outward and inward together.
    /// </summary>
    private void Update() {
        foreach (var item in this.tweenObjArray)
            item.transform.localPosition = this.handTweenPosition.transform.localPosition;
        
        leftArrowButton.transform.localPosition = leftArrowPos - tweenPosition.transform.localPosition;
        rightArrowButton.transform.localPosition = rightArrowPos + tweenPosition.transform.localPosition;
    }

    #region メダル表示機能

    /// <summary>
    /// Instantiates the medals of one page. Pages past the end or below zero return at once, which
    /// lets ChangePage ask for neighbour pages without bounds checks.
    /// </summary>
    private void LoadMedalsOnSpecificPage(int pageNum) {
        if (pageNum < 0) return;
        if (sortedMedalIds.Count <= pageNum * MAX_DISPLAY_NUM_MEDALS) return;

        var firstX = -262.5f;
        var firstY = 350f;

        var pos = Vector3.zero;
        pos.x = firstX;
        pos.y = firstY;

        // Page offset. For example, page 2 starts at x = 1708, the same value ChangePage scrolls
        // to.
        var backPos = new Vector3(854 * pageNum, 0, 0);
        
        // メダルを表すリスト
        var medalIdList = sortedMedalIds;
        // 表示するメダルの数のMaxを計算しておく
        var maxDisplayNumMedals = Math.Min(medalIdList.Count, (pageNum + 1) * MAX_DISPLAY_NUM_MEDALS);
        
        var medalScale = new Vector3(1.15f, 1.15f, 1.0f);
        
        // The last page may be partial. With 45 medals, page 2 runs i = 40 to 44.
        for (var i = pageNum * MAX_DISPLAY_NUM_MEDALS; i < maxDisplayNumMedals; i++) {
            var medal = appData.userMedals[Convert.ToInt32(medalIdList[i])];
            var baseMedal = this.baseMedal.Clone(medalPanel.gameObject);
            baseMedal.SetActive(true);
            
            var script = prefabMenuMedal.Clone<MenuMedal>(baseMedal);
            var medalItem = new MedalItem(baseMedal, script, medal);
            script.SetDepth(120);
            script.SetAttributeEnable(true);
            script.SetRangeEnable(true);
            script.SetRareEnable(true);

            script.SetNoticeEnable(medal.isEnabledRankUp);
            script.transform.localScale = medalScale;
            
            medalItem.obj.transform.localPosition = pos + backPos;
            medalItem.menuMedal.SetUserMedal(medalItem.userMedal.id,appData.backupData.sortType);
            
            medalItems.Add(medalItem);

            pos.x += 175;
            
            // Every page starts at a multiple of 20, so counting wraps with i works. The columns
            // fall at x = -262.5, -87.5, 87.5 and 262.5, centred on zero.
            if((i + 1) % 4 == 0) {
                pos.x = firstX;
                pos.y -= 175;
            }
        }
    }
    /// <summary>
    /// Removes the loaded items whose ids fall within the page's index range. It relies on
    /// sortedMedalIds still matching the loaded items.
    /// </summary>
    private void DestroyMedalsOnSpecificPage(int pageNum = 0) {
        if (pageNum < 0) return;
        if (sortedMedalIds.Count <= pageNum * MAX_DISPLAY_NUM_MEDALS) return;
        
        // ソートされたメダルのListから、削除したいページのメダルを含む範囲を抽出
        var count = Math.Min(sortedMedalIds.Count - pageNum * MAX_DISPLAY_NUM_MEDALS, MAX_DISPLAY_NUM_MEDALS);
        var deletableMedalIds = sortedMedalIds.GetRange(pageNum * MAX_DISPLAY_NUM_MEDALS, count);
        
        // Matching is by medal id, so it only works while each id appears once in the list.
        var deleteList = medalItems.FindAll((medal) => deletableMedalIds.Contains(medal.userMedal.id));
        foreach (var medal in deleteList) {
            Destroy(medal.obj);
            medal.obj = null;
            
            Destroy(medal.menuMedal);
            medal.menuMedal = null;
            
            medalItems.Remove(medal);
        }
    }

    #endregion

    /// <summary>
    /// Refreshes the sort label and reapplies the current tab, which re-sorts and reloads the
    /// pages.
    /// </summary>
    private void SortMedals() {
        sortLabel.text = $"({ConstData.SORT_NAME[(int)appData.backupData.sortType]})";
        ChangeTab(filterType);
    }
    public void OnClickBack() {
        AppMain.GetInstance().ChangePrevScene ((int) AppMain.SceneOption.PrevScene);
    }
    private void RepositionMedalList() {
        ChangePage(0, 0.01f);
    }
    /// <summary>
    /// The old tab is drawn behind (depth 2) in its inactive look. The new tab is drawn in front
    /// (depth 4) in its active look.
    /// </summary>
    private void ChangeTab(FilterType filterType) {
        this.tabDataArray[(int)this.filterType].back.depth = 2;
        this.tabDataArray[(int)this.filterType].Disable();
        
        this.filterType = filterType;
        
        this.tabDataArray[(int)this.filterType].back.depth = 4;
        this.tabDataArray[(int)this.filterType].Enable();

        // Uses the old pageMax and the old sortedMedalIds to clear every page. On the first call
        // pageMax is 0, so nothing is destroyed.
        for (var i = 0; i < pageMax; i++) {
            DestroyMedalsOnSpecificPage(i);
        }

        var navigate = new List<KeyValuePair<string, long>> ();
        
        foreach (var medal in appData.userMedals) {
            navigate.Add (new KeyValuePair<string,long> (MenuMedal.MakeSortKey(medal.Value, appData.backupData.sortType), medal.Value.id));
        }
        // Sorts by the string key built for the saved sort type. The ids in the pairs then give
        // the display order.
        navigate.Sort((a,b) => string.Compare(a.Key, b.Key));

        sortedMedalIds.Clear();
        
        foreach (var medal in navigate) {
            if (filterType != FilterType.All) {
                var range = appData.userMedals[medal.Value].masterMonster.range;
                // A filter keeps a medal only when its monster range equals the enum value: Short
                // 1, Middle 2 or Long 3. All skips the check.
                if (Convert.ToInt32(range) != Convert.ToInt32(filterType)) continue;
            }
            sortedMedalIds.Add(medal.Value);
        }

        pageNow = 0;
        // Rounds up to whole pages. For example, 45 medals / 20 = 2.25, which gives 3 pages, and 0
        // medals gives 0.
        pageMax = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(sortedMedalIds.Count / (double)MAX_DISPLAY_NUM_MEDALS)));
        LoadMedalsOnSpecificPage(0);
        
        // Scrolls to page 0 almost instantly, preloads page 1 and sets the arrow visibility. With
        // no medals, ChangePage returns early.
        RepositionMedalList();
        
        ssBusy.gameObject.SetActive(true);
        mask.gameObject.SetActive(true);
        StartCoroutine(WaitForAssetLoading());
    }
    /// <summary>
    /// Shows the busy animation and the input mask until AssetLoadManager stops running, then marks
    /// assets as loaded.
    /// </summary>
    private IEnumerator WaitForAssetLoading() {
        AssetLoadComplete = false;
        while (AssetLoadManager.Instance.isRunning) {
            yield return null;
        }
        ssBusy.gameObject.SetActive(false);
        mask.gameObject.SetActive(false);
        AssetLoadComplete = true;
    }
    /// <summary>
    /// The tab index is cast to FilterType, so tabDataArray must be in enum order. Tapping the
    /// active tab does nothing.
    /// </summary>
    public void OnClickTab(UISprite sprite) {
        for(var i = 0; i < tabDataArray.Length; i++) {
            if(tabDataArray [i].back.Equals (sprite) && this.filterType != (FilterType)i) {
                ChangeTab((FilterType)i);
                break;
            }
        }
    }
    public void OnRightArrow() {
        this.ChangePage (this.pageNow + 1, 0.3f);
    }
    public void OnLeftArrow() {
        this.ChangePage (this.pageNow - 1, 0.3f);
    }
    /// <summary>
    /// Starts the tutorial follow-up coroutine, passes the tapped medal's data to the detail scene,
    /// then switches scenes with the KeepAlive option.
    /// </summary>
    public void OnClickMedal(GameObject obj) {
        StartCoroutine(this.OnClickMedalCoroutine());
        MedalDetailMain.SetMedal(medalItems.Find((medal) => medal.obj == obj).userMedal);
        AppMain.GetInstance().ChangeScene (AppMain.Scene.MedalDetailMain, AppMain.SceneOption.KeepAlive);
    }

    /// <summary>
    /// After the scene-out duration, and only in tutorial mode, hides the overlay, points the hand
    /// at the back button and re-enables that button.
    /// </summary>
    public IEnumerator OnClickMedalCoroutine() {
        yield return new WaitForSeconds(TransitionData.DEFAULT_SCENE_OUT.duration);
        if (PlayerPrefs.GetInt("prologueState", -1) == (int) PrologueState.Meta3Clear || PlayerPrefs.GetInt("prologueState", -1) == (int) PrologueState.SerialQuestionna121Meta1Clear) {
            this.meta1.SetActive(false);
            this.handPosition.transform.localRotation = Quaternion.Euler(this.handPosition.transform.localEulerAngles.x, this.handPosition.transform.localEulerAngles.y, 140f);
            this.handPosition.transform.SetPosX(-250f);
            this.handPosition.transform.SetPosY(-110f);
            this.tutorialCircle.transform.SetPosX(-275f);
            this.tutorialCircle.transform.SetPosY(-480f);
            backButton.Enable();
        }
    }
    /// <summary>
    /// Keeps a three-page window. Moving from page 1 to 2 destroys page 0 and loads page 3. Moving
    /// back from 2 to 1 destroys page 3 and loads page 0.
    /// </summary>
    public void ChangePage(int pageNum, float time) {
        if (pageNum < 0) return;
        // A target page with no medals is refused, so the arrows and flicks stop at the ends.
        if (sortedMedalIds.Count <= pageNum * MAX_DISPLAY_NUM_MEDALS) return;

        if (pageNum != pageNow) {
            // When the page is unchanged (RepositionMedalList), nothing is destroyed, but page
            // pageNum+1 is still loaded.
            DestroyMedalsOnSpecificPage(pageNum > pageNow ? pageNum - 2 : pageNum + 2);
        }
        LoadMedalsOnSpecificPage(pageNum < pageNow ? pageNum - 1 : pageNum + 1);
        
        this.pageNow = pageNum;
        // Matches the 854-per-page offset used when placing the medals.
        float pos = this.pageNow * 854;

        this.autoScroll.StartAutoScroll(pos, time);

        // The arrows only appear when there is a page in that direction.
        this.leftArrowButton.gameObject.SetActive(this.pageNow > 0);
        this.rightArrowButton.gameObject.SetActive(this.pageNow < this.pageMax - 1); 
    }

    #endregion

    #region レベル情報

    /// <summary>
    /// Reloads the current page's medals whenever the object is re-enabled, for example on return
    /// from the detail scene. On the first enable the list is empty, so both calls return before
    /// appData is used.
    /// </summary>
    private void OnEnable() {
        MyMenu.GetInstance().Show();
        AppMain.GetInstance().AddEscape(OnClickBack);
        DestroyMedalsOnSpecificPage(pageNow);
        LoadMedalsOnSpecificPage(pageNow);
    }

    private void OnDisable() {
        MyMenu.GetInstance ().Hide ();

        AppMain.GetInstance().RemoveEscape(OnClickBack);
    }

    #endregion
    
    public void OnClickSortWindow() {
        sortWindow.Show(null);
    }

    /// <summary>
    /// Only finds medals on pages that are currently instantiated.
    /// </summary>
    public MenuMedal GetMenuMedal(long medalId) {
        return medalItems.Find(medal => medal.userMedal.id == medalId).menuMedal;
    }

    /// <summary>
    /// The visuals of one filter tab. Enable and Disable switch the back sprite and the icon and
    /// label colours, skipping any part left unassigned.
    /// </summary>
    [Serializable]
    public class TabData {
        public UISprite back;
        public UISprite icon;
        public UILabel label;
        public void Enable() {
            if (this.back != null) {
                this.back.spriteName = "tab_active_medallist";
            }
            
            if (this.icon != null) {
                this.icon.color = Color.black;
            }
            
            if (this.label != null) {
                this.label.color = Color.black;
            }
        }
        
        
        public void Disable() {
            if (this.back != null) {
                this.back.spriteName = "tab_medallist";
            }
            
            if (this.icon != null) {
                this.icon.color = Color.white;
            }
            
            if (this.label != null) {
                this.label.color = Color.white;
            }
        }
    }
}
