using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

/// <summary>
/// One unit on the battle field (a player's medal or an enemy), added to the unit's Spine object
/// after SkeletonUtility and MoveControll. It holds the unit's stats, HP, grid cell, buffs,
/// formation bonuses and ailments, and it fights on its own while the manager is in MainLoop: the
/// ATB wait fills with the unit's agility, a full wait starts a normal attack (AttackLong) on the
/// target, and an enemy uses the skills its masterEnemyAis entries give it on their timers. HP
/// reaching 0 adds Dead.
/// </summary>
public class SpineChara : MonoBehaviour
{
	// A full ATB wait. The wait rises by the unit's agility (with buff and formation) per second,
	// so agility 250 attacks every 4 s. The game's Calc has no ATB formula; this is the plainest.
	public const float WAIT_MAX = 1000f;

	public Manager manager;
	public CharaStatus charaStatus;
	public long id;
	public bool isEnemy;
	public UserMedalData userMedalData;
	public MasterMonsterData masterMonsterData;
	public MasterEnemyData masterEnemyData;
	public List<MasterEnemyAi> enemyAis = new List<MasterEnemyAi>();

	// Grid cell: vertical indexes FormationBase.x_pos, horizontal z_pos.
	public int vertical;
	public int horizontal;
	public Vector3 vecBasePosition;
	public Vector3 screenPos;
	public Vector3 medalScreenPos;

	public int hp;
	public int maxHp;
	public float viewHp;
	public float transHp;
	public float delayHp;
	public float deadTime;

	public bool isDead;
	public bool isEndDeadAnimation;
	public bool isAttack;
	public bool isSkill;
	public bool isCellMove;
	public bool isResurrection;
	public bool invulnerability;
	public bool isKerberos;
	public bool isTarget;
	public bool skillGageNotAccumulate;

	public SkillGauge skillGauge;
	public float currentSkillGauge;
	public int maxSkillGauge;
	public MedalIcon medalIcon;

	// ATB wait, and (enemies) the time since the last skill.
	public float wait;
	public float actionTimer;

	public AttackEffect attackEffect;
	public ShootEffect shootEffect;
	public SelfEffect[] selfEffect;
	public SkillHitEffect skillHitEffect;
	public AuraEffect auraEffect;

	// Formation bonuses (FormationBase rewrites them every frame) and skill buffs with their
	// remaining seconds (CharaStatus counts them down).
	public int fAttack, fDefense, fAgility, fIntelligence;
	public int bAttack, bDefense, bAgility, bIntelligence;
	public float bAttackTime, bDefenseTime, bAgilityTime, bIntelligenceTime;

	// Ailments. The times are seconds; timeParalysis is a count of lost turns.
	public bool isPoison, isSleep, isParalysis, isPetrify, isConfusion;
	public float timePoison, timeSleep, timeParalysis, timePetrify, timeConfusion;

	int life;
	int attack;
	int defense;
	int agility;
	int intelligence;
	SpineChara targetSpine;

	void Start()
	{
		// The tutorial managers do not set charaStatus.
		if (charaStatus == null)
		{
			charaStatus = GetComponent<CharaStatus>();
		}
	}

	void Update()
	{
		if (manager == null)
		{
			return;
		}
		if (Camera.main != null && manager.rectTransFormCanvas2 != null)
		{
			screenPos = manager.calcWorldToScreen(transform.position);
		}
		if (isDead)
		{
			deadTime += Time.deltaTime;
			return;
		}
		// Everything stands still outside the fight and while a skill plays.
		if (manager.mainState != Manager.MainState.MainLoop || manager.isSkillPlay())
		{
			return;
		}
		if (isSleep || isPetrify)
		{
			return;
		}

		wait = Mathf.Min(WAIT_MAX, wait + GetAgility() * Time.deltaTime);
		if (isEnemy)
		{
			actionTimer += Time.deltaTime;
		}

		// One action at a time on the whole field, and a reserved medal skill goes first.
		if (isCellMove || manager.isActionTowards() || manager.skillReservation)
		{
			return;
		}
		if (isEnemy && EnemyAction())
		{
			return;
		}
		if (wait < WAIT_MAX)
		{
			return;
		}
		wait = 0f;
		if (isParalysis)
		{
			// A paralysed unit loses the turn.
			timeParalysis -= 1f;
			if (timeParalysis <= 0f)
			{
				isParalysis = false;
			}
			return;
		}
		NormalAttack();
	}

