/*
 * Runs a buff, debuff or ailment skill for one unit as a per-frame state machine, and removes
 * itself when the skill ends. Start dims the background, builds a delegate table indexed by
 * SkillBuffState, and fills listTargetSpine either relative to the caster's cell or from absolute
 * cells, depending on the skill's offset type. Update then calls the entry for the current state
 * every frame. From the start state the path runs aura, skill name, animation trigger, hit and
 * self effects, a 2 s wait, the stat buffs and ailment rolls on each target, a return to the base
 * position, and a final 2.6 s wait. At that point Term restores the battle and destroys the
 * component. totalTime is shared by the two timed states and is reset each time one of them
 * finishes.
 */
using UnityEngine;

public class SkillBuff : SkillBase
{
    //-----------------------------------------
    // ステートテーブル
    //-----------------------------------------
    public enum SkillBuffState
    {
        /// <summary>
        /// The order here must match the taskTable indices set in Start, because Update indexes the
        /// table with (int)state. MaxLength gives the table size.
        /// </summary>
        AuraPlay,
        AuraLoop,
        HitPlay,
        CutInLoad,
        CutInPlay,
        CutIn,
        Play,
        Clean,
        MaxLength
    }

    //-----------------------------------------
    // ファンクションテーブル
    //-----------------------------------------
    public delegate void taskFunction();

    /// <summary>
    /// Wraps a single delegate so that the states can be stored in an array.
    /// </summary>
    public struct funcArray
    {
        public taskFunction funcTable;
    }

    //-----------------------------------------
    // ローカル変数・定数定義
    //-----------------------------------------
    private Animator animator;

    /// <summary>
    /// Not initialized, so it starts at AuraPlay, the first enum value. That is the first task
    /// Update runs.
    /// </summary>
    private SkillBuffState skillBuffState;	// スキル実行時のステート

    /// <summary>
    /// Counts seconds for CutIn and then Clean. CutIn resets it to zero when it finishes, so Clean
    /// starts counting from zero.
    /// </summary>
    private float totalTime;

    private funcArray[] taskTable;


    //-----------------------------------------
    // 初期化
    //-----------------------------------------
    void Start()
    {
        // Loads appData, skillId and the base moveType. Everything below reads master data through
        // those values.
        base.Start();

        // 背景を暗くする
        ColorControll colorControll = manager.depthCanvasBG.AddComponent<ColorControll>();
        colorControll.image = manager.depthCanvasBG.GetComponent<UnityEngine.UI.Image>();
        // Fades the background image toward dark gray over 0.8 s. Term fades it back to white.
        colorControll.targetColor = new Color(0.3f, 0.3f, 0.3f, 1f);
        colorControll.playTime = 0.8f;

        // Index n holds the task for enum value n. If the enum is reordered without updating this
        // table, Update will call the wrong task.
        taskTable = new funcArray[(int)SkillBuffState.MaxLength];
        taskTable [0].funcTable = AuraPlay;
        taskTable [1].funcTable = AuraLoop;
        taskTable [2].funcTable = HitPlay;
        taskTable [3].funcTable = CutInLoad;
        taskTable [4].funcTable = CutInPlay;
        taskTable [5].funcTable = CutIn;
        taskTable [6].funcTable = Play;
        taskTable [7].funcTable = Clean;

        // タイプによって対象を探す
        int offset = appData.masterSkills [skillId].skillOffsetType;
        // Self offsets are resolved relative to the caster's cell, Field offsets are resolved as
        // absolute cells, and SameNormalAttack takes the caster's current target. Any other type
        // leaves listTargetSpine empty. The moveType chosen here is replaced by NotMove right
        // after the switch.
        switch (appData.masterSkillOffsets [offset].type)
        {
            // 自分中心
            case ConstData.SkillOffsetType.Self:
                SearchTarget();
                break;

            // 全体
            case ConstData.SkillOffsetType.Field:
                SearchTargetAbsolutely();
                break;

            // 同通常攻撃を持つキャラを対象にするとき
            case ConstData.SkillOffsetType.SameNormalAttack:
                listTargetSpine.Add(spineChara.getTargetEnemy());
                moveType = MoveType.MoveTarget;
                break;
        }

        // 動かない
        moveType = MoveType.NotMove;
    }

