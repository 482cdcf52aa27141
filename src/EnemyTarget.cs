/*
 * When it starts, attaches a lock-on effect with a sound above the enemy character, raised further
 * for a boss. Each frame it then runs a one-state table that removes this component whenever
 * baseLoadEffet is null.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class EnemyTarget : MonoBehaviour {
	
	public	SpineChara	spineChara = null;
	
	private BaseLoadEffect	baseLoadEffet = null;
	
	
	private enum EnemyTargetState : int
	{
		EnemyTargetLoop = 0,
		
		
		MaxLength,
	};

	private delegate void EnemyTargetFunction();
	
	[StructLayout(LayoutKind.Sequential)]
	private struct funcArray
	{
		public EnemyTargetFunction funcTable;
	}

	private funcArray[]	taskTable;
	
	private EnemyTargetState		enemyTargetState = EnemyTargetState.EnemyTargetLoop;


	void Start()
	{
		// function init
		taskTable = new funcArray[(int)EnemyTargetState.MaxLength];
		// Start must fill the table before the first Update, which calls through it with no null
		// check.
		taskTable[(int)EnemyTargetState.EnemyTargetLoop].funcTable	= this.EnemyTargetLoop;
		

		BaseResidentEffect effect	= spineChara.gameObject.AddComponent<BaseResidentEffect>();
		
		effect.manager					= spineChara.manager;
		effect.assetObject				= spineChara.manager.resident.enemyLockonTarget02;
		effect.pos						= spineChara.transform.position;
		// The effect sits 3.0 above the character position, or 3.6 for a boss.
		effect.offsetY					= 3.0f;
		
		if(spineChara.isBoss() )
		{
			effect.offsetY += 0.6f;
		}
		
		effect.gui						= true;
		effect.seFile					= "001_se_ui_go";
		effect.Play();
	}

	void Update()
	{
		// 下記状態遷移
		taskTable[(int)enemyTargetState].funcTable();
	}
	
	void EnemyTargetLoop()
	{
		// リソースがない場合がある場合がある
		if(baseLoadEffet == null)
		{
			Term();	// 自殺して復活するかぁ〜・・・
		}
		
		return;
	}
	
	/// <summary>
	/// リストアイテム破棄
	/// </summary>
	void Term()
	{
		// 自殺
		Destroy(this);
	}
}
