/*
 * Runs one attack skill as a per-frame state machine on the caster. Start dims the background,
 * fills a delegate table indexed by SkillAttackState, and fills listTargetSpine from the skill's
 * offset data. Update then calls the delegate for skillAttackState each frame, and each state
 * method sets the next state in enum order. The cut-in triggers the caster's animator, the cut-out
 * applies damage, stat changes and status effects to every listed target, and the later states
 * wait for the animation and fades before Term destroys the component. The states that wait on a
 * timer share totalTime and reset it to zero as they hand over.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillAttack : SkillBase {

	/// <summary>
	/// Value order must match the taskTable entries set up in Start. MaxLength sizes that table, so
	/// it must stay last and is never used as a state.
	/// </summary>
	public enum SkillAttackState
	{
		AuraPlay,		// 気合演出
		AuraLoop,		// 気合のループ演出
		HitPlay,		// 着弾演出
		CutInLoad,		// カットインをロードする
		CutIn,			// カットインをしている間
		CutOut,			// カットインを抜ける
		Play,
		DimOff,
		Clean,
		MaxLength,
	}

	/// <summary>
	/// Wraps a single delegate so that taskTable can hold one callable per state.
	/// </summary>
	public struct funcArray
	{
		public taskFunction funcTable ;
	}

	public delegate void			taskFunction();

	/// <summary>
	/// Set only in CutIn and read every frame by Play, so Play must never run before CutIn has
	/// fired.
	/// </summary>
	private Animator				animator;
	private AnimatorStateInfo	animatorStateInfo;
	/// <summary>
	/// Seconds accumulated by the timed states; CutIn, CutOut, DimOff and Clean each add
	/// Time.deltaTime and reset it to zero when their wait ends.
	/// </summary>
	private float				totalTime = 0.0f;

	private				BaseLoadEffect			baseLoadEffectCutIn;			// カットイン

	private funcArray[]					taskTable ;
	/// <summary>
	/// Starts at AuraPlay, so the first Update always begins the aura.
	/// </summary>
	private SkillAttackState			skillAttackState = SkillAttackState.AuraPlay;

	/// <summary>
	/// COEFFICIENT and TYPE are passed unchanged to every ShowDamageValue call in CutOut.
	/// </summary>
	private float				COEFFICIENT = 2.0f;
	private int					TYPE = 1;

	// Use this for initialization
	void Start () 
	{
		// Unity invokes only this Start, so the base class setup runs through this explicit call.
		base.Start();

		// Fades the background image to a 0.3 grey over 0.8 seconds; DimOff adds a second
		// ColorControll that fades it back to white.
		ColorControll colorControll = manager.depthCanvasBG.AddComponent<ColorControll>();
		colorControll.image = manager.depthCanvasBG.GetComponent<Image>();
		colorControll.targetColor = new Color(0.3f,0.3f,0.3f,1.0f);
		colorControll.playTime = 0.8f;
		
		// Every state below MaxLength gets its method here; adding a state needs both an enum
		// value and an entry, or Update would call a null delegate.
		taskTable	= new funcArray[(int) SkillAttackState.MaxLength] ;
		taskTable[(int) SkillAttackState.AuraPlay].funcTable	= AuraPlay ;
		taskTable[(int) SkillAttackState.AuraLoop].funcTable	= AuraLoop ;
		taskTable[(int) SkillAttackState.HitPlay].funcTable		= HitPlay ;
		taskTable[(int) SkillAttackState.CutInLoad].funcTable	= CutInLoad ;
		taskTable[(int) SkillAttackState.CutIn].funcTable		= CutIn ;
		taskTable[(int) SkillAttackState.CutOut].funcTable		= CutOut ;
		taskTable[(int) SkillAttackState.Play].funcTable		= Play ;
		taskTable[(int) SkillAttackState.DimOff].funcTable		= DimOff ;
		taskTable[(int) SkillAttackState.Clean].funcTable		= Clean ;


        // The skill row names an offset row. When that key is missing the message is logged and
        // Debug.Break pauses the editor, but the code carries on, and the dictionary indexer in
        // the switch below then throws KeyNotFoundException.
        int skillOffsetIndex = appData.masterSkills[skillId].skillOffsetType;
        if (!appData.masterSkillOffsets.ContainsKey(skillOffsetIndex))
        {
            Debug.Log(string.Format("SKILL OFFSETのデータ「{0}」が存在しない", skillOffsetIndex));
            Debug.Break();
        }

		// 着弾点に基づくスキルの場合対象を探す
		switch( appData.masterSkillOffsets[skillOffsetIndex].type )
		{
		case ConstData.SkillOffsetType.Self:
			SearchTarget();
			break;
		case ConstData.SkillOffsetType.Field:
			SearchTarget();
			break;
		case ConstData.SkillOffsetType.SameNormalAttack:
			SearchTarget();
			break;
		}
	}

	void Update()
	{
		// Only one state method runs per frame, so a state change made here takes effect on the
		// next frame.
		taskTable[(int) skillAttackState].funcTable();
	}

	/// <summary>
	/// Runs for one frame only. It starts the aura, attaches a SkillText showing the skill name,
	/// and for isKerberos casters plays a ducked sound for the listed skill ids.
	/// </summary>
	private void AuraPlay()
	{
		if( spineChara != null )
		{
			spineChara.auraEffect.Play( spineChara.vecBasePosition, 0.0f );
		}

		SkillText skillText = spineChara.gameObject.AddComponent<SkillText>();
		skillText.manager = manager;
		skillText.skillName = appData.masterSkills[skillId].name;
		skillText.spineChara = spineChara;
		if( spineChara.isKerberos )
		{
			if( skillId == 20001  || skillId == 10032 || skillId == 19 ) 
			{
				SoundManager.GetInstance().PlaySeDucking( "st_keru_004" );
			}
		}

		skillAttackState = SkillAttackState.AuraLoop;
	}

	/// <summary>
	/// Stays in this state while GetPlayEnd returns true, and moves on to HitPlay on the first
	/// frame it returns false.
	/// </summary>
	private void AuraLoop()
	{
		if( spineChara.auraEffect.GetPlayEnd() == true ){ return; }

		skillAttackState = SkillAttackState.HitPlay;
	}

	/// <summary>
	/// Runs for one frame. Unless Manager.isNoSpark is set, it attaches one SkillEffect2 to each
	/// target. Each one is delayed 1.8 seconds, tracks its target, and uses an effect instance
	/// created at the target's base position and raised by targetEffectOffsetY.
	/// </summary>
	private void HitPlay()
	{
		// ヒット演出開始
		if (!Manager.isNoSpark) {
			// The array is sized to the current target count. It is not created at all when sparks
			// are off.
			skillHitEffect2 = new SkillEffect2[listTargetSpine.Count];
			for (int i = 0; i < listTargetSpine.Count; i++) {
				skillHitEffect2 [i] = listTargetSpine [i].gameObject.AddComponent<SkillEffect2> ();
				skillHitEffect2 [i].seFile = appData.masterSkills [skillId].seFileName;
				skillHitEffect2 [i].delayTime = 1.8f;
				skillHitEffect2 [i].vecStart = listTargetSpine [i].vecBasePosition;
				skillHitEffect2 [i].tracking = true;
				skillHitEffect2 [i].spineChara = listTargetSpine [i];
				skillHitEffect2 [i].playFlg = true;
				skillHitEffect2 [i].offsetY = appData.masterSkills [skillId].targetEffectOffsetY;
				skillHitEffect2 [i].objEff = spineChara.skillHitEffect.GetInstantiateEffect (appData.masterSkills [skillId].targetEffectName, listTargetSpine [i].vecBasePosition);
			}
		}

		skillAttackState = SkillAttackState.CutInLoad;
	}

    /// <summary>
    /// Runs for one frame. A shoot effect is only built when shootEffectName is neither null nor
    /// empty, so skills without one skip straight to CutIn.
    /// </summary>
    public void CutInLoad()
	{
		// カットイン準備
		if (appData.masterSkills[skillId].shootEffectName != null && appData.masterSkills[skillId].shootEffectName != string.Empty) {
			skillShootEffect = new SkillEffect[listTargetSpine.Count];
			for (int i = 0; i < skillShootEffect.Length; i++) {
				skillShootEffect[i] = listTargetSpine[i].gameObject.AddComponent<SkillEffect>();
				// The prefab name is the master name with ".prefab" appended; for example, "Fire"
				// becomes "Fire.prefab". Each shot flies from the caster's base position to its
				// target in 0.2 seconds after a 1.5 second delay.
				skillShootEffect[i].prefabName = string.Format("{0}.prefab", appData.masterSkills[skillId].shootEffectName);
				skillShootEffect[i].delayTime = 1.5f;
				skillShootEffect[i].vecStart = spineChara.vecBasePosition;
				skillShootEffect[i].vecEnd = listTargetSpine[i].vecBasePosition;
				skillShootEffect[i].moveTime = 0.2f;
				skillShootEffect[i].playFlg = true;
			}
		}

		skillAttackState = SkillAttackState.CutIn;
	}


	/// <summary>
	/// Waits until more than one second has gathered since the state began. All of the cut-in work
	/// then happens in that single frame, and totalTime is zeroed so that CutOut times from here.
	/// </summary>
	public void CutIn()
	{ 
		totalTime += Time.deltaTime;
		
		if( totalTime > 1.0f )
		{
			totalTime = 0.0f;
			setBlur( true );			// ダメージを与えに行くタイミング
			
			// The Animator is cached in a field because Play polls it every frame afterward.
			animator = spineChara.transform.GetComponent<Animator>();
			animator.SetTrigger( "SkillAttack" );
			animator.speed = 1.0f;
			
			for( int i = 0 ; i < manager.playerSpine.Length ; i ++ )
			{
				// Turns the unit mesh renderers back on for both sides before the attack animation
				// plays.
				manager.playerUnit[i].gameObject.GetComponent< MeshRenderer >().enabled = true;
			}
			
			for( int i = 0 ; i < manager.enemyUnit.Length ; i ++ )
			{
				manager.enemyUnit[i].gameObject.GetComponent< MeshRenderer >().enabled = true;
			}
			
			animator.speed = 1.0f;
			
			// カットアウトを実行する。
			skillAttackState = SkillAttackState.CutOut;
			
			// 自分を動かす必要があるならディレイを入れて動かす
			MoveChara( moveType , 0.75f );  
			
			spineChara.gameObject.layer = LayerMask.NameToLayer("Default");

			// 属性によって自身の魔法陣発動
			if( spineChara.selfEffect != null )
			{
				// Fires only the self effects whose skillId equals this skill; null slots are
				// skipped.
				for( int i = 0 ; i < spineChara.selfEffect.Length ; i ++ )
				{
					if( spineChara.selfEffect[i] != null && spineChara.selfEffect[i].skillId == skillId )
					{
						spineChara.selfEffect[i].Play( spineChara.transform.position, 0.0f );
					}
				}
			}
		}
    }
	
    /// <summary>
    /// Starts half a second after CutIn fired, because CutIn zeroed totalTime. All damage, stat
    /// changes and status effects are applied in that one frame, and then the state moves to Play.
    /// </summary>
    public void CutOut()
	{
		totalTime += Time.deltaTime;
		
		if( totalTime > 0.5f )
		{
			setBlur( false );
			
			for( int i = 0 ; i < listTargetSpine.Count ; i ++ )
			{
				int damage = 0;
				// For RandomMultiple, each list entry is one hit, so the same target can appear
				// more than once and take one ShowDamageValue per entry, with hit index i.
				// Otherwise each target takes selfAttackCount hits that are summed, for example
				// three calls with j = 0, 1, 2. fixDamage[i] is passed whenever fixDamage is set.
				if( appData.masterSkills[skillId].targetEnemyType == ConstData.TargetEnemyType.RandomMultiple )
				{
					damage += ShowDamageValue( spineChara , listTargetSpine[i] , COEFFICIENT , TYPE , i );
				}
				else
				{
					for( int j = 0; j < appData.masterSkills[skillId].selfAttackCount; j++ )
					{
						if (fixDamage != null) {
							damage += ShowDamageValue (spineChara, listTargetSpine [i], COEFFICIENT, TYPE, j, fixDamage [i]);
						} else {
                            damage += ShowDamageValue( spineChara , listTargetSpine[i] , COEFFICIENT , TYPE , j );
						}
					}
				}
                
				// The soul shards are sized by the absolute total, so a negative sum still gives a
				// positive power.
				CreateSoul( listTargetSpine[i] , Mathf.Abs( damage ) );

				// 味方補正0以外
				if( appData.masterSkills[skillId].memberAttackRate != 0 &&
				    listTargetSpine[i] != null &&
				    listTargetSpine[i].isEnemy == spineChara.isEnemy )
				{
					int addAttack = listTargetSpine[i].GetAttackOrg();
					int power = (int)(addAttack * ( appData.masterSkills[skillId].memberAttackRate / 100.0f ));

					if( power == 0 )
					{
						if( appData.masterSkills[skillId].memberAttackRate > 0 )
						{
							power = 1;
						}
						else
						{
							power = -1;
						}
					}

					// 攻撃力増強中なら一回クリア
					if( listTargetSpine[i].bAttack > 0 )
					{
						// Any existing change is cleared before being overwritten. isBAttackExtend
						// is set only when the old and new values share a sign, such as a buff on
						// top of a buff.
						listTargetSpine[i].charaStatus.ClearBAttack();
						if( power > 0 )
						{
							listTargetSpine[i].charaStatus.isBAttackExtend = true;
						}
					}
					else if( listTargetSpine[i].bAttack < 0 )
					{
						listTargetSpine[i].charaStatus.ClearBAttack();
						if( power < 0 )
						{
							listTargetSpine[i].charaStatus.isBAttackExtend = true;
						}
					}
					
					// The new value replaces the old one outright rather than adding to it. The
					// duration comes from memberDurationTime.
					listTargetSpine[i].bAttack = power;
					listTargetSpine[i].bAttackTime = appData.masterSkills[skillId].memberDurationTime;
				}
				
				// 敵補正0以外
				if( appData.masterSkills[skillId].enemyAttackRate != 0 &&
				    listTargetSpine[i] != null &&
				    listTargetSpine[i].isEnemy != spineChara.isEnemy )
				{
					int addAttack = listTargetSpine[i].GetAttackOrg();
					int power = (int)(addAttack * ( appData.masterSkills[skillId].enemyAttackRate / 100.0f ));

					if( power == 0 )
					{
						if( appData.masterSkills[skillId].enemyAttackRate > 0 )
						{
							power = 1;
						}
						else
						{
							power = -1;
						}
					}

					if( listTargetSpine[i].bAttack > 0 )
					{
						listTargetSpine[i].charaStatus.ClearBAttack();
						if( power > 0 )
						{
							listTargetSpine[i].charaStatus.isBAttackExtend = true;
						}
					}
					else if( listTargetSpine[i].bAttack < 0 )
					{
						listTargetSpine[i].charaStatus.ClearBAttack();
						if( power < 0 )
						{
							listTargetSpine[i].charaStatus.isBAttackExtend = true;
						}
					}
					
					listTargetSpine[i].bAttack = power;
					listTargetSpine[i].bAttackTime = appData.masterSkills[skillId].enemyDurationTime;
				}

				// Intelligence follows the same truncate, force-to-plus-or-minus-one, clear and
				// overwrite steps. Its ally and enemy blocks are independent, just as they are for
				// attack.
				if( appData.masterSkills[skillId].memberIntelligenceRate != 0 &&
				    listTargetSpine[i] != null &&
				    listTargetSpine[i].isEnemy == spineChara.isEnemy )
				{
					int addIntelligence = listTargetSpine[i].GetIntelligenceOrg();
					int power = (int)(addIntelligence * ( appData.masterSkills[skillId].memberIntelligenceRate / 100.0f ));

					if( power == 0 )
					{
						if( appData.masterSkills[skillId].memberIntelligenceRate > 0 )
						{
							power = 1;
						}
						else
						{
							power = -1;
						}
					}
					
					if( listTargetSpine[i].bIntelligence > 0 )
					{
						listTargetSpine[i].charaStatus.ClearBIntelligence();
						if( power > 0 )
						{
							listTargetSpine[i].charaStatus.isBIntelligenceExtend = true;
						}
					}
					else if( listTargetSpine[i].bIntelligence < 0 )
					{
						listTargetSpine[i].charaStatus.ClearBIntelligence();
						if( power < 0 )
						{
							listTargetSpine[i].charaStatus.isBIntelligenceExtend = true;
						}
					}
					
					listTargetSpine[i].bIntelligence = power;
					listTargetSpine[i].bIntelligenceTime = appData.masterSkills[skillId].memberDurationTime;
				}
				
				if( appData.masterSkills[skillId].enemyIntelligenceRate != 0 &&
				    listTargetSpine[i] != null &&
				    listTargetSpine[i].isEnemy != spineChara.isEnemy )
				{
					int addIntelligence = listTargetSpine[i].GetIntelligenceOrg();
					int power = (int)(addIntelligence * ( appData.masterSkills[skillId].enemyIntelligenceRate / 100.0f ));

					if( power == 0 )
					{
						if( appData.masterSkills[skillId].enemyIntelligenceRate > 0 )
						{
							power = 1;
						}
						else
						{
							power = -1;
						}
					}
					
					if( listTargetSpine[i].bIntelligence > 0 )
					{
						listTargetSpine[i].charaStatus.ClearBIntelligence();
						if( power > 0 )
						{
							listTargetSpine[i].charaStatus.isBIntelligenceExtend = true;
						}
					}
					else if( listTargetSpine[i].bIntelligence < 0 )
					{
						listTargetSpine[i].charaStatus.ClearBIntelligence();
						if( power < 0 )
						{
							listTargetSpine[i].charaStatus.isBIntelligenceExtend = true;
						}
					}
					
					listTargetSpine[i].bIntelligence = power;
					listTargetSpine[i].bIntelligenceTime = appData.masterSkills[skillId].enemyDurationTime;
				}

				// Unlike attack and intelligence, defense uses else-if. Whenever memberDefenseRate
				// is nonzero, enemyDefenseRate is not applied to any target, even an opposing one.
				if( appData.masterSkills[skillId].memberDefenseRate != 0 )
				{
					if( listTargetSpine[i] != null && listTargetSpine[i].isEnemy == spineChara.isEnemy )
					{
						int defense = listTargetSpine[i].GetDefenseOrg();
						int power = (int)(defense * (appData.masterSkills[skillId].memberDefenseRate / 100.0f));

						if( power == 0 )
						{
							if( appData.masterSkills[skillId].memberDefenseRate > 0 )
							{
								power = 1;
							}
							else
							{
								power = -1;
							}
						}

						if( listTargetSpine[i].bDefense > 0 )
						{
							listTargetSpine[i].charaStatus.ClearBDefense();
							if( power > 0 )
							{
								listTargetSpine[i].charaStatus.isBDefenseExtend = true;
							}
						}
						else if( listTargetSpine[i].bDefense < 0 )
						{
							listTargetSpine[i].charaStatus.ClearBDefense();
							if( power < 0 )
							{
								listTargetSpine[i].charaStatus.isBDefenseExtend = true;
							}
						}

						listTargetSpine[i].bDefense = power;
						listTargetSpine[i].bDefenseTime = appData.masterSkills[skillId].memberDurationTime;
					}
				}
				else if( appData.masterSkills[skillId].enemyDefenseRate != 0 )
				{
					if( listTargetSpine[i] != null && listTargetSpine[i].isEnemy != spineChara.isEnemy )
					{
						int defense = listTargetSpine[i].GetDefenseOrg();
						int power = (int)(defense * (appData.masterSkills[skillId].enemyDefenseRate / 100.0f));

						if( power == 0 )
						{
							if( appData.masterSkills[skillId].enemyDefenseRate > 0 )
							{
								power = 1;
							}
							else
							{
								power = -1;
							}
						}

						if( listTargetSpine[i].bDefense > 0 )
						{
							listTargetSpine[i].charaStatus.ClearBDefense();
							if( power > 0 )
							{
								listTargetSpine[i].charaStatus.isBDefenseExtend = true;
							}
						}
						else if( listTargetSpine[i].bDefense < 0 )
						{
							listTargetSpine[i].charaStatus.ClearBDefense();
							if( power < 0 )
							{
								listTargetSpine[i].charaStatus.isBDefenseExtend = true;
							}
						}

						listTargetSpine[i].bDefense = power;
						listTargetSpine[i].bDefenseTime = appData.masterSkills[skillId].enemyDurationTime;
					}
				}

				// Agility has the same else-if shape as defense, so a nonzero memberAgilityRate
				// shuts out enemyAgilityRate.
				if( appData.masterSkills[skillId].memberAgilityRate != 0 )
				{
					if( listTargetSpine[i] != null && listTargetSpine[i].isEnemy == spineChara.isEnemy )
					{
						int agi = listTargetSpine[i].GetAgilityOrg();
						int power = (int)(agi * (appData.masterSkills[skillId].memberAgilityRate / 100.0f));

						if( power == 0 )
						{
							if( appData.masterSkills[skillId].memberAgilityRate > 0 )
							{
								power = 1;
							}
							else
							{
								power = -1;
							}
						}

						if( listTargetSpine[i].bAgility > 0 )
						{
							listTargetSpine[i].charaStatus.ClearBAgility();
							if( power > 0 )
							{
								listTargetSpine[i].charaStatus.isBAgilityExtend = true;
							}
						}
						else if( listTargetSpine[i].bAgility < 0 )
						{
							listTargetSpine[i].charaStatus.ClearBAgility();
							if( power < 0 )
							{
								listTargetSpine[i].charaStatus.isBAgilityExtend = true;
							}
						}

						listTargetSpine[i].bAgility = power;
						listTargetSpine[i].bAgilityTime = appData.masterSkills[skillId].memberDurationTime;
					}
				}
				else if( appData.masterSkills[skillId].enemyAgilityRate != 0 )
				{
					if( listTargetSpine[i] != null && listTargetSpine[i].isEnemy != spineChara.isEnemy )
					{
						int agi = listTargetSpine[i].GetAgilityOrg();
						int power = (int)(agi * (appData.masterSkills[skillId].enemyAgilityRate / 100.0f));

						if( power == 0 )
						{
							if( appData.masterSkills[skillId].enemyAgilityRate > 0 )
							{
								power = 1;
							}
							else
							{
								power = -1;
							}
						}

						if( listTargetSpine[i].bAgility > 0 )
						{
							listTargetSpine[i].charaStatus.ClearBAgility();
							if( power > 0 )
							{
								listTargetSpine[i].charaStatus.isBAgilityExtend = true;
							}
						}
						else if( listTargetSpine[i].bAgility < 0 )
						{
							listTargetSpine[i].charaStatus.ClearBAgility();
							if( power < 0 )
							{
								listTargetSpine[i].charaStatus.isBAgilityExtend = true;
							}
						}

						listTargetSpine[i].bAgility = power;
						listTargetSpine[i].bAgilityTime = appData.masterSkills[skillId].enemyDurationTime;
					}
				}

				// Each ailment rolls on its own. Random.Range(0, 100) returns 0 to 99, so an
				// abnormalStateRate of 30 succeeds on rolls 0 to 29, which is 30%. A rate of 100
				// or more always succeeds, and 0 or less never does.
				if( appData.masterSkills[skillId].poisonTime > 0 )
				{
					if( listTargetSpine[i] != null )
					{
						if( appData.masterSkills[skillId].abnormalStateRate > Random.Range( 0, 100 ) )
						{
							listTargetSpine[i].isPoison = true;
							listTargetSpine[i].timePoison = appData.masterSkills[skillId].poisonTime;
						}
					}
				}
				
				if( appData.masterSkills[skillId].sleepTime > 0 )
				{
					if( listTargetSpine[i] != null )
					{
						if( appData.masterSkills[skillId].abnormalStateRate > Random.Range( 0, 100 ) )
						{
							listTargetSpine[i].isSleep = true;
							listTargetSpine[i].timeSleep = appData.masterSkills[skillId].sleepTime;
						}
					}
				}

				if( appData.masterSkills[skillId].paralyzeCount > 0 )
				{
					if( listTargetSpine[i] != null ) 
					{
						if( appData.masterSkills[skillId].abnormalStateRate > Random.Range( 0, 100 ) )
						{
							listTargetSpine[i].isParalysis = true;
							listTargetSpine[i].timeParalysis = appData.masterSkills[skillId].paralyzeCount;
						}
					}
				}

				// stoneRate gates the roll and is also stored as timePetrify, just as
				// paralyzeCount is stored as timeParalysis.
				if( appData.masterSkills[skillId].stoneRate > 0 )
				{
					if( listTargetSpine[i] != null )
					{
						if( appData.masterSkills[skillId].abnormalStateRate > Random.Range( 0, 100 ) )
						{
							listTargetSpine[i].isPetrify = true;
							listTargetSpine[i].timePetrify = appData.masterSkills[skillId].stoneRate;
						}
					}
				}
				
				if( appData.masterSkills[skillId].confuseTime > 0 )
				{
					if( listTargetSpine[i] != null )
					{
						if( appData.masterSkills[skillId].abnormalStateRate > Random.Range( 0, 100 ) )
						{
							listTargetSpine[i].isConfusion = true;
							listTargetSpine[i].timeConfusion = appData.masterSkills[skillId].confuseTime;
						}
					}
				}
			}
			
			// Zeroed here because Play does not use the timer, while DimOff counts from zero.
			totalTime = 0.0f;
			skillAttackState = SkillAttackState.Play;
		}
    }
	
    /// <summary>
    /// Checks animator layer 0 every frame and waits until it is in the "stand" state. It then
    /// sends the caster back to vecBasePosition over 0.4 seconds, and for an enemy caster fades in
    /// the living players' medal icons.
    /// </summary>
    public void Play()
	{
		AnimatorStateInfo animatorStateInfo = animator.GetCurrentAnimatorStateInfo(0);
		if (animatorStateInfo.IsName ("stand")) {
			MoveControll moveControll = spineChara.GetComponent<MoveControll>();
			moveControll.setMove( spineChara.gameObject.transform.position ,spineChara.vecBasePosition , 0.4f , true , 0.0f );
			if( spineChara.isEnemy == true )
			{
				for( int i = 0 ; i < manager.playerSpine.Length ; i ++ )
				{
					if( manager.playerSpine[i].isDead == false )
					{
						manager.playerSpine[i].medalIcon.FadeIn(0.2f);
					}
				}
			}

			// カットアウトが終了したので次の処理へ移る		
			skillAttackState = SkillAttackState.DimOff;
		}
    }
    
    /// <summary>
    /// Holds for 0.8 seconds after Play, then starts a 0.3 second fade of the background back to
    /// white.
    /// </summary>
    public void DimOff()
	{
		totalTime += Time.deltaTime;
		
		if( totalTime < 0.8f )
		{ 
			return; 
		}
		
		totalTime = 0.0f;

        ColorControll colorControll = manager.depthCanvasBG.AddComponent<ColorControll>();
		colorControll.image = manager.depthCanvasBG.GetComponent<Image>();
		colorControll.targetColor = new Color(1.0f,1.0f,1.0f,1.0f);
		colorControll.playTime = 0.3f;

		skillAttackState = SkillAttackState.Clean;
    }
	
    /// <summary>
    /// Waits a further 1.1 seconds, which covers the 0.3 second fade, before tearing down.
    /// </summary>
    private void Clean()
	{
		totalTime += Time.deltaTime;

		if( totalTime < 1.1f )
		{
			return;
		}

		totalTime = 0.0f;

		Term();
    }
    
    /// <summary>
    /// Shows all units again and clears the caster's isSkill flag. For a player caster it fades the
    /// living players' medal icons in here; for an enemy caster this was already done in Play.
    /// </summary>
    private void Term()
	{
		manager.setAllUnitActive( true );			// 表示

		spineChara.isSkill = false;					// スキルフラグ解除

		if( spineChara.isEnemy == false )
		{
			for( int i = 0 ; i < manager.playerSpine.Length ; i ++ )
			{
				if( manager.playerSpine[i].isDead == false )
				{
					manager.playerSpine[i].medalIcon.FadeIn(0.2f);
				}
			}
		}

		for( int i = 0 ; i < manager.playerSpine.Length ; i ++ )
		{
			if( manager.playerSpine[i].isDead == false )
			{
				// Every living player's SkillGauge resumes its accumulate effect, whichever side
				// cast the skill.
				SkillGauge skillGauge = manager.playerSpine[i].gameObject.GetComponent< SkillGauge >();
				skillGauge.EnableAccumulateEffect( 0.2f );
			}
		}
		
		// Removing this component ends Update, so no further state runs.
		Object.Destroy(this);						// スキルスクリプト削除
    }
    
	/// <summary>
	/// 対象の探索処理
	/// </summary>
    private void SearchTarget()
	{
		// Fills listTargetSpine according to the offset type, then narrows it by targetEnemyType.
		// A row whose offsets share one second value five or more times sets moveType to
		// MoveHorizontal last, overriding MoveTarget.
		int skillOffsetType = appData.masterSkills[skillId].skillOffsetType;
		if( appData.masterSkillOffsets[skillOffsetType].type == ConstData.SkillOffsetType.Self )
		{
			int [][] dataArray = appData.masterSkillOffsets[skillOffsetType].offsets;
			
			// 対象を初期化
			listTargetSpine.Clear();
			
			// 対象を探す
			for( int i = 0 ; i < dataArray.Length ; i ++ )
			{				
				CheckRelative( dataArray[i][0] , dataArray[i][1] );
			}
			
			// 対象を最終的に決定する。
			if( appData.masterSkills[skillId].targetEnemyType == ConstData.TargetEnemyType.SameNormalAttack )
			{
				// SameNormalAttack throws away the offset search and uses the caster's
				// normal-attack target alone.
				listTargetSpine.Clear();

				SpineChara targetChara = spineChara.getTargetEnemy();
				listTargetSpine.Add( targetChara );
				moveType = MoveType.MoveTarget;
			}
			else if( appData.masterSkills[skillId].targetEnemyType == ConstData.TargetEnemyType.RandomOne && listTargetSpine.Count > 0 )
			{
				// ランダムなのでランダムに一人選出
				SpineChara targetSpine = listTargetSpine[ Random.Range( 0 , listTargetSpine.Count ) ];
				// RandomOne keeps one entry, chosen uniformly, and only when the search found at
				// least one target. An empty search leaves the list empty.
				listTargetSpine.Clear();
				listTargetSpine.Add( targetSpine );
				
				moveType = MoveType.MoveTarget;
			}
			else if( appData.masterSkills[skillId].targetEnemyType == ConstData.TargetEnemyType.All )
			{
				// 全体なので何もしない
			}
			
			// 同列にそって攻撃する場合は水平移動を行うようにする
			if( CheckHorizontalOffset( dataArray ) )
			{
				moveType = MoveType.MoveHorizontal;
			}

		}
		// 着弾点に依存した形ではなく、絶対地点が対象の場合
		else if( appData.masterSkillOffsets[skillOffsetType].type == ConstData.SkillOffsetType.Field  )
		{
			// Field offsets are absolute cells, so each one goes through CheckAbsolutely. For the
			// random types that call skips the decision effect, which is played below only on the
			// chosen targets.
			int [][] dataArray = appData.masterSkillOffsets[skillOffsetType].offsets;
			
			// 対象を初期化
			listTargetSpine.Clear();
			
			// 対象を探す
			for( int i = 0 ; i < dataArray.Length ; i ++ )
			{				
				CheckAbsolutely( dataArray[i][0] , dataArray[i][1] );
			}

			if( appData.masterSkills[skillId].targetEnemyType == ConstData.TargetEnemyType.SameNormalAttack )
			{
				listTargetSpine.Clear();
				SpineChara targetChara = spineChara.getTargetEnemy();
				listTargetSpine.Add( targetChara );
				PlayeTargetDecisionEffect( targetChara.vertical , targetChara.horizontal , !spineChara.isEnemy );
				
				moveType = MoveType.MoveTarget;
			}
			else if( appData.masterSkills[skillId].targetEnemyType == ConstData.TargetEnemyType.RandomOne && listTargetSpine.Count > 0 )
			{
				// ランダムなのでランダムに一人選出
				SpineChara targetSpine = listTargetSpine[ Random.Range( 0 , listTargetSpine.Count ) ];
				listTargetSpine.Clear();
				listTargetSpine.Add( targetSpine );
				
				PlayeTargetDecisionEffect( targetSpine.vertical , targetSpine.horizontal , !spineChara.isEnemy );
				
				moveType = MoveType.MoveTarget;
			}
			else if( appData.masterSkills[skillId].targetEnemyType == ConstData.TargetEnemyType.All )
			{
				// 全体なので何もしない
			}
			else if( appData.masterSkills[skillId].targetEnemyType == ConstData.TargetEnemyType.RandomMultiple )
			{
				// ランダム複数体
				SpineChara[] targetSpine = new SpineChara[ appData.masterSkills[skillId].selfAttackCount ];
				// Draws selfAttackCount picks with replacement, so one target can be chosen
				// several times. CutOut then deals one hit per entry.
				for( int i = 0 ; i < appData.masterSkills[skillId].selfAttackCount ; i ++ )
				{
					targetSpine[i] = listTargetSpine[ Random.Range( 0 , listTargetSpine.Count ) ];
				}

				listTargetSpine.Clear();

				for( int i = 0 ; i < appData.masterSkills[skillId].selfAttackCount ; i ++ )
				{
					listTargetSpine.Add( targetSpine[i] );
					PlayeTargetDecisionEffect( targetSpine[i].vertical , targetSpine[i].horizontal , !spineChara.isEnemy );
				}

			}
			
			// 同列にそって攻撃する場合は水平移動を行うようにする
			if( CheckHorizontalOffset( dataArray ) )
			{
				moveType = MoveType.MoveHorizontal;
			}
		}
		else if( appData.masterSkillOffsets[skillOffsetType].type == ConstData.SkillOffsetType.SameNormalAttack )
		{  
			// Offsets here are relative to the caster's normal-attack target, not to the caster.
			// Only a single match gives MoveTarget.
			int [][] dataArray = appData.masterSkillOffsets[skillOffsetType].offsets;
			
			// ターゲットを取得
			SpineChara targetSpine = spineChara.getTargetEnemy();
			
			// 対象を探す
			for( int i = 0 ; i < dataArray.Length ; i ++ )
			{				
				CheckRelativeSelf( dataArray[i][0] , dataArray[i][1] , targetSpine );
			}
			
			if( listTargetSpine.Count == 1 )
			{
				moveType = MoveType.MoveTarget;
			}
			
			// 同列にそって攻撃する場合は水平移動を行うようにする
			if( CheckHorizontalOffset( dataArray ) )
			{
				moveType = MoveType.MoveHorizontal;
			}
		}
    }

	private void	CheckRelative( int v_add , int h_add )
	{
		// The caster's vertical is mirrored onto the opposing side, then shifted by one and
		// offset. A caster at (1, 2) with offset (0, 1) searches vertical -1 - 1 + 0 = -2 and
		// horizontal 3. The space effect plays on every searched cell, while the decision effect
		// plays only where a living opponent stands.
		int searchVertical = spineChara.vertical;
		int searchHorizontal = spineChara.horizontal;
		
		// スキルはすべて攻撃を行なうのでこちら側のチームと逆のスキルを発動。
		searchVertical *= -1;
		
		// 基礎列分を追加
		searchVertical -= 1;
		searchVertical += v_add;
		searchHorizontal += h_add;
		PlayTargetSpaceEffect( searchVertical , searchHorizontal , !spineChara.isEnemy );
		
		SpineChara[] searchSpineChara;
		if( spineChara.isEnemy == true )
		{	searchSpineChara = manager.playerSpine;	}
		else
		{	searchSpineChara = manager.enemySpine;	}
		
		for( int i = 0 ; i < searchSpineChara.Length ; i ++ )
		{
			if( searchSpineChara[i].isDead == false &&
			   searchSpineChara[i].vertical == searchVertical &&
			   searchSpineChara[i].horizontal == searchHorizontal )
			{
				listTargetSpine.Add( searchSpineChara[i] );
				PlayeTargetDecisionEffect( searchVertical , searchHorizontal , !spineChara.isEnemy );
			}
		}    
	}
	
	/// <summary>
	/// Turns a field offset into a grid cell: vertical is v - 1 and horizontal is 1 - h. Offset (1,
	/// 2) becomes vertical 0 and horizontal -1. The opposing side is always searched: enemies for a
	/// player caster and players for an enemy caster.
	/// </summary>
	private void	CheckAbsolutely( int v_add , int h_add )
	{	
		int searchVertical = v_add - 1;
		int searchHorizontal = h_add;
		
		// オフセットを反転
		searchHorizontal *= -1;
		
		// 絶対フィールド座標の補正をしないといけない
		searchHorizontal ++;
		
		SpineChara[] searchSpineChara = manager.enemySpine;
		if( spineChara.isEnemy == true )
		{	searchSpineChara = manager.playerSpine;	}
		
		PlayTargetSpaceEffect( searchVertical , searchHorizontal , !spineChara.isEnemy );

		for( int i = 0 ; i < searchSpineChara.Length ; i ++ )
		{
			if( searchSpineChara[i].isDead == false &&
			   searchSpineChara[i].vertical == searchVertical &&
			   searchSpineChara[i].horizontal == searchHorizontal )
			{
				listTargetSpine.Add( searchSpineChara[i] );
				if( appData.masterSkills[skillId].targetEnemyType != ConstData.TargetEnemyType.RandomMultiple &&
				   appData.masterSkills[skillId].targetEnemyType != ConstData.TargetEnemyType.RandomOne )
				{	PlayeTargetDecisionEffect( searchVertical , searchHorizontal , !spineChara.isEnemy );	}
			}
		}
	}
	
	
	/// <summary>
	/// Adds the offset straight onto the target's cell without mirroring. With a null target it
	/// adds nothing and plays no effect.
	/// </summary>
	private void	CheckRelativeSelf( int v_add , int h_add , SpineChara targetChara )
	{
		if( targetChara == null ){ return; }
		
		int targetVertical = (targetChara.vertical + v_add);
		int targetHorizontal= (targetChara.horizontal + h_add);
		
		// 対象位置にエフェクトを表示する
		PlayTargetSpaceEffect( targetVertical , targetHorizontal , !spineChara.isEnemy );
		
		SpineChara[] searchSpineChara;
		if( spineChara.isEnemy == false )
		{	searchSpineChara = manager.enemySpine;	}
		else
		{	searchSpineChara = manager.playerSpine;	}
		
		for( int i = 0 ; i < searchSpineChara.Length ; i ++ )
		{
			if( searchSpineChara[i].isDead == false &&
			   searchSpineChara[i].vertical == targetVertical &&
			   searchSpineChara[i].horizontal == targetHorizontal )
			{
				listTargetSpine.Add( searchSpineChara[i] );
				PlayeTargetDecisionEffect( targetVertical , targetHorizontal , !spineChara.isEnemy );
			}
		}
	}

	//欠片生成
	private void		CreateSoul( SpineChara spineTarget , int damagePoint )
	{
		//自分が味方ならなにもしない
		if( spineChara.isEnemy == false ){ return; }

		//相手がモブではない、死んでいないのならば欠片生成
		if( spineTarget.userMedalData.currentSkillId > 0 && spineTarget.isDead == false )
		{
			// Reached only when an enemy casts on a living target with a nonzero currentSkillId.
			// The end point x comes from the target's index in playerSpine, as -4.4 + j × 4.4:
			// index 0 gives -4.4, 1 gives 0 and 2 gives 4.4. A target not found in that array
			// leaves pos at zero.
			Vector3 pos = Vector3.zero;
			for( int j = 0 ; j < spineChara.manager.playerSpine.Length ; j ++ )
			{	if( spineChara.manager.playerSpine[j] == spineTarget ){
					pos.x = -4.4f + j * 4.4f;
					pos.y = 0.0f;
					pos.z = -6.5f;
				}
			}
			
			// The damage is split across six shards; 90 damage gives 15 each. Delays are j × 0.075
			// + t, where t is half of targetEffectStartTime, or 0.25 when that is zero. A start
			// time of 1.0 gives delays from 0.5 up to 0.875.
			for( int j = 0 ; j < 6 ; j ++ )
			{
				SkillSuction skillSuction = this.gameObject.AddComponent<SkillSuction>();
				skillSuction.vecStart = spineTarget.vecBasePosition;
				skillSuction.vecEnd = pos;
				skillSuction.spineSuction = spineTarget;
				skillSuction.attributeType = spineTarget.GetAttribute();
				skillSuction.isDefence = true;
				skillSuction.soulPower = damagePoint / 6.0f;
				float t = spineChara.masterMonsterData.targetEffectStartTime / 2.0f;
				if (t == 0.0f) {
					t = 0.25f;
				}
				skillSuction.delayTime = ( j*0.075f + t);
			}
		}
	}

	//全列攻打った時水平移動するかを返
	private bool		CheckHorizontalOffset( int[][] offsets )
	{
		//全列の攻撃かチェック
		int firstVertical = offsets[0][1];
		// Counts the offsets whose second element equals the first offset's second element. Five
		// or more matches return true; for example, five offsets that all have 0 there return
		// true.
		int MarshalCount = 0;
		for( int i = 0 ; i < offsets.Length ; i ++ )
		{
			if( offsets[i][1] == firstVertical  )
			{
				MarshalCount++;
			}
		}
		
		if( MarshalCount >= 5 )
		{
			return true;
		}
		else
		{
			return false;
		}
	}
}
