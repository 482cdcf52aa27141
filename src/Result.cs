using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// リザルト画面.
/// </summary>
public class Result : MonoBehaviour
{
    //状態.
    private enum State
    {
        None,
        Tween,
        Evaluate,
        Medals,
        Items,
        NewMedal,
        NewFormation,
        Unite,
        End
    }
    //現在の状態.
    private State state;

    //ビクトリー演出関連.
    //上方向にTweenを行うエフェクト.
    [SerializeField]
    private GameObject effects;
    //エフェクトの移動坐操作.
    private TweenPosition tweenEffect;
    //再生したいパーツを指定するコンポーネント.
    private Script_SpriteStudio_PartsRoot spriteStudioRoot;

    //評価.
    [SerializeField]
    private UIGrid evaluate;
    [SerializeField]
    private EvaluateStar[] stars;
    private int evaluateNum;

    //獲得経験値、Rank表示関連.
    private int addExp;
    //獲得したアイテムのID.
    private long[] itemIds;
    //獲得したメダルのID.
    private long[] medalIds;

    //報酬演出関連.
    //報酬を表示するウインドウのTweenフラグ.
    private bool isTweenReward;
    //報酬を表示するウインドウのTween操作.
    [SerializeField]
    private TweenPosition tweenReward;
    //報酬を表示するウインドウ.
    [SerializeField]
    private UIGrid gridReward;
    [SerializeField]
    private GameObject prefabRewardInfo;

    //メッセージ構文関連.
    //獲得報酬が表示される箇所にクエストの名前を表示するテキスト.
    [SerializeField]
    private UILabel titleText;
    [SerializeField]
    private UILabel resultText;

    //メダル関連.
    //参照元のウィンドウ.
    [SerializeField]
    private CommonWindow windowMain;
    //メダルを表示するグリッド.
    [SerializeField]
    private UIGrid gridMedals;
    //獲得したメダルの情報.
    private List<MedalInfo> medals;
    //メダルの情報を記したプレハブ.
    [SerializeField]
    private GameObject prefabMedalInfo;
    [SerializeField]
    private GameObject windowMedal;

    //アイテム関連.
    //アイテムの一覧を表示するウインドウのTweenフラグ.
    private bool isTweenItems;
    //アイテムの一覧を表示するウインドウのTween操作.
    [SerializeField]
    private TweenPosition tweenItems;
    //アイテムを表示するグリッド.
    [SerializeField]
    private UIGrid gridItems;
    //アイテムの一覧を表示するスクロールビュー.
    [SerializeField]
    private UIScrollView itemList;
    //アイテム情報をドラックするスクロールバー.
    [SerializeField]
    private UIWidget drag;
    //アイテムがないときに表示するテキスト.
    [SerializeField]
    private UILabel noItemText;
    //アイテムの雛形.
    [SerializeField]
    private GameObject itemBase;
    //メダルの雛形.
    [SerializeField]
    private GameObject medalBase;
    //アイテム情報関連.
    //アイテム情報ウインドウ.
    [SerializeField]
    private CommonWindow windowItem;
    //アイテムの名前.
    [SerializeField]
    private UILabel itemName;
    //アイテムの詳細情報.
    [SerializeField]
    private UILabel itemDetail;
    //アイテムの画像.
    [SerializeField]
    private UITexture itemTexture;

    //次へ演出関連.
    [SerializeField]
    private CommonButton nextButton;

    //新メダル取得ウインドウ.
    [SerializeField]
    private Script_SpriteStudio_PartsRoot effectNewMedal;
    [SerializeField]
    private AutoUniteWindow windowAutoUnite;
    [SerializeField]
    private NewMedalWindow windowNewMedal;

    //アプリケーションのデータ.
    private AppData appData;
    //戦闘結果.
    private BattleResult battleResult;
    private SoundManager.SEData loopSE;

    //新フォーメーション.
    [SerializeField]
    private NewFormationWindow windowNewFormation;

    //次のエリアのアセットをダウンロード済みか.
    private bool isAlreadyDownloadAsset;

