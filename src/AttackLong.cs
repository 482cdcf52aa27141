/*
 * Runs one ranged attack as a short per-frame state machine. Start fires the hit effect on the
 * target, spawns soul-suction components, plays the shoot effect and sets the animator's Attack
 * trigger; Update then steps from Wait to Loop to FollowThrough. Loop plays the sound and clears
 * spineChara.isAttack after 0.336 s, and FollowThrough removes the component one second later, so
 * an attack lasts about 1.34 s. With no target, Start ends it at once.
 */
using System;
using UnityEngine;

public class AttackLong : AttackBase
{
    private const float effSpeed = 0.28f;
    private float courseTime;
    private float timer;
    private funcArray[] taskTable;
    private AttackLongState attackLongState;

    private void Start()
    {
        if (this.spineTarget == null)
        {
            this.Term();
        }
        else
        {
            if (this.spineChara.attackEffect != null)
            {
                // A missing targetEffectName only logs a warning and skips the hit effect; the
                // rest of the attack still runs.
                if ((this.spineChara.masterMonsterData.targetEffectName == null) || (this.spineChara.masterMonsterData.targetEffectName == string.Empty))
                {
                    Debug.LogWarning((object) $"{this.spineChara.masterMonsterData.name}のtargetEffectNameが設定されていません", this.gameObject);
                }
                else
                {
                    // The hit effect waits 0.42 s and receives the target, so its follow-up effect
                    // lands on that character.
                    this.spineChara.attackEffect.Play(this.spineTarget.gameObject.transform.position, this.hitEffectScale, 0.42000002f, this.spineTarget);
                }
            }
            this.CreateSoul();
            if (this.spineChara.shootEffect != null)
            {
                this.spineChara.shootEffect.Play(this.spineChara.gameObject.transform.position, this.spineChara.masterMonsterData.shootEffectStartTime, this.spineTarget);
            }
            Animator component = this.spineChara.transform.GetComponent<Animator>();
            component.SetTrigger("Attack");
            // Three slots in AttackLongState order; MaxLength only counts them and has no handler.
            this.taskTable = new funcArray[] { new funcArray(), new funcArray(), new funcArray() };
            this.taskTable[0].funcTable = new AttackLongFunction(this.AttackLongWait);
            this.taskTable[1].funcTable = new AttackLongFunction(this.AttackLongLoop);
            this.taskTable[2].funcTable = new AttackLongFunction(this.AttackLongFollowThrough);
        }
    }

    private void Update()
    {
        this.taskTable[(int) this.attackLongState].funcTable();
    }

    private void AttackLongWait()
    {
        // Waits a single frame, then moves on.
        this.attackLongState = AttackLongState.AttackLongLoop;
    }

    private void AttackLongLoop()
    {
        this.courseTime += Time.deltaTime;
        if (this.courseTime >= 0.33600003f)
        {
            SoundManager.GetInstance().PlaySE(this.spineChara.masterMonsterData.seFileName, true, false);
            this.attackLongState = AttackLongState.AttackLongFollowThrough;
            this.spineChara.isAttack = false;
        }
    }

    private void AttackLongFollowThrough()
    {
        this.timer += Time.deltaTime;
        if (this.timer >= 1f)
        {
            this.Term();
        }
    }

    /// <summary>
    /// Clears isAttack as well, so an attack ended early in Start does not leave the attacker
    /// flagged.
    /// </summary>
    private void Term()
    {
        this.spineChara.isAttack = false;
        UnityEngine.Object.Destroy(this);
    }

    /// <summary>
    /// Adds six SkillSuction components that carry soul from the target toward a player slot. If
    /// the target is an enemy and the attacker has a skill set, the soul goes to the attacker's own
    /// slot. If an enemy hits a living player whose medal has a skill, it goes to the defender's
    /// slot and is marked isDefence.
    /// </summary>
    private void CreateSoul()
    {
        if (this.spineTarget.isEnemy)
        {
            if (this.spineChara.userMedalData.currentSkillId > 0L)
            {
                Vector3 zero = Vector3.zero;
                for (int i = 0; i < this.spineChara.manager.playerSpine.Length; i++)
                {
                    if (this.spineChara.manager.playerSpine[i] == this.spineChara)
                    {
                        // Player slots sit 4.4 apart: index 0 gives x -4.4, 1 gives 0 and 2 gives
                        // 4.4. If no slot matches, the end point stays at the origin.
                        zero.x = -4.4f + (i * 4.4f);
                        zero.y = 0f;
                        zero.z = -6.5f;
                    }
                }
                // Each of the six carries a third of |damage|, so together they carry twice the
                // damage; a damage of -30 gives 10 each and 60 in total.
                float num2 = (Mathf.Abs(this.damage) / 6f) * 2f;
                for (int j = 0; j < 6; j++)
                {
                    SkillSuction suction = base.gameObject.AddComponent<SkillSuction>();
                    suction.vecStart = this.spineTarget.vecBasePosition;
                    suction.vecEnd = zero;
                    suction.spineSuction = this.spineChara;
                    suction.attributeType = this.spineChara.GetAttribute();
                    suction.soulPower = num2;
                    float num3 = this.spineChara.masterMonsterData.shootEffectStartTime;
                    if (num3 == 0f)
                    {
                        num3 = 0.25f;
                    }
                    // Starts are staggered 0.075 s apart after the shoot start time, or after 0.25
                    // s when that time is zero; the sixth (j = 5) then starts at 0.375 + 0.25 =
                    // 0.625 s.
                    suction.delayTime = (j * 0.075f) + num3;
                }
            }
        }
        else if (!this.spineTarget.isEnemy && (this.spineChara.isEnemy && ((this.spineTarget.userMedalData.currentSkillId > 0L) && !this.spineTarget.isDead)))
        {
            Vector3 zero = Vector3.zero;
            for (int i = 0; i < this.spineChara.manager.playerSpine.Length; i++)
            {
                if (this.spineChara.manager.playerSpine[i] == this.spineTarget)
                {
                    zero.x = -4.4f + (i * 4.4f);
                    zero.y = 0f;
                    zero.z = -6.5f;
                }
            }
            // Defence soul is half as strong: |damage| / 6 each, so the six together carry exactly
            // |damage|.
            float num2 = Mathf.Abs(this.damage) / 6f;
            for (int j = 0; j < 6; j++)
            {
                SkillSuction suction = base.gameObject.AddComponent<SkillSuction>();
                suction.vecStart = this.spineTarget.vecBasePosition;
                suction.vecEnd = zero;
                suction.spineSuction = this.spineChara;
                suction.attributeType = this.spineTarget.GetAttribute();
                suction.isDefence = true;
                suction.soulPower = num2;
                // Uses half the shoot start time, with the same 0.25 s fallback when the result is
                // zero.
                float num3 = this.spineChara.masterMonsterData.shootEffectStartTime / 2f;
                if (num3 == 0f)
                {
                    num3 = 0.25f;
                }
                suction.delayTime = (j * 0.075f) + num3;
            }
        }
    }

    private delegate void AttackLongFunction();

    private enum AttackLongState
    {
        AttackLongWait,
        AttackLongLoop,
        AttackLongFollowThrough,
        MaxLength
    }

    private struct funcArray
    {
        public AttackLong.AttackLongFunction funcTable;
    }
}