    //-----------------------------------------
    // 定期更新
    //-----------------------------------------
    void Update()
    {
        // Runs exactly one state task per frame. A state change made inside a task takes effect on
        // the next frame.
        taskTable [(int)skillBuffState].funcTable();

        return;
    }

    // *********************************************************
    // *                                                       *
    // *             ここからタスク                             *
    // *                                                       *
    // *********************************************************
    void AuraPlay()
    {
        // オーラループ
        spineChara.auraEffect.Play(spineChara.vecBasePosition, 0f);

        // スキルのなまえ表示
        SkillText skillText = spineChara.gameObject.AddComponent<SkillText>();
        skillText.manager = manager;
        skillText.skillName = appData.masterSkills [skillId].name;
        skillText.spineChara = spineChara;
        // AuraPlay runs for only one frame. It starts the aura, shows the skill name, and hands
        // over to AuraLoop.
        skillBuffState = SkillBuffState.AuraLoop;
    }

    void AuraLoop()
    {
        // オーラが消えたら
        if (spineChara.auraEffect.GetPlayEnd())
        {
            // Stays in this state on every frame where GetPlayEnd reports true. On the first frame
            // it reports false, the code goes on to trigger the animation.
            return;
        }

        // アニメーション
        animator = spineChara.transform.GetComponent<UnityEngine.Animator>();
        // The Animator is fetched only here. CutIn and Play use it later, so the path must pass
        // through this step first.
        animator.SetTrigger("SkillSupport");

        skillBuffState = SkillBuffState.HitPlay;
    }

    void HitPlay()
    {
        // ヒットする
        if (Manager.isNoSpark == false)
        {
            // When Manager.isNoSpark is set, no hit effects are created, but the self effects and
            // the state change below still happen.
            skillHitEffect2 = new SkillEffect2[listTargetSpine.Count];
            // ヒットエフェクトとダメージ計算
            for (int i = 0; i < listTargetSpine.Count; i++)
            {
                skillHitEffect2[i] = listTargetSpine [i].gameObject.AddComponent<SkillEffect2>();
                skillHitEffect2[i].seFile = appData.masterSkills [skillId].seFileName;
                // Hit effects wait for every lock-on marker. After 3 markers the delay is 3 × 0.06
                // + 2.26 = 2.44 s.
                skillHitEffect2[i].delayTime = oneTimePlayTargetSpaceEffect * 0.06f + 2.26f;
                skillHitEffect2[i].vecStart = listTargetSpine [i].vecBasePosition;
                skillHitEffect2[i].tracking = true;
                skillHitEffect2[i].spineChara = listTargetSpine [i];
                skillHitEffect2[i].playFlg = true;
                skillHitEffect2[i].offsetY = appData.masterSkills [skillId].targetEffectOffsetY;
                skillHitEffect2[i].objEff = spineChara.skillHitEffect.GetInstantiateEffect(appData.masterSkills [skillId].targetEffectName, listTargetSpine [i].vecBasePosition);
            }
        }

        if (spineChara.selfEffect != null)
        {
            for (int i = 0; i < spineChara.selfEffect.Length; i++)
            {
                if (spineChara.selfEffect [i] != null && spineChara.selfEffect [i].skillId == skillId)
                {
                    // Plays only the caster's self effects whose skillId matches this skill, 1.1 s
                    // before the hit effects.
                    spineChara.selfEffect [i].Play(spineChara.transform.position, oneTimePlayTargetSpaceEffect * 0.06f + 1.16f);
                }
            }
        }

        // Goes straight to CutIn, so CutInLoad and CutInPlay are not visited on this path.
        skillBuffState = SkillBuffState.CutIn;
    }

    public void CutInLoad()
    {
        // If a caller enters this chain, it passes through CutInPlay to CutIn, one frame per step.
        skillBuffState = SkillBuffState.CutInPlay;
    }

    void CutInPlay()
    {
        skillBuffState = SkillBuffState.CutIn;
    }