	// ---- data -------------------------------------------------------------------------------

	public void setPlayerUnitData(UserMedalData medal)
	{
		isEnemy = false;
		userMedalData = medal;
		masterMonsterData = medal.masterMonster;
		life = medal.life + medal.uniteLife + medal.abilityLife;
		attack = medal.attack + medal.uniteAttack + medal.abilityAttack;
		defense = medal.defense + medal.uniteDefense + medal.abilityDefense;
		agility = medal.agility + medal.uniteAgility + medal.abilityAgility;
		intelligence = medal.intelligence + medal.uniteIntelligence + medal.abilityIntelligence;
		maxHp = hp = life;
		viewHp = hp;
	}

	public void setEnemyUnitData(MasterEnemyData enemy, MasterMonsterData monster)
	{
		isEnemy = true;
		masterEnemyData = enemy;
		masterMonsterData = monster;
		id = enemy.id;
		// Enemies have no medal; an empty one (no skill) keeps the medal reads of the attack code safe.
		userMedalData = new UserMedalData();
		life = enemy.life;
		attack = enemy.attack;
		defense = enemy.defense;
		agility = enemy.agility;
		intelligence = enemy.intelligence;
		maxHp = hp = life;
		viewHp = hp;

		// The AI entries of this enemy, in table order, limited to skills it can show (a skill
		// needs its hit effect: SkillAttack/SkillHeal/SkillBuff play it on every target).
		AppData appData = manager.appData;
		List<long> skillIds = new List<long>();
		foreach (MasterEnemyAi ai in appData.masterEnemyAis.Values)
		{
			MasterSkillData skill;
			if (ai.masterEnemyId != enemy.id || !appData.masterSkills.TryGetValue(ai.masterSkillId, out skill))
			{
				continue;
			}
			if (skill.skillType < 1 || skill.skillType > 3 || string.IsNullOrEmpty(skill.targetEffectName))
			{
				continue;
			}
			enemyAis.Add(ai);
			if (!skillIds.Contains(ai.masterSkillId))
			{
				skillIds.Add(ai.masterSkillId);
			}
		}
		LoadEnemyEffect(skillIds);
	}

	/// <summary>
	/// The enemy's effects, built as Manager.LoadPlayerEffect builds the players'.
	/// </summary>
	void LoadEnemyEffect(List<long> skillIds)
	{
		AppData appData = manager.appData;
		if (!string.IsNullOrEmpty(masterMonsterData.targetEffectName))
		{
			attackEffect = gameObject.AddComponent<AttackEffect>();
			attackEffect.prefabName = masterMonsterData.targetEffectName;
			attackEffect.seName = masterMonsterData.seFileName;
			attackEffect.manager = manager;
			attackEffect.attribute = (int)GetAttribute() - 1;
			attackEffect.offsetY = masterMonsterData.targetEffectOffsetY;
		}
		if (!string.IsNullOrEmpty(masterMonsterData.shootEffectName))
		{
			shootEffect = gameObject.AddComponent<ShootEffect>();
			shootEffect.prefabName = masterMonsterData.shootEffectName;
			shootEffect.seName = null;
			shootEffect.manager = manager;
			shootEffect.spineChara = this;
			shootEffect.attribute = (int)GetAttribute() - 1;
			shootEffect.offsetY = masterMonsterData.shootEffectOffsetY;
		}
		// Every enemy has its aura, skills or not (KerberosEvent plays it on the skill-less Kerberos).
		auraEffect = gameObject.AddComponent<AuraEffect>();
		auraEffect.manager = manager;
		auraEffect.spineChara = this;
		if (skillIds.Count == 0)
		{
			return;
		}
		List<SelfEffect> selfEffects = new List<SelfEffect>();
		foreach (long skillId in skillIds)
		{
			MasterSkillData skill = appData.masterSkills[skillId];
			if (string.IsNullOrEmpty(skill.selfEffectName))
			{
				continue;
			}
			SelfEffect self = gameObject.AddComponent<SelfEffect>();
			self.prefabName = skill.selfEffectName;
			self.seName = skill.seFileName;
			self.manager = manager;
			self.skillId = skillId;
			self.offsetY = skill.selfEffectOffsetY;
			selfEffects.Add(self);
		}
		selfEffect = selfEffects.Count > 0 ? selfEffects.ToArray() : null;

		skillHitEffect = gameObject.AddComponent<SkillHitEffect>();
		skillHitEffect.masterSkillIds = skillIds.ToArray();
		skillHitEffect.manager = manager;
	}