    public void Awake()
    {
        medals = new List<MedalInfo>();

        SoundManager.GetInstance().PlayBGM("battle_rough01", 1f, true);
        //エフェクトの描画を一番上にする.
        Script_SpriteStudio_DrawManagerView spriteStudioDrawManagerView = effects.gameObject.GetComponent<Script_SpriteStudio_DrawManagerView>();
        spriteStudioDrawManagerView.GetComponent<Renderer>().sortingOrder = 3810;

        effectNewMedal.gameObject.SetActive(false);

        appData = VariableManager.appData;
        // This local shadows the battleResult field, which stays unset until Ready() assigns it.
        // SetState(State.End) and GetNextState read the field, so they are only valid after
        // Ready() has run.
        BattleResult battleResult = appData.battleResult;
        //クエスト成功APIを送る.
        WebAPI.Users.Quest.Success.POST api = new WebAPI.Users.Quest.Success.POST();
        api.areaId = battleResult.areaId;
        api.questId = battleResult.questId;
        api.userMedalIds = battleResult.userMedalIds;
        api.rating = battleResult.rating;
        api.enemyGroupIds = battleResult.enemyGroupIds;
        api.exp = battleResult.exp;
        api.gold = battleResult.gold;
        api.itemIds = battleResult.itemIds;
        api.medalIds = battleResult.medalIds;
        api.onFinished = (WebAPI.Base webapi) =>
        {
            // The result screen is built only after the quest-success POST completes, so the UI
            // never shows a win the server has not accepted.
            Ready();

            // Every area with a larger key than the finished one is checked. The flag is
            // overwritten on each pass, so it ends up holding the result for the last such area in
            // the dictionary's key order.
            foreach (long areaId in appData.masterAreas.Keys)
            {
                if (areaId > battleResult.areaId)
                {
                    if (AssetLoader.AssetLoadManager.Instance.isContainPackage("area_" + areaId.ToString()))
                    {
                        isAlreadyDownloadAsset = true;
                    }
                    else
                    {
                        WebAPIProcess.GetInstance().EnableLoadingView();

                        isAlreadyDownloadAsset = false;
                        AssetLoader.AssetLoadManager.Instance.AddPackage("area_" + areaId.ToString(), true);
                        // The remaining-download counter is set high here. The asset download
                        // scene reads this key.
                        PlayerPrefs.SetInt("assetDownloadRemainCount", 9999);
                        StartCoroutine(
                            CreateAssetLoadingTextures(battleResult.areaId)
                        );
                    }
                }
            }
        };
        WebAPIProcess.GetInstance().Begin(api);
    }

    /// <summary>
    /// Loads the first loading image for the area. Only if that load succeeds does it store the
    /// names of all nine images. For areaId 2 the stored value is
    /// "asset_loading_2_1,asset_loading_2_2,…,asset_loading_2_9".
    /// </summary>
    private IEnumerator CreateAssetLoadingTextures(long areaId)
    {
        // The bundle name is "<file>.png": the file name carries no extension of its own.
        string fileName = "asset_loading_" + areaId.ToString() + "_1";
        yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(
            string.Format("{0}.png", fileName),
            typeof(Texture2D),
            true,
            delegate (string asset_name, UnityEngine.Object asset)
            {
                // The loading view opened in the success callback is hidden whether the load
                // succeeded or failed.
                WebAPIProcess.GetInstance().DisableLoadingView();

                if (asset != null)
                {
                    PlayerPrefs.SetString(
                        "assetLoadingTextures",
                        string.Format(
                            "asset_loading_{0}_1,asset_loading_{0}_2,asset_loading_{0}_3,asset_loading_{0}_4,asset_loading_{0}_5,asset_loading_{0}_6,asset_loading_{0}_7,asset_loading_{0}_8,asset_loading_{0}_9",
                            areaId.ToString()
                        )
                    );
                    PlayerPrefs.Save();
                }
            }
        );
    }

    private void Update()
    {
        // The looping sound starts in State.Medals and is stopped once every medal's exp fill has
        // completed.
        if (loopSE != null && SoundManager.GetInstance().isPlaySE(loopSE.clip) == true)
        {
            // 未達成メダルなし
            List<MedalInfo> medalInfos = medals.FindAll
            (
                delegate (MedalInfo m)
                {
                    return !m.medalExp.IsCompleted();
                }
            );

            // ざわざわ音を止める
            if (medalInfos.Count == 0)
            {
                SoundManager.GetInstance().StopSE(loopSE.clip);
            }
        }
    }