    public void CutIn()
    {
        // Waits just over 2 seconds of frame time before any stat changes or ailments are applied.
        // All of them are applied together in a single frame.
        totalTime += Time.deltaTime;

        if (totalTime > 2.0f)
        {
            totalTime = 0;
            for (int i = 0; i < listTargetSpine.Count; i++)
            {
                // バフ演算
                if (appData.masterSkills [skillId].memberAttackRate != 0 && listTargetSpine [i] != null && listTargetSpine [i].isEnemy == spineChara.isEnemy)
                {
                    // The member rate affects only targets on the caster's own side. The enemy
                    // rate below affects only the other side.
                    int atkOrg = listTargetSpine [i].GetAttackOrg();
                    // The rate is a percentage of the unbuffed attack, truncated toward zero. For
                    // example, attack 250 with rate -10 gives -25.
                    int buff = (int)(atkOrg * (appData.masterSkills [skillId].memberAttackRate / 100f));
                    // A rate that truncates to 0 still moves the stat by 1 in the rate's
                    // direction. For example, attack 45 with rate 2 gives 0.9, which truncates to
                    // 0 and becomes +1.
                    if (buff == 0)
                    {
                        if (appData.masterSkills [skillId].memberAttackRate > 0)
                        {
                            buff = 1;
                        }
                        else
                        {
                            buff = -1;
                        }
                    }
                    // An existing buff or debuff is cleared first. The extend flag is set only
                    // when the new value keeps the same sign as the old one.
                    if (listTargetSpine [i].bAttack > 0)
                    {
                        listTargetSpine [i].charaStatus.ClearBAttack();
                        if (buff > 0)
                        {
                            listTargetSpine [i].charaStatus.isBAttackExtend = true;
                        }
                    }
                    else if (listTargetSpine [i].bAttack < 0)
                    {
                        listTargetSpine [i].charaStatus.ClearBAttack();
                        if (buff < 0)
                        {
                            listTargetSpine [i].charaStatus.isBAttackExtend = true;
                        }
                    }
                    // The new value replaces the old one instead of adding to it, and the timer
                    // restarts from the member duration.
                    listTargetSpine [i].bAttack = buff;
                    listTargetSpine [i].bAttackTime = appData.masterSkills [skillId].memberDurationTime;
                }
                // Same rules as the member attack above, but for opponents of the caster and with
                // enemyDurationTime.
                if (appData.masterSkills [skillId].enemyAttackRate != 0 && listTargetSpine [i] != null && listTargetSpine [i].isEnemy != spineChara.isEnemy)
                {
                    int atkOrg = listTargetSpine [i].GetAttackOrg();
                    int buff = (int)(atkOrg * (appData.masterSkills [skillId].enemyAttackRate / 100f));
                    if (buff == 0)
                    {
                        if (appData.masterSkills [skillId].enemyAttackRate > 0)
                        {
                            buff = 1;
                        }
                        else
                        {
                            buff = -1;
                        }
                    }
                    if (listTargetSpine [i].bAttack > 0)
                    {
                        listTargetSpine [i].charaStatus.ClearBAttack();
                        if (buff > 0)
                        {
                            listTargetSpine [i].charaStatus.isBAttackExtend = true;
                        }
                    }
                    else if (listTargetSpine [i].bAttack < 0)
                    {
                        listTargetSpine [i].charaStatus.ClearBAttack();
                        if (buff < 0)
                        {
                            listTargetSpine [i].charaStatus.isBAttackExtend = true;
                        }
                    }
                    listTargetSpine [i].bAttack = buff;
                    listTargetSpine [i].bAttackTime = appData.masterSkills [skillId].enemyDurationTime;
                }

                // Intelligence follows the attack rules exactly, with the member and enemy rates
                // checked independently.
                if (appData.masterSkills [skillId].memberIntelligenceRate != 0 && listTargetSpine [i] != null && listTargetSpine [i].isEnemy == spineChara.isEnemy)
                {
                    int intOrg = listTargetSpine [i].GetIntelligenceOrg();
                    int buff = (int)(intOrg * (appData.masterSkills [skillId].memberIntelligenceRate / 100f));
                    if (buff == 0)
                    {
                        if (appData.masterSkills [skillId].memberIntelligenceRate > 0)
                        {
                            buff = 1;
                        }
                        else
                        {
                            buff = -1;
                        }
                    }
                    if (listTargetSpine [i].bIntelligence > 0)
                    {
                        listTargetSpine [i].charaStatus.ClearBIntelligence();
                        if (buff > 0)
                        {
                            listTargetSpine [i].charaStatus.isBIntelligenceExtend = true;
                        }
                    }
                    else if (listTargetSpine [i].bIntelligence < 0)
                    {
                        listTargetSpine [i].charaStatus.ClearBIntelligence();
                        if (buff < 0)
                        {
                            listTargetSpine [i].charaStatus.isBIntelligenceExtend = true;
                        }
                    }
                    listTargetSpine [i].bIntelligence = buff;
                    listTargetSpine [i].bIntelligenceTime = appData.masterSkills [skillId].memberDurationTime;
                }
                if (appData.masterSkills [skillId].enemyIntelligenceRate != 0 && listTargetSpine [i] != null && listTargetSpine [i].isEnemy != spineChara.isEnemy)
                {
                    int intOrg = listTargetSpine [i].GetIntelligenceOrg();
                    int buff = (int)(intOrg * (appData.masterSkills [skillId].enemyIntelligenceRate / 100f));
                    if (buff == 0)
                    {
                        if (appData.masterSkills [skillId].enemyIntelligenceRate > 0)
                        {
                            buff = 1;
                        }
                        else
                        {
                            buff = -1;
                        }
                    }
                    if (listTargetSpine [i].bIntelligence > 0)
                    {
                        listTargetSpine [i].charaStatus.ClearBIntelligence();
                        if (buff > 0)
                        {
                            listTargetSpine [i].charaStatus.isBIntelligenceExtend = true;
                        }
                    }
                    else if (listTargetSpine [i].bIntelligence < 0)
                    {
                        listTargetSpine [i].charaStatus.ClearBIntelligence();
                        if (buff < 0)
                        {
                            listTargetSpine [i].charaStatus.isBIntelligenceExtend = true;
                        }
                    }
                    listTargetSpine [i].bIntelligence = buff;
                    listTargetSpine [i].bIntelligenceTime = appData.masterSkills [skillId].enemyDurationTime;
                }

                // For defense, and for agility below, the enemy rate is looked at only when the
                // member rate is 0. So a skill with both rates set changes only the caster's own
                // side.
                if (appData.masterSkills [skillId].memberDefenseRate != 0)
                {
                    if (listTargetSpine [i] != null && listTargetSpine [i].isEnemy == spineChara.isEnemy)
                    {
                        int defOrg = listTargetSpine [i].GetDefenseOrg();
                        int buff = (int)(defOrg * (appData.masterSkills [skillId].memberDefenseRate / 100f));
                        if (buff == 0)
                        {
                            if (appData.masterSkills [skillId].memberDefenseRate > 0)
                            {
                                buff = 1;
                            }
                            else
                            {
                                buff = -1;
                            }
                        }
                        if (listTargetSpine [i].bDefense > 0)
                        {
                            listTargetSpine [i].charaStatus.ClearBDefense();
                            if (buff > 0)
                            {
                                listTargetSpine [i].charaStatus.isBDefenseExtend = true;
                            }
                        }
                        if (listTargetSpine [i].bDefense < 0)
                        {
                            listTargetSpine [i].charaStatus.ClearBDefense();
                            if (buff < 0)
                            {
                                listTargetSpine [i].charaStatus.isBDefenseExtend = true;
                            }
                        }
                        listTargetSpine [i].bDefense = buff;
                        listTargetSpine [i].bDefenseTime = appData.masterSkills [skillId].memberDurationTime;
                    }
                }
                else if (appData.masterSkills [skillId].enemyDefenseRate != 0 && listTargetSpine [i] != null && listTargetSpine [i].isEnemy != spineChara.isEnemy)
                {
                    // Same calculation as the member defense, but for opponents of the caster and
                    // with enemyDurationTime.
                    int defOrg = listTargetSpine [i].GetDefenseOrg();
                    int buff = (int)(defOrg * (appData.masterSkills [skillId].enemyDefenseRate / 100f));
                    if (buff == 0)
                    {
                        if (appData.masterSkills [skillId].enemyDefenseRate > 0)
                        {
                            buff = 1;
                        }
                        else
                        {
                            buff = -1;
                        }
                    }
                    if (listTargetSpine [i].bDefense > 0)
                    {
                        listTargetSpine [i].charaStatus.ClearBDefense();
                        if (buff > 0)
                        {
                            listTargetSpine [i].charaStatus.isBDefenseExtend = true;
                        }
                    }
                    if (listTargetSpine [i].bDefense < 0)
                    {
                        listTargetSpine [i].charaStatus.ClearBDefense();
                        if (buff < 0)
                        {
                            listTargetSpine [i].charaStatus.isBDefenseExtend = true;
                        }
                    }
                    listTargetSpine [i].bDefense = buff;
                    listTargetSpine [i].bDefenseTime = appData.masterSkills [skillId].enemyDurationTime;
                }

                if (appData.masterSkills [skillId].memberAgilityRate != 0)
                {
                    if (listTargetSpine [i] != null && listTargetSpine [i].isEnemy == spineChara.isEnemy)
                    {
                        // Agility follows the defense rules, including the sign-keeping clear and
                        // extend step.
                        int agiOrg = listTargetSpine [i].GetAgilityOrg();
                        int buff = (int)(agiOrg * (appData.masterSkills [skillId].memberAgilityRate / 100f));
                        if (buff == 0)
                        {
                            if (appData.masterSkills [skillId].memberAgilityRate > 0)
                            {
                                buff = 1;
                            }
                            else
                            {
                                buff = -1;
                            }
                        }
                        if (listTargetSpine [i].bAgility > 0)
                        {
                            listTargetSpine [i].charaStatus.ClearBAgility();
                            if (buff > 0)
                            {
                                listTargetSpine [i].charaStatus.isBAgilityExtend = true;
                            }
                        }
                        if (listTargetSpine [i].bAgility < 0)
                        {
                            listTargetSpine [i].charaStatus.ClearBAgility();
                            if (buff < 0)
                            {
                                listTargetSpine [i].charaStatus.isBAgilityExtend = true;
                            }
                        }
                        listTargetSpine [i].bAgility = buff;
                        listTargetSpine [i].bAgilityTime = appData.masterSkills [skillId].memberDurationTime;
                    }
                }
                else if (appData.masterSkills [skillId].enemyAgilityRate != 0 && listTargetSpine [i] != null && listTargetSpine [i].isEnemy != spineChara.isEnemy)
                {
                    int agiOrg = listTargetSpine [i].GetAgilityOrg();
                    int buff = (int)(agiOrg * (appData.masterSkills [skillId].enemyAgilityRate / 100f));
                    if (buff == 0)
                    {
                        if (appData.masterSkills [skillId].enemyAgilityRate > 0)
                        {
                            buff = 1;
                        }
                        else
                        {
                            buff = -1;
                        }
                    }
                    if (listTargetSpine [i].bAgility > 0)
                    {
                        listTargetSpine [i].charaStatus.ClearBAgility();
                        if (buff > 0)
                        {
                            listTargetSpine [i].charaStatus.isBAgilityExtend = true;
                        }
                    }
                    if (listTargetSpine [i].bAgility < 0)
                    {
                        listTargetSpine [i].charaStatus.ClearBAgility();
                        if (buff < 0)
                        {
                            listTargetSpine [i].charaStatus.isBAgilityExtend = true;
                        }
                    }
                    listTargetSpine [i].bAgility = buff;
                    listTargetSpine [i].bAgilityTime = appData.masterSkills [skillId].enemyDurationTime;
                }

                // 毒
                if (appData.masterSkills [skillId].poisonTime > 0 && listTargetSpine [i] != null)
                {
                    // Random.Range with int bounds returns 0..99, so abnormalStateRate is a
                    // percent chance. For example, 30 succeeds on 30 of the 100 values. A rate of
                    // 100 or more always succeeds, and a rate of 0 or less never does. Each
                    // ailment is rolled separately and can hit targets on either side.
                    if (appData.masterSkills [skillId].abnormalStateRate > UnityEngine.Random.Range(0, 100))
                    {
                        listTargetSpine [i].isPoison = true;
                        listTargetSpine [i].timePoison = appData.masterSkills [skillId].poisonTime;
                    }
                }
                // 睡眠
                if (appData.masterSkills [skillId].sleepTime > 0 && listTargetSpine [i] != null)
                {
                    if (appData.masterSkills [skillId].abnormalStateRate > UnityEngine.Random.Range(0, 100))
                    {
                        listTargetSpine [i].isSleep = true;
                        listTargetSpine [i].timeSleep = appData.masterSkills [skillId].sleepTime;
                    }
                }
                // 麻痺
                if (appData.masterSkills [skillId].paralyzeCount > 0 && listTargetSpine [i] != null)
                {
                    if (appData.masterSkills [skillId].abnormalStateRate > UnityEngine.Random.Range(0, 100))
                    {
                        listTargetSpine [i].isParalysis = true;
                        // For paralysis, the count from master data is stored directly as
                        // timeParalysis.
                        listTargetSpine [i].timeParalysis = appData.masterSkills [skillId].paralyzeCount;
                    }
                }
                // 石化
                if (appData.masterSkills [skillId].stoneRate > 0 && listTargetSpine [i] != null)
                {
                    if (appData.masterSkills [skillId].abnormalStateRate > UnityEngine.Random.Range(0, 100))
                    {
                        listTargetSpine [i].isPetrify = true;
                        // For petrify, stoneRate serves both as the switch and as the petrify
                        // time.
                        listTargetSpine [i].timePetrify = appData.masterSkills [skillId].stoneRate;
                    }
                }
                // 混乱
                if (appData.masterSkills [skillId].confuseTime > 0 && listTargetSpine [i] != null)
                {
                    if (appData.masterSkills [skillId].abnormalStateRate > UnityEngine.Random.Range(0, 100))
                    {
                        listTargetSpine [i].isConfusion = true;
                        listTargetSpine [i].timeConfusion = appData.masterSkills [skillId].confuseTime;
                    }
                }
            }

            // Sets the Animator playback speed to 1 before Play starts checking the animation
            // state.
            animator.speed = 1.0f;
            skillBuffState = SkillBuffState.Play;
            spineChara.gameObject.layer = LayerMask.NameToLayer("Default");// Enableにするとバグるので
        }
    }

