/*
 * Runs one healing skill on the caster as a timed chain of per-frame states. Start dims the
 * background, builds the delegate table and gathers targets from the skill's offset data, either
 * relative to the caster or at fixed formation slots. The states then play the aura and skill name
 * and trigger the support animation at half speed. They attach a hit effect to each target and
 * play the caster's matching self effects, then wait. After that the caster goes back to its base
 * position, the heal values are shown, and Term restores the battlefield. totalTime is shared by
 * the timed states.
 */
using System.Linq;
using UnityEngine;


public class SkillHeal : SkillBase
{
	/// <summary>
	/// Both values go unchanged to ShowDamageValue for every target.
	/// </summary>
	const float COEFFICIENT = 2.0f;
	const int TYPE = 2;

	public enum SkillHealState
	{
		AuraPlay,
		AuraLoop,
		HitPlay,
		CutOut,
		Play,
		ShowDamage,
		Clean,

		MaxLength,
	};

	public struct funcArray
	{
		public taskFunction funcTable;
	};

	public delegate void taskFunction();

	private Animator animator;
	private AnimatorStateInfo animatorStateInfo;
	private float totalTime;

	BaseLoadEffect baseLoadEffectCutIn;

	private SPFX.SPFXInstance spfxAttack;

	private funcArray[] taskTable;
	private SkillHealState skillHealState;

	// Use this for initialization
	void Start()
	{
		base.Start();

		//	奥指定
		ColorControll colorControll = manager.depthCanvasBG.AddComponent<ColorControll>();
		// Dims the background image toward 30% grey over 0.8 seconds; Term later returns it to
		// white over 0.3 seconds.
		colorControll.image = manager.depthCanvasBG.GetComponent<UnityEngine.UI.Image>();
		colorControll.targetColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);
		colorControll.playTime = 0.80f;

		//	テーブルの初期化
		taskTable = new funcArray[(int)SkillHealState.MaxLength];
		taskTable[(int)SkillHealState.AuraPlay].funcTable = AuraPlay;
		taskTable[(int)SkillHealState.AuraLoop].funcTable = AuraLoop;
		taskTable[(int)SkillHealState.HitPlay].funcTable = HitPlay;
		taskTable[(int)SkillHealState.CutOut].funcTable = CutOut;
		taskTable[(int)SkillHealState.Play].funcTable = Play;
		taskTable[(int)SkillHealState.ShowDamage].funcTable = ShowDamage;
		taskTable[(int)SkillHealState.Clean].funcTable = Clean;
		
