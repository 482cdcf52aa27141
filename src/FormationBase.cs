/*
 * Applies a 3x3 formation buff to one side of the battle. effective holds a FormationState per
 * cell and effectiveValue its amount. Each frame MainLoop has CheckInvocation decide from the
 * living characters' cells whether the formation is active, resets every character's bonus stats
 * and, while active, lets the function for its cell write the new bonus. renderMarker keeps isMark
 * in step with how many characters survive, and an enemy formation switching off plays a break
 * effect with camera shakes. Text and color helpers read static tables indexed by the same cell
 * values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AssetLoader;

public class FormationBase : MonoBehaviour {

	public	string			name = string.Empty;
	public	bool			isActive,isEnemy,isMark;
	/// <summary>
	/// Cell values index taskTable and effectiveMasterColor in FormationState order; Start counts
	/// the nonzero cells into activeCellCount.
	/// </summary>
	public	int[,]			effective = new int[3,3];
	public	int[,]			effectiveValue = new int[3,3];
	public	string[,]		effectiveText = new string[,] { { string.Empty,string.Empty,string.Empty },
															{ string.Empty,string.Empty,string.Empty },
															{ string.Empty,string.Empty,string.Empty } };
	public	int				activeCellCount;

	public	Manager			manager;

	public	enum FormationState {
		None,
		AtkUpIm,
		AtkUpPer,
		DefUpIm,
		DefUpPer,
		AgiUpIm,
		AgiUpPer,
		IntUpIm,
		IntUpPer,
		FormationStateMax,
	}

	/// The cell values of effective[,] by the names DrawTerrainCellExtend uses: 1 fixed, 2 percent.
	public static class Effective {
		public const int ATK1 = (int)FormationState.AtkUpIm, ATK2 = (int)FormationState.AtkUpPer;
		public const int DEF1 = (int)FormationState.DefUpIm, DEF2 = (int)FormationState.DefUpPer;
		public const int AGI1 = (int)FormationState.AgiUpIm, AGI2 = (int)FormationState.AgiUpPer;
		public const int INT1 = (int)FormationState.IntUpIm, INT2 = (int)FormationState.IntUpPer;
	}

	/// <summary>
	/// Column h maps to x_pos and row v to z_pos; the enemy side mirrors x.
	/// </summary>
	public	static float[]	x_pos = new float[] { -2.2f,-4.2f,-6.2f };
	public	static float[]	z_pos = new float[] { -4.0f,2.0f,8.0f };
	/// <summary>
	/// Indexed by FormationState: {0} takes the cell's value and {1} the up or down word, and the
	/// entries with ％ are the percent kinds.
	/// </summary>
	public	static string[]	effectiveMasterString = new string[] { string.Empty,
															"攻撃力{0}" + "{1}",
															"攻撃力{0}％" + "{1}",
															"防御力{0}" + "{1}",
															"防御力{0}％" + "{1}",
															"すばやさ{0}" + "{1}",
															"すばやさ{0}％" + "{1}",
															"魔力{0}" + "{1}",
															"魔力{0}％" + "{1}" };
	/// <summary>
	/// Text colors in the same index order: attack red, defense blue, agility green, intelligence
	/// purple, and None transparent.
	/// </summary>
	public	static Color[]	effectiveMasterColor = new Color[] {
															new Color( 0,0,0,0 ),
															new Color( 1,0,0,1 ),
															new Color( 1,0,0,1 ),
															new Color( 0,0,1,1 ),
															new Color( 0,0,1,1 ),
															new Color( 0,1,0,1 ),
															new Color( 0,1,0,1 ),
															new Color( 0.5f,0,0.5f,1 ),
															new Color( 0.5f,0,0.5f,1 ) };

	protected	UnityEngine.Object	objAsset;
	/// <summary>
	/// Set by effectLoadCoroutine once the bundle asset arrives; AssetLoadWait polls it.
	/// </summary>
	protected	bool			isObjAsset;
	/// <summary>
	/// Lets SetFormation do its cell pass only once.
	/// </summary>
	protected	bool			isInitirized;
	protected	bool			loadMark;

	public		FormationState	formationState;

	// 関数ポインタ用宣言＆テーブル
	public delegate void formationFunction( SpineChara spineChara );
	public struct funcArray {
		public formationFunction funcTable;
	}
	private	funcArray[]		taskTable;

	public	enum MainFormationState {
		FormationSet,
		AssetLoadWait,
		AssetObjSet,
		GetSPFXInstance,
		MainLoop,
		MainFormationStateMax,
	}

	// 関数ポインタ用宣言＆テーブル
	public delegate void mainFormationFunction();
	public struct mainFuncArray {
		public mainFormationFunction mainFuncTable;
	}
	private	mainFuncArray[]	mainTaskTable;

	public	MainFormationState mainFormationState;

	// Use this for initialization
	protected virtual void Start () {
		isActive = false;
		activeCellCount = 0;

		for( int v = 0;v < 3;v++ ) {
			for( int h = 0;h < 3;h++ ) {
				if( effective[v,h] != 0 ) {
					activeCellCount++;
				}
			}
		}

		// Managerが無い時はskip
		if( manager == null ) {
			return;
		}

		taskTable = new funcArray[ (int)FormationState.FormationStateMax ];

		taskTable[ (int)FormationState.None						].funcTable = None;
		taskTable[ (int)FormationState.AtkUpIm					].funcTable	= AtkUpIm;
		taskTable[ (int)FormationState.AtkUpPer					].funcTable	= AtkUpPer;
		taskTable[ (int)FormationState.DefUpIm					].funcTable	= DefUpIm;
		taskTable[ (int)FormationState.DefUpPer					].funcTable	= DefUpPer;
		taskTable[ (int)FormationState.AgiUpIm					].funcTable	= AgiUpIm;
		taskTable[ (int)FormationState.AgiUpPer					].funcTable	= AgiUpPer;
		taskTable[ (int)FormationState.IntUpIm					].funcTable	= IntUpIm;
		taskTable[ (int)FormationState.IntUpPer					].funcTable	= IntUpPer;

		mainTaskTable = new mainFuncArray[ (int)MainFormationState.MainFormationStateMax ];

		mainTaskTable[ (int)MainFormationState.FormationSet					].mainFuncTable	= FormationSet;
		mainTaskTable[ (int)MainFormationState.AssetLoadWait				].mainFuncTable	= AssetLoadWait;
		mainTaskTable[ (int)MainFormationState.AssetObjSet					].mainFuncTable	= AssetObjSet;
		mainTaskTable[ (int)MainFormationState.GetSPFXInstance				].mainFuncTable	= GetSPFXInstance;
		mainTaskTable[ (int)MainFormationState.MainLoop						].mainFuncTable	= MainLoop;
	}

	// Update is called once per frame
	protected virtual void Update () {
		// Managerが無い時はskip
		if( manager == null ) {
			return;
		}

		// FormationSet jumps straight to MainLoop; the asset states run only if mainFormationState
		// is set to AssetLoadWait from outside.
		mainTaskTable[ (int)mainFormationState ].mainFuncTable();
	}

	private void FormationSet() {

		mainFormationState = MainFormationState.MainLoop;
	}

	void AssetLoadWait() {
		if( isObjAsset == false ) {
			return;
		}

		mainFormationState = MainFormationState.AssetObjSet;
	}

	void AssetObjSet() {

		SetFormation();

		mainFormationState = MainFormationState.GetSPFXInstance;
	}

	void GetSPFXInstance() {
		mainFormationState = MainFormationState.MainLoop;
	}

	void MainLoop() {

		// Activity is decided first, so this frame's bonuses already follow the new isActive.
		CheckInvocation();

		SpineChara[]	spineCharaTable;

		if( isEnemy ) {
			spineCharaTable = manager.enemySpine;
		}else {
			spineCharaTable = manager.playerSpine;
		}

		for( int i = 0;i < spineCharaTable.Length;i++ ) {
			// Entry 0 is None, which zeroes all four bonuses, so a character holds at most its
			// current cell's bonus and loses it as soon as the formation goes inactive.
			taskTable[ 0 ].funcTable.Invoke( spineCharaTable[i] );

			if( isActive ) {
				taskTable[ effective[spineCharaTable[i].horizontal,spineCharaTable[i].vertical] ].funcTable.Invoke( spineCharaTable[i] );
			}
		}

		renderMarker();
	}

	private	void renderMarker() {
		SpineChara[]	spineCharaTable;

		if( isEnemy ) {
			spineCharaTable = manager.enemySpine;
		}else {
			spineCharaTable = manager.playerSpine;
		}

		int	alive = 0;
		for( int i = 0;i < spineCharaTable.Length;i++ ) {
			if( !spineCharaTable[i].isDead ) {
				alive++;
			}
		}

		// A lit mark goes off once half or fewer survive, e.g. 3 of 6 is 0.5, not above it. An
		// enemy mark lights only with more than half alive and the formation active; a player mark
		// lights with at least three alive regardless of isActive.
		if( isMark ) {
			if( ((float)alive / (float)spineCharaTable.Length) > 0.5f ) {
			}else {
				isMark = false;
			}
		}else {
			if( isEnemy ) {
				if( ((float)alive / (float)spineCharaTable.Length) > 0.5f ) {
					if( isActive ) {
						isMark = true;
					}
				}
			}else {
			// 味方生存数が3以上なら点灯
				if( alive >= 3 ) {
					isMark = true;
				}
			}
		}
	}

	/// <summary>
	/// Zeroes the bonus stats of every character on this side before removing the component.
	/// </summary>
	public void Term() {
		SpineChara[]	spineCharaTable;

		if( isEnemy ) {
			spineCharaTable = manager.enemySpine;
		}else {
			spineCharaTable = manager.playerSpine;
		}

		for( int i = 0;i < spineCharaTable.Length;i++ ) {
			spineCharaTable[i].fAttack = 0;
			spineCharaTable[i].fDefense = 0;
			spineCharaTable[i].fIntelligence = 0;
			spineCharaTable[i].fAgility = 0;
		}

		Destroy( this );
	}

	protected void SetFormation() {
		if( isInitirized == false ) {
			for( int v = 0;v < 3;v++ ) {
				for( int h = 0;h < 3;h++ ) {
					if( effective[v,h] > 0 ) {
						Vector3 pos = new Vector3( x_pos[h],0,z_pos[v] );
						if( isEnemy ) {
							pos.x *= -1;
						}
					}
				}
			}
			isInitirized = true;
		}
	}

	/// <summary>
	/// count is living characters on a cell with a positive value; deadCount goes up once per
	/// living enemy. An active enemy formation stays on while count exceeds half of activeCellCount
	/// and more than half the enemies live; otherwise it switches off and plays the break effect.
	/// Example: 3 cells, 2 occupied, 3 of 5 enemies alive gives 1.5 &lt; 2 and 2.5 &lt; 3, so it
	/// stays active.
	/// </summary>
	private void CheckInvocation() {
		// 効果あり（1以上）なら加算
		int	count = 0;
		if( isActive ) {
			if( isEnemy ) {
				int	deadCount = 0;
				for( int i = 0;i < manager.enemySpine.Length;i++ ) {
					if( !manager.enemySpine[i].isDead ) {
						deadCount++;
						if( effective[manager.enemySpine[i].horizontal,manager.enemySpine[i].vertical] > 0 ) {
							count++;
						}
					}
				}
				// activeのバフがついた数値の過半数を越えた時、（敵の過半数を越えた時）
				if( (activeCellCount / 2.0f) < count ) {
					if( (manager.enemySpine.Length / 2.0f) < deadCount ) {
						isActive = true;
					}else {
						isActive = false;
						FormationBrakeEffect();
					}
				}else {
					isActive = false;
					FormationBrakeEffect();
				}
			}else {
				// 正常に発動しているspineCharaを数える
				for( int i = 0;i < manager.playerSpine.Length;i++ ) {
					// A player formation stays active while more than half the side stands alive
					// on buffed cells, e.g. 2 of 3 gives 0.67; this side never plays the break
					// effect.
					if( !manager.playerSpine[i].isDead ) {
						if( effective[manager.playerSpine[i].horizontal,manager.playerSpine[i].vertical] > 0 ) {
							count++;
						}
					}
				}

				// バフにある条件を過半数満たしたらバフがつく設定
					if( ( (float)count / (float)manager.playerSpine.Length ) > 0.5f ) {
						isActive = true;
					}else {
						isActive = false;
					}
			}
		}else {
			// Switching on is stricter than staying on: an enemy formation needs count at least
			// activeCellCount plus more than half the enemies alive.
			if( isEnemy ) {
				int	deadCount = 0;
				for( int i = 0;i < manager.enemySpine.Length;i++ ) {
					if( !manager.enemySpine[i].isDead ) {
						deadCount++;

						// 正常に発動しているspineCharaを数える
						if( effective[manager.enemySpine[i].horizontal,manager.enemySpine[i].vertical] > 0 ) {
							count++;
						}
					}
				}

				// activeのバフがついた数値が敵＋バフ効果ありの条件を満たしたら
				if( activeCellCount <= count ) {
					// 生存している敵の数が過半数を越えた時
					if( (manager.enemySpine.Length / 2.0f) < deadCount ) {
						isActive = true;
					}else {
						isActive = false;
					}
				}else {
					isActive = false;
				}
			}else {
				// 正常に発動しているspineCharaを数える
				for( int i = 0;i < manager.playerSpine.Length;i++ ) {
					if( !manager.playerSpine[i].isDead ) {
						if( effective[manager.playerSpine[i].horizontal,manager.playerSpine[i].vertical] > 0 ) {
							count++;
						}
					}
				}

				// 味方全員が効果ありの位置で生存していたらバフがつく設定
				if( count == manager.playerSpine.Length ) {
					isActive = true;
				}else {
						isActive = false;
				}
			}
		}
	}

	// 効果なしの処理
	protected void None( SpineChara spineChara ) {
		// Called for every character each frame before its cell's bonus, so bonuses never stack
		// across frames.
		spineChara.fAttack = 0;
		spineChara.fDefense = 0;
		spineChara.fAgility = 0;
		spineChara.fIntelligence = 0;
	}

	protected void AtkUpIm( SpineChara spineChara ) {
		// 数値上昇
		spineChara.fAttack = effectiveValue[  spineChara.horizontal,spineChara.vertical ];
	}

	protected void AtkUpPer( SpineChara spineChara ) {
		// ％増加
		int	attackOrg = spineChara.GetAttackOrg();
		// Percent bonus from the base stat, truncated and raised to at least 1: base 45 at 10
		// gives 4.5, stored as 4; base 5 at 10 gives 0.5, stored as 1.
		int	fAttack = (int)( attackOrg *( effectiveValue[  spineChara.horizontal,spineChara.vertical ] / 100.0f ) );
		if( fAttack == 0 ) {
			fAttack = 1;
		}
		spineChara.fAttack = fAttack;
	}

	protected void DefUpIm( SpineChara spineChara ) {
		// 数値上昇
		spineChara.fDefense = effectiveValue[  spineChara.horizontal,spineChara.vertical ];
	}

	protected void DefUpPer( SpineChara spineChara ) {
		// ％増加
		int	defenceOrg = spineChara.GetDefenseOrg();
		// Same truncate-then-minimum-1 rule, applied to base defense.
		int	fDefence = (int)( defenceOrg *( effectiveValue[  spineChara.horizontal,spineChara.vertical ] / 100.0f ) );
		if( fDefence == 0 ) {
			fDefence = 1;
		}
		spineChara.fDefense = fDefence;
	}

	protected void AgiUpIm( SpineChara spineChara ) {
		// 数値上昇
		spineChara.fAgility = effectiveValue[  spineChara.horizontal,spineChara.vertical ];
	}

	protected void AgiUpPer( SpineChara spineChara ) {
		// ％増加
		int	agilityOrg = spineChara.GetAgilityOrg();
		int	fAgility = (int)( agilityOrg *( effectiveValue[  spineChara.horizontal,spineChara.vertical ] / 100.0f ) );
		if( fAgility == 0 ) {
			fAgility = 1;
		}
		spineChara.fAgility = fAgility;
	}

	protected void IntUpIm( SpineChara spineChara ) {
		// 数値上昇
		spineChara.fIntelligence = effectiveValue[  spineChara.horizontal,spineChara.vertical ];
	}

	protected void IntUpPer( SpineChara spineChara ) {
		// ％増加
		int	intelligenceOrg = spineChara.GetIntelligenceOrg();
		int	fIntelligence = (int)( intelligenceOrg *( effectiveValue[  spineChara.horizontal,spineChara.vertical ] / 100.0f ) );
		if( fIntelligence == 0 ) {
			fIntelligence = 1;
		}
		spineChara.fIntelligence = fIntelligence;
	}

	public void ObjPointSetActive( bool set ) {
	}

	/// <summary>
	/// Loads a GameObject from an asset bundle; a null result logs, records
	/// Manager.assetErrorMessage and removes this component, otherwise the asset is kept and
	/// isObjAsset lets AssetLoadWait advance.
	/// </summary>
	protected IEnumerator effectLoadCoroutine( string fileName ) {
		yield return AssetLoadManager.Instance.LoadAssetBundle( fileName, typeof(GameObject),true, (string asset_name, UnityEngine.Object asset) => {
			if( asset == null ){
				Debug.LogError( string.Format( "ASSET:{0}が見つかりません",fileName ),gameObject );
				Manager.assetErrorMessage = string.Format ("ASSET:{0}が見つかりません",fileName);
				Destroy (this);
				return;
			}
			
			objAsset = asset;
			isObjAsset = true;
		});
	}

	// 陣形崩壊通知（エフェクト表示と破壊音）
	private void FormationBrakeEffect() {

		AssetEffect	assetEffect;
		// Added to the manager's object rather than this one; the main, depth and UI cameras then
		// shake with staggered delays.
		assetEffect = manager.gameObject.AddComponent< AssetEffect >();

		assetEffect.prefabName = "SPFXlc_break.prefab";
		assetEffect.position = new Vector3( 3, 1, 0 );
		assetEffect.seName = "se_spfxlc_hit_break";

		assetEffect.Play();

		iTween.ShakePosition( Camera.main.gameObject, iTween.Hash( "x", 3.0f, "y", 3.0f, "z", 5.0f, "time", 0.950f, "delay", 0.550f ) );
		iTween.ShakePosition( manager.depthCamera.gameObject, iTween.Hash( "x", 40.0f, "time", 1.056f, "delay", 0.750f ) );
		iTween.ShakePosition( manager.uiCamera.gameObject, iTween.Hash( "x", 24.0f, "y", 24.0f, "time", 0.88000005f, "delay", 0.750f ) );
	}

	/// <summary>
	/// The two arguments are used directly as the first and second array index.
	/// </summary>
	public int GetEffective( int horizontal,int vertical ) {
		return effective[ horizontal,vertical ];
	}

	public int GetEffectiveValue( int horizontal,int vertical ) {
		return effectiveValue[ horizontal,vertical ];
	}

	// effectiveMasterStringを使用して、
	// アップ、ダウン文字列と数値からstringを作成し、文字列リストに登録する
	// {0}に数値、{1}にアップ、ダウン判定が入るのでそれぞれ置き換える
	public void CreateEffectiveText() {
		for( int v = 0;v < 3;v++ ) {
			for( int h = 0;h < 3;h++ ) {
				if( effective[v,h] > 0 ) {
					effectiveText[v,h] = string.Format( effectiveMasterString[ effective[v,h] ],effectiveValue[v,h],"アップ" );
				}else if( effective[v,h] < 0 ) {
					effectiveText[v,h] = string.Format( effectiveMasterString[ effective[v,h] ],effectiveValue[v,h],"ダウン" );
				}
			}
		}
	}

	//  返却用（バフを受けている場所座標の文字列を返して文字に変換する）
	public string GetEffectiveText( int horizontal,int vertical ) {
		return effectiveText[ horizontal,vertical ];
	}

	//  返却用（バフを受けている場所座標の色）
	public Color GetEffectiveTextColor( int horizontal,int vertical ) {
		// Picks the color by the cell's FormationState, so a value of 0 gives the transparent
		// entry.
		return effectiveMasterColor[ effective[horizontal,vertical] ];
	}
}