    public void Play()
    {
        // Waits until base layer 0 reaches the "stand" state, then sends the caster back to its
        // base position over 0.2 s.
        AnimatorStateInfo AnimationState = animator.GetCurrentAnimatorStateInfo(0);
        if (AnimationState.IsName("stand"))
        {
            // 移動
            MoveControll moveControll = spineChara.GetComponent<MoveControll>();
            moveControll.setMove(spineChara.gameObject.transform.position, spineChara.vecBasePosition, 0.2f, true, 0f, false);

            skillBuffState = SkillBuffState.Clean;
        }
    }

    void Clean()
    {
        totalTime += Time.deltaTime;

        // 時間差で終了
        if (totalTime < 2.6f)
        {
            return;
        }
        // Clean waits until 2.6 s have passed since CutIn reset the timer. It then snaps the
        // caster to its base position, in case the move has not finished, and ends the skill.
        totalTime = 0;

        // 　移動終了
        spineChara.gameObject.transform.position = spineChara.vecBasePosition;

        // バトルに戻る
        Term();
    }

    private void Term()
    {
        // Reactivates all units and clears isSkill on the caster, so that normal battle actions
        // can start again.
        manager.setAllUnitActive(true);

        spineChara.isSkill = false;

        ColorControll colorControll = manager.depthCanvasBG.AddComponent<ColorControll>();
        colorControll.image = manager.depthCanvasBG.GetComponent<UnityEngine.UI.Image>();
        // Fades the background from the dim gray back to white over 0.3 s.
        colorControll.targetColor = new Color(1f, 1f, 1f, 1f);
        colorControll.playTime = 0.3f;

        // Self
        for (int i = 0; i < manager.playerSpine.Length; i++)
        {
            // Only player units are touched here, even when the caster is an enemy. Dead units are
            // skipped in both loops.
            if (manager.playerSpine [i].isDead == false)
            {
                manager.playerSpine [i].medalIcon.FadeIn(0.2f);
            }
        }

        // Unit
        for (int i = 0; i < manager.playerSpine.Length; i++)
        {
            if (manager.playerSpine [i].isDead == false)
            {
                // Each living player unit is expected to have a SkillGauge component.
                SkillGauge skillGauge = manager.playerSpine [i].gameObject.GetComponent<SkillGauge>();
                skillGauge.EnableAccumulateEffect(0.2f);
            }
        }

        // Removing the component stops Update, so no further state task runs after this point.
        Destroy(this);
    }