    /// <summary>
    /// 結果ページの状態を変える.
    /// </summary>
    /// <param name="state">状態.</param>
    private void SetState(State state)
    {
        // Only the cases below do work. For None, NewMedal, NewFormation and Unite the method only
        // records the state, because their windows are opened by GetNextState before it returns
        // them.
        switch (state)
        {
        case State.Tween:
            Show();
            tweenEffect = effects.AddComponent<TweenPosition>();
            tweenEffect.duration = 0.5f;
            tweenEffect.from = effects.transform.localPosition;
            // Raises the victory effect 400 units over 0.5 seconds. When the tween finishes,
            // OnTweenVictoryFinished moves the screen to the star rating.
            tweenEffect.to.Set(tweenEffect.from.x, tweenEffect.from.y + 400f, tweenEffect.from.z);
            tweenEffect.SetOnFinished(OnTweenVictoryFinished);
            break;

        case State.Evaluate:
            for(int i = 0;i < stars.Length;i++)
            {
                // The first evaluateNum stars are lit. With a rating of 2 and three stars, stars 0
                // and 1 are lit and star 2 is not.
                stars[i].Ready(i, i < evaluateNum);
            }
            evaluate.repositionNow = true;
            break;

        case State.Medals:
            foreach (MedalInfo medal in medals)
            {
                // Each medal fills its bar by the same addExp, capped by the maximum for its rank
                // and starting from its current exp.
                medal.medalExp.SetAddExp(addExp, ConstData.RANK_LEVEL_MAX_TABLE[medal.rank], medal.exp);
            }
            // ざわざわ音を鳴らす
            loopSE = SoundManager.GetInstance().LoadSE("005_se_ui_stts_up");
            if (loopSE != null)
            {
                SoundManager.GetInstance().PlaySE(loopSE.clip);
            }
            break;

        case State.Items:
            // The flag stays true until OnTweenItemFinished clears it. While it is true, a Next
            // press snaps the window into place instead of advancing.
            tweenItems.enabled = isTweenItems = true;
            tweenItems.PlayForward();
            SoundManager.GetInstance().PlaySE("003_se_ui_move");
            break;

        case State.End:
            AppMain.GetInstance().ClearSceneHistory();
            //プロローグのオニ戦闘後の処理.
            if (PlayerPrefs.GetInt("prologueState", -1) == 8)
            {
                //オニ戦闘終了(バトルチュートリアル終了後).
                PlayerPrefs.SetInt("prologueState", 9);
                PlayerPrefs.Save();
            }
            if (PlayerPrefs.GetInt("prologueState", -1) == 11)
            {
                //2つ目のバトル終了(バトルチュートリアル終了後).
                PlayerPrefs.SetInt("prologueState", 12);
                PlayerPrefs.Save();
            }
            if (PlayerPrefs.GetInt("prologueState", -1) == 14)
            {
                //オニ2戦闘終了(バトルチュートリアル終了後).
                PlayerPrefs.SetInt("prologueState", 15);
                PlayerPrefs.Save();
            }

            // From prologue state 15 onward, a newly opened later area sends the player to the
            // world map, or through the asset download scene if its package was not already
            // present.
            bool isNextAreaScene = false;
            if (PlayerPrefs.GetInt("prologueState", -1) >= 15)
            {
                foreach (long areaId in appData.masterAreas.Keys)
                {
                    if (areaId > battleResult.areaId)
                    {
                        // Areas with keys from 30000 up to, but not including, 40000 never trigger
                        // the world map transition.
                        if (areaId >= 30000L && areaId < 40000L) continue;

                        if (appData.masterAreas[areaId].isNew == true)
                        {
                            // すでに次のアセットをダウンロード済み.
                            if (isAlreadyDownloadAsset == true)
                            {
                                AppMain.GetInstance().ChangeScene(
                                    AppMain.Scene.WorldMap, TransitionData.BATTLE_SCENE_OUT,
                                    TransitionData.WORLD_MAP_IN, AppMain.SceneOption.Destroy, true, true, null
                                );
                            }
                            else
                            {
                                appData.assetDownloadNextScene = AppMain.Scene.WorldMap;
                                AppMain.GetInstance().ChangeScene(
                                    AppMain.Scene.AssetDownload, TransitionData.BATTLE_SCENE_OUT,
                                    TransitionData.WORLD_MAP_IN, AppMain.SceneOption.Destroy, true, true, null
                                );
                            }
                            // Stops at the first new area found, so only one scene change is
                            // requested from this loop, and none to the quest list below.
                            isNextAreaScene = true;
                            break;
                        }
                    }
                }
            }
            WebAPIProcess.GetInstance().Begin(new WebAPI.Users.Medals.Get());
            WebAPI.Area.QuestList.Get webapi = new WebAPI.Area.QuestList.Get();
            webapi.areaId = (int)battleResult.areaId;
            // The quest list request waits until the battle-out delay plus the map-in duration has
            // passed, so it runs after the transition.
            WebAPIProcess.GetInstance().Begin(webapi, TransitionData.BATTLE_SCENE_OUT.deray + TransitionData.WORLD_MAP_IN.duration);
            WebAPIProcess.GetInstance().Begin(new WebAPI.Users.MyPage.Get(), 0f);

            if (isNextAreaScene == false) AppMain.GetInstance().ChangeScene(
                AppMain.Scene.QuestSelect, TransitionData.BATTLE_SCENE_OUT,
                TransitionData.WORLD_MAP_IN, AppMain.SceneOption.Destroy, true, true, null
            );
            break;
        }
        // The state is assigned after the switch, so any code inside the switch that calls
        // SetState again is overwritten here by the outer value.
        this.state = state;
    }

