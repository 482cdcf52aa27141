/*
 * Plays a character's death sequence. Start attaches an AssetEffect to the character: a boss or
 * regular prefab, with a one-second delay and a death sound. Update then runs a table-driven state
 * machine. After one second, DeadEffect plays a boss scream, or fades a non-enemy's medal icon and
 * skill gauge. DeadDrop fades the skeleton out and, for enemies, awards gold, experience and a
 * random drop through the manager. DeadTerm sets spineChara.isEndDeadAnimation and removes this
 * component.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class Dead : MonoBehaviour {

    public enum DeadState {
        DeadEffect,
        DeadDrop,
        DeadAlpha,
        DeadTerm,
        //--
        MaxLength
    }

    private delegate void deadFunction();
    private struct funcArray {
        public deadFunction funcTable;
    };

    private funcArray[] taskTable;
    public Manager manager;
    public SpineChara spineChara;
    private BaseLoadEffect baseLoadEffectDead;
    private DeadState deadState;
    private float timer;
    /// <summary>
    /// The skeleton whose alpha DeadDrop fades; Start takes it from the character's
    /// SkeletonRenderer.
    /// </summary>
    private Skeleton skeleton;

    // Use this for initialization
    void Start() {
        taskTable = new funcArray[(int)DeadState.MaxLength];
        taskTable[(int)DeadState.DeadEffect].funcTable = DeadEffect;
        taskTable[(int)DeadState.DeadDrop].funcTable = DeadDrop;
        taskTable[(int)DeadState.DeadAlpha].funcTable = DeadAlpha;
        taskTable[(int)DeadState.DeadTerm].funcTable = DeadTerm;
        
        SkeletonRenderer skeletonRenderer = spineChara.gameObject.GetComponent<SkeletonRenderer>();
        skeleton = skeletonRenderer.skeleton;

        Vector3 vec = spineChara.vecBasePosition;
        vec.y++;

        if(spineChara.isBoss()) {
            // The boss effect is pinned to the character's world position at death; regular
            // enemies hand the character itself to the effect instead.
            baseLoadEffectDead = spineChara.gameObject.AddComponent<AssetEffect>();
            baseLoadEffectDead.prefabName = "SPFXlc_dead_boss.prefab";
            baseLoadEffectDead.scale = new Vector3(1f, 1f, 1f);
            Vector3 pos = spineChara.transform.position;
            baseLoadEffectDead.position = pos;
        }
        else {
            baseLoadEffectDead = spineChara.gameObject.AddComponent<AssetEffect>();
            baseLoadEffectDead.prefabName = "SPFXlc_dead_enemy.prefab";
            baseLoadEffectDead.spineChara = spineChara;
        }
        baseLoadEffectDead.delayTime = 1f;
        baseLoadEffectDead.seName = "027_se_bttl_enemy_death";
        baseLoadEffectDead.Play();
    }

    // Update is called once per frame
    void Update () {
        taskTable[(int)deadState].funcTable ();
    }

    void DeadEffect() {
        timer += Time.deltaTime;

        // Waits one second, matching the effect's delayTime, before moving on.
        if (timer > 1f)
        {
            timer = 0;
            if (spineChara.isBoss())
            {
                SoundManager.GetInstance().PlaySE("028_se_bttl_scream_male", true, false);
            }

            // Characters not on the enemy side lose their medal icon and skill gauge here, so a
            // SkillGauge component must exist on them.
            if (!spineChara.isEnemy)
            {
                spineChara.medalIcon.FadeOut(0.5f);
                SkillGauge skillGauge = spineChara.gameObject.GetComponent<SkillGauge>();
                skillGauge.FadeOut();
                skillGauge.DeleteSkillChargeEffect();
            }
            deadState = DeadState.DeadDrop;
        }
    }

    void DeadDrop() {
        // The fade lasts 0.5 s, doubled to 1 s for bosses. Example: timer 0.25 on a regular enemy
        // gives alpha Lerp(1, 0, 0.5) = 0.5. Lerp clamps its result, and the alpha is forced to 0
        // at the end.
        float time = 0.5f;

        if(spineChara.isBoss()) {
            time *= 2;
        }
        timer += Time.deltaTime;
        skeleton.a = Mathf.Lerp(1f, 0, timer / time);
        if(timer > time) {
            timer = 0;
            skeleton.a = 0;

            if(spineChara.isEnemy) {
                int gold = spineChara.GetGold();
                if(gold > 0) {
                    manager.goldItemView.addGold(gold, spineChara.transform.position);
                }

                int exp = spineChara.GetExp();
                manager.appData.battleResult.exp += exp;

                int dropRate = spineChara.GetDropRate();
                // The integer Random.Range returns 0 to 99, so dropRate 30 succeeds on 30 of the
                // 100 values. A rate of 100 or more always drops and 0 or less never does. A medal
                // id above zero takes precedence over the item id.
                if(dropRate > Random.Range(0, 100)) {
                    SoundManager.GetInstance().PlaySE("007_se_bttl_treasurebox", true, false);
                    if(spineChara.GetMasterDropMedalId() > 0)
                    {
                        manager.goldItemView.dropMedal(spineChara.GetMasterDropMedalId(), spineChara.transform.position);
                    }
                    else
                    {
                        manager.goldItemView.dropItem(spineChara.GetMasterItemId(), spineChara.transform.position);
                    }
                }
            }

            deadState = DeadState.DeadAlpha;
        }
    }

    void DeadAlpha() {
        // Moves straight on to DeadTerm on the next frame.
        deadState = DeadState.DeadTerm;
    }

    void DeadTerm() {
        // Signals completion through spineChara; only this component is destroyed, not the
        // character.
        spineChara.isEndDeadAnimation = true;

        Destroy(this);
    }
}