    // *********************************************************
    // *                                                       *
    // *        　ここから関数（回復・補助　対象決め）　        *
    // *                                                       *
    // *********************************************************
    private void SearchTarget()
    {
        // Each entry in offsets is a pair [vertical, horizontal] that CheckRelative adds to the
        // caster's cell. The member type is tested before the enemy type, so a member setting
        // takes precedence.
        int offset = appData.masterSkills [skillId].skillOffsetType;
        int[][] targetOffsets = appData.masterSkillOffsets [offset].offsets;
        listTargetSpine.Clear();

        // 対象：自分
        if (appData.masterSkills [skillId].targetMemberType == ConstData.TargetMemberType.Self)
        {
            // Targets only the caster and plays both markers on the caster's cell.
            listTargetSpine.Add(spineChara);
            PlayTargetSpaceEffect(spineChara.vertical, spineChara.horizontal, spineChara.isEnemy);
            PlayeTargetDecisionEffect(spineChara.vertical, spineChara.horizontal, spineChara.isEnemy);
        }
        else if (appData.masterSkills [skillId].targetMemberType == ConstData.TargetMemberType.All)
        {
            for (int i = 0; i < targetOffsets.Length; i++)
            {
                CheckRelative(targetOffsets [i] [0], targetOffsets [i] [1]);
            }
        }
        else if (appData.masterSkills [skillId].targetEnemyType == ConstData.TargetEnemyType.SameNormalAttack)
        {
            // Targets the caster's current target with a lock-on marker only. No decision effect
            // is played on this path.
            SpineChara targetSpine = spineChara.getTargetEnemy();
            listTargetSpine.Add(targetSpine);
            PlayTargetSpaceEffect(targetSpine.vertical, targetSpine.horizontal, targetSpine.isEnemy);
        }
        else if (appData.masterSkills [skillId].targetEnemyType == ConstData.TargetEnemyType.RandomOne)
        {
            for (int i = 0; i < targetOffsets.Length; i++)
            {
                CheckRelative(targetOffsets [i] [0], targetOffsets [i] [1]);
            }
            // Picks one only if a living unit was found in the offsets.
            if (listTargetSpine.Count > 0)
            {
                // With int bounds the upper limit is exclusive, so every collected unit can be
                // picked and the index stays in range.
                SpineChara targetSpine = listTargetSpine [Random.Range(0, listTargetSpine.Count)];
                listTargetSpine.Clear();
                listTargetSpine.Add(targetSpine);
            }
        }
        else if (appData.masterSkills [skillId].targetEnemyType == ConstData.TargetEnemyType.All)
        {
            for (int i = 0; i < targetOffsets.Length; i++)
            {
                CheckRelative(targetOffsets [i] [0], targetOffsets [i] [1]);
            }
        }
    }

