/*
 * Runs a scripted three-unit battle as a per-frame state machine built on PlayableBattle. Awake
 * applies time-scale and frame-rate settings and, when appData exists, attaches shared helper
 * components and UI. Start registers each handler in taskTable at its MainState index, loads the
 * battle definition and starts three coroutines that fetch the player Spine prefabs. Update calls
 * the handler for the current mainState every frame, and each handler returns early until its
 * condition holds, then sets the next state. Control passes from asset loading through unit
 * creation, an optional boss warning and the entry sequence into the KerberosEvent state, and
 * MainLoop switches to the failure sequence once every player unit is down.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using AssetLoader;

/// <summary>
/// KERBEROSバトルノードを表します.
/// </summary>
public class KerberosBattle : PlayableBattle
{
    /// <summary>
    /// Prefabs for the three player units, filled by index from AssetLoadPlayerSpine and
    /// instantiated in CreatePlayer.
    /// </summary>
    GameObject[] assetSpinePlayer;
    /// <summary>
    /// Per-index completion flags for those loads; QuestStart waits until all three are true.
    /// </summary>
    bool[] isAssetSpinePlayer;

    public KerberosBattle()
    {
    }

    void Awake()
    {
        // This runs before the appData check, so the battle speed takes effect even when the rest
        // of Awake is skipped.
        Time.timeScale = battleSpeed;

        appData = VariableManager.appData;

        isTutoFlg = false;

        //ゲームの描画限界値設定
        QualitySettings.vSyncCount = 0;
        // With vSyncCount at 0, Unity honours targetFrameRate, capping rendering at 30 frames per
        // second.
        Application.targetFrameRate = 30;

        if (appData == null)
        {
            return;
        }

        appData.battleBridge = null;
        resident = gameObject.AddComponent<Resident>();
        resident.manager = this;

        medalTapEffect = gameObject.AddComponent<MedalTapEffect>();
        medalTapEffect.manager = this;

        SoundManager.Load();

        WebAPIProcess.Load(gameObject);
        new GameObject("VariableManager").AddComponent<VariableManager>();

        VariableManager.appMainCurrentScene = AppMain.Scene.Result;

        // Canvasの解像度調整
        SetResolution();

        InitUICanvas();

       
        //WebAPIProcessのモニター選択
        objSSView = gameObject.transform.FindChild("WebAPIProcess").gameObject.transform.FindChild("View2D").gameObject;

        //WebAPIProcessを非表示に
        gameObject.transform.FindChild("WebAPIProcess").transform.SetScale(0, 0, 0);

        //メダルスロット表示用UI背景
        GameObject objMedalIconBG = AppMain.GetInstance().ResourceLoad("prefab/BattleUI/MedalIconBG");
        GameObject medalIconBG = GameObject.Instantiate(objMedalIconBG) as GameObject;
        // Passing false keeps the prefab's local position, rotation and scale relative to
        // depthCanvasBG instead of preserving its world placement.
        medalIconBG.transform.SetParent(depthCanvasBG.transform, false);
        medalIconBG.name = "MedalIconBG";

        resident.loadResidentResource();
    }

    /// <summary>
    /// Use this for initialization
    /// </summary>
    void Start()
    {
        if (VariableManager.playBgmContinue)
        {
            VariableManager.playBgmContinue = false;
        }

        // The table is indexed by casting MainState to int, so it needs a slot for the largest
        // index used. A slot left without a handler holds a null delegate, and reaching that state
        // makes Update throw.
        taskTable = new funcArray[57];
        taskTable[(int)MainState.QuestStart].funcTable = QuestStart;
        taskTable[(int)MainState.SpineAseetLoad].funcTable = SpineAseetLoad;
        taskTable[(int)MainState.SpineAseetLoadWait].funcTable = SpineAseetLoadWait;
        taskTable[(int)MainState.BossWarning].funcTable = BossWarning;
        taskTable[(int)MainState.BossWarningLoop].funcTable = BossWarningLoop;
        // Admission
        taskTable[(int)MainState.AdmissionInit].funcTable = AdmissionInit;
        taskTable[(int)MainState.AdmissionLoop].funcTable = AdmissionLoop;
        taskTable[(int)MainState.TutotiralScene1].funcTable = TutotiralScene1;
        //BattleStart
        taskTable[(int)MainState.BattleStart].funcTable = BattleStart;
        taskTable[(int)MainState.BattleStartLoop].funcTable = BattleStartLoop;
        taskTable[(int)MainState.FormationText].funcTable = FormationText;
        //エネミーエフェクトロード
        taskTable[(int)MainState.EnemyEffectLoadWait].funcTable = EnemyEffectLoadWait;
        //戦闘シーン内リソース読み込み
        taskTable[(int)MainState.LoadFirstResource].funcTable = LoadFirstResource;
        taskTable[(int)MainState.LoadFirstResourceWait].funcTable = LoadFirstResourceWait;

        //メイン
        taskTable[(int)MainState.KerberosEvent].funcTable = KerberosEvent;
        taskTable[(int)MainState.PlayerMedalEnable].funcTable = PlayerMedalEnable;
        taskTable[(int)MainState.MainLoop].funcTable = MainLoop;

        taskTable[(int)MainState.WorldDownfall].funcTable = WorldDownfall;
        taskTable[(int)MainState.RaptureInit].funcTable = RaptureInit;
        taskTable[(int)MainState.RaptureLoop].funcTable = RaptureLoop;

        taskTable[(int)MainState.NextWave].funcTable = NextWave;

        taskTable[(int)MainState.AdvanceInit].funcTable = AdvanceInit;
        taskTable[(int)MainState.AdvanceLoop].funcTable = AdvanceLoop;

        //勝利演出
        taskTable[(int)MainState.VictoryInit].funcTable = VictoryInit;
        taskTable[(int)MainState.VictoryLoop].funcTable = VictoryLoop;
        //ホワイトアウト
        taskTable[(int)MainState.WhiteOutInit].funcTable = WhiteOutInit;
        taskTable[(int)MainState.WhiteOutLoop].funcTable = WhiteOutLoop;
        taskTable[(int)MainState.WhiteOutEnd].funcTable = WhiteOutEnd;

        taskTable[(int)MainState.WaveRun].funcTable = WaveRun;

        //コンティニュー
        taskTable[(int)MainState.ContinueInit].funcTable = ContinueInit;
        taskTable[(int)MainState.ContinueLoop].funcTable = ContinueLoop;
        taskTable[(int)MainState.ContinueAnimWait].funcTable = ContinueAnimWait;

        //失敗演出
        taskTable[(int)MainState.FailedInit].funcTable = FailedInit;
        taskTable[(int)MainState.FailedLoop].funcTable = FailedLoop;
        taskTable[(int)MainState.FailedEnd].funcTable = FailedEnd;

        //戦闘終了
        taskTable[(int)MainState.GameOverInit].funcTable = GameOverInit;
        taskTable[(int)MainState.GameOverLoop].funcTable = GameOverLoop;

        // Quest開始
        mainState = Manager.MainState.QuestStart;

        goldItemView = gameObject.AddComponent<GoldItemView>();
        goldItemView.manager = this;

        //タップ入力
        inputManagerTerrain = gameObject.AddComponent<InputManagerTerrain>();
        inputManagerTerrain.manager = this;

        //ブラックオーバーレイ
        objUIBlack = (GameObject)ResourceLoad("prefab/BattleUI/UIBlack");
        uiBlack = GameObject.Instantiate(objUIBlack) as GameObject;
        uiBlack.name = "Develop";
        uiBlack.transform.SetParent(uiCanvas2.transform, false);

        LoadPlayableBattle("Battles/Tutorial/kerberos");

        //プレイヤーのリソースをロード
        assetSpinePlayer = new GameObject[3];
        isAssetSpinePlayer = new bool[3];

        // The three loads run as concurrent coroutines; the index passed with each prefab fixes
        // which unit slot it fills.
        StartCoroutine(AssetLoadPlayerSpine("m_chimera_wind_sd.prefab", 0));
        StartCoroutine(AssetLoadPlayerSpine("m_medusa_water_sd.prefab", 1));
        StartCoroutine(AssetLoadPlayerSpine("m_hawk_fire_sd.prefab", 2));

        isKerberosEvent = true;
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update()
    {
        // Calls the handler registered for the current state; a handler hands control to the next
        // one by changing mainState, which takes effect on a later frame.
        taskTable[(int)mainState].funcTable();
    }

    /// <summary>
    /// Polls the three load flags each frame and advances only once every player prefab has
    /// arrived; a maxWave of 1 limits the battle to a single wave.
    /// </summary>
    protected void QuestStart()
    {
        //プレイヤースパインアセット読み込みが全部完了してるか
        for (int i = 0; i < isAssetSpinePlayer.Length; i++)
        {
            if (!isAssetSpinePlayer[i])
            {
                return;
            }
        }

        maxWave = 1;
        isQuestStart = true;

        mainState = Manager.MainState.SpineAseetLoad;
    }

    /// <summary>
    /// SpineAseetLoadWait.
    /// </summary>
    protected void SpineAseetLoadWait()
    {
        // Waits until every entry of assetEnemySpine reports isLoad; an entry that never loads
        // keeps the battle in this state.
        for (int i = 0; i < assetEnemySpine.Length; i++)
        {
            if (!assetEnemySpine[i].isLoad)
            {
                return;
            }
        }

        // Players are created before enemies; CreatePlayer does nothing after wave 0, so existing
        // units are reused on later waves.
        CreatePlayer();
        CreateEnemy();

        // The first enemy is made invulnerable before any combat; AdmissionLoop sets this again
        // before handing it to the event.
        enemySpine[0].invulnerability = true;
        // isBossBattle picks whether the warning sequence runs before the entry sequence.
        mainState = isBossBattle ? MainState.BossWarning : MainState.AdmissionInit;
    }

    /// <summary>
    /// BossWarning.
    /// </summary>
    protected void BossWarning()
    {
        BossWarning bossWarning = gameObject.AddComponent<BossWarning>();
        bossWarning.manager = this;
        bossWarning.isBgmThrough = true;
        mainState = Manager.MainState.BossWarningLoop;
    }

    /// <summary>
    /// BossWarningLoop.
    /// </summary>
    protected void BossWarningLoop()
    {
        wait += Time.deltaTime;
        if (wait < 5.4f)
        {
            return;
        }
        // Besides the 5.4 second minimum, the state also waits until the BossWarning component has
        // been removed from this object.
        if (gameObject.GetComponent<BossWarning>())
        {
            return;
        }
        // The rival BGM is started only when nothing is playing, so music already running is left
        // alone.
        if (!SoundManager.GetInstance().currentBGM.isPlaying)
        {
            SoundManager.GetInstance().PlayBGM("battle_rival", 0);
        }
        // wait is shared with other timed states, so it is cleared before leaving.
        wait = 0;
        mainState = Manager.MainState.AdmissionInit;
    }

    /// <summary>
    /// AdmissionInit.
    /// </summary>
    protected void AdmissionInit()
    {
        assetBGFile = gameObject.AddComponent<AssetBGFile>();
        assetBGFile.pngFileName = "amazon.png";
        // Setting the next state before adding Admission is harmless, because the new handler
        // first runs on the next frame.
        mainState = Manager.MainState.AdmissionLoop;

        //アクションと必殺技予約のフラグ設定
        someoneAction = false;
        skillReservation = false;

        Admission addmission = gameObject.AddComponent<Admission>();
        addmission.manager = this;
        addmission.assetBGFile = assetBGFile;
    }

    /// <summary>
    /// AdmissionLoop.
    /// </summary>
    protected void AdmissionLoop()
    {
        // Both the background load and the removal of the Admission component must finish before
        // gauges are set up.
        if (!assetBGFile.GetLoad())
        {
            return;
        }
        if (gameObject.GetComponent<Admission>())
        {
            return;
        }
        assetBGFile.Term();

        //hp,ATBゲージセット
        if (wave == 0)
        {
            // Player gauges are set only on the first wave, matching CreatePlayer, which builds
            // the players only then; enemy gauges are set every wave.
            for (int i = 0; i < playerSpine.Length; i++)
            {
                playerSpine[i].setHpAndATBGauge();
            }
        }

        for (int i = 0; i < enemySpine.Length; i++)
        {
            enemySpine[i].setHpAndATBGauge();
        }

        //解析KerberosBattle開始
        GoogleUniversalAnalytics gua = GoogleUniversalAnalytics.Instance;
        gua.sendEventHit("ClientState", "kerberos_battle_start");

        // The event component drives the cutscene around enemySpine[0] and removes itself when
        // done.
        KerberosEvent ke = gameObject.AddComponent<KerberosEvent>();
        ke.spineChara = enemySpine[0];

        enemySpine[0].invulnerability = true;

        mainState = Manager.MainState.KerberosEvent;
    }

    /// <summary>
    /// MainLoop.
    /// </summary>
    protected void MainLoop()
    {
        someoneAction = false;

        if (isActionTowards())
        {
            someoneAction = true;
        }

        //プレイヤーが全やられたら終了
        if (isAnnihilation(playerSpine))
        {
            // Once isAnnihilation reports every player down, the failure sequence starts; this
            // loop has no other exit.
            mainState = Manager.MainState.FailedInit;
        }
    }

    /// <summary>
    /// FailedInit.
    /// </summary>
    protected void FailedInit()
    {
        GoogleUniversalAnalytics gua = GoogleUniversalAnalytics.Instance;
        gua.sendEventHit("ClientState", "kerberos_battle_end");

        isAdOpen = false;

        Failed failed = gameObject.AddComponent<Failed>();
        failed.manager = this;
        failed.isKerberos = true;

        mainState = Manager.MainState.FailedLoop;
    }

    /// <summary>
    /// プレイヤーの生成
    /// </summary>
    protected void CreatePlayer()
    {
        //Wave中(コンティニュー含む)は作らない
        if (wave != 0)
        {
            return;
        }

        playerUnit = new GameObject[3];
        playerSpine = new SpineChara[3];

        for (int i = 0; i < 3; i++)
        {
            playerUnit[i] = Instantiate(assetSpinePlayer[i]
                        , new Vector3(-100, 0, 0)
                        , Quaternion.identity) as GameObject;
            playerUnit[i].AddComponent<SkeletonUtility>();
            playerUnit[i].AddComponent<MoveControll>();
            playerUnit[i].AddComponent<SpineChara>();
            playerUnit[i].AddComponent<CharaStatus>();
            playerUnit[i].tag = "Player";
            playerUnit[i].name = "PLAYER" + i;
            playerUnit[i].transform.SetScale(1.6f, 1.6f, 1.6f);

            SkeletonUtility skeletonUtility = playerUnit[i].GetComponent<SkeletonUtility>();
            skeletonUtility.skeletonRenderer.skeleton.FlipX = false;

            Animator anim = playerUnit[i].GetComponent<Animator>();
            anim.runtimeAnimatorController = Instantiate(Resources.Load("Animation/skeleton_Controller")) as RuntimeAnimatorController;
        }

        for (int i = 0; i < playerSpine.Length; i++)
        {
            playerSpine[i] = playerUnit[i].GetComponent<SpineChara>();
            playerSpine[i].manager = this;
            // Medal slots are 235 apart: i = 0, 1, 2 gives x = -235, 0, 235 at y = -340.
            playerSpine[i].medalScreenPos = new Vector3(-235 + 235 * i, -340, 0);

            UserMedalData userMedal = GetDisguiseUserMedal(i);
            playerSpine[i].setPlayerUnitData(userMedal);

            playerSpine[i].skillGauge = playerSpine[i].gameObject.AddComponent<SkillGauge>();

            // Skill gauges use the same 235 spacing shifted left by 93: x = -328, -93, 142 at y =
            // -480.
            playerSpine[i].skillGauge.vecPosition = new Vector3(-328 + 235 * i, -480, 0);
            playerSpine[i].skillGauge.spineChara = playerSpine[i];

            playerSpine[i].skillGauge.manager = this;
            // Setting vertical and horizontal both to i places the units on the grid diagonal,
            // (0,0), (1,1) and (2,2), and the base position reads its x and z from the
            // FormationBase tables at those indices.
            playerSpine[i].vertical = i;
            playerSpine[i].horizontal = i;
            playerSpine[i].vecBasePosition = new Vector3(FormationBase.x_pos[playerSpine[i].vertical], 0, FormationBase.z_pos[playerSpine[i].horizontal]);
        }

        // The formation component type is looked up by name at runtime; if no type named Formation
        // is found, GetType returns null and the AddComponent call fails.
        playerFormation = (FormationBase)gameObject.AddComponent(System.Type.GetType("Formation"));
        playerFormation.manager = this;
        // Only the diagonal entries are nonzero, matching the unit positions: the unit at (1,1),
        // for example, gets effective 4 and effectiveValue 5.
        playerFormation.effective = new int[3, 3] { { 6, 0, 0 }, { 0, 4, 0 }, { 0, 0, 2 } };
        playerFormation.effectiveValue = new int[3, 3] { { 7, 0, 0 }, { 0, 5, 0 }, { 0, 0, 5 } };

        playerFormation.CreateEffectiveText();
        CreateMedalIcon();

        LoadPlayerEffect();
    }

    /// <summary>
    /// PlayerSpineの読み込み.
    /// </summary>
    /// <param name="prefabName">Prefab name.</param>
    /// <param name="index">Index.</param>
    public IEnumerator AssetLoadPlayerSpine(string prefabName, int index)
    {
        // Suspends until the loader finishes; the callback stores the prefab at index, so the
        // completion order of the three concurrent loads doesn't matter.
        yield return AssetLoader.AssetLoadManager.Instance.LoadAssetBundle(
            prefabName, typeof(GameObject), true, (asset_name, asset) =>
        {

            // AssetBundleの読み込みに失敗したとき
            if (asset == null)
            {
                // On a null asset this logs and pauses the editor, then carries on and stores
                // null.
                Debug.Log("asset NULL", gameObject);
                Debug.Break();
            }

            // 読み込んだAssetを保持
            assetSpinePlayer[index] = asset as GameObject;

            // The flag is set even for a null asset, so QuestStart's wait still ends.
            isAssetSpinePlayer[index] = true;

        });
    }
}
