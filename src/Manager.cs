/*
 * Drives one battle scene as a per-frame state machine: Update looks up the delegate for the
 * current MainState in taskTable and calls it. Most step methods either return early while a
 * helper component still exists or an asset is still loading, or set mainState to the next step.
 * The path runs from the quest-start request through asset loading, the entrance, VS and formation
 * steps into MainLoop. From there, each wave passes through retreat and advance and back to asset
 * loading, and the battle ends in victory (white-out, optional drama script, scene change) or
 * failure (optional ad, scene change). Helper components added to the same GameObject get a back
 * reference to this Manager and signal that they are done by removing themselves, while fields
 * such as wave, wait, timer and the player and enemy arrays carry state from one step to the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WebAPI;
using Spine.Unity;
using AssetLoader;

public class Manager : MonoBehaviour
{
    /// <summary>
    /// Steps of the battle state machine. Each member's numeric value is used as an index into
    /// taskTable, and Start fills that table with literal indices, so inserting, removing or
    /// reordering members would move every later step onto the wrong method.
    /// </summary>
    public enum MainState
    {
        QuestStart,             //バトル開始時のリクエスト
        SpineAseetLoad,         //Spine系アセット（.prefab）のロード及びインスタンス生成
        SpineAseetLoadWait,     //Spine系アセットのロード待ち
        BossWarning,            //ボス警告
        BossWarningLoop,        //ボス警告終了待ち
        AdmissionInit,          //入場演出初期化
        AdmissionLoop,          //入場演出終了待ち
        TutotiralScene1,        //チュートリアル:戦闘何ページ目か
        BattleStart,            //VS
        BattleStartLoop,        //VS終了待ち
        TutotiralScene2,        //チュートリアル:メダル
        TutotiralScene3,        //チュートリアル:スキル
        TutotiralScene4,        //チュートリアル:オートイフェクト
        TutotiralScene5,
        TutotiralScene6,        //チュートリアル:ポジション
        TutotiralScene7,        //チュートリアル:ポジションフェクト
        TutotiralScene8,
        TutotiralScene9,        //チュートリアル:シーン狼
        TutotiralScene10,       //チュートリアル:狼エフェクト
        TutotiralScene11,
        TutotiralScene12,
        TutotiralScene13,       //チュートリアル:ポイント
        TutotiralScene14,       //チュートリアル:ポイントエフェクト1
        TutotiralScene15,       //チュートリアル:ポイントエフェクト2
        TutotiralScene16,
        TutotiralScene17,       //チュートリアル:終了
        FormationText,          //敵陣形エフェクト
        EnemyEffectLoadWait,    //敵の使用スキルが被っていた時のための遅延
        LoadFirstResource,      //最初だけ読み込むリソース
        LoadFirstResourceWait,  //最初だけ読み込むリソース
        KerberosEvent,          //ケルベロスイベント
        PlayerMedalEnable,      //メダルの上にあるアイコンの有効化（フェードイン）
        MainLoop,               //BATTLE
        WorldDownfall,          //世界崩壊演出
        RaptureInit,            //撤退演出（リザルト）
        RaptureLoop,            //演出待ち（リザルト）
        NextWave,               //次のウェーブのために必要な初期化
        AdvanceInit,            //進行演出初期化
        AdvanceLoop,            //進行演出終了待ち
        VictoryInit,            //勝利通知
        VictoryLoop,            //リザルト待ち
        WhiteOutInit,           //ホワイトアウト初期化
        WhiteOutLoop,           //ホワイトアウト終了待ち
        WhiteOutEnd,            //ホワイトアウト終了
        WaveRun,                //次のウェーブのキャラクターを入場
        ContinueInit,           //コンティニュー初期化押下後
        ContinueLoop,           //コンティニュー終了待ち
        ContinueAnimWait,       //蘇生演出終了後
        FailedInit,             //失敗通知
        FailedAd,               //広告
        FailedLoop,             //結果画面終了待ち
        FailedEnd,              //結果画面終了
        Pause,                  //ポーズ
        PauseLoop,
        GameOverInit,           //ゲームオーバー初期化
        GameOverLoop,           //ゲームオーバー終了待ち
        ForceClear,
        MaxLength,
    }

    /// <summary>
    /// Wraps one manageFunction delegate so that taskTable can hold one delegate per MainState
    /// value; an entry that is never assigned stays null.
    /// </summary>
    public struct funcArray
    {
        public manageFunction funcTable;
    }

    /// <summary>
    /// Update copies this into Time.timeScale every frame, so every scaled timer here (wait, timer,
    /// WaitForSeconds) runs faster at higher speeds; at 2, the two-second boss warning takes about
    /// one real second.
    /// </summary>
    [NonSerialized]
    public int battleSpeed = 1;
    public AppData appData;

    /// <summary>
    /// Set only by ResourceLoad in debug builds when a path cannot be loaded.
    /// </summary>
    private string errorMessage = string.Empty;

    public delegate void manageFunction();   // デリゲート型manageFunction宣言

    /// <summary>
    /// Indexed by (int)mainState in Update and sized to MaxLength in Start.
    /// </summary>
    protected funcArray[] taskTable;       // デリゲート型配列宣言
    /// <summary>
    /// time, fps and lastFPS form the one-second frame counter used by Performance;
    /// PerformanceCount and PerformanceFlg record how many windows reached 30 frames and whether
    /// the frame rate has already been raised to 60.
    /// </summary>
    public float time = 0;
    public int fps = 0;
    public int lastFPS = 0;
    public int PerformanceCount = 0;
    public bool PerformanceFlg = false;
    /// <summary>
    /// Set to true by IsEnemyEffectLoad once the enemy effects have loaded; the debug FPS button
    /// shows it as a circle or a cross.
    /// </summary>
    public bool isEnemyEffect = false;

    /// <summary>
    /// playerUnit and playerSpine are built once by CreatePlayer at wave 0 and kept across waves;
    /// the same index in both arrays refers to the same character.
    /// </summary>
    public GameObject[] playerUnit;         //プレイヤリストのユニットのゲームオブジェクトが代入される
    /// <summary>
    /// enemyUnit and enemySpine are reallocated for every wave by CreateEnemyInstance and filled by
    /// CreateEnemy, again pairing by index.
    /// </summary>
    public GameObject[] enemyUnit;          //敵リストのユニットのゲームオブジェクトが代入される
    public SpineChara[] playerSpine;        //プレイヤリストのユニットのSpine
    public SpineChara[] enemySpine;         //敵リストのユニットのSpine
    [HideInInspector]
    public GameObject objSSView;            //UIViewのオブジェクト
    public GameObject cutInCamera;          //ボス演出のカメラ
    public GameObject uiCamera;             //UI用の１枚絵カメラ
    public GameObject uiCanvas2;            //UI用の１枚絵キャンバス2
    public GameObject depthCamera;          //前後できる画像のカメラ
    public GameObject depthCanvasBG;        //前後できる画像のウィドウ用キャンバス
    public GameObject overlaySkillText;     //オーバレイスキル時のテキスト生成場所
    public GameObject objTextLoad;          //ロードテキストのインスタンス
    [HideInInspector]
    public GameObject objUIBlack;           //UIBlack
    [HideInInspector]
    public GameObject uiBlack;              //UIBlack
    public RectTransform rectTransFormCanvas2;//UI用の１枚絵キャンバス2のRectTransform
    [HideInInspector]
    public GoldItemView goldItemView;       //獲得Gやドロップ演出スクリプト
    [HideInInspector]
    public GameObject objPauseInst;            //ポーズボタンのインスタンス
    [HideInInspector]
    public Pause pause;                     //ポーズ画面の処理
    [HideInInspector]
    public GameObject objSpeedInst;            //倍速ボタンのインスタンス
    [HideInInspector]
    public Speed speed;                     //倍速ボタンの処理
    public InputManagerTerrain inputManagerTerrain; //メダルをタッチでふっ飛ばす処理
    public FormationBase playerFormation;   //自分の陣形
    public FormationBase enemyFormation;    //敵の陣形

    public DrawTerrainCellExtend drawTerrainCellExtend;//地形クラス
    /// <summary>
    /// One loader per enemy of the current wave; SpineAseetLoadWait waits until each reports
    /// isLoad, and CreateEnemy then instantiates enemy N from entry N.
    /// </summary>
    public AssetSpine[] assetEnemySpine;    //敵のアセット
    public AssetBGFile assetBGFile;         //BG

    [HideInInspector]
    public Resident resident;               //常駐クラス

    public MedalTapEffect medalTapEffect;   //軽量化用

    /// <summary>
    /// Used by VictoryLoop, which resets it to 0 on leaving; MainLoopEvent presets it to 1 to
    /// shorten that wait.
    /// </summary>
    public float timer = 0;                 //汎用的な使い方する時間
    /// <summary>
    /// Shared accumulator for BossWarningLoop and RaptureInit; each resets it to 0 when its wait
    /// ends, so the next user starts from zero.
    /// </summary>
    public float wait = 0;                  //getkeydownを回避する時間処理
    /// <summary>
    /// Zero-based index of the enemy group being fought; wave N means the Nth key of
    /// masterEnemyGroups in enumeration order, and RaptureLoop increments it.
    /// </summary>
    public int wave = 0;                    //現在攻めてるwave数
    /// <summary>
    /// Set by QuestStart to the number of enemy groups; victory follows once wave reaches this
    /// count.
    /// </summary>
    public int maxWave = 0;                 //攻め込むために必要なwave数
    /// <summary>
    /// Recomputed every MainLoop frame from isActionTowards and cleared in AdmissionInit.
    /// </summary>
    public bool someoneAction = false;      //誰かがスキルを発動している
    public bool skillReservation = false;   //スキル発動の予約がある（発動後trueになってもいい）
    /// <summary>
    /// Set by CreateEnemy when any enemy of a wave is a boss; nothing in this class sets it back to
    /// false, so later waves keep the boss handling.
    /// </summary>
    public bool isBossBattle = false;       //ボス戦
    /// <summary>
    /// Set by the quest-start response callback; EnemyEffectLoadWait holds the flow until it is
    /// true.
    /// </summary>
    public bool isQuestStart = false;       //quest/start/が完了している
    /// <summary>
    /// Set in Start for two fixed area/quest pairs; it selects the rival BGM, the KerberosEvent
    /// step and the half-HP shortcut in MainLoopEvent.
    /// </summary>
    public bool isKerberosEvent = false;    //ケルベロス戦
    /// <summary>
    /// isAdOpen and isAdClose are set only by the ADG callbacks at the end of the class.
    /// </summary>
    public bool isAdOpen = false;           //広告が開いたことを表す変数
    public bool isAdClose = false;          //広告が閉まったことを表す変数

    /// <summary>
    /// Static; when it is not null, OnGUI shows it as a full-width bar in debug builds.
    /// </summary>
    public static string assetErrorMessage;

    //複数ある場面を回想用で見やすくする
    public static float battleQuestRequest = 0f;
    /// <summary>
    /// Static timestamp; Awake logs the time elapsed between it and Awake.
    /// </summary>
    public static float changeSecneToAwakeTime = 0;

    /// <summary>
    /// 戦闘開始からの経過時間
    /// </summary>
    float battleSetUpTime = 0;

    /// <summary>
    /// Current step; Update dispatches on it once per frame.
    /// </summary>
    [HideInInspector]
    public MainState mainState = MainState.QuestStart;       //現在のメインステート

    /// <summary>
    /// Set from prologueState in Awake; when true, Awake removes this component and OnGUI draws
    /// nothing.
    /// </summary>
    public bool isTutoFlg = false; //true時はチュートリアルを呼び出す


    /// <summary>
    /// Set when the debug FPS button is pressed; from then on OnGUI returns at once for the rest of
    /// this Manager's life.
    /// </summary>
    private bool isOnGuiOff; //true時はOnGUI処理をスキップ
    public Dictionary<string, object> dicSpark = new Dictionary<string, object>();
    public static bool isNoSpark = false;

    /// <summary>
    /// Screen size captured by SetResolution so that ResetResolution can restore it in Term.
    /// </summary>
    private int screenWidth;
    private int screenHeight;

    /// <summary>
    /// Loads path from Resources and returns the result of a second load of the same path. On a
    /// miss in a non-debug build it returns the null at once. In a debug build it first records
    /// errorMessage and logs, then still returns the second load, which is null as well.
    /// </summary>
    public T ResourceLoad<T>( string path ) where T : UnityEngine.Object
    {
        T obj = UnityEngine.Resources.Load<T>(path);

        if (obj == null)
        {
            if (Debug.isDebugBuild)
            {
                errorMessage = string.Format("存在しないリソース {0} を読み込みました。", path);
                Debug.Log(string.Format("存在しないリソース {0} を読み込みました。", path));
            }
            else
            {
                return obj;
            }
        }

        return UnityEngine.Resources.Load<T>(path);
    }
    //コードの整合性を優先
    public GameObject ResourceLoad(string path)
    {
        // Non-generic variant with the same miss handling; the explicit cast throws
        // InvalidCastException if path names an asset that is not a GameObject, while a null
        // result passes through.
        GameObject obj = (GameObject)UnityEngine.Resources.Load(path);

        if (obj == null)
        {
            if (Debug.isDebugBuild)
            {
                errorMessage = string.Format( "存在しないリソース {0} を読み込みました。", path );
                Debug.Log(string.Format("存在しないリソース {0} を読み込みました。", path));
            }
            else
            {
                return obj;
            }
        }

        return (GameObject)UnityEngine.Resources.Load(path);
    }

    // Use this for initialization
    void Awake()
    {
        // Marks the start of the battle setup; AdmissionInit logs the time elapsed from here.
        battleSetUpTime = Time.time;
        AppDebug.Log(string.Format("TIMETEST: changeScene->Awake {0}", (Time.time - changeSecneToAwakeTime).ToString()));
        isNoSpark = false;

        appData = VariableManager.appData;

        // Keeps the screen from dimming during battle.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        isTutoFlg = false;

        //チュートリアルの始まり
        if (PlayerPrefs.GetInt("prologueState", -1) == 3)
        {
            isTutoFlg = true;
        }

        // prologueState 3 selects the tutorial path, with -1 as the default when the key is
        // absent: this Manager adds KerberosBattle, destroys itself and skips all the battle setup
        // below.
        if (isTutoFlg)
        {
            //チュートリアル中だけケルベロセンサーを追加
            if (PlayerPrefs.GetInt("prologueState", -1) == 3)
            {
                gameObject.AddComponent<KerberosBattle>();
            }
            GameObject.Destroy(this);
            return;
        }
        // vSync is turned off so that targetFrameRate takes effect; it starts at 30, and
        // Performance may raise it to 60.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 30;

        // Without appData the rest of setup is skipped, and Update also returns early on every
        // frame.
        if (appData == null)
        {
            return;
        }

        // Reuses an existing result object but resets rating to 3 and exp and gold to 0; creates a
        // new one when none exists.
        if (appData.battleResult != null)
        {
            appData.battleResult.rating = 3;
            appData.battleResult.exp = 0;
            appData.battleResult.gold = 0;
        }
        else
        {
            appData.battleResult = new BattleResult();
        }

        SPFX.SPFXSystem.Initialize();

        // Resident and MedalTapEffect are helper components on this GameObject that get a back
        // reference to this Manager; resident.loadResidentResource runs at the end of Awake.
        resident = gameObject.AddComponent<Resident>();
        resident.manager = this;

        medalTapEffect = gameObject.AddComponent<MedalTapEffect>();
        medalTapEffect.manager = this;

        SoundManager.Load();

        WebAPIProcess.Load(gameObject);

        // Creates a fresh VariableManager object and presets the next scene to Result; the failure
        // and abort paths overwrite it with QuestSelect before changing scene.
        GameObject varManagerObject = new GameObject("VariableManager");
        varManagerObject.AddComponent<VariableManager>();
        VariableManager.appMainCurrentScene = AppMain.Scene.Result;


        // Logs each selected medal id and position code.
        for (int loop = 0; loop < appData.battleBridge.Count; loop++)
        {
            BattleBridge battleBridgeTemp = (BattleBridge)appData.battleBridge[loop];
            Debug.Log(string.Empty + battleBridgeTemp.medalId);
            Debug.Log(string.Empty + battleBridgeTemp.position);
        }

        // SetResolution has to run before Term calls ResetResolution, and InitUICanvas has to run
        // before anything uses uiCanvas2 or depthCanvasBG, such as the MedalIconBG instance below.
        SetResolution();
        InitUICanvas();

        //スクリーンショット表示画面
        objSSView = (gameObject.transform.Find("WebAPIProcess").Find("View2D")).gameObject;

        //最初はｽｸﾘｰﾝｼｮｯﾄ取得のため、サイズを消す。
        gameObject.transform.Find("WebAPIProcess").localScale = new Vector3(0, 0, 0);

        // The WebAPIProcess child is found by name (a missing child makes the chained Find throw)
        // and scaled to zero. Its View2D child becomes objSSView, which the quest-start callback
        // deactivates and WhiteOutInit activates again. MedalIconBG is then parented with
        // worldPositionStays false, so it keeps its prefab-local layout.
        var medalIconBG = AppMain.GetInstance().ResourceLoad("prefab/BattleUI/MedalIconBG");
        var obj = Instantiate(medalIconBG);
        obj.transform.SetParent(depthCanvasBG.transform, false);
        obj.name = "MedalIconBG";

        resident.loadResidentResource();

        // Starts the shared wait accumulator from zero.
        wait = 0;
    }

    // Use this for initialization
    void Start()
    {
        // Debug builds start the FPS window at the current level time; otherwise time stays 0.
        if (Debug.isDebugBuild)
        {
            time = Time.timeSinceLevelLoad;
        }



        // With no enemy groups there is no battle: the flow goes back to the quest-select scene,
        // parks in the empty FailedEnd step and runs Term.
        if (appData.masterEnemyGroups.Count == 0)
        {
            VariableManager.appMainCurrentScene = AppMain.Scene.QuestSelect;
            StartCoroutine(ChangeSceneCoroutine("Main"));
            mainState = MainState.FailedEnd;
            Term();
            return;
        }

        // playBgmContinue is consumed once: when it is set, the current BGM keeps playing and the
        // flag is cleared; otherwise track "03" starts looping.
        if (VariableManager.playBgmContinue)
        {
            VariableManager.playBgmContinue = false;
        }
        else
        {
            SoundManager.GetInstance().PlayBGM("03", 0f, true);
        }

        // テーブル初期化
        taskTable = new funcArray[(int)MainState.MaxLength];
        // Indices are literals and must match the MainState values. 7, 10 to 25 (the tutorial
        // steps) and 33 (WorldDownfall) get no delegate, so mainState must not hold those values
        // while Update runs.
        taskTable[0].funcTable = QuestStart;                //WebAPI/Users/Quest/Start/
        taskTable[1].funcTable = SpineAseetLoad;            //敵のアセットBundleを読み込んでインスタンス
        taskTable[2].funcTable = SpineAseetLoadWait;        //アセット読み込みを待つ
        taskTable[3].funcTable = BossWarning;               //ボス警告のための初期化
        taskTable[4].funcTable = BossWarningLoop;           //ボス警告
        taskTable[5].funcTable = AdmissionInit;             //登場演出の初期化
        taskTable[6].funcTable = AdmissionLoop;             //登場演出
        taskTable[8].funcTable = BattleStart;               //戦闘開始演出の初期化
        taskTable[9].funcTable = BattleStartLoop;           //戦闘開始演出
        taskTable[26].funcTable = FormationText;            //敵陣形テキスト
        taskTable[27].funcTable = EnemyEffectLoadWait;
        taskTable[28].funcTable = LoadFirstResource;        //最初のみ読み込むリソースをここで読む
        taskTable[29].funcTable = LoadFirstResourceWait;
        taskTable[30].funcTable = KerberosEvent;            //ケルベロスイベント
        taskTable[31].funcTable = PlayerMedalEnable;        //プレイヤリストのメダルの上にアイコンを作る
        taskTable[32].funcTable = MainLoop;                 //戦闘
        taskTable[34].funcTable = RaptureInit;              //撤退演出初期化（リザルト）
        taskTable[35].funcTable = RaptureLoop;              //撤退演出待ち（リザルト）
        taskTable[36].funcTable = NextWave;                 // 次のウエーブのために必要な初期化をする
        taskTable[37].funcTable = AdvanceInit;              //進行演出初期化
        taskTable[38].funcTable = AdvanceLoop;              //進行演出終了待ち
        taskTable[39].funcTable = VictoryInit;              //勝利通知
        taskTable[40].funcTable = VictoryLoop;              //リザルト画面待ち
        taskTable[41].funcTable = WhiteOutInit;             //ホワイトアウトの演出、フィーバーポイントの加算を表示後に
        taskTable[42].funcTable = WhiteOutLoop;             //ホワイトアウト演出中
        taskTable[43].funcTable = WhiteOutEnd;              //api/users/のwin/かfailedを呼んで取得後にシーン遷移状態になったときに
        taskTable[44].funcTable = WaveRun;                  //次のwaveのキャラクターを走らせる
        taskTable[45].funcTable = ContinueInit;             //コンティニュー初期化
        taskTable[46].funcTable = ContinueLoop;             //コンティニュー待ち
        taskTable[47].funcTable = ContinueAnimWait;         //蘇生を待つ
        taskTable[48].funcTable = FailedInit;               //失敗演出初期化
        taskTable[49].funcTable = FailedAd;                 //広告を差し込む
        taskTable[50].funcTable = FailedLoop;               //結果待ち終了待ち
        taskTable[51].funcTable = FailedEnd;                //リザルトに行く直前の描写を止める
        taskTable[52].funcTable = Pause;                    //ポーズボタン処理
        taskTable[53].funcTable = PauseLoop;                //ポーズ中の処理
        taskTable[54].funcTable = GameOverInit;             //ゲームオーバーの初期化
        taskTable[55].funcTable = GameOverLoop;             //ゲームオーバー
        taskTable[56].funcTable = ForceClear;               //デバッグ最後まで倒すコマンドが押されたら処理継続


        mainState = MainState.QuestStart;

        // nextTime starts one second ahead for the frame counter in Update.
        nextTime = Time.time + 1.0f;

        // goldItemView has to exist before the quest-start response arrives, because the callback
        // writes its rates; the request is only sent on the first Update, after Start.
        goldItemView = gameObject.AddComponent<GoldItemView>();
        goldItemView.manager = this;

        inputManagerTerrain = gameObject.AddComponent<InputManagerTerrain>();
        inputManagerTerrain.manager = this;

        //ロードを待った際の暗転
        objUIBlack = ResourceLoad("prefab/BattleUI/UIBlack");

        // The UIBlack prefab is kept in objUIBlack and its instance, named "Develop", is parented
        // to uiCanvas2 as uiBlack.
        uiBlack = UnityEngine.Object.Instantiate(objUIBlack) as GameObject;
        uiBlack.name = "Develop";
        uiBlack.transform.SetParent(uiCanvas2.transform, false);

        // Two fixed area/quest pairs turn on the Kerberos event.
        if (appData.battleResult.areaId == 7 && appData.battleResult.questId == 36)
        {
            isKerberosEvent = true;
        }
        else if (appData.battleResult.areaId == 13 && appData.battleResult.questId == 67)
        {
            isKerberosEvent = true;
        }
    }

    // Update is called once per frame
    void Update()
    {

        // Performance runs even without appData, so the frame-rate adjustment keeps counting.
        Performance();

        if ( appData == null )
        {
            return;
        }
        // Exactly one step delegate runs per frame; a step that sets mainState does not run the
        // next step until the following frame.
        Time.timeScale = battleSpeed;
        //enumを配列番号として扱えるのは知らなかった。
        taskTable[(int)mainState].funcTable();


        // frameCount counts frames within the current second; nextTime moves forward by one second
        // at each crossing instead of being reset to Time.time.
        frameCount++;
        if (Time.time >= nextTime)
        {
            frameCount = 0;
            nextTime += 1.0f;
        }
    }

    /// <summary>
    /// Has no body; every scene change in this class goes through ChangeSceneCoroutine instead.
    /// </summary>
    public void ChangeScene(string levelName)   //メソッド化　AppData引継ぎ
    {
    }

    /// <summary>
    /// Clears AppMain's scene history, forces a garbage collection, waits for unused assets to
    /// unload, then loads levelName asynchronously and polls every frame until it is done.
    /// Afterwards it hands appData to VariableManager and reports the scene held in
    /// VariableManager.appMainCurrentScene, so callers set that scene before starting this
    /// coroutine.
    /// </summary>
    protected IEnumerator ChangeSceneCoroutine(string levelName)
    {
        AppMain.GetInstance().ClearSceneHistory();
        GC.Collect();

        yield return Resources.UnloadUnusedAssets();

        AsyncOperation async = Application.LoadLevelAsync(levelName);

        while (!async.isDone)
        {
            yield return new WaitForSeconds(0f);
        }

        VariableManager.appData = appData;

        OnContentEnter(VariableManager.appMainCurrentScene.ToString());

        yield return async;
    }

    /*
     * Send google analytics request each time we changed to new level.
     */
    protected void OnContentEnter(string scene)
    {
        // Sends a screen hit named "scene-" plus the scene name, for example "scene-Result";
        // nothing is sent when no analytics instance exists.
        GoogleUniversalAnalytics GUA = GoogleUniversalAnalytics.Instance;

        if (GUA != null)
        {
            GUA.sendAppScreenHit("scene-" + scene);
        }
    }

    /// <summary>
    /// Pause step: acts only when a FailedAny component is present, showing the interstitial ad
    /// once and clearing isAdView; it never changes mainState itself.
    /// </summary>
    private void Pause()
    {
        FailedAny failedAny = gameObject.GetComponent<FailedAny>();
        if (failedAny != null)
        {
            if (failedAny.isAdView)
            {
                WebAPIProcess.GetInstance().DisableLoadingView();
                ADGUnitySDK.showInterADG();
                ADGUnitySDK.hideStatusBar();
                failedAny.isAdView = false;
            }
            return;
        }
    }

    private void PauseLoop()
    {
        // Waits while FailedAny exists, then returns to quest select; mainState moves to the empty
        // FailedEnd step, so the scene change starts only once.
        if ((bool)gameObject.GetComponent<FailedAny>())
        {
            return;
        }

        VariableManager.appMainCurrentScene = AppMain.Scene.QuestSelect;

        StartCoroutine(ChangeSceneCoroutine("Main"));
        Term();
        mainState = MainState.FailedEnd;
    }

    protected void QuestStart()
    {
        // Builds the quest-start request from the current area and quest and the ids of every
        // enemy group.
        WebAPI.Users.Quest.Start.POST request = new WebAPI.Users.Quest.Start.POST();

        request.areaId = (int)appData.battleResult.areaId;
        request.questId = (int)appData.battleResult.questId;

        // enemyIds follows the key enumeration order of masterEnemyGroups, and the local counter
        // ends at the group count: three groups give maxWave 3 and three ids. The same order
        // decides which group is wave N in CreateEnemyInstance and CreateEnemy.
        long[] enemyIds = new long[appData.masterEnemyGroups.Count];
        int wave = 0;

        foreach (long key in appData.masterEnemyGroups.Keys)
        {
            enemyIds[wave] = appData.masterEnemyGroups[key].id;
            wave++;
        }
        maxWave = wave;

        request.enemyGroupIds = enemyIds;
        appData.battleResult.enemyGroupIds = enemyIds;


        // Runs whenever the response arrives, possibly many frames later; the state machine waits
        // for it in EnemyEffectLoadWait through isQuestStart, not here.
        request.onFinished = delegate (WebAPI.Base api)
        {
            //値をもらったので初期化処理を行ことが可能になった
            objSSView.SetActive(false);
            WebAPI.Users.Quest.Start.POST res = (WebAPI.Users.Quest.Start.POST)api;
            goldItemView.dropMedalRate = res.dropMedalRate;
            goldItemView.expRate = res.expRate;

            isQuestStart = true;
        };


        WebAPIProcess.GetInstance().Begin(request, 0f);

        // Moves on at once, so enemy asset loading overlaps the request.
        mainState = MainState.SpineAseetLoad;

        // Shows the loading text over the UI canvas.
        objTextLoad = (GameObject)Instantiate(Resources.Load("Prefab/BattleUI/TextLoading"));
        objTextLoad.transform.SetParent(uiCanvas2.transform, false);
    }

    protected void SpineAseetLoad()
    {
        // CreateEnemyInstance only starts the loaders; instantiation waits for SpineAseetLoadWait.
        CreateEnemyInstance();

        mainState = MainState.SpineAseetLoadWait;

    }

    protected void SpineAseetLoadWait()
    {
        // Waits until every player Spine asset named in battleBridge and every enemy loader
        // reports ready; one unfinished asset keeps the step unchanged for this frame.
        for (int count = 0; count < appData.battleBridge.Count; count++)
        {
            if (!appData.battleBridge[count].isAssetSpinePlayer)
            {
                return;
            }
        }

        for (int count = 0; count < assetEnemySpine.Length; count++)
        {
            if (!assetEnemySpine[count].isLoad)
            {
                //敵のデータが準備が整ってないので何もしない
                return;
            }
        }

        // CreatePlayer (which acts only at wave 0) runs before CreateEnemy, because CreateEnemy
        // passes playerFormation to the terrain drawer.
        CreatePlayer();
        CreateEnemy();

        // Boss waves go through the warning first.
        mainState = isBossBattle ? MainState.BossWarning : MainState.AdmissionInit;
    }

    protected void BossWarning()
    {
        // Adds the BossWarning component; the next step waits a fixed time rather than for the
        // component to remove itself.
        BossWarning bossWarning = gameObject.AddComponent<BossWarning>();
        bossWarning.manager = this;
        mainState = MainState.BossWarningLoop;
    }

    protected void BossWarningLoop()
    {
        // Accumulates scaled time: at battleSpeed 1 and 30 fps, wait passes 2.0 after about 60
        // frames.
        wait += Time.deltaTime;

        if (wait < 2.0f)
        {
            return;
        }

        wait = 0;
        if(isKerberosEvent)
        {
            SoundManager.GetInstance().PlayBGM("battle_rival", 1f, true);
        }
        else {
            SoundManager.GetInstance().PlayBGM("battle_boss", 1f, true);
        }
        mainState = MainState.AdmissionInit;
    }

    protected void AdmissionInit()
    {
        assetBGFile = gameObject.AddComponent<AssetBGFile>();
        // The background is the first field file name of the current wave for this quest, with
        // ".png" appended; a name X becomes "X.png".
        assetBGFile.pngFileName = string.Format("{0}.png", appData.masterQuests[appData.battleResult.questId].fieldFileNames[wave][0]);
        //背景とBattlePositionTableのための初期化

        mainState = MainState.AdmissionLoop;
        // Both skill flags are cleared at the start of each wave's entrance.
        someoneAction = false;      // スキル発動制御用で初期化
        skillReservation = false;   // スキル発動制御用で初期化
        // Admission gets the background loader; AdmissionLoop waits both for that load and for
        // Admission to remove itself.
        Admission admission = gameObject.AddComponent<Admission>();
        admission.manager = this;
        admission.assetBGFile = assetBGFile;
        AppDebug.Log(string.Format("TIMETEST: Awake->AdmissoinInit {0}", (Time.time - battleSetUpTime).ToString()));

    }

    protected void AdmissionLoop()
    {
        //アセット読み込んでいないので生成処理なし
        if (!assetBGFile.GetLoad())
        {
            return;
        }

        if (gameObject.GetComponent<Admission>())
        {
            return;
        }

        // The background loader is released once the background is in place.
        assetBGFile.Term();

        // Player gauges are set up only on the first wave because players persist across waves;
        // enemy gauges are set on every wave.
        if (wave == 0)
        {
            for (int loop = 0; loop < playerSpine.Length; loop++)
            {
                playerSpine[loop].setHpAndATBGauge();
            }
        }

        for (int loop = 0; loop < enemySpine.Length; loop++)
        {
            enemySpine[loop].setHpAndATBGauge();
        }
        // Only living players get a random wait.
        for (int loop = 0; loop < playerSpine.Length; loop++)
        {
            if (!playerSpine[loop].isDead)
                playerSpine[loop].SetRandamWait();
        }
        // Boss waves skip the VS step. The Kerberos event then overrides either choice and makes
        // enemy 0 invulnerable while the KerberosEvent component runs.
        mainState = isBossBattle ? MainState.EnemyEffectLoadWait : MainState.BattleStart;

        if (isKerberosEvent)
        {
            KerberosEvent kerberosEvent = gameObject.AddComponent<KerberosEvent>();
            kerberosEvent.spineChara = enemySpine[0];
            enemySpine[0].invulnerability = true;
            mainState = MainState.KerberosEvent;
        }
    }
    /// <summary>
    /// Tutorial step with no body; it has no entry in taskTable.
    /// </summary>
    protected void TutotiralScene1()
    {
    }

    protected void BattleStart()
    {

        // BattleStart gets the wave number, and BattleStartLoop waits for it to remove itself
        // before moving to EnemyEffectLoadWait.
        BattleStart objBS = gameObject.AddComponent<BattleStart>();
        objBS.manager = this;
        objBS.wave = wave;

        mainState = MainState.BattleStartLoop;
    }

    protected void BattleStartLoop()
    {
        if (gameObject.GetComponent<BattleStart>())
        {
            return;
        }

        mainState = MainState.EnemyEffectLoadWait;
    }

    protected void FormationText()
    {
        // FormationText runs on its own; the state moves on without waiting for it.
        FormationText ft = gameObject.AddComponent<FormationText>();
        ft.manager = this;
        mainState = MainState.PlayerMedalEnable;
    }

    protected void EnemyEffectLoadWait()
    {
        // Needs both every enemy effect loaded and the quest-start response. Wave 0 then goes
        // through the one-time resource load, and later waves go straight to FormationText.
        if (!IsEnemyEffectLoad())
        {
            Debug.Log("IsEnemyEffectLoad() FALSE");
            return;
        }

        if (!isQuestStart)
        {
            Debug.Log(string.Format("WebAPI/Users/Quest/Start/のレスポンスを待っています:{0}", Time.frameCount));
            return;
        }

        if (wave == 0)
        {
            mainState = MainState.LoadFirstResource;
        }
        else
        {
            mainState = MainState.FormationText;
        }
    }

    protected void LoadFirstResource()
    {
        // FullName is "Manager" only for this exact class, so derived classes get no pause or
        // speed buttons.
        if (GetType().FullName == "Manager")
        {
            //三枚画像のポーズボタン
            GameObject objPause = (GameObject)ResourceLoad("prefab/BattleUI/Pause");
            objPauseInst = (GameObject)Instantiate(objPause);
            objPauseInst.transform.SetParent(uiCanvas2.transform, false);
            pause = objPauseInst.GetComponent<Pause>();
            pause.manager = this;
            //三枚画像の倍速ボタン
            GameObject objSpeed = (GameObject)ResourceLoad("prefab/BattleUI/Speed");
            objSpeedInst = (GameObject)Instantiate(objSpeed);
            objSpeedInst.transform.SetParent(uiCanvas2.transform, false);
            speed = objSpeedInst.GetComponent<Speed>();
            speed.manager = this;
        }
        //獲得Gやドロップ演出スクリプト
        goldItemView.drawBonusIcon();
        //数字画像
        resident.loadDamageNumber();

        // Bonus icons, damage digit images and medal icons are created only once, on the first
        // wave; CreateMedalIcon sets each player's medalIcon, which the next step checks.
        CreateMedalIcon();

        mainState = MainState.LoadFirstResourceWait;
    }

    protected void LoadFirstResourceWait()
    {
        // Waits until every player's medal icon has its image.
        for (int loop = 0; loop < playerSpine.Length; ++loop)
        {
            if (playerSpine[loop].medalIcon.imageMedal == null)
            {
                return;
            }
        }

        mainState = MainState.FormationText;
    }

    protected void KerberosEvent()
    {
        // Waits for the KerberosEvent component to remove itself, then rejoins the normal flow at
        // EnemyEffectLoadWait.
        if ((bool)gameObject.GetComponent<KerberosEvent>())
        {
            return;
        }

        mainState = MainState.EnemyEffectLoadWait;
    }

    protected void PlayerMedalEnable()
    {
        // Only living players' icons fade in, over 0.24 s, while every player's skill gauge is
        // enabled, including the gauges of dead players.
        for (int loop = 0; loop < playerSpine.Length; loop++)
        {
            if (!playerSpine[loop].isDead)
                playerSpine[loop].medalIcon.FadeIn(0.24f);
        }
        for (int loop = 0; loop < playerSpine.Length; loop++)
        {
            SkillGauge sGauge = playerSpine[loop].gameObject.GetComponent<SkillGauge>();

            //暗転演出
            sGauge.EnableAccumulateEffect(0.24f);
            //ゲージの増減
            sGauge.EnableSkillGauge();
        }

        mainState = MainState.MainLoop;
    }

    // ★戦闘中★
    protected void MainLoop()
    {
        // While paused, no checks run and mainState stays at MainLoop.
        if (pause.isPause)
        {
            return;
        }

        // 攻撃、スキル発動チェック
        someoneAction = false;
        // someoneAction mirrors isActionTowards on every frame.
        if (isActionTowards())
        {
            someoneAction = true;
        }

        // 全滅状態か
        if (isAnnihilation(enemySpine))
        {
            // 敵全滅
            mainState = MainState.RaptureInit;
        }
        // Later checks overwrite earlier ones: if the enemies and the players are both wiped out
        // in the same frame, mainState ends as FailedInit.
        if (isBossSubjugation())
        {
            // ボス討伐
            mainState = MainState.RaptureInit;
        }
        if (isAnnihilation(playerSpine))
        {
            // プレイヤ全滅
            mainState = MainState.FailedInit;
        }

        //ケルベロセンサー
        if (isKerberosEvent)
        {
            // The Kerberos check runs last and may replace the result of the checks above with
            // VictoryLoop.
            MainLoopEvent();
        }
    }

    // 撤退画面開始
    protected void RaptureInit()
    {


        // Waits half a second of scaled time before the retreat begins, then resets wait.
        wait += Time.deltaTime;

        if (wait < 0.5f)
        {
            return;
        }

        wait = 0;
        // Formation and terrain helpers are ended here; CreateEnemy creates a new terrain drawer
        // for the next wave.
        if ( enemyFormation != null)
        {
            enemyFormation.Term();
        }

        if ( drawTerrainCellExtend != null )
        {
            drawTerrainCellExtend.Term();
        }

        // Medal icons and skill gauges fade out over 0.64 s.
        for (int loop = 0; loop < playerSpine.Length; loop++)
        {
            playerSpine[loop].medalIcon.FadeOut(0.64f);
        }
        for (int loop = 0; loop < playerSpine.Length; loop++)
        {
            SkillGauge sGauge = playerSpine[loop].gameObject.GetComponent<SkillGauge>();
            sGauge.DisableAccumulateEffect(0.64f);
            sGauge.DisableSkillGauge();
        }

        // Only players with hp above zero get a Rapture component; RaptureLoop waits until all of
        // them have removed it.
        for (int loop = 0; loop < playerSpine.Length; loop++)
        {
            if (playerSpine[loop].hp > 0)
            {
                Rapture objRapture = playerUnit[loop].AddComponent<Rapture>();
                objRapture.spineChara = playerSpine[loop];
            }
        }
        mainState = MainState.RaptureLoop;
    }

    // 撤退画面終了
    protected void RaptureLoop()
    {
        // Any Rapture still present holds this step, and so does an existing NextWave component.
        for (int loop = 0; loop < playerUnit.Length; loop++)
        {
            if (playerUnit[loop].GetComponent<Rapture>() != null)
            {
                return;
            }
        }

        if (gameObject.GetComponent<NextWave>() == null)
        {
            // wave advances before the enemy teardown: with maxWave 3, clearing wave index 2 gives
            // wave 3, which is not below maxWave, so victory follows.
            wave++;

            for (int loop = 0; loop < playerSpine.Length; loop++)
            {
                playerSpine[loop].setWaveEnd();
            }

            // Each enemy effect is ended only when its field is not null, because a null field
            // means that effect is absent.
            for (int loop = 0; loop < enemySpine.Length; loop++)
            {
                if (enemySpine[loop].attackEffect != null)
                {
                    enemySpine[loop].attackEffect.Term();
                }
                if (enemySpine[loop].shootEffect != null)
                {
                    enemySpine[loop].shootEffect.Term();
                }
            }
            for (int loop = 0; loop < enemySpine.Length; loop++)
            {
                if (enemySpine[loop].selfEffect != null)
                {
                    for (int loopE = 0; loopE < enemySpine[loop].selfEffect.Length; loopE++)
                    {
                        if (enemySpine[loop].selfEffect[loopE] != null)
                        {
                            enemySpine[loop].selfEffect[loopE].Term();
                        }
                    }
                }
            }
            for (int loop = 0; loop < enemySpine.Length; loop++)
            {
                if (enemySpine[loop].skillHitEffect != null)
                {
                    enemySpine[loop].skillHitEffect.Term();
                }
            }
            for (int loop = 0; loop < enemySpine.Length; loop++)
            {
                if (enemySpine[loop].auraEffect != null)
                {
                    enemySpine[loop].auraEffect.Term();
                }
            }
            // Enemy GameObjects are destroyed here; the arrays themselves are replaced by
            // CreateEnemyInstance for the next wave.
            for (int loop = 0; loop < enemyUnit.Length; loop++)
            {
                GameObject.Destroy(enemyUnit[loop]);
            }
            GC.Collect();

            if (wave < maxWave)
            {
                // Every player unit, dead or alive, gets a WaveRun component paired by index with
                // its SpineChara.
                for (int loop = 0; loop < playerUnit.Length; loop++)
                {
                    WaveRun objWaveRun = playerUnit[loop].AddComponent<WaveRun>();
                    objWaveRun.spineChara = playerSpine[loop];
                }

                mainState = MainState.AdvanceInit;
            }
            else
            {
                // The BGM fades out over one second before the victory step.
                SoundManager.GetInstance().StopBGM(1f);
                mainState = MainState.VictoryInit;
            }
        }
    }

    // 進行演出前
    protected void AdvanceInit()
    {
        // Adds the Advance component; AdvanceLoop waits for it to remove itself before moving to
        // NextWave.
        Advance advance = gameObject.AddComponent<Advance>();
        advance.manager = this;

        mainState = MainState.AdvanceLoop;
    }

    // 進行演出後
    protected void AdvanceLoop()
    {
        if (gameObject.GetComponent<Advance>())
        {
            return;
        }

        mainState = MainState.NextWave;
    }

    protected void NextWave()
    {
        // NextWave and WaveRun each take one frame. WaveRun calls setWaveStart on every player and
        // returns to SpineAseetLoad, which loads the next group's enemies while CreatePlayer skips
        // re-creating the players.
        mainState = MainState.WaveRun;

    }

    protected void WaveRun()
    {
        for (int loop = 0; loop < playerSpine.Length; loop++)
        {
            playerSpine[loop].setWaveStart();
        }

        mainState = MainState.SpineAseetLoad;

    }

    // 勝利終了演出前
    protected void VictoryInit()
    {
        // Ends the HP and ATB gauges found on each player unit and clears each CharaStatus before
        // Victory starts; playerUnit and playerSpine are walked with the same index.
        for (int loop = 0; loop < playerSpine.Length; loop++)
        {
            HpGauge hGauge = playerUnit[loop].GetComponent<HpGauge>();
            if ((bool)hGauge)
            {
                hGauge.Term();
            }

            AtbGauge aGauge = playerUnit[loop].GetComponent<AtbGauge>();
            if ((bool)aGauge)
            {
                aGauge.Term();
            }
        }
        for (int loop = 0; loop < playerSpine.Length; loop++)
        {
            playerSpine[loop].gameObject.GetComponent<CharaStatus>().Clean();
        }
        if (playerFormation != null)
        {
            playerFormation.Term();
        }

        // Victory receives the whole player array.
        Victory victory = gameObject.AddComponent<Victory>();
        victory.manager = this;
        victory.spineCharas = playerSpine;


        mainState = MainState.VictoryLoop;
    }

    // リザルト待ち
    protected void VictoryLoop()
    {
        // Waits for more than four scaled seconds; starting from the 1 that MainLoopEvent sets,
        // the wait is a little over three.
        timer += Time.deltaTime;
        if (timer > 4)
        {
            // Writes the battle results: gold from goldItemView, the user medal id of each player
            // slot in order, and the ids of the dropped medals and items.
            appData.battleResult.gold = goldItemView.goldNum;

            long[] longArray = new long[playerSpine.Length];

            //プレイヤの使っているメダルIDを変更
            for (int loop = 0; loop < playerSpine.Length; loop++)
            {
                longArray[loop] = playerSpine[loop].userMedalData.id;
            }
            appData.battleResult.userMedalIds = longArray;
            appData.battleResult.medalIds = goldItemView.getDropMedalIds();
            appData.battleResult.itemIds = goldItemView.getDropItemIds();

            // Player attack and self effects are ended, and timer goes back to 0 for any later
            // user.
            for (int loop = 0; loop < playerSpine.Length; loop++)
            {
                if (playerSpine[loop].attackEffect != null)
                {
                    playerSpine[loop].attackEffect.Term();
                }
            }
            for (int loop = 0; loop < playerSpine.Length; loop++)
            {
                if (playerSpine[loop].selfEffect != null)
                {
                    for (int loopE = 0; loopE < playerSpine[loop].selfEffect.Length; loopE++)
                    {
                        if (playerSpine[loop].selfEffect[loopE] != null)
                        {
                            playerSpine[loop].selfEffect[loopE].Term();
                        }
                    }
                }
            }

            timer = 0;
            mainState = MainState.WhiteOutInit;
        }
    }

    protected void WhiteOutInit()
    {
        // Adds WhiteOut and switches objSSView back on.
        WhiteOut whiteOut = gameObject.AddComponent<WhiteOut>();
        whiteOut.manager = this;
        objSSView.SetActive(true);

        mainState = MainState.WhiteOutLoop;
    }

    protected void WhiteOutLoop()
    {
        // Starts a new coroutine on every frame. The code before its first yield runs inside
        // StartCoroutine, so while WhiteOut exists each one ends at once. The first one that finds
        // WhiteOut gone sets mainState to WhiteOutEnd before it yields, so no further coroutine is
        // started.
        StartCoroutine(WhiteOutLoopCoroutine());
    }

    protected IEnumerator WhiteOutLoopCoroutine()
    {
        if (GetComponent<WhiteOut>())
        {
            // ホワイトアウト中
            yield break;
        }

        mainState = MainState.WhiteOutEnd;

        Victory victory = gameObject.GetComponent<Victory>();
        if (victory != null)
        {
            victory.Term();
        }

        // The quest's end drama file decides the next scene. With a name, its ".txt" asset bundle
        // is loaded and the callback picks Drama (with Result next) or Result; with a null or
        // empty name, the flow goes straight to Result.
        MasterQuestData masterQuest = appData.masterQuests[appData.battleResult.questId];

        appData.dramaScriptFilename = masterQuest.endDramaFileName;

        if (appData.dramaScriptFilename != null && appData.dramaScriptFilename.Length != 0)
        {
            yield return AssetLoadManager.Instance.LoadAssetBundle(
                string.Format("{0}.txt", appData.dramaScriptFilename)
                , typeof(UnityEngine.TextAsset)
                , true
                , delegate (string asset_name, UnityEngine.Object asset)
                {
                    // リードしたアセットをここで受け取る
                    if (appData.dramaScriptFilename != null && asset == null)
                    {
                        // A missing asset records the error on AppMain and leaves
                        // appMainCurrentScene unchanged.
                        AppMain.GetInstance().errorMessage = string.Format("存在しないリソース {0} を読み込みました。", appData.dramaScriptFilename);
                        Debug.Log(string.Format("存在しないリソース {0} を読み込みました。", appData.dramaScriptFilename));
                    }
                    else
                    {
                        TextAsset ta = asset as TextAsset;

                        if (appData.dramaScriptFilename == null || ta == null)
                        {
                            VariableManager.appMainCurrentScene = AppMain.Scene.Result;
                        }
                        else
                        {
                            appData.dramaNextScene = AppMain.Scene.Result;
                            VariableManager.appMainCurrentScene = AppMain.Scene.Drama;
                        }
                    }

                    // Every callback path changes scene and runs Term.
                    StartCoroutine(ChangeSceneCoroutine("Main"));
                    Term();
                    mainState = MainState.WhiteOutEnd;
                }
            );
        }
        else
        {
            VariableManager.appMainCurrentScene = AppMain.Scene.Result;
            StartCoroutine(ChangeSceneCoroutine("Main"));
            Term();
            mainState = MainState.WhiteOutEnd;
        }
    }

    /// <summary>
    /// Has no body; it holds the state machine while the scene changes.
    /// </summary>
    protected void WhiteOutEnd()
    {

    }

    protected void ContinueInit()
    {
        // Adds the Continue component; ContinueLoop waits for it to remove itself.
        Continue obj = gameObject.AddComponent<Continue>();

        mainState = MainState.ContinueLoop;
    }

    protected void ContinueLoop()
    {
        if (gameObject.GetComponent<Continue>())
        {
            return;
        }

        // Revives every player to full HP, clears both dead flags and shows the renderer again.
        for (int loop = 0; loop < playerSpine.Length; loop++)
        {
            playerSpine[loop].hp = playerSpine[loop].maxHp;
            playerSpine[loop].isDead = false;
            playerSpine[loop].isEndDeadAnimation = false;
            playerSpine[loop].gameObject.GetComponent<UnityEngine.Renderer>().enabled = true;

            // HpGauge and AtbGauge are added to the Manager's own GameObject, one pair per player,
            // each bound to that player's SpineChara.
            HpGauge hGauge = gameObject.AddComponent<HpGauge>();
            hGauge.manager = this;
            hGauge.spineChara = playerSpine[loop];

            AtbGauge aGauge = gameObject.AddComponent<AtbGauge>();
            aGauge.manager = this;
            aGauge.spineChara = playerSpine[loop];
        }

        // ContinueAnimWait has no body; the ContinueAnim coroutine sets MainLoop after the revival
        // animation.
        mainState = MainState.ContinueAnimWait;
        StartCoroutine(ContinueAnim());
    }

    protected void FailedInit()
    {
        // Failed receives this Manager, and FailedAd starts polling it on the next frame.
        Failed failed = gameObject.AddComponent<Failed>();
        failed.manager = this;
        mainState = MainState.FailedAd;
    }

    protected void FailedAd()
    {
        // Waits until the failure screen asks for an ad before showing it. With no ad received, Failed
        // ends without asking: FailedLoop then sees it gone.
        if (gameObject.GetComponent<Failed>() == null)
        {
            mainState = MainState.FailedLoop;
            return;
        }
        if (!gameObject.GetComponent<Failed>().isAdView)
        {
            return;
        }

        // Hides the loading view before showing the interstitial, then moves on to wait for Failed
        // to remove itself.
        WebAPIProcess.GetInstance().DisableLoadingView();

        ADGUnitySDK.showInterADG();
        ADGUnitySDK.hideStatusBar();

        mainState = MainState.FailedLoop;
    }

    protected void FailedLoop()
    {
        // Once Failed has removed itself, the flow returns to quest select and parks in FailedEnd.
        if (gameObject.GetComponent<Failed>())
        {
            return;
        }

        VariableManager.appMainCurrentScene = AppMain.Scene.QuestSelect;

        StartCoroutine(ChangeSceneCoroutine("Main"));
        mainState = MainState.FailedEnd;
        Term();
    }

    /// <summary>
    /// Terminal step with no body, reached from Start, PauseLoop and FailedLoop once a scene change
    /// has begun.
    /// </summary>
    protected void FailedEnd()
    {

    }

    /// <summary>
    /// ContinueAnimWait, GameOverInit and GameOverLoop have empty bodies.
    /// </summary>
    protected void ContinueAnimWait()
    {
    }

    protected void GameOverInit()
    {
    }

    protected void GameOverLoop()
    {
    }

    private void ForceClear()
    {
        // Debug clear: waits for the ForceClear component to remove itself, then goes through the
        // normal retreat.
        if ((bool)gameObject.GetComponent<ForceClear>())
        {
            return;
        }

        mainState = MainState.RaptureInit;
    }

    protected IEnumerator ContinueAnim()
    {
        //1秒間かける
        float animationTime = 1.0f;
        // All revival animations start together, and the coroutine waits once for the shared
        // second of scaled time before resuming the battle.
        foreach (SpineChara spine in playerSpine)
        {
            StartCoroutine(spine.ContinueAnim(animationTime));
        }
        yield return new WaitForSeconds(animationTime);

        mainState = MainState.MainLoop;
        yield break;
    }

    /// <summary>
    /// True only when every character in the array has finished its death animation and nothing is
    /// still playing on either side: no skill, no attack and no enemy resurrection. An empty array
    /// passes the first loop, so the result then depends only on the other checks.
    /// </summary>
    protected bool isAnnihilation(SpineChara[] spineChara)
    {
        for (int loop = 0; loop < spineChara.Length; loop++)
        {
            if (!spineChara[loop].isEndDeadAnimation)
            {
                return false;
            }
        }
        if (isSkillPlay())
        {
            return false;
        }

        if (isAttackPlay())
        {
            return false;
        }

        if ( isResurrection() )
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// A boss battle ends as soon as any boss enemy has finished its death animation, even if other
    /// enemies are still standing.
    /// </summary>
    protected bool isBossSubjugation()
    {
        if ( !isBossBattle )
        {
            return false;
        }

        for (int loop = 0; loop < enemySpine.Length; loop++)
        {
            if (enemySpine[loop].isBoss() && enemySpine[loop].isEndDeadAnimation)
            {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// Shows or hides every player and enemy through setActive.
    /// </summary>
    public void setAllUnitActive(bool active)   //全てのユニット表示切り替え
    {
        for (int loop = 0; loop < playerSpine.Length; loop++)
        {
            playerSpine[loop].setActive(active);
        }

        for (int loop = 0; loop < enemySpine.Length; loop++)
        {
            enemySpine[loop].setActive(active);
        }
    }

    /// <summary>
    /// Scans players, then enemies, and returns at the first skill in progress.
    /// </summary>
    public bool isSkillPlay()
    {
        for (int loop = 0; loop < playerSpine.Length; ++loop)
        {
            if (playerSpine[loop].isSkill)
            {
                return true;
            }
        }

        for (int loop = 0; loop < enemySpine.Length; ++loop)
        {
            if (enemySpine[loop].isSkill)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same scan as isSkillPlay, for attacks.
    /// </summary>
    public bool isAttackPlay()
    {
        for (int loop = 0; loop < playerSpine.Length; ++loop)
        {
            if (playerSpine[loop].isAttack)
            {
                return true;
            }
        }

        for (int loop = 0; loop < enemySpine.Length; ++loop)
        {
            if (enemySpine[loop].isAttack)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only enemies are checked for resurrection.
    /// </summary>
    public bool isResurrection()
    {
        for (int i = 0; i < enemySpine.Length; ++i)
        {
            if (enemySpine[i].isResurrection)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only players are checked for cell movement.
    /// </summary>
    public bool isCellMove()
    {
        for (int loop = 0; loop < playerSpine.Length; ++loop)
        {
            if (playerSpine[loop].isCellMove)
            {
                return true;
            }
        }

        return false;
    }

    //デバッグちっく。
    private int frameCount = 0; //テスト用
    /// <summary>
    /// frameCount and nextTime drive the per-second counter in Update.
    /// </summary>
    private float nextTime = 0.0f; //テスト用
    /// <summary>
    /// Debug overlay, drawn only in debug builds, outside the tutorial, and until the FPS button is
    /// pressed. Button rectangles use integer division of the screen size: at 1080 by 1920, the FPS
    /// button sits at x 902 with width 176 and height 160, and the Clear button sits at x 542.
    /// </summary>
    protected virtual void OnGUI()
    {
        if (isOnGuiOff)
        {
            return;
        }
        if ( isTutoFlg )
        {
            return;
        }

        //ボタンがデバッグビルドの場合に表示されるため
        if (Debug.isDebugBuild)
        {

            if (mainState == MainState.MainLoop)
            {
                string feverString = "×";
                if (isEnemyEffect)
                {
                    feverString = "○";
                } 

                if (GUI.Button(new Rect(Screen.width / 6 * 5 + 2, 2, Screen.width / 6 - 4, Screen.height / 12), "FPS:" + lastFPS + " " + feverString))
                {
                    //押下  
                    isOnGuiOff = true;
                }
                // Clear adds a ForceClear component and jumps to the ForceClear step.
                if ( GUI.Button( new Rect( Screen.width / 6 * 3 + 2, 2, Screen.width / 6 - 4, Screen.height / 12-4), "Clear" ) )
                {
                    ForceClear forceClear = gameObject.AddComponent<ForceClear>();
                    forceClear.manager = this;
                    forceClear.goldItemView = goldItemView;
                    mainState = MainState.ForceClear;
                }

            }

            // The asset error bar is drawn one button row down, across the full width.
            if (assetErrorMessage != null)
            {
                GUI.Button(new Rect(4, 4 + (Screen.height/12-4), Screen.width - 8, Screen.height / 12 - 4 ), assetErrorMessage);
            }
        }




    }



    //アタック状態か判定
    public bool isActionTowards()
    {
        // True when any player or enemy is attacking or using a skill, the same result as
        // isSkillPlay or isAttackPlay.
        for (int i = 0; i < playerSpine.Length; i++)
        {
            if (playerSpine[i].isAttack)
            {
                return true;
            }
            else if (playerSpine[i].isSkill)
            {
                return true;
            }
        }
        for (int i = 0; i < enemySpine.Length; i++)
        {
            if (enemySpine[i].isAttack)
            {
                return true;
            }
            else if (enemySpine[i].isSkill)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Finds the cameras by scene object name and their canvases by child path; a missing object
    /// makes the chained Find throw NullReferenceException. rectTransFormCanvas2 is used later by
    /// calcWorldToScreen.
    /// </summary>
    protected void InitUICanvas()
    {
        uiCamera = GameObject.Find("UICamera");
        uiCanvas2 = (uiCamera.transform.Find("UICanvas2")).gameObject;
        rectTransFormCanvas2 = uiCanvas2.GetComponent<RectTransform>();

        depthCamera = GameObject.Find("DepthCamera");
        depthCanvasBG = (depthCamera.transform.Find("DepthCanvas").Find("BGImage")).gameObject;
    }

    protected void CreateEnemy()
    {


        // The local counter walks the groups in key order, and only the group whose position
        // equals this.wave is built.
        int wave = 0;
        foreach (long key in appData.masterEnemyGroups.Keys)
        {
            if (wave == this.wave)
            {
                long[] EnemysIds = appData.masterEnemyGroups[key].enemyIds;
                long[] enemyPosotions = appData.masterEnemyGroups[key].positions;

                for (int loop = 0; loop < EnemysIds.Length; loop++)
                {
                    // Enemy N uses loader N, which CreateEnemyInstance created for the same group,
                    // so every array has one entry per enemy id.
                    GameObject objSpine = assetEnemySpine[loop].assetSpine;

                    enemyUnit[loop] = (GameObject)(Instantiate(objSpine, Vector3.zero, Quaternion.identity));
                    //データ処理スクリプトを下の3行順番を換えずに追加
                    enemyUnit[loop].AddComponent<SkeletonUtility>();
                    enemyUnit[loop].AddComponent<MoveControll>();
                    enemyUnit[loop].AddComponent<SpineChara>();
                    enemyUnit[loop].AddComponent<CharaStatus>();
                    enemyUnit[loop].transform.localScale = new Vector3(1.6F, 1.6F, 1.6F);

                    enemySpine[loop] = enemyUnit[loop].GetComponent<SpineChara>();
                    enemySpine[loop].id = EnemysIds[loop];

                    //SkeletonAnimationの再生を無効にするためにコントローラを割り当てる
                    Animator ani = enemyUnit[loop].GetComponent<Animator>();
                    // Each unit gets its own copy of the skeleton controller loaded from
                    // Resources.
                    ani.runtimeAnimatorController = (RuntimeAnimatorController)Instantiate(UnityEngine.Resources.Load("Animation/skeleton_Controller"));


                    // Position code: tens digit 1 to 3 gives vertical 0 to 2, and ones digit 1 to
                    // 3 gives horizontal 2 to 0; for example 23 gives vertical 1 and horizontal 0.
                    // Any other code leaves both fields as they were.
                    switch (enemyPosotions[loop])
                    {
                        case 11:
                            enemySpine[loop].vertical = 0;
                            enemySpine[loop].horizontal = 2;
                            break;
                        case 12:
                            enemySpine[loop].vertical = 0;
                            enemySpine[loop].horizontal = 1;
                            break;
                        case 13:
                            enemySpine[loop].vertical = 0;
                            enemySpine[loop].horizontal = 0;
                            break;

                        case 21:
                            enemySpine[loop].vertical = 1;
                            enemySpine[loop].horizontal = 2;
                            break;
                        case 22:
                            enemySpine[loop].vertical = 1;
                            enemySpine[loop].horizontal = 1;
                            break;
                        case 23:
                            enemySpine[loop].vertical = 1;
                            enemySpine[loop].horizontal = 0;
                            break;

                        case 31:
                            enemySpine[loop].vertical = 2;
                            enemySpine[loop].horizontal = 2;
                            break;
                        case 32:
                            enemySpine[loop].vertical = 2;
                            enemySpine[loop].horizontal = 1;
                            break;
                        case 33:
                            enemySpine[loop].vertical = 2;
                            enemySpine[loop].horizontal = 0;
                            break;
                    }

                    // Enemies use the negated x of the row table, which puts them on the side
                    // opposite the players; for example code 11 gives (-x_pos[0], 0, z_pos[2]).
                    enemySpine[loop].vecBasePosition = new Vector3(-FormationBase.x_pos[enemySpine[loop].vertical], 0, FormationBase.z_pos[enemySpine[loop].horizontal]);

                    // Rows other than the middle one are shifted by 1 in z, so code 11 ends at
                    // z_pos[2] + 1.
                    if (enemySpine[loop].vertical != 1)
                    {
                        Vector3 vec = enemySpine[loop].vecBasePosition;
                        vec.z += 1;
                        enemySpine[loop].vecBasePosition = vec;
                    }

                    enemyUnit[loop].transform.position = enemySpine[loop].vecBasePosition;
                }

                // The Formation component is created from its type name; the cast throws unless
                // that type derives from FormationBase.
                if (appData.masterEnemyFormations.ContainsKey(appData.masterEnemyGroups[key].id))
                {
                    enemyFormation = (FormationBase)gameObject.AddComponent(System.Type.GetType("Formation"));
                    enemyFormation.manager = this;
                    enemyFormation.isEnemy = true;
                    enemyFormation.effective = appData.masterEnemyFormations[key].effective;
                    enemyFormation.effectiveValue = appData.masterEnemyFormations[key].effectiveValue;
                    enemyFormation.CreateEffectiveText();
                }

                // A terrain drawer is added for every wave and gets both formations, either of
                // which may be null.
                drawTerrainCellExtend = gameObject.AddComponent<DrawTerrainCellExtend>();
                drawTerrainCellExtend.manager = this;
                drawTerrainCellExtend.formationBasePlayer = playerFormation;
                drawTerrainCellExtend.formationBaseEnemy = enemyFormation;
            }

            wave++;

        }

        //敵陣側のユニットを反対側を向かせる。
        for (int loop = 0; loop < enemyUnit.Length; ++loop)
        {
            // Every enemy is tagged "Enemy" and flipped to face the players.
            enemyUnit[loop].tag = "Enemy";
            SkeletonUtility skeletonUtility = enemyUnit[loop].GetComponent<SkeletonUtility>();
            skeletonUtility.skeletonRenderer.skeleton.FlipX = true;
        }


        //EnemySpineにEnemytを登録する処理
        //MasterEnemyDataを探して、取り出し
        //MasterEnemyDataからIDを元にMasterMonsterDataを探して取り出し

        for (int loop = 0; loop < enemySpine.Length; ++loop)
        {
            // Links each enemy to its CharaStatus, this Manager and its enemy and monster master
            // data.
            enemySpine[loop] = enemyUnit[loop].GetComponent<SpineChara>();
            enemySpine[loop].charaStatus = enemyUnit[loop].GetComponent<CharaStatus>();
            enemySpine[loop].manager = this;

            MasterEnemyData enemyData = appData.masterEnemies[enemySpine[loop].id];
            MasterMonsterData monsterData = appData.masterMonsters[enemyData.masterMonsterId];
            enemySpine[loop].setEnemyUnitData(enemyData, monsterData);

            // Any boss enemy turns on isBossBattle and is drawn at scale 2.2 instead of 1.6.
            if (enemyData.boss)
            {
                isBossBattle = true;
                enemyUnit[loop].transform.localScale = new Vector3(2.2F, 2.2F, 2.2F);
            }
        }



    }
    /// <summary>
    /// Derived classes may override this. The loaders of the previous wave are ended first. Then,
    /// for the group of this.wave, enemyUnit, enemySpine and assetEnemySpine are reallocated with
    /// one slot per enemy id, and one AssetSpine per enemy starts loading the monster's Spine
    /// prefab (file name X becomes "X.prefab"). If no group matches this.wave, the arrays keep
    /// their old contents.
    /// </summary>
    protected virtual void CreateEnemyInstance()
    {
        if (assetEnemySpine != null)
        {
            for (int loop = 0; loop < assetEnemySpine.Length; loop++)
            {
                assetEnemySpine[loop].Term();
            }
        }

        int wave = 0;
        foreach (long key in appData.masterEnemyGroups.Keys)
        {
            if (wave == this.wave)
            {
                long[] EnemysIds = appData.masterEnemyGroups[key].enemyIds;
                enemyUnit = new GameObject[EnemysIds.Length];
                enemySpine = new SpineChara[EnemysIds.Length];
                assetEnemySpine = new AssetSpine[EnemysIds.Length];

                for (int loop = 0; loop < EnemysIds.Length; loop++)
                {
                    long enemyKey = EnemysIds[loop];
                    MasterEnemyData enemyData = appData.masterEnemies[enemyKey];
                    MasterMonsterData monsterData = appData.masterMonsters[enemyData.masterMonsterId];

                    assetEnemySpine[loop] = gameObject.AddComponent<AssetSpine>();
                    assetEnemySpine[loop].prefabName = string.Format("{0}.prefab", monsterData.spineFileName);
                }
            }

            wave++;

        }

    }

    // メインのプレイヤ作成処理
    private void CreatePlayer()
    {
        // Players are created only for the first wave and persist afterwards.
        if (wave != 0)
        {
            return;
        }
        //デバッグ用の強制引数が正しくなかった時の処理
        if (appData.battleBridge.Count == 0)
        {
            DebugCreatePlayer();
        }
        else
        {
            // One unit per battleBridge entry, instantiated from its preloaded Spine asset at x =
            // -100; its formation place is recorded only in vecBasePosition.
            playerUnit = new GameObject[appData.battleBridge.Count];
            playerSpine = new SpineChara[appData.battleBridge.Count];
            for (int loop = 0; loop < appData.battleBridge.Count; loop++)
            {
                GameObject objSpine = appData.battleBridge[loop].assetSpinePlayer;
                //使用していない位置にひとまず作る
                playerUnit[loop] = (GameObject)(Instantiate(objSpine, new Vector3(-100, 0, 0), Quaternion.identity));
                //データ処理スクリプトを下の3行順番を換えずに追加
                playerUnit[loop].AddComponent<SkeletonUtility>();
                playerUnit[loop].AddComponent<MoveControll>();
                playerUnit[loop].AddComponent<SpineChara>();
                playerUnit[loop].AddComponent<CharaStatus>();
                playerUnit[loop].tag = "Player";
                playerUnit[loop].name = string.Format("PLAYER{0}", loop);
                playerUnit[loop].transform.localScale = new Vector3(1.6F, 1.6F, 1.6F);
                SkeletonUtility skeletonUtility = playerUnit[loop].GetComponent<SkeletonUtility>();
                //味方の
                skeletonUtility.skeletonRenderer.skeleton.FlipX = false;
                //SkeletonAnimationの再生を無効にするためにコントローラを割り当てる
                Animator ani = playerUnit[loop].GetComponent<Animator>();
                ani.runtimeAnimatorController = (RuntimeAnimatorController)Instantiate(UnityEngine.Resources.Load("Animation/skeleton_Controller"));
            }

            for (int loop = 0; loop < playerSpine.Length; ++loop)
            {
                playerSpine[loop] = playerUnit[loop].GetComponent<SpineChara>();
                playerSpine[loop].charaStatus = playerUnit[loop].GetComponent<CharaStatus>();
                playerSpine[loop].manager = this;
                // Stats come from the user medal keyed by the bridge entry's medalId.
                playerSpine[loop].setPlayerUnitData(appData.userMedals[appData.battleBridge[loop].medalId]);

                //SkillGageSet
                playerSpine[loop].skillGauge = playerSpine[loop].gameObject.AddComponent<SkillGauge>();
                // Slots are 235 apart: skill gauges at x -328, -93 and 142, medal positions at
                // -235, 0 and 235, which match the icon table in CreateMedalIcon.
                playerSpine[loop].skillGauge.vecPosition = new Vector3(-328 + 235 * loop, -480.0f, 0.0f);
                playerSpine[loop].skillGauge.spineChara = playerSpine[loop];
                playerSpine[loop].skillGauge.manager = this;

                playerSpine[loop].medalScreenPos = new Vector3(-235 + 235 * loop, -340.0f, 0.0f);

                // Same position-code mapping as for enemies, without negating x.
                switch (appData.battleBridge[loop].position)
                {
                    case 11:
                        playerSpine[loop].vertical = 0;
                        playerSpine[loop].horizontal = 2;

                        break;
                    case 12:
                        playerSpine[loop].vertical = 0;
                        playerSpine[loop].horizontal = 1;
                        break;
                    case 13:
                        playerSpine[loop].vertical = 0;
                        playerSpine[loop].horizontal = 0;
                        break;

                    case 21:
                        playerSpine[loop].vertical = 1;
                        playerSpine[loop].horizontal = 2;
                        break;
                    case 22:
                        playerSpine[loop].vertical = 1;
                        playerSpine[loop].horizontal = 1;
                        break;
                    case 23:
                        playerSpine[loop].vertical = 1;
                        playerSpine[loop].horizontal = 0;
                        break;

                    case 31:
                        playerSpine[loop].vertical = 2;
                        playerSpine[loop].horizontal = 2;
                        break;
                    case 32:
                        playerSpine[loop].vertical = 2;
                        playerSpine[loop].horizontal = 1;
                        break;
                    case 33:
                        playerSpine[loop].vertical = 2;
                        playerSpine[loop].horizontal = 0;
                        break;
                }

                playerSpine[loop].vecBasePosition = new Vector3(FormationBase.x_pos[playerSpine[loop].vertical], 0, FormationBase.z_pos[playerSpine[loop].horizontal]);

                if (playerSpine[loop].vertical != 1)
                {
                    Vector3 vec = playerSpine[loop].vecBasePosition;
                    vec.z += 1;
                    playerSpine[loop].vecBasePosition = vec;
                }
            }
        }


        // A player formation needs a chosen formation id and at least three players; the user
        // formation whose id matches supplies the effect values.
        if (appData.backupData.currentFormationId != 0 && playerSpine.Length >= 3)
        {
            playerFormation = (FormationBase)gameObject.AddComponent(System.Type.GetType("Formation"));
            playerFormation.manager = this;

            foreach (KeyValuePair<long, UserFormationData> valuePair in appData.userFormations)
            {
                if (appData.backupData.currentFormationId == valuePair.Value.id)
                {
                    playerFormation.effective = valuePair.Value.effective;
                    playerFormation.effectiveValue = valuePair.Value.effectiveValue;
                    playerFormation.CreateEffectiveText();
                }
            }
        }

        // Effects are attached only after every player unit exists.
        LoadPlayerEffect();
    }

    protected void CreateMedalIcon()
    {
        // The icon x table has three entries, so this supports at most three players.
        float[] medalIconX = { -235, 0, 235 };
        GameObject obj = (GameObject)Resources.Load("Prefab/BattleUI/MedalIcon");
        for (int loop = 0; loop < playerSpine.Length; loop++)
        {
            GameObject objInst = Instantiate(obj) as GameObject;

            objInst.transform.SetParent(depthCanvasBG.transform, false);

            objInst.transform.localPosition = new Vector3(medalIconX[loop], -340.0f, 0.0f);
            objInst.name = string.Format("MedalIcon{0}", loop);

            MedalIcon medalIcon = objInst.GetComponent<MedalIcon>();
            medalIcon.manager = this;
            medalIcon.spineChara = playerSpine[loop];
            // Passes the medal rarity to the icon.
            medalIcon.setMedalRand(playerSpine[loop].userMedalData.rarity);

            // LoadFirstResourceWait and Term both rely on this assignment.
            playerSpine[loop].medalIcon = medalIcon;
        }
    }

    protected void LoadPlayerEffect()
    {
        // For each player, an effect component is added only when the master data names one;
        // otherwise null is stored, which the teardown loops skip.
        for (int loop = 0; loop < playerSpine.Length; loop++)
        {
            if (playerSpine[loop].masterMonsterData.targetEffectName == null ||
                playerSpine[loop].masterMonsterData.targetEffectName == string.Empty)
            {
                playerSpine[loop].attackEffect = null;
            }
            else
            {
                playerSpine[loop].attackEffect = playerSpine[loop].gameObject.AddComponent<AttackEffect>();
                playerSpine[loop].attackEffect.prefabName = playerSpine[loop].masterMonsterData.targetEffectName;
                playerSpine[loop].attackEffect.seName = playerSpine[loop].masterMonsterData.seFileName;
                playerSpine[loop].attackEffect.manager = this;
                // attribute is GetAttribute minus 1, giving a zero-based value.
                playerSpine[loop].attackEffect.attribute = (int)playerSpine[loop].GetAttribute() - 1;
                playerSpine[loop].attackEffect.offsetY = playerSpine[loop].masterMonsterData.targetEffectOffsetY;
            }

            if (playerSpine[loop].masterMonsterData.shootEffectName == null ||
                playerSpine[loop].masterMonsterData.shootEffectName == string.Empty)
            {
                playerSpine[loop].shootEffect = null;
            }
            else
            {
                // The shoot effect gets no sound name, unlike the attack effect.
                playerSpine[loop].shootEffect = playerSpine[loop].gameObject.AddComponent<ShootEffect>();
                playerSpine[loop].shootEffect.prefabName = playerSpine[loop].masterMonsterData.shootEffectName;
                playerSpine[loop].shootEffect.seName = null;
                playerSpine[loop].shootEffect.manager = this;
                playerSpine[loop].shootEffect.spineChara = playerSpine[loop];
                playerSpine[loop].shootEffect.attribute = (int)playerSpine[loop].GetAttribute() - 1;
                playerSpine[loop].shootEffect.offsetY = playerSpine[loop].masterMonsterData.shootEffectOffsetY;
            }

            // Self and skill-hit effects need both a current skill (id 0 means none) and a named
            // effect; the aura needs only the skill.
            if (playerSpine[loop].userMedalData.currentSkillId == 0 ||
                    appData.masterSkills[playerSpine[loop].userMedalData.currentSkillId].selfEffectName == null ||
                    appData.masterSkills[playerSpine[loop].userMedalData.currentSkillId].selfEffectName == string.Empty)
            {
                playerSpine[loop].selfEffect = null;
            }
            else
            {
                playerSpine[loop].selfEffect = new SelfEffect[1];
                playerSpine[loop].selfEffect[0] = playerSpine[loop].gameObject.AddComponent<SelfEffect>();
                playerSpine[loop].selfEffect[0].prefabName = appData.masterSkills[playerSpine[loop].userMedalData.currentSkillId].selfEffectName;
                playerSpine[loop].selfEffect[0].seName = appData.masterSkills[playerSpine[loop].userMedalData.currentSkillId].seFileName;
                playerSpine[loop].selfEffect[0].manager = this;
                playerSpine[loop].selfEffect[0].skillId = playerSpine[loop].userMedalData.currentSkillId;
                playerSpine[loop].selfEffect[0].offsetY = appData.masterSkills[playerSpine[loop].userMedalData.currentSkillId].selfEffectOffsetY;
            }

            if (playerSpine[loop].userMedalData.currentSkillId == 0 ||
                    appData.masterSkills[playerSpine[loop].userMedalData.currentSkillId].targetEffectName == string.Empty ||
                    appData.masterSkills[playerSpine[loop].userMedalData.currentSkillId].targetEffectName == null)
            {
                playerSpine[loop].skillHitEffect = null;
            }
            else
            {
                // The skill-hit effect takes a one-element array holding the current skill id.
                playerSpine[loop].skillHitEffect = playerSpine[loop].gameObject.AddComponent<SkillHitEffect>();
                playerSpine[loop].skillHitEffect.masterSkillIds = new long[] { playerSpine[loop].userMedalData.currentSkillId };
                playerSpine[loop].skillHitEffect.manager = playerSpine[loop].manager;
            }

            if (playerSpine[loop].userMedalData.currentSkillId == 0)
            {
                playerSpine[loop].auraEffect = null;
            }
            else
            {
                //オーラだけは自動で付けている
                playerSpine[loop].auraEffect = playerSpine[loop].gameObject.AddComponent<AuraEffect>();
                playerSpine[loop].auraEffect.manager = this;
                playerSpine[loop].auraEffect.spineChara = playerSpine[loop];
            }
        }
    }

    //メダルデータがなかった時のデバック処理
    private void DebugCreatePlayer()
    {
        // Builds three fixed players from one Resources skeleton when battleBridge is empty. It
        // adds no components, so the prefab must already carry SpineChara and SkeletonUtility.
        playerUnit = new GameObject[3];
        playerSpine = new SpineChara[3];
        for (int loop = 0; loop < 3; loop++)
        {
            playerUnit[loop] = (GameObject)(Instantiate(ResourceLoad("Skeletons/skeleton_m_wolf"), Vector3.zero, Quaternion.identity));
            playerUnit[loop].tag = "Player";
            SkeletonUtility skeletonUtility = playerUnit[loop].GetComponent<SkeletonUtility>();
            skeletonUtility.skeletonRenderer.skeleton.FlipX = false;

        }

        for (int loop = 0; loop < 3; loop++)
        {
            playerSpine[loop] = playerUnit[loop].GetComponent<SpineChara>();
            playerSpine[loop].manager = this;

            UserMedalData medalData = new UserMedalData();
            medalData.attack = 50;
            medalData.defense = 50;
            medalData.agility = 600;
            medalData.intelligence = 0;
            medalData.life = 1500;

            // Master medal and monster data come from keys 10, 11 and 12.
            medalData.masterMedal = appData.masterMedals[loop + 10L];
            medalData.masterMonster = appData.masterMonsters[loop + 10L];

            playerSpine[loop].setPlayerUnitData(medalData);

            //SkillGageSet
            playerSpine[loop].skillGauge = playerSpine[loop].gameObject.AddComponent<SkillGauge>();
            playerSpine[loop].skillGauge.vecPosition = new Vector3(-280 + 235 * loop, -465.0f, 0.0f);
            playerSpine[loop].skillGauge.spineChara = playerSpine[loop];
            playerSpine[loop].skillGauge.manager = this;

            // Slots 0 to 2 go to the front row at horizontal 2, 1 and 0; unlike CreatePlayer, no z
            // offset is added.
            switch (loop)
            {
                case 0://槍
                    playerSpine[loop].vertical = 0;
                    playerSpine[loop].horizontal = 2;

                    break;
                case 1://盾

                    playerSpine[loop].vertical = 0;
                    playerSpine[loop].horizontal = 1;
                    break;
                case 2://狼
                    playerSpine[loop].vertical = 0;
                    playerSpine[loop].horizontal = 0;
                    break;
            }

            playerSpine[loop].vecBasePosition = new Vector3(FormationBase.x_pos[playerSpine[loop].vertical], 0, FormationBase.z_pos[playerSpine[loop].horizontal]);
        }

    }

    /// <summary>
    /// Converts a world position to coordinates centred on UI canvas 2: the viewport position minus
    /// 0.5, times the canvas size. Viewport x 0.75 on a 1080-wide canvas gives 270, and z is always
    /// 0.
    /// </summary>
    public Vector3 calcWorldToScreen(Vector3 world)
    {
        Vector3 vecScreen;

        Vector3 pos = Camera.main.WorldToViewportPoint(world);
        Vector2 canvasSize = rectTransFormCanvas2.sizeDelta;

        vecScreen.x = (pos.x - 0.5f) * canvasSize.x;
        vecScreen.y = (pos.y - 0.5f) * canvasSize.y;
        vecScreen.z = 0f;

        return vecScreen;
    }

    /// <summary>
    /// 画面の解像度を可変視できるように改造
    /// </summary>
    protected void SetResolution()
    {
        // Caps the render height at 1024 while keeping the aspect: 2048 by 1536 gives ratio 0.667
        // and 1365 by 1024, and screens at or below 1024 high keep their size.
        screenWidth = Screen.width;
        screenHeight = Screen.height;

        float ratio = 1024.0f / Screen.height;
        if (ratio > 1.0f)
        {
            ratio = 1.0f;
        }
        int iWidth = (int)(Screen.width * ratio);
        int iHeight = (int)(Screen.height * ratio);

        Screen.SetResolution(iWidth, iHeight, true, 15);
    }

    /// <summary>
    /// SetResolutionの解像度をリセットする
    /// </summary>
    protected void ResetResolution()
    {
        // Restores the size saved by SetResolution.
        Screen.SetResolution(screenWidth, screenHeight, true, 15);
    }

    /// <summary>
    /// Counts frames in one-second windows of level time. When a window closes, lastFPS becomes the
    /// count plus one, and each window with lastFPS of 30 or more adds to PerformanceCount. That
    /// count is never reset, so after twenty such windows, not necessarily consecutive, the target
    /// frame rate is raised to 60 once.
    /// </summary>
    protected void Performance()
    {
        //パフォーマンス自動調整、20秒間30以上ならFPS60へ
        if (Time.timeSinceLevelLoad - time <= 1)
        {
            fps++;
        }
        else
        {
            lastFPS = fps + 1;
            time = Time.timeSinceLevelLoad;
            fps = 0;

            if (!PerformanceFlg)
            {
                if (lastFPS >= 30)
                {
                    PerformanceCount++;
                    if (PerformanceCount >= 20)
                    {
                        PerformanceFlg = true;
                        Application.targetFrameRate = 60;
                    }
                }
            }
        }
    }

    /// <summary>
    /// リタルダンド
    /// </summary>
    /// <param name="totalTime"></param>
    /// <param name="nowTime"></param>
    /// <param name="startValue"></param>
    /// <param name="endValue"></param>
    public float Ritardando(float totalTime, float nowTime, float startValue, float endValue)
    {
        //スタート終了
        if (nowTime >= totalTime)
        {
            return endValue;
        }

        // Quarter-sine ease-out: the result runs from 0 toward endValue minus startValue, fast at
        // first. Total 2, now 1, start 0, end 10 gives 45 degrees and about 7.07; endValue itself
        // is returned once nowTime reaches totalTime.
        float Rate = nowTime / totalTime;
        float Radian = Rate * 90.0f;

        float x = endValue - startValue;

        return Mathf.Sin(Radian / 180.0f * 3.141592f) * (x);
    }

    /// <summary>
    /// アッチェレランド
    /// </summary>
    /// <param name="totalTime"></param>
    /// <param name="nowTime"></param>
    /// <param name="startValue"></param>
    /// <param name="endValue"></param>
    public float Accelerando(float totalTime, float nowTime, float startValue, float endValue)
    {
        //スタート終了
        if (nowTime >= totalTime)
        {
            return endValue;
        }

        // Ease-in using sin(270 + rate × 90 degrees) + 1, slow at first: total 2, now 1 and a
        // difference of 10 give 315 degrees, 1 - 0.707 = 0.293, about 2.93.
        float rate = nowTime / totalTime;
        float radian = rate * 90.0f + 270.0f;

        float x = endValue - startValue;

        return (Mathf.Sin(radian / 180.0f * 3.141592f) + 1) * x;
    }

    /// <summary>
    /// Returns false as soon as any existing enemy attack, shoot, self or skill-hit effect is still
    /// loading; null effects are skipped, and aura effects are not checked.
    /// </summary>
    private bool IsEnemyEffectLoad()
    {
        for (int loop = 0; loop < enemySpine.Length; loop++)
        {
            if (enemySpine[loop].attackEffect != null && !enemySpine[loop].attackEffect.IsLoad())
            {
                return false;
            }
        }

        for (int loop = 0; loop < enemySpine.Length; loop++)
        {
            if (enemySpine[loop].shootEffect != null && !enemySpine[loop].shootEffect.IsLoad())
            {
                return false;
            }
        }

        for (int loop = 0; loop < enemySpine.Length; loop++)
        {
            if (enemySpine[loop].selfEffect != null)
            {
                for (int loopE = 0; loopE < enemySpine[loop].selfEffect.Length; loopE++)
                {
                    if (enemySpine[loop].selfEffect[loopE] != null && !enemySpine[loop].selfEffect[loopE].IsLoad())
                    {
                        return false;
                    }
                }
            }
        }

        for (int loop = 0; loop < enemySpine.Length; loop++)
        {
            if (enemySpine[loop].skillHitEffect != null && !enemySpine[loop].skillHitEffect.IsLoad())
            {
                return false;
            }
        }

        // Only ever set to true here.
        isEnemyEffect = true;

        return true;
    }

    //ケルベロス
    private void MainLoopEvent()
    {
        // Once the first enemy falls below half its maxHp (for example below 500 of 1000), a
        // ForceClear marked as an event clear is added and the flow jumps directly to VictoryLoop,
        // skipping the retreat and VictoryInit.
        if (enemySpine[0].hp < enemySpine[0].maxHp / 2)
        {
            ForceClear forceClear = gameObject.AddComponent<ForceClear>();
            forceClear.manager = this;
            forceClear.goldItemView = goldItemView;
            forceClear.isEventClear = true;

            timer = 1;
            mainState = MainState.VictoryLoop;
        }
    }

    /// <summary>
    /// Undoes the per-battle setup before leaving: restores the resolution, removes the pause
    /// button, makes sure battleBridge is a list, ends the medal tap effect and destroys every
    /// player's medal icon. Each caller starts ChangeSceneCoroutine first, and that coroutine's
    /// first yield lets Term run before the level load begins.
    /// </summary>
    protected void Term()
    {
        ResetResolution();

        if(objPauseInst!= null)
        {
            Destroy(objPauseInst);
        }


        {
            if (appData.battleBridge == null)
            {
                appData.battleBridge = new List<BattleBridge>();
            }
        }


        if (medalTapEffect != null)
        {
            medalTapEffect.Term();
        }

        for (int loop = 0; loop < playerSpine.Length; loop++)
        {
            GameObject.Destroy(playerSpine[loop].medalIcon.gameObject);
        }
    }

    /// <summary>
    /// Backup data is saved when the app quits and when it goes to the background.
    /// </summary>
    void OnApplicationQuit()
    {
        appData.SaveBackupData();
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            //エディタ上だと Play終了時はtrueのまま終わってしまう為気をつける
            //APからバックグラウンドに落ちた時
            appData.SaveBackupData();
        }
    }

    #region ADG
    /// <summary>
    /// The ad callbacks only set isAdOpen or isAdClose and log; the failure callback only logs.
    /// </summary>
    public void ADGReceiveAd(string msg)
    {
        isAdOpen = true;
        AppDebug.Log("ADGReceiveAd");
    }
    public void ADGInterstitialClose(string msg)
    {
        isAdClose = true;
        AppDebug.Log("ADGInterstitialClose");
    }
    public void ADGFailedToReceiveAd(string msg)
    {
        AppDebug.Log("ADGFailedToReceiveAd");
    }
    #endregion
}