    // 全体化
    private void SearchTargetAbsolutely()
    {
        // Works like SearchTarget but treats the offsets as absolute cells through
        // CheckAbsolutely, and it has no SameNormalAttack branch.
        int offset = appData.masterSkills [skillId].skillOffsetType;
        int[][] targetOffsets = appData.masterSkillOffsets [offset].offsets;
        listTargetSpine.Clear();

        // 対象：自分
        if (appData.masterSkills [skillId].targetMemberType == ConstData.TargetMemberType.Self)
        {
            listTargetSpine.Add(spineChara);
            PlayTargetSpaceEffect(spineChara.vertical, spineChara.horizontal, spineChara.isEnemy);
            PlayeTargetDecisionEffect(spineChara.vertical, spineChara.horizontal, spineChara.isEnemy);
        }
        else if (appData.masterSkills [skillId].targetMemberType == ConstData.TargetMemberType.All)
        {
            for (int i = 0; i < targetOffsets.Length; i++)
            {
                CheckAbsolutely(targetOffsets [i] [0], targetOffsets [i] [1]);
            }
        }
        else if (appData.masterSkills [skillId].targetEnemyType == ConstData.TargetEnemyType.RandomOne)
        {
            for (int i = 0; i < targetOffsets.Length; i++)
            {
                CheckAbsolutely(targetOffsets [i] [0], targetOffsets [i] [1]);
            }
            if (listTargetSpine.Count > 0)
            {
                SpineChara targetSpine = listTargetSpine [Random.Range(0, listTargetSpine.Count)];
                listTargetSpine.Clear();
                listTargetSpine.Add(targetSpine);
            }
        }
        else if (appData.masterSkills [skillId].targetEnemyType == ConstData.TargetEnemyType.All)
        {
            for (int i = 0; i < targetOffsets.Length; i++)
            {
                CheckAbsolutely(targetOffsets [i] [0], targetOffsets [i] [1]);
            }
        }
    }


