/*
 * Runs a scripted two-wave tutorial battle as a per-frame state machine: Update calls the delegate
 * that Start registered in taskTable for the current mainState, and each handler moves mainState
 * on. Start also replaces appData's enemy, group, formation and AI tables with entries parsed from
 * a JSON text resource, while CreatePlayer builds three fixed player units. Tutorial scenes are
 * components added to this GameObject by the TriggerTutorialN methods; each TutotiralSceneN state
 * idles until its component is gone, then returns to MainLoop or moves on. Wave 0 runs scenes 1–5;
 * wave 1 runs scenes 6–8, then kills every unit, shows scene 9 and ends on the failed screen,
 * which sends the player into the drama scene.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

using UnityEngine;

public class PlayableBattle : Manager
{
	
	/// <summary>
	/// Public, unlike the other flags; TriggerTutorial3 reads it but nothing in this class sets it,
	/// and triggers 4 and 5 wait until it is true.
	/// </summary>
	public bool isTutorial3;	/// <summary> チュートリアルのフラグ3 </summary>
	/// <summary>
	/// Flags 4 to 9 are set true in the same step that adds their scene component, so each of those
	/// scenes starts once per battle.
	/// </summary>
	private bool isTutorial4;	/// <summary> チュートリアルのフラグ4 </summary>
	private bool isTutorial5;	/// <summary> チュートリアルのフラグ5 </summary>
	private bool isTutorial6;	/// <summary> チュートリアルのフラグ6 </summary>
	private bool isTutorial7;	/// <summary> チュートリアルのフラグ7 </summary>
	private bool isTutorial8;	/// <summary> チュートリアルのフラグ8 </summary>
	private bool isTutorial9;	/// <summary> チュートリアルのフラグ9 </summary>
	
	/// <summary>
	/// Indexed by player slot in CreatePlayer, whose loop runs 0 to 2, so it needs at least three
	/// entries.
	/// </summary>
	private string[] playerSpineFileName = new string[]{
		"Skeletons/m_peafowl_fire_sd",	/// <summary> 孔雀の火スケルトン </summary>
		"Skeletons/m_ziz_water_sd",		/// <summary> ジズの水スケルトン </summary>
		"Skeletons/m_pegasus_wind_sd",	/// <summary> ペガサス風スケルトン </summary>
	};
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		// battleSpeed comes from the base Manager and scales every Time.deltaTime-driven step in
		// the battle.
		Time.timeScale = (float)battleSpeed;
	
		appData = VariableManager.appData;

		// チュートリアルの開始したか
		isTutoFlg = false;
		// The key defaults to -1 when unset, so isTutoFlg is true only when a stored prologueState
		// equals exactly 3.
		if( PlayerPrefs.GetInt ("prologueState", -1) == 3 )
		{
			isTutoFlg = true;
		}
		
		// vSyncを無しに指定
		QualitySettings.vSyncCount = 0;
		// FPS 30
		Application.targetFrameRate = 30;

		// Everything below reads or writes appData, so without it setup stops here.
		if( appData == null )
			return;

		// 初期化
		appData.battleBridge = null;

		// 居残りデータ
		resident = this.gameObject.AddComponent<Resident>();
		// Components reach Resident through the manager; PoisonDamage, for example, takes its
		// digit sprites and additive material from it.
		resident.manager = this;

		// メダルのタップエフェクト
		medalTapEffect = this.gameObject.AddComponent<MedalTapEffect>();
		
		// SE///
		SoundManager.Load();
		// 通信管理////
		WebAPIProcess.Load(gameObject);
		// 変数管理///
		new GameObject("VariableManager").AddComponent<VariableManager>();
		// シーン状態を設定
		VariableManager.appMainCurrentScene = AppMain.Scene.Result;

		// カットイン用カメラ
		cutInCamera = GameObject.Find("CutInCamera");
		// Found by name and hidden right away; it must exist in the scene or SetActive is called
		// on null.
		cutInCamera.SetActive(false);

		// ウィンドウ出力用インスタンス///
		InitUICanvas();

		// 2D用SS
		objSSView = gameObject.transform.FindChild("WebAPIProcess").FindChild("View2D").gameObject;
		// A zero scale hides the WebAPIProcess object without deactivating it, after its View2D
		// child has been stored in objSSView.
		gameObject.transform.FindChild("WebAPIProcess").transform.SetScale(0, 0, 0);

		// アイコン背景
		GameObject prefab = AppMain.GetInstance().ResourceLoad("prefab/BattleUI/MedalIconBG");
		GameObject objIconBG = (GameObject)Instantiate(prefab);
		// Passing false keeps the prefab's local layout under the canvas instead of keeping its
		// world position.
		objIconBG.transform.SetParent(uiCanvas2.transform, false);
		objIconBG.name = "MedalIconBG";
		// ダメージのスプライト読み込み
		resident.loadDamageNumber();

	}

	/// <summary>
	/// Start this instance.
	/// ※初期化処理
	/// </summary>
	protected void Start()
	{
		// A request to keep the previous BGM is used up once: the flag is cleared and the current
		// track keeps playing, otherwise the battle BGM starts.
		if (VariableManager.playBgmContinue == true) {
			VariableManager.playBgmContinue = false;
		} else {
			// バトルBGM再生///
			SoundManager.GetInstance ().PlayBGM ("battle" ,0f, false);
		}
		
		// タスクテーブル
		taskTable = new funcArray[57];
		// Each entry's delegate is empty until added here, and Update calls
		// taskTable[(int)mainState].funcTable() every frame, so mainState must only take values
		// registered in this list; handlers not defined in this class come from Manager.
		taskTable[(int)MainState.QuestStart].funcTable += QuestStart;
		taskTable[(int)MainState.SpineAseetLoad].funcTable += SpineAseetLoad;
		taskTable[(int)MainState.SpineAseetLoadWait].funcTable += SpineAseetLoadWait;
		taskTable[(int)MainState.BossWarning].funcTable += BossWarning;
		taskTable[(int)MainState.BossWarningLoop].funcTable += BossWarningLoop;
		taskTable[(int)MainState.AdmissionInit].funcTable += AdmissionInit;
		taskTable[(int)MainState.AdmissionLoop].funcTable += AdmissionLoop;
		taskTable[(int)MainState.TutotiralScene1].funcTable += TutotiralScene1;
		taskTable[(int)MainState.BattleStart].funcTable += BattleStart;
		taskTable[(int)MainState.BattleStartLoop].funcTable += BattleStartLoop;
		taskTable[(int)MainState.TutotiralScene2].funcTable += TutotiralScene2;
		taskTable[(int)MainState.TutotiralScene3].funcTable += TutotiralScene3;
		taskTable[(int)MainState.TutotiralScene4].funcTable += TutotiralScene4;
		taskTable[(int)MainState.TutotiralScene5].funcTable += TutotiralScene5;
		taskTable[(int)MainState.TutotiralScene6].funcTable += TutotiralScene6;
		taskTable[(int)MainState.TutotiralScene7].funcTable += TutotiralScene7;
		taskTable[(int)MainState.TutotiralScene8].funcTable += TutotiralScene8;
		taskTable[(int)MainState.TutotiralScene9].funcTable += TutotiralScene9;
		taskTable[(int)MainState.MainLoop].funcTable += MainLoop;
		taskTable[(int)MainState.WorldDownfall].funcTable += WorldDownfall;
		taskTable[(int)MainState.RaptureInit].funcTable += RaptureInit;
		taskTable[(int)MainState.RaptureLoop].funcTable += RaptureLoop;
		taskTable[(int)MainState.NextWave].funcTable += NextWave;
		taskTable[(int)MainState.AdvanceInit].funcTable += AdvanceInit;
		taskTable[(int)MainState.AdvanceLoop].funcTable += AdvanceLoop;
		taskTable[(int)MainState.VictoryInit].funcTable += VictoryInit;
		taskTable[(int)MainState.VictoryLoop].funcTable += VictoryLoop;
		taskTable[(int)MainState.WhiteOutInit].funcTable += WhiteOutInit;
		taskTable[(int)MainState.WhiteOutLoop].funcTable += WhiteOutLoop;
		taskTable[(int)MainState.WhiteOutEnd].funcTable += WhiteOutEnd;
		taskTable[(int)MainState.WaveRun].funcTable += WaveRun;
		taskTable[(int)MainState.ContinueInit].funcTable += ContinueInit;
		taskTable[(int)MainState.ContinueLoop].funcTable += ContinueLoop;
		taskTable[(int)MainState.ContinueAnimWait].funcTable += ContinueAnimWait;
		taskTable[(int)MainState.FailedInit].funcTable += FailedInit;
		taskTable[(int)MainState.FailedLoop].funcTable += FailedLoop;
		taskTable[(int)MainState.FailedEnd].funcTable += FailedEnd;
		taskTable[(int)MainState.GameOverInit].funcTable += GameOverInit;
		taskTable[(int)MainState.GameOverLoop].funcTable += GameOverLoop;

		// 最初のステート
		mainState = MainState.QuestStart;

		// アイコンビュー
		goldItemView = this.gameObject.AddComponent<GoldItemView>();
		goldItemView.manager = this;

		// 何するか分からないUIBlack///
		objUIBlack = ResourceLoad( "prefab/BattleUI/UIBlack" );
		// The UI overlay prefab is placed on uiCanvas2 under the name "Develop"; the enemy JSON is
		// loaded after it, before the first Update runs QuestStart.
		uiBlack= GameObject.Instantiate(objUIBlack) as GameObject;
		uiBlack.name = "Develop";
		uiBlack.transform.SetParent( uiCanvas2.transform, false );

		// プレイアブルパーツの読み込み
		LoadPlayableBattle("Battles/Tutorial/tutorial");
	}
	
	/// <summary>
	/// Update this instance.
	/// ※ゲームのメイン処理
	/// </summary>
	private void Update ()
	{
		// Exactly one state handler runs per frame; a state change made inside it takes effect on
		// the next frame.
		taskTable[(int)mainState].funcTable();
	}
	
	protected void QuestStart()
	{
		// Waves are counted from 0, and the handlers here only branch on wave 0 and wave 1.
		maxWave = 2;
		isQuestStart = true;
		
		
		// SpineAseetLoad is an inherited handler; after it this class's SpineAseetLoadWait builds
		// the units.
		mainState = MainState.SpineAseetLoad;
	}
	
	
	/// <summary>
	/// Runs at the start of each wave; CreatePlayer returns early after wave 0, so the same players
	/// carry over while enemies are rebuilt. In wave 1 enemy index 2 is made invulnerable, which
	/// needs at least three enemies in that wave's group.
	/// </summary>
	protected void SpineAseetLoadWait()
	{
		// 味方インスタンス生成
		CreatePlayer();
		// 敵インスタンス生成
		CreateEnemy();
		
		// 二波目の時の処理
		if( wave == 1 ){
			// 敵を無敵状態に指定
			enemySpine[2].invulnerability = true;
			// 敵のターゲット状態を有効に指定
			playerSpine[0].setTarget(true);
		}
		
		// メインステートを設定
		// ボス戦なら
		if (isBossBattle)
		{
			// ボスワーニング状態へ///
			mainState = MainState.BossWarning;
		}
		else
		{
			// 入場状態へ///
			mainState = MainState.AdmissionInit;
		}
	}
	
	protected void AdmissionLoop()
	{
		// Two gates: first the background asset must finish loading, then the Admission component
		// must be gone, which marks the end of the entry; only then is the asset released.
		if (assetBGFile.GetLoad() == false)
			return;

		// 入場中なら///
		if( gameObject.GetComponent<Admission>() )
			return;

		// 背景アセットを開放
		assetBGFile.Term();

		//  一波の時に味方のHPゲージと技ゲージを表示する
		if (wave == 0) {
			// Player gauges are set once in wave 0 because the same players remain in later waves.
			for (int i = 0; i < playerSpine.Length; i++) {
				playerSpine [i].setHpAndATBGauge ();
			}
		}


		// 敵キャラクターのHPゲージと技ゲージを表示する。
		for (int i = 0; i < enemySpine.Length; i++) {
			enemySpine [i].setHpAndATBGauge ();
		}

		// Wave 0 goes through tutorial scene 1 before BattleStart; later waves skip it.
		if (wave == 0) {
			// チュートリアルのシーン1へ///
			BattleTutorialScene1 btsl = gameObject.AddComponent<BattleTutorialScene1> ();
			btsl.manager = this;
			mainState = MainState.TutotiralScene1;
			}
		else
		{
			// In later waves a boss battle goes straight to MainLoop and skips the BattleStart
			// state.
			mainState = isBossBattle ? MainState.MainLoop : MainState.BattleStart;
		}
	}

	// チュートリアル1が終了したら、BattleStart状態へ移動する。
	protected void TutotiralScene1()
	{
		// The scene component is expected to remove itself when it finishes; until then this state
		// does nothing each frame.
		if( gameObject.GetComponent<BattleTutorialScene1>() )
			return;

		mainState = MainState.BattleStart;
	}
	
	protected void BattleStartLoop()
	{
		// Waits for the BattleStart component to disappear before going on.
		if (gameObject.GetComponent<BattleStart>())
			return;

		// Only wave 0 adds scene 2; wave 1 enters normal combat directly.
		if (wave == 0 ) {
			// チュートリアルのシーン2へ///
			BattleTutorialScene2 btsl = gameObject.AddComponent<BattleTutorialScene2> ();
			btsl.manager = this;
			// チュートリアルのシーン2に移動
			mainState = MainState.TutotiralScene2;
		} else {
			// 通常の戦闘状態に移動
			mainState = MainState.MainLoop;
		}
	}
	
	/// <summary>
	/// Same wait pattern as scene 1, returning to normal combat.
	/// </summary>
	protected void TutotiralScene2()
	{
		if( gameObject.GetComponent<BattleTutorialScene2>() )
			return;
		
		mainState = MainState.MainLoop;
	}
	
	protected void MainLoop()
	{
		// 行動状態チェック
		someoneAction = false;
		// someoneAction is reset and recomputed every frame from the current action state.
		if (isActionTowards())
		{
			someoneAction = true;
		}
		// チュートリアルのフラグを判定する
		if (wave == 0) {
			// Trigger 5 is guarded so it cannot replace a scene state set by trigger 3 or 4 in the
			// same frame.
			TriggerTutorial3 ();
			TriggerTutorial4 ();
			if (mainState == MainState.MainLoop)
				TriggerTutorial5 ();
		} 
		else if (wave == 1) {
			// Triggers 7 and 8 are each skipped if an earlier trigger this frame has already moved
			// to a scene state.
			TriggerTutorial6 ();
			if (mainState == MainState.MainLoop)
				TriggerTutorial7 ();
			if (mainState == MainState.MainLoop)
				TriggerTutorial8 ();
		}
		
		// 敵が全滅したか///
		if (isAnnihilation (enemySpine) == true) {
			mainState = MainState.RaptureInit;
		}

		// ボスを撃破したか ///
		if (isBossSubjugation() == true) {
			mainState = MainState.RaptureInit;
		}
		
		// 味方が全滅したか///
		if (isAnnihilation (playerSpine) == true) {
			mainState = MainState.FailedInit;
		}

	}

	/// <summary>
	/// World downfall.
	/// 全滅後のチュートリアル（チュートリアル9）へ移動する。
	/// </summary>
	protected void WorldDownfall()
	{
		// By the time this state is entered, flags 6 to 8 are set, so trigger 9 fires on the first
		// frame here.
		TriggerTutorial9();
	}

	/// <summary>
	/// チュートリアルの3が終わったらメインループへ戻る。
	/// </summary>
	protected void TutotiralScene3()
	{
		// The wait pattern of scenes 3 to 7 returns to MainLoop, where the next trigger in the
		// chain can fire.
		if( gameObject.GetComponent<BattleTutorialScene3>() )
			return;
		
		mainState = MainState.MainLoop;
	}
	
	protected void TutotiralScene4()
	{
		if( gameObject.GetComponent<BattleTutorialScene4>() )
			return;
		
		mainState = MainState.MainLoop;
	}
	
	protected void TutotiralScene5()
	{
		if( gameObject.GetComponent<BattleTutorialScene5>() )
			return;
		
		mainState = MainState.MainLoop;
	}
	
	protected void TutotiralScene6()
	{
		if( gameObject.GetComponent<BattleTutorialScene6>() )
			return;
		
		mainState = MainState.MainLoop;
	}
	
	protected void TutotiralScene7()
	{
		if( gameObject.GetComponent<BattleTutorialScene7>() )
			return;
		
		mainState = MainState.MainLoop;
	}
	
	protected void TutotiralScene8()
	{
		if( gameObject.GetComponent<BattleTutorialScene8>() )
			return;

		// Once scene 8 closes, every living unit on both sides is killed, and the battle moves to
		// WorldDownfall instead of MainLoop.
		AllAnnihilation();

		mainState = MainState.WorldDownfall;
	}
	
	protected void TutotiralScene9()
	{
		if( gameObject.GetComponent<BattleTutorialScene9>() )
			return;
		
		// After the final scene the battle ends as a defeat.
		mainState = MainState.FailedInit;
	}
	
	/// <summary>
	/// Failedの画面でTOPへ戻る時の処理 //
	/// </summary>
	protected void FailedLoop()
	{
		// 継続終了///
		if( gameObject.GetComponent<Failed>() )
			return;
		
		// TOP戻る際にprologue_2からはじめる///
		PlayerPrefs.SetInt("prologueState", 4);
		// Saves at once, so the new prologueState survives even if the app quits before the scene
		// change. Because it is 4, the next Awake leaves isTutoFlg false.
		PlayerPrefs.Save();

		VariableManager.appMainCurrentScene = AppMain.Scene.Drama;
		ChangeScene("Main");			
		// The drama script name is set before the coroutine starts; FailedEnd keeps this block
		// from running again on later frames.
		appData.dramaScriptFilename = "prologue_2";
		StartCoroutine( ChangeSceneCoroutine("Main") );
		mainState = MainState.FailedEnd;
		Term();
	}

	/// <summary>
	/// チュートリアル5のシーンで行うメソッド
	/// このメソッドを起動させることによって、ランダムで召喚されてくる敵ではなく
	/// 指定された敵がでてくる
	/// </summary>
	protected void CreateEnemyInstance()
	{
		// Releases assets from a previous call before the arrays are replaced.
		if( assetEnemySpine != null )
		{
			for( int i = 0; i < assetEnemySpine.Length; i++ ){
				assetEnemySpine[i].Term();
			}
		}
		
		// Picks the group whose position in the dictionary's enumeration matches the wave; for
		// example, wave 1 takes the second key enumerated. The loop does not break, so it always
		// counts through every key.
		int tutorialEnemyCnt = 0;
		foreach( long key in appData.masterEnemyGroups.Keys )
		{				
			if( tutorialEnemyCnt == wave )
			{
				long[] enemyIds = appData.masterEnemyGroups[key].enemyIds;
				enemyUnit = new GameObject[enemyIds.Length];
				enemySpine = new SpineChara[enemyIds.Length];
				assetEnemySpine = new AssetSpine[enemyIds.Length];
				for( int i = 0; i < enemyIds.Length; i++ ){
					long enemyId = enemyIds[i];
					// Both lookups throw if the JSON refers to an enemy or monster id that is
					// missing from the loaded tables.
					MasterEnemyData masterEnemy = appData.masterEnemies[enemyId];
					MasterMonsterData masterMonster = appData.masterMonsters[masterEnemy.masterMonsterId];
					
					assetEnemySpine[i] = this.gameObject.AddComponent<AssetSpine>();
					assetEnemySpine[i].prefabName = masterMonster.spineFileName;
					// For example, a spineFileName of "abc" gives the resource path
					// "Skeletons/abc".
					assetEnemySpine[i].resourceName = string.Format("Skeletons/{0}",masterMonster.spineFileName);
					assetEnemySpine[i].isTuto = true;
				}
			}
			
			tutorialEnemyCnt++;
		}
		
		
		
	}

	/// <summary>
	/// チュートリアル記述内容を適応する
	/// 
	/// LoadPlayableBattle(tutorial)
	/// </summary>
	protected void LoadPlayableBattle(string tutoText)
	{
		// Resources.Load takes the path without a file extension; a missing asset gives null, and
		// reading .text then throws.
		TextAsset textAsset = Resources.Load(tutoText) as TextAsset;
		
		string jsonString = textAsset.text;
		// Every space is removed, including spaces inside string values, before MiniJSON parses
		// the text.
		jsonString = jsonString.Replace(" ",string.Empty);
		var dict = (Json.Deserialize(jsonString)) as Dictionary<string, object>;
		// If the text is not a JSON object, all four tables are left as they were.
		if( dict != null ){
			// ENEMY///
			appData.masterEnemies.Clear ();
			// Each table is cleared and then refilled; a missing key throws, and Dictionary.Add
			// throws on a duplicate id.
			var parse1 = dict["enemies"] as List<object>;
			foreach (var data in parse1) {
				var dict1 = (Dictionary<string, object>)data;
				var me = new MasterEnemyData (dict1);
				appData.masterEnemies.Add (me.id, me);
			}
			
			// ENEMY_GROUP///
			appData.masterEnemyGroups.Clear ();
			var parse2 = dict["enemy_groups"] as List<object>;
			foreach (var data2 in parse2) {
				var dict2 = (Dictionary<string, object>)data2;
				var meg = new MasterEnemyGroupData (dict2);
				appData.masterEnemyGroups.Add (meg.id, meg);
			}

			// ENEMY_FORMAYION ////
			appData.masterEnemyFormations.Clear ();
			var parse3 = dict["enemy_formations"] as List<object>;
			foreach (var data3 in parse3) {
				var dict3 = (Dictionary<string, object>)data3;
				var mef = new MasterEnemyFormation (dict3);
				// Formations are keyed by groupId, so the JSON may hold only one formation per
				// enemy group.
				appData.masterEnemyFormations.Add (mef.groupId, mef);
			}
			// ENEMY_AI////
			appData.masterEnemyAis.Clear ();
			var parse4 = dict["enemy_ais"] as List<object>;
			foreach (var data4 in parse4) {
				var dict4 = (Dictionary<string, object>)data4;
				var mea = new MasterEnemyAi (dict4);
				appData.masterEnemyAis.Add (mea.id, mea);
			}
		}
	}

	/// <summary>
	/// プレイヤーキャラをインスタンスに登録
	/// </summary>
	protected void CreatePlayer()
	{
		// Players are built only in wave 0; later waves keep the same units.
		if (wave != 0) {
			return;
		}
		
		playerUnit = new GameObject[3];
		playerSpine = new SpineChara[3];
		
		for (int i = 0; i < 3; i++) {
			// プレイヤー生成///
			playerUnit [i] = (GameObject)Instantiate (Resources.Load (playerSpineFileName [i]), new Vector3 (-100, 0, 0), Quaternion.identity);
			playerUnit [i].AddComponent<SkeletonUtility>();
			playerUnit [i].AddComponent<MoveControll>();
			playerUnit [i].AddComponent<SpineChara>();
			playerUnit [i].AddComponent<CharaStatus>();
			playerUnit [i].tag = "Player";
			playerUnit [i].name = "PLAYER" + i;
			playerUnit [i].transform.SetScale (1.6f, 1.6f, 1.6f);
			
			SkeletonUtility suPlayer = playerUnit [i].GetComponent<SkeletonUtility> ();
			suPlayer.skeletonRenderer.skeleton.FlipX = (false);
			Animator anPlayer = playerUnit [i].GetComponent<Animator> ();
			// Each unit gets its own instance of the animator controller, not a shared asset.
			anPlayer.runtimeAnimatorController = (RuntimeAnimatorController)Instantiate (Resources.Load ("Animation/skeleton_Controller"));
		}
		
		
		for (int i = 0; i < playerSpine.Length; i++) {
			playerSpine [i] = playerUnit [i].GetComponent<SpineChara> ();
			playerSpine [i].manager = this;
			// データ設定///
			UserMedalData userMedalData = new UserMedalData ();
			userMedalData.id = 0;
			userMedalData.masterMedalId = 1;
			userMedalData.level = 1;
			userMedalData.exp = 0;
			userMedalData.rarity = 1;
			userMedalData.disposalPrice = 0;
			userMedalData.abilityPoint = 0;
			userMedalData.life = 1800;			// 体力
			userMedalData.attack = 5280;		// 腕力
			userMedalData.intelligence = 4180;	// 魔力
			userMedalData.defense = 1000;		// 防御
			userMedalData.agility = 128;		// 素早さ
			int[] _currentSkillId = new int[] { 15, 41, 68 };	// 装備スキルid
			userMedalData.currentSkillId = _currentSkillId [i];
			int[] _masterMedalId = new int[] { 64, 152, 75 };	// 装備メダルId
			// Throws if medal 64, 152 or 75 is missing from appData.masterMedals.
			userMedalData.masterMedal = appData.masterMedals [_masterMedalId [i]];
			userMedalData.masterMonster = appData.masterMonsters [appData.masterMedals [_masterMedalId [i]].masterMonsterId];
			playerSpine [i].setPlayerUnitData (userMedalData);
			
			playerSpine [i].skillGauge = playerSpine[i].gameObject.AddComponent<SkillGauge>();
			// Gauges step 235 units to the right per slot: x = -328, -93 and 142, all at y = -480.
			playerSpine[i].skillGauge.vecPosition = new Vector3(-328.0f + 235 * i,-480.0f, 0);
			playerSpine[i].skillGauge.spineChara = playerSpine[i];
			playerSpine[i].skillGauge.manager = this;
			
			// 技ゲージの増える量を0にする///
			playerSpine[i].skillGageNotAccumulate = true;
			
			// 無敵に設定///
			playerSpine[i].invulnerability = true;
			
			// 初期の隊列を設定する。
			playerSpine [i].vertical = i % 2;
			playerSpine [i].horizontal = i;
			playerSpine [i].vecBasePosition = new Vector3 (FormationBase.x_pos [playerSpine [i].vertical], 0, FormationBase.z_pos [playerSpine [i].horizontal]);
		}
		
		// The component type is resolved by name at runtime and cast to FormationBase.
		playerFormation = (FormationBase)this.gameObject.AddComponent(Type.GetType("Formation"));
		playerFormation.manager = this;
		// Both matrices set values only on the diagonal, one per slot, with values 6, 4, 2 and 50
		// each.
		int[,] effective = new int[,] {
			{ 6, 0, 0 },
			{ 0, 4, 0 },
			{ 0, 0, 2 }
		};
		playerFormation.effective = effective;
		int[,] effectiveValue = new int[,] {
			{ 50, 0, 0 },
			{ 0, 50, 0 },
			{ 0, 0, 50 }
		};
		playerFormation.effectiveValue = effectiveValue;
		
		
		// アイコン生成///
		CreateMedalIcon();
		
		// エフェクト読み込み///
		LoadPlayerEffect();
	}

	/// <summary>
	/// チュートリアルのフラグ3を判定する
	/// 条件を満たすとチュートリアルのシーン3が開始する
	/// </summary>
	protected void TriggerTutorial3()
	{
		if( isTutorial3 )
			return;
		
		for( int i = 0; i < playerSpine.Length; i++)
		{
			// The threshold is truncated to int; for example, maxHp 1800 gives 1620, so hp 1620
			// already starts scene 3. Any one player qualifies, and the enemy check is reached
			// only if no player does.
			if( playerSpine[i].hp <= (int)(playerSpine[i].maxHp * 0.9f) )
			{
				BattleTutorialScene3 btsl = gameObject.AddComponent<BattleTutorialScene3> ();
				btsl.manager = this;
				mainState = MainState.TutotiralScene3;
				return;
			}
		}
		
		for( int i = 0; i < enemySpine.Length; i++)
		{
			// At 70 percent, maxHp 250 gives a threshold of 175.
			if( enemySpine[i].hp <= (int)(enemySpine[i].maxHp * 0.7f) )
			{
				BattleTutorialScene3 btsl = gameObject.AddComponent<BattleTutorialScene3> ();
				btsl.manager = this;
				mainState = MainState.TutotiralScene3;
				return;
			}
		}
	}
	
	/// <summary>
	/// Runs only after isTutorial3 is true; the thresholds are lower, 50 percent for players and 35
	/// percent for enemies (maxHp 250 gives (int)87.5 = 87).
	/// </summary>
	private void TriggerTutorial4()
	{
		if( !isTutorial3 )
			return;
		
		if( isTutorial4 )
			return;
		
		for( int i = 0; i < playerSpine.Length; i++)
		{
			if( playerSpine[i].hp <= (int)(playerSpine[i].maxHp * 0.5f) )
			{
				BattleTutorialScene4 btsl = gameObject.AddComponent<BattleTutorialScene4>();
				btsl.manager = this;
				isTutorial4 = true;
				mainState = MainState.TutotiralScene4;
				return;
			}
		}
		
		for( int i = 0; i < enemySpine.Length; i++)
		{
			if( enemySpine[i].hp <= (int)(enemySpine[i].maxHp * 0.35f) )
			{
				BattleTutorialScene4 btsl = gameObject.AddComponent<BattleTutorialScene4>();
				btsl.manager = this;
				isTutorial4 = true;
				mainState = MainState.TutotiralScene4;
				return;
			}
		}
	}
	
	protected void TriggerTutorial5()
	{
		if( !isTutorial3 )
			return;
		
		if( !isTutorial4 )
			return;
		
		if( isTutorial5 )
			return;
		
		// Scene 5 needs no HP condition; it waits only until the enemy formation is no longer
		// active.
		if( enemyFormation.isActive )
			return;
		
		
		BattleTutorialScene5 btsl = gameObject.AddComponent<BattleTutorialScene5>();
		btsl.manager = this;
		isTutorial5 = true;
		mainState = MainState.TutotiralScene5;
	}
	
	protected void TriggerTutorial6()
	{
		if( isTutorial6 )
			return;
		
		// Checks player 0 only; at half HP it adds a tutorial input component along with scene 6.
		if( playerSpine[0].hp <= (int)(playerSpine[0].maxHp * 0.5f) )
		{
			
			// 技発動///
			InputManagerTutorial1 imt = this.gameObject.AddComponent<InputManagerTutorial1>();
			imt.manager = this;
			
			
			BattleTutorialScene6 btsl = gameObject.AddComponent<BattleTutorialScene6>();
			btsl.manager = this;
			
			isTutorial6 = true;
			mainState = MainState.TutotiralScene6;
		}
	}
	
	protected void TriggerTutorial7()
	{
		if( !isTutorial6 )
			return;
		
		if( isTutorial7 )
			return;
		
		// Uses enemy index 2, so the wave 1 group needs at least three enemies; maxHp 1000 gives a
		// threshold of 450 here.
		if( enemySpine[2].hp <= (int)(enemySpine[2].maxHp * 0.45f) )
		{
			
			
			BattleTutorialScene7 btsl = gameObject.AddComponent<BattleTutorialScene7>();
			btsl.manager = this;
			
			isTutorial7 = true;
			mainState = MainState.TutotiralScene7;
		}
	}
	
	private void TriggerTutorial8()
	{
		if( !isTutorial6 )
			return;
		
		if( !isTutorial7 )
			return;
		
		if( isTutorial8 )
			return;
		
		// The 25 percent threshold follows scene 7's 45 percent, for example 250 when maxHp is
		// 1000.
		if( enemySpine[2].hp <= (int)(enemySpine[2].maxHp * 0.25f) )
		{
			BattleTutorialScene8 btsl = gameObject.AddComponent<BattleTutorialScene8>();
			btsl.manager = this;
			
			isTutorial8 = true;
			mainState = MainState.TutotiralScene8;
		}
	}

	/// 世界の終わり///
	private void TriggerTutorial9()
	{
		if( !isTutorial6 )
			return;
		
		if( !isTutorial7 )
			return;
		
		if( !isTutorial8 )
			return;
		
		if (isTutorial9)
			return;
		
		BattleTutorialScene9 btsl9 = gameObject.AddComponent<BattleTutorialScene9>();
		btsl9.manager = this;
		
		isTutorial9 = true;
		mainState = MainState.TutotiralScene9;
	}

	/// <summary>
	/// Units already dead are skipped; for the rest, hp and isDead are set before a Damage
	/// component with value 9999 and no delay is attached.
	/// </summary>
	private void AllAnnihilation()
	{
		for( int cnt = 0; cnt < playerSpine.Length; cnt++){
			if( !playerSpine[cnt].isDead ){
				playerSpine[cnt].hp = 0;
				playerSpine[cnt].isDead = true;
				Damage damage = playerSpine[cnt].gameObject.AddComponent<Damage>();
				damage.delayTime = 0;
				damage.damageValue = 9999;
				damage.manager = this;
				damage.spineChara = playerSpine[cnt];
			}
		}
		for( int cnt = 0; cnt < enemySpine.Length; cnt++){
			if( !enemySpine[cnt].isDead ){
				enemySpine[cnt].hp = 0;
				enemySpine[cnt].isDead = true;
				Damage damage = enemySpine[cnt].gameObject.AddComponent<Damage>();
				damage.delayTime = 0;
				damage.damageValue = 9999;
				damage.manager = this;
				damage.spineChara = enemySpine[cnt];
			}
		}
	}
	
	/// <summary>
	/// 偽装用のユーザーメダルデータを取得する。
	/// </summary>
	/// <returns>The disguise user medal.</returns>
	/// <param name="index">Index.</param>
	protected UserMedalData GetDisguiseUserMedal(int index)
	{
		UserMedalData userMedalData = new UserMedalData();
		userMedalData.id = 0;
		userMedalData.level = 1;
		userMedalData.exp = 0;
		userMedalData.rarity = 3;
		userMedalData.disposalPrice = 0;
		userMedalData.abilityPoint = 0;

		switch (index) {
		case 0:
			userMedalData.life = 250;		// 体力
			userMedalData.attack = 65;		// 腕力
			userMedalData.intelligence = 5;	// 魔力
			userMedalData.defense = 65;		// 防御
			userMedalData.agility = 400;	// 素早さ
			userMedalData.currentSkillId = 61;
			userMedalData.masterMedal = appData.masterMedals [63];
			userMedalData.masterMonster = appData.masterMonsters [appData.masterMedals [63].masterMonsterId];
			userMedalData.masterMedalId = userMedalData.masterMedal.id;

			userMedalData.masterMedal.hitRate = 100;
			
			break;
		case 2:
			userMedalData.life = 220;		// 体力
			userMedalData.attack = 20;		// 腕力
			userMedalData.intelligence = 65;	// 魔力
			userMedalData.defense = 70;		// 防御
			userMedalData.agility = 350;	// 素早さ
			userMedalData.currentSkillId = 7;
			userMedalData.masterMedal = appData.masterMedals [124];
			userMedalData.masterMonster = appData.masterMonsters [appData.masterMedals [124].masterMonsterId];
			userMedalData.masterMedalId = userMedalData.masterMedal.id;

			userMedalData.masterMedal.hitRate = 100;
			
			break;
		case 1:
			userMedalData.life = 210;		// 体力
			userMedalData.attack = 5;		// 腕力
			userMedalData.intelligence = 65;	// 魔力
			userMedalData.defense = 65;		// 防御
			userMedalData.agility = 300;	// 素早さ
			userMedalData.currentSkillId = 42;
			userMedalData.masterMedal = appData.masterMedals [68];
			userMedalData.masterMonster = appData.masterMonsters [appData.masterMedals [68].masterMonsterId];
			userMedalData.masterMedalId = userMedalData.masterMedal.id;

			userMedalData.masterMedal.hitRate = 100;
			break;
		}
		return(userMedalData);
	}
	
}