    /// <summary>
    /// 結果ページを表示する.
    /// </summary>
    public void Show()
    {
        windowMain.Show(ConstData.RenderSorting.BattleResult);
        UIPanel panel = itemList.gameObject.GetComponent<UIPanel>();
        // The item list panel draws 10 above the main window, and the drag widget one above that
        // panel, so items and their scrollbar are not hidden behind the window.
        panel.sortingOrder = windowMain.panel.sortingOrder + 10;
        panel.depth = windowMain.panel.depth + 10;
        drag.depth = panel.depth + 1;
    }

    /// <summary>
    /// ビクトリー演出後の準備をする.
    /// </summary>
    public void Ready()
    {
        battleResult = appData.battleResult;
        MasterQuestData masterQuest = appData.masterQuests[battleResult.questId];
        // A negative rating is clamped to 0, which leaves every star unlit.
        evaluateNum = System.Math.Max(0, battleResult.rating);
        // The clear record is keyed by the quest id from backupData, not by battleResult.questId.
        appData.QuestRecordClear(appData.backupData.currentQuestId, evaluateNum);

        titleText.text = masterQuest.name;
        addExp = battleResult.exp;
        itemIds = battleResult.itemIds;
        medalIds = battleResult.medalIds;

        // All three setups finish before the tween starts. The item icons, however, keep loading
        // in a coroutine after this call returns.
        SetReward();
        SetMedals();
        SetItems();
        SetState(State.Tween);
    }

    /// <summary>
    /// 報酬ウィンドウを設定する.
    /// </summary>
    private void SetReward()
    {
        gridReward.repositionNow = true;
    }

    /// <summary>
    /// メダルウィンドウを設定する.
    /// </summary>
    private void SetMedals()
    {
        List<BattleBridge> bridges = appData.battleBridge;
        foreach (BattleBridge bridge in bridges)
        {
            UserMedalData medalData = appData.userMedals[bridge.medalId];
            MedalInfo medalInfo = GameObjectExtentions.Clone(prefabMedalInfo, gridMedals.gameObject).GetComponent<MedalInfo>();
            medalInfo.SetMedal(medalData);
            medals.Add(medalInfo);
        }
        gridMedals.repositionNow = true;
    }

    /// <summary>
    /// アイテムウィンドウを設定する.
    /// </summary>
    private void SetItems()
    {
        StartCoroutine(
            SetItemsCorutine()
        );
    }

