using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps a unit's buffs and status ailments: counts their times down while the battle runs (in
/// MainLoop and while no skill plays), ticks poison, adds the UnitShake/UnitPetrify looks and shows
/// one StatusText icon per active state above the unit. The values themselves live on SpineChara;
/// the skills write them after calling ClearB* for a stat.
/// </summary>
public class CharaStatus : MonoBehaviour
{
	// Set by a skill when a new change of a stat has the same sign as the one just cleared: the
	// icon then comes back at once instead of fading in again.
	public bool isBAttackExtend;
	public bool isBDefenseExtend;
	public bool isBAgilityExtend;
	public bool isBIntelligenceExtend;

	// Poison takes this share of max HP (at least 1) every POISON_INTERVAL seconds. The game's
	// source gives no rule for the amount, so this is the plainest one.
	const float POISON_INTERVAL = 1f;
	const float POISON_RATE = 0.05f;

	// Icons are stacked upward above the unit's screen position.
	const float ICON_BASE_Y = 96f;
	const float ICON_STEP_Y = 28f;

	SpineChara spineChara;
	StatusText[] statusTexts = new StatusText[(int)StatusText.StatusTextType.FormationStateMax];
	float poisonTimer;

	void Awake()
	{
		// CharaStatus is added after SpineChara, so the unit is there already.
		spineChara = GetComponent<SpineChara>();
	}

	void Update()
	{
		if (spineChara == null || spineChara.manager == null)
		{
			return;
		}
		if (spineChara.isDead)
		{
			// The StatusText icons remove themselves when the unit dies.
			return;
		}
		if (spineChara.manager.mainState == Manager.MainState.MainLoop && !spineChara.manager.isSkillPlay())
		{
			CountDown(Time.deltaTime);
		}
		if (spineChara.isDead)
		{
			return;
		}
		UpdateLooks();
		UpdateIcons();
	}

	void CountDown(float dt)
	{
		if (spineChara.bAttack != 0 && (spineChara.bAttackTime -= dt) <= 0f) ClearBAttack();
		if (spineChara.bDefense != 0 && (spineChara.bDefenseTime -= dt) <= 0f) ClearBDefense();
		if (spineChara.bAgility != 0 && (spineChara.bAgilityTime -= dt) <= 0f) ClearBAgility();
		if (spineChara.bIntelligence != 0 && (spineChara.bIntelligenceTime -= dt) <= 0f) ClearBIntelligence();

		if (spineChara.isSleep && (spineChara.timeSleep -= dt) <= 0f) spineChara.isSleep = false;
		if (spineChara.isPetrify && (spineChara.timePetrify -= dt) <= 0f) spineChara.isPetrify = false;
		if (spineChara.isConfusion && (spineChara.timeConfusion -= dt) <= 0f) spineChara.isConfusion = false;
		// Paralysis is a count of lost turns; SpineChara spends it when the ATB fills.

		if (spineChara.isPoison)
		{
			poisonTimer += dt;
			if (poisonTimer >= POISON_INTERVAL)
			{
				poisonTimer -= POISON_INTERVAL;
				int damage = Mathf.Max(1, (int)(spineChara.maxHp * POISON_RATE));
				PoisonDamage poison = gameObject.AddComponent<PoisonDamage>();
				poison.manager = spineChara.manager;
				poison.spineChara = spineChara;
				poison.damage = damage;
				spineChara.CalcHp(-damage, null, true, 0f);
			}
			if ((spineChara.timePoison -= dt) <= 0f)
			{
				spineChara.isPoison = false;
				poisonTimer = 0f;
			}
		}
	}

	void UpdateLooks()
	{
		if (spineChara.manager.mainState != Manager.MainState.MainLoop)
		{
			return;
		}
		if (spineChara.isParalysis && GetComponent<UnitShake>() == null)
		{
			gameObject.AddComponent<UnitShake>().spineChara = spineChara;
		}
		if (spineChara.isPetrify && GetComponent<UnitPetrify>() == null)
		{
			gameObject.AddComponent<UnitPetrify>().spineChara = spineChara;
		}
	}