    /* ========================================
	 * ---------------------------------------
	 * ----  相対座標チェック　　　
	 * ---------------------------------------
	 * @param		ターゲット分岐
	 * @return		ターゲットキャラ取得
	 * -------------------------------------- */
    private void CheckRelative(int v_add, int h_add)
    {
        // The vertical index is negated and then shifted by v_add. A caster at vertical 1 with
        // v_add 2 gives -1 - 1 + 2 = 0.
        int v = spineChara.vertical;// 立ち位置のインデックスに変換
        int h = spineChara.horizontal;

        v = v * -1; // 反転

        v = (v - 1) + v_add;
        h = h + h_add;
        SpineChara[] tempSpine = manager.playerSpine;
        if (spineChara.isEnemy)
        {
            tempSpine = manager.enemySpine;
        }
        if (spineChara.isEnemy)
        {
            tempSpine = manager.enemySpine;
        }
        else
        {
            tempSpine = manager.playerSpine;
        }
        if (spineChara.isEnemy)
        {
            // The last of these assignments decides the side: an enemy caster searches
            // playerSpine, and a player caster searches enemySpine.
            tempSpine = manager.playerSpine;
        }
        else
        {
            tempSpine = manager.enemySpine;
        }
        // The flag follows the side that is searched, so the marker is placed on that side's half
        // of the field.
        if (tempSpine == manager.playerSpine)
        {
            PlayTargetSpaceEffect(v, h, false);
        }
        else
        {
            PlayTargetSpaceEffect(v, h, true);
        }

        // A cell outside 0..2 gets no marker from PlayTargetSpaceEffect but is still searched.
        // Each living unit standing on the computed cell is added and gets a decision effect.
        for (int i = 0; i < tempSpine.Length; i++)
        {
            if (tempSpine [i].isDead == false)
            {
                if (tempSpine [i].vertical == v && tempSpine [i].horizontal == h)
                {
                    listTargetSpine.Add(tempSpine [i]);
                    PlayeTargetDecisionEffect(tempSpine [i].vertical, tempSpine [i].horizontal, tempSpine [i].isEnemy);
                }
            }
        }
    }