		//	サーチ
		int offsetId = appData.masterSkills[skillId].skillOffsetType;
		MasterSkillOffsetData masterSkillOffset = appData.masterSkillOffsets[offsetId];
		switch (masterSkillOffset.type)
		{
			//	自分が対象
			case ConstData.SkillOffsetType.Self:
				SearchTarget();
				break;

			//	常にステージ中央
			case ConstData.SkillOffsetType.Field:
				SearchTargetAbsolutely();
				break;

			//	通常攻撃と同じ場所
			case ConstData.SkillOffsetType.SameNormalAttack:
				// For this offset type no state runs: Term restores the scene and destroys the
				// component at once.
				Term();
				return;
		}
	}

	// Update is called once per frame
	void Update()
	{
		// skillHealState is never set in Start, so the first frame runs AuraPlay, the enum's first
		// value.
		taskTable[(int)skillHealState].funcTable();
	}

	private void AuraPlay()
	{
		//	オーラ再生
		spineChara.auraEffect.Play( spineChara.vecBasePosition, 0 );

		SkillText skillText = spineChara.gameObject.AddComponent<SkillText>();
		skillText.manager = manager;
		skillText.skillName = appData.masterSkills[skillId].name;
		skillText.spineChara = spineChara;
		
		skillHealState = SkillHealState.AuraLoop;
	}

	private void AuraLoop()
	{
		// Waits while GetPlayEnd reports true and moves on in the first frame it reports false.
		if ( spineChara.auraEffect.GetPlayEnd() == true )
		{
			return;
		}

		//	回復アニメーション
		animator = spineChara.transform.GetComponent<Animator>();
		// The Animator is fetched only here, and CutOut and Play use it later, so the sequence
		// must pass through this state first.
		animator.SetTrigger("SkillSupport");

		animator.speed = 0.5f;

		skillHealState = SkillHealState.HitPlay;
	}
	
	private void HitPlay()
	{
		//	ヒットエフェクト
		if(Manager.isNoSpark == false)
		{
			skillHitEffect2 = new SkillEffect2[listTargetSpine.Count];
			for( int i = 0; i < listTargetSpine.Count; i++ )
			{
				skillHitEffect2[i] = ((SpineChara)listTargetSpine[i]).gameObject.AddComponent<SkillEffect2>();
				skillHitEffect2[i].seFile = appData.masterSkills[skillId].seFileName;
				// Each hit effect waits 2.26 seconds plus 0.06 per target-space effect played;
				// with oneTimePlayTargetSpaceEffect at 5 that is 2.56 seconds.
				skillHitEffect2[i].delayTime = oneTimePlayTargetSpaceEffect * 0.06f + 2.26f;
				skillHitEffect2[i].vecStart = listTargetSpine[i].vecBasePosition;
				skillHitEffect2[i].tracking = true;
				skillHitEffect2[i].spineChara = (SpineChara)listTargetSpine[i];
				skillHitEffect2[i].playFlg = true;
				skillHitEffect2[i].offsetY = appData.masterSkills[skillId].targetEffectOffsetY;
				// objEff is set right after AddComponent, before SkillEffect2.Start runs and reads
				// it.
				skillHitEffect2[i].objEff = spineChara.skillHitEffect.GetInstantiateEffect( appData.masterSkills[skillId].targetEffectName, listTargetSpine[i].vecBasePosition );
            }
        }

		if (spineChara.selfEffect != null)
		{
			for (int i = 0; i < spineChara.selfEffect.Length; i++)
			{
				if (spineChara.selfEffect[i] != null && spineChara.selfEffect[i].skillId == skillId)
				{
					// Self effects use the same count with a 1.16-second base, so with 5 they
					// start at 1.46 seconds, 1.1 seconds before the hit effects.
					spineChara.selfEffect[i].Play(spineChara.transform.position, oneTimePlayTargetSpaceEffect * 0.06f + 1.16f);
				}
			}
		}
		
		skillHealState = SkillHealState.CutOut;
	}

	//	カットアウト演出
	public void CutOut()
	{
		totalTime += Time.deltaTime;
		// Holds the half-speed animation for two seconds, then restores normal speed and puts the
		// caster back on the Default layer.
		if (totalTime > 2.0f)
		{
			totalTime = 0.0f;

			animator.speed = 1.0f;

			spineChara.gameObject.layer = LayerMask.NameToLayer("Default");
		
			skillHealState = SkillHealState.Play;
		}
	}

	//	再生
	public void Play()
	{
		AnimatorStateInfo animatorStateInfo = animator.GetCurrentAnimatorStateInfo(0);
		// Waits for the animator to reach its stand state, then slides the caster back to its base
		// position over 0.2 seconds.
		if (animatorStateInfo.IsName("stand"))
		{
			MoveControll moveControll = spineChara.GetComponent<MoveControll>();
			moveControll.setMove(spineChara.gameObject.transform.position, spineChara.vecBasePosition, 0.2f, true, 0.0f, false);

			skillHealState = SkillHealState.ShowDamage;
			return ;
		}
	}

	//	ダメージ表示
	public void ShowDamage()
	{
		totalTime += Time.deltaTime;
		// Shows the heal 1.4 seconds after the move back starts; totalTime is reset so Clean can
		// measure its own 1.2 seconds.
		if (totalTime < 1.4f )
		{
			return ;
		}
		for( int i = 0; i < listTargetSpine.Count; i++ )
		{
			ShowDamageValue( spineChara, listTargetSpine[i], COEFFICIENT, TYPE, 0 );
		}
		
		totalTime = 0;

		skillHealState = SkillHealState.Clean;
	}

	//	お掃除
	private void Clean()
	{
		totalTime += Time.deltaTime;
		if (totalTime < 1.2f)
		{
			return ;
		}

		spineChara.gameObject.transform.position = spineChara.vecBasePosition;

		Term();
	}

	//	終了
	private void Term()
	{
		// Re-activates all units and clears the caster's skill flag. Then, for each living unit in
		// playerSpine, it fades the medal in and re-enables gauge accumulation over 0.2 seconds.
		manager.setAllUnitActive(true);
		spineChara.isSkill = false;
		
		//	奥指定
		ColorControll colorControll = manager.depthCanvasBG.AddComponent<ColorControll>();
		colorControll.image = manager.depthCanvasBG.GetComponent<UnityEngine.UI.Image>();
		colorControll.targetColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		colorControll.playTime = 0.30f;

		for( int i = 0; i < manager.playerSpine.Length; i++ )
		{
			if( manager.playerSpine[i].isDead == false )
			{
				manager.playerSpine[i].medalIcon.FadeIn(0.20f);
			}
		}

		for( int i = 0; i < manager.playerSpine.Length; i++ )
		{
			if( manager.playerSpine[i].isDead == false )
			{
				SkillGauge skillGauge = manager.playerSpine[i].gameObject.GetComponent<SkillGauge>();
				skillGauge.EnableAccumulateEffect( 0.20f );
			}
		}

		Destroy(this);
	}

	private void SearchTarget()		//　　そのスキルの使用者をターゲットに
	{
		int offsetId = appData.masterSkills[skillId].skillOffsetType;
		MasterSkillOffsetData masterSkillOffset = appData.masterSkillOffsets[offsetId];

		int[][] search = masterSkillOffset.offsets;
		listTargetSpine.Clear();
		// Target type Self takes only the caster and plays both range effects on its slot; type
		// All checks every offset row; any other type leaves the list empty.
		if (appData.masterSkills[skillId].targetMemberType == ConstData.TargetMemberType.Self)
		{
			//	キャラの陣営
			listTargetSpine.Add(spineChara);

			//	ターゲット範囲のエフェクト
			PlayTargetSpaceEffect(spineChara.vertical, spineChara.horizontal, spineChara.isEnemy);
			PlayeTargetDecisionEffect(spineChara.vertical, spineChara.horizontal, spineChara.isEnemy);
		}
        else
		if (appData.masterSkills[skillId].targetMemberType == ConstData.TargetMemberType.All)
		{
			//	陣形位置
			for( int i = 0; i < search.Length; i++ ) 
			{
				CheckRelative(search[i][0],search[i][1]);
			}
		}
	}
	
	private void SearchTargetAbsolutely()      //　　味方全員に効果
	{
		int offsetId = appData.masterSkills[skillId].skillOffsetType;
		MasterSkillOffsetData masterSkillOffset = appData.masterSkillOffsets[offsetId];

		int[][] search = masterSkillOffset.offsets;
		listTargetSpine.Clear();
		if (appData.masterSkills[skillId].targetMemberType == ConstData.TargetMemberType.Self)
		{
			//	キャラの陣営
			listTargetSpine.Add(spineChara);

			//	ターゲット範囲のエフェクト
			PlayTargetSpaceEffect(spineChara.vertical, spineChara.horizontal, spineChara.isEnemy);
			PlayeTargetDecisionEffect(spineChara.vertical, spineChara.horizontal, spineChara.isEnemy);
		}
		else
		if (appData.masterSkills[skillId].targetMemberType == ConstData.TargetMemberType.All)
		{
			//	陣形位置
			for( int i = 0; i < search.Length; i++ ) 
			{
				CheckAbsolutely(search[i][0],search[i][1]);
			}
		}
	}
	
	private void CheckRelative(int v_add, int h_add)
	{
		//	自分の位置 
		int v_base = spineChara.vertical;
		int h_base = spineChara.horizontal;
		
		//	陣地の補正
		v_base *= -1;
		
		// The caster's vertical slot is negated before the offset is added: with vertical 1,
		// horizontal 2 and offset (2, -1), v_num is -1 - 1 + 2 = 0 and h_num is 1.
		int v_num = v_base-1+v_add;
		int h_num = h_base+h_add;
		
		// Searches the caster's own side, enemySpine for an enemy caster and playerSpine
		// otherwise; the range effect plays even if no living unit stands on the slot.
		SpineChara[] targetSpine = manager.playerSpine;
		//	陣営が敵
		if( spineChara.isEnemy == true )
		{
			targetSpine = manager.enemySpine;
			//	ターゲット範囲のエフェクト
			PlayTargetSpaceEffect( v_num, h_num, true );
		}
		else
		{
			//	ターゲット範囲のエフェクト
			PlayTargetSpaceEffect( v_num, h_num, false );
		}


		//	敵を抽出
		for( int i = 0; i < targetSpine.Length; i++ )
		{
			if( targetSpine[i].isDead != true &&
			    targetSpine[i].vertical == v_num &&
			    targetSpine[i].horizontal == h_num )
			{
				listTargetSpine.Add(targetSpine[i]);

				//	ターゲット範囲のエフェクト
				if( spineChara.isEnemy == true )
				{
					PlayeTargetDecisionEffect( v_num, h_num, true );
				}
				else
				{
					PlayeTargetDecisionEffect( v_num, h_num, false );
				}
			}
		}
	}
	
	private void CheckAbsolutely(int v_add, int h_add)
	{
		//	陣形の絶対指定
		v_add = System.Math.Abs (v_add);

		// Ignores the caster's slot: the vertical offset loses its sign and the horizontal is
		// mirrored, so offset (-2, 1) gives v_num 1, h_num 0, and (1, 0) gives v_num 0, h_num 1.
		int v_num = v_add-1;
		int h_num = h_add*-1+1;
		
		SpineChara[] targetSpine = manager.playerSpine;
		//	陣営が敵
		if( spineChara.isEnemy == true )
		{
			targetSpine = manager.enemySpine;
			//	ターゲット範囲のエフェクト
			PlayTargetSpaceEffect( v_num, h_num, true );
		}
		else
		{
			//	ターゲット範囲のエフェクト
			PlayTargetSpaceEffect( v_num, h_num, false );
		}

		//	敵を抽出
		for( int i = 0; i < targetSpine.Length; i++ )
		{
			if( targetSpine[i].isDead != true &&
			    targetSpine[i].vertical == v_num &&
			    targetSpine[i].horizontal == h_num )
			{
				listTargetSpine.Add(targetSpine[i]);

				//	ターゲット範囲のエフェクト
				if( spineChara.isEnemy == true )
				{
					PlayeTargetDecisionEffect( v_num, h_num, true );
				}
				else
				{
					PlayeTargetDecisionEffect( v_num, h_num, false );
				}
			}
		}
	}
}
