/*
 * Runs the shared groundwork that every skill component builds on for one battle unit: it loads
 * master data, sets the skill id, applies damage or healing, moves the caster, and places lock-on
 * markers on formation cells. Start loads appData and picks a skill id and a move style, and it
 * must run before any other member because every master-skill lookup goes through appData. The
 * target search in a derived class fills listTargetSpine, and MoveChara and that class's effect
 * and buff steps read it later. oneTimePlayTargetSpaceEffect counts the lock-on markers played so
 * far, and each delay below is staggered by that count.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Callers set manager and spineChara before Start runs, because Start reads spineChara at once and
/// the effect methods read manager.
/// </summary>
public class SkillBase : MonoBehaviour
{


    public Manager manager;
    public SpineChara spineChara;
    public CharaStatus charaStatus;

    /// <summary>
    /// Key into appData.masterSkills. Start replaces it for player units with the medal's current
    /// skill id, so only enemies keep the value assigned from outside.
    /// </summary>
    public long skillId;

    public int[] fixDamage;

    /// <summary>
    /// Cached in Start. A call that reaches master data before Start has run would find this field
    /// still unset.
    /// </summary>
    protected AppData appData;

    /// <summary>
    /// Chooses where MoveChara sends the caster. NotMove has no case there, so passing it leaves
    /// the unit in place.
    /// </summary>
    protected enum MoveType
    {
        MoveCenter   = 1,
        MoveTarget   = 2,
        MoveHorizontal = 3,

        NotMove = 4,
    }

    protected MoveType moveType = MoveType.MoveCenter;

    /// <summary>
    /// These values are compared both with the master skillType and with the type argument of
    /// ShowDamageValue.
    /// </summary>
    protected enum Type
    {
        Attack = 1,
        Heal = 2,
        Buff = 3
    }


    /// <summary>
    /// Filled by the derived class's target search and read by MoveChara and the effect steps.
    /// MoveTarget uses only the first entry.
    /// </summary>
    protected List<SpineChara> listTargetSpine = new List<SpineChara>();

    // 発生するスキルエフェクト
    protected SkillEffect2[] skillHitEffect2;
    protected SkillEffect[] skillShootEffect;

    // ログエフェクトの遅延用フラグ
    protected int oneTimePlayTargetSpaceEffect = 1 - 1;// 同時発生ログは省く


    protected void Start ()
    {
        appData = VariableManager.appData;

        charaStatus = gameObject.GetComponent<CharaStatus>();

        if (spineChara.isEnemy == false)
        {
			// Player units take the skill id from their medal data. Enemies keep the skillId that
			// was assigned from outside.
			skillId = spineChara.userMedalData.currentSkillId;// 推奨スキル
        }
        else
        {
            spineChara.clearActionTimer();// 敵のみ実行
        }

        // エフェクト
        if (appData.masterSkills [skillId].shootEffectName != null)
        {
            // A skill with a shoot effect name stays in place even if it is an attack. That test
            // is made first, so it wins over the skill-type test below it.
            moveType = MoveType.NotMove;
        }
        // 回復、バフ、ジャマーは動かない
        else if (appData.masterSkills [skillId].skillType == (int)Type.Heal || appData.masterSkills [skillId].skillType == (int)Type.Buff)
        {
            moveType = MoveType.NotMove;
        }
        else
        {
            moveType = MoveType.MoveCenter;
        }
    }

    // Update is called once per frame
    void Update ()
    {
    
    }


    // -------------------------------------------------------------
    // ----  ダメージ計算
    // -------------------------------------------------------------
    //
    // 	type	攻撃：	1
    // 			回復：	2
    // -------------------------------------------------------------
    protected int ShowDamageValue (SpineChara spineChara, SpineChara targetEnemy, float coefficient, int type, int hitCount, int fixDamage = 0)
    {
        // Whatever coefficient the caller passes is replaced here by the skill's own
        // selfAttackRate. For example, a selfAttackRate of 50 gives (50 + 100) / 100 = 1.5, and a
        // rate of -20 gives 0.8.
        coefficient = (appData.masterSkills [skillId].selfAttackRate + 100f) / 100f;

        // Each call adds a new Damage component to this object. The base damage is then truncated
        // to int after the multiply, so a base of 33 with a coefficient of 1.5 gives 49.
        Damage damageObj = gameObject.AddComponent<Damage>();

        // ダメージ計算
        damageObj.damageValue = (int)(Calc.GetBaseDamage(spineChara.GetReferenceValue(), targetEnemy.GetDefense()) * coefficient);
        damageObj.hitCount = hitCount;

        // 通常攻撃、特殊攻撃
        if (type == (int)Type.Attack)
        {
            // 技の属性設定なしはユニットのキャラ属性
            if (appData.masterSkills [skillId].selfAttackAttribute == ConstData.Attribute.DependOnUnit)
            {
                damageObj.attributeCompatibility = Calc.GetAttributeCompatibility((int)spineChara.GetSkillAttribute(), (int)targetEnemy.GetAttribute());
            }
            else
            {
                damageObj.attributeCompatibility = Calc.GetAttributeCompatibility((int)(appData.masterSkills [skillId].selfAttackAttribute), (int)targetEnemy.GetAttribute());
            }
            // Only attacks are scaled by attribute compatibility. With compatibility 1.5 and
            // damage 49, RoundToInt gives 74.
            damageObj.damageValue = Mathf.RoundToInt (damageObj.attributeCompatibility * damageObj.damageValue);
        }
        // 回復
        if (type == (int)Type.Heal)
        {
            damageObj.isHeal = true;
        }

        // 最低値保証
        if (damageObj.damageValue < 1)
        {
            // Values below 1, such as 0 or a negative result, are raised to 1.
            damageObj.damageValue = 1;
        }

        if (fixDamage != 0)
        {
            // A nonzero fixDamage replaces the computed value, including the floor of 1. A
            // fixDamage of zero means no override.
            damageObj.damageValue = fixDamage;
        }

        // 攻撃・回復計算
        if (type == (int)Type.Attack)
        {
            // Targets whose hp is already 0 or below are not hit again, but the Damage component
            // is still created and the value is still returned.
            if (targetEnemy.hp > 0)
                targetEnemy.CalcHp(damageObj.damageValue * -1, spineChara, true, 0f);
        }
        else if (type == (int)Type.Heal)
        {
            // Healing ignores all the values above and uses a share of maxHp instead. For example,
            // maxHp 800 with recoveryRate 25 gives 200, and the result is truncated to int.
            damageObj.damageValue = (int)(targetEnemy.maxHp * (appData.masterSkills [skillId].recoveryRate / 100f));
            targetEnemy.CalcHp(damageObj.damageValue, null, true, 0f);
        }

        damageObj.manager = spineChara.manager;
        damageObj.spineChara = targetEnemy;

        // Returns the value that was applied, or the value computed for a target that was skipped
        // because it had no hp left.
        return(damageObj.damageValue);
    }


    /* ========================================
	 * ---------------------------------------
	 * ----  スキル攻撃時、立ち位置再構成
	 * ---------------------------------------
	 * @param
	 * @return
	 * -------------------------------------- */
    protected void MoveChara (MoveType moveType, float moveTime)
    {
        // MoveCenter keeps this zero vector, so the caster is sent to the world origin.
        Vector3 vecTemp = Vector3.zero;
        MoveControll moveControll = spineChara.GetComponent<MoveControll>();
        switch (moveType)
        {
            case MoveType.MoveCenter:
                moveControll.setMove(spineChara.transform.position, vecTemp, moveTime, false, 0f, false);
                break;

            case MoveType.MoveTarget:
                // Reads the first target, so MoveTarget needs listTargetSpine to be filled first.
                vecTemp = listTargetSpine[0].gameObject.transform.position;
                // The destination stops 2 units short of the target on the caster's own side. An
                // enemy at target x 3 ends at x 5, and a player at target x -3 ends at x -5.
                if (spineChara.isEnemy)
                {
                    vecTemp.x += 2;
                }
                else
                {
                    vecTemp.x -= 2;
                }
                moveControll.setMove(spineChara.transform.position, vecTemp, moveTime, false, 0f, false);
                break;

            case MoveType.MoveHorizontal:
                vecTemp = spineChara.transform.position;
                // Keeps the caster's y and z and moves it only onto x = 0.
                vecTemp.x = 0f;
                moveControll.setMove(spineChara.transform.position, vecTemp, moveTime, false, 0f, false);
                break;
        }
    }


    /* ========================================
	 * ---------------------------------------
	 * ----  　フォーメーション描画　　
	 * ---------------------------------------
	 * @param	
	 * @return	
	 * -------------------------------------- */
    protected void FormationView (bool set)
    {
        if (manager.playerFormation != null)
        {
            // Shows or hides the point objects of each formation that exists. A side whose
            // formation is null is skipped.
            manager.playerFormation.ObjPointSetActive(set);
        }

        if (manager.enemyFormation != null)
        {
            manager.enemyFormation.ObjPointSetActive(set);
        }
    }


    /* ========================================
	 * ---------------------------------------
	 * ----  　ブラー　　
	 * ---------------------------------------
	 * @param	
	 * @return	
	 * -------------------------------------- */
    protected void setBlur (bool set)
    {
        // ブラー
        GameObject camera = Camera.main.gameObject;
        UnityStandardAssets.ImageEffects.MotionBlur motionBlurScript;

        // Switches the MotionBlur image effect on the main camera on or off. The main camera is
        // expected to carry this component.
        motionBlurScript = camera.gameObject.GetComponent <UnityStandardAssets.ImageEffects.MotionBlur>();
        motionBlurScript.enabled = set;
    }


    /* ========================================
	 * ---------------------------------------
	 * ----  ロックオン演出　　
	 * ---------------------------------------
	 * @param	
	 * @return	
	 * -------------------------------------- */
    public void PlayTargetSpaceEffect (int v, int h, bool enemyFlg)
    {
        // Accepts only cells 0..2 on both axes. Any other cell returns before an effect is created
        // and before the counter grows.
        if (v < 1 - 1)
        {
            return;
        }
        if (v > 3 - 1)
        {
            return;
        }
        if (h < 1 - 1)
        {
            return;
        }
        if (h > 3 - 1)
        {
            return;
        }

        BaseResidentEffect residentEfects = manager.gameObject.AddComponent <BaseResidentEffect>();
        residentEfects.manager = manager;
        residentEfects.assetObject = manager.resident.enemyLockonTarget01;

        if (enemyFlg)
        {
            // The enemy side mirrors the x position, so the same cell index lands on the opposite
            // half of the field.
            residentEfects.pos = new Vector3(-FormationBase.x_pos [v], 0, FormationBase.z_pos [h]);
        }
        else
        {
            residentEfects.pos = new Vector3(FormationBase.x_pos [v], 0, FormationBase.z_pos [h]);
        }
        residentEfects.offsetY = 1.5f;
        // Each marker appears 0.06 s after the previous one. The third marker, with a count of 2,
        // gets 2 × 0.06 + 0.2 = 0.32 s.
        residentEfects.delay = oneTimePlayTargetSpaceEffect * 0.06f + 0.2f;
        residentEfects.Play();

        // Only this method advances the counter, so later decision, hit and self effects wait for
        // every marker played so far.
        oneTimePlayTargetSpaceEffect++;
    }

    /// <summary>
    /// Has no range check on v and h, so the caller must pass valid indices into
    /// FormationBase.x_pos and z_pos.
    /// </summary>
    public void PlayeTargetDecisionEffect (int v, int h, bool enemyFlg)
    {
        BaseResidentEffect residentEfects = manager.gameObject.AddComponent <BaseResidentEffect>();
        residentEfects.manager = manager;
        residentEfects.assetObject = manager.resident.enemyLockonTarget02;

        if (enemyFlg)
        {
            residentEfects.pos = new Vector3(-FormationBase.x_pos [v], 0, FormationBase.z_pos [h]);
        }
        else
        {
            residentEfects.pos = new Vector3(FormationBase.x_pos [v], 0, FormationBase.z_pos [h]);
        }
        residentEfects.offsetY = 1.5f;
        // Uses the current count without raising it, so it plays 0.32 s after the latest lock-on
        // marker.
        residentEfects.delay = oneTimePlayTargetSpaceEffect * 0.06f + 0.52f;
        residentEfects.Play();
    }
}