    private IEnumerator SetItemsCorutine()
    {
        Dictionary<long, MasterItemData> masterItems = appData.masterItems;
        // Medal rewards are added before items, and each icon is awaited one at a time. The grid
        // is repositioned, and the empty text decided, only after every load has finished.
        foreach (long medalId in medalIds)
        {
            GameObject medalGet = GameObjectExtentions.Clone(medalBase, gridItems.gameObject);
            medalGet.name = string.Format("medal{0}", medalId);
            medalGet.SetActive(true);
            UITexture texture = medalGet.transform.FindChild("Image").GetComponent<UITexture>();
            yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(
                string.Format("{0}.png", appData.masterMedals[medalId].medalIconFileName),
                typeof(Texture),
                true,
                delegate (string asset_name, UnityEngine.Object asset)
                {
                    texture.mainTexture = asset as Texture;
                }
            );
        }

        foreach (long itemId in itemIds)
        {
            GameObject itemGet = GameObjectExtentions.Clone(itemBase, gridItems.gameObject);
            //名前にアイテムIDを当てている.
            itemGet.name = string.Format("{0}", itemId);
            itemGet.SetActive(true);

            UITexture image = itemGet.transform.FindChild("Image").GetComponent<UITexture>();
            yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(
                string.Format("{0}.png", masterItems[itemId].itemFileName),
                typeof(Texture),
                true,
                delegate (string asset_name, UnityEngine.Object asset)
                {
                    image.mainTexture = asset as Texture;
                }
            );
        }
        gridItems.repositionNow = true;
        // The empty text shows only when there are neither items nor medals. OnTweenItemFinished
        // uses it to decide whether to play the get sound.
        noItemText.enabled = (itemIds.Length + medalIds.Length) == 0;
    }

    /// <summary>
    /// アニメーションが終了したとき.
    /// </summary>
    /// <returns>アニメーションを削除するか.</returns>
    /// <param name="ObjectControl">削除するするアニメーション.</param>
    public bool OnSpriteStudioFinished(GameObject ObjectControl)
    {
        // Returns true so the finished SpriteStudio animation is removed, and the screen proceeds
        // to the upward tween.
        SetState(State.Tween);
        return true;
    }

    /// <summary>
    /// エフェクトがTweenを終了したとき.
    /// </summary>
    public void OnTweenVictoryFinished()
    {
        SetState(State.Evaluate);
    }

    /// <summary>
    /// アイテムウィンドウのTweenを終了したとき.
    /// </summary>
    public void OnTweenItemFinished()
    {
        if (!noItemText.enabled)
        {
            SoundManager.GetInstance().PlaySE("039_se_quest_itemget", true);
        }
        tweenItems.enabled = isTweenItems = false;
    }

    /// <summary>
    /// アイテムをクリックしたとき.
    /// </summary>
    /// <param name="item">アイテム.</param>
    public void OnClickItem(GameObject item)
    {
        int itemId = int.Parse(item.name);
        MasterItemData masterItem = appData.masterItems[itemId];
        itemName.text = masterItem.name;
        itemDetail.text = masterItem.description;
        StartCoroutine(OnClickItemCoroutine(item));
        windowItem.Show(windowMain);
        // Registers back/escape to close the detail window. OnClickItemDetail removes it again.
        AppMain.GetInstance().AddEscape(OnClickItemDetail);
    }

    public IEnumerator OnClickItemCoroutine(GameObject item)
    {
        int itemId = int.Parse(item.name);
        MasterItemData masterItem = appData.masterItems[itemId];
        yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(
            string.Format("{0}.png", masterItem.itemFileName),
            typeof(Texture),
            true,
            delegate (string asset_name, UnityEngine.Object asset)
            {
                itemTexture.mainTexture = asset as Texture;

            }
        );
    }
    /// <summary>
    /// アイテム詳細ウィンドウを閉じる.
    /// </summary>
    public void OnClickItemDetail()
    {
        windowItem.Hide();
        AppMain.GetInstance().RemoveEscape(OnClickItemDetail);
    }