	void UpdateIcons()
	{
		SetIcon(StatusText.StatusTextType.AttackUp, spineChara.bAttack > 0, ref isBAttackExtend);
		SetIcon(StatusText.StatusTextType.AttackDown, spineChara.bAttack < 0, ref isBAttackExtend);
		SetIcon(StatusText.StatusTextType.DefenseUp, spineChara.bDefense > 0, ref isBDefenseExtend);
		SetIcon(StatusText.StatusTextType.DefenseDown, spineChara.bDefense < 0, ref isBDefenseExtend);
		SetIcon(StatusText.StatusTextType.AgilityUp, spineChara.bAgility > 0, ref isBAgilityExtend);
		SetIcon(StatusText.StatusTextType.AgilityDown, spineChara.bAgility < 0, ref isBAgilityExtend);
		SetIcon(StatusText.StatusTextType.IntelligenceUp, spineChara.bIntelligence > 0, ref isBIntelligenceExtend);
		SetIcon(StatusText.StatusTextType.IntelligenceDown, spineChara.bIntelligence < 0, ref isBIntelligenceExtend);
		bool none = false;
		SetIcon(StatusText.StatusTextType.Sleep, spineChara.isSleep, ref none);
		SetIcon(StatusText.StatusTextType.Paralysis, spineChara.isParalysis, ref none);
		SetIcon(StatusText.StatusTextType.Petrify, spineChara.isPetrify, ref none);
		SetIcon(StatusText.StatusTextType.Confusion, spineChara.isConfusion, ref none);
		SetIcon(StatusText.StatusTextType.Poison, spineChara.isPoison, ref none);
	}

	void SetIcon(StatusText.StatusTextType type, bool on, ref bool extend)
	{
		int index = (int)type;
		if (!on)
		{
			RemoveIcon(type);
			return;
		}
		if (statusTexts[index] != null)
		{
			return;
		}
		int slot = 0;
		for (int i = 0; i < statusTexts.Length; i++)
		{
			if (statusTexts[i] != null) slot++;
		}
		GameObject obj = new GameObject(string.Format("StatusText{0}", type));
		obj.transform.SetParent(spineChara.manager.uiCanvas2.transform, false);
		obj.transform.localPosition = spineChara.screenPos + new Vector3(0f, ICON_BASE_Y + ICON_STEP_Y * slot, 0f);
		StatusText statusText = obj.AddComponent<StatusText>();
		statusText.image = obj.AddComponent<Image>();
		statusText.spineChara = spineChara;
		statusText.statusTextType = type;
		// An extended change keeps its icon fully shown; a new one fades in.
		statusText.alpha = extend ? 1f : 0f;
		extend = false;
		statusTexts[index] = statusText;
	}

	void RemoveIcon(StatusText.StatusTextType type)
	{
		int index = (int)type;
		if (statusTexts[index] != null)
		{
			Destroy(statusTexts[index].gameObject);
		}
		statusTexts[index] = null;
	}

	public void ClearBAttack()
	{
		spineChara.bAttack = 0;
		spineChara.bAttackTime = 0f;
		RemoveIcon(StatusText.StatusTextType.AttackUp);
		RemoveIcon(StatusText.StatusTextType.AttackDown);
	}

	public void ClearBDefense()
	{
		spineChara.bDefense = 0;
		spineChara.bDefenseTime = 0f;
		RemoveIcon(StatusText.StatusTextType.DefenseUp);
		RemoveIcon(StatusText.StatusTextType.DefenseDown);
	}

	public void ClearBAgility()
	{
		spineChara.bAgility = 0;
		spineChara.bAgilityTime = 0f;
		RemoveIcon(StatusText.StatusTextType.AgilityUp);
		RemoveIcon(StatusText.StatusTextType.AgilityDown);
	}

	public void ClearBIntelligence()
	{
		spineChara.bIntelligence = 0;
		spineChara.bIntelligenceTime = 0f;
		RemoveIcon(StatusText.StatusTextType.IntelligenceUp);
		RemoveIcon(StatusText.StatusTextType.IntelligenceDown);
	}

	/// <summary>
	/// At victory: every buff and ailment ends and every icon goes.
	/// </summary>
	public void Clean()
	{
		ClearBAttack();
		ClearBDefense();
		ClearBAgility();
		ClearBIntelligence();
		spineChara.isPoison = spineChara.isSleep = spineChara.isParalysis = spineChara.isPetrify = spineChara.isConfusion = false;
		spineChara.timePoison = spineChara.timeSleep = spineChara.timeParalysis = spineChara.timePetrify = spineChara.timeConfusion = 0f;
		for (int i = 0; i < statusTexts.Length; i++)
		{
			RemoveIcon((StatusText.StatusTextType)i);
		}
	}
}