	// The gauges this unit made (kept here: GetComponent on a unit would count a gauge the code never added).
	HpGauge hpGauge;
	AtbGauge atbGauge;

	public void setHpAndATBGauge()
	{
		if (hpGauge == null)
		{
			hpGauge = gameObject.AddComponent<HpGauge>();
			hpGauge.manager = manager;
			hpGauge.spineChara = this;
		}
		if (atbGauge == null)
		{
			atbGauge = gameObject.AddComponent<AtbGauge>();
			atbGauge.manager = manager;
			atbGauge.spineChara = this;
		}
	}

	/// <summary>
	/// A living player starts each wave with a random part (up to half) of the ATB already filled.
	/// </summary>
	public void SetRandamWait()
	{
		wait = Random.Range(0f, WAIT_MAX * 0.5f);
	}

	public void clearActionTimer()
	{
		actionTimer = 0f;
	}

	public void setWaveEnd()
	{
		targetSpine = null;
		isTarget = false;
	}

	public void setWaveStart()
	{
		actionTimer = 0f;
		if (!isDead)
		{
			GetComponent<Animator>().SetTrigger("Run");
		}
	}

	public void SetBasePosition()
	{
		float x = FormationBase.x_pos[vertical];
		vecBasePosition = new Vector3(isEnemy ? -x : x, 0f, FormationBase.z_pos[horizontal] + (vertical != 1 ? 1f : 0f));
	}

	/// <summary>
	/// Skills switch every unit off at their start and on at their end. Off puts the unit on the
	/// "Ignore Raycast" layer (out of the taps and of the cameras that draw Default), on puts it
	/// back on "Default"; the skills themselves bring the caster back to Default for its cut-in.
	/// Renderers are left alone, so no unit stays invisible.
	/// </summary>
	public void setActive(bool active)
	{
		gameObject.layer = LayerMask.NameToLayer(active ? "Default" : "Ignore Raycast");
	}

	public void setTarget(bool target)
	{
		isTarget = target;
	}

	// ---- stats ------------------------------------------------------------------------------

	public ConstData.Attribute GetAttribute() { return masterMonsterData.attribute; }
	public ConstData.Attribute GetSkillAttribute() { return masterMonsterData.attribute; }
	public ConstData.Range GetRange() { return masterMonsterData.range; }

	public int GetAttackOrg() { return attack; }
	public int GetDefenseOrg() { return defense; }
	public int GetAgilityOrg() { return agility; }
	public int GetIntelligenceOrg() { return intelligence; }

	// Effective stats: base plus skill buff plus formation bonus, at least 1.
	public int GetAttack() { return Mathf.Max(1, attack + bAttack + fAttack); }
	public int GetDefense() { return Mathf.Max(1, defense + bDefense + fDefense); }
	public int GetAgility() { return Mathf.Max(1, agility + bAgility + fAgility); }
	public int GetIntelligence() { return Mathf.Max(1, intelligence + bIntelligence + fIntelligence); }

	/// <summary>
	/// The stat the unit's damage is based on, chosen by its monster's calckType.
	/// </summary>
	public int GetReferenceValue()
	{
		switch (masterMonsterData.calckType)
		{
			case ConstData.CalcType.Defense: return GetDefense();
			case ConstData.CalcType.Intelligence: return GetIntelligence();
			case ConstData.CalcType.Agility: return GetAgility();
			default: return GetAttack();
		}
	}

	public bool isBoss()
	{
		return isEnemy && masterEnemyData != null && masterEnemyData.boss;
	}

	public int GetGold() { return masterEnemyData != null ? masterEnemyData.gold : 0; }
	public int GetExp() { return masterEnemyData != null ? masterEnemyData.exp : 0; }
	public int GetDropRate() { return masterEnemyData != null ? masterEnemyData.dropRate : 0; }
	public long GetMasterDropMedalId() { return masterEnemyData != null ? masterEnemyData.masterDropMedalId : 0; }
	public long GetMasterItemId() { return masterEnemyData != null ? masterEnemyData.masterItemId : 0; }