    /// <summary>
    /// Nextボタンをクリックしたとき.
    /// </summary>
    public void OnClickNextButton()
    {
        switch (state)
        {
        case State.Tween:
            // Skipping snaps the effect to its end position and disables the tween, then advances
            // as if the tween had finished.
            effects.transform.localPosition = tweenEffect.to;
            tweenEffect.enabled = false;
            OnTweenVictoryFinished();
            break;

        case State.Evaluate:
            foreach (EvaluateStar star in stars)
            {
                star.Skip();
            }
            SetState(State.Medals);
            break;

        case State.Medals:
            List<MedalInfo> medalInfos = medals.FindAll
            (
                delegate (MedalInfo m)
                {
                    return !m.medalExp.IsCompleted();
                }
            );
            // The first press completes any bars still filling. Only a press with all bars
            // complete hides the medal window and moves on.
            if (0 < medalInfos.Count)
            {
                foreach (MedalInfo medal in medalInfos)
                {
                    medal.medalExp.SkipExp();
                }
            }
            else
            {
                windowMedal.gameObject.SetActive(false);
                resultText.text = "獲得アイテム";
                SetState(GetNextState(state));
            }
            break;

        case State.Items:
            if (isTweenItems)
            {
                tweenItems.transform.localPosition = tweenItems.to;
                OnTweenItemFinished();
            }
            else
            {
                SetState(GetNextState(state));
            }
            break;

        case State.NewMedal:
            SetState(GetNextState(state));
            break;

        case State.Unite:
            SetState(GetNextState(state));
            break;

        case State.NewFormation:
            // A value of 1 marks the first formation window shown. It becomes 2 so the first-time
            // handling happens only once.
            if (PlayerPrefs.GetInt("isFirstFormationGet", -1) == 1)
            {
                PlayerPrefs.SetInt("isFirstFormationGet", 2);
                PlayerPrefs.Save();
            }
            SetState(GetNextState(state));
            break;
        }
    }

    /// <summary>
    /// 次の状態を取得.
    /// </summary>
    /// <param name="state">状態.</param>
    /// <returns>状態.</returns>
    private State GetNextState(State state)
    {
        // 新規の勲章があるか.
        bool isNewMedal = 0 < battleResult.userNewMedals.Count;
        // 自動合成された勲章があるか.
        bool isUniteMedal = 0 < battleResult.userUniteMedals.Count;
        // 新規のフォーメーションがあるか.
        bool isNewFormation = 0 < battleResult.userNewFormations.Count;

        // 「アイテム画面」より前.
        if (state < State.Items)
        {
            // 次に進めるデータがない場合は「終了」に遷移.
            if (isNewMedal == false && isNewFormation == false && isUniteMedal == false) nextButton.label.text = "終了";
            // 「アイテム画面」へ.
            return State.Items;
        }
        // 「新規取得したメダル画面」より前.
        if (state < State.NewMedal && isNewMedal == true)
        {
            // ウィンドウを開く.
            windowNewMedal.Show(battleResult.userNewMedals, windowMain);
            // 次に進めるデータがない場合は「終了」に遷移.
            if (isNewFormation == false && isUniteMedal == false) nextButton.label.text = "終了";
            // 「新規取得したメダル画面」へ.
            return State.NewMedal;
        }
        // 「フォーメーション画面」より前で、フォーメーションを取得していた場合.
        if (state < State.NewFormation && isNewFormation == true)
        {
            // ウィンドウを開く.
            windowNewFormation.Show(battleResult.userNewFormations.First.Value);
            // 次に進めるデータがない場合は「終了」に遷移.
            if (isUniteMedal == false) nextButton.label.text = "終了";
            // 「フォーメーション画面」へ.
            return State.NewFormation;
        }
        // 「自動合成されたメダル画面」より前.
        if (state < State.Unite && isUniteMedal == true)
        {
            // 「初めて自動合成ができたとき」はウィンドウを表示.
            if (PlayerPrefs.GetInt("isFirstUnite", -1) == 1)
            {
                // A value of 1 means the first auto-unite. It is set to 2 before the first-unite
                // window is shown, so that window appears once.
                PlayerPrefs.SetInt("isFirstUnite", 2);
                PlayerPrefs.Save();

                windowAutoUnite.FirstUnite();
            }
            windowAutoUnite.Show(battleResult.userUniteMedals, windowMain, battleResult.uniteDataList);
            // Unite is always the last step before End, so the label is set unconditionally.
            nextButton.label.text = "終了";
            return State.Unite;
        }

        // 戦闘結果ダイアログを終わらせる.
        return State.End;
    }

    /// <summary>
    /// ウィンドウが開いているか.
    /// </summary>
    /// <returns>The show.</returns>
    public bool isShow()
    {
        // True while either the main result window or the item detail window is open.
        return windowMain.isOpen || windowItem.isOpen;
    }
}