    /* ========================================
	 * ---------------------------------------
	 * ----  絶対座標チェック　　　
	 * ---------------------------------------
	 * @param		ターゲット分岐
	 * @return		ターゲットキャラ取得
	 * -------------------------------------- */
    private void CheckAbsolutely(int v_add, int h_add)
    {
        // Converts an offset pair to a cell index. For example, (-2, 1) gives v = 2 - 1 = 1 and h
        // = -1 + 1 = 0.
        v_add = System.Math.Abs(v_add);
        int v = (v_add) - 1;// 立ち位置のインデックスに変換

        int h = (h_add * -1) + 1;

        SpineChara[] tempSpine = manager.playerSpine;
        // Any enemy target type searches the caster's opponents. Otherwise a member target type
        // searches the caster's own side, and when both types are None the player array is used.
        if (appData.masterSkills [skillId].targetEnemyType != ConstData.TargetEnemyType.None)
        {
            if (spineChara.isEnemy)
            {
                tempSpine = manager.playerSpine;
            }
            else
            {
                tempSpine = manager.enemySpine;
            }
        }
        else if (appData.masterSkills [skillId].targetMemberType != ConstData.TargetMemberType.None)
        {
            if (spineChara.isEnemy)
            {
                tempSpine = manager.enemySpine;
            }
            else
            {
                tempSpine = manager.playerSpine;
            }
        }

        // Plays the lock-on marker on the half of the field that belongs to the searched array.
        if (tempSpine == manager.playerSpine)
        {
            PlayTargetSpaceEffect(v, h, false);
        }
        else
        {
            PlayTargetSpaceEffect(v, h, true);
        }


        // Adds every living unit on the computed cell and plays its decision effect. A cell with
        // no living unit adds nothing.
        for (int i = 0; i < tempSpine.Length; i++)
        {
            if (tempSpine [i].isDead == false)
            {
                if (tempSpine [i].vertical == v && tempSpine [i].horizontal == h)
                {
                    listTargetSpine.Add(tempSpine [i]);
                    PlayeTargetDecisionEffect(tempSpine [i].vertical, tempSpine [i].horizontal, tempSpine [i].isEnemy);
                }
            }
        }
    }
}