	// ---- targets ----------------------------------------------------------------------------

	SpineChara[] GetOpponents()
	{
		return isEnemy ? manager.playerSpine : manager.enemySpine;
	}

	SpineChara[] GetAllies()
	{
		return isEnemy ? manager.enemySpine : manager.playerSpine;
	}

	/// <summary>
	/// The normal-attack target: the opposing unit marked with setTarget if it lives, else the last
	/// target if it lives, else the living opponent nearest the front (lowest vertical), the one in
	/// this unit's own lane first. Null when the other side is wiped.
	/// </summary>
	public SpineChara getTargetEnemy()
	{
		SpineChara[] opponents = GetOpponents();
		if (opponents == null)
		{
			return null;
		}
		for (int i = 0; i < opponents.Length; i++)
		{
			if (opponents[i] != null && opponents[i].isTarget && !opponents[i].isDead)
			{
				targetSpine = opponents[i];
				return targetSpine;
			}
		}
		if (targetSpine != null && !targetSpine.isDead)
		{
			return targetSpine;
		}
		targetSpine = null;
		for (int i = 0; i < opponents.Length; i++)
		{
			SpineChara spine = opponents[i];
			if (spine == null || spine.isDead)
			{
				continue;
			}
			if (targetSpine == null || spine.vertical < targetSpine.vertical ||
				(spine.vertical == targetSpine.vertical &&
				 Mathf.Abs(spine.horizontal - horizontal) < Mathf.Abs(targetSpine.horizontal - horizontal)))
			{
				targetSpine = spine;
			}
		}
		return targetSpine;
	}

	/// <summary>
	/// A confused unit hits a random living ally other than itself (itself if it stands alone).
	/// </summary>
	SpineChara GetConfusionTarget()
	{
		List<SpineChara> list = new List<SpineChara>();
		SpineChara[] allies = GetAllies();
		for (int i = 0; i < allies.Length; i++)
		{
			if (allies[i] != this && !allies[i].isDead)
			{
				list.Add(allies[i]);
			}
		}
		if (list.Count == 0)
		{
			return this;
		}
		return list[Random.Range(0, list.Count)];
	}

	// ---- actions ----------------------------------------------------------------------------

	/// <summary>
	/// The normal attack: the damage is worked out (Calc formulas, miss, too far, block, critical),
	/// applied at once, shown by a Damage component, and AttackLong plays the attack.
	/// </summary>
	void NormalAttack()
	{
		SpineChara target = isConfusion ? GetConfusionTarget() : getTargetEnemy();
		if (target == null)
		{
			return;
		}
		isAttack = true;

		Damage damageObj = gameObject.AddComponent<Damage>();
		damageObj.manager = manager;
		damageObj.spineChara = target;
		// The number shows when the hit effect lands (AttackLong plays it 0.42 s in).
		damageObj.delayTime = 0.42f;
		damageObj.attributeCompatibility = Calc.GetAttributeCompatibility((int)GetAttribute(), (int)target.GetAttribute());

		// Hit: a medal's hitRate in percent; enemies always hit.
		int hitRate = (!isEnemy && userMedalData.masterMedal != null) ? userMedalData.masterMedal.hitRate : 100;
		// Distance: Calc.DISTANCE by this unit's range and both rows; 100 % means out of reach.
		int distanceRate = Calc.GetDistanceDecreaseRate((int)GetRange(), vertical, target.vertical);

		int damage = 0;
		if (hitRate <= Random.Range(0, 100))
		{
			damageObj.isMiss = true;
		}
		else if (distanceRate >= 100)
		{
			damageObj.isTooFar = true;
		}
		else
		{
			float value = Calc.GetBaseDamage(GetReferenceValue(), target.GetDefense());
			value = value * damageObj.attributeCompatibility;
			value = value * (100 - distanceRate) / 100f;

			// Block: each living unit standing in front of the target in its lane takes its share
			// (Calc.WALLUNIT) off.
			int wallRate = Calc.GetWallUnitSubstractRate(CountWallUnits(target));
			if (wallRate > 0)
			{
				damageObj.isBlock = true;
				value = value * (100 - wallRate) / 100f;
			}

			// Critical: Calc.GetCriticalRate (0 to 10) is the chance in percent.
			if (Calc.GetCriticalRate(GetAgility(), target.GetAgility(), 0) > Random.Range(0, 100))
			{
				damageObj.isCritical = true;
				value = value * Calc.CRITICAL_COEFFICIENT;
			}
			damage = Mathf.Max(1, Mathf.RoundToInt(value));
			if (target.hp > 0)
			{
				target.CalcHp(-damage, this, true, 0f);
			}
		}
		damageObj.damageValue = damage;

		AttackLong attackLong = gameObject.AddComponent<AttackLong>();
		attackLong.spineChara = this;
		attackLong.spineTarget = target;
		attackLong.hitEffectScale = new Vector3(1f, 1f, 1f);
		attackLong.damage = damage;
	}

	int CountWallUnits(SpineChara target)
	{
		SpineChara[] side = target.isEnemy ? manager.enemySpine : manager.playerSpine;
		int count = 0;
		for (int i = 0; i < side.Length; i++)
		{
			if (side[i] != target && !side[i].isDead && side[i].horizontal == target.horizontal && side[i].vertical < target.vertical)
			{
				count++;
			}
		}
		return Mathf.Min(count, Calc.WALLUNIT.Length - 1);
	}

	/// <summary>
	/// The enemy AI: the first of its entries whose actionTime has passed since its last skill
	/// casts that skill (as a tapped medal would). True when a skill started.
	/// </summary>
	bool EnemyAction()
	{
		if (isConfusion || isParalysis || auraEffect == null || skillHitEffect == null)
		{
			return false;
		}
		for (int i = 0; i < enemyAis.Count; i++)
		{
			if (actionTimer < enemyAis[i].actionTime)
			{
				continue;
			}
			if (getTargetEnemy() == null)
			{
				return false;
			}
			string[] skillTypeString = new string[] { "", "Attack", "Heal", "Buff" };
			MasterSkillData skillData = manager.appData.masterSkills[enemyAis[i].masterSkillId];
			manager.setAllUnitActive(false);
			manager.someoneAction = true;
			isSkill = true;
			wait = 0f;
			SkillBase skill = (SkillBase)gameObject.AddComponent(System.Type.GetType("Skill" + skillTypeString[skillData.skillType]));
			skill.manager = manager;
			skill.spineChara = this;
			skill.skillId = enemyAis[i].masterSkillId;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Changes HP by value (negative is damage). An invulnerable unit keeps at least 1 HP; HP 0
	/// kills the unit and adds Dead. With isView the bar runs to the new value after delay seconds.
	/// </summary>
	public void CalcHp(int value, SpineChara from, bool isView, float delay)
	{
		if (isDead)
		{
			return;
		}
		hp = Mathf.Clamp(hp + value, 0, maxHp);
		transHp = value;
		delayHp = delay;
		if (hp <= 0 && invulnerability)
		{
			hp = 1;
		}
		if (!isView)
		{
			viewHp = hp;
		}
		if (hp <= 0)
		{
			Die();
		}
	}

	void Die()
	{
		hp = 0;
		isDead = true;
		deadTime = 0f;
		isTarget = false;
		wait = 0f;
		isPoison = isSleep = isParalysis = isPetrify = isConfusion = false;
		Dead dead = gameObject.AddComponent<Dead>();
		dead.manager = manager;
		dead.spineChara = this;
	}

	/// <summary>
	/// The revival look after a continue: the unit fades back in over time and a player's medal and
	/// skill gauge come back.
	/// </summary>
	public IEnumerator ContinueAnim(float time)
	{
		Spine.Skeleton skeleton = GetComponent<SkeletonRenderer>().skeleton;
		viewHp = hp;
		if (medalIcon != null)
		{
			medalIcon.FadeIn(time);
		}
		if (skillGauge != null)
		{
			skillGauge.EnableSkillGauge();
			skillGauge.EnableAccumulateEffect(time);
		}
		float timer = 0f;
		while (timer < time)
		{
			timer += Time.deltaTime;
			skeleton.a = Mathf.Clamp01(timer / time);
			yield return null;
		}
		skeleton.a = 1f;
	}
}
